/*
 * Tests the static report classes, whose ConsultData methods turn stored clockings, work resumes,
 * hour packages and task production into DataTables. Each test calls Data to build a new data file
 * holding two employees over three weekdays, saves it and opens it again. The test then runs one
 * report and compares chosen columns, flattened by Lines, with rows worked out by hand. Mov,
 * Resume and Package write through the context's CrudService, so Data runs them all before the
 * save. Some tests add more rows to the returned context before calling a report.
 */
using System.Collections;
using System.Data;
using track.application.Interfaces;
using track.application.Reporting;
using track.domain;
using track.domain.Entities;
using track.infrastructure;
using Xunit;

namespace track.tests
{
    // Job C6: the static logicReport…ConsultData classes over rows put straight into the data.
    public class LogicReportTests
    {
        /// <summary>
        /// Fixed identifiers let the rows written in Data and the lists passed to the reports refer
        /// to the same devices, zones and tasks. General, GeneralCostCenter and Normal are used
        /// below but Data never adds them.
        /// </summary>
        private static readonly Guid DoorA = Guid.Parse("000000c6-0000-4000-8000-0000000000a1");
        private static readonly Guid DoorB = Guid.Parse("000000c6-0000-4000-8000-0000000000a2");
        private static readonly Guid Warehouse = Guid.Parse("000000c6-0000-4000-8000-0000000000b1");
        private static readonly Guid Office = Guid.Parse("000000c6-0000-4000-8000-0000000000b2");
        private static readonly Guid Assembly = Guid.Parse("000000c6-0000-4000-8000-0000000000c1");
        private static readonly Guid Packing = Guid.Parse("000000c6-0000-4000-8000-0000000000c2");
        private static readonly Guid General = Guid.Parse("00000002-0000-4000-8000-000000000002");
        private static readonly Guid GeneralCostCenter = Guid.Parse("00000002-0000-4000-8000-000000000003");
        private static readonly Guid Normal = Guid.Parse("0000000d-0000-4000-8000-000000000001");

        // Ana #1 and Rui #2 on Mon 7, Tue 8 and Wed 9 December 2026: clockings on two doors and two zones,
        // task clockings on Wednesday, their work resumes, extra hours, hour packages and production rows.
        private static LogicContext Data()
        {
            // Each call starts its own file from TestStart.DataFile, so no test sees rows another
            // test added.
            var file = TestStart.DataFile();
            var logic = TestStart.Open(file);
            var db = logic.CrudService;
            db.Add(new DeviceDto { IdDevices = DoorA, Name = "Door A", IsTimeDevice = true, Enable = true });
            db.Add(new DeviceDto { IdDevices = DoorB, Name = "Door B", IsTimeDevice = true, Enable = true });
            db.Add(new ZoneDto { IdZones = Warehouse, Name = "Warehouse" });
            db.Add(new ZoneDto { IdZones = Office, Name = "Office" });
            // Assembly carries the index value 12.5 that the production report uses when a row's
            // index is -1. Packing names Assembly as its parent, which is why the TaskManagement
            // report folds Packing's hour into Assembly's total.
            db.Add(new TaskManagementDto { IdTaskManagement = Assembly, Code = "T100", Name = "Assembly", NameDevice = "Line 1", CodeAuxiliar = "AUX1", IdCostCenter = GeneralCostCenter, TaskManagementIndexValue = 12.5 });
            db.Add(new TaskManagementDto { IdTaskManagement = Packing, Code = "T200", Name = "Packing", IdParent = Assembly, IdCostCenter = GeneralCostCenter });

            // Ana is employee number 1 and Rui number 2 in every report's number column.
            Guid ana = TestStart.Ana, rui = TestStart.Rui;
            // Monday and Tuesday hold only time clockings with a zone. Ana changes zone at
            // Monday's break, so the zone report splits her day into a Warehouse row and an Office
            // row.
            Guid entry = AppIdentifiers.idMovimentsTypeEntryWork, exit = AppIdentifiers.idMovimentsTypeExitWork;
            Mov(db, ana, "2026-12-07 09:00", entry, DoorA, Warehouse);
            Mov(db, ana, "2026-12-07 13:00", AppIdentifiers.idMovimentsTypeExitForBreak, DoorA, Warehouse);
            Mov(db, ana, "2026-12-07 14:00", AppIdentifiers.idMovimentsTypeEntryAfterBreak, DoorA, Office);
            Mov(db, ana, "2026-12-07 18:30", exit, DoorA, Office);
            Mov(db, ana, "2026-12-08 09:10", entry, DoorB, Warehouse);
            Mov(db, ana, "2026-12-08 17:40", exit, DoorB, Warehouse);
            Mov(db, rui, "2026-12-07 08:50", entry, DoorA, Office);
            Mov(db, rui, "2026-12-07 17:20", exit, DoorA, Office);
            Mov(db, rui, "2026-12-08 09:00", entry, DoorA, Warehouse);
            Mov(db, rui, "2026-12-08 12:00", exit, DoorA, Warehouse);

            // Wednesday's clockings have no zone and carry task starts and stops with work codes
            // T100 and T200 between the time entry and exit. The time-only reports below leave
            // these out: for example, Ana's Wednesday shows 09:00 to 18:00 on Door B.
            Guid start = AppIdentifiers.idMovimentsTypeTaskStart, stop = AppIdentifiers.idMovimentsTypeTaskStop;
            Mov(db, ana, "2026-12-09 09:00", entry, DoorB);
            Mov(db, ana, "2026-12-09 09:30", start, DoorB, code: "T100");
            Mov(db, ana, "2026-12-09 11:45", stop, DoorB, code: "T100");
            Mov(db, ana, "2026-12-09 18:00", exit, DoorB);
            Mov(db, rui, "2026-12-09 09:00", entry, DoorB);
            Mov(db, rui, "2026-12-09 10:00", start, DoorB, code: "T200");
            Mov(db, rui, "2026-12-09 11:00", stop, DoorB, code: "T200");
            Mov(db, rui, "2026-12-09 14:00", start, DoorB, code: "T100");
            Mov(db, rui, "2026-12-09 15:30", stop, DoorB, code: "T100");
            Mov(db, rui, "2026-12-09 17:00", exit, DoorB);

            // expected, effective, extra, late (minutes), meal
            var anaMon = Resume(db, ana, "2026-12-07", 480, 480, 30, 0, 1, "09:00", "13:00", "14:00", "18:30");
            // Ana's Tuesday has 450 effective minutes of 480 expected, 30 late and no meal. This
            // gives the -000:30 day in Balance and the meal-allowance discount.
            Resume(db, ana, "2026-12-08", 480, 450, 0, 30, 0, "09:10", "17:40");
            Resume(db, ana, "2026-12-09", 480, 480, 0, 0, 1, "09:00", "18:00");
            Resume(db, rui, "2026-12-07", 480, 480, 0, 0, 1, "08:50", "17:20");
            // Rui's Tuesday is 300 minutes short. Balance carries this as -005:00 into the days
            // after it.
            var ruiTue = Resume(db, rui, "2026-12-08", 480, 180, 0, 300, 0, "09:00", "12:00");
            Resume(db, rui, "2026-12-09", 480, 480, 0, 0, 1, "09:00", "17:00");
            // Extra-hour durations are times of a base day, so "00:30" means 30 minutes. Only
            // Ana's row is approved, and CustomExtraHours lists just that one.
            db.Add(new WorkResumeExtraHourDto { IdWorkResume = anaMon.IdWorkResume, ExtraStart = At("2026-12-07 18:00"), ExtraEnd = At("2026-12-07 18:30"), ExtraHours = At("2000-01-01 00:30"), ExtraHoursApproved = true });
            db.Add(new WorkResumeExtraHourDto { IdWorkResume = ruiTue.IdWorkResume, ExtraStart = At("2026-12-08 12:00"), ExtraEnd = At("2026-12-08 12:20"), ExtraHours = At("2000-01-01 00:20") });
            // Only Ana has a cost-centre allocation. The Timesheet therefore fills affectation and
            // costCenterCode for her rows and leaves Rui's empty, and its totals table has one
            // row.
            db.Add(new EmployeeCostCenterAllocationDto { IdEmployees = ana, IdCostCenter = GeneralCostCenter, StartDate = At("2026-12-01") });

            // Production of Ana on Assembly: Tuesday's already worked out, Wednesday's still to work out (-1)
            db.Add(new TaskManagementProductionDto { IdEmployees = ana, IdTaskManagement = Assembly, StartDate = At("2026-12-08 09:30"), EndDate = At("2026-12-08 11:00"), IndexProduction = 8, PackageHours = 0.5f, Average = 9, NumberMinutes = 90 });
            // IndexProduction -1 marks the row the production report fills from the task's 12.5
            // and saves back. CountToPackageHours lets that row add to package hours.
            db.Add(new TaskManagementProductionDto { IdEmployees = ana, IdTaskManagement = Assembly, StartDate = At("2026-12-09 09:30"), EndDate = At("2026-12-09 11:45"), IndexProduction = -1, CountToPackageHours = true, Average = 10, NumberMinutes = 135 });

            // Hour package days (approved, justified, of the real package; one not approved) and a manual adjustment
            Package(db, ana, "2026-11-20", 60);
            // Each Package call writes one approved day. Ana's +30 here and -30 on Tuesday cancel
            // out inside the period.
            Package(db, ana, "2026-12-07", 30);
            Package(db, ana, "2026-12-08", -30);
            // This row is manual, so the package reports use its TotalManual of -20 for the day
            // rather than its Total of -45.
            db.Add(new HourPackageResumeDto { IdEmployee = ana, Date = At("2026-12-09"), Total = -45, Manual = true, TotalManual = -20, Approved = true, JustificationByEmployee = true, IdTypeHourPackageReal = AppIdentifiers.idTypeHoursPackageRealPackageHours });
            // This row is not approved, so its 90 minutes stay out of every balance the package
            // reports give.
            db.Add(new HourPackageResumeDto { IdEmployee = ana, Date = At("2026-12-09"), Total = 90, JustificationByEmployee = true, IdTypeHourPackageReal = AppIdentifiers.idTypeHoursPackageRealPackageHours });
            // This adjustment falls before the period. With the earlier 60 it makes Ana's opening
            // balance 75 minutes, shown as 01:15.
            db.Add(new HourPackageManualAdjustmentDto { IdEmployee = ana, Date = At("2026-12-01"), Balance = 15 });
            // Rui opens the period at -100 minutes (-01:40), then gains 40 inside it and ends at
            // -01:00.
            Package(db, rui, "2026-11-30", -100);
            Package(db, rui, "2026-12-09", 40);

            ((ISqlStore)db).Save();
            // The tests get a context newly opened over the saved file, not the context used to
            // write the rows.
            return TestStart.Open(file);
        }

        /// <summary>
        /// Invariant culture makes the fixed "yyyy-MM-dd HH:mm" strings parse the same on any
        /// machine. A date without a time parses to midnight.
        /// </summary>
        private static DateTime At(string text) => DateTime.Parse(text, System.Globalization.CultureInfo.InvariantCulture);

        /// <summary>
        /// Every clocking is approved, a time movement, and placed at the same latitude and
        /// longitude; zone defaults to none and work code to "0". That position is the centre of
        /// the geofence in the zone test, so clockings written here fall inside the circle.
        /// </summary>
        private static void Mov(ICrudService db, Guid employee, string at, Guid type, Guid device, Guid? zone = null, string code = "0") =>
            db.Add(new MovementDto { IdEmployee = employee, Date = At(at), MovimentType = type, Device = device, IdZones = zone, WorkCode = code, Approved = true, IsTimeMoviment = true, Latitude = 38.7, Longitude = -9.1 });

        /// <summary>
        /// Writes an approved, employee-justified day of the real package-hours type. The minutes
        /// may be negative, as Ana's Tuesday and Rui's opening day are.
        /// </summary>
        private static void Package(ICrudService db, Guid employee, string day, int minutes) =>
            db.Add(new HourPackageResumeDto { IdEmployee = employee, Date = At(day), Total = minutes, Approved = true, JustificationByEmployee = true, IdTypeHourPackageReal = AppIdentifiers.idTypeHoursPackageRealPackageHours });

        /// <summary>
        /// Writes one work resume and returns it, so callers can attach extra-hour rows to its
        /// IdWorkResume. Minute counts become times on the base day: expected 480 gives 08:00.
        /// FullEfectiveWorkHours adds extra to effective, so 480 and 30 give 08:30, the "normal"
        /// figure Balance shows for Ana's Monday.
        /// </summary>
        private static WorkResumeDto Resume(ICrudService db, Guid employee, string day, int expected, int effective, int extra, int late, int meal, params string[] clockings)
        {
            var date = At(day);
            // Turns a count of minutes into a time on the base day; 450 gives 07:30 and 300 gives
            // 05:00.
            var time = new Func<int, DateTime>(minutes => new DateTime(2000, 1, 1).AddMinutes(minutes));
            // Pads the clockings with ten base-day values, so m always has at least ten items to
            // read. With two clockings, M3 to M10 hold base-day midnight. Any clocking past the
            // tenth is dropped.
            var m = clockings.Select(c => At(day + " " + c)).Concat(Enumerable.Repeat(new DateTime(2000, 1, 1), 10)).ToArray();
            // The day window runs from 04:00 of the date to 03:59:59 of the next day, one second
            // short of 24 hours.
            var row = new WorkResumeDto
            {
                IdEmployee = employee, Date = date, IdSchedule = Normal, IdWorkInformation = AppIdentifiers.idWorkInformationNormal,
                StartOfDay = date.AddHours(4), EndOfDay = date.AddDays(1).AddHours(4).AddSeconds(-1),
                MinWorkHours = time(expected), EfectiveWorkHours = time(effective), FullEfectiveWorkHours = time(effective + extra),
                ExtraHours = time(extra), ExtraHoursToDisplay = time(extra).ToString("HH:mm"), ExtraHoursAproved = extra > 0,
                LateTime = time(late), Meal = meal,
                M1 = m[0], M2 = m[1], M3 = m[2], M4 = m[3], M5 = m[4], M6 = m[5], M7 = m[6], M8 = m[7], M9 = m[8], M10 = m[9]
            };
            db.Add(row);
            return row;
        }

        /// <summary>
        /// Holds the two employees as an ArrayList of GUID strings, the shape the ArrayList-taking
        /// reports read.
        /// </summary>
        private static readonly ArrayList Both = new ArrayList { TestStart.Ana.ToString(), TestStart.Rui.ToString() };
        /// <summary>
        /// The same two employees as one string of quoted identifiers joined by a comma, the shape
        /// the string-taking reports read.
        /// </summary>
        private static readonly string BothList = $"'{TestStart.Ana}','{TestStart.Rui}'";

        // The zones the reports are given, as the screens pass them
        private static DataTable Zones()
        {
            // Gives the columns idZones and name for the zone reports. Only Warehouse and Office
            // are listed.
            var zones = new DataTable();
            zones.Columns.Add("idZones", typeof(string));
            zones.Columns.Add("name", typeof(string));
            zones.Rows.Add(Warehouse.ToString(), "Warehouse");
            zones.Rows.Add(Office.ToString(), "Office");
            return zones;
        }

        // The rows as text: the columns asked for, joined by spaces
        private static string[] Lines(DataTable table, params string[] columns) =>
            table.Rows.Cast<DataRow>().Select(r => string.Join(" ", columns.Select(c => r[c] is DateTime d ? d.ToString("yyyy-MM-dd") : Convert.ToString(r[c], System.Globalization.CultureInfo.InvariantCulture)))).ToArray();

        /// <summary>
        /// Covers Door A over Monday and Tuesday. Ana's Tuesday was on Door B, so only her two
        /// Monday pairs appear, each on its own row. For example, 14:00 to 18:30 gives 04:30 and
        /// 270 minutes.
        /// </summary>
        [Fact]
        public void AccumulatedPerDevice_PairsEachEmployeesClockingsOnTheDoorByDay()
        {
            var logic = Data();
            DataTable result = null, devices = null;

            // Passes the string "not a device" with the real door. The report skips it instead of
            // failing, and it adds no row to devices.
            logicReportAccumulatedPerDevice.ConsultData(logic, new ArrayList { DoorA.ToString(), "not a device" }, At("2026-12-07"), At("2026-12-08 23:59:59"), ref result, ref devices);

            Assert.Equal(new[]
            {
                "Ana Silva 2026-12-07 09:00 13:00 04:00 240", "Ana Silva 2026-12-07 14:00 18:30 04:30 270",
                "Rui Costa 2026-12-07 08:50 17:20 08:30 510", "Rui Costa 2026-12-08 09:00 12:00 03:00 180"
            }, Lines(result, "name", "date", "movEntry1", "movExit1", "efectiveHours", "efectiveMinutes"));
            // The devices table lists only the doors that were found, here one.
            Assert.Equal(new[] { "Door A" }, Lines(devices, "name"));
        }

        /// <summary>
        /// Ana's Office pair, 14:00 to 18:30, splits into 3 hours before 17:00, 1 hour from 17:00
        /// to 18:00 and 30 minutes after. Her Tuesday Warehouse pair, 09:10 to 17:40, gives 07:50
        /// and 00:40. Rui's Office Monday, 08:50 to 17:20, gives 08:10 and 00:20.
        /// </summary>
        [Fact]
        public void AccumulatedPerZone_SplitsTheDayByZoneAndTheHoursBefore17From17To18AndAfter18()
        {
            var logic = Data();
            DataTable result = null, zones = null, employees = null;

            logicReportAccumulatedPerZone.ConsultData(logic, new ArrayList { Warehouse.ToString(), Office.ToString() }, Zones(), At("2026-12-07"), At("2026-12-08 23:59:59"), ref result, ref zones, ref employees);

            Assert.Equal(new[]
            {
                "1 Warehouse 2026-12-07 09:00 13:00 04:00 00:00 00:00", "1 Office 2026-12-07 14:00 18:30 03:00 01:00 00:30",
                "1 Warehouse 2026-12-08 09:10 17:40 07:50 00:40 00:00", "2 Office 2026-12-07 08:50 17:20 08:10 00:20 00:00",
                "2 Warehouse 2026-12-08 09:00 12:00 03:00 00:00 00:00"
            }, Lines(result, "number", "zone", "date", "mov1", "mov2", "numberHoursNormal", "numberHours1718", "numberHoursAfter18"));
            // The zones table keeps the order of the list passed in, Warehouse before Office.
            Assert.Equal(new[] { "Warehouse", "Office" }, Lines(zones, "name"));
        }

        /// <summary>
        /// Each work resume becomes one row with up to two entry/exit pairs. The row also shows the
        /// resume's expected, effective, extra and late times, the device of its clockings in
        /// extraInfo, and the extra minutes in HoursExtra (30 for Ana's Monday). Days with a single
        /// pair leave the second pair empty.
        /// </summary>
        [Fact]
        public void AccumulatedPerWeek_ShowsEachWorkResumeWithItsClockingsAndDevices()
        {
            var logic = Data();
            DataTable result = null, employees = null;

            logicReportAccumulatedPerWeek.ConsultData(logic, Both, At("2026-12-07"), At("2026-12-08 23:59:59"), false, ref result, ref employees);

            Assert.Equal(new[]
            {
                "Ana Silva 2026-12-07 09:00 13:00 14:00 18:30 08:00 08:00 00:30 00:00 Door A 30",
                "Ana Silva 2026-12-08 09:10 17:40   08:00 07:30 00:00 00:30 Door B 0",
                "Rui Costa 2026-12-07 08:50 17:20   08:00 08:00 00:00 00:00 Door A 0",
                "Rui Costa 2026-12-08 09:00 12:00   08:00 03:00 00:00 05:00 Door A 0"
            }, Lines(result, "name", "date", "movEntry1", "movExit1", "movEntry2", "movExit2", "expectedHours", "efectiveHours", "extraHours", "late", "extraInfo", "HoursExtra"));
            // The employees table carries each employee's number and rhEmployeeNumber.
            Assert.Equal(new[] { "1 RH1", "2 RH2" }, Lines(employees, "number", "rhEmployeeNumber"));
        }

        /// <summary>
        /// Adds a Thursday with three entry/exit pairs per employee on changing doors. The report
        /// closes a partial row, with an empty expectedHours, each time the door changes, and
        /// merges pairs that follow one another on the same door.
        /// </summary>
        [Fact]
        public void AccumulatedPerWeek_WritesAPartialRowAtEachChangeOfDoor()
        {
            var logic = Data();
            var pairs = new[] { ("08:00", "12:00"), ("13:00", "15:00"), ("15:30", "18:00") };
            // Ana's doors B, A, A give two partial rows, with the two Door A pairs merged: 2:00 +
            // 2:30 = 04:30. Rui's doors A, B, A give three.
            foreach (var (employee, doors) in new[] { (TestStart.Ana, new[] { DoorB, DoorA, DoorA }), (TestStart.Rui, new[] { DoorA, DoorB, DoorA }) })
            {
                for (int i = 0; i < 3; i++)
                {
                    // Only the first pair opens with a work entry and only the last closes with a
                    // work exit; the pairs between use the break types.
                    Mov(logic.CrudService, employee, "2026-12-10 " + pairs[i].Item1, i == 0 ? AppIdentifiers.idMovimentsTypeEntryWork : AppIdentifiers.idMovimentsTypeEntryAfterBreak, doors[i]);
                    Mov(logic.CrudService, employee, "2026-12-10 " + pairs[i].Item2, i == 2 ? AppIdentifiers.idMovimentsTypeExitWork : AppIdentifiers.idMovimentsTypeExitForBreak, doors[i]);
                }
                Resume(logic.CrudService, employee, "2026-12-10", 480, 480, 30, 0, 1, "08:00", "12:00", "13:00", "15:00", "15:30", "18:00");
            }
            DataTable result = null, employees = null;

            logicReportAccumulatedPerWeek.ConsultData(logic, Both, At("2026-12-10"), At("2026-12-10 23:59:59"), false, ref result, ref employees);

            // Compares only the partial rows. The Where keeps each line whose row has an empty
            // expectedHours, which works because Lines keeps the table's row order.
            Assert.Equal(new[]
            {
                "Ana Silva 08:00 12:00   04:00 Door B", "Ana Silva 13:00 15:00 15:30 18:00 04:30 Door A",
                "Rui Costa 08:00 12:00   04:00 Door A", "Rui Costa 13:00 15:00   02:00 Door B", "Rui Costa 15:30 18:00   02:30 Door A"
            }, Lines(result, "name", "movEntry1", "movExit1", "movEntry2", "movExit2", "efectiveHours", "extraInfo").Where((line, i) => (string)result.Rows[i]["expectedHours"] == ""));
        }

        /// <summary>
        /// Difference is each day's normal time less 08:00, and accumulated adds these up per
        /// employee. Ana's +0:30 and -0:30 bring her back to zero. Rui's -5:00 on Tuesday stays to
        /// the end. Thursday has no resume but still gets a row of 00:00.
        /// </summary>
        [Fact]
        public void Balance_AccumulatesEffectiveLessExpectedAndFillsTheDaysWithoutResume()
        {
            var logic = Data();
            DataTable result = null, employees = null;

            // The end is Friday at midnight, and the expected rows stop at Thursday.
            logicReportBalance.ConsultData(logic, BothList, At("2026-12-07"), At("2026-12-11"), false, false, ref result, ref employees);

            Assert.Equal(new[]
            {
                "Ana Silva 2026-12-07 08:30 +000:30 +000:30", "Ana Silva 2026-12-08 07:30 -000:30 +000:00",
                "Ana Silva 2026-12-09 08:00 +000:00 +000:00", "Ana Silva 2026-12-10 00:00 +000:00 +000:00",
                "Rui Costa 2026-12-07 08:00 +000:00 +000:00", "Rui Costa 2026-12-08 03:00 -005:00 -005:00",
                "Rui Costa 2026-12-09 08:00 +000:00 -005:00", "Rui Costa 2026-12-10 00:00 +000:00 -005:00"
            }, Lines(result, "name", "date", "normal", "difference", "accumulated"));
            // The details column lists the day's clockings with E and S markers. Row 3 (the fourth
            // row), Ana's Thursday, holds the text used for a day without a resume.
            Assert.Equal("E 09:00             S 18:30 ", result.Rows[0]["details"]);
            Assert.Equal("DIA DE DESCANSO", result.Rows[3]["details"]);
        }

        /// <summary>
        /// Adds an approved 5-hour absence for Rui on Tuesday, with a reason marked
        /// CountBalanceReport.
        /// </summary>
        [Fact]
        public void Balance_CountsTheAbsencesOfTheMonthsDaysBeforeTheStart()
        {
            var logic = Data();
            var medical = new ReasonDto { IdReasons = Guid.NewGuid(), Code = "M", Name = "Medical", CountBalanceReport = true };
            logic.CrudService.Add(medical);
            logic.CrudService.Add(new AbsenceDto { IdEmployees = TestStart.Rui, Reason = medical.IdReasons, StartDate = At("2026-12-08 13:00"), EndDate = At("2026-12-08 18:00"), Hours = 5, Approved = true });
            DataTable result = null, employees = null;

            // Rui's short Tuesday is made up by the absence, also when the report starts on Wednesday
            logicReportBalance.ConsultData(logic, $"'{TestStart.Rui}'", At("2026-12-09"), At("2026-12-09 23:59:59"), true, false, ref result, ref employees);

            // The 300-minute absence matches Rui's 300-minute shortfall, so Wednesday's
            // accumulated stays +000:00 instead of -005:00.
            Assert.Equal(new[] { "2026-12-09 +000:00 +000:00" }, Lines(result, "date", "difference", "accumulated"));
        }

        /// <summary>
        /// Rounds clockings to the nearest half hour before pairing them. Rui's 08:50 to 17:20
        /// becomes 09:00 to 17:30, 510 minutes, and with Tuesday's 180 gives 690. Door A totals 510
        /// + 690 = 1200, Door B 1050 + 480 = 1530, and the ref total is 2730. Each door opens with
        /// a General row of 0 and closes with a Total row.
        /// </summary>
        [Fact]
        public void EmployeesByDevice_TotalsHalfHourRoundedClockingsPerWeekDay()
        {
            var logic = Data();
            DataTable result = null, weeks = null;
            int total = 0;

            logicReportEmployeesByDevice.ConsultData(logic, new Dictionary<string, string> { { DoorA.ToString(), "Door A" }, { DoorB.ToString(), "Door B" } },
                new ArrayList { General.ToString() }, BothList, $"'{DoorA}','{DoorB}'", At("2026-12-07"), At("2026-12-13"), ref result, ref weeks, ref total);

            Assert.Equal(new[]
            {
                "Door A General    0", "Door A Ana Silva 09:00 - 13:00 - 14:00 - 18:30   510", "Door A Rui Costa 09:00 - 17:30 09:00 - 12:00  690", "Door A Total    1200",
                "Door B General    0", "Door B Ana Silva  09:00 - 17:30 09:00 - 18:00 1050", "Door B Rui Costa   09:00 - 17:00 480", "Door B Total    1530"
            }, Lines(result, "deviceName", "name", "mondayMovsStr", "tuesdayMovsStr", "wednesdayMovsStr", "total"));
            Assert.Equal(2730, total);
            // Gives one week per door, week 50, from the Monday to the Sunday of the period.
            Assert.Equal(new[] { "Door A 50 2026-12-07 2026-12-13", "Door B 50 2026-12-07 2026-12-13" }, Lines(weeks, "name", "number", "monday", "sunday"));
        }

        /// <summary>
        /// A 23:50 clocking rounds to 00:00 of its own day, so Rui's Thursday runs 14:00 to
        /// midnight, 600 minutes. His total becomes 480 + 600 = 1080, and with Ana's 1050 the door
        /// totals 2130.
        /// </summary>
        [Fact]
        public void EmployeesByDevice_RoundsAClockingLateInTheEveningToMidnightOfItsDay()
        {
            var logic = Data();
            Mov(logic.CrudService, TestStart.Rui, "2026-12-10 14:00", AppIdentifiers.idMovimentsTypeEntryWork, DoorB);
            Mov(logic.CrudService, TestStart.Rui, "2026-12-10 23:50", AppIdentifiers.idMovimentsTypeExitWork, DoorB);
            DataTable result = null, weeks = null;
            int total = 0;

            logicReportEmployeesByDevice.ConsultData(logic, new Dictionary<string, string> { { DoorB.ToString(), "Door B" } },
                new ArrayList { General.ToString() }, BothList, $"'{DoorB}'", At("2026-12-07"), At("2026-12-13"), ref result, ref weeks, ref total);

            Assert.Equal(new[] { "General  0", "Ana Silva  1050", "Rui Costa 14:00 - 00:00 1080", "Total  2130" }, Lines(result, "name", "thursdayMovsStr", "total"));
            Assert.Equal(2130, total);
        }

        /// <summary>
        /// Pairs come from the clockings, not the resume. Ana's Tuesday, 09:10 to 17:40, gives
        /// 08:30 though its resume holds 450 minutes. Wednesday's task clockings are left out, so
        /// her Wednesday is 09:00.
        /// </summary>
        [Fact]
        public void EmployeeDayResumeWithoutSchedule_PairsEntriesAndExitsOfEachDay()
        {
            var logic = Data();
            DataTable result = null, employees = null;

            logicReportEmployeeDayResumeWithoutSchedule.ConsultData(logic, Both, At("2026-12-07"), At("2026-12-10"), ref result, ref employees);

            Assert.Equal(new[]
            {
                "1 2026-12-07 09:00 13:00 14:00 18:30 08:30", "1 2026-12-08 09:10 17:40   08:30", "1 2026-12-09 09:00 18:00   09:00",
                "2 2026-12-07 08:50 17:20   08:30", "2 2026-12-08 09:00 12:00   03:00", "2 2026-12-09 09:00 17:00   08:00"
            }, Lines(result, "number", "date", "movEntry1", "movExit1", "movEntry2", "movExit2", "efectiveHours"));
            Assert.Equal(2, employees.Rows.Count);
        }

        /// <summary>
        /// Counts only Door A clockings, so Ana's Tuesday and both Wednesdays drop out.
        /// efectiveHours comes from the pairs here too: Rui's Monday, 08:50 to 17:20, shows 08:30
        /// where his resume has 08:00.
        /// </summary>
        [Fact]
        public void EmployeeDayResumeFilterByDevices_ListsTheDaysClockingsOnTheDevicesOnly()
        {
            var logic = Data();
            DataTable result = null, employees = null, export = null;

            logicReportEmployeeDayResumeFilterByDevices.ConsultData(logic, Both, "", $"'{DoorA}'", At("2026-12-07"), At("2026-12-10"), ref result, ref employees, ref export);

            Assert.Equal(new[] { "1 2026-12-07 08:30 09:00 13:00 14:00 18:30", "2 2026-12-07 08:30 08:50 17:20  ", "2 2026-12-08 03:00 09:00 12:00  " },
                Lines(result, "number", "date", "efectiveHours", "mov1", "mov2", "mov3", "mov4"));
            // The export table repeats the rows under its own column names and adds the employee's
            // name.
            Assert.Equal(new[] { "Ana Silva 08:30 09:00", "Rui Costa 08:30 08:50", "Rui Costa 03:00 09:00" }, Lines(export, "Nome", "Horas efetivas", "Movimento 1"));
        }

        /// <summary>
        /// Rui's Tuesday extra hour is not approved and does not appear. The employees table gives
        /// one row per listed extra-hour day.
        /// </summary>
        [Fact]
        public void CustomExtraHours_ListsTheApprovedExtraHours()
        {
            var logic = Data();
            DataTable employees = null;

            // This class's method is named ConsultaData, and it returns the result table rather
            // than filling a ref argument.
            var result = logicReportCustomExtraHours.ConsultaData(logic, BothList, At("2026-12-07"), At("2026-12-09"), ref employees);

            Assert.Equal(new[] { "Ana Silva 2026-12-07 18:00 18:30 00:30" }, Lines(result, "name", "date", "startDate", "endDate", "total"));
            Assert.Equal(new[] { "1 2026-12-07 RH1" }, Lines(employees, "number", "date", "rhEmployeeNumber"));
        }

        /// <summary>
        /// Lists each day's task start/stop pairs, named after the task whose Code equals the
        /// pair's work code: T100 shows Assembly and T200 shows Packing. Monday and Tuesday have no
        /// task clockings and give no rows.
        /// </summary>
        [Fact]
        public void HoursByEmployees_SumsEachTasksClockingsByDayWithTheTaskName()
        {
            var logic = Data();
            DataTable result = null, employees = null;

            logicReportHoursByEmployees.ConsultData(logic, Both, At("2026-12-07"), At("2026-12-09"), ref result, ref employees);

            Assert.Equal(new[] { "1 2026-12-09 09:30 11:45 02:15 Assembly", "2 2026-12-09 10:00 11:00 01:00 Packing", "2 2026-12-09 14:00 15:30 01:30 Assembly" },
                Lines(result, "number", "date", "movEntry1", "movExit1", "efectiveHours", "extraInfo"));
            Assert.Equal(2, employees.Rows.Count);
        }

        /// <summary>
        /// Gives the same pairs labelled by work code, with the duration formatted as hours,
        /// minutes and seconds.
        /// </summary>
        [Fact]
        public void HoursByEmployeesWhitoutSchedule_SumsTaskStartsAndStopsByWorkCode()
        {
            var logic = Data();
            DataTable result = null, employees = null;

            logicReportHoursByEmployeesWhitoutSchedule.ConsultData(logic, Both, At("2026-12-07"), At("2026-12-10"), ref result, ref employees);

            Assert.Equal(new[] { "1 2026-12-09 09:30 11:45 02:15:00 T100", "2 2026-12-09 10:00 11:00 01:00:00 T200", "2 2026-12-09 14:00 15:30 01:30:00 T100" },
                Lines(result, "number", "date", "movEntry1", "movExit1", "efectiveHours", "extraInfo"));
        }

        /// <summary>
        /// Lists only days whose resume has Meal 0, here both Tuesdays, and shows the day's
        /// schedule in brackets. totalCredit counts the two days with a meal, Monday and Wednesday.
        /// </summary>
        [Fact]
        public void MealAllowance_ListsTheDaysWithoutMealAndCountsDiscountsAndCredits()
        {
            var logic = Data();
            DataTable result = null, employees = null;

            logicReportMealAllowance.ConsultData(logic, BothList, At("2026-12-07"), At("2026-12-09"), ref result, ref employees);

            Assert.Equal(new[] { "1 2026-12-08 09:10 17:40 [09:00-18:00] 07:30 1", "2 2026-12-08 09:00 12:00 [09:00-18:00] 03:00 1" },
                Lines(result, "number", "date", "m1", "m2", "schedule", "effective", "discounts"));
            Assert.Equal(new[] { "1 1 2", "2 1 2" }, Lines(employees, "number", "totalDiscounts", "totalCredit"));
        }

        /// <summary>
        /// Lists Office clockings in time order across both employees. Both Tuesdays were in
        /// Warehouse, so only Monday appears.
        /// </summary>
        [Fact]
        public void MovementsByZone_ListsTheZonesClockingsByDate()
        {
            var logic = Data();
            DataTable result = null, zones = null;

            logicReportMovementsByZone.ConsultData(logic, new ArrayList { Office.ToString() }, Zones(), At("2026-12-07"), At("2026-12-08 23:59:59"), ref result, ref zones);

            Assert.Equal(new[]
            {
                "Rui Costa Entry 2026-12-07 08:50:00 Office", "Ana Silva Entry after break 2026-12-07 14:00:00 Office",
                "Rui Costa Exit 2026-12-07 17:20:00 Office", "Ana Silva Exit 2026-12-07 18:30:00 Office"
            }, Lines(result, "name", "movementName", "date", "zone"));
            Assert.Equal(new[] { "Office" }, Lines(zones, "name"));
        }

        /// <summary>
        /// dateBeforePeriod is the day before the start. Ana's closing balance is 75 + 30 - 30 - 20
        /// = 55 (00:55), and her negative moves are -30 - 20 = -50 (-00:50).
        /// </summary>
        [Fact]
        public void PackageHoursDetailsPeriod_GivesTheBalanceBeforeTheMovesOfAndTheBalanceAfterThePeriod()
        {
            var logic = Data();
            DataTable result = null, employees = null;

            logicReportPackageHoursDetailsPeriod.ConsultData(logic, Both, At("2026-12-07"), At("2026-12-09"), ref result, ref employees);

            // Ana: 60 in November and 15 adjusted before the period; +30, -30 and -20 (manual) in it; Rui: -100 before, +40 in it
            Assert.Equal(new[] { "Ana Silva 2026-12-06 01:15 -00:50 00:30 2026-12-09 00:55", "Rui Costa 2026-12-06 -01:40 00:00 00:40 2026-12-09 -01:00" },
                Lines(result, "name", "dateBeforePeriod", "strBalanceBeforePeriod", "strNegativePeriod", "strPositivePeriod", "date", "strBalance"));
        }

        /// <summary>
        /// The earlier period has the same three-day length and ends the day before the start.
        /// Nothing moves in it, so both earlier balances equal the openings of 01:15 and -01:40.
        /// </summary>
        [Fact]
        public void PackageHoursTotalsPeriod_ComparesThePeriodWithTheOneBefore()
        {
            var logic = Data();
            DataTable result = null, employees = null;

            logicReportPackageHoursTotalsPeriod.ConsultData(logic, Both, At("2026-12-07"), At("2026-12-09"), ref result, ref employees);

            Assert.Equal(new[] { "Ana Silva 2026-12-03 01:15 2026-12-06 01:15 -00:50 00:30 2026-12-09 00:55", "Rui Costa 2026-12-03 -01:40 2026-12-06 -01:40 00:00 00:40 2026-12-09 -01:00" },
                Lines(result, "name", "dateBeforeLast", "strBalanceBeforeLast", "dateLast", "strBalanceLast", "strNegativeLast", "strPositiveLast", "date", "strBalance"));
        }

        /// <summary>
        /// Rows come out per task and employee with whole hours: 2.25 gives 2, 1.5 gives 2 and 1
        /// gives 1. The new random identifier matches no task and adds no row. Packing has no
        /// device name or auxiliary code, so those columns are empty.
        /// </summary>
        [Fact]
        public void TaskEmployee_GivesTheHoursEachEmployeeSpentOnTheTask()
        {
            var logic = Data();
            DataTable result = null;

            logicReportTaskEmployee.ConsultData(logic, new ArrayList { Assembly.ToString(), Packing.ToString(), Guid.NewGuid().ToString() }, At("2026-12-07"), At("2026-12-10"), ref result);

            // 2h15 and 1h30 (rounded to even) on Assembly, 1h on Packing
            Assert.Equal(new[] { "Assembly 1 2 0 Line 1 AUX1", "Assembly 2 2 0 Line 1 AUX1", "Packing 2 1 0  " }, Lines(result, "name", "number", "numberOfHours", "code", "nameDevice", "codeAuxiliar"));
        }

        /// <summary>
        /// T100's row folds in its child Packing: 135 + 90 + 60 = 285 minutes, or 04:45:00. T200
        /// keeps its own 60. Only Assembly has an index value and a production row, so only its row
        /// shows 12.5 and True.
        /// </summary>
        [Fact]
        public void TaskManagement_SumsTheTaskAndItsChildrenByDay()
        {
            var logic = Data();
            DataTable result = null, tasks = null;

            logicReportTaskManagement.ConsultData(logic, new ArrayList { Assembly.ToString(), Packing.ToString() }, At("2026-12-07"), At("2026-12-10"), ref result, ref tasks);

            // Assembly: Ana 2h15 + Rui 1h30, and its child Packing: Rui 1h; Assembly has a production row that day (converted)
            Assert.Equal(new[] { "T100 2026-12-09 04:45:00 285 12.5 True", "T200 2026-12-09 01:00:00 60 0 False" },
                Lines(result, "code", "date", "efectiveHours", "efectiveMinutes", "taskManagementIndexValue", "converted"));
            // The tasks table lists the requested tasks by code and name.
            Assert.Equal(new[] { "T100 Assembly", "T200 Packing" }, Lines(tasks, "code", "name"));
        }

        /// <summary>
        /// The dictionary maps the cost centre to a name and its comma-separated work codes. Rui's
        /// two task pairs share one Wednesday string, 60 + 90 = 150, and with Ana's 135 the total
        /// is 285.
        /// </summary>
        [Fact]
        public void TaskManagementByDepartment_TotalsTheCostCentersWorkCodesPerWeekDay()
        {
            var logic = Data();
            DataTable result = null, weeks = null;
            int total = 0;

            logicReportTaskManagementByDepartment.ConsultData(logic, new Dictionary<string, Tuple<string, string>> { { GeneralCostCenter.ToString(), Tuple.Create("General", "T100,T200") } },
                new ArrayList { General.ToString() }, BothList, "'T100','T200'", At("2026-12-07"), At("2026-12-13"), ref result, ref weeks, ref total);

            Assert.Equal(new[] { "General  0", "Ana Silva 09:30 - 11:45 135", "Rui Costa 10:00 - 11:00 - 14:00 - 15:30 150", "Total  285" },
                Lines(result, "name", "wednesdayMovsStr", "total"));
            Assert.Equal(285, total);
        }

        /// <summary>
        /// Marks each clocking (A) for a time clocking and (T) for a task clocking. timeHours spans
        /// the time pairs, so Ana's Tuesday, 09:10 to 17:40, shows 08:30 and not her resume's
        /// 07:30. taskHours adds the task pairs: Rui's 1:00 + 1:30 = 02:30.
        /// </summary>
        [Fact]
        public void TaskManagementDayResume_SplitsEachDaysTimeAndTaskClockings()
        {
            var logic = Data();
            DataTable result = null;

            logicReportTaskManagementDayResume.ConsultData(logic, BothList, At("2026-12-08"), At("2026-12-10"), ref result);

            Assert.Equal(new[]
            {
                "1 2026-12-08 09:10:00(A) | 17:40:00(A) 08:00 08:30 00:00",
                "1 2026-12-09 09:00:00(A) | 09:30:00(T) | 11:45:00(T) | 18:00:00(A) 08:00 09:00 02:15",
                "2 2026-12-08 09:00:00(A) | 12:00:00(A) 08:00 03:00 00:00",
                "2 2026-12-09 09:00:00(A) | 10:00:00(T) | 11:00:00(T) | 14:00:00(T) | 15:30:00(T) | 17:00:00(A) 08:00 08:00 02:30"
            }, Lines(result, "number", "date", "moviments", "expectedHours", "timeHours", "taskHours"));
        }

        /// <summary>
        /// Works the numbers through: 10 × 135 = 1350 and 12.5 × 135 = 1687.5, so (1350 - 1687.5) /
        /// 10 = -33.75. accumulated adds up indexProduction: 8, then 8 + 12.5 = 20.5.
        /// </summary>
        [Fact]
        public void TaskManagementProductionEmployees_WorksOutTheMissingIndexFromTheTaskAndAccumulates()
        {
            var logic = Data();

            var result = logicReportTaskManagementProductionEmployees.ConsultData(logic, $"'{TestStart.Ana}'", At("2026-12-07"), At("2026-12-10"), false);

            // Wednesday: the task's index 12.5; package hours (10 x 135 - 12.5 x 135) / 10
            Assert.Equal(new[] { "2026-12-08 12.5 8 0.5 8", "2026-12-09 12.5 12.5 -33.75 20.5" },
                Lines(result, "startDate", "taskManagementIndexValue", "indexProduction", "packageHours", "accumulated"));
            // Reads the stored Wednesday row again to check that the worked-out index and package
            // hours were written back to it.
            var saved = logic.CrudService.GetByColumn<TaskManagementProductionDto>(TestStart.Ana, "IdEmployees").Single(p => p.StartDate.Day == 9);
            Assert.Equal((12.5f, -33.75f), (saved.IndexProduction.Value, saved.PackageHours));
        }

        /// <summary>
        /// Ana's 30 short on Tuesday shows as lessHours and carries into Wednesday's
        /// lessHoursMonth. Her Monday's 30 extra shows as plusHours and extraHours and carries into
        /// the later month columns. Rui's 300 short carries as 05:00 into Wednesday's
        /// lessHoursMonth.
        /// </summary>
        [Fact]
        public void Timesheet_ShowsTheDaysWithTheMonthToDateDifferencesAndCostCenterShares()
        {
            var logic = Data();
            DataTable result = null, employees = null, totals = null;

            logicReportTimesheet.ConsultData(logic, Both, At("2026-12-07"), At("2026-12-09"), ref result, ref employees, ref totals);

            // lessHours: short of the expected; plusHours: worked beyond it; the month columns add the days before
            Assert.Equal(new[]
            {
                "RH1 2026-12-07 09:00 13:00 08:00 08:00 00:00 00:00 00:30 00:00 00:30 00:00 Door A General 0",
                "RH1 2026-12-08 09:10 17:40 08:00 07:30 00:30 00:00 00:00 00:30 00:00 00:30 Door B General 0",
                "RH1 2026-12-09 09:00 18:00 08:00 08:00 00:00 00:30 00:00 00:30 00:00 00:30 Door B General 0",
                "RH2 2026-12-07 08:50 17:20 08:00 08:00 00:00 00:00 00:00 00:00 00:00 00:00 Door A  ",
                "RH2 2026-12-08 09:00 12:00 08:00 03:00 05:00 00:00 00:00 00:00 00:00 00:00 Door A  ",
                "RH2 2026-12-09 09:00 17:00 08:00 08:00 00:00 05:00 00:00 00:00 00:00 00:00 Door B  "
            }, Lines(result, "rhEmployeeNumber", "date", "movEntry1", "movExit1", "expectedHours", "efectiveHours", "lessHours", "lessHoursMonth",
                "plusHours", "plusHoursMonth", "extraHours", "extraHOursMonth", "devices", "affectation", "costCenterCode"));
            Assert.Equal(new[] { "RH1 Ana Silva", "RH2 Rui Costa" }, Lines(employees, "rhEmployeeNumber", "name"));
            // The totals table has a single row, for Ana's one allocation.
            Assert.Equal("RH1 0 General", Assert.Single(Lines(totals, "rhEmployeeNumber", "costCenterCode", "costCenterName")));
            // Compares the percentage to two decimal places.
            Assert.Equal(99.99, (double)totals.Rows[0]["percentage"], 2);
        }
        [Fact]
        public void ZoneReports_GiveAClockingWithoutZoneTheZoneOfItsPositionAndSaveIt()
        {
            // The geofence is a circle of radius 500 around the position Mov writes. Thursday's
            // 08:00 entry falls inside it and gets Warehouse; the 16:00 exit, written at another
            // position, gets Guid.Empty.
            var logic = Data();
            var db = logic.CrudService;
            // Links Rui to Warehouse, the zone whose circle is added next.
            db.Add(new EmployeeZoneDto { IdEmployees = TestStart.Rui, IdZones = Warehouse });
            db.Add(new ZoneGeofenceDto { IdZones = Warehouse, IdPolygons = Guid.NewGuid(), Type = "circle", Coordinates = "38.7,-9.1", Radius = 500 });
            Mov(db, TestStart.Rui, "2026-12-10 08:00", AppIdentifiers.idMovimentsTypeEntryWork, DoorA);
            // Written directly rather than through Mov, so it can carry a position far from the
            // circle.
            db.Add(new MovementDto { IdEmployee = TestStart.Rui, Date = At("2026-12-10 16:00"), MovimentType = AppIdentifiers.idMovimentsTypeExitWork, Device = DoorA, WorkCode = "0", Approved = true, IsTimeMoviment = true, Latitude = 41.1, Longitude = -8.6 });
            DataTable result = null, zones = null, employees = null;

            logicReportMovementsByZone.ConsultData(logic, new ArrayList { Warehouse.ToString() }, Zones(), At("2026-12-10"), At("2026-12-10 23:59:59"), ref result, ref zones);

            Assert.Equal(new[] { "Rui Costa Entry 2026-12-10 08:00:00 Warehouse" }, Lines(result, "name", "movementName", "date", "zone"));
            // Reads Thursday's movements back to check that the report saved the zones it worked
            // out.
            var saved = logic.MovementRepository.GetList(new List<Guid> { TestStart.Rui }, At("2026-12-10"), At("2026-12-11"));
            Assert.Equal(new Guid?[] { Warehouse, Guid.Empty }, saved.Select(m => m.IdZones));

            // The zone is known now; the zone outside the list given is not shown
            logicReportAccumulatedPerZone.ConsultData(logic, new ArrayList { Warehouse.ToString(), Guid.NewGuid().ToString() }, Zones(), At("2026-12-10"), At("2026-12-10 23:59:59"), ref result, ref zones, ref employees);
            // The entry has no matching exit in the zone, so mov2 is empty and numberHoursNormal
            // is 00:00.
            Assert.Equal(new[] { "2 Warehouse 08:00  00:00" }, Lines(result, "number", "zone", "mov1", "mov2", "numberHoursNormal"));
        }

        [Fact]
        public void Reports_ShowTheDaysWithoutWorkResumeAndTheAbsencesWhenAsked()
        {
            var logic = Data();
            var medical = new ReasonDto { IdReasons = Guid.NewGuid(), Code = "M", Name = "Medical", CountBalanceReport = true };
            logic.CrudService.Add(medical);
            logic.CrudService.Add(new AbsenceDto { IdEmployees = TestStart.Rui, Reason = medical.IdReasons, StartDate = At("2026-12-08 13:00"), EndDate = At("2026-12-08 18:00"), Hours = 5, Approved = true });
            // Sets AllDaysInReports on the context's parameters before either report runs.
            logic.Parameters.ParametersDto.AllDaysInReports = true;
            DataTable result = null, employees = null, totals = null;

            // Timesheet: the weekend before the first work resume, each on its own date
            logicReportTimesheet.ConsultData(logic, new ArrayList { TestStart.Rui.ToString() }, At("2026-12-05"), At("2026-12-07"), ref result, ref employees, ref totals);
            // Saturday and Sunday have neither a resume nor clockings, so movEntry1 is empty for
            // them.
            Assert.Equal(new[] { "2026-12-05 Sat ", "2026-12-06 Sun ", "2026-12-07 Mon 08:50" }, Lines(result, "date", "weekDayName", "movEntry1"));

            // Balance: the absence that counts for the balance makes up Rui's short Tuesday
            logicReportBalance.ConsultData(logic, $"'{TestStart.Rui}'", At("2026-12-08"), At("2026-12-08 23:59:59"), true, false, ref result, ref employees);
            // The absence column shows the 05:00 next to normal's 03:00, and together they leave
            // difference and accumulated at zero.
            Assert.Equal(new[] { "2026-12-08 03:00 05:00 +000:00 +000:00" }, Lines(result, "date", "normal", "absence", "difference", "accumulated"));
        }

        [Fact]
        public void Reports_SkipWhatTheyCannotFindOrRead()
        {
            var logic = Data();
            DataTable result = null, employees = null, weeks = null;
            int total = 0;

            // An unknown employee identifier yields an empty result, not an error.
            logicReportPackageHoursDetailsPeriod.ConsultData(logic, new ArrayList { Guid.NewGuid().ToString() }, At("2026-12-07"), At("2026-12-09"), ref result, ref employees);
            Assert.Empty(result.Rows);

            // An empty employee list gives no rows, yet weeks still holds the days of the period.
            logicReportEmployeesByDevice.ConsultData(logic, new Dictionary<string, string> { { DoorA.ToString(), "Door A" } }, new ArrayList { General.ToString() }, "", $"'{DoorA}'", At("2026-12-07"), At("2026-12-08"), ref result, ref weeks, ref total);
            Assert.Empty(result.Rows);
            Assert.Equal(new[] { "2026-12-07 2026-12-08" }, Lines(weeks, "monday", "tuesday"));

            // A quoted string that is not an identifier gives no rows.
            logicReportTaskManagementDayResume.ConsultData(logic, "'not an id'", At("2026-12-08"), At("2026-12-10"), ref result);
            Assert.Empty(result.Rows);

            // Recalculating every row: Tuesday's index comes from the task too and does not count to the package
            var production = logicReportTaskManagementProductionEmployees.ConsultData(logic, $"'{TestStart.Ana}'", At("2026-12-07"), At("2026-12-10"), true);
            // With the last argument true, Tuesday's index 8 becomes the task's 12.5. That row
            // does not count to the package, so its packageHours is 0. accumulated becomes 12.5,
            // then 25.
            Assert.Equal(new[] { "12.5 0 12.5", "12.5 -33.75 25" }, Lines(production, "indexProduction", "packageHours", "accumulated"));
        }
    }
}
