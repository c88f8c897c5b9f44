/*
 * Exercises the engine's absence, vacation, contingent, approval, alert, task, audit, calendar and
 * tree logic against the example data opened by TestStart. Each test calls Open to get its own
 * LogicContext. Open adds a fixed calendar and three extra reasons, runs an optional callback for
 * more rows, and only then calls LoadDetails. Dates come from D, which puts December in 2026 and
 * January in 2027. Results are read back through CrudService or the repositories and compared as
 * tuples, often built by Times.
 */
using track.application.Dtos.Aggregates;
using track.application.Dtos.Helpers;
using track.application.Helpers;
using track.application.Interfaces;
using track.application.Logic;
using track.application.Reporting;
using track.domain;
using track.domain.Entities;
using track.domain.Enums;
using track.infrastructure;
using Xunit;

namespace track.tests
{
    // Jobs B4-B6, B9, B10, B13, B15, B17, B18 on the example data (Ana #1 and Rui #2, 09:00-18:00 on weekdays).
    // Calendar used: Tue 2026-12-08 holiday, Thu 2026-12-24 half-day holiday, Fri 2027-01-01 holiday.
    // Vacations are taken in 2027: CalcVacationsResume gives a year before the current one no days.
    public class AbsenceAndCalendarTests
    {
        /// <summary>
        /// Fixed ids for the three reasons Open creates, so tests can pass them to the engine and
        /// find them again in AuxiliarTables.
        /// </summary>
        private static readonly Guid Doctor = Guid.Parse("0000000f-0000-4000-8000-000000000001");
        private static readonly Guid Training = Guid.Parse("0000000f-0000-4000-8000-000000000002");
        private static readonly Guid Leave = Guid.Parse("0000000f-0000-4000-8000-000000000003");
        /// <summary>
        /// Id of the contingent that TrainingContingent links both to the Training reason and to
        /// Ana.
        /// </summary>
        private static readonly Guid Contingent = Guid.Parse("0000000f-0000-4000-8000-0000000000c1");
        /// <summary>
        /// The admin employee id from AppIdentifiers. The approval test uses it as the first
        /// approver, the alert test gives it a superior, and the audit test writes a log row for
        /// it.
        /// </summary>
        private static readonly Guid Admin = AppIdentifiers.idEmployee;

        /// <summary>
        /// Month 1 maps to January 2027 and every other month to 2026, so D(12, 9) is 2026-12-09
        /// 00:00 and D(1, 5, 9) is 2027-01-05 09:00. Adding a year to D(12, 31) gives 2027-12-31,
        /// and taking one from D(1, 1) gives 2026-01-01.
        /// </summary>
        private static DateTime D(int month, int day, int hour = 0, int minute = 0) =>
            new DateTime(month == 1 ? 2027 : 2026, month, day, hour, minute, 0);

        // The example data, the calendar above and three reasons of our own: Doctor, Training (needs a contingent)
        // and Leave (discounted from vacations). Rows added by `more` are in the tables the engine reads.
        private static LogicContext Open(Action<ICrudService> more = null)
        {
            // The LogicContext built by TestStart on its data file; CrudService is the row store
            // the rest of Open writes into.
            var logic = TestStart.Open(TestStart.DataFile());
            var crud = logic.CrudService;
            // Each holiday is fixed and bound to AppIdentifiers.idCity. Only 2026-12-24 has
            // HalfDay set, which is why it counts a half in the vacation counts and returns (true,
            // true) from VerifyHolidaysWithHalfDay.
            foreach (var (date, half) in new[] { (D(12, 8), false), (D(12, 24), true), (D(1, 1), false) })
                crud.Add(new HolidayDto { Date = date, Day = date.Day, Month = date.Month, Year = date.Year, Fixed = true, HalfDay = half, HolidayCity = AppIdentifiers.idCity });
            foreach (var (id, code, name) in new[] { (Doctor, "MED", "Doctor"), (Training, "TR", "Training"), (Leave, "LV", "Leave") })
            {
                // Each new reason starts as a fresh read of the fault reason, so it keeps that
                // row's other settings. Only the id, codes, names and the three flags below change
                // before it is added as a new row.
                var reason = crud.Get<ReasonDto>(AppIdentifiers.idReasonsFault);
                reason.IdReasons = id;
                reason.Code = reason.Abbreviation = code;
                reason.Name = reason.Description = name;
                reason.IsUnjustifiedAbsence = false;
                // Only Training needs a contingent and only Leave is discounted from vacations;
                // Doctor keeps both at 0 unless a test changes it later.
                reason.NeedContingent = id == Training ? 1 : 0;
                reason.DiscountFromVacations = id == Leave ? 1 : 0;
                crud.Add(reason);
            }
            // The callback runs before LoadDetails so that whatever it adds or updates is in the
            // tables the engine loads.
            more?.Invoke(crud);
            // Tests that change data after Open either change the loaded objects in AuxiliarTables
            // or call LoadDetails or LoadEmployeeDetails again before reading them.
            logic.LoadDetails();
            return logic;
        }

        /// <summary>
        /// Reads every absence of one employee by the IdEmployees column and sorts them by
        /// StartDate, so expected arrays can be written in date order.
        /// </summary>
        private static List<AbsenceDto> Absences(LogicContext logic, Guid employee) =>
            logic.CrudService.GetByColumn<AbsenceDto>(employee, "IdEmployees").OrderBy(a => a.StartDate).ToList();

        /// <summary>
        /// Start, end, hours and minutes as one tuple, so a whole absence compares with a single
        /// Assert.Equal.
        /// </summary>
        private static (DateTime, DateTime, int, int) Times(AbsenceDto a) => (a.StartDate, a.EndDate, a.Hours, a.Minutes);

        #region B4 absences

        [Fact]
        public void CheckAbsencesToAddOrEdit_AddsOneAbsencePerWorkingDayAndEditsIt()
        {
            var logic = Open();

            // The end value D(12, 11, 23, 59).AddSeconds(59) is 23:59:59 on Friday, so the range
            // covers three whole days. The second call covers part of Monday, 09:00 to 11:30.
            var days = logic.Core.CheckAbsencesToAddOrEdit(null, TestStart.Ana, D(12, 9), D(12, 11, 23, 59).AddSeconds(59), Doctor, "exam", false, "", "");
            var partial = logic.Core.CheckAbsencesToAddOrEdit(null, TestStart.Ana, D(12, 7, 9), D(12, 7, 11, 30), Doctor, "exam", false, "", "");

            // Wed 9 to Fri 11, whole days: each is cut to 09:00-18:00 and counts the day's 8 expected hours
            Assert.True(days.Success);
            Assert.True(partial.Success);
            // Sorted by start, Monday's partial absence comes first: 09:00 to 11:30 is 2 h 30 min.
            // Each whole day spans nine clock hours from 09:00 to 18:00, yet stores Hours as 8.
            Assert.Equal(new[]
            {
                (D(12, 7, 9), D(12, 7, 11, 30), 2, 30),
                (D(12, 9, 9), D(12, 9, 18), 8, 0),
                (D(12, 10, 9), D(12, 10, 18), 8, 0),
                (D(12, 11, 9), D(12, 11, 18), 8, 0),
            }, Absences(logic, TestStart.Ana).Select(Times));
            // Every absence created through this path is stored approved.
            Assert.All(Absences(logic, TestStart.Ana), a => Assert.True(a.Approved));

            // Edit the morning absence: 09:00-10:00 (UpdateAbsence), the same row
            var stored = Absences(logic, TestStart.Ana).First();
            // Passing the stored row as the first argument turns the call into an edit of that row
            // instead of a new insert.
            var edited = logic.Core.CheckAbsencesToAddOrEdit(stored, TestStart.Ana, D(12, 7, 9), D(12, 7, 10), Doctor, "exam", false, "", "");
            Assert.True(edited.Success);
            // Reading by the same IdAbsences shows the row changed in place: 09:00 to 10:00 is 1
            // hour and 0 minutes.
            Assert.Equal((D(12, 7, 9), D(12, 7, 10), 1, 0), Times(logic.CrudService.Get<AbsenceDto>(stored.IdAbsences)));
            // Still four rows, so the edit did not add a copy.
            Assert.Equal(4, Absences(logic, TestStart.Ana).Count);
        }

        [Fact]
        public void CheckAbsencesToAddOrEdit_RefusesWhatItChecks()
        {
            var logic = Open();
            // Creates the one absence the overlap and edit cases are checked against: Monday,
            // 09:00 to 11:30.
            logic.Core.CheckAbsencesToAddOrEdit(null, TestStart.Ana, D(12, 7, 9), D(12, 7, 11, 30), Doctor, "exam", false, "", "");
            var stored = Absences(logic, TestStart.Ana).Single();
            // Local helper that makes the call with empty texts, asserts that it failed and
            // returns the error type, so each line below names one rule.
            ErrorType Refused(AbsenceDto absence, DateTime start, DateTime end, Guid reason)
            {
                var result = logic.Core.CheckAbsencesToAddOrEdit(absence, TestStart.Ana, start, end, reason, "", false, "", "");
                Assert.False(result.Success);
                return result.ErrorType;
            }

            // A random reason id exists nowhere, so the reason lookup fails.
            Assert.Equal(ErrorType.ReasonNotFound, Refused(null, D(12, 9, 9), D(12, 9, 10), Guid.NewGuid()));
            // 10:00 to 12:00 on Monday overlaps the stored 09:00 to 11:30.
            Assert.Equal(ErrorType.AbsenceAlreadyExists, Refused(null, D(12, 7, 10), D(12, 7, 12), Doctor));
            // Tuesday 8 is a holiday and Saturday 5 a weekend day. The employee has no schedule on
            // either, so both report the missing work schedule.
            Assert.Equal(ErrorType.TheEmployeeHasNoDefinedWorkSchedule, Refused(null, D(12, 8), D(12, 8, 23, 59), Doctor));
            Assert.Equal(ErrorType.TheEmployeeHasNoDefinedWorkSchedule, Refused(null, D(12, 5), D(12, 5, 23, 59), Doctor));
            // An edit of an existing absence may cover only one day, so Wednesday to Friday is
            // refused.
            Assert.Equal(ErrorType.EditAbsenceMoreThanOneDay, Refused(stored, D(12, 9), D(12, 11, 23, 59), Doctor));
            // A vacation day on 2027-01-05 is added first, so an absence inside it is then
            // refused.
            logic.Core.CheckVacationsToAddOrEdit(null, TestStart.Ana, D(1, 5), D(1, 5, 23, 59), AppIdentifiers.idVacationsDay, "", "");
            Assert.Equal(ErrorType.VacationAlreadyExists, Refused(null, D(1, 5, 9), D(1, 5, 12), Doctor));
            // None of the refused calls wrote a row: only the first absence is left.
            Assert.Single(Absences(logic, TestStart.Ana));
        }

        [Fact]
        public void ProcessAbsencesToDB_SkipsWeekendsAndHolidaysAndRefusesByReasonAndLockedDay()
        {
            // Rui's work resume for 2026-12-10 is stored as closed before loading; the engine
            // treats that day as locked.
            var logic = Open(crud => crud.Add(new WorkResumeDto { IdEmployee = TestStart.Rui, Date = D(12, 10), Closed = true }));

            // Fri 4 to Tue 8: Sat, Sun and the holiday are skipped
            var result = logic.Core.ProcessAbsencesToDB(TestStart.Ana, D(12, 4), D(12, 8, 23, 59), Doctor, "exam", true, true, Guid.Empty, false, "", true, false, out var ids);

            // Of the five dates, only Friday 4 and Monday 7 remain. Each is cut to 09:00-18:00 and
            // counts 8 hours.
            Assert.Equal(new[] { (D(12, 4, 9), D(12, 4, 18), 8, 0), (D(12, 7, 9), D(12, 7, 18), 8, 0) },
                result.Cast<AbsenceDto>().Select(Times));
            // The ids returned through the out parameter are the stored rows, in the same start
            // order.
            Assert.Equal(ids, Absences(logic, TestStart.Ana).Select(a => a.IdAbsences));
            // Each new absence also has exactly one approval row, keyed by IdGeneral, and that row
            // is approved.
            Assert.All(ids, id => Assert.True(logic.CrudService.GetByColumn<ApprovalDto>(id, "IdGeneral").Single().Approved));

            // A locked (closed) day, and a reason of at least two days asked for one
            var locked = logic.Core.ProcessAbsencesToDB(TestStart.Rui, D(12, 10), D(12, 10, 23, 59), Doctor, "", true, true, Guid.Empty, false, "", true, false, out _);
            // Instead of absences, the result holds a negative code: -6 for the locked day.
            Assert.Equal(new object[] { -6 }, locked.ToArray());
            // This changes the reason object already loaded in AuxiliarTables, not the stored row.
            // With MinDuration set to 2, a request for one day fails with -2.
            var reason = logic.AuxiliarTables.Reasons.Single(r => r.IdReasons == Doctor);
            reason.MinDuration = 2;
            Assert.Equal(new object[] { -2 }, logic.Core.ProcessAbsencesToDB(TestStart.Rui, D(12, 9), D(12, 9, 23, 59), Doctor, "", true, true, Guid.Empty, false, "", true, false, out _).ToArray());
            // Neither refused call stored anything for Rui.
            Assert.Empty(Absences(logic, TestStart.Rui));
        }

        [Fact]
        public void ProcessAbsencesToDB_SeparatesTheFixedPeriodsAndEditsTheGivenAbsence()
        {
            // The schedule with two fixed periods, 09:00-13:00 and 14:00-18:00; Doctor adjusts to them and separates them
            var logic = Open(crud =>
            {
                // This fixed id names a schedule row in the example data. Both periods are set on
                // the date 2000-01-01, and the test depends only on their hours.
                var schedule = crud.Get<ScheduleDto>(Guid.Parse("0000000d-0000-4000-8000-000000000001"));
                (schedule.Fixed1, schedule.Fixed2) = (true, true);
                (schedule.FixedStart1, schedule.FixedStop1) = (new DateTime(2000, 1, 1, 9, 0, 0), new DateTime(2000, 1, 1, 13, 0, 0));
                (schedule.FixedStart2, schedule.FixedStop2) = (new DateTime(2000, 1, 1, 14, 0, 0), new DateTime(2000, 1, 1, 18, 0, 0));
                crud.Update(schedule);
                var reason = crud.Get<ReasonDto>(Doctor);
                // Both flags are set on the stored Doctor row inside the callback, so the load
                // picks them up.
                reason.AdjustFixedPeriod = reason.SeparateFixedPeriod = 1;
                crud.Update(reason);
            });

            // One whole day is asked for. With both flags set, the result is two rows, one per
            // fixed period, and the hour from 13:00 to 14:00 is left out.
            logic.Core.ProcessAbsencesToDB(TestStart.Ana, D(12, 9), D(12, 9, 23, 59), Doctor, "exam", true, true, Guid.Empty, false, "", true, false, out var ids);

            Assert.Equal(new[] { (9, 13), (14, 18) }, Absences(logic, TestStart.Ana).Select(a => (a.StartDate.Hour, a.EndDate.Hour)));
            // Each of the two rows gets its own approved approval row.
            Assert.All(ids, id => Assert.True(logic.CrudService.GetByColumn<ApprovalDto>(id, "IdGeneral").Single().Approved));

            // Editing the morning absence to 10:00-12:00 changes that row and adds none
            logic.Core.ProcessAbsencesToDB(TestStart.Ana, D(12, 9, 10), D(12, 9, 12), Doctor, "exam", true, false, ids[0], false, "", true, false, out _);

            // The edit call differs from the insert only in its seventh argument, false, and its
            // eighth, ids[0]. Only the morning row changes, to 10:00-12:00; the afternoon row
            // stays.
            Assert.Equal(new[] { (10, 12), (14, 18) }, Absences(logic, TestStart.Ana).Select(a => (a.StartDate.Hour, a.EndDate.Hour)));
            // The first row by start keeps the id it had, so the change was an update.
            Assert.Equal(ids[0], Absences(logic, TestStart.Ana).First().IdAbsences);
        }

        [Fact]
        public void SystemFaults_AddedWhereNoAbsenceIsAndRemovedWhenNotCommented()
        {
            var logic = Open();

            // A day without clockings: recalculation adds a full-day fault (not approved: AutomaticApproveSystemFaults is off)
            logic.Core.RecalcData(TestStart.Ana, D(12, 9), false);
            // RecalcData on a day with no clockings leaves exactly one absence: a fault over the
            // 09:00-18:00 schedule, 8 hours, not approved.
            var fault = Absences(logic, TestStart.Ana).Single();
            Assert.Equal((AppIdentifiers.idReasonsFault, D(12, 9, 9), D(12, 9, 18), 8, 0, false),
                (fault.Reason, fault.StartDate, fault.EndDate, fault.Hours, fault.Minutes, fault.Approved));

            // The day justified by a full-day absence: recalculated, the fault goes and the day shows the absence
            logic.Core.CheckAbsencesToAddOrEdit(null, TestStart.Ana, D(12, 9), D(12, 9, 23, 59), Doctor, "exam", false, "", "");
            // Once the whole-day Doctor absence exists, recalculating the same day removes the
            // fault, so Single finds only Doctor.
            logic.Core.RecalcData(TestStart.Ana, D(12, 9), false);
            Assert.Equal(Doctor, Absences(logic, TestStart.Ana).Single().Reason);
            // The day's work resume is the only such row for Ana.
            var day = logic.CrudService.GetByColumn<WorkResumeDto>(TestStart.Ana, "IdEmployee").Single();
            // The description joins the reason name and the duration in hours and minutes, so 8
            // hours gives Doctor - 08:00. Fault is false now that the day is justified.
            Assert.Equal(("Doctor - 08:00", false), (day.AbsenceDescription, day.Fault));

            // CheckIfCanAddAbsence adds nothing over an absence of the day, and the free time otherwise
            var schedule = logic.Core.GetScheduleFromDate(TestStart.Ana, D(12, 10));
            // The absences of Wednesday 9, which now hold the whole-day Doctor absence.
            var dayList = logic.AbsenceRepository.GetAbsencesWithReasonListDto(new List<Guid> { TestStart.Ana }, D(12, 9), D(12, 9, 23, 59), null, 0, 0);
            var total = TimeSpan.Zero;
            // A late hour from 10:00 to 11:00 over that whole-day absence gets no time: the result
            // is zero and total stays zero.
            Assert.Equal(TimeSpan.Zero, logic.Core.CheckIfCanAddAbsence(TestStart.Ana, D(12, 9, 10), D(12, 9, 11), AppIdentifiers.idReasonsLate, false, false, schedule, dayList, ref total, new WorkResumeDto()));
            // With no absences passed for Thursday, 09:00 to 09:40 is all free: 40 minutes.
            var late = logic.Core.CheckIfCanAddAbsence(TestStart.Ana, D(12, 10, 9), D(12, 10, 9, 40), AppIdentifiers.idReasonsLate, false, false, schedule, new List<AbsenceWithReasonDto>(), ref total, new WorkResumeDto());
            Assert.Equal(TimeSpan.FromMinutes(40), late);
            // total is passed by ref and grows by the time added: 0 plus 40 minutes.
            Assert.Equal(TimeSpan.FromMinutes(40), total);

            // RemoveFaultToAbsences deletes the system faults without comments in the period; the others stay
            logic.Core.CheckAbsencesToAddOrEdit(null, TestStart.Ana, D(12, 11, 9), D(12, 11, 10), Doctor, "exam", false, "", "");
            // A fault row added by hand for Thursday afternoon, 14:00 to 18:00, with a comment.
            logic.Core.AddAbsence(TestStart.Ana, AppIdentifiers.idReasonsFault, D(12, 10), D(12, 10, 14), D(12, 10, 18), TimeSpan.FromHours(4), "kept by hand");
            var info = new EmployeesWorkResumeInformation { Employee = logic.CrudService.Get<EmployeeDto>(TestStart.Ana) };
            // Over Wednesday to Friday, only system faults without a comment are deleted.
            // Thursday's commented fault and the two Doctor absences stay, as the three rows below
            // show.
            logic.Core.RemoveFaultToAbsences(info, D(12, 9), D(12, 11, 23, 59), D(12, 9), false);
            Assert.Equal(new[] { (9, "exam"), (10, "kept by hand"), (11, "exam") }, Absences(logic, TestStart.Ana).Select(a => (a.StartDate.Day, a.Comments)));
        }

        [Fact]
        public void UpdateAbsencesInfo_DescribesTheApprovedAbsencesAndMarksSystemFaults()
        {
            var logic = Open();
            // A Doctor absence from 09:00 to 11:30, added through the check path, which stores it
            // approved.
            logic.Core.CheckAbsencesToAddOrEdit(null, TestStart.Ana, D(12, 9, 9), D(12, 9, 11, 30), Doctor, "exam", false, "", "");
            // A late absence of 20 minutes at 16:00 is written directly with AddAbsence's trailing
            // flags. The descriptions below hold only the Doctor entry, and Fault ends true.
            logic.Core.AddAbsence(TestStart.Ana, AppIdentifiers.idReasonsLate, D(12, 9), D(12, 9, 16), D(12, 9, 16, 20), TimeSpan.FromMinutes(20), "", false, true);
            var resume = new WorkResumeDto { IdEmployee = TestStart.Ana, Date = D(12, 9) };
            // The resume row is stored first so the result can be read back by IdWorkResume.
            logic.CrudService.Add(resume);
            // The day's absences with their reasons, from 00:00 to 23:59 on Wednesday 9.
            var list = logic.AbsenceRepository.GetAbsencesWithReasonListDto(new List<Guid> { TestStart.Ana }, D(12, 9), D(12, 9, 23, 59), null, 0, 0);

            logic.Core.UpdateAbsencesInfo(resume, D(12, 9), list);

            var saved = logic.CrudService.Get<WorkResumeDto>(resume.IdWorkResume);
            // Reason name and duration: 2 h 30 min prints as 02:30.
            Assert.Equal("Doctor - 02:30", saved.AbsenceDescription);
            // The detailed form adds the absence comment in brackets.
            Assert.Equal("Doctor - 02:30 (exam)", saved.AbsenceDescriptionDetails);
            // The code form joins the reason code and name: MED - Doctor.
            Assert.Equal("MED - Doctor", saved.AbsenceDescriptionCode);
            Assert.True(saved.Fault);
        }

        #endregion

        #region B5 vacations

        [Fact]
        public void CheckVacationsToAddOrEdit_CountsWorkingDaysAndTheResume()
        {
            var logic = Open();

            // Fri 1 Jan (holiday) to Fri 8 Jan: Mon 4 to Fri 8
            var result = logic.Core.CheckVacationsToAddOrEdit(null, TestStart.Ana, D(1, 1), D(1, 8, 23, 59), AppIdentifiers.idVacationsDay, "winter", "");

            Assert.True(result.Success);
            // One vacation row for each working day that is left.
            Assert.Equal(new[] { 4, 5, 6, 7, 8 }, result.Data.Select(v => v.StartDate.Day));
            // Each row counts one day and is cut to the 09:00-18:00 schedule.
            Assert.All(result.Data, v => Assert.Equal((1f, 9, 18), (v.NumberDays, v.StartDate.Hour, v.EndDate.Hour)));
            var resume = logic.Core.GetVacationResumeDto(TestStart.Ana, 2027);
            // The 2027 resume shows 22 total days and the 5 just taken as used; no days come from
            // an older year.
            Assert.Equal((22f, 5f, 0f), (resume.Total, resume.Used, resume.Older));
            // 2027-01-06 falls among the taken days, and numberOfDays reports the 1 day of that
            // row.
            Assert.True(logic.Core.IsEmployeeOnVacations(TestStart.Ana.ToString(), D(1, 6), out int numberOfDays));
            Assert.Equal(1, numberOfDays);
        }

        [Fact]
        public void CheckVacationsToAddOrEdit_RefusesOverlapDaysOffAndMoreThanAvailable()
        {
            // Rui's 2027 resume is set by hand to 3 days, and the refusals below are measured
            // against it.
            var logic = Open(crud => crud.Add(new VacationResumeDto { IdEmployee = TestStart.Rui, Year = 2027, Total = 3, ManualyClassified = true }));
            // Ana takes Monday 4 January as a whole day.
            logic.Core.CheckVacationsToAddOrEdit(null, TestStart.Ana, D(1, 4), D(1, 4, 23, 59), AppIdentifiers.idVacationsDay, "", "");

            ErrorType Refused(Guid employee, DateTime start, DateTime end, Guid type)
            {
                var result = logic.Core.CheckVacationsToAddOrEdit(null, employee, start, end, type, "", "");
                Assert.False(result.Success);
                return result.ErrorType;
            }

            // Monday 4 to Tuesday 5 overlaps the day Ana already has.
            Assert.Equal(ErrorType.ThereAreAlreadyHolidaysInThisTimePeriodForTheEmployee, Refused(TestStart.Ana, D(1, 4), D(1, 5, 23, 59), AppIdentifiers.idVacationsDay));
            // 1 to 3 January holds the holiday and a weekend, so no working day is left to take.
            Assert.Equal(ErrorType.YouHaveToSelectAtLeastOneDay, Refused(TestStart.Rui, D(1, 1), D(1, 3, 23, 59), AppIdentifiers.idVacationsDay));
            // Monday 4 to Thursday 7 is four working days, one more than Rui's 3.
            Assert.Equal(ErrorType.CannotSelectMoreDaysThanTheDaysYouHaveAvailable, Refused(TestStart.Rui, D(1, 4), D(1, 7, 23, 59), AppIdentifiers.idVacationsDay));
            // An unknown vacation type id gives the generic error.
            Assert.Equal(ErrorType.Error, Refused(TestStart.Rui, D(1, 4), D(1, 4, 23, 59), Guid.NewGuid()));

            // Editing Ana's day: one day only; made a morning it counts a half
            var stored = logic.CrudService.GetByColumn<VacationDto>(TestStart.Ana, "IdEmployees").Single();
            // An edit of a stored vacation may cover only one day, so Monday to Wednesday is
            // refused.
            Assert.Equal(ErrorType.YouAreTryingToEditYourVacationToIncludeMoreThanOneDay,
                logic.Core.CheckVacationsToAddOrEdit(stored, TestStart.Ana, D(1, 4), D(1, 6, 23, 59), AppIdentifiers.idVacationsDay, "", "").ErrorType);
            // Changing the same day's type to a morning succeeds and edits the row.
            Assert.True(logic.Core.CheckVacationsToAddOrEdit(stored, TestStart.Ana, D(1, 4), D(1, 4, 23, 59), AppIdentifiers.idVacationsMorning, "", "").Success);
            var morning = logic.CrudService.Get<VacationDto>(stored.IdVacations);
            // A morning counts 0.5 days and runs from 09:00 to 13:00.
            Assert.Equal((0.5f, D(1, 4, 9), D(1, 4, 13)), (morning.NumberDays, morning.StartDate, morning.EndDate));

            // Ana's day deleted meanwhile: the edit saves nothing and says so
            logic.CrudService.Delete<VacationDto>(stored.IdVacations);
            // Editing a row that no longer exists returns the generic error.
            Assert.Equal(ErrorType.Error,
                logic.Core.CheckVacationsToAddOrEdit(stored, TestStart.Ana, D(1, 4), D(1, 4, 23, 59), AppIdentifiers.idVacationsDay, "", "").ErrorType);

            // Two half days (afternoons) of Rui fit in his three days
            var half = logic.Core.CheckVacationsToAddOrEdit(null, TestStart.Rui, D(1, 4), D(1, 4, 23, 59), AppIdentifiers.idVacationsAfternoon, "", "");
            // A whole-day range asked for as an afternoon becomes 14:00 to 18:00 and counts 0.5.
            Assert.Equal((0.5f, D(1, 4, 14), D(1, 4, 18)), (half.Data.Single().NumberDays, half.Data.Single().StartDate, half.Data.Single().EndDate));
            // Rui has now used 0.5 of his 3 days.
            Assert.Equal(0.5f, logic.Core.GetVacationResumeDto(TestStart.Rui, 2027).Used);
        }

        [Fact]
        public void CheckVacationsToAddOrEdit_RefusesARequestInsideAnExistingVacation()
        {
            var logic = Open();
            logic.Core.CheckVacationsToAddOrEdit(null, TestStart.Ana, D(1, 4), D(1, 4, 23, 59), AppIdentifiers.idVacationsDay, "", "");

            // the day taken runs 09:00-18:00; a morning asked for 10:00-12:00 lies inside it
            var result = logic.Core.CheckVacationsToAddOrEdit(null, TestStart.Ana, D(1, 4, 10), D(1, 4, 12), AppIdentifiers.idVacationsMorning, "", "");

            // The existing 09:00-18:00 day contains 10:00 to 12:00, so the overlap check refuses
            // the request.
            Assert.Equal(ErrorType.ThereAreAlreadyHolidaysInThisTimePeriodForTheEmployee, result.ErrorType);
            // Still only the first vacation is stored.
            Assert.Single(logic.CrudService.GetByColumn<VacationDto>(TestStart.Ana, "IdEmployees"));
        }

        [Fact]
        public void SaveNewVacations_AndVacationHelper_SkipWeekendsAndHolidays()
        {
            // Ana's 2027 resume is set by hand to 2 days, for the refusal further down.
            var logic = Open(crud => crud.Add(new VacationResumeDto { IdEmployee = TestStart.Ana, Year = 2027, Total = 2, ManualyClassified = true }));

            // Friday 1 to Friday 8 for Rui returns 1, and the next line shows Monday 4 to Friday 8
            // stored. The third argument, 2, is passed as given.
            Assert.Equal(1, logic.Core.SaveNewVacations("", TestStart.Rui.ToString(), "2", D(1, 1), D(1, 8), "winter", true, AppIdentifiers.idVacationsDay.ToString()));
            Assert.Equal(new[] { 4, 5, 6, 7, 8 }, logic.VacationRepository.GetVacationListDto(new List<Guid> { TestStart.Rui }, D(1, 1), D(1, 31), 1).Select(v => v.StartDate.Day).OrderBy(d => d));
            // The five days count as used in Rui's 2027 resume.
            Assert.Equal(5f, logic.Core.GetVacationResumeDto(TestStart.Rui, 2027).Used);

            // Refusals: days already taken, more days than Ana has (two)
            Assert.Equal(-1, logic.Core.SaveNewVacations("", TestStart.Rui.ToString(), "2", D(1, 6), D(1, 6), "", true, AppIdentifiers.idVacationsDay.ToString()));
            // The call above returns -1 because Wednesday 6 is already taken. Here Ana asks for
            // Monday 4 to Wednesday 6, three days against her 2, and gets -5.
            Assert.Equal(-5, logic.Core.SaveNewVacations("", TestStart.Ana.ToString(), "1", D(1, 4), D(1, 6), "", true, AppIdentifiers.idVacationsDay.ToString()));

            // Mon 21 Dec to Fri 8 Jan: 13 working days, the half-day holiday counts a half, the two holidays nothing
            Assert.Equal(13.5, VacationHelper.CalculateNumbDaysVacations(logic, TestStart.Ana.ToString(), D(12, 21), D(1, 8), AppIdentifiers.idVacationsDay.ToString()));
            // The 13.5 above: Monday 21 December to Friday 8 January holds 15 weekdays. Friday 1
            // January counts 0 and Thursday 24 December counts 0.5; the other 13 count 1 each, so
            // 13 + 0.5 = 13.5. A single morning counts 0.5.
            Assert.Equal(0.5, VacationHelper.CalculateNumbDaysVacations(logic, TestStart.Ana.ToString(), D(1, 4), D(1, 4), AppIdentifiers.idVacationsMorning.ToString()));
        }

        [Fact]
        public void SaveNewVacations_RefusesFullDaysOverAnApprovedAbsence()
        {
            var logic = Open();
            // Rui has an absence on Tuesday 5 January, 09:00 to 11:00, written directly.
            logic.Core.AddAbsence(TestStart.Rui, Doctor, D(1, 5), D(1, 5, 9), D(1, 5, 11), TimeSpan.FromHours(2));

            // Whole vacation days from Monday 4 to Wednesday 6 include that day, so the call
            // returns -2.
            Assert.Equal(-2, logic.Core.SaveNewVacations("", TestStart.Rui.ToString(), "2", D(1, 4), D(1, 6), "", true, AppIdentifiers.idVacationsDay.ToString()));
            // The refusal stores none of the three days, not even the free ones.
            Assert.Empty(logic.VacationRepository.GetVacationListDto(new List<Guid> { TestStart.Rui }, D(1, 1), D(1, 31), 1));
        }

        [Fact]
        public void CalcAndRefreshVacationsResume_OlderDaysAndAbsencesDiscountedFromVacations()
        {
            // Ana's 2026 resume: 22 total, 19 used, OlderApproved set.
            var logic = Open(crud => crud.Add(new VacationResumeDto { IdEmployee = TestStart.Ana, Year = 2026, Total = 22, Used = 19, OlderApproved = true }));

            // For 2027 the older days are last year's 22 minus 19 used, which is 3, and Used
            // starts at 0.
            var resume = logic.Core.CalcVacationsResume(TestStart.Ana, 2027);
            Assert.Equal((22f, 3f, 0f), (resume.Total, resume.Older, resume.Used));

            // Leave is discounted from vacations: a full day counts one, up to five hours a half
            logic.Core.AddAbsence(TestStart.Ana, Leave, D(1, 5), D(1, 5, 9), D(1, 5, 18), TimeSpan.FromHours(8));
            // Together with the line above, this adds Leave on Tuesday 5 for 8 hours and on
            // Wednesday 6 for 4 hours.
            logic.Core.AddAbsence(TestStart.Ana, Leave, D(1, 6), D(1, 6, 9), D(1, 6, 13), TimeSpan.FromHours(4));
            logic.Core.CheckVacationsToAddOrEdit(null, TestStart.Ana, D(1, 4), D(1, 4, 23, 59), AppIdentifiers.idVacationsDay, "", "");
            // RefreshVacationsResume recounts the used days and stores the note. The vacation day
            // counts 1, the 8-hour Leave 1 and the 4-hour Leave 0.5, giving 2.5.
            logic.Core.RefreshVacationsResume(TestStart.Ana, 2027, "checked");

            var refreshed = logic.Core.GetVacationResumeDto(TestStart.Ana, 2027);
            Assert.Equal((2.5f, "checked"), (refreshed.Used, refreshed.Notes));

            // Recalculated after last year's resume changed: the same row, one older day less
            var lastYear = logic.Core.GetVacationResumeDto(TestStart.Ana, 2026);
            // Last year's used days rise by one, so recalculating 2027 gives 22 - 20 = 2 older
            // days.
            lastYear.Used = 20;
            logic.CrudService.Update(lastYear);
            logic.Core.CalcVacationsResume(TestStart.Ana, 2027);
            // There is still one 2027 row, so CalcVacationsResume updated it in place; Used keeps
            // the 2.5 from the refresh.
            var again = logic.CrudService.GetByColumn<VacationResumeDto>(TestStart.Ana, "IdEmployee").Single(r => r.Year == 2027);
            Assert.Equal((22f, 2f, 2.5f), (again.Total, again.Older, again.Used));
        }

        #endregion

        #region B6 absence contingents

        // Ana may take two days of Training a year (fixed quantity, counted in days)
        private static void TrainingContingent(ICrudService crud)
        {
            // Ties the contingent to the Training reason.
            crud.Add(new ReasonContingentDto { IdContingent = Contingent, IdReasons = Training });
            // Ana's contingent has a fixed value of 2 and, by D's mapping, runs from 2026-01-01 to
            // 2027-12-31. Rui gets no contingent row.
            crud.Add(new EmployeeContingentDto { IdEmployees = TestStart.Ana, IdContingent = Contingent, CalcValues = 1, FixedValue = 2, DaysOrHours = 1, Period = 5, StartDate = D(1, 1).AddYears(-1), EndDate = D(12, 31).AddYears(1) });
        }

        [Fact]
        public void Contingent_AbsenceOverTheLimitIsRefused()
        {
            var logic = Open(TrainingContingent);
            // Asks for whole days, from 00:00 of the first day to 23:59 of the last.
            ResultDto<List<AbsenceDto>> Add(Guid employee, DateTime first, DateTime last) =>
                logic.Core.CheckAbsencesToAddOrEdit(null, employee, first, last.AddHours(23).AddMinutes(59), Training, "", false, "", "");

            // Wednesday 9 uses one of the two days.
            Assert.True(Add(TestStart.Ana, D(12, 9), D(12, 9)).Success);
            var twoMore = Add(TestStart.Ana, D(12, 10), D(12, 11));
            // Thursday and Friday together would raise the use to 3 of 2. The request is refused
            // with the balance message naming employee number 1.
            Assert.Equal((false, "Not enough balance to use this absence for employee 1!"), (twoMore.Success, twoMore.ErrorMessage));
            // Thursday alone fits, so 2 of 2 are used.
            Assert.True(Add(TestStart.Ana, D(12, 10), D(12, 10)).Success);
            Assert.False(Add(TestStart.Ana, D(12, 11), D(12, 11)).Success);
            // Friday 11, and then Wednesday 2 December, fall in the same used-up 2026 period and
            // are refused.
            Assert.False(Add(TestStart.Ana, D(12, 2), D(12, 2)).Success);
            Assert.False(Add(TestStart.Rui, D(12, 9), D(12, 9)).Success);
            // Rui has no contingent at all, so his message speaks of quota instead of balance and
            // names his number 2.
            Assert.Equal("Not enough quota to use this absence for employee 2!", Add(TestStart.Rui, D(12, 9), D(12, 9)).ErrorMessage);

            // The year's value: two days, both used; the period is the contingent's year
            var value = logic.CrudService.GetByColumn<EmployeeContingentValueDto>(TestStart.Ana, "IdEmployees").Single();
            // One value row holds the year: a balance of 2, all 2 used, ending 2026-12-31
            // 23:59:59.
            Assert.Equal((2f, 2f, D(12, 31, 23, 59).AddSeconds(59)), (value.BalanceDays, value.UsedDays, value.EndDate));
            // Only the two accepted days were stored.
            Assert.Equal(new[] { 9, 10 }, Absences(logic, TestStart.Ana).Select(a => a.StartDate.Day));
        }

        [Fact]
        public void Contingent_RefusedChangeOfReasonKeepsTheUsedDay()
        {
            var logic = Open(TrainingContingent);
            // One Training day, 09:00 to 18:00, uses one contingent day.
            Assert.True(logic.Core.CheckAbsencesToAddOrEdit(null, TestStart.Ana, D(12, 9, 9), D(12, 9, 18), Training, "", false, "", "").Success);
            var stored = Absences(logic, TestStart.Ana).Single();
            // The loaded Doctor reason is made to need a contingent, and Ana has none for it.
            logic.AuxiliarTables.Reasons.Single(r => r.IdReasons == Doctor).NeedContingent = 1;

            // Training changed to Doctor, for which Ana has no contingent: refused, and Training's day stays used
            var edited = logic.Core.CheckAbsencesToAddOrEdit(stored, TestStart.Ana, D(12, 9, 9), D(12, 9, 18), Doctor, "", false, "", "");
            // The change of reason is refused with ReasonContingentExceeded.
            Assert.Equal((false, ErrorType.ReasonContingentExceeded), (edited.Success, edited.ErrorType));
            // The refused edit leaves Training's count at 1 used day.
            Assert.Equal(1f, logic.CrudService.GetByColumn<EmployeeContingentValueDto>(TestStart.Ana, "IdEmployees").Single().UsedDays);
        }

        [Fact]
        public void Contingent_CalcRecalcAndDeleteKeepTheUsedDays()
        {
            var logic = Open(TrainingContingent);
            // The employee row passed to CalcEmployeeContingent.
            var ana = logic.CrudService.Get<EmployeeDto>(TestStart.Ana);

            // Calculating for 2026-12-01 creates the value row of the period holding that date. It
            // begins 2026-01-01, with 2 days and none used.
            logic.Core.CalcEmployeeContingent(ana, null, D(12, 1));
            var value = logic.CrudService.GetByColumn<EmployeeContingentValueDto>(TestStart.Ana, "IdEmployees").Single();
            Assert.Equal((2f, 0f, D(1, 1).AddYears(-1)), (value.BalanceDays, value.UsedDays, value.StartDate));

            // Two Training absences written directly; the recount finds both
            logic.Core.AddAbsence(TestStart.Ana, Training, D(12, 9), D(12, 9, 9), D(12, 9, 18), TimeSpan.FromHours(8));
            // Both absences are written through AddAbsence; the assertion checks the recount that
            // follows them.
            logic.Core.AddAbsence(TestStart.Ana, Training, D(12, 10), D(12, 10, 9), D(12, 10, 18), TimeSpan.FromHours(8));
            logic.Core.RecalcEmployeeContingentValues(TestStart.Ana, D(12, 10), Training);
            // The recount for Training finds both days: 2 used.
            Assert.Equal(2f, logic.CrudService.Get<EmployeeContingentValueDto>(value.IdEmployeesContingentValues).UsedDays);

            // Deleting (changing the reason of) one of them gives its day back
            logic.Core.DeleteEmployeeContingent(Training.ToString(), TestStart.Ana.ToString(), D(12, 10, 9), D(12, 10, 18), false);
            // Removing Thursday's use gives one day back, leaving 1 used.
            Assert.Equal(1f, logic.CrudService.Get<EmployeeContingentValueDto>(value.IdEmployeesContingentValues).UsedDays);
            // Asking for Friday 11 against the contingent returns an empty error text.
            var error = logic.Core.CheckReasonsContingent(TestStart.Ana.ToString(), "1", Training.ToString(), D(12, 11, 9), D(12, 11, 18));
            Assert.Equal("", error);
            // That check also records the day, so the count is back to 2.
            Assert.Equal(2f, logic.CrudService.Get<EmployeeContingentValueDto>(value.IdEmployeesContingentValues).UsedDays);
        }

        #endregion

        #region B9 approvals and requests

        [Fact]
        public void Approvals_TwoApproversNeededEachCountedOnce()
        {
            var logic = Open();
            // The three parameters written into the Parameters table make approval required, with
            // two approvals needed.
            foreach (var (name, value) in new[] { ("ApprovalAbsencesRequired", "True"), ("RequiredNumberOfApprovals", "True"), ("NumberOfApprovals", "2") })
                logic.ExecuteCustom($"UPDATE [Parameters] SET value = '{value}' WHERE name = '{name}'");
            // LoadParameters reloads the parameters so the logic sees the new values.
            logic.LoadParameters(logic.RootPath);
            // The request that the approvals below are counted on.
            var request = logic.Core.AddAbsence(TestStart.Ana, Doctor, D(12, 9), D(12, 9, 9), D(12, 9, 10), TimeSpan.FromHours(1), "", false);
            var id = request.IdAbsences;

            // The employee asks for herself: approved only with automatic approval
            Assert.True(logic.Core.CheckApprovedOrNot("absences", id, TestStart.Ana, TestStart.Ana, true, true, false));
            // Only the fifth argument differs between this call and the one above.
            Assert.False(logic.Core.CheckApprovedOrNot("absences", id, TestStart.Ana, TestStart.Ana, false, true, false));

            // First approver: one of two
            Assert.False(logic.Core.CheckApprovedOrNot("absences", id.ToString(), Admin.ToString(), TestStart.Ana.ToString(), false, true, true));
            // AddOrUpdateApprovals returns 1 when the approval is recorded.
            Assert.Equal(1, logic.Core.AddOrUpdateApprovals("absences", id.ToString(), Admin.ToString(), TestStart.Ana.ToString(), false, true));
            logic.Core.CheckTrackingRequests(id.ToString(), "absences", TestStart.Ana.ToString(), false, false, Admin.ToString());
            // The same admin approving again gets -2, so one approver counts only once.
            Assert.Equal(-2, logic.Core.AddOrUpdateApprovals("absences", id, Admin, TestStart.Ana, true, true));

            // Second approver: two of two
            Assert.True(logic.Core.CheckApprovedOrNot("absences", id, TestStart.Rui, TestStart.Ana, false, false, true));
            Assert.Equal(1, logic.Core.AddOrUpdateApprovals("absences", id, TestStart.Rui, TestStart.Ana, true, true));
            logic.Core.CheckTrackingRequests(id, "absences", TestStart.Ana, true, false, TestStart.Rui);

            var approval = logic.CrudService.GetByColumn<ApprovalDto>(id, "IdGeneral").Single();
            // The approval row counts 2 and lists the approvers' ids joined by a semicolon, in the
            // order they approved.
            Assert.Equal((2, $"{Admin};{TestStart.Rui}"), (approval.NumberOfApprovals, approval.IdEmployeesWhoApproved));
            var tracking = logic.CrudService.GetByColumn<TrackingRequestDto>(id, "IdGeneral").Single();
            // The tracking row holds who the request is for, who made it, who approved last, and
            // the result as text.
            Assert.Equal((TestStart.Ana, Admin, TestStart.Rui.ToString(), "True"), (tracking.IdEmployeesRequest, tracking.IdEmployeesWhoMadeTheRequest, tracking.IdEmployeesApprovedRejected, tracking.ApprovedRejected));

            // A random id with no approval is left out of the dictionary. Approver names are
            // joined by a semicolon and a space.
            var info = logic.Core.GetApprovalsInfoByIdGeneralList(new List<Guid> { id, Guid.NewGuid() });
            Assert.Equal(("Administrator; Rui Costa", true), (info[id].ApprovedByNames, info[id].HasApproved));
            Assert.Single(info);
        }

        #endregion

        #region B10 alerts

        [Fact]
        public void NeedToSendAlert_MailBoxEmailsAndSmsOnceEach()
        {
            // An alert of the mark-absences type, sent by e-mail to the employee and by e-mail and
            // SMS to the superior. The tokens between percent signs are filled from the call's
            // arguments and the employee's data.
            var alert = new AlertDto
            {
                IdAlertsType = AppIdentifiers.idAlertsTypeMarkAbsences, SendToEmployees = true, SendToSuperior = true, SendToSuperiorSMS = true,
                EmployeesSubjectTemplate = "%absencesVacationsMovements% %occurrenceDate%", EmployeesBodyTemplate = "%employeeName% (%employeeNumber%, %employeeDepartment%): %reasonName% in %occurrenceMonth% %occurrenceYear%",
                SuperiorSubjectTemplate = "Request of %employeeName%", SuperiorBodyTemplate = "%employeeName% asks %reasonName% on %occurrenceDate% at %url%",
                SendToSpecificEmail = "", SendToSpecificSMS = ""
            };
            // Subscribes Ana to this alert. Its IdAlerts is set inside the callback, after the
            // alert has been added.
            var link = new EmployeeAlertDto { IdEmployees = TestStart.Ana };
            var logic = Open(crud =>
            {
                crud.Add(alert);
                link.IdAlerts = alert.IdAlerts;
                crud.Add(link);
                // Rui is the level-1 superior of both Ana and the admin.
                crud.Add(new EmployeeSuperiorDto { IdEmployees = TestStart.Ana, IdEmployeesSuperior = TestStart.Rui, Level = 1, TypeOfLevel = "0;1;2;3" });
                crud.Add(new EmployeeSuperiorDto { IdEmployees = Admin, IdEmployeesSuperior = TestStart.Rui, Level = 1, TypeOfLevel = "0;1;2;3" });
                // Ana gets an address but no phone and Rui gets both, so only Rui can receive the
                // SMS.
                foreach (var (id, mail, phone) in new[] { (TestStart.Ana, "ana@example.com", ""), (TestStart.Rui, "rui@example.com", "912345678") })
                {
                    var employee = crud.Get<EmployeeDto>(id);
                    (employee.CompanyEmailDecrypt, employee.CompanyMobilePhoneDecrypt) = (mail, phone);
                    crud.Update(employee);
                }
            });

            // The same alert is raised twice; the checks below show that the e-mails and the SMS
            // are not doubled.
            for (int i = 0; i < 2; i++)
                logic.Core.needToSendAlert(TestStart.Ana.ToString(), AppIdentifiers.idAlertsTypeMarkAbsences, D(12, 9, 9), "", "", "", "", "", Guid.NewGuid().ToString(), "", "/absences", "", "https://portal", "Absence", "Doctor");

            // Sorted by recipient, the employee's mail comes first, and the superior's address
            // ends with a semicolon. The tokens become the name, number 1, department General,
            // December 2026, the date 2026-12-09 and the base address joined to the path.
            var mails = logic.CrudService.GetAll<AlertsEmailDto>().OrderBy(m => m.EmailsToSend).ToList();
            Assert.Equal(new[]
            {
                ("ana@example.com", "Absence 2026-12-09", "Ana Silva (1, General): Doctor in December 2026"),
                ("rui@example.com;", "Request of Ana Silva", "Ana Silva asks Doctor on 2026-12-09 at https://portal/absences"),
            }, mails.Select(m => (m.EmailsToSend, m.SubjecToSend, m.BodyToSend)));
            // Both e-mails point back to the employee's alert link.
            Assert.All(mails, m => Assert.Equal(link.IdEmployeesAlerts, m.IdEmployeesAlerts));
            // One SMS goes to Rui's phone, carrying the superior body text.
            Assert.Equal(("912345678", "Ana Silva asks Doctor on 2026-12-09 at https://portal/absences"),
                logic.CrudService.GetAll<AlertsSMSDto>().Select(s => (s.NumberToSend, s.MessageToSend)).Single());
            var box = logic.CrudService.GetAll<MailBoxDto>().ToList();
            // There are two mailbox rows, both for Rui with the same message, unlike the single
            // e-mail and SMS.
            Assert.Equal(2, box.Count);
            Assert.All(box, m => Assert.Equal((TestStart.Rui, "O funcionário Ana Silva, com o número 1 submeteu um pedido de ausência na data 2026-12-09"), (m.IdEmployeesSuperior, m.Message)));

            // A request approved: the employee's own mailbox; merged e-mails add to the one not sent yet
            logic.Core.MailBox(TestStart.Ana.ToString(), AppIdentifiers.idAlertsTypeApproveAbences.ToString(), D(12, 9), "aprovado");
            // After MailBox with the approve-absences type, a row addressed to Ana herself holds
            // the approval message.
            Assert.Contains(logic.CrudService.GetAll<MailBoxDto>(), m => m.IdEmployeesSuperior == TestStart.Ana && m.Message == "O seu pedido de ausência foi aprovado no dia 2026-12-09");
            // Adding to a pending e-mail for the same link and address appends the new body after
            // a space, so the stored body ends in more.
            Assert.True(logic.Core.AddAlertEmailToEmployee(link.IdEmployeesAlerts, "ana@example.com", "s", "more", "", false, false, true));
            Assert.Equal("Ana Silva (1, General): Doctor in December 2026 more", logic.CrudService.GetByColumn<AlertsEmailDto>("ana@example.com", "EmailsToSend").Single().BodyToSend);
            // CheckDuplicateSMS finds the one SMS already queued with that number and text.
            Assert.Single(logic.Core.CheckDuplicateSMS("912345678", "Ana Silva asks Doctor on 2026-12-09 at https://portal/absences", false));
            // No e-mail is queued for an unknown address, so the duplicate check finds nothing.
            Assert.Empty(logic.Core.CheckDuplicateEmails("nobody@example.com", "s", "b", false, false));
        }

        #endregion

        #region B13 tasks

        [Fact]
        public void Tasks_CardMovementsProductionIndexAndCostCenterAllocation()
        {
            // An active card numbered 1001, assigned to Ana inside Open.
            var card = new RfidCardDto { Number = "1001", Active = true };
            var logic = Open(crud =>
            {
                crud.Add(card);
                crud.Add(new EmployeeRfidCardDto { IdEmployees = TestStart.Ana, IdRfidCards = card.IdRfidCards });
                // Two raw task movements for T-42: one from Ana's card at 09:00, and one at 10:00
                // from card 9999, which no employee holds.
                crud.Add(new TaskManagementMovimentDto { CardNumber = "1001", TaskNumber = "T-42", Date = D(12, 9, 9), Ip = "" });
                crud.Add(new TaskManagementMovimentDto { CardNumber = "9999", TaskNumber = "T-42", Date = D(12, 9, 10), Ip = "" });
            });

            // Turns the raw task movements into task rows and employee movements.
            logic.Core.processTaskMoviments();

            // The known card: a task "42" is made and Ana's movement is on it; the unknown card is marked 2
            var task = logic.CrudService.GetByColumn<TaskManagementDto>("42", "Code").Single();
            // Ana has exactly one movement on Wednesday, at 09:00, linked to the task made from
            // T-42 with code 42.
            var movement = logic.MovementRepository.GetList(new List<Guid> { TestStart.Ana }, D(12, 9), D(12, 10)).Single();
            Assert.Equal((D(12, 9, 9), (Guid?)task.IdTaskManagement), (movement.Date, movement.IdTaskManagement));
            // Ordered by date, the known card's raw row is marked 1 and the unknown card's row 2.
            Assert.Equal(new[] { 1, 2 }, logic.CrudService.GetAll<TaskManagementMovimentDto>().OrderBy(t => t.Date).Select(t => t.Imported));
            // Reloads so the new task is in the loaded tables before the list is read.
            logic.LoadDetails();
            // The listed tasks are an existing one named Assiduidade and the new task, whose name
            // is also 42.
            Assert.Equal(new[] { "Assiduidade", "42" }, logic.Core.GetTaskManagementsWithTime().Select(t => t.Name));

            // Production index: a fixed value, or the average of the last days' production
            Assert.Equal(7.5, logic.Core.RecalcTaskManagementProduction(TestStart.Ana.ToString(), D(12, 9), task.IdTaskManagement.ToString(), 0, 7.5));
            // Production rows for Monday 7 (10), Tuesday 8 (15) and Tuesday 1 (100). The call
            // above, with fourth argument 0, returned its fixed value 7.5 unchanged.
            foreach (var (day, average) in new[] { (D(12, 7, 9), 10), (D(12, 8, 9), 15), (D(12, 1, 9), 100) })
                logic.CrudService.Add(new TaskManagementProductionDto { IdEmployees = TestStart.Ana, IdTaskManagement = task.IdTaskManagement, StartDate = day, EndDate = day, Average = average });
            // With fourth argument 1 and fifth argument 3, only Monday 7 and Tuesday 8 lie in the
            // range before Wednesday 9. The result is (10 + 15) / 2 = 12.5, and the row of the 1st
            // is ignored.
            Assert.Equal(12.5, logic.Core.RecalcTaskManagementProduction(TestStart.Ana.ToString(), D(12, 9), task.IdTaskManagement.ToString(), 1, 3));

            // Cost centre of the day: the general one, then the employee's fixed one when recalculated
            var info = new EmployeesWorkResumeInformation { Employee = logic.CrudService.Get<EmployeeDto>(TestStart.Ana) };
            // The first call, with no movements, allocates the day to the general cost centre.
            logic.Core.HandleEmployeesCostCenterAllocation(info, D(12, 9), new List<MovementDto>(), TestStart.Ana.ToString());
            // A fresh id, set as the employee's fixed cost centre before the second call.
            var other = Guid.NewGuid();
            (info.Employee.FixedCostCenter, info.Employee.IdCostCenter) = (true, other);
            logic.Core.HandleEmployeesCostCenterAllocation(info, D(12, 9), new List<MovementDto>(), TestStart.Ana.ToString());
            var allocation = logic.CrudService.GetAll<EmployeeCostCenterAllocationDto>().Single();
            // Only one allocation row remains, now naming the fixed centre and spanning 2026-12-09
            // 00:00 to 23:59:59, so the second call replaced the first row.
            Assert.Equal((other, D(12, 9), D(12, 9, 23, 59).AddSeconds(59)), (allocation.IdCostCenter, allocation.StartDate, allocation.EndDate));
        }

        #endregion

        #region B15 audit

        [Fact]
        public void Audit_SystemAuditRowsAndTheAuditReport()
        {
            var logic = Open(crud =>
            {
                // Three audit rows: a parameters update by the admin, an absence created by Ana,
                // and an absence update by Ana whose old and new values are the same.
                crud.Add(new AuditLogDto { IdEmployees = Admin, TableName = "Parameters", Action = "Update", ActionDate = D(12, 9, 10), OldValues = "{\"VacationsDays\":22}", NewValues = "{\"VacationsDays\":25}", App = "time.track" });
                crud.Add(new AuditLogDto { IdEmployees = TestStart.Ana, TableName = "Absences", Action = "Create", ActionDate = D(12, 10, 10), NewValues = "{\"IdAbsences\":\"x\",\"Hours\":2,\"CreatedAt\":\"now\"}", App = "portal" });
                crud.Add(new AuditLogDto { IdEmployees = TestStart.Ana, TableName = "Absences", Action = "Update", ActionDate = D(12, 10, 11), OldValues = "{\"Hours\":2}", NewValues = "{\"Hours\":2}", App = "portal" });
            });

            // A login by the user AppIdentifiers.idUsers is recorded; the one for idUsersLP is
            // not, as Single below shows.
            logic.Core.addSystemAudit(AppIdentifiers.idSystemAuditTypeUserLogin, "admin", "admin", "admin", "admin", AppIdentifiers.idUsers.ToString(), "time.track");
            logic.Core.addSystemAudit(AppIdentifiers.idSystemAuditTypeUserLogin, "lp", "lp", "lp", "lp", AppIdentifiers.idUsersLP, "time.track");
            var audit = logic.CrudService.GetAll<SystemAuditDto>().Single();
            // The English description is User login: followed by the user name.
            Assert.Equal((AppIdentifiers.idUsers, "User login: admin", "time.track"), (audit.IdUsers, audit.DescriptionEN, audit.App));

            // Without filters the report holds two entries, newest first: Ana's create on 10
            // December, then the admin's update on the 9th. Ana's update with no change yields no
            // entry.
            var report = GenerateAuditReportList.GetData(logic);
            Assert.Equal(new[] { "Ana Silva", "Administrator" }, report.Select(r => r.User));
            // From the create, only Hours is listed as a change, from empty to 2; IdAbsences and
            // CreatedAt are not.
            Assert.Equal(("Hours", "", "2"), report[0].Changes.Select(c => (c.FieldName, c.OldValue, c.NewValue)).Single());
            // The parameters change shows 22 becoming 25.
            Assert.Equal(("22", "25"), report[1].Changes.Select(c => (c.OldValue, c.NewValue)).Single());
            // Filtering to 9 December keeps only the admin's update.
            Assert.Single(GenerateAuditReportList.GetData(logic, D(12, 9), D(12, 9)));
            // The lower-case action filter create still matches the stored Create.
            Assert.Single(GenerateAuditReportList.GetData(logic, actionFilter: "create"));
        }

        #endregion

        #region B17 schedules and calendar

        [Fact]
        public void Calendar_SchedulesHolidaysDayOfWeekAndWhoIsAway()
        {
            // An extra employee with IgnoreHolidays set, added before loading.
            var logic = Open(crud => crud.Add(new EmployeeDto { IdEmployees = Guid.NewGuid(), Name = "Ignores holidays", IgnoreHolidays = true }));
            var ignoring = logic.AuxiliarTables.Employees.Single(e => e.Name == "Ignores holidays").IdEmployees;

            var monday = logic.Core.GetScheduleFromDate(TestStart.Ana, D(12, 7));
            // Monday 7 has the schedule named Normal 09:00-18:00, with entry and exit set on that
            // date.
            Assert.Equal((true, "Normal 09:00-18:00", D(12, 7, 9), D(12, 7, 18)), (monday.EmployeeHasSchedule, monday.Name, monday.EntryHourDate, monday.ExitHourDate));
            var week = logic.Core.GetSchedulesDictionary(TestStart.Rui, D(12, 5), D(12, 11, 23, 59));
            // For Rui, Saturday 5 and Sunday 6 have no schedule. Monday 7 to Friday 11 do,
            // including the holiday on Tuesday 8.
            Assert.Equal(new[] { false, false, true, true, true, true, true }, Enumerable.Range(5, 7).Select(d => week[D(12, d)].EmployeeHasSchedule));
            // Sunday 6 has no schedule for Ana either.
            Assert.False(logic.Core.GetScheduleFromDate(TestStart.Ana, D(12, 6)).EmployeeHasSchedule);

            Assert.True(logic.Core.VerifyHolidays(D(12, 8), TestStart.Ana));
            Assert.False(logic.Core.VerifyHolidays(D(12, 9), TestStart.Ana.ToString()));
            // VerifyHolidays takes the employee id either as a Guid or as text, and the holiday
            // does not apply to the employee who ignores holidays.
            Assert.False(logic.Core.VerifyHolidays(D(12, 8), ignoring));
            // The tuple is (holiday, half day): 24 December is both, and 1 January is a whole
            // holiday.
            Assert.Equal((true, true), logic.Core.VerifyHolidaysWithHalfDay(D(12, 24), TestStart.Ana));
            Assert.Equal((true, false), logic.Core.VerifyHolidaysWithHalfDay(D(1, 1), TestStart.Rui));
            // Monday gives 2, Wednesday 4 and Saturday 7; the holiday Tuesday gives 8 instead of a
            // weekday number.
            Assert.Equal(new[] { "2", "8", "4", "7" }, new[] { D(12, 7), D(12, 8), D(12, 9), D(12, 12) }.Select(d => logic.Core.GetDayOfWeek(TestStart.Ana, d)));

            // Ana gets a Doctor absence on Wednesday 9. Rui gets only a late arrival of 30 minutes
            // that day, plus a vacation day on 5 January.
            logic.Core.CheckAbsencesToAddOrEdit(null, TestStart.Ana, D(12, 9, 9), D(12, 9, 11), Doctor, "", false, "", "");
            logic.Core.AddAbsence(TestStart.Rui, AppIdentifiers.idReasonsLate, D(12, 9), D(12, 9, 9), D(12, 9, 9, 30), TimeSpan.FromMinutes(30));
            logic.Core.CheckVacationsToAddOrEdit(null, TestStart.Rui, D(1, 5), D(1, 5, 23, 59), AppIdentifiers.idVacationsDay, "", "");
            Assert.True(logic.Core.IsEmployeeOnAbsenceForDate(TestStart.Ana.ToString(), D(12, 9), D(12, 9), D(12, 9, 23, 59), false));
            // Rui's late arrival alone does not count as being absent that day.
            Assert.False(logic.Core.IsEmployeeOnAbsenceForDate(TestStart.Rui.ToString(), D(12, 9), D(12, 9), D(12, 9, 23, 59), false));
            // 12:00 on 5 January lies inside Rui's vacation day, which is found with 1 day.
            Assert.True(logic.Core.IsEmployeeOnVacations(TestStart.Rui.ToString(), D(1, 5, 12), out int days));
            Assert.Equal(1, days);
            // Ana has no vacation on 5 January.
            Assert.False(logic.Core.IsEmployeeOnVacations(TestStart.Ana.ToString(), D(1, 5, 12), out _));
        }

        #endregion

        #region B18 trees

        [Fact]
        public void Trees_DepartmentsWithEmployeesAndCostCentersWithTasks()
        {
            // Sales hangs under the department whose id the assertions below show to be
            // AppIdentifiers.idDepartment.
            var sales = new DepartmentDto { Code = "S", Name = "Sales", IdFather = Guid.Parse("00000002-0000-4000-8000-000000000002") };
            var north = new DepartmentDto { Code = "SN", Name = "Sales North" };
            var works = new CostCenterDto { Code = "W", Name = "Works", IdParent = AppIdentifiers.idCostCenter };
            var logic = Open(crud =>
            {
                crud.Add(sales);
                // North's parent is read from sales only after sales has been added.
                north.IdFather = sales.IdDepartment;
                crud.Add(north);
                var rui = crud.Get<EmployeeDto>(TestStart.Rui);
                // Rui moves to Sales North, while Ana stays in her department.
                rui.IdDepartment = north.IdDepartment;
                crud.Update(rui);
                crud.Add(works);
                // Paving is active and Old is not.
                crud.Add(new TaskManagementDto { Code = "P1", Name = "Paving", Active = 1, IdCostCenter = works.IdCostCenter });
                crud.Add(new TaskManagementDto { Code = "P2", Name = "Old", Active = 0, IdCostCenter = works.IdCostCenter });
            });
            // Reloads the employee details so TreeBuilder sees the new departments and Rui's move.
            logic.LoadEmployeeDetails("time.track", logic.EmployeeDetails.User);

            var (departments, withEmployees) = TreeBuilder.GetDepartmentsEmployeesTree(logic);
            // The department tree alone: All at the root, Sales under AppIdentifiers.idDepartment,
            // and Sales North, which has no child department.
            Assert.Equal(new[] { ("All", (Guid?)null, true), ("Sales", AppIdentifiers.idDepartment, true), ("Sales North", sales.IdDepartment, false) },
                departments.Select(t => (t.Name, t.FatherId, t.HasChildren)));
            var ruiNode = withEmployees.Single(t => t.Id == TestStart.Rui);
            // In the tree with employees, Rui's node points to Sales North by id and by name and
            // has the employee type.
            Assert.Equal(((Guid?)north.IdDepartment, "Sales North", TreeChildType.Employee), (ruiNode.FatherId, ruiNode.FatherName, ruiNode.Type));
            Assert.Equal(AppIdentifiers.idDepartment, withEmployees.Single(t => t.Id == TestStart.Ana).FatherId);
            // Sales North has children here, because Rui is under it.
            Assert.True(withEmployees.Single(t => t.Id == north.IdDepartment).HasChildren);

            var (costCenters, withTasks) = TreeBuilder.GetCostCenterTask(logic);
            // Works has no child cost centre.
            Assert.Equal(new[] { ("All", true), ("Works", false) }, costCenters.Select(t => (t.Name, t.HasChildren)));
            // With tasks, Paving is added under Works and the inactive Old is left out.
            Assert.Equal(new[] { "All", "Works", "Paving" }, withTasks.Select(t => t.Name));
            Assert.True(withTasks.Single(t => t.Name == "Works").HasChildren);
        }

        #endregion
    }
}
