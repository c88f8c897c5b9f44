/*
 * Each test runs one of the payroll exporters or importers (SAP, Primavera, GIAF,
 * LogicImportExport, Drarilin, DynamicExportEngine) against the LogicContext its test instance
 * opens from TestStart.DataFile(). Export tests put DTO rows in through CrudService, pass the
 * result of a get method to the matching generate method, and compare the lines read back from a
 * temporary folder. Import tests write fixed-width or delimited input files, pass the result of an
 * importFile method to the matching importDataTable method, and check the count returned and the
 * rows left in the data. The fixtures rest on TestStart's employees Ana, payroll number RH1, and
 * Rui, RH2, and on dates counted from Monday 7 December 2026.
 */
using System.Data;
using ClosedXML.Excel;
using track.application.Logic.ImportExport;
using track.application.Models;
using track.domain;
using track.domain.Entities;
using track.infrastructure;
using Xunit;

namespace track.tests
{
    // Jobs D1, D2, D4 and D5: payroll files written from rows put in the data, and files read into the data.
    public class ImportExportTests
    {
        /// <summary>
        /// The schedule expected in the February days written by SAP.AddSchedule, and the one whose
        /// name and hours the schedule import replaces.
        /// </summary>
        private static readonly Guid Normal = Guid.Parse("0000000d-0000-4000-8000-000000000001"); // schedule "N" of example.json
        /// <summary>
        /// A Monday; every fixture date is an offset from it, so Dec7.AddDays(7) is Monday 14
        /// December.
        /// </summary>
        private static readonly DateTime Dec7 = new DateTime(2026, 12, 7);
        /// <summary>
        /// xUnit builds a new class instance for every test, so each test gets its own temporary
        /// folder and files of the same name never meet across tests.
        /// </summary>
        private readonly string _dir = Directory.CreateTempSubdirectory("io").FullName;
        /// <summary>
        /// Opened once per test instance; every row a test adds and every export it runs go through
        /// this context.
        /// </summary>
        private readonly LogicContext _logic = TestStart.Open(TestStart.DataFile());

        private void Add(params object[] rows)
        {
            // Iterating with dynamic binds each CrudService.Add call at run time to the row's own
            // type, so DTOs of several types can be passed in one call.
            foreach (dynamic row in rows)
                _logic.CrudService.Add(row);
        }

        /// <summary>
        /// Device defaults to Guid.Empty; the SAP movement file writes such a movement with a
        /// device field of zeros, as in RH1202612080900P100000.
        /// </summary>
        private MovementDto Mov(Guid employee, DateTime date, Guid type, Guid device = default, string workCode = "0") =>
            new MovementDto { IdEmployee = employee, Date = date, MovimentType = type, Device = device, WorkCode = workCode, Approved = true, IsTimeMoviment = true, CreatedAt = date };

        /// <summary>
        /// This member hides System.IO.Path inside the class, which is why its body names
        /// System.IO.Path in full.
        /// </summary>
        private string Path(string name) => System.IO.Path.Combine(_dir, name);

        // Runs a file generator and reads back the lines it wrote
        private string[] Write(Action<string> write)
        {
            // Every generator writes to the same out.txt, replacing what the previous call wrote;
            // where a generator writes no line, the lines read back are an empty array, which the
            // exclusion test checks.
            write(Path("out.txt"));
            return File.ReadAllLines(Path("out.txt"));
        }

        private string Input(string name, params string[] lines)
        {
            // Writes one line per argument and hands the full path to the importer under test.
            File.WriteAllLines(Path(name), lines);
            return Path(name);
        }

        // A fixed-width line: value, width, value, width...
        private static string Fx(params object[] fields)
        {
            var line = "";
            // Each value is padded on the right to its width, so Fx("D100", 8, "Sales", 20) gives
            // D100, four blanks, Sales and 15 blanks; PadRight never cuts, so a value longer than
            // its width would move every later field.
            for (int i = 0; i < fields.Length; i += 2)
                line += ((string)fields[i]).PadRight((int)fields[i + 1]);
            return line;
        }

        // The used rows of the first sheet, cells joined with '|'
        private static List<string> Sheet(string file)
        {
            using var book = new XLWorkbook(file);
            // Cells run from column 1 to the row's last used column, so blank cells in between
            // come back as empty parts, as in the Dralaria row RH1|Ana
            // Silva|12/8/2026|||||Presença; each cell is compared as its formatted string.
            return book.Worksheet(1).RowsUsed().Select(r => string.Join("|", r.Cells(1, r.LastCellUsed().Address.ColumnNumber).Select(c => c.GetFormattedString()))).ToList();
        }

        private EmployeeDto Employee(Guid id) => _logic.CrudService.Get<EmployeeDto>(id);

        /// <summary>
        /// Single throws unless exactly one employee has that payroll number, so the import checks
        /// also prove no duplicate was created.
        /// </summary>
        private EmployeeDto Employee(string rhNumber) => _logic.CrudService.GetByColumn<EmployeeDto>(rhNumber, "RhEmployeeNumber").Single();

        /// <summary>
        /// Single likewise throws when a department code is missing or repeated.
        /// </summary>
        private DepartmentDto Department(string code) => _logic.CrudService.GetByColumn<DepartmentDto>(code, "Code").Single();

        // An absence of 2:30 (Doctor), two consecutive days of a reason grouped on export (Training), a vacation day,
        // and extra hours on three days: in a closed day, in a day with approved extra hours, in a day without resume.
        private void AbsencesAndExtraHours()
        {
            // The codes 0200 and 0300 are what every export line carries for these two reasons.
            var doctor = new ReasonDto { IdReasons = Guid.NewGuid(), Name = "Doctor", Code = "0200" };
            // GroupOnExport is what merges the two Training days into one AO line and one CSV line
            // of 16 hours.
            var training = new ReasonDto { IdReasons = Guid.NewGuid(), Name = "Training", Code = "0300", GroupOnExport = true };
            // Doctor falls on Wednesday the 9th from 09:00 to 11:30, Training on the 10th and
            // 11th, the vacation on Monday the 14th ending one second before midnight, and extra
            // hours of 0.5, 1.25 and 2 on the 7th, 8th and 9th; only the 7th's resume is closed,
            // only the 8th's has extra hours approved and the 9th has none, which decides the
            // extra hours each exporter writes.
            Add(doctor, training,
                new AbsenceDto { IdEmployees = TestStart.Ana, StartDate = Dec7.AddDays(2).AddHours(9), EndDate = Dec7.AddDays(2).AddHours(11.5), Hours = 2, Minutes = 30, Reason = doctor.IdReasons, Approved = true },
                new AbsenceDto { IdEmployees = TestStart.Ana, StartDate = Dec7.AddDays(3).AddHours(9), EndDate = Dec7.AddDays(3).AddHours(18), Hours = 8, Reason = training.IdReasons, Approved = true },
                new AbsenceDto { IdEmployees = TestStart.Ana, StartDate = Dec7.AddDays(4).AddHours(9), EndDate = Dec7.AddDays(4).AddHours(18), Hours = 8, Reason = training.IdReasons, Approved = true },
                new VacationDto { IdEmployees = TestStart.Ana, StartDate = Dec7.AddDays(7), EndDate = Dec7.AddDays(8).AddSeconds(-1), DateOfProccess = Dec7.AddDays(7), NumberDays = 1, Approved = true },
                new ExtraHourDto { IdEmployees = TestStart.Ana, Date = Dec7.AddHours(18), DateOfProccess = Dec7, IdTypeExtraHours = AppIdentifiers.idTypeExtraHoursDefault, Quantity = 0.5m },
                new ExtraHourDto { IdEmployees = TestStart.Ana, Date = Dec7.AddDays(1).AddHours(18), DateOfProccess = Dec7.AddDays(1), IdTypeExtraHours = AppIdentifiers.idTypeExtraHoursDefault, Quantity = 1.25m },
                new ExtraHourDto { IdEmployees = TestStart.Ana, Date = Dec7.AddDays(2).AddHours(18), DateOfProccess = Dec7.AddDays(2), IdTypeExtraHours = AppIdentifiers.idTypeExtraHoursDefault, Quantity = 2m },
                new WorkResumeDto { IdEmployee = TestStart.Ana, Date = Dec7, Closed = true, MinWorkHours = new DateTime(2000, 1, 1, 8, 0, 0) },
                new WorkResumeDto { IdEmployee = TestStart.Ana, Date = Dec7.AddDays(1), ExtraHoursAproved = true, ExtraHoursTimeSpan = TimeSpan.FromHours(1.25), ExtraHoursToDisplay = "01:15" },
                new WorkResumeDto { IdEmployee = TestStart.Ana, Date = Dec7.AddDays(7), MinWorkHoursTimeSpan = TimeSpan.FromHours(8) });
            (_logic.Parameters.ParametersDto.VacationsCode, _logic.Parameters.ParametersDto.ApprovalExtraHoursRequired) = ("V1", true);
        }

        [Fact]
        public void SapFilesOut_MovementsOfTheThreeSelections()
        {
            var sap = new SAP(_logic);
            var door = new DeviceDto { IdDevices = Guid.NewGuid(), Name = "Door", Number = 7 };
            // Ana has an entry and an exit at the door, device number 7, and an entry without
            // device the next day; Rui's movement shows that asking for Ana's id keeps other
            // employees out.
            Add(door, Mov(TestStart.Ana, Dec7.AddHours(9), AppIdentifiers.idMovimentsTypeEntryWork, door.IdDevices),
                Mov(TestStart.Ana, Dec7.AddHours(18.5), AppIdentifiers.idMovimentsTypeExitWork, door.IdDevices),
                Mov(TestStart.Ana, Dec7.AddDays(1).AddHours(9), AppIdentifiers.idMovimentsTypeEntryWork),
                Mov(TestStart.Rui, Dec7.AddHours(8), AppIdentifiers.idMovimentsTypeEntryWork, door.IdDevices));
            var ana = TestStart.Ana.ToString();

            // Each line is payroll number, yyyyMMdd, HHmm, SAP movement type and the device number
            // in four digits: RH1, 20261207, 0900, P10, 0007; the exit has type P20 and the entry
            // without device ends in 0000.
            Assert.Equal(new[] { "RH1202612070900P100007", "RH1202612071830P200007", "RH1202612080900P100000" },
                Write(f => sap.generateFileMoviments(f, sap.getMoviments(ana, Dec7, Dec7.AddDays(2)))));
            // Mov sets CreatedAt to the movement date, so selecting by creation date on the 8th
            // finds only that day's entry.
            Assert.Equal(new[] { "RH1202612080900P100000" }, Write(f => sap.generateFileMoviments(f, sap.getMovimentsByCreatedDate(ana, Dec7.AddDays(1)))));
            var all = sap.getMovimentsAll(ana, Dec7, Dec7.AddDays(2));
            // getMovimentsAll reports P10 for all three, the exit included, while getMoviments
            // gave the exit P20.
            Assert.Equal(new[] { "P10", "P10", "P10" }, all.Select(m => m.MovimentTypeSAP));
            // The exit keeps its own movement type id as a string in MovimentType even though its
            // SAP type reads P10.
            Assert.Equal(AppIdentifiers.idMovimentsTypeExitWork.ToString(), all[1].MovimentType);
        }

        [Fact]
        public void SapFilesOut_ExtraHoursAndAbsencesWithTheirAoForms()
        {
            var sap = new SAP(_logic);
            AbsencesAndExtraHours();
            var ana = TestStart.Ana.ToString();
            DateTime start = new DateTime(2026, 12, 1), end = new DateTime(2026, 12, 31);

            // Extra hours of closed days; the AO form takes those of days with extra hours approved
            Assert.Equal(new[] { "RH12026120710000000.50" }, Write(f => sap.generateFileExtraHours(f, sap.getExtraHours(ana, start, end))));
            // The AO form picks the 8th, whose resume has ExtraHoursAproved, with the date twice
            // as ddMMyyyy, the quantity 1.25 and 1800, the 18:00 of its Date, in both time fields.
            Assert.Equal(new[] { "     RH1|08122026|08122026|   1|     1.25|1800|1800| " },
                Write(f => sap.generateFileExtraHoursAO(f, sap.getExtraHoursAO(ana, start, end))));
            // Each absence line is start and end as yyyyMMddHHmm followed by the reason code; here
            // Training stays one line per day, and the vacation runs from 0000 to 2359 of the
            // 14th.
            Assert.Equal(new[] { "RH12026120909002026120911300200", "RH12026121009002026121018000300", "RH12026121109002026121118000300", "RH12026121400002026121423590101" },
                Write(f => sap.generateFileAbsences(f, sap.getAbsences(ana, start, end))));
            // AO: the reason grouped on export is one line over both days, the vacation days one line with their count
            Assert.Equal(new[] { "     RH102000912202609122026    25009001130", "     RH103001012202611122026   1600        ", "     RH1  V11412202614122026    100        " },
                Write(f => sap.generateFileAbsencesAO(f, sap.getAbsencesAO(ana, start, end))));
        }

        [Fact]
        public void SapFilesOut_ScaleScheduleIdsNightWorkPresencesAndVacations()
        {
            var sap = new SAP(_logic);
            var ana = TestStart.Ana.ToString();
            var p = _logic.Parameters.ParametersDto;
            (p.ExtraHourNightShift, p.ExtraHourNightShiftEnd, p.NightWorkCode) = (new DateTime(2000, 1, 1, 22, 0, 0), new DateTime(2000, 1, 1, 7, 0, 0), "NT");
            // Ana's schedule changes to N on the 16th; 21:00 to 23:30 on the 8th crosses the 22:00
            // night start set above; an exit to exterior work and the return on the 17th carry
            // work code W1; and she has 22 vacation days for 2026.
            Add(new ScheduleChangeDto { IdEmployee = TestStart.Ana, Date = Dec7.AddDays(9), IdScheduleBefore = AppIdentifiers.idSchedules, IdScheduleAfter = Normal },
                Mov(TestStart.Ana, Dec7.AddHours(9), AppIdentifiers.idMovimentsTypeEntryWork), Mov(TestStart.Ana, Dec7.AddHours(18), AppIdentifiers.idMovimentsTypeExitWork),
                Mov(TestStart.Ana, Dec7.AddDays(1).AddHours(21), AppIdentifiers.idMovimentsTypeEntryWork), Mov(TestStart.Ana, Dec7.AddDays(1).AddHours(23.5), AppIdentifiers.idMovimentsTypeExitWork),
                Mov(TestStart.Ana, Dec7.AddDays(10).AddHours(10), AppIdentifiers.idMovimentsTypeExitToExteriorWork, workCode: "W1"),
                Mov(TestStart.Ana, Dec7.AddDays(10).AddHours(12), AppIdentifiers.idMovimentsTypeEntryAfterExteriorWork, workCode: "W1"),
                new VacationResumeDto { IdEmployee = TestStart.Ana, Year = 2026, Total = 22 });

            // No scale change was added here, yet one line comes out: Ana's scale D from 1 January
            // 2026 to 31 December 2099.
            Assert.Equal(new[] { "RH12026010120991231D" }, Write(f => sap.generateFileChangeScale(f, sap.getChangeScale(ana))));
            // The change on 16 December gives that date as both start and end, followed by the
            // code N of the new schedule.
            Assert.Equal(new[] { "RH12026121620261216N" }, Write(f => sap.generateFileChangeSchedule(f, sap.getChangeSchedule(ana, Dec7, Dec7.AddDays(30)))));
            // The payroll number followed by Ana's employee number, 1, in eight digits.
            Assert.Equal(new[] { "RH100000001" }, Write(f => sap.generateFileIDs(f, sap.getIDs(ana))));
            // 21:00-23:30 has 1:30 past 22:00; the day of 09:00-18:00 has none
            Assert.Equal(new[] { "RH120261208NT0000001.50" }, Write(f => sap.generateFileNightWork(f, sap.getNightWork(ana, Dec7, Dec7.AddDays(1)))));
            // The exit to exterior work at 10:00 and the return at 12:00 make one presence line
            // from 202612171000 to 202612171200 with their work code.
            Assert.Equal(new[] { "RH1202612171000202612171200W1" }, Write(f => sap.generateFilePresences(f, sap.getPresences(ana, Dec7, Dec7.AddDays(30)))));
            // RH1, the year 2026, 50 and the total 22; the next test shows 49 in place of 50 for
            // an employee in his year of joining.
            Assert.Equal(new[] { "RH120265022" }, Write(f => sap.generateFileVacations(f, sap.getVacations(ana, 2026))));
        }

        [Fact]
        public void SapFilesOut_AllDataCsvAndDralariaMovements()
        {
            var sap = new SAP(_logic);
            AbsencesAndExtraHours();
            // Marks the 10th as an absence day, which the Dralaria sheet prints with
            // AbsenceDescriptionOnlyName next to it.
            Add(new WorkResumeDto { IdEmployee = TestStart.Ana, Date = Dec7.AddDays(3), IsOnAbsences = true, AbsenceDescriptionOnlyName = "Training" });
            var ana = TestStart.Ana.ToString();
            // Single holds because the fixture's resume of the 7th is the only one with that date.
            var closed = _logic.CrudService.GetByFilters<WorkResumeDto>(CrudFilter.Equal("Date", Dec7)).Single();
            (closed.M1, closed.M2, closed.M3, closed.M4, closed.LateTime) = (Dec7.AddHours(9), Dec7.AddHours(13), Dec7.AddHours(14), Dec7.AddHours(18), new DateTime(2000, 1, 1, 0, 10, 0));
            // Four marks and 10 minutes of LateTime on the closed day fill its Dralaria row with
            // 09:00 to 18:00 and the late label.
            _logic.CrudService.Update(closed);

            // DocEntry counts lines from 1; Training is one line of 16.00 dated on its first day,
            // the vacation gives its day count 1, and of the extra hours only the approved 1.25 of
            // the 8th appears, since approval is required, so the closed 7th's 0.50 is not
            // written.
            Assert.Equal(new[] { "DocEntry;U_CodFunc;U_CodMod;U_DescrMod;U_DataRef;U_Qtd;U_Percent;U_Valor", "1;RH1;0200;;20261209;2.50;;",
                    "2;RH1;0300;;20261210;16.00;;", "3;RH1;V1;;20261214;1;;", "4;RH1;1;;20261208;1.25;;" },
                Write(f => sap.GenerateFileAllDataToCsv(f, sap.GetAllDataToCsv(ana, new DateTime(2026, 12, 1), new DateTime(2026, 12, 31)))));

            // The rows match the work resumes from the 7th to the 10th; the 9th has none and gets
            // no row.
            sap.GenerateFileDralariaMovements(Path("dralaria.xlsx"), sap.GetDralariaMovementsData(ana, Dec7, Dec7.AddDays(3)));
            var rows = Sheet(Path("dralaria.xlsx"));
            // Skip(1) drops the header row; a day without marks leaves its four time cells empty.
            Assert.Equal(new[] { "RH1|Ana Silva|12/7/2026|09:00|13:00|14:00|18:00|Atraso", "RH1|Ana Silva|12/8/2026|||||Presença", "RH1|Ana Silva|12/10/2026|||||Ausência|Training" }, rows.Skip(1));
        }

        [Fact]
        public void SapFilesOut_LeaveOutWhatTheirRulesExclude()
        {
            var sap = new SAP(_logic);
            var rui = Employee(TestStart.Rui);
            // An empty payroll number is what keeps Rui's movement out of the file.
            rui.RhEmployeeNumber = "";
            // Joining in March 2026 makes 2026 his year of joining for the vacation code checked
            // below.
            rui.JoinDateDecrypt = new DateTime(2026, 3, 1);
            _logic.CrudService.Update(rui);
            Add(Mov(TestStart.Rui, Dec7.AddHours(9), AppIdentifiers.idMovimentsTypeEntryWork), new VacationResumeDto { IdEmployee = TestStart.Rui, Year = 2026, Total = 10 });

            // A movement of an employee without payroll number is not written; the vacations of the year of joining are type 49
            Assert.Empty(Write(f => sap.generateFileMoviments(f, sap.getMoviments(TestStart.Rui.ToString(), Dec7, Dec7.AddDays(1)))));
            Assert.Equal("49", sap.getVacations(TestStart.Rui.ToString(), 2026).Single().Code);
            // An unknown employee id gives an empty list, and so does an id that is not a Guid,
            // instead of an exception.
            Assert.Empty(sap.getExtraHours(Guid.NewGuid().ToString(), Dec7, Dec7.AddDays(1)));
            Assert.Empty(sap.getIDs("not a guid"));
        }

        [Fact]
        public void SapFilesIn_DepartmentsEmployeesAndTheirDepartmentsAndScales()
        {
            var sap = new SAP(_logic);
            var rui = Employee(TestStart.Rui);
            // Matches the number on the third employee line, so that line updates Rui instead of
            // creating someone new.
            rui.RhEmployeeNumber = "00000002";
            _logic.CrudService.Update(rui);
            // Emp lays out one fixed-width employee line in which only begin, end, number, name
            // and mail vary; the checks read back among others the birth date 19900215 and the
            // fiscal number 123456789.
            string Emp(string begin, string end, string number, string name, string mail) => Fx(begin, 8, end, 8, number, 8, name, 80, "C1", 4, "G", 1, "S", 10, "T", 10,
                "CC123", 30, "123456789", 9, "SS1", 15, "19900215", 8, "1", 1, "02", 2, "00", 2, "01", 2, "00", 2, "1", 1, "PT50", 168, "Mom", 40, "Rua A", 100,
                "1000-001", 10, "Lisboa", 40, "PRT", 3, "211111111", 14, "", 4, "911111111", 20, "", 48, mail, 240);

            // The department "0" is there already: its name changes
            Assert.Equal(3, sap.importDataTableDepartments(sap.importFileDepartments(Input("dep.txt",
                Fx("D100", 8, "00000000", 8, "Sales", 20), Fx("D200", 8, "D100", 8, "Support", 20), Fx("0", 8, "00000000", 8, "Head office", 20)))));
            // Sales and Support were created and the existing department renamed, three in all, so
            // the existing one was not duplicated.
            Assert.Equal(new[] { "Head office", "Sales", "Support" }, _logic.CrudService.GetAll<DepartmentDto>().Select(d => d.Name).OrderBy(n => n));
            // A new employee, one who left before today (not created) and Rui (updated)
            Assert.Equal(2, sap.importDataTableEmployees(sap.importFileEmployees(Input("emp.txt", Emp("20260101", "00000000", "00000010", "Joao Novo", "joao@x.pt"),
                Emp("20200101", "20250101", "00000011", "Old Guy", ""), Emp("20200106", "00000000", "00000002", "Rui Costa Lima", "rui@x.pt"))), false));
            // Looked up by payroll number; the tuple below shows Number 10 taken from 00000010 and
            // the dates read from yyyyMMdd fields.
            var joao = Employee("00000010");
            Assert.Equal((10, "Joao Novo", new DateTime(2026, 1, 1), new DateTime(1990, 2, 15), "joao@x.pt", "123456789"),
                (joao.Number, joao.Name, joao.JoinDateDecrypt, joao.DateBirthDecrypt, joao.PersonalEmailDecrypt, joao.FiscalNumberDecrypt));
            Assert.Equal(("Rui Costa Lima", "rui@x.pt", 2), (Employee(TestStart.Rui).Name, Employee(TestStart.Rui).PersonalEmailDecrypt, Employee(TestStart.Rui).Number));
            // The line whose end date 20250101 has passed creates no employee at all.
            Assert.Empty(_logic.CrudService.GetByColumn<EmployeeDto>("00000011", "RhEmployeeNumber"));
            // A department code not there is left out
            Assert.Equal(1, sap.importDataTableEmployeesDepartment(sap.importFileEmployeesDepartment(Input("ed.txt", Fx("00000010", 8, "D200", 8), Fx("00000002", 8, "NOPE", 8)))));
            // D200 is the department made by the first import, child of D100.
            Assert.Equal(Department("D200").IdDepartment, Employee("00000010").IdDepartment);
            // Rui has the scale D from 2026 on already: his row is left out
            Assert.Equal(1, sap.importDataTableEmployeesScales(sap.importFileEmployeesScales(Input("es.txt",
                Fx("00000010", 8, "20270101", 8, "20271231", 8, "D", 8), Fx("00000002", 8, "20270101", 8, "20271231", 8, "D", 8)))));
            // Single: Joao gets exactly one profile row, with the begin and end dates of his scale
            // line.
            var scale = _logic.CrudService.GetByColumn<EmployeeProfileDto>(joao.IdEmployees, "IdEmployee").Single();
            Assert.Equal((Guid.Parse("0000000d-0000-4000-8000-000000000002"), new DateTime(2027, 1, 1), new DateTime(2027, 12, 31)), (scale.IdProfile, scale.DataInit, scale.DataEnd));
        }

        [Fact]
        public void SapFilesIn_SchedulesScalesAndAddSchedule()
        {
            var sap = new SAP(_logic);
            // Sched builds one schedule line in which hours and break time are decimal hours and
            // entry, exit and break times are HHmmss.
            string Sched(string code, string name, string hours, string entry, string exit, string breakIn, string breakOut, string breakTime) =>
                Fx(code, 4, name, 15, "20260101", 8, "99991231", 8, hours, 10, entry, 6, exit, 6, "B1", 4, breakIn, 6, breakOut, 6, breakTime, 10);

            // A new schedule M1 and the schedule N there already (24:00 is kept as 23:59:59)
            Assert.Equal(2, sap.importDataTableSchedules(sap.importFileSchedules(Input("s.txt",
                Sched("M1", "Morning", "8.00", "080000", "170000", "120000", "130000", "1.00"), Sched("N", "Normal late", "7.50", "090000", "240000", "130000", "133000", "0.50")))));
            var m1 = _logic.CrudService.GetByColumn<ScheduleDto>("M1", "Code").Single();
            // 8.00 hours is stored as 08:00 on 1 January 2001, the same date the entry and exit
            // hours carry.
            Assert.Equal((new DateTime(2001, 1, 1, 8, 0, 0), new DateTime(2001, 1, 1, 8, 0, 0), new DateTime(2001, 1, 1, 17, 0, 0)), (m1.MinWorkHours, m1.EntryHour, m1.ExitHour));
            var normal = _logic.CrudService.Get<ScheduleDto>(Normal);
            // 7.50 decimal hours becomes 7:30, and the existing N takes the file's name.
            Assert.Equal(("Normal late", new DateTime(2001, 1, 1, 7, 30, 0), new DateTime(2001, 1, 1, 23, 59, 59)), (normal.Name, normal.MinWorkHours, normal.ExitHour));
            var pause = _logic.CrudService.GetByColumn<BreakDto>(Normal, "IdSchedules").Single();
            // N gets one break starting at 13:00 whose 0.50 hours is read as 30 minutes.
            Assert.Equal((new DateTime(2001, 1, 1, 13, 0, 0), new DateTime(2001, 1, 1, 0, 30, 0)), (pause.EntryHour, pause.Duration));
            // M1 gets exactly one schedule-break link.
            Assert.Single(_logic.CrudService.GetByColumn<ScheduleBreakDto>(m1.IdSchedules, "IdSchedules"));

            // A scale of M1 on weekdays; the weekend code X is no schedule: no schedule on those days. 12 months of 11 years
            Assert.Equal(132, sap.importDataTableScales(sap.importFileScales(Input("sc.txt", Fx("S1", 8, "001", 3, "M1", 4, "M1", 4, "M1", 4, "M1", 4, "M1", 4, "X", 4, "X", 4, "Scale one", 20)))));
            var profile = _logic.CrudService.GetByColumn<ProfileDto>("S1", "Code").Single();
            // Next year's March is checked, so the year depends on the clock when the test runs
            // and must be among the imported years.
            var year = DateTime.Now.Year + 1;
            var month = _logic.CrudService.GetByFilters<ProfileMonthScheduleDto>(CrudFilter.Equal("IdProfile", profile.IdProfile), CrudFilter.Equal("Year", year), CrudFilter.Equal("Month", 3)).Single();
            var days = _logic.CrudService.Get<MonthScheduleDto>(month.IdMonthSchedules);
            for (int day = 1; day <= 31; day++)
            {
                var weekend = new DateTime(year, 3, day).DayOfWeek is DayOfWeek.Saturday or DayOfWeek.Sunday;
                // MonthScheduleDto has one property per day, Day1 to Day31, read by reflection;
                // March has 31 days, so every property is checked.
                Assert.Equal(weekend ? AppIdentifiers.idSchedules : m1.IdSchedules, (Guid)typeof(MonthScheduleDto).GetProperty("Day" + day).GetValue(days));
            }

            // AddSchedule from the start: the days of Rui's scale from 1 February to the day before the end get the schedule
            var file = TestStart.DataFile();
            // Runs the console program on a second data file; the escaped quotes stay part of each
            // argument string, and Main returns 0 here.
            Assert.Equal(0, track.console.Program.Main(new[] { "--data", file, "--user", "admin", "--password", "admin", "SAP.AddSchedule", "0", "\"RH2\"", "\"2027-02-01\"", "\"2027-02-03\"", "\"N\"" }));
            // The rows the program wrote are read through a context opened on that same file.
            var logic = TestStart.Open(file);
            var february = logic.CrudService.GetByFilters<ProfileMonthScheduleDto>(CrudFilter.Equal("Year", 2027), CrudFilter.Equal("Month", 2)).Single();
            var feb = logic.CrudService.Get<MonthScheduleDto>(february.IdMonthSchedules);
            // Day1 and Day2 get N's id while Day3, the end date, stays Guid.Empty; the profile id
            // is the same literal the scale import test expects for scale D.
            Assert.Equal((Guid.Parse("0000000d-0000-4000-8000-000000000002"), Normal, Normal, Guid.Empty), (february.IdProfile, feb.Day1, feb.Day2, feb.Day3));
            // -1 comes back where no employee has the number nobody.
            Assert.Equal(-1, sap.AddSchedule(0, "nobody", new DateTime(2027, 2, 1), new DateTime(2027, 2, 3), "N"));
            // -4 comes back for this call with an empty number and the code QQ.
            Assert.Equal(-4, sap.AddSchedule(2, "", new DateTime(2027, 2, 1), new DateTime(2027, 2, 3), "QQ"));
        }

        [Fact]
        public void SapFilesIn_OrganisationalStructureAndDataEmployeesAoAndHierarchiesAo()
        {
            var sap = new SAP(_logic);
            foreach (var (id, number) in new[] { (TestStart.Ana, "00000001"), (TestStart.Rui, "00000002") })
            {
                // Both get the payroll numbers the organisational files refer to: Ana 00000001,
                // Rui 00000002.
                var e = Employee(id);
                e.RhEmployeeNumber = number;
                _logic.CrudService.Update(e);
            }
            // Unit lays out sequence, type, code, the parent's sequence and text; the parent is
            // named by sequence, so OU2 with up 2 hangs from the unit of sequence 2, OU1.
            string Unit(string seq, string type, string code, string up, string text) => Fx(seq, 4, type, 2, code, 45, "", 30, up, 10, "", 22, text, 40);
            // Org lays out number, begin, end, area as a department code, category as a career
            // function, and the superior's payroll number.
            string Org(string number, string begin, string end, string area, string category, string superior) => Fx(number, 8, "Name", 80, begin, 8, end, 8, "X", 4,
                "Company", 25, "NIF", 28, "G", 1, "SG", 2, "", 50, area, 8, "", 164, category, 64, "", 62, superior, 8, "", 80, "00000000", 88, "00000000", 88, "", 376);

            // The top unit (up 0) and a position (S) are not departments; OU2 hangs from OU1
            Assert.Equal(4, sap.importDataTableOrganizationalStructure(sap.importFileOrganizationalStructure(Input("os.txt",
                Unit("1", "O", "ROOT", "0", "Root"), Unit("2", "O", "OU1", "1", "Unit one"), Unit("3", "O", "OU2", "2", "Unit two"), Unit("4", "S", "POS1", "3", "A position")))));
            // ROOT, whose parent is 0, is not turned into a department.
            Assert.Empty(_logic.CrudService.GetByColumn<DepartmentDto>("ROOT", "Code"));
            Assert.Equal((Department("OU1").IdDepartment, "Unit two"), (Department("OU2").IdFather, Department("OU2").Name));
            // Rui's past row gives way to his current one; an unknown number is left out
            Assert.Equal(4, sap.importDataTableOrganizationalData(sap.importFileOrganizationalData(Input("od.txt",
                Org("00000002", "20240101", "20241231", "OU1", "Analyst", "00000000"), Org("00000002", "20250101", "99991231", "OU2", "Manager", "00000001"),
                Org("00000001", "20250101", "99991231", "OU2", "Analyst", "00000000"), Org("00000099", "20250101", "99991231", "OU2", "Ghost", "00000001")))));
            // Ana moves to OU2 as well; Rui ends in OU2 from his current row, not in OU1 from the
            // 2024 one.
            Assert.Equal((Department("OU2").IdDepartment, Department("OU2").IdDepartment), (Employee(TestStart.Rui).IdDepartment, Employee(TestStart.Ana).IdDepartment));
            // Single: only the current row gives Rui a career function, Manager from 1 January
            // 2025.
            var function = _logic.CrudService.GetByColumn<EmployeeCareerFunctionDto>(TestStart.Rui, "IdEmployee").Single();
            Assert.Equal(("Manager", new DateTime(2025, 1, 1)), (_logic.CrudService.Get<CareerFunctionDto>(function.IdCareerFunction).Name, function.StartDate));
            // Rui's current row names 00000001, Ana, as his superior; the other rows name 00000000
            // and add no link.
            Assert.Equal((TestStart.Ana, 1), _logic.CrudService.GetAll<EmployeeSuperiorDto>().Select(s => (s.IdEmployeesSuperior, s.Level)).Single());

            // Employees AO: a new employee with card and vacation days, then the same number again updates her
            Assert.Equal(2, sap.importDataTableEmployeesAO(sap.importFileEmployeesAO(Input("ao.txt",
                "501|Maria AO|Maria|12345|C|Cargo|A|Area|SA|Sub|G|Grupo|SG|Sub|OU1|Unit|U|Unid|F|2|22|maria@x.pt|2025-03-01|2100-12-31|1991-05-05",
                "501|Maria Lopes|||||||||||||OU1||||F|2|25|maria@x.pt|2025-03-01|2100-12-31|1991-05-05"))));
            // Found by the payroll number 501 of the first field; the second line found her by it
            // and updated her name.
            var maria = Employee("501");
            // Gender F is stored as 1.
            Assert.Equal(("Maria Lopes", 501, 1, Department("OU1").IdDepartment, new DateTime(2025, 3, 1), new DateTime(1991, 5, 5), 2),
                (maria.Name, maria.Number, maria.Gender, maria.IdDepartment, maria.JoinDateDecrypt, maria.DateBirthDecrypt, maria.DependenceNumberDecrypt));
            // The card number 12345 comes from the fourth field through the employee-card link.
            Assert.Equal("12345", _logic.CrudService.Get<RfidCardDto>(_logic.CrudService.GetByColumn<EmployeeRfidCardDto>(maria.IdEmployees, "IdEmployees").Single().IdRfidCards).Number);
            // The vacation days go into the resume of the current year, and the second line's 25
            // replaced the first line's 22.
            Assert.Equal(25, _logic.CrudService.GetByFilters<VacationResumeDto>(CrudFilter.Equal("IdEmployee", maria.IdEmployees), CrudFilter.Equal("Year", DateTime.Now.Year)).Single().Total);
            // A first field that is not a number throws FormatException out of the import rather
            // than skipping the line.
            Assert.Throws<FormatException>(() => sap.importDataTableEmployeesAO(sap.importFileEmployeesAO(Input("ao2.txt", "X1|Not a number"))));

            // Hierarchies AO: the employees of OU2 (Ana, Rui) get Maria as superior; an unknown department is left out
            Assert.Equal(1, sap.importDataTableHierarchiesAO(sap.importFileHierarchiesAO(Input("h.txt", "OU2|Unit two|501||OU1", "NOPE|x|501||"))));
            // Ana's earlier link over Rui is gone: every superior row now is Maria over an OU2
            // employee at level 1.
            Assert.Equal(new[] { (TestStart.Ana, maria.IdEmployees, 1), (TestStart.Rui, maria.IdEmployees, 1) },
                _logic.CrudService.GetAll<EmployeeSuperiorDto>().OrderBy(s => s.IdEmployees).ThenBy(s => s.Level).Select(s => (s.IdEmployees, s.IdEmployeesSuperior, s.Level)));
        }

        [Fact]
        public void Primavera_WritesTheRowsThatHaveAnEmployeeCodeOrKind()
        {
            var data = new DataTable();
            foreach (var column in new[] { "HorasFaltas", "Funcionario", "Data", "Codigo", "Duracao", "Horas", "Subs.Alimentacao", "Subs.Turno", "ExcluiEstatisticas", "ExcluiProcessamento" })
                data.Columns.Add(column);
            // A duration of 8:30 in hours and minutes is written as 8.50.
            data.Rows.Add("H", "12", "2026-12-07", "100", "8:30", "S", "N", "N", "0", "1");
            // A duration of 2,5 with a decimal comma is written as 2.50.
            data.Rows.Add("F", "3", "2026-12-08", "200", "2,5", "N", "S", "N", "1", "0");
            // With kind and employee code empty this row is not written.
            data.Rows.Add("", "", "2026-12-09", "", "1", "N", "S", "N", "1", "0");

            // Each line is the kind, the employee code right-aligned in ten characters, the date
            // as ddMMyyyy, the code, the duration in six characters with two decimals, three S/N
            // flags and the two exclusion columns.
            Assert.Equal(new[] { "H        1207122026100  8.50SNN01", "F         308122026200  2.50NSN10" }, Write(f => new Primavera().generateFile(data, f)));
            // A meal allowance given replaces the column; without statistics that column is left out
            Assert.Equal(new[] { "H        1207122026100  8.50SXN1", "F         308122026200  2.50NXN0" }, Write(f => new Primavera().generateFile(data, f, "X", false)));
        }

        [Fact]
        public void Giaf_ImportsEmployeesAndWritesAbsencesAndExtraHours()
        {
            var giaf = new GIAF(_logic);
            AbsencesAndExtraHours();

            // The second line repeats the first: nothing changes, it is not counted
            var line = "G100;Pedro Giaf;A;20260101;20250301;21001231;P;D;General;S";
            Assert.Equal(1, giaf.ImportDataTableEmployees(giaf.ImportFileEmployees(Input("giaf.txt", line, line))));
            // The new employee gets Number 3, the exit date of the sixth field and
            // AppIdentifiers.idDepartment as department.
            var pedro = Employee("G100");
            Assert.Equal((3, "Pedro Giaf", new DateTime(2025, 3, 1), new DateTime(2100, 12, 31), AppIdentifiers.idDepartment),
                (pedro.Number, pedro.Name, pedro.JoinDateDecrypt, pedro.ExitDateDecrypt, pedro.IdDepartment));

            // F lines are absences with a decimal-comma quantity (2,5 hours, 8 for each Training
            // day, code V1 with 1 day), M lines extra hours; only the approved 1,25 of the 8th is
            // written, not the closed 7th's 0.5 or the 9th's 2.
            Assert.Equal(new[] { "   RH1F20261209020000002,5", "   RH1F2026121003000000008", "   RH1F2026121103000000008", "   RH1F20261214 V10000001",
                    "   RH1M20261208  10001,25" },
                Write(f => giaf.GenerateFileAbsencesAndExtraHours(f, giaf.GetAbsencesAndExtraHours(TestStart.Ana.ToString(), new DateTime(2026, 12, 1), new DateTime(2026, 12, 31)))));
        }

        [Fact]
        public void LogicImportExport_WritesPowerGestAndCentralGestFiles()
        {
            var io = new LogicImportExport(_logic);
            AbsencesAndExtraHours();
            // One data set feeds both writers below.
            var data = io.GetData(TestStart.Ana.ToString(), new DateTime(2026, 12, 1), new DateTime(2026, 12, 31), true, true, true);

            // With approval required only the extra hours of a day approved are written
            Assert.Equal(new[] { "   RH120261209F020000000000000000000230", "   RH120261210F030000000000000000000800", "   RH120261211F030000000000000000000800",
                    "   RH120261214 V100000000000000000800", "   RH120261208R  100000000000000000115" },
                Write(f => io.GenerateFilePowerGest(f, data)));
            // CentralGest writes quantities as decimal hours, 2,5 and 8, where PowerGest wrote
            // 0230 and 0800; ABONODESC is 0 on absence rows and 1 on the extra hours row.
            io.GenerateFileCentralGest(Path("central.xlsx"), data);
            Assert.Equal(new[] { "RESERVADO|ABONODESC|CODABDESC|CODEMP|DATAREMUN|Quantidade|TipoProcessamento|NEMPRESA", "|0|0200|RH1|12/9/2026|2,5|1",
                    "|0|0300|RH1|12/10/2026|8|1", "|0|0300|RH1|12/11/2026|8|1", "|0|V1|RH1|12/14/2026|1|1", "|1|1|RH1|12/8/2026|1,25|1" },
                Sheet(Path("central.xlsx")));
        }

        [Fact]
        public void Drarilin_WritesMovementsWithTheCardBytesReversed()
        {
            var door = new DeviceDto { IdDevices = Guid.NewGuid(), Name = "Door", Number = 7 };
            var card = new RfidCardDto { IdRfidCards = Guid.NewGuid(), Number = "305419896", Active = true }; // 0x12345678
            // Only Ana gets the card; Rui's 08:00 entry is still written, with a card field of
            // zeros.
            Add(door, card, new EmployeeRfidCardDto { IdEmployees = TestStart.Ana, IdRfidCards = card.IdRfidCards },
                Mov(TestStart.Ana, Dec7.AddHours(9).AddSeconds(5), AppIdentifiers.idMovimentsTypeEntryWork, door.IdDevices),
                Mov(TestStart.Ana, Dec7.AddHours(18.5), AppIdentifiers.idMovimentsTypeExitWork, door.IdDevices),
                Mov(TestStart.Rui, Dec7.AddHours(8), AppIdentifiers.idMovimentsTypeEntryWork, door.IdDevices));
            // Each expected line is device 7 in twelve digits, the card in twelve, a two-digit
            // code (45 on the entries, 53 on the exit), yyMMdd and HHmmss, so the 5 seconds of
            // Ana's entry show as 090005.
            var drarilin = new Drarilin(_logic);
            // EndDate on the 8th covers all three movements of the 7th.
            var filter = new MovementAggregateFilter { EmployeeIds = new List<Guid> { TestStart.Ana, TestStart.Rui }, StartDate = Dec7, EndDate = Dec7.AddDays(1) };

            // 0x78563412 = 2018915346; Rui has no card
            Assert.Equal(new[] { "00000000000700000000000045261207080000", "00000000000700201891534645261207090005", "00000000000700201891534653261207183000" },
                Write(f => drarilin.GenerateFileDrarilin(f, drarilin.GetMovements(filter, true))));
            // Without the second argument the card stays the stored number zero-padded to twelve
            // digits; the last movement is Ana's 18:30 exit, as lines come in time order with
            // Rui's 08:00 first.
            Assert.Equal("000305419896", drarilin.GetMovements(filter).Last().Card);
        }

        [Fact]
        public void DynamicExport_WritesTxtAndExcelFromTheModelsRows()
        {
            var engine = new DynamicExportEngine(_logic);
            var door = new DeviceDto { IdDevices = Guid.NewGuid(), Name = "Door", Number = 7 };
            // The CSV model has a delimiter, a header and a sheet name of its own.
            var csv = new ExportModelDto { Id = Guid.NewGuid(), EntityType = "movements", Delimiter = ";", HasHeader = true, NewLine = "LF", SheetName = "Marks" };
            // The fixed model has no delimiter, header or sheet name, and its sheet takes the name
            // fixed, its EntityType.
            var fixedWidth = new ExportModelDto { Id = Guid.NewGuid(), EntityType = "fixed", NewLine = "LF" };
            // Every field pads with '0' on the left up to FixedWidth when one is set; only the
            // fixed model's fields set a width here.
            ExportModelFieldDto Field(ExportModelDto model, int order, string key, string header, string format = null, int? width = null, string value = null, bool active = true) =>
                new ExportModelFieldDto { ExportModelId = model.Id, FieldOrder = order, FieldKey = key, HeaderText = header, FormatString = format, FixedWidth = width, PadChar = "0", PadDirection = "left", DefaultValue = value, IsActive = active, Trim = true };
            // Off is inactive and never appears; Comp writes its DefaultValue ACME on every line.
            Add(door, csv, fixedWidth, Field(csv, 1, "employee_number", "Emp"), Field(csv, 2, "date", "Day", "dd/MM/yyyy"), Field(csv, 3, "quantity", "Time", "HH:mm"),
                Field(csv, 4, "movement_type_sap", "Type"), Field(csv, 5, "company", "Comp", value: "ACME"), Field(csv, 6, "code", "Off", active: false),
                Field(fixedWidth, 1, "employee_number", "Emp", width: 6), Field(fixedWidth, 2, "date", "Day", "yyyyMMddHHmm"), Field(fixedWidth, 3, "device_number", "Dev", width: 4),
                Mov(TestStart.Ana, Dec7.AddHours(9), AppIdentifiers.idMovimentsTypeEntryWork, door.IdDevices),
                Mov(TestStart.Ana, Dec7.AddHours(18.5), AppIdentifiers.idMovimentsTypeExitWork, door.IdDevices),
                Mov(TestStart.Rui, Dec7.AddHours(8), AppIdentifiers.idMovimentsTypeEntryWork, door.IdDevices));
            // The engine looks employees up by id in this dictionary built from EmployeeDetails.
            var employees = _logic.EmployeeDetails.EmployeeList.ToDictionary(e => e.Employee.IdEmployees);
            // One row per movement, grouped by employee in list order: Ana's two, then Rui's one.
            var values = engine.BuildMovementRows(new List<Guid> { TestStart.Ana, TestStart.Rui }, employees, Dec7, Dec7.AddDays(1)).Select(DynamicExportEngine.BuildValuesForExport).ToList();
            // A line of a model not in the data is left out
            var lines = values.Select(v => (csv.Id, v)).Append((Guid.NewGuid(), values[0])).Concat(values.Select(v => (fixedWidth.Id, v))).ToList();

            // The CSV block starts with its header and an empty line; the fixed block has no
            // header and joins the number padded to 000RH1, the date as yyyyMMddHHmm and the
            // device padded to 0007.
            Assert.Equal(new[] { "Emp;Day;Time;Type;Comp", "", "RH1;07/12/2026;09:00;P10;ACME", "RH1;07/12/2026;18:30;P20;ACME", "RH2;07/12/2026;08:00;P10;ACME",
                    "000RH12026120709000007", "000RH12026120718300007", "000RH22026120708000007" },
                Write(f => engine.GenerateTxtFromModels(lines, f)));

            // The last argument adds a Periodo row with the two dates above the header of the
            // first sheet.
            engine.GenerateExcelFromModels(lines, Path("dynamic.xlsx"), Dec7, Dec7.AddDays(1), true);
            using var book = new XLWorkbook(Path("dynamic.xlsx"));
            // Sheets follow the order of the models, Marks first.
            Assert.Equal(new[] { "Marks", "fixed" }, book.Worksheets.Select(s => s.Name));
            Assert.Equal(new[] { "Periodo|12/7/2026|12/8/2026", "Emp|Day|Time|Type|Comp", "RH1|07/12/2026|09:00|P10|ACME", "RH1|07/12/2026|18:30|P20|ACME", "RH2|07/12/2026|08:00|P10|ACME" },
                Sheet(Path("dynamic.xlsx")));
            // Row 6 of the fixed sheet holds Rui's line, each cell keeping its padding.
            Assert.Equal("000RH2|202612070800|0007", string.Join("|", book.Worksheet("fixed").Row(6).Cells(1, 3).Select(c => c.GetFormattedString())));
        }

        [Fact]
        public void SapFilesIn_ALineWhoseTrailingBlanksWereTrimmedIsRead()
        {
            var sap = new SAP(_logic);
            // The name is the last field: a short one leaves the line short once its blanks are trimmed
            Assert.Equal(1, sap.importDataTableDepartments(sap.importFileDepartments(Input("dep.txt", "D100    00000000Sales"))));
            // The name read from the short line is Sales without trailing blanks.
            Assert.Equal("Sales", Department("D100").Name);
        }

        [Fact]
        public void Giaf_ImportsAnEmployeeStillEmployedWithNoExitDate()
        {
            var giaf = new GIAF(_logic);
            // The sixth field, the exit date, is empty.
            Assert.Equal(1, giaf.ImportDataTableEmployees(giaf.ImportFileEmployees(Input("giaf.txt", "G100;Pedro Giaf;A;20260101;20250301;;P;D;General;S"))));
            // An empty exit date is stored as DateTime.MinValue.
            Assert.Equal((new DateTime(2025, 3, 1), DateTime.MinValue), (Employee("G100").JoinDateDecrypt, Employee("G100").ExitDateDecrypt));
        }

        [Fact]
        public void SapEmployeesAo_AnEmptyVacationDaysFieldKeepsTheVacationTotal()
        {
            var sap = new SAP(_logic);
            // The second line leaves the 21st field, the vacation days, empty.
            Assert.Equal(2, sap.importDataTableEmployeesAO(sap.importFileEmployeesAO(Input("ao.txt",
                "501|Maria AO|Maria|12345|C|Cargo|A|Area|SA|Sub|G|Grupo|SG|Sub|OU1|Unit|U|Unid|F|2|22|maria@x.pt|2025-03-01|2100-12-31|1991-05-05",
                "501|Maria AO|Maria|12345|C|Cargo|A|Area|SA|Sub|G|Grupo|SG|Sub|OU1|Unit|U|Unid|F|2||maria@x.pt|2025-03-01|2100-12-31|1991-05-05"))));
            // The 22 of the first line stays: an empty field does not overwrite the total.
            Assert.Equal(22, _logic.CrudService.GetByFilters<VacationResumeDto>(CrudFilter.Equal("IdEmployee", Employee("501").IdEmployees), CrudFilter.Equal("Year", DateTime.Now.Year)).Single().Total);
        }
    }
}
