using track.application.Dtos.Aggregates;
using track.application.Reporting;
using track.domain;
using track.domain.Entities;
using track.infrastructure;
using track.stubs;
using Xunit;

namespace track.tests
{
    // Jobs C2-C5: the report classes of ReportsManager (Absence, Employee, Schedule, TaskManagement) read the rows
    // put in the data (work resumes, absences, vacations, movements, tasks...) and compute their view models.
    public class ReportClassesTests
    {
        private static readonly Guid Ana = TestStart.Ana, Rui = TestStart.Rui;
        private static readonly Guid Normal = Guid.Parse("0000000d-0000-4000-8000-000000000001");
        private static readonly Guid Doctor = Guid.NewGuid(), Leave = Guid.NewGuid(), NextYear = Guid.NewGuid();
        private static readonly List<EmployeeReportDto> Both = new()
        {
            new EmployeeReportDto { IdEmployees = Ana, Number = 1, Name = "Ana Silva", DepartmentName = "General" },
            new EmployeeReportDto { IdEmployees = Rui, Number = 2, Name = "Rui Costa", DepartmentName = "General" }
        };

        private static DateTime Nov(int day, int hour = 0, int minute = 0) => new DateTime(2026, 11, day, hour, minute, 0);

        // The example data with Ana's and Rui's days of 2-4 Nov 2026 (Ana: 8h, 6h after a 2h doctor's absence that
        // discounts expected hours, 8h fault; Rui: 8h each, a 1h fault on the 3rd), then vacations on the 5th-6th
        // (Ana 2 days; Rui a half day and a day not approved) and Ana's absences of the 9th-11th that count as vacations.
        private static string Data(Action<JsonDatabase> more = null)
        {
            var file = TestStart.DataFile();
            var db = new JsonDatabase(file);
            var fault = db.Get<ReasonDto>(AppIdentifiers.idReasonsFault);
            fault.CountAbsenteeism = 1;
            db.Update(fault);
            db.Add(new ReasonDto { IdReasons = Doctor, Name = "Doctor", Abbreviation = "DR", BackColor = "#FF0000", TextColor = "#FFFFFF", CountAbsenteeism = 1, DiscountFromExpectedHours = 1 });
            db.Add(new ReasonDto { IdReasons = Leave, Name = "Leave", Abbreviation = "LV", Code = "LV", DiscountFromVacations = 1, ShowInVacations = 1 });
            db.Add(new ReasonDto { IdReasons = NextYear, Name = "Next year", Abbreviation = "NY", DiscountFromVacationsNextYear = 1 });
            foreach (var (employee, day, expected, meal, closed, entry) in new[] {
                (Ana, 2, 8, 1, true, 9), (Ana, 3, 6, 0, false, 11), (Ana, 4, 8, 0, false, 0),
                (Rui, 2, 8, 1, false, 9), (Rui, 3, 8, 1, false, 9), (Rui, 4, 8, 1, true, 9) })
                db.Add(new WorkResumeDto
                {
                    IdEmployee = employee, Date = Nov(day), StartOfDay = Nov(day, 4), EndOfDay = Nov(day + 1, 3, 59), IdSchedule = Normal, Meal = meal, Closed = closed,
                    MinWorkHoursTimeSpan = TimeSpan.FromHours(expected), EfectiveWorkHoursTimeSpan = TimeSpan.FromHours(entry == 0 ? 0 : 17 - entry),
                    M1 = Clocking(day, entry, entry), M2 = Clocking(day, entry, 13), M3 = Clocking(day, entry, 14), M4 = Clocking(day, entry, 18)
                });
            foreach (var (employee, day, reason, hours) in new[] {
                (Ana, 3, Doctor, 2), (Ana, 4, AppIdentifiers.idReasonsFault, 8), (Rui, 3, AppIdentifiers.idReasonsFault, 1),
                (Ana, 9, Leave, 8), (Ana, 10, Leave, 8), (Ana, 11, NextYear, 4) })
                db.Add(new AbsenceDto { IdEmployees = employee, Reason = reason, DateOfProccess = Nov(day), StartDate = Nov(day, 9), EndDate = Nov(day, 9 + hours), Hours = hours, Approved = true });
            foreach (var (employee, day, days, approved) in new[] { (Ana, 5, 1f, true), (Ana, 6, 1f, true), (Rui, 5, 0.5f, true), (Rui, 6, 1f, false) })
                db.Add(new VacationDto { IdEmployees = employee, DateOfProccess = Nov(day), StartDate = Nov(day), EndDate = Nov(day, 23, 59), NumberDays = days, Approved = approved, ApprovedBySuperior = approved });
            db.Add(new VacationResumeDto { IdEmployee = Ana, Year = 2026, Total = 22, Older = 3 });
            db.Add(new VacationResumeDto { IdEmployee = Rui, Year = 2026, Total = 22 });
            more?.Invoke(db);
            db.Save();
            return file;
        }

        // A clocking of a day with clockings (entry 0: none, the minimum date)
        private static DateTime Clocking(int day, int entry, int hour) => entry == 0 ? new DateTime(2000, 1, 1) : Nov(day, hour);

        private static ReportsManager Reports(string file) => new ReportsManager(TestStart.Open(file));

        [Fact]
        public void AbsenceReports_CountEachDaysAbsencesOnceAgainstTheExpectedHours()
        {
            var reports = Reports(Data()).Absence;

            // Ana: expected 8+6+8 plus the 2h that discounted them = 24h; 2h absence + 8h fault = 41.67%. Rui: 1h of 24h.
            var absenteeism = reports.GetAbsenteeismReport(new List<Guid> { Ana, Rui }, Nov(2), Nov(4));
            Assert.Equal(new[] { ("24:00", "02:00", "08:00", "41.67%"), ("24:00", "00:00", "01:00", "4.17%") },
                absenteeism.Items.Select(x => (x.MinWorkHours, x.Absences, x.TotalFaults, x.Absenteeism)));
            Assert.Equal("22.92%", absenteeism.Totals.TotalAbsenteeism);
            Assert.Equal(TimeSpan.FromHours(9), absenteeism.Totals.TotalFault);

            var absence = reports.GetAbsenceReport(Both, Nov(2), Nov(6));
            Assert.Equal(new[] { ("2", "02:00", "08:00"), ("0.5", "00:00", "01:00") }, absence.Select(x => (x.Vacancies, x.JustAbsences, x.InjustAbsences)));
            Assert.Equal(new[] { "", "DR - 02:00", "F - 08:00", "F", "F" }, absence[0].Days.Select(d => d.Value));
            Assert.Equal("#FF0000", absence[0].Days[1].BackgroundColor);

            // Doctor's 2h on a 6h day is not a whole day; the 8h fault is; absences without a day of work count whole
            var types = reports.GetAbsenceTypeReport(Both, Nov(2), Nov(11), null, 0);
            Assert.Equal(new[] { ("Doctor", "0", "1", "02:00"), ("Fault", "1", "1", "08:00"), ("Leave", "2", "2", "16:00"), ("Next year", "1", "1", "04:00"), ("Fault", "0", "1", "01:00") },
                types.Select(x => (x.Reason, x.EntireDays, x.AbsenceDays, x.AbsenceTime)));
        }

        [Fact]
        public void VacationReports_CountApprovedDaysAndTheAbsencesThatDiscountFromVacations()
        {
            var reports = Reports(Data()).Absence;

            // Ana: 2 vacation days + 2 leave days of the 25 (22 + 3 older); the 4h next-year absence is half a day
            var year = reports.GetVacationReport(Both, 2026, false, false);
            Assert.Equal(new[] { ("4.0", "25.0", "21.0", "4.0", "0.5"), ("0.5", "22.0", "21.5", "0.5", "0.0") },
                year.Select(x => (x.Vacancies, x.TotVacancies, x.Saldo, x.Enjoyed, x.AbsencesNextYear)));
            Assert.Equal("5-6; 9-10", year[0].GridColumnEmployee11);

            var resume = reports.GetVacationResumeReport(Both, 2026);
            Assert.Equal(new[] { ("25.0", "4.0", "2.0", "21.0"), ("22.0", "0.5", "0.0", "21.5") }, resume.Select(x => (x.Total, x.Approved, x.AbsencesYear, x.Balance)));

            // November: approved (FA, half day FA2), not approved (FM), leave shown by its code
            var group = reports.GetVacationByGroupReport(Both, 2026, 0, 11);
            Assert.Equal(new[] { "Qui FA", "Sex FA", "Sab", "Dom", "Seg LV" }, group.Rows[0].Days.Skip(4).Take(5).Select(d => d.Value));
            Assert.Equal(new[] { "Qui FA2", "Sex FM" }, group.Rows[1].Days.Skip(4).Take(2).Select(d => d.Value));
            Assert.Equal((1.5, 1.0), (group.Totals[0].ApprovedByDay[4], group.Totals[0].NotApprovedByDay[5]));
            Assert.Equal(31, group.Rows[0].Days.Count);
        }

        [Fact]
        public void AbsenceReports_EmptyListsReasonOptionsAndPeriods()
        {
            var reports = Reports(Data()).Absence;

            Assert.Empty(reports.GetAbsenteeismReport(new List<Guid>(), Nov(2), Nov(4)).Items);
            Assert.Empty(reports.GetAbsenceReport(null, Nov(2), Nov(4)));
            Assert.Empty(reports.GetVacationByGroupReport(new List<EmployeeReportDto>(), 2026, 0, 11).Rows);
            // option 1: reasons that count for absenteeism, 2: the others; a reason list narrows the search
            Assert.Equal(new[] { "Doctor", "Fault", "Fault" }, reports.GetAbsenceTypeReport(Both, Nov(2), Nov(11), null, 1).Select(x => x.Reason));
            Assert.Equal(new[] { "Leave", "Next year" }, reports.GetAbsenceTypeReport(Both, Nov(2), Nov(11), null, 2).Select(x => x.Reason));
            Assert.Equal(new[] { "Leave" }, reports.GetAbsenceTypeReport(Both, Nov(2), Nov(11), new List<Guid> { Leave }, 0).Select(x => x.Reason));
            // quarter 3 of the year is October to December; a month past 12 is December
            Assert.Equal(new[] { 10, 11, 12 }, reports.GetVacationByGroupReport(Both, 2026, 1, 3).SelectedMonths.Select(m => m.Month));
            Assert.Equal(12, Assert.Single(reports.GetVacationByGroupReport(Both, 2026, 0, 13).SelectedMonths).Month);
        }
    }
}
