/*
 * Builds one set of November 2026 rows for two employees in a JSON-backed data file, then opens
 * report managers over that file and checks the strings and numbers each report computes. Data
 * writes the base rows and lets a test add its own through a callback before the single Save, so
 * every extra row lands in the same file. Reports opens that file; the schedule test uses
 * TestStart.Open directly because it also needs the CRUD service. Each test builds its own file,
 * so no state passes between tests. After setup, the schedule test alone changes stored data: it
 * updates October's balance so the month report rewrites November's.
 */
using track.application.Dtos.Aggregates;
using track.application.Reporting;
using track.domain;
using track.domain.Entities;
using track.stubs;
using Xunit;

namespace track.tests
{
    // Jobs C2-C5: the report classes of ReportsManager (Absence, Employee, Schedule, TaskManagement) read the rows
    // put in the data (work resumes, absences, vacations, movements, tasks...) and compute their view models.
    public class ReportClassesTests
    {
        /// <summary>
        /// Ana and Rui come from TestStart and must already exist in the file it supplies, since
        /// Data and the employee test fetch and update their rows by these ids.
        /// </summary>
        private static readonly Guid Ana = TestStart.Ana, Rui = TestStart.Rui;
        /// <summary>
        /// Id of a schedule already in the data; the reports name it "Normal 09:00-18:00", and
        /// LateOnThe3rd copies it.
        /// </summary>
        private static readonly Guid Normal = Guid.Parse("0000000d-0000-4000-8000-000000000001");
        /// <summary>
        /// These ids are new on each run, so assertions compare reason names and abbreviations
        /// rather than these values.
        /// </summary>
        private static readonly Guid Doctor = Guid.NewGuid(), Leave = Guid.NewGuid(), NextYear = Guid.NewGuid(), Late = Guid.NewGuid();
        /// <summary>
        /// The list form of both employees that most report methods take, Ana first; row order in
        /// many assertions follows it.
        /// </summary>
        private static readonly List<EmployeeReportDto> Both = new()
        {
            new EmployeeReportDto { IdEmployees = Ana, Number = 1, Name = "Ana Silva", DepartmentName = "General" },
            new EmployeeReportDto { IdEmployees = Rui, Number = 2, Name = "Rui Costa", DepartmentName = "General" }
        };

        /// <summary>
        /// November 2026 starts on a Sunday, so the 2nd is a Monday, the 5th and 6th are Thursday
        /// and Friday, and the 7th and 8th are the weekend.
        /// </summary>
        private static DateTime Nov(int day, int hour = 0, int minute = 0) => new DateTime(2026, 11, day, hour, minute, 0);

        // The example data with Ana's and Rui's days of 2-4 Nov 2026 (Ana: 8h, 6h after a 2h doctor's absence that
        // discounts expected hours, 8h fault; Rui: 8h each, a 1h fault on the 3rd), then vacations on the 5th-6th
        // (Ana 2 days; Rui a half day and a day not approved) and Ana's absences of the 9th-11th that count as vacations.
        private static string Data(Action<JsonDatabase> more = null)
        {
            // A fresh file per call keeps one test's rows out of another's.
            var file = TestStart.DataFile();
            var db = new JsonDatabase(file);
            // The built-in fault reason is made to count for absenteeism here; without this its
            // hours would not reach the absenteeism percentages.
            var fault = db.Get<ReasonDto>(AppIdentifiers.idReasonsFault);
            fault.CountAbsenteeism = 1;
            db.Update(fault);
            // Doctor counts for absenteeism and also lowers expected hours, which is why Ana's 3rd
            // expects 6h rather than 8h.
            db.Add(new ReasonDto { IdReasons = Doctor, Name = "Doctor", Abbreviation = "DR", BackColor = "#FF0000", TextColor = "#FFFFFF", CountAbsenteeism = 1, DiscountFromExpectedHours = 1 });
            // Leave discounts from vacations and is shown among them; the by-group report shows it
            // by its code LV.
            db.Add(new ReasonDto { IdReasons = Leave, Name = "Leave", Abbreviation = "LV", Code = "LV", DiscountFromVacations = 1, ShowInVacations = 1 });
            // Discounts from the following year's vacations; its 4h absence is reported as 0.5 of
            // a day.
            db.Add(new ReasonDto { IdReasons = NextYear, Name = "Next year", Abbreviation = "NY", DiscountFromVacationsNextYear = 1 });
            // Each tuple is employee, day, expected hours, meal flag, closed flag and hour of
            // entry. A day runs from 04:00 to 03:59 of the next day. Effective hours are 17 minus
            // the entry hour, matching clockings from entry to 13:00 and 14:00 to 18:00. For
            // example, entry 9 gives 4+4=8h, entry 11 gives 2+4=6h, and entry 0 gives 0 with every
            // clocking on the minimum date.
            foreach (var (employee, day, expected, meal, closed, entry) in new[] {
                (Ana, 2, 8, 1, true, 9), (Ana, 3, 6, 0, false, 11), (Ana, 4, 8, 0, false, 0),
                (Rui, 2, 8, 1, false, 9), (Rui, 3, 8, 1, false, 9), (Rui, 4, 8, 1, true, 9) })
                db.Add(new WorkResumeDto
                {
                    IdEmployee = employee, Date = Nov(day), StartOfDay = Nov(day, 4), EndOfDay = Nov(day + 1, 3, 59), IdSchedule = Normal, Meal = meal, Closed = closed,
                    MinWorkHoursTimeSpan = TimeSpan.FromHours(expected), EfectiveWorkHoursTimeSpan = TimeSpan.FromHours(entry == 0 ? 0 : 17 - entry), ExtraHoursTimeSpan = TimeSpan.Zero,
                    M1 = Clocking(day, entry, entry), M2 = Clocking(day, entry, 13), M3 = Clocking(day, entry, 14), M4 = Clocking(day, entry, 18)
                });
            // Absences start at 09:00 and last the given hours, so Ana's 8h fault on the 4th ends
            // at 17:00; all are approved.
            foreach (var (employee, day, reason, hours) in new[] {
                (Ana, 3, Doctor, 2), (Ana, 4, AppIdentifiers.idReasonsFault, 8), (Rui, 3, AppIdentifiers.idReasonsFault, 1),
                (Ana, 9, Leave, 8), (Ana, 10, Leave, 8), (Ana, 11, NextYear, 4) })
                db.Add(new AbsenceDto { IdEmployees = employee, Reason = reason, DateOfProccess = Nov(day), StartDate = Nov(day, 9), EndDate = Nov(day, 9 + hours), Hours = hours, Approved = true });
            // Rui's 6th is neither approved nor approved by a superior, so the reports either
            // leave it out or show it as not approved.
            foreach (var (employee, day, days, approved) in new[] { (Ana, 5, 1f, true), (Ana, 6, 1f, true), (Rui, 5, 0.5f, true), (Rui, 6, 1f, false) })
                db.Add(new VacationDto { IdEmployees = employee, DateOfProccess = Nov(day), StartDate = Nov(day), EndDate = Nov(day, 23, 59), NumberDays = days, Approved = approved, ApprovedBySuperior = approved });
            // Older carries 3 days forward, giving Ana 25 days in total against Rui's 22.
            db.Add(new VacationResumeDto { IdEmployee = Ana, Year = 2026, Total = 22, Older = 3 });
            db.Add(new VacationResumeDto { IdEmployee = Rui, Year = 2026, Total = 22 });
            // Extra rows from a test go in before Save, so they are written with the rest.
            more?.Invoke(db);
            db.Save();
            return file;
        }

        // Schedule "Late 10:00-19:00" for Ana on 3 Nov (an approved schedule change)
        private static void LateOnThe3rd(JsonDatabase db)
        {
            // The fetched schedule object becomes a new row once it gets a new id; Normal itself
            // stays in the data.
            var late = db.Get<ScheduleDto>(Normal);
            late.IdSchedules = Late;
            (late.Name, late.Abbreviation, late.EntryHour, late.ExitHour) = ("Late 10:00-19:00", "L", new DateTime(2000, 1, 1, 10, 0, 0), new DateTime(2000, 1, 1, 19, 0, 0));
            // Only the times of day of the entry and exit matter to the reports, which show them
            // as "L - 10:00 - 19:00".
            db.Add(late);
            // A status 1 change from Normal to Late on the 3rd moves Ana's 3rd onto the Late
            // schedule in the schedule and employee reports.
            db.Add(new ScheduleChangeDto { IdEmployee = Ana, Date = Nov(3), IdScheduleBefore = Normal, IdScheduleAfter = Late, Status = 1 });
        }

        /// <summary>
        /// Approved time movements from one fixed device, which the movements report names
        /// "System"; workCode carries the task code for task clockings.
        /// </summary>
        private static MovementDto Clock(Guid employee, DateTime date, Guid type, string workCode = null) =>
            new MovementDto { IdEmployee = employee, Date = date, MovimentType = type, WorkCode = workCode, Device = Guid.Parse("00000002-0000-4000-8000-000000000009"), Approved = true, IsTimeMoviment = true };

        // A clocking of a day with clockings (entry 0: none, the minimum date)
        private static DateTime Clocking(int day, int entry, int hour) => entry == 0 ? new DateTime(2000, 1, 1) : Nov(day, hour);

        /// <summary>
        /// Each call opens the file anew and wraps it in a ReportsManager, whose Absence, Employee,
        /// Schedule and TaskManagement properties hold the report classes.
        /// </summary>
        private static ReportsManager Reports(string file) => new ReportsManager(TestStart.Open(file));

        /// <summary>
        /// Checks absenteeism, the absence day grid and the per-reason totals over the same rows,
        /// so each absence is counted once in each report.
        /// </summary>
        [Fact]
        public void AbsenceReports_CountEachDaysAbsencesOnceAgainstTheExpectedHours()
        {
            var reports = Reports(Data()).Absence;

            // Ana: expected 8+6+8 plus the 2h that discounted them = 24h; 2h absence + 8h fault = 41.67%. Rui: 1h of 24h.
            var absenteeism = reports.GetAbsenteeismReport(new List<Guid> { Ana, Rui }, Nov(2), Nov(4));
            // Hours are formatted as hh:mm and percentages with two decimals; Absences holds the
            // justified reason's hours and TotalFaults the fault reason's hours.
            Assert.Equal(new[] { ("24:00", "02:00", "08:00", "41.67%"), ("24:00", "00:00", "01:00", "4.17%") },
                absenteeism.Items.Select(x => (x.MinWorkHours, x.Absences, x.TotalFaults, x.Absenteeism)));
            // The total is pooled, not averaged per row: (10h + 1h) / (24h + 24h) = 22.92%.
            Assert.Equal("22.92%", absenteeism.Totals.TotalAbsenteeism);
            // Ana's 8h fault plus Rui's 1h.
            Assert.Equal(TimeSpan.FromHours(9), absenteeism.Totals.TotalFault);

            // The range runs Monday to Friday, giving five day cells per employee.
            var absence = reports.GetAbsenceReport(Both, Nov(2), Nov(6));
            // Rui's unapproved 6th adds nothing, leaving his half day; Ana's 2 are the 5th and
            // 6th.
            Assert.Equal(new[] { ("2", "02:00", "08:00"), ("0.5", "00:00", "01:00") }, absence.Select(x => (x.Vacancies, x.JustAbsences, x.InjustAbsences)));
            // The 2nd has no absence and stays empty; absences show an abbreviation with hours,
            // and vacation days show only an abbreviation.
            Assert.Equal(new[] { "", "DR - 02:00", "F - 08:00", "F", "F" }, absence[0].Days.Select(d => d.Value));
            // The Doctor cell takes its reason's back color.
            Assert.Equal("#FF0000", absence[0].Days[1].BackgroundColor);

            // Doctor's 2h on a 6h day is not a whole day; the 8h fault is; absences without a day of work count whole
            var types = reports.GetAbsenceTypeReport(Both, Nov(2), Nov(11), null, 0);
            // Option 0 with a null reason list takes every reason; rows come per employee and
            // reason, Ana's first. Rui's 1h fault on an 8h day gives 0 whole days, and Ana's Leave
            // adds 8h + 8h = 16:00.
            Assert.Equal(new[] { ("Doctor", "0", "1", "02:00"), ("Fault", "1", "1", "08:00"), ("Leave", "2", "2", "16:00"), ("Next year", "1", "1", "04:00"), ("Fault", "0", "1", "01:00") },
                types.Select(x => (x.Reason, x.EntireDays, x.AbsenceDays, x.AbsenceTime)));
        }

        /// <summary>
        /// Checks the yearly vacation figures, the resume and the month grid by group over the same
        /// vacations and leave.
        /// </summary>
        [Fact]
        public void VacationReports_CountApprovedDaysAndTheAbsencesThatDiscountFromVacations()
        {
            var reports = Reports(Data()).Absence;

            // Ana: 2 vacation days + 2 leave days of the 25 (22 + 3 older); the 4h next-year absence is half a day
            var year = reports.GetVacationReport(Both, 2026, false, false);
            // Saldo is the total minus the days enjoyed, 25 - 4 = 21 and 22 - 0.5 = 21.5, each
            // shown with one decimal.
            Assert.Equal(new[] { ("4.0", "25.0", "21.0", "4.0", "0.5"), ("0.5", "22.0", "21.5", "0.5", "0.0") },
                year.Select(x => (x.Vacancies, x.TotVacancies, x.Saldo, x.Enjoyed, x.AbsencesNextYear)));
            // With both flags false, the weekend between splits the periods, unlike the grouped
            // form in the next test.
            Assert.Equal("5-6; 9-10", year[0].GridColumnEmployee11);

            // AbsencesYear holds the leave days that discount from vacations, 2 for Ana, and
            // Approved adds them to her 2 approved vacation days.
            var resume = reports.GetVacationResumeReport(Both, 2026);
            Assert.Equal(new[] { ("25.0", "4.0", "2.0", "21.0"), ("22.0", "0.5", "0.0", "21.5") }, resume.Select(x => (x.Total, x.Approved, x.AbsencesYear, x.Balance)));

            // November: approved (FA, half day FA2), not approved (FM), leave shown by its code
            var group = reports.GetVacationByGroupReport(Both, 2026, 0, 11);
            // Skip(4) starts at the 5th; Saturday and Sunday show only their weekday, and Monday
            // the 9th shows the leave by its code.
            Assert.Equal(new[] { "Qui FA", "Sex FA", "Sab", "Dom", "Seg LV" }, group.Rows[0].Days.Skip(4).Take(5).Select(d => d.Value));
            Assert.Equal(new[] { "Qui FA2", "Sex FM" }, group.Rows[1].Days.Skip(4).Take(2).Select(d => d.Value));
            // The arrays are zero-based, so index 4 is the 5th: Ana's 1 day plus Rui's 0.5 gives
            // 1.5, and index 5 holds Rui's unapproved day.
            Assert.Equal((1.5, 1.0), (group.Totals[0].ApprovedByDay[4], group.Totals[0].NotApprovedByDay[5]));
            // A row has 31 day cells even for November's 30 days.
            Assert.Equal(31, group.Rows[0].Days.Count);
        }

        /// <summary>
        /// Adds a vacation on the 12th to see where vacation periods split.
        /// </summary>
        [Fact]
        public void VacationReport_GroupsPeriodsAcrossDaysOffButNotAcrossWorkingDays()
        {
            // Ana also takes Thu 12 Nov: Wed 11 (a working day) lies between, only the weekend between 6 and 9
            var reports = Reports(Data(db => db.Add(new VacationDto { IdEmployees = Ana, DateOfProccess = Nov(12), StartDate = Nov(12), EndDate = Nov(12, 23, 59), NumberDays = 1f, Approved = true, ApprovedBySuperior = true }))).Absence;

            // With both flags true, the 5th-6th, the weekend and the leave of the 9th-10th join
            // into one period of 4 counted days. The 11th holds only the next-year absence, so the
            // 12th starts a new period.
            Assert.Equal("5-10 [4]; 12 [1]", reports.GetVacationReport(Both, 2026, true, true)[0].GridColumnEmployee11);
        }

        /// <summary>
        /// Covers empty and null inputs and the selection arguments of the type and group reports.
        /// </summary>
        [Fact]
        public void AbsenceReports_EmptyListsReasonOptionsAndPeriods()
        {
            var reports = Reports(Data()).Absence;

            // An empty id list gives no rows rather than an error; so does a null employee list
            // for the absence grid.
            Assert.Empty(reports.GetAbsenteeismReport(new List<Guid>(), Nov(2), Nov(4)).Items);
            Assert.Empty(reports.GetAbsenceReport(null, Nov(2), Nov(4)));
            Assert.Empty(reports.GetVacationByGroupReport(new List<EmployeeReportDto>(), 2026, 0, 11).Rows);
            // option 1: reasons that count for absenteeism, 2: the others; a reason list narrows the search
            Assert.Equal(new[] { "Doctor", "Fault", "Fault" }, reports.GetAbsenceTypeReport(Both, Nov(2), Nov(11), null, 1).Select(x => x.Reason));
            Assert.Equal(new[] { "Leave", "Next year" }, reports.GetAbsenceTypeReport(Both, Nov(2), Nov(11), null, 2).Select(x => x.Reason));
            // With a reason list, only those reasons are searched, whatever the option.
            Assert.Equal(new[] { "Leave" }, reports.GetAbsenceTypeReport(Both, Nov(2), Nov(11), new List<Guid> { Leave }, 0).Select(x => x.Reason));
            // quarter 3 of the year is October to December; a month past 12 is December
            Assert.Equal(new[] { 10, 11, 12 }, reports.GetVacationByGroupReport(Both, 2026, 1, 3).SelectedMonths.Select(m => m.Month));
            // A month above 12 yields December alone rather than an error or an empty list.
            Assert.Equal(12, Assert.Single(reports.GetVacationByGroupReport(Both, 2026, 0, 13).SelectedMonths).Month);
        }

        /// <summary>
        /// Covers schedule day counts, raw movements, closed days and meal allowance, with Ana's
        /// late day and three clockings added.
        /// </summary>
        [Fact]
        public void EmployeeReports_SchedulesMovementsClosedDaysAndMealAllowanceOfTheDays()
        {
            var file = Data(db =>
            {
                LateOnThe3rd(db);
                // Ana's two clockings fall on the 2nd; Rui's entry on the 3rd lies outside the
                // one-day movements range below.
                db.Add(Clock(Ana, Nov(2, 9), AppIdentifiers.idMovimentsTypeEntryWork));
                db.Add(Clock(Ana, Nov(2, 18), AppIdentifiers.idMovimentsTypeExitWork));
                db.Add(Clock(Rui, Nov(3, 9), AppIdentifiers.idMovimentsTypeEntryWork));
            });
            var reports = Reports(file).Employee;

            // November 2026: 9 days without schedule, 21 weekdays, Ana's 3rd on the late schedule
            Assert.Equal(new[] { ("Ana Silva", "Without schedule", "9"), ("Ana Silva", "Normal 09:00-18:00", "20"), ("Ana Silva", "Late 10:00-19:00", "1"), ("Rui Costa", "Without schedule", "9"), ("Rui Costa", "Normal 09:00-18:00", "21") },
                reports.GetEmployeesSchedulesReport(Both, Nov(1), Nov(30)).Select(x => (x.Name, x.ScheduleName, x.ScheduleEfectiveDays)));

            // A range from the 2nd to the 2nd covers that whole day, so 09:00 and 18:00 both
            // appear.
            Assert.Equal(new[] { ("Ana Silva", "Entry", Nov(2, 9), "System"), ("Ana Silva", "Exit", Nov(2, 18), "System") },
                reports.GetEmployeeMovimentsReport(Both, Nov(2), Nov(2)).Select(x => (x.Name, x.MtName, x.Date, x.DeviceName)));

            // With true, only closed days are listed: Ana's 2nd and Rui's 4th, Ana's first.
            Assert.Equal(new[] { (Ana, Nov(2)), (Rui, Nov(4)) }, reports.GetEmployeesDaysClosedReport(new List<Guid> { Ana, Rui }, Nov(1), Nov(30), true).Select(x => (x.IdEmployee, x.Date)));
            // With false, all six work resumes of the two employees are listed, closed or not.
            Assert.Equal(6, reports.GetEmployeesDaysClosedReport(new List<Guid> { Ana, Rui }, Nov(1), Nov(30), false).Count);

            // a day without meal is a discount, listed with its clockings; Rui has meal every day
            var meal = reports.GetMealAllowanceReport(new List<Guid> { Ana, Rui }, Nov(1), Nov(30));
            // Ana's meal flags 1, 0, 0 give one credit and two discounts; Rui's 1, 1, 1 give three
            // credits.
            Assert.Equal(new[] { (Ana, 2, 1), (Rui, 0, 3) }, meal.Employees.Select(x => (x.IdEmployee, x.TotalDiscounts, x.TotalCredit)));
            // Only discount days become rows. Effective hours follow the work resume, 17 - 11 =
            // 6h. The 4th has no clockings, so M1 and M4 are empty, and Discounts reads 1, then 2.
            // The schedule column shows 09:00-18:00 on the 3rd despite the late change.
            Assert.Equal(new[] { (Nov(3), "11:00", "18:00", "[09:00-18:00]", "06:00", "1"), (Nov(4), "", "", "[09:00-18:00]", "00:00", "2") },
                meal.Rows.Select(x => (x.Date, x.M1, x.M4, x.Schedule, x.Effective, x.Discounts)));
            // No employees give no totals.
            Assert.Empty(reports.GetMealAllowanceReport(new List<Guid>(), Nov(1), Nov(30)).Employees);
        }

        [Fact]
        public void EmployeeReports_PersonalDataChangesBirthdaysCareerAndCustomExport()
        {
            // A career function created per run, linked to both employees over different date
            // ranges.
            var operatorFunction = Guid.NewGuid();
            var file = Data(db =>
            {
                // Gender 1 is reported as "Female"; the city id matches the Value of Ana's change
                // row below, and both are shown by the name "General".
                var ana = db.Get<EmployeeDto>(Ana);
                (ana.DateBirthDecrypt, ana.FiscalNumberDecrypt, ana.Gender, ana.City) = (new DateTime(1990, 11, 20), "123456789", 1, Guid.Parse("00000002-0000-4000-8000-000000000005"));
                db.Update(ana);
                var rui = db.Get<EmployeeDto>(Rui);
                rui.DateBirthDecrypt = new DateTime(1985, 3, 2);
                db.Update(rui);
                db.Add(new CareerFunctionDto { IdCareerFunction = operatorFunction, Name = "Operator" });
                // Ana's function runs through 2099, so it covers 1 June 2026; Rui's ended in 2025.
                db.Add(new EmployeeCareerFunctionDto { IdEmployee = Ana, IdCareerFunction = operatorFunction, StartDate = new DateTime(2026, 1, 1), EndDate = new DateTime(2099, 12, 31) });
                db.Add(new EmployeeCareerFunctionDto { IdEmployee = Rui, IdCareerFunction = operatorFunction, StartDate = new DateTime(2025, 1, 1), EndDate = new DateTime(2025, 12, 31) });
                // Only approved rows appear in the history, so Rui's pending address change on the
                // 3rd is dropped.
                db.Add(new EmployeeDataChangedDto { IdEmployees = Ana, Name = "city", Value = "00000002-0000-4000-8000-000000000005", OldValue = "", Approved = true, CreatedAt = Nov(1) });
                db.Add(new EmployeeDataChangedDto { IdEmployees = Rui, Name = "personalEmail", Value = "b@x", OldValue = "a@x", Approved = true, CreatedAt = Nov(2) });
                db.Add(new EmployeeDataChangedDto { IdEmployees = Rui, Name = "address", Value = "Rua 1", Approved = false, CreatedAt = Nov(3) });
            });
            var reports = Reports(file).Employee;

            // Birth dates are formatted yyyy-MM-dd; Rui has no fiscal number, so it stays null
            // here but becomes "" in the custom export.
            Assert.Equal(new[] { ("Ana Silva", "1990-11-20", "123456789"), ("Rui Costa", "1985-03-02", null) },
                reports.GetEmployeeReport(new List<Guid> { Ana, Rui }).Select(x => (x.Name, x.DateBirth, x.FiscalNumber)));
            var detail = Assert.Single(reports.GetEmployeesDetailReport(new List<Guid> { Ana }));
            // Neither Data nor this test sets a join date, so 6 Jan 2020 comes from the file
            // TestStart.DataFile supplies.
            Assert.Equal(("Female", "General", "General", new DateTime(2020, 1, 6)), (detail.Gender, detail.CityName, detail.Department, detail.JoinDate));

            // approved changes, newest first, a city shown by its name; the pending one is left out
            Assert.Equal(new[] { (Rui, "Personal email", "b@x"), (Ana, "City", "General") },
                reports.GetEmployeesDataChangedHistoricReport().Select(x => (x.IdEmployee, x.NameType, x.ValueText)));

            // From 5 Nov, Ana's 20 Nov birthday is found and Rui's 2 March is not; from 1 July
            // neither is.
            Assert.Equal(Ana, Assert.Single(reports.GetBirthdaysReport(Nov(5))).IdEmployee);
            Assert.Empty(reports.GetBirthdaysReport(new DateTime(2026, 7, 1)));
            // Only functions whose range holds the date count, so Rui's 2025 function leaves him
            // out.
            Assert.Equal((Ana, "Operator"), reports.GetCareerFunctionReport(Both, new DateTime(2026, 6, 1)).Select(x => (x.IdEmployee, x.CareerFunction)).Single());

            // The ids are passed Rui first, but the rows come back Ana first.
            var export = reports.GetEmployeesCustomExportReport(new List<Guid> { Rui, Ana });
            // Rui's missing function, city and fiscal number come back as empty strings.
            Assert.Equal(new[] { ("Ana Silva", "Operator", "General", "123456789", new DateTime(1990, 11, 20)), ("Rui Costa", "", "", "", new DateTime(1985, 3, 2)) },
                export.Select(x => (x.Name, x.Category, x.CityName, x.FiscalNumberDecrypt, x.DateBirthDecrypt)));
        }

        /// <summary>
        /// Checks the week, month and year grids with the late schedule change, and that the month
        /// report stores each month's balance.
        /// </summary>
        [Fact]
        public void ScheduleReports_ShowEachDaysScheduleVacationAndAbsenceAndKeepTheMonthBalance()
        {
            var file = Data(db =>
            {
                LateOnThe3rd(db);
                // A 4h October balance for Ana, which the November report subtracts from her
                // expected hours.
                db.Add(new EmployeeMonthBalanceDto { IdEmployees = Ana, Year = 2026, Month = 10, Balance = 4 });
            });
            // The logic object is kept so stored balances can be read and updated through its CRUD
            // service.
            var logic = TestStart.Open(file);
            var reports = new ReportsManager(logic).Schedule;

            // a system fault (Ana's 4th) is not shown; Rui's vacation of the 6th is not approved
            var week = reports.GetScheduleByWeekReport(Both, Nov(2), Nov(8)).ScheduleByWeekData;
            // Cells read reason, then schedule abbreviation and hours. The 3rd shows Doctor with
            // the Late schedule, Thursday and Friday show Ana's vacation, and Saturday has no
            // schedule.
            Assert.Equal(new[] { "N - 09:00 - 18:00", "DR - L - 10:00 - 19:00", "N - 09:00 - 18:00", "F - N - 09:00 - 18:00", "F - N - 09:00 - 18:00", "Without schedule" },
                new[] { week[0].GridColumnEmployeeWeekSeg, week[0].GridColumnEmployeeWeekTer, week[0].GridColumnEmployeeWeekQua, week[0].GridColumnEmployeeWeekQui, week[0].GridColumnEmployeeWeekSex, week[0].GridColumnEmployeeWeekSab });
            // Rui's approved half day shows on Thursday; Friday shows his schedule alone.
            Assert.Equal(("F - N - 09:00 - 18:00", "N - 09:00 - 18:00"), (week[1].GridColumnEmployeeWeekQui, week[1].GridColumnEmployeeWeekSex));

            // Ana: 21 weekdays x 8h - 4h of October - 16h of vacation = 148h expected, 19 days x 8h on schedule
            var month = reports.GetScheduleByMonthReport(Both, 2026, 11, true, true);
            // For Rui, the half day still removes one schedule day and 8h, giving 20 schedules and
            // 160h; his expected 160h has no October balance to subtract.
            Assert.Equal(new[] { ("2", "19", "152", "148", "4", "16"), ("0.5", "20", "160", "160", "0", "8") },
                month.Employees.Select(x => (x.Vacations, x.NumberSchedules, x.NumberHoursSchedule, x.NumberHoursExpected, x.Balance, x.NumberHoursVacations)));
            // Day01 is Sunday and empty; month cells join reason and schedule abbreviations with
            // "-", and Ana's fault on the 4th does not appear.
            Assert.Equal(new[] { "", "N", "DR-L", "N", "F-N", "F-N" }, new[] { month.Employees[0].Day01, month.Employees[0].Day02, month.Employees[0].Day03, month.Employees[0].Day04, month.Employees[0].Day05, month.Employees[0].Day06 });
            // Leave on Monday the 9th keeps the Normal abbreviation beside its own.
            Assert.Equal("LV-N", month.Employees[0].Day09);
            Assert.Equal(new[] { "DR", "LV", "NY" }, month.Reasons.Select(r => r.Abbreviation));
            // November's balance is kept, and rewritten when October's changes
            var october = logic.CrudService.GetByColumn<EmployeeMonthBalanceDto>(10, "Month").Single();
            october.Balance = 6;
            logic.CrudService.Update(october);
            // Running the report again recomputes November's stored balance from October's new 6h.
            reports.GetScheduleByMonthReport(Both, 2026, 11, true, true);
            // Ordering by Item1 == Rui puts Ana (false) first; Rui's November balance is stored as
            // 0.
            Assert.Equal(new[] { (Ana, 6), (Rui, 0) }, logic.CrudService.GetByColumn<EmployeeMonthBalanceDto>(11, "Month").Select(x => (x.IdEmployees, x.Balance)).OrderBy(x => x.Item1 == Rui));

            var year = reports.GetScheduleByYearReport(Both, 2026, false);
            // 2 employees times 12 months give 24 rows.
            Assert.Equal(24, year.Employees.Count);
            // The year grid shows vacation days as "F" alone, without the schedule the month grid
            // adds.
            Assert.Equal(new[] { "", "N", "DR-L", "N", "F", "F" }, year.Employees.Single(x => x.IdEmployee == Ana && x.Month == 11).Days.Take(6).Select(d => d.Value));
            // Rui has no data in October, so every day cell is empty.
            Assert.All(year.Employees.Single(x => x.IdEmployee == Rui && x.Month == 10).Days, d => Assert.Equal("", d.Value));
            Assert.Empty(reports.GetScheduleByYearReport(new List<EmployeeReportDto>(), 2026, false).Employees);
        }

        /// <summary>
        /// Task time adds start-to-stop pairs per employee and day, with sub-tasks counted under
        /// their parent.
        /// </summary>
        [Fact]
        public void TaskManagementReports_AddTheTimeBetweenEachTasksStartAndStop()
        {
            Guid assembly = Guid.NewGuid(), packing = Guid.NewGuid();
            Guid start = AppIdentifiers.idMovimentsTypeTaskStart, stop = AppIdentifiers.idMovimentsTypeTaskStop;
            var file = Data(db =>
            {
                db.Add(new TaskManagementDto { IdTaskManagement = assembly, Code = "T100", Name = "Assembly" });
                // T101 gets no explicit id; the report reaches it through IdParent.
                db.Add(new TaskManagementDto { Code = "T101", Name = "Assembly check", IdParent = assembly });
                db.Add(new TaskManagementDto { IdTaskManagement = packing, Code = "T200", Name = "Packing" });
                // Task clockings carry the task code as work code, and each start has a matching
                // stop on the same day.
                foreach (var m in new[] { Clock(Ana, Nov(2, 9, 5), start, "T100"), Clock(Ana, Nov(2, 11, 5), stop, "T100"), Clock(Ana, Nov(2, 14), start, "T101"), Clock(Ana, Nov(2, 15, 30), stop, "T101"),
                                          Clock(Rui, Nov(2, 9), start, "T200"), Clock(Rui, Nov(2, 12), stop, "T200"), Clock(Rui, Nov(3, 10), start, "T100"), Clock(Rui, Nov(3, 10, 45), stop, "T100") })
                    db.Add(m);
                // Turns on AllDaysInReports, which makes the calendar report below list Ana's 3rd
                // with no tasks.
                db.Execute("UPDATE [Parameters] SET value = 'True' WHERE name = 'AllDaysInReports'");
            });
            var reports = Reports(file).TaskManagement;

            // Assembly gathers its sub-task: Ana 2h + 1h30 on the 2nd, Rui 45 min on the 3rd
            var tasks = reports.GetTaskManagementReport(new List<Guid> { assembly, packing }, Nov(2), Nov(3), true);
            // Assembly adds Ana's 120 + 90 minutes and Rui's 45, giving 255; Packing is Rui's 180.
            Assert.Equal(new[] { ("Assembly", TimeSpan.FromMinutes(255)), ("Packing", TimeSpan.FromHours(3)) }, tasks.TaskManagement.Select(x => (x.Name, x.TotalEfectiveHours)));
            // Each task row per date is followed by the employees who worked on it that date.
            Assert.Equal(new[] { ("Assembly", Nov(2), "03:30"), ("Ana Silva", Nov(2), "03:30"), ("Assembly", Nov(3), "00:45"), ("Rui Costa", Nov(3), "00:45"), ("Packing", Nov(2), "03:00"), ("Rui Costa", Nov(2), "03:00") },
                tasks.Rows.Select(x => (x.Name, x.Date, x.EfectiveHours)));
            // Ana's employee id is not a task id, so nothing matches.
            Assert.Empty(reports.GetTaskManagementReport(new List<Guid> { Ana }, Nov(2), Nov(3)).Rows);

            // one row per day and task code, its clockings as entry and exit
            var employees = reports.GetEmployeeTaskManagementReport(new List<Guid> { Ana, Rui }, Nov(2), Nov(3));
            // ExtraInfo shows the task name for each code, and the sub-task keeps its own name
            // here.
            var expected = new[] { (Ana, Nov(2), "09:05", "11:05", "02:00", "Assembly"), (Ana, Nov(2), "14:00", "15:30", "01:30", "Assembly check"), (Rui, Nov(2), "09:00", "12:00", "03:00", "Packing"), (Rui, Nov(3), "10:00", "10:45", "00:45", "Assembly") };
            Assert.Equal(expected, employees.Rows.Select(x => (x.IdEmployee, x.Date, x.MovEntry1, x.MovExit1, x.EfectiveHours, x.ExtraInfo)));
            // Ana has 120 + 90 = 210 minutes and Rui 180 + 45 = 225.
            Assert.Equal(new[] { TimeSpan.FromMinutes(210), TimeSpan.FromMinutes(225) }, employees.TaskManagement.Select(x => x.TotalEfectiveHours));

            // without schedule: by calendar day; with AllDaysInReports a day without tasks is listed empty
            var calendar = reports.GetEmployeeTaskManagementWithoutScheduleReport(new List<Guid> { Ana, Rui }, Nov(2), Nov(3));
            // Ana's empty 3rd comes after her two rows of the 2nd; Rui worked both days, so he
            // gets no empty row.
            Assert.Equal(expected.Take(2).Append((Ana, Nov(3), "", "", "00:00", "")).Concat(expected.Skip(2)),
                calendar.Rows.Select(x => (x.IdEmployee, x.Date, x.MovEntry1, x.MovExit1, x.EfectiveHours, x.ExtraInfo)));
            // Empty days add nothing, so the totals match the scheduled form.
            Assert.Equal(new[] { TimeSpan.FromMinutes(210), TimeSpan.FromMinutes(225) }, calendar.TaskManagement.Select(x => x.TotalEfectiveHours));
        }
    }
}
