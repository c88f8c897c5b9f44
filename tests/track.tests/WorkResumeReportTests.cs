/*
 * Checks the WorkResumeReport methods against work resume rows written straight into the data
 * file, so every figure comes from the stored fields. Resume builds one stored day. Data adds days
 * for TestStart.Ana and TestStart.Rui from Monday to Wednesday, together with an absence, a
 * vacation, extra hour details, typed extra hours and an hour package, and returns the report
 * object from ReportsManager. Each test asks one report method for a range and compares its
 * formatted text. The last test writes spreadsheets with UtilsHelper.GenerateExcelFile and opens
 * them again with ClosedXML to check headers, cells and the table range.
 */
using System.Data;
using ClosedXML.Excel;
using track.application.Dtos.Aggregates;
using track.application.Logic;
using track.application.Reporting;
using track.domain;
using track.domain.Constants;
using track.domain.Entities;
using track.infrastructure;
using track.resources.Resources.Localization;
using Xunit;

namespace track.tests
{
    // Job C1: the work resume reports over stored work resumes (not recalculated); job C7: the spreadsheet out.
    public class WorkResumeReportTests
    {
        /// <summary>
        /// Every range starts on this Monday; Monday.AddDays(4) makes a Monday-to-Friday range.
        /// </summary>
        private static readonly DateTime Monday = new DateTime(2026, 12, 7);
        private static readonly List<Guid> Ids = new List<Guid> { TestStart.Ana, TestStart.Rui };
        /// <summary>
        /// The report results come back in this list's order, so index 0 is TestStart.Ana and index
        /// 1 is TestStart.Rui.
        /// </summary>
        private static readonly List<EmployeeReportDto> Employees = new List<EmployeeReportDto>
        {
            new EmployeeReportDto { IdEmployees = TestStart.Ana, Number = 1, Name = "Ana Silva", DepartmentName = "General" },
            new EmployeeReportDto { IdEmployees = TestStart.Rui, Number = 2, Name = "Rui Costa", DepartmentName = "General" }
        };

        // A day's work resume as the engine stores it: durations on 2000-01-01 (and their TimeSpan twins), clockings in M1..
        private static WorkResumeDto Resume(Guid employee, int day, string min, string efective, string extra, string late, string clockings)
        {
            // Lateness is flagged only when the late text is not 00:00.
            var date = new DateTime(2026, 12, day);
            var w = new WorkResumeDto
            {
                IdWorkResume = Guid.NewGuid(), IdEmployee = employee, Date = date, Day = day, Month = 12, Year = 2026,
                IdSchedule = Guid.Parse("0000000d-0000-4000-8000-000000000001"), IdWorkInformation = Guid.Parse("00000009-0000-4000-8000-000000000002"),
                StartOfDay = date.AddHours(4), EndOfDay = date.AddHours(28).AddSeconds(-1), ExtraHoursAproved = true, ExtraHoursToDisplay = extra,
                Late = late != "00:00", NightWork = AppConstants.MinimunDate, BackColor = "", TextColor = ""
            };
            // Each TimeSpan twin is set inside the expression that sets its DateTime field, so
            // both always hold the same duration.
            w.MinWorkHours = AppConstants.MinimunDate + (w.MinWorkHoursTimeSpan = TimeSpan.Parse(min));
            w.EfectiveWorkHours = AppConstants.MinimunDate + (w.EfectiveWorkHoursTimeSpan = TimeSpan.Parse(efective));
            w.ExtraHours = AppConstants.MinimunDate + (w.ExtraHoursTimeSpan = TimeSpan.Parse(extra));
            // The full effective time is effective plus extra, for example 08:00 + 00:30 = 08:30,
            // as the first report test expects.
            w.FullEfectiveWorkHours = AppConstants.MinimunDate + (w.FullEfectiveWorkHoursTimeSpan = w.EfectiveWorkHoursTimeSpan + w.ExtraHoursTimeSpan);
            w.LateTime = AppConstants.MinimunDate + (w.LateTimeTimeSpan = TimeSpan.Parse(late));
            // Ten MinimunDate values are padded on, so the ten-part tuple below always has enough
            // entries; four clockings fill M1 to M4 and leave M5 to M10 at MinimunDate.
            var m = clockings.Split(' ').Select(t => date + TimeSpan.Parse(t)).Concat(Enumerable.Repeat(AppConstants.MinimunDate, 10)).ToArray();
            (w.M1, w.M2, w.M3, w.M4, w.M5, w.M6, w.M7, w.M8, w.M9, w.M10) = (m[0], m[1], m[2], m[3], m[4], m[5], m[6], m[7], m[8], m[9]);
            return w;
        }

        // Ana: Mon 8h + 30min extra, Tue 7h40 and 20min late. Rui: Mon 6h with a 2h fault, Tue on vacation,
        // Wed 8h + 1h extra not approved, of which a 45min detail approved. Typed extra hours, Ana's hour package.
        private static WorkResumeReport Data(out LogicContext logic)
        {
            logic = TestStart.Open(TestStart.DataFile());
            var crud = logic.CrudService;
            crud.Add(Resume(TestStart.Ana, 7, "08:00", "08:00", "00:30", "00:00", "09:00 13:00 14:00 18:30"));
            crud.Add(Resume(TestStart.Ana, 8, "08:00", "07:40", "00:00", "00:20", "09:20 13:00 14:00 18:00"));
            var fault = Resume(TestStart.Rui, 7, "08:00", "06:00", "00:00", "00:00", "09:00 13:00 14:00 16:00");
            // This Monday is both a fault and on absences, which matches the 2-hour fault absence
            // added below.
            fault.Fault = fault.IsOnAbsences = true;
            crud.Add(fault);
            var notApproved = Resume(TestStart.Rui, 9, "08:00", "08:00", "01:00", "00:00", "09:00 13:00 14:00 19:00");
            // The day's overall extra is not approved, but its 45-minute detail is, and its
            // 15-minute detail is not, so the reports show 00:45 extra for this day.
            notApproved.ExtraHoursAproved = false;
            crud.Add(notApproved);
            crud.Add(new WorkResumeExtraHourDto { IdWorkResume = notApproved.IdWorkResume, ExtraHours = AppConstants.MinimunDate.AddMinutes(45), ExtraHoursApproved = true });
            crud.Add(new WorkResumeExtraHourDto { IdWorkResume = notApproved.IdWorkResume, ExtraHours = AppConstants.MinimunDate.AddMinutes(15), ExtraHoursApproved = false });
            crud.Add(new AbsenceDto { IdEmployees = TestStart.Rui, Reason = AppIdentifiers.idReasonsFault, StartDate = Monday, EndDate = Monday.AddHours(23), Hours = 2, Approved = true });
            crud.Add(new VacationDto { IdEmployees = TestStart.Rui, StartDate = Monday.AddDays(1), EndDate = Monday.AddDays(1), NumberDays = 1, Approved = true });
            crud.Add(new ExtraHourDto { IdEmployees = TestStart.Ana, Date = Monday, IdTypeExtraHours = AppIdentifiers.idTypeExtraHoursFirstExtraHour, Quantity = 2 });
            crud.Add(new ExtraHourDto { IdEmployees = TestStart.Rui, Date = Monday.AddDays(2), IdTypeExtraHours = AppIdentifiers.idTypeExtraHoursSundays, Quantity = 3 });
            // The 90 in Balance before the month and the approved 30 on Monday appear as 01:30 and
            // 00:30 in the day view.
            crud.Add(new HourPackageDto { IdEmployee = TestStart.Ana, Date = new DateTime(2026, 11, 1), Balance = 90 });
            crud.Add(new HourPackageResumeDto { IdEmployee = TestStart.Ana, Date = Monday, Total = 30, Approved = true });
            return new ReportsManager(logic).WorkResume;
        }

        [Fact]
        public void GetWorkResumeReport_ShowsEachStoredDayWithItsListsAndTotals()
        {
            // Only stored days are listed, so TestStart.Rui's vacation Tuesday does not appear and
            // there are four days for the two employees.
            var model = Data(out _).GetWorkResumeReport(Ids, Monday, Monday.AddDays(4), getParamExtraHours: true, getResume: true);

            Assert.Equal(new[] { "Ana Silva 2026-12-07", "Ana Silva 2026-12-08", "Rui Costa 2026-12-07", "Rui Costa 2026-12-09" },
                model.DayViewModel.Select(d => $"{d.Name} {d.DateStr}"));
            var ana = model.DayViewModel[0];
            Assert.Equal(("09:00", "18:30", "08:00", "08:00", "08:30", "00:30"), (ana.MovEntry1, ana.MovExit2, ana.ExpectedHours, ana.EfectiveHours, ana.FullEfectiveWorkHours, ana.ExtraHours));
            Assert.Equal(("2", "01:30", "00:30"), (ana.ExtraHoursFirstExtraHour, ana.PackageHoursMonthBefore, ana.PackageHoursBalanceDay));
            Assert.Equal(("00:45", "3"), (model.DayViewModel[3].ExtraHours, model.DayViewModel[3].ExtraHoursSundays));
            Assert.Equal("00:20", Assert.Single(model.DayDelaysViewModel).Late);
            Assert.Equal(TestStart.Rui, Assert.Single(model.DayFaultsViewModel).IdEmployee);
            Assert.Equal(TestStart.Rui, Assert.Single(model.SelectedEmployeesAbsences).IdEmployee);
            Assert.Equal(2, model.DayExtraHoursViewModel.Count);
            // TestStart.Ana expects 16:00 from two 8-hour days and worked 08:00 + 07:40 = 15:40.
            // TestStart.Rui worked 06:00 + 08:00 = 14:00, with 00:45 extra, 2 unjustified hours
            // and 3 Sunday extra hours.
            Assert.Equal(new[] { "16:00 15:40 00:30 0 0", "16:00 14:00 00:45 2 3" },
                model.Totals.Select(t => $"{t.Expected} {t.Efective} {t.Extra} {t.TotalInjustified} {t.TotalExtraHoursSunday}"));
        }

        [Fact]
        public void GetWorkingHoursAndWorkingDaysReports_AddTheHoursAndCountTheDays()
        {
            var report = Data(out _);

            var hours = report.GetWorkingHoursReport(Employees, Monday, Monday.AddDays(4));
            var days = report.GetWorkingDaysReport(Employees, Monday, Monday.AddDays(4));

            // The working hours report totals 00:00 extra for TestStart.Rui, whose Wednesday has
            // ExtraHoursAproved off, while the extra hours report counts the approved 45-minute
            // detail.
            Assert.Equal(new[] { "16:00 15:40 00:30", "16:00 14:00 00:00" }, hours.Select(e => $"{e.MinWorkHours} {e.TotalWorkHours} {e.TotalExtraHours}"));
            // Days holds one entry per day from Monday to Friday, empty where no resume is stored.
            Assert.Equal(new[] { "08:00", "07:40", "", "", "" }, hours[0].Days.Select(d => d.Value));
            var unit = Resx.Days.ToLower();
            // Counts in days: two expected, two worked and one with extra hours.
            Assert.Equal($"2 {unit} 2 {unit} 1 {unit}", $"{days[0].MinWorkHours} {days[0].TotalWorkHours} {days[0].TotalExtraHours}");
            // WE marks a worked day with extra and W a worked day without.
            Assert.Equal(new[] { "WE", "W", "", "", "" }, days[0].Days.Select(d => d.Value));
            Assert.Equal(new[] { "W", "", "W", "", "" }, days[1].Days.Select(d => d.Value));
        }

        [Fact]
        public void GetExtraHoursReport_CountsApprovedExtraHoursOnly()
        {
            var extra = Data(out _).GetExtraHoursReport(Employees, Monday, Monday.AddDays(4));

            // Durations are formatted as hours h minutes min, and only approved extra time is
            // counted.
            Assert.Equal(new[] { "0h30min", "0h45min" }, extra.Select(e => e.TotalExtraHours));
            Assert.Equal(new[] { "0h30min", "", "", "", "" }, extra[0].Days.Select(d => d.Value));
            Assert.Equal(new[] { "", "", "0h45min", "", "" }, extra[1].Days.Select(d => d.Value));
        }

        [Fact]
        public void GetWorkResumeWeekReport_PutsEachDayInItsColumnWithTheWeekDifference()
        {
            var week = Data(out _).GetWorkResumeWeekReport(Employees, Monday, Monday.AddDays(6)).WorkResumeByWeekData;

            // The Wednesday column shows 00:00 for TestStart.Ana, who has no resume that day.
            Assert.Equal(("08:00", "07:40", "00:00"), (week[0].GridColumnEmployeeWeekSeg, week[0].GridColumnEmployeeWeekTer, week[0].GridColumnEmployeeWeekQua));
            // The difference is worked minus minimum: 15:40 − 16:00 = −00:20 and 14:00 − 16:00 =
            // −02:00.
            Assert.Equal(new[] { "16:00 15:40 -00:20", "16:00 14:00 -02:00" }, week.Select(e => $"{e.WeekWork} {e.Observations} {e.Difference}"));
        }

        [Fact]
        public void GetMonthResumeWithExtraHoursReport_AddsWorkAbsencesAndVacations()
        {
            var month = Data(out _).GetMonthResumeWithExtraHoursReport(Employees, Monday, Monday.AddDays(4));

            var ana = month.Employees[0];
            Assert.Equal(("16h 0min", "15h 40min", "0h 30min", "0h 20min", "2 dia(s)"), (ana.MinWorkHours, ana.TotalWorkHours, ana.TotalExtraHours, ana.TotalLate, ana.DaysWork));
            var rui = month.Employees[1];
            // The 2-hour fault counts as unjustified and none as justified; the one vacation day
            // shows as Holidays.
            Assert.Equal(("14h 0min", "2h 0min", "0h 0min", "F - Fault (1);", $"1 {Resx.Day.ToLower()}"), (rui.TotalWorkHours, rui.InjustifiedAbsences, rui.JustifiedAbsences, rui.JustifyString, rui.Holidays));
            // The totals add both employees: 16h + 16h = 32h minimum and 15h40 + 14h = 29h40
            // worked.
            Assert.Equal(("32h 0min", "29h 40min", "2h 0min", 8, 1d), (month.TotalMinWorkHours, month.TotalWorkHours, month.TotalUnjustifiedAbsences, month.Absenteeism, month.TotalVacations));
        }

        [Fact]
        public void GetMonthResumeWithExtraHoursReport_SpreadsAWeeklyMinimumOverTheWorkDaysOfTheWholeWeek()
        {
            var report = Data(out var logic);
            // The shared schedule is made weekly with a 16-hour week minimum, and the report is
            // then asked for the Tuesday only.
            var normal = logic.CrudService.Get<ScheduleDto>(Guid.Parse("0000000d-0000-4000-8000-000000000001"));
            (normal.WeekSchedule, normal.MinWeekWorkHours) = (true, new DateTime(2000, 1, 1, 16, 0, 0));
            logic.CrudService.Update(normal);

            // Ana works Monday and Tuesday: a report of the Tuesday alone gives it half of the week's 16h
            var ana = report.GetMonthResumeWithExtraHoursReport(Employees, Monday.AddDays(1), Monday.AddDays(1)).Employees[0];

            Assert.Equal("8h 0min", ana.MinWorkHours);
        }

        [Fact]
        public void GetEmployeeTreatmentViewModel_GivesTheStoredDaysByNumberAndDate()
        {
            // Rows come ordered by employee number and then date; the approved 30-minute package
            // resume is attached to TestStart.Ana's Monday.
            var rows = Data(out _).GetEmployeeTreatmentViewModel(Ids, Monday, Monday.AddDays(4));

            Assert.Equal(new[] { "1 07 08:00 00:30", "1 08 07:40 00:00", "2 07 06:00 00:00", "2 09 08:00 01:00" },
                rows.Select(r => $"{r.Number} {r.Date:dd} {r.EfectiveWorkHours} {r.ExtraHoursToDisplay}"));
            Assert.Equal(30, rows[0].HourPackageResume.Total);
            Assert.Equal("00:20", rows[1].LateTime);
        }

        [Fact]
        public void WorkResumeReports_GiveNothingForNoEmployeesAndFillDaysWithoutResumeWhenAskedTo()
        {
            var report = Data(out var logic);

            // An empty list, a null list and a range with no stored days all give empty results
            // instead of errors.
            Assert.Empty(report.GetWorkResumeReport(new List<Guid>(), Monday, Monday).DayViewModel);
            Assert.Empty(report.GetWorkingHoursReport(null, Monday, Monday));
            Assert.Empty(report.GetExtraHoursReport(new List<EmployeeReportDto>(), Monday, Monday));
            Assert.Empty(report.GetMonthResumeWithExtraHoursReport(Employees, Monday.AddDays(20), Monday.AddDays(21)).Employees);

            // With both flags on, days without a stored resume are filled in: Monday to Saturday
            // is 6 days × 2 employees = 12 rows.
            logic.Parameters.ParametersDto.ShowExpectedHoursInAllReportDays = true;
            logic.Parameters.ParametersDto.AllDaysInReports = true;
            var days = report.GetWorkResumeReport(Ids, Monday, Monday.AddDays(5)).DayViewModel;
            var vacation = days.Single(d => d.IdEmployee == TestStart.Rui && d.Date == Monday.AddDays(1));
            // A filled vacation day has an empty IdWorkResume, the expected 08:00, the localized
            // vacation text and HasVacations S.
            Assert.Equal((Guid.Empty, "08:00", Resx.Vacations, "S"), (vacation.IdWorkResume, vacation.ExpectedHours, vacation.AbsenceInfo, vacation.HasVacations));
            Assert.Equal(12, days.Count);
            // Saturday still gets empty expected hours even with ShowExpectedHoursInAllReportDays
            // on.
            Assert.Equal("", days.Single(d => d.IdEmployee == TestStart.Ana && d.Date == Monday.AddDays(5)).ExpectedHours);
            var treatment = report.GetEmployeeTreatmentViewModel(Ids, Monday, Monday.AddDays(5));
            Assert.Equal(12, treatment.Count);
            // Of the 12 treatment rows, the 4 stored days are existing resumes and the other 8 are
            // marked IsNew.
            Assert.Equal(8, treatment.Count(r => r.WorkResume.IsNew));
        }

        [Fact]
        public void GenerateExcelFile_WritesTheTableOrTheListAndRefusesAPathItCannotWrite()
        {
            var logic = TestStart.Open(TestStart.DataFile());
            var folder = logic.RootPath;
            var table = new DataTable();
            table.Columns.Add("Name");
            table.Columns.Add("Number", typeof(int));
            table.Rows.Add("Ana Silva", 1);
            table.Rows.Add("Rui Costa", 2);
            var rows = Employees.Select(e => new EmployeeReportDto { Name = e.Name, Number = e.Number }).ToList();

            Assert.True(UtilsHelper.GenerateExcelFile(logic, Path.Combine(folder, "table.xlsx"), table));
            Assert.True(UtilsHelper.GenerateExcelFile(logic, Path.Combine(folder, "list.xlsx"), rows, new Dictionary<string, string> { { "Number", "Nº" }, { "Name", "Nome" } }));
            // The folder for this path would sit under the data.json file, so it cannot be
            // created, and the call returns false instead of throwing.
            Assert.False(UtilsHelper.GenerateExcelFile(logic, Path.Combine(folder, "data.json", "table.xlsx"), table));

            using (var book = new XLWorkbook(Path.Combine(folder, "table.xlsx")))
            {
                var sheet = book.Worksheet(Resx.Page);
                // The DataTable writer puts the column names in row 1 and the data from row 2 on,
                // so row 3 holds the second row, with the int column read back as a number.
                Assert.Equal(("Name", "Number", "Rui Costa", 2d), (sheet.Cell("A1").GetString(), sheet.Cell("B1").GetString(), sheet.Cell("A3").GetString(), sheet.Cell("B3").GetDouble()));
            }
            using (var book = new XLWorkbook(Path.Combine(folder, "list.xlsx")))
            {
                var sheet = book.Worksheet(Resx.Page);
                // The list writer takes its headers and column order from the dictionary, with
                // Number as Nº first and Name as Nome second, and wraps the header and both rows
                // in one table.
                Assert.Equal(("Nº", "Nome", "1", "Ana Silva", "Rui Costa"), (sheet.Cell("A1").GetString(), sheet.Cell("B1").GetString(), sheet.Cell("A2").GetString(), sheet.Cell("B2").GetString(), sheet.Cell("B3").GetString()));
                Assert.Equal("A1:B3", sheet.Tables.Single().RangeAddress.ToString());
            }
        }
    }
}
