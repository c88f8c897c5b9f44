/*
 * Integration tests that clock employees through the core logic, recalculate their days and check
 * the resulting work resumes, extra hours records, hour packages and day statistics. Each test
 * opens its own fresh copy of the example data, so no test sees another's changes. Clock adds
 * movements through the same check a manual online clocking uses, and Recalc runs RecalcData for
 * one day and reads back its single resume. Param and Change alter settings or rows and then
 * reload them into the logic before the next calculation. Durations are compared as times of day
 * on 2000-01-01, and extra hours records as sorted "code:quantity" strings.
 */
using track.application.Reporting;
using track.domain;
using track.domain.Entities;
using track.domain.Enums;
using track.application.Logic;
using track.infrastructure;
using Xunit;

namespace track.tests
{
    // Jobs B3 (work resumes), B7 (hour packages), B8 (extra hours records) and B14 (day statistics),
    // on the example data: Ana and Rui on "Normal 09:00-18:00" (8h expected, 2h entry tolerance) on weekdays.
    public class WorkResumeTests
    {
        /// <summary>
        /// Id of the example schedule the tests alter or copy; Change and CopyOfNormal load it by
        /// this id.
        /// </summary>
        private static readonly Guid Normal = Guid.Parse("0000000d-0000-4000-8000-000000000001");

        // A duration as the work resume keeps it: a time on 2000-01-01
        private static DateTime At(int hours, int minutes = 0) => new DateTime(2000, 1, 1, hours, minutes, 0);

        /// <summary>
        /// Every time is asserted to be accepted, so a clocking refused by CheckMovementToAdd, for
        /// example on a closed day, fails the setup rather than silently leaving the day short.
        /// </summary>
        private static void Clock(LogicContext logic, Guid employee, string day, params string[] times)
        {
            // The day ("yyyy-MM-dd") and time ("HH:mm") are joined with "T" and parsed, so
            // "2026-12-07" and "09:12" give 09:12 that day.
            foreach (var time in times)
                Assert.True(logic.Core.CheckMovementToAdd(employee, MovementSource.ManualEventManualOnline, DateTime.Parse(day + "T" + time)).Success);
        }

        /// <summary>
        /// SingleOrDefault returns null when the day has no resume, which several tests assert, and
        /// throws if the day has two, so a recalculation that adds a row instead of updating one
        /// fails here.
        /// </summary>
        private static WorkResumeDto Resume(LogicContext logic, Guid employee, string day) =>
            logic.CrudService.GetByColumns<WorkResumeDto>(new Dictionary<string, object> { { "IdEmployee", employee }, { "Date", DateTime.Parse(day) } }).SingleOrDefault();

        private static WorkResumeDto Recalc(LogicContext logic, Guid employee, string day)
        {
            // Recalculates the one employee and day, then rereads the stored row, so the test sees
            // what was saved rather than an in-memory result.
            logic.Core.RecalcData(employee, DateTime.Parse(day), true);
            return Resume(logic, employee, day);
        }

        // The extra hours records of the day as "type code:quantity", by code
        private static string[] Extra(LogicContext logic, Guid employee, string day)
        {
            // Maps each extra hour type id to its code so that records can be compared by code. A
            // record whose type is missing from the table would throw KeyNotFoundException.
            var codes = logic.CrudService.GetAll<TypeExtraHourDto>().ToDictionary(t => t.IdTypeExtraHours, t => t.Code);
            // Quantity is formatted with at most two decimals, so 34 minutes (0.5666 h) reads
            // "0.57" and a whole hour reads "1". The strings are sorted as text, so "11:2" comes
            // before "2:1".
            return logic.CrudService.GetByColumns<ExtraHourDto>(new Dictionary<string, object> { { "IdEmployees", employee }, { "Date", DateTime.Parse(day) } })
                .Select(x => $"{codes[x.IdTypeExtraHours]}:{x.Quantity:0.##}").OrderBy(x => x).ToArray();
        }

        private static void Param(LogicContext logic, string name, string value)
        {
            // The update must touch exactly one row, so a misspelled parameter name fails the test
            // instead of leaving the old value in force.
            Assert.Equal(1, logic.ExecuteCustom($"UPDATE [Parameters] SET value = '{value}' WHERE name = '{name}'"));
            // Parameters are reloaded after the direct update so that the next calculation uses
            // the new value.
            logic.LoadParameters(logic.RootPath);
        }

        private static void Change<T>(LogicContext logic, Guid id, Action<T> change) where T : class
        {
            // Loads the row by id, applies the caller's change, writes it back and calls
            // LoadDetails, as the holiday test also does after adding a holiday, so that later
            // calculations see the change.
            var row = logic.CrudService.Get<T>(id);
            change(row);
            logic.CrudService.Update(row);
            logic.LoadDetails();
        }

        /// <summary>
        /// Ana works 09:12-13:01 and 14:00-18:45 on Monday 7 December; Rui, on the same schedule,
        /// has no clockings that day.
        /// </summary>
        [Fact]
        public void RecalcData_ResumesTheReadmeDayAndAFaultForTheEmployeeWithoutClockings()
        {
            var logic = TestStart.Open(TestStart.DataFile());
            Clock(logic, TestStart.Ana, "2026-12-07", "09:12", "13:01", "14:00", "18:45");

            // The list overload recalculates both employees for one day in a single call.
            logic.Core.RecalcData(new List<Guid> { TestStart.Ana, TestStart.Rui }, new DateTime(2026, 12, 7), true);

            // Ana: 3:49 + 4:45 = 8:34 worked, 8:00 expected, 34 min extra; 09:12 is inside the 2h entry tolerance
            var ana = Resume(logic, TestStart.Ana, "2026-12-07");
            Assert.Equal(new DateTime(2026, 12, 7, 18, 45, 0), ana.M4);
            Assert.Equal(At(8), ana.MinWorkHours);
            // Effective hours stop at the 8h expected, while the full effective hours keep the
            // whole 8:34.
            Assert.Equal(At(8), ana.EfectiveWorkHours);
            Assert.Equal(At(8, 34), ana.FullEfectiveWorkHours);
            Assert.Equal(At(0, 34), ana.ExtraHours);
            // The break is the gap between the second and third clockings: 13:01 to 14:00 is 59
            // minutes.
            Assert.Equal(At(0, 59), ana.BreakHours);
            // The same values in minutes: 8h = 480 expected, 480 effective and 34 extra.
            Assert.Equal((480f, 480f, 34f), (ana.HoursExpectedWork, ana.HoursEfectiveWork, ana.HoursExtra));
            Assert.False(ana.Late);
            Assert.Equal(AppIdentifiers.idWorkInformationNormal, ana.IdWorkInformation);
            Assert.Equal((1, 510), (ana.Meal, ana.CompensatoryBreakSeconds));
            // One record of 34/60 = 0.5666 h, shown as "0.57" by the Extra formatting.
            Assert.Equal(new[] { "2:0.57" }, Extra(logic, TestStart.Ana, "2026-12-07"));
            var detail = Assert.Single(logic.WorkResumeRepository.GetWorkResumeExtraHoursListDto(new List<Guid> { ana.IdWorkResume }));
            // The extra period is dated back from the last exit: 18:45 less 34 minutes starts at
            // 18:11.
            Assert.Equal((new DateTime(2026, 12, 7, 18, 11, 0), At(0, 34)), (detail.ExtraStart, detail.ExtraHours));

            // Rui: a scheduled day without clockings is a fault of the whole schedule
            var rui = Resume(logic, TestStart.Rui, "2026-12-07");
            Assert.True(rui.Fault);
            var fault = Assert.Single(logic.CrudService.GetByColumn<AbsenceDto>(TestStart.Rui, "IdEmployees"));
            // The fault covers the 8 expected hours and starts at the schedule's 09:00 entry.
            Assert.Equal((AppIdentifiers.idReasonsFault, 8, new DateTime(2026, 12, 7, 9, 0, 0)), (fault.Reason, fault.Hours, fault.StartDate));
            // Closed, the day keeps its fault through a recalculation
            Change<WorkResumeDto>(logic, rui.IdWorkResume, x => x.Closed = true);
            // The closed resume is recalculated and still shows the fault.
            Assert.True(Recalc(logic, TestStart.Rui, "2026-12-07").Fault);
            // Only one absence exists after the second recalculation, so the fault was not booked
            // twice.
            Assert.Single(logic.CrudService.GetByColumn<AbsenceDto>(TestStart.Rui, "IdEmployees"));

            // The report runs from midnight to 23:59:59 of the same day and gives one day view for
            // Ana.
            var day = Assert.Single(new ReportsManager(logic).WorkResume.GetWorkResumeReport(new List<Guid> { TestStart.Ana }, new DateTime(2026, 12, 7), new DateTime(2026, 12, 7, 23, 59, 59)).DayViewModel);
            // Report hours are formatted as "hh:mm" strings.
            Assert.Equal(("08:00", "00:34"), (day.ExpectedHours, day.ExtraHours));
        }

        /// <summary>
        /// Ana's 9 December is recalculated twice, then closed, then recalculated again; the other
        /// calls use days or employees that must produce no resume.
        /// </summary>
        [Fact]
        public void RecalcData_RecalculatesAgainSkipsClosedDaysAndIgnoresUnknownEmployeesAndDaysOff()
        {
            var logic = TestStart.Open(TestStart.DataFile());
            Clock(logic, TestStart.Ana, "2026-12-09", "09:00", "18:00");
            // The first resume is kept so that its id can be compared after the second
            // recalculation.
            var first = Recalc(logic, TestStart.Ana, "2026-12-09");

            // The day is worked out again from its clockings: 9h + 2h = 3h extra
            Clock(logic, TestStart.Ana, "2026-12-09", "19:00", "21:00");
            // 09:00-18:00 plus 19:00-21:00 is 11h worked against the 8h expected.
            var again = Recalc(logic, TestStart.Ana, "2026-12-09");
            // The same IdWorkResume shows the existing row was updated, not replaced by a new one.
            Assert.Equal((first.IdWorkResume, At(3)), (again.IdWorkResume, again.ExtraHours));
            // The 3h of extra are booked as three one-hour records of different types.
            Assert.Equal(new[] { "2:1", "3:1", "4:1" }, Extra(logic, TestStart.Ana, "2026-12-09"));

            // A closed day takes no clocking and keeps what it had
            again.Closed = true;
            // The closed flag is written straight to the stored row, so the refused clocking below
            // comes from the closed state alone.
            logic.CrudService.Update(again);
            Assert.False(logic.Core.CheckMovementToAdd(TestStart.Ana, MovementSource.ManualEventManualOnline, new DateTime(2026, 12, 9, 22, 0, 0)).Success);
            // The 22:00 movement is added directly, bypassing the refused check, so the
            // recalculation has a clocking it could count.
            logic.CrudService.Add(new MovementDto { IdEmployee = TestStart.Ana, Date = new DateTime(2026, 12, 9, 22, 0, 0), IsTimeMoviment = true, Approved = true });
            Assert.Equal(At(3), Recalc(logic, TestStart.Ana, "2026-12-09").ExtraHours);
            // IgnoredRecalc records that the closed day was skipped, which is why the extra stays
            // 3h despite the 22:00 movement.
            Assert.True(logic.Core.IgnoredRecalc);
            Assert.Equal(new[] { "2:1", "3:1", "4:1" }, Extra(logic, TestStart.Ana, "2026-12-09"));

            // Nothing for an unknown employee, an empty list, a day off without clockings or a day still to come
            logic.Core.RecalcData(Guid.NewGuid(), new DateTime(2026, 12, 9), true);
            logic.Core.RecalcData(new List<Guid>(), new DateTime(2026, 12, 9), true);
            // String overload: the employee is passed as a string id over a one-day range,
            // Saturday 5 December, on which Rui has no clockings.
            logic.Core.RecalcData(null, TestStart.Rui.ToString(), new DateTime(2026, 12, 5), new DateTime(2026, 12, 5));
            Assert.Null(Resume(logic, TestStart.Rui, "2026-12-05"));
            // The clockings three days ahead are accepted, yet the recalculation below stores no
            // resume for a day still to come.
            Clock(logic, TestStart.Rui, DateTime.Today.AddDays(3).ToString("yyyy-MM-dd"), "09:00", "18:00");
            Assert.Null(Recalc(logic, TestStart.Rui, DateTime.Today.AddDays(3).ToString("yyyy-MM-dd")));
            // After all these calls, Ana's 9 December is the only resume stored.
            Assert.Single(logic.CrudService.GetAll<WorkResumeDto>());
        }

        [Fact]
        public void ResumeWorkHours_LateAfterTheEntryToleranceFromEntryOrFromToleranceEnd()
        {
            var logic = TestStart.Open(TestStart.DataFile());
            // The stop entry tolerance shrinks to 5 minutes, so the 2h tolerance of the example
            // data no longer covers a 09:12 entry.
            Change<ScheduleDto>(logic, Normal, s => s.StopEntryHour = At(0, 5));
            Clock(logic, TestStart.Ana, "2026-12-01", "09:12", "13:00", "14:00", "18:00");
            Clock(logic, TestStart.Rui, "2026-12-01", "09:12", "13:00", "14:00", "18:00");
            // Rui's second day enters at 09:04, inside the 5 minute tolerance.
            Clock(logic, TestStart.Rui, "2026-12-02", "09:04", "13:00", "14:00", "18:04");

            // ToleranceCountToLateEntry (shipped True): late counts from 09:00
            var ana = Recalc(logic, TestStart.Ana, "2026-12-01");
            Assert.Equal((true, At(0, 12), 12f), (ana.Late, ana.LateTime, ana.HoursLateTime));
            // 3:48 before lunch plus 4:00 after gives 7:48, short of the 8h expected, so the day
            // is marked incomplete.
            Assert.Equal((At(7, 48), AppIdentifiers.idWorkInformationIncomplet), (ana.EfectiveWorkHours, ana.IdWorkInformation));

            // Without it, late counts from the end of the tolerance (09:05); inside the tolerance nobody is late
            Param(logic, "ToleranceCountToLateEntry", "False");
            // Lateness now counts from 09:05: entering at 09:12 gives 7 minutes.
            Assert.Equal(At(0, 7), Recalc(logic, TestStart.Rui, "2026-12-01").LateTime);
            Assert.False(Recalc(logic, TestStart.Rui, "2026-12-02").Late);
        }

        /// <summary>
        /// With night work from 20:00 to 07:00, Ana works until 22:00 and Rui until 19:30; both
        /// start at 09:00 and take 13:00-14:00 off.
        /// </summary>
        [Fact]
        public void ResumeWorkHours_SplitsExtraHoursByDayAndNightIntoTypesAndKeepsThemUnderTheLimit()
        {
            var logic = TestStart.Open(TestStart.DataFile());
            // Night shift bounds are stored as times on 2000-01-01, the same form At uses for
            // durations.
            Param(logic, "initHourNightShift", "2000-01-01 20:00:00");
            Param(logic, "endHourNightShift", "2000-01-01 07:00:00");
            Clock(logic, TestStart.Ana, "2026-12-03", "09:00", "13:00", "14:00", "22:00");
            Clock(logic, TestStart.Rui, "2026-12-03", "09:00", "13:00", "14:00", "19:30");

            // Ana: 4h extra, 18:00-20:00 by day and 20:00-22:00 by night
            var ana = Recalc(logic, TestStart.Ana, "2026-12-03");
            // 4h + 8h = 12h worked, 4h over the 8h expected: 18:00-20:00 by day and 20:00-22:00 by
            // night.
            Assert.Equal((At(4), At(2), At(2), At(2)), (ana.ExtraHours, ana.ExtraDiurnal, ana.ExtraNight, ana.NightWork));
            Assert.Equal(new DateTime(2026, 12, 3, 20, 0, 0), ana.ExtraNightStart);
            // the first hour as first extra hour, the second as second extra hour, the 2h by night as second night hours; 2h of night work (Nocturnal)
            Assert.Equal(new[] { "11:2", "2:1", "3:1", "6:2" }, Extra(logic, TestStart.Ana, "2026-12-03"));

            // Rui ends before 20:00: 1.5h as second extra hour beyond the first, the first hour as day hour
            Assert.Equal(At(1, 30), Recalc(logic, TestStart.Rui, "2026-12-03").ExtraHours);
            // Rui works 4h + 5:30 = 9:30, so 1:30 extra, split into one record of 1h and one of
            // 0.5h.
            Assert.Equal(new[] { "3:0.5", "9:1" }, Extra(logic, TestStart.Rui, "2026-12-03"));

            // At most 1h a working day
            Param(logic, "MaxExtraHoursWorkDays", "1");
            // With the working day limit at 1h, the same 1:30 is cut to 1h.
            Assert.Equal(At(1), Recalc(logic, TestStart.Rui, "2026-12-03").ExtraHours);
        }

        [Fact]
        public void ResumeWorkHours_CountsExtraHoursUntilTheLimitFromADayThatAShortMonthLacks()
        {
            var logic = TestStart.Open(TestStart.DataFile());
            // The period for counting extra hours up to the limit starts on day 31 of the month.
            Param(logic, "FirstDayOfProcessingExtraHoursUntilAndAfterLimit", "31");
            Change<TypeExtraHourDto>(logic, AppIdentifiers.idTypeExtraHoursUntilLimit, t => t.NumberHours = 10);
            // 09:00-13:00 and 14:00-19:00 on 26 November is 9h, so 1h extra.
            Clock(logic, TestStart.Ana, "2026-11-26", "09:00", "13:00", "14:00", "19:00");

            // November has no 31st: the period starts on 31 October and Ana's 1h extra is under the 10h limit
            Assert.Equal(At(1), Recalc(logic, TestStart.Ana, "2026-11-26").ExtraHours);
            Assert.Equal(new[] { "7:1" }, Extra(logic, TestStart.Ana, "2026-11-26"));

            // With a 2h limit, 2h extra the next day: 1h fills the limit and only the other hour is booked beyond it
            Change<TypeExtraHourDto>(logic, AppIdentifiers.idTypeExtraHoursUntilLimit, t => t.NumberHours = 2);
            // 27 November has 10h worked, so 2h extra; the 1h from the 26th already counts toward
            // the 2h limit, leaving 1h under it.
            Clock(logic, TestStart.Ana, "2026-11-27", "09:00", "13:00", "14:00", "20:00");
            Assert.Equal(At(2), Recalc(logic, TestStart.Ana, "2026-11-27").ExtraHours);
            Assert.Equal(new[] { "2:1", "7:1" }, Extra(logic, TestStart.Ana, "2026-11-27"));
        }

        /// <summary>
        /// The exit tolerance becomes 1h, and six clockings give the pairs 09:00-13:00, 14:00-20:00
        /// and 20:30-21:00.
        /// </summary>
        [Fact]
        public void ResumeWorkHours_RemovesTheExitToleranceFromExtraHoursOnce()
        {
            var logic = TestStart.Open(TestStart.DataFile());
            Param(logic, "RemoveToleranceTimeFromExtraHours", "True");
            Change<ScheduleDto>(logic, Normal, s => s.StopExitHour = At(1));
            // The time worked after 18:00 is 18:00-20:00 plus 20:30-21:00, 2h30; the 20:00-20:30
            // gap between pairs is not worked.
            Clock(logic, TestStart.Ana, "2026-12-03", "09:00", "13:00", "14:00", "20:00", "20:30", "21:00");

            // 2h30 after 18:00 less the exit tolerance of 1h (18:00-19:00), taken once though three clockings are after 19:00
            Assert.Equal(At(1, 30), Recalc(logic, TestStart.Ana, "2026-12-03").ExtraHours);
        }

        [Fact]
        public void ResumeWorkHours_WeekLimitAlreadyReachedLeavesNoExtraHours()
        {
            var logic = TestStart.Open(TestStart.DataFile());
            Clock(logic, TestStart.Ana, "2026-12-07", "09:00", "13:00", "14:00", "20:00");
            Clock(logic, TestStart.Ana, "2026-12-08", "09:00", "13:00", "14:00", "19:00");
            // Monday is recalculated before the week limit is set, so it keeps its 2h extra.
            Assert.Equal(At(2), Recalc(logic, TestStart.Ana, "2026-12-07").ExtraHours);

            // At most 1h a week, and Monday already has 2h: Tuesday gets none
            Param(logic, "MaxExtraHoursWeek", "1");
            // Tuesday's 1h extra is dropped because Monday's 2h already exceed the 1h week limit.
            Assert.Equal(At(0), Recalc(logic, TestStart.Ana, "2026-12-08").ExtraHours);
        }

        [Fact]
        public void ResumeWorkHours_RemovesTheLunchBreakAndCountsBreaksTaken()
        {
            var logic = TestStart.Open(TestStart.DataFile());
            // A 13:00-14:00 break on the schedule marked to count for the lunch removal.
            logic.CrudService.Add(new BreakDto { IdSchedules = Normal, ExitHour = At(13), EntryHour = At(14), Duration = At(1), CountToRemoveLunchHour = true });
            // Only Ana is set to remove the lunch hour; Rui keeps the default.
            Change<EmployeeDto>(logic, TestStart.Ana, e => e.RemoveLunchHour = 1);
            Clock(logic, TestStart.Ana, "2026-12-04", "09:00", "18:30");
            Clock(logic, TestStart.Rui, "2026-12-04", "09:00", "12:30", "13:00", "18:30");

            // Ana clocks no break: 9:30 less the 1h lunch
            var ana = Recalc(logic, TestStart.Ana, "2026-12-04");
            // 09:00-18:30 is 9:30; less the 1h lunch gives 8:30, which is 30 minutes over the 8h
            // expected.
            Assert.Equal((true, At(8, 30), At(0, 30)), (ana.RemoveBreakHour, ana.FullEfectiveWorkHours, ana.ExtraHours));

            // Rui's break is his own 30 min
            var rui = Recalc(logic, TestStart.Rui, "2026-12-04");
            // Rui works 3:30 + 5:30 = 9h, and no lunch hour is removed from him.
            Assert.Equal((false, At(0, 30), At(9)), (rui.RemoveBreakHour, rui.BreakHours, rui.FullEfectiveWorkHours));
        }

        [Fact]
        public void ResumeWorkHours_OnAHolidayAllWorkIsExtraAndNobodyFails()
        {
            var logic = TestStart.Open(TestStart.DataFile());
            // A fixed holiday on 8 December for the example's city; LoadDetails follows so the
            // calculation sees it.
            logic.CrudService.Add(new HolidayDto { Date = new DateTime(2026, 12, 8), Day = 8, Month = 12, Year = 2026, Fixed = true, HolidayCity = AppIdentifiers.idCity });
            logic.LoadDetails();
            Clock(logic, TestStart.Ana, "2026-12-08", "09:00", "13:00");

            var ana = Recalc(logic, TestStart.Ana, "2026-12-08");
            // The holiday expects no work, so all 4h of 09:00-13:00 are extra and counted as
            // holiday hours up to 8h.
            Assert.Equal((true, At(0), At(4), At(4)), (ana.IsHoliday, ana.MinWorkHours, ana.ExtraHours, ana.HolidayUntil8h));
            Assert.Equal(new[] { "14:4", "19:4" }, Extra(logic, TestStart.Ana, "2026-12-08"));
            // Rui has no clockings on the holiday, so no resume is stored and no fault is booked.
            Assert.Null(Recalc(logic, TestStart.Rui, "2026-12-08"));

            // An employee who ignores holidays has a normal day: a fault without clockings
            Change<EmployeeDto>(logic, TestStart.Rui, e => e.IgnoreHolidays = true);
            // With IgnoreHolidays set through Change, the same day without clockings becomes a
            // fault.
            Assert.True(Recalc(logic, TestStart.Rui, "2026-12-08").Fault);
        }

        [Fact]
        public void SaveWorkResume_MarksExceptionsApprovalsAndTheirColours()
        {
            var logic = TestStart.Open(TestStart.DataFile());
            // Extra hours now need approval, and exception and approval days get their own back
            // colours.
            Param(logic, "ApprovalExtraHoursRequired", "True");
            Param(logic, "ExceptionsBackColor", "Red");
            Param(logic, "ApprovalsBackColor", "Yellow");
            // Three clockings leave one entry without an exit.
            Clock(logic, TestStart.Ana, "2026-12-01", "08:00", "13:00", "14:00");
            Clock(logic, TestStart.Rui, "2026-12-01", "08:00", "13:00", "14:00", "18:00");
            // Added directly as not approved, this 20:00 clocking does not add to Rui's 1h extra
            // but makes the day wait for approval.
            logic.CrudService.Add(new MovementDto { IdEmployee = TestStart.Rui, Date = new DateTime(2026, 12, 1, 20, 0, 0), IsTimeMoviment = true, Approved = false });

            // Odd clockings: an exception not treated
            var ana = Recalc(logic, TestStart.Ana, "2026-12-01");
            // An untreated exception gives the exceptions colour.
            Assert.Equal((true, 1, "Red"), (ana.NotTratedExceptions, ana.HasExceptions, ana.BackColor));
            Assert.Equal(AppIdentifiers.idExceptionTypeOddMoviments, Assert.Single(logic.CrudService.GetAll<ExceptionDto>()).ExceptionType);

            // Rui's 1h extra (08:00-09:00) waits for approval, and so does his clocking
            var rui = Recalc(logic, TestStart.Rui, "2026-12-01");
            // Rui works 08:00-13:00 and 14:00-18:00, 9h; the extra hour is not approved and the
            // day takes the approvals colour.
            Assert.Equal((At(1), false, true, "Yellow"), (rui.ExtraHours, rui.ExtraHoursAproved, rui.HasMovementsToApprove, rui.BackColor));
            var detail = Assert.Single(logic.WorkResumeRepository.GetWorkResumeExtraHoursListDto(new List<Guid> { rui.IdWorkResume }));
            // The extra period starts at the 08:00 entry, before the schedule's 09:00.
            Assert.Equal((new DateTime(2026, 12, 1, 8, 0, 0), false), (detail.ExtraStart, detail.ExtraHoursApproved));
        }

        /// <summary>
        /// Both employees work 10h on 1 December and 7:30 on 2 December; only Ana has an hour
        /// package.
        /// </summary>
        [Fact]
        public void HourPackages_CollectEachDaysDifferenceAndTheMonthBalance()
        {
            var logic = TestStart.Open(TestStart.DataFile());
            Param(logic, "UseHourPackage", "True");
            Param(logic, "HourPackageDayToUse", "23456");
            Param(logic, "HourPackageDayToUseNegative", "23456");
            Param(logic, "HoursPackageAutomaticallyApproved", "True");
            // Lets days worked under the expected hours discount from the package, which gives the
            // -30 below.
            Param(logic, "HourPackagePermitDiscountEffectiveWorkLessThanExpectedWork", "True");
            Change<EmployeeDto>(logic, TestStart.Ana, e => e.HoursPackage = 1);
            foreach (var employee in new[] { TestStart.Ana, TestStart.Rui })
            {
                Clock(logic, employee, "2026-12-01", "09:00", "13:00", "14:00", "19:00");
                Clock(logic, employee, "2026-12-02", "09:00", "13:00", "14:00", "17:30");
            }

            // The range overload recalculates both employees for both days in one call.
            logic.Core.RecalcData(new List<Guid> { TestStart.Ana, TestStart.Rui }, new DateTime(2026, 12, 1), new DateTime(2026, 12, 2), true);

            // Ana: +60 on the 1st, -30 on the 2nd; Rui has no package
            var days = logic.CrudService.GetAll<HourPackageResumeDto>().OrderBy(x => x.Date).ToList();
            // Differences in minutes: 10h - 8h = +60 and 7:30 - 8h = -30.
            Assert.Equal(new[] { 60f, -30f }, days.Select(x => x.Total));
            Assert.All(days, x => Assert.Equal(TestStart.Ana, x.IdEmployee));
            // The package balance is the sum of the day totals: 60 - 30 = 30.
            Assert.Equal(30f, Assert.Single(logic.CrudService.GetAll<HourPackageDto>()).Balance);
            Assert.Equal(30, logic.Core.GetTotalPackageHours(TestStart.Ana, new DateTime(2026, 12, 2)));

            // A manual total counts in the balance; a locked day stays as it is
            days[1].Manual = true;
            // A manual total replaces the -30 of the day, which is also locked so the
            // recalculation below keeps it.
            days[1].TotalManual = -10;
            days[1].Locked = true;
            logic.CrudService.Update(days[1]);
            // Resumes the package for the locked day; the call must return true.
            Assert.True(logic.Core.ResumePackageHours(TestStart.Ana, new DateTime(2026, 12, 2)));
            // Rebuilds the package table from the day totals, with the employee passed as a string
            // id.
            logic.Core.updateHoursPackageTable(TestStart.Ana.ToString(), new DateTime(2026, 12, 2));
            // The balance now uses the manual total: 60 - 10 = 50.
            Assert.Equal(50f, Assert.Single(logic.CrudService.GetAll<HourPackageDto>()).Balance);
        }

        [Fact]
        public void HourPackages_OfWeekAndMonthSchedulesCompareTheWholePeriod()
        {
            // Ana works 9h a day on the given days of the week of 23 November
            LogicContext Worked(Action<ScheduleDto> schedule, params string[] days)
            {
                // Every call opens its own data, so the week and month cases do not share
                // packages.
                var logic = TestStart.Open(TestStart.DataFile());
                Param(logic, "UseHourPackage", "True");
                Param(logic, "HourPackageDayToUse", "23456");
                Param(logic, "HoursPackageAutomaticallyApproved", "True");
                Change<EmployeeDto>(logic, TestStart.Ana, e => e.HoursPackage = 1);
                // Change is given the ScheduleDto type through the schedule action.
                Change(logic, Normal, schedule);
                foreach (var day in days)
                    Clock(logic, TestStart.Ana, day, "09:00", "13:00", "14:00", "19:00");
                // Recalculates Ana from the first to the last given day, using the index from end
                // operator for the last.
                logic.Core.RecalcData(TestStart.Ana, DateTime.Parse(days[0]), DateTime.Parse(days[^1]), true);
                return logic;
            }

            // 40h a week: 45h worked gives +300 on the week's last day
            var week = Worked(s => { s.WeekSchedule = true; s.MinutesMinWeekWorkHours = 2400; },
                "2026-11-23", "2026-11-24", "2026-11-25", "2026-11-26", "2026-11-27");
            // 5 days of 09:00-13:00 and 14:00-19:00 is 45h against 2400 minutes (40h); the 300
            // minutes surplus is one total, not five day totals.
            var total = Assert.Single(week.CrudService.GetAll<HourPackageResumeDto>());
            // The total is dated at the end of Sunday 29 November, the last day of the week
            // starting Monday 23.
            Assert.Equal((new DateTime(2026, 11, 29, 23, 59, 59), 300f), (total.Date, total.Total));

            // 16h a month: 18h worked gives +120 on the month's last day
            var month = Worked(s => { s.MonthIsento = true; s.MinMonthWorkHours = At(16); }, "2026-11-23", "2026-11-24");
            total = Assert.Single(month.CrudService.GetAll<HourPackageResumeDto>());
            // Two 9h days make 18h against 16h, 120 minutes, dated at the end of 30 November.
            Assert.Equal((new DateTime(2026, 11, 30, 23, 59, 59), 120f), (total.Date, total.Total));
            Assert.Equal(120f, Assert.Single(month.CrudService.GetAll<HourPackageDto>()).Balance);
        }
    
        [Fact]
        public void ExtraHoursRecords_ByTypeWithTheirPeriodsAndDisapproval()
        {
            var logic = TestStart.Open(TestStart.DataFile());
            // 09:00-13:00... wait, 08:00-13:00 and 14:00-19:00 is 10h, so 2h over the 8h expected.
            Clock(logic, TestStart.Ana, "2026-12-01", "08:00", "13:00", "14:00", "19:00");

            // 2h extra: 08:00-09:00 before the entry and 18:00-19:00 after the exit
            var ana = Recalc(logic, TestStart.Ana, "2026-12-01");
            Assert.Equal(new[] { "2:1", "3:1" }, Extra(logic, TestStart.Ana, "2026-12-01"));
            var details = logic.WorkResumeRepository.GetWorkResumeExtraHoursListDto(new List<Guid> { ana.IdWorkResume });
            // One detail per extra period, before the 09:00 entry and after the 18:00 exit.
            Assert.Equal(new[] { (8, 9), (18, 19) }, details.Select(x => (x.ExtraStart.Hour, x.ExtraEnd.Hour)));

            // A record of its own, and a week schedule's 2h30: the third hour on, the second, the first
            logic.Core.AddExtraHoursDto(TestStart.Rui, new DateTime(2026, 12, 1), new DateTime(2026, 12, 1), 1.25m, AppIdentifiers.idTypeExtraHoursDefault, null);
            // Builds Rui's data for 2 December without recalculating; it is needed by the week
            // schedule calls below.
            var rui = Assert.Single(logic.Core.BuildEmployeesDataToWorkResume(new List<Guid> { TestStart.Rui }, new DateTime(2026, 12, 2), new DateTime(2026, 12, 2), false));
            // 150 minutes is 2.5h, booked as 1h, 1h and 0.5h.
            logic.Core.AddExtraHoursWeekSchedule(rui, new DateTime(2026, 12, 2), TimeSpan.FromMinutes(150));
            // 50 seconds books no record on 3 December, as the Empty check below shows.
            logic.Core.AddExtraHoursWeekSchedule(rui, new DateTime(2026, 12, 3), TimeSpan.FromSeconds(50));
            Assert.Equal(new[] { "1:1.25" }, Extra(logic, TestStart.Rui, "2026-12-01"));
            Assert.Equal(new[] { "2:1", "3:1", "4:0.5" }, Extra(logic, TestStart.Rui, "2026-12-02"));
            Assert.Empty(Extra(logic, TestStart.Rui, "2026-12-03"));

            // Disapproved only when the package option asks for it
            logic.Core.DisapproveExtraHoursForEmployeeDate(TestStart.Ana, new DateTime(2026, 12, 1));
            // Without the package option the call leaves the extra hours approved.
            Assert.True(Resume(logic, TestStart.Ana, "2026-12-01").ExtraHoursAproved);
            Param(logic, "HourPackageAutoDisapproveExtraHoursOnApprove", "True");
            logic.Core.DisapproveExtraHoursForEmployeeDate(TestStart.Ana, new DateTime(2026, 12, 1));
            Assert.False(Resume(logic, TestStart.Ana, "2026-12-01").ExtraHoursAproved);
        }

        /// <summary>
        /// The id is cleared before Add so that the copy is stored as another schedule; callers
        /// then read its IdSchedules.
        /// </summary>
        private static ScheduleDto CopyOfNormal(LogicContext logic, Action<ScheduleDto> change)
        {
            var schedule = logic.CrudService.Get<ScheduleDto>(Normal);
            schedule.IdSchedules = Guid.Empty;
            change(schedule);
            logic.CrudService.Add(schedule);
            return schedule;
        }

        [Fact]
        public void DayStatistics_BeforeTheScheduleEndsAnEmployeeNotInIsLateOutAndOneInAfterTheToleranceIsLate()
        {
            // The schedule is built around now: too near midnight it would fall on two days
            var now = DateTime.Now;
            // Near midnight the test returns and passes without checking anything.
            if (now.TimeOfDay < TimeSpan.FromMinutes(30) || now.TimeOfDay > TimeSpan.FromHours(23.5))
                return;
            var logic = TestStart.Open(TestStart.DataFile());
            // The current time of day as a time on 2000-01-01, the form the schedule's hours use.
            var t = At(0) + now.TimeOfDay;
            // Entries from 20 to 5 minutes ago, exits until 20 minutes from now
            var schedule = CopyOfNormal(logic, s => (s.HourToChangeDay, s.EntryHour, s.StartEntryHour, s.StopEntryHour, s.ExitHour, s.StartExitHour, s.StopExitHour)
                = (At(0), t.AddMinutes(-10), At(0, 10), At(0, 5), t.AddMinutes(10), At(0, 5), At(0, 10)));
            // Today on the example's profile
            var month = logic.CrudService.GetByColumns<ProfileMonthScheduleDto>(new Dictionary<string, object> { { "Year", now.Year }, { "Month", now.Month } }).FirstOrDefault();
            // Without a month schedule for this month a new one is made; otherwise the existing
            // one is changed.
            var days = month == null ? new MonthScheduleDto() : logic.CrudService.Get<MonthScheduleDto>(month.IdMonthSchedules);
            // The month schedule keeps one property per day of the month, named "Day" plus the day
            // number, and today's is set to the copied schedule by reflection.
            typeof(MonthScheduleDto).GetProperty("Day" + now.Day).SetValue(days, schedule.IdSchedules);
            // A newly added month is linked to the example's profile for this year and month; an
            // existing one is updated.
            if (month == null && logic.CrudService.Add(days))
                logic.CrudService.Add(new ProfileMonthScheduleDto { IdMonthSchedules = days.IdMonthSchedules, IdProfile = Guid.Parse("0000000d-0000-4000-8000-000000000002"), Year = now.Year, Month = now.Month });
            else
                logic.CrudService.Update(days);
            // Rui enters 2 minutes ago, after entries closed 5 minutes ago, so he is late.
            logic.CrudService.Add(new MovementDto { IdEmployee = TestStart.Rui, Date = now.AddMinutes(-2), MovimentType = AppIdentifiers.idMovimentsTypeEntryWork, IsTimeMoviment = true, Approved = true });

            // Ana has no clocking before the schedule ends, so she is counted as late out.
            logic.Core.calcStatistics();
            var statistic = Assert.Single(logic.CrudService.GetAll<StatisticDto>());
            // Employee lists in a statistic are id strings; here each holds a single id.
            Assert.Equal((TestStart.Rui.ToString(), TestStart.Ana.ToString()), (statistic.EmployeesLate, statistic.EmployeesLateOut));
        }

        [Fact]
        public void DayStatistics_LoadTheDaysSchedulesAndSortTodaysEmployees()
        {
            var logic = TestStart.Open(TestStart.DataFile());
            // Rui is on an approved one-day vacation on 3 December.
            logic.CrudService.Add(new VacationDto { IdEmployees = TestStart.Rui, StartDate = new DateTime(2026, 12, 3), EndDate = new DateTime(2026, 12, 3, 23, 59, 59), DateOfProccess = new DateTime(2026, 12, 3), NumberDays = 1, Approved = true, ApprovedBySuperior = true });
            // A holiday on 8 December for the example's city, not marked fixed; LoadDetails
            // follows so it is seen.
            logic.CrudService.Add(new HolidayDto { Date = new DateTime(2026, 12, 8), Day = 8, Month = 12, Year = 2026, HolidayCity = AppIdentifiers.idCity });
            logic.LoadDetails();

            // 3 December: Rui is on vacation, Ana has the schedule's hours (entry 07:00-09:00-11:00, exit 16:00-18:00-22:00)
            var day = logic.Core.LoadDayInformation(new DateTime(2026, 12, 3));
            Assert.Equal(new object[] { TestStart.Rui.ToString() }, day.EmployeesOnVacations.ToArray());
            // Only one schedule is loaded for the day, and it holds Ana alone.
            var schedule = Assert.IsType<CoreSchedules>(Assert.Single(day.CoreSchedules));
            Assert.Equal(new object[] { TestStart.Ana }, schedule.Employees.ToArray());
            // Each operation time is a tolerance bound or the entry or exit itself, sorted by
            // hour.
            Assert.Equal(new[] { 7, 9, 11, 16, 18, 22 }, schedule.Operations.Cast<CoreOperations>().Select(x => x.OperationTime.Hour).OrderBy(x => x));
            // 4 December: Ana's approved change files her under the schedule she changed to
            var late = CopyOfNormal(logic, s => s.Name = "Late");
            // The change from Normal to the copied schedule has Status 1.
            logic.CrudService.Add(new ScheduleChangeDto { IdEmployee = TestStart.Ana, Date = new DateTime(2026, 12, 4), IdScheduleBefore = Normal, IdScheduleAfter = late.IdSchedules, Status = 1 });
            // Rui stays under Normal while Ana is listed under the copy, each schedule holding one
            // employee.
            Assert.Equal(new[] { (Normal.ToString(), TestStart.Rui), (late.IdSchedules.ToString(), TestStart.Ana) },
                logic.Core.LoadDayInformation(new DateTime(2026, 12, 4)).CoreSchedules.Cast<CoreSchedules>().Select(x => (x.IdSchedule, x.Employees.Cast<Guid>().Single())));
            // A holiday has no schedules
            Assert.Empty(logic.Core.LoadDayInformation(new DateTime(2026, 12, 8)).CoreSchedules);
            // The holiday is still listed in the day's information.
            Assert.Single(logic.Core.LoadDayInformation(new DateTime(2026, 12, 8)).HolidaysList);

            // Now: Rui has a fault today, nobody is in; then Ana clocks in and the day's row is updated
            logic.CrudService.Add(new AbsenceDto { IdEmployees = TestStart.Rui, Reason = AppIdentifiers.idReasonsFault, StartDate = DateTime.Today, EndDate = DateTime.Today.AddDays(1).AddSeconds(-1), DateOfProccess = DateTime.Today, Hours = 8, Approved = true, ApprovedBySuperior = true });
            logic.Core.calcStatistics();
            // With Rui absent and Ana not clocked in, nobody is listed as in.
            Assert.Equal("", Assert.Single(logic.CrudService.GetAll<StatisticDto>()).EmployeesIn);
            // Ana enters one second ago, so the next statistics count her as in.
            logic.CrudService.Add(new MovementDto { IdEmployee = TestStart.Ana, Date = DateTime.Now.AddSeconds(-1), MovimentType = AppIdentifiers.idMovimentsTypeEntryWork, IsTimeMoviment = true, Approved = true });
            logic.Core.calcStatistics();
            // Still a single statistic row after the second run, so the day's row was updated
            // rather than a new one added.
            var statistic = Assert.Single(logic.CrudService.GetAll<StatisticDto>());
            Assert.Equal((TestStart.Ana.ToString(), TestStart.Rui.ToString(), AppIdentifiers.idEmployee.ToString()),
                (statistic.EmployeesIn, statistic.EmployeesFault, statistic.EmployeesOthers));
        }
    }
}
