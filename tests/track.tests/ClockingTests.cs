/*
 * Exercises the clocking logic behind logic.Core against a data file opened fresh for each test.
 * The areas covered are manual and device clockings and their refusals, typing by schedule, task
 * and work codes, automatic ins and outs, day closing, geofenced zones, and profile and device
 * command rows. Each test opens its own context with TestStart.Open and edits parameters in place
 * on logic.Parameters.ParametersDto. It then adds rows through CrudService or Core and reads the
 * day back through Clockings, which turns each row into a time and type pair so that a whole day
 * compares as one array. A parameter change affects only the calls made after it within the same
 * test, so the order of setting, calling and resetting matters.
 */
using track.domain;
using track.domain.Entities;
using track.domain.Enums;
using track.infrastructure;
using Xunit;

namespace track.tests
{
    // Jobs B1 (add a clocking), B2 (clocking from a device), B11 (automatic ins and outs), B12 (zones),
    // B16 (devices and profiles), on Ana (#1) and Rui (#2), schedule 09:00-18:00 on weekdays.
    public class ClockingTests
    {
        /// <summary>
        /// Short names for the four movement type identifiers that the assertions compare against.
        /// BreakOut is the exit for a break and BreakIn is the return from it.
        /// </summary>
        private static readonly Guid Entry = AppIdentifiers.idMovimentsTypeEntryWork;
        private static readonly Guid Exit = AppIdentifiers.idMovimentsTypeExitWork;
        private static readonly Guid BreakOut = AppIdentifiers.idMovimentsTypeExitForBreak;
        private static readonly Guid BreakIn = AppIdentifiers.idMovimentsTypeEntryAfterBreak;

        // The employee's clockings of every kind between the dates, as "HH:mm" and type.
        private static List<(string, Guid)> Clockings(LogicContext logic, Guid employee, DateTime from, DateTime to) =>
            logic.MovementRepository.GetList(new List<Guid> { employee }, from, to, false, false, 0)
                .Select(m => (m.Date.ToString(m.Date.Date == from.Date ? "HH:mm" : "dd HH:mm"), m.MovimentType)).ToList();

        /// <summary>
        /// Registers an enabled time device through CrudService.Add and returns the same object,
        /// from which callers then read IdDevices. Passing access as true makes it a time and
        /// access terminal, which is how the tests get clockings split into time rows and
        /// access-only rows.
        /// </summary>
        private static DeviceDto AddDevice(LogicContext logic, bool access = false)
        {
            var device = new DeviceDto { Name = "Door", Enable = true, IsTimeDevice = true, IsAccessDevice = access, Type = AppIdentifiers.idDevicesType };
            logic.CrudService.Add(device);
            return device;
        }

        /// <summary>
        /// Sends one clocking the way a terminal would, and returns NewMoviment's success flag. The
        /// number is the employee's number on the terminal; the assertions show that 1 lands on
        /// TestStart.Ana and 2 on TestStart.Rui. The workCode default of "0" is used for clockings
        /// that carry no task or work code.
        /// </summary>
        private static bool Clock(LogicContext logic, DeviceDto device, int number, DateTime date, string workCode = "0") =>
            logic.Core.NewMoviment(device.IdDevices.ToString(), 1, date, number, 0, false, workCode, false, -1, null, null);

        /// <summary>
        /// Stores four untyped manual clockings for Ana and a typed entry and exit for Rui. It then
        /// retypes Ana's 13:00 clocking as a break exit with UpdateMovement, which returns the
        /// movement id as text.
        /// </summary>
        [Fact]
        public void CheckMovementToAdd_StoresEachClockingOfTwoEmployees_AndUpdateMovementRetypesOne()
        {
            // The count at the end of the refusal test shows that a freshly opened data file holds
            // no clockings, so every row read here was added by this test.
            var logic = TestStart.Open(TestStart.DataFile());
            var day = new DateTime(2026, 12, 7);
            // No type is passed, so each of the four takes the default, even the 18:45 one that
            // falls after the schedule's end.
            foreach (var t in new[] { "09:12", "13:00", "14:00", "18:45" })
                Assert.True(logic.Core.CheckMovementToAdd(TestStart.Ana, MovementSource.ManualEventManualOnline, day + TimeSpan.Parse(t)).Success);
            Assert.True(logic.Core.CheckMovementToAdd(TestStart.Rui, MovementSource.ManualEventManualOnline, day.AddHours(9), Entry).Success);
            // The result is kept so the test can check what CheckMovementToAdd fills in on the
            // movement it returns: approval, the signed-in user and the source.
            var ruiExit = logic.Core.CheckMovementToAdd(TestStart.Rui, MovementSource.ManualEventManualOnline, day.AddHours(18), Exit);

            // UpdateMovement needs the schedule of the day the clocking falls on, which is taken
            // here from the clocking's own time.
            var schedule = logic.Core.GetScheduleFromMovementDate(TestStart.Ana, day.AddHours(13));
            var updated = logic.Core.UpdateMovement(day.AddHours(13), TestStart.Ana.ToString(), BreakOut, schedule);

            // Without a type a clocking is stored as an entry; the type given is kept
            Assert.Equal(new[] { ("09:12", Entry), ("13:00", BreakOut), ("14:00", Entry), ("18:45", Entry) }, Clockings(logic, TestStart.Ana, day, day.AddDays(1)));
            Assert.Equal(new[] { ("09:00", Entry), ("18:00", Exit) }, Clockings(logic, TestStart.Rui, day, day.AddDays(1)));
            // The value returned by UpdateMovement is the id of the row stored at 13:00, compared
            // as text.
            Assert.Equal(logic.MovementRepository.GetByEmployeeAndDate(TestStart.Ana, day.AddHours(13)).IdMoviments.ToString(), updated);
            // There is no clocking at 10:00, so nothing is updated and "-1" comes back.
            Assert.Equal("-1", logic.Core.UpdateMovement(day.AddHours(10), TestStart.Ana.ToString(), BreakOut, schedule));
            Assert.True(ruiExit.Data.Approved);
            // With a user signed in, that user's id is recorded on the clocking. The case with no
            // signed-in user is covered by the next test.
            Assert.Equal(logic.EmployeeDetails.User.IdUsers, ruiExit.Data.IdUser);
            Assert.Equal(MovementSource.ManualEventManualOnline, ruiExit.Data.MovementSource);
        }

        /// <summary>
        /// Walks CheckMovementToAdd through its refusals one at a time. Each validation flag is on
        /// only for its own case, so an earlier cause cannot mask a later one. The final count
        /// checks that only the accepted clockings were stored.
        /// </summary>
        [Fact]
        public void CheckMovementToAdd_RefusesEachCaseItChecks()
        {
            var logic = TestStart.Open(TestStart.DataFile());
            var p = logic.Parameters.ParametersDto;
            var at = new DateTime(2026, 12, 8, 9, 0, 0);
            var rui = logic.AuxiliarTables.Employees.Single(e => e.IdEmployees == TestStart.Rui);
            var ana = logic.AuxiliarTables.Employees.Single(e => e.IdEmployees == TestStart.Ana);
            // A local helper that returns only the error kind; no movement type is passed, as in
            // the first test.
            ErrorType Add(Guid employee, DateTime date) => logic.Core.CheckMovementToAdd(employee, MovementSource.ManualEventManualOnline, date).ErrorType;

            // A new random Guid matches no employee.
            Assert.Equal(ErrorType.EmployeeNotFound, Add(Guid.NewGuid(), at));
            // Rui stays disabled on the cached employee list for the rest of the test. That is why
            // ValidateEmployeeEnable is switched off before the next case uses him again.
            rui.Enable = false;
            p.ValidateEmployeeEnable = true;
            Assert.Equal(ErrorType.EmployeeInactive, Add(TestStart.Rui, at));
            p.ValidateEmployeeEnable = false;
            p.ValidateEmployeeAptitudeExams = true;
            // The exam expired before the clocking's day, so Rui holds no valid fitness record on
            // that day.
            logic.CrudService.Add(new AptitudeExamEmployeeDto { IdEmployees = TestStart.Rui, ExameDate = new DateTime(2026, 1, 5), ExpirationDate = new DateTime(2026, 12, 1) });
            Assert.Equal(ErrorType.YouDoNotHaveAValidFitnessRecord, Add(TestStart.Rui, at));
            p.ValidateEmployeeAptitudeExams = false;
            p.ValidateEmployeeIdentityTicketDate = true;
            // Ana's decrypted identity card date falls before the clocking, so the card counts as
            // expired on that day.
            ana.IdentityTicketDateDecrypt = new DateTime(2026, 12, 1);
            Assert.Equal(ErrorType.YourCitizenshipCardHasExpired, Add(TestStart.Ana, at));
            p.ValidateEmployeeIdentityTicketDate = false;
            // A closed work summary for Ana on the clocking's day is enough for this refusal; no
            // parameter is set for it.
            logic.CrudService.Add(new WorkResumeDto { IdEmployee = TestStart.Ana, Date = at.Date, Closed = true });
            Assert.Equal(ErrorType.ValidatedDayItIsNotPossibleToMakeChanges, Add(TestStart.Ana, at));

            // TimeBetweenMovs is 5 minutes: 4 minutes after a clocking is refused, 6 minutes after is not
            Assert.Equal(ErrorType.None, Add(TestStart.Ana, at.AddDays(1)));
            // The gap is measured from the 09:00 clocking just stored on the next day, which is
            // the first one accepted because the earlier day is closed.
            Assert.Equal(ErrorType.AlreadyHaveAMovementWithinTheGracePeriod, Add(TestStart.Ana, at.AddDays(1).AddMinutes(4)));
            // The 09:06 clocking is stored as well and is the second of the two rows counted at
            // the end.
            Assert.Equal(ErrorType.None, Add(TestStart.Ana, at.AddDays(1).AddMinutes(6)));
            // Adding at the exact time of the stored 09:00 clocking is refused as a duplicate, not
            // as a clocking inside the grace period.
            Assert.Equal(ErrorType.DuplicateMovement, logic.Core.AddMovementDto(at.AddDays(1), TestStart.Ana, MovementSource.PC).ErrorType);

            // Only the 09:00 and 09:06 clockings were stored; none of the refused calls left a
            // row.
            Assert.Equal(2, logic.CrudService.GetAll<MovementDto>().Count());
        }

        /// <summary>
        /// Opens with a wrong password so that no user is signed in. A manual clocking still
        /// succeeds, and an approval row marked approved is stored for it.
        /// </summary>
        [Fact]
        public void CheckMovementToAdd_WithoutASignedInUser_RecordsTheApprovalOfAManualClocking()
        {
            var logic = TestStart.Open(TestStart.DataFile(), password: "wrong");
            logic.LoadDetails();
            var at = new DateTime(2026, 12, 7, 9, 0, 0);

            var result = logic.Core.CheckMovementToAdd(TestStart.Ana, MovementSource.ManualEventManualOnline, at);

            Assert.True(result.Success);
            // The approval is found by the IdGeneral column, which holds the movement id; Single
            // also asserts that there is exactly one such row.
            Assert.True(logic.CrudService.GetByColumn<ApprovalDto>(result.Data.IdMoviments, "IdGeneral").Single().Approved);
        }

        /// <summary>
        /// Runs the same behaviour through two entry points with automatic start of assiduity and
        /// automatic task close both on. Ana goes through the text-based CheckMovementsParameters
        /// and Rui through CheckMovementsParametersDto, and both must end with the same four rows.
        /// </summary>
        [Fact]
        public void CheckMovementsParameters_StartAssiduityBeforeATask_AndCloseTheTaskOnTheNextClocking()
        {
            var logic = TestStart.Open(TestStart.DataFile());
            // An entry is added one minute before a task start that has none: the task at 10:00
            // brings an entry at 09:59.
            logic.Parameters.ParametersDto.AutomaticStartAssiduity = true;
            // The open task is stopped one minute before the next clocking: the clocking at 12:00
            // brings a task stop at 11:59.
            logic.Parameters.ParametersDto.AutomaticCloseTask = true;
            // Registers task T7 so that the work code passed below names an existing task.
            logic.CrudService.Add(new TaskManagementDto { Code = "T7", Name = "Packing" });
            var day = new DateTime(2026, 12, 8);
            // The built-in device id, passed as text to the text-based entry point.
            var device = AppIdentifiers.idDevices.ToString();

            // Each clocking is stored first and then passed to its own parameter check, in that
            // order.
            logic.Core.AddMovementDto(day.AddHours(10), TestStart.Ana, MovementSource.PC, AppIdentifiers.idMovimentsTypeTaskStart, workCode: "T7");
            logic.Core.CheckMovementsParameters(TestStart.Ana.ToString(), "T7", day.AddHours(10), device, "0", "0", null, true);
            logic.Core.AddMovementDto(day.AddHours(12), TestStart.Ana, MovementSource.PC);
            // Work code "0" on the plain 12:00 clocking carries no task, and this call is the one
            // followed by the 11:59 stop in the expected list.
            logic.Core.CheckMovementsParameters(TestStart.Ana.ToString(), "0", day.AddHours(12), device, "0", "0", null, true);

            var task = logic.Core.AddMovementDto(day.AddHours(10), TestStart.Rui, MovementSource.PC, AppIdentifiers.idMovimentsTypeTaskStart, workCode: "T7").Data;
            // The Dto variant takes the stored movement itself; the other two arguments are null
            // here.
            logic.Core.CheckMovementsParametersDto(null, task, null);
            var entry = logic.Core.AddMovementDto(day.AddHours(12), TestStart.Rui, MovementSource.PC).Data;
            logic.Core.CheckMovementsParametersDto(null, entry, null);

            // One expected list serves both employees, which shows the two entry points give the
            // same result.
            var expected = new[] { ("09:59", Entry), ("10:00", AppIdentifiers.idMovimentsTypeTaskStart), ("11:59", AppIdentifiers.idMovimentsTypeTaskStop), ("12:00", Entry) };
            Assert.Equal(expected, Clockings(logic, TestStart.Ana, day, day.AddDays(1)));
            Assert.Equal(expected, Clockings(logic, TestStart.Rui, day, day.AddDays(1)));
        }

        /// <summary>
        /// Has two parts. The first checks UpdateMovementsDto with approval required outside the
        /// schedule. The second checks AddMovement on a time and access terminal, where only the
        /// first and last clockings of a day count for time.
        /// </summary>
        [Fact]
        public void UpdateMovementsDto_RetypesAndDisapprovesOutsideTheSchedule_AndAddMovementKeepsOnlyFirstAndLastAsTime()
        {
            var logic = TestStart.Open(TestStart.DataFile());
            // With this flag on, a clocking outside the schedule's windows is expected to be
            // stored unapproved.
            logic.Parameters.ParametersDto.RequiredApprovalMovementsOutsideSchedule = true;
            var day = new DateTime(2026, 12, 10);
            // Both clockings are added with aprovmentLevel 0 before UpdateMovementsDto decides
            // their approval.
            var early = logic.Core.AddMovementDto(day.AddHours(6), TestStart.Ana, MovementSource.PC, aprovmentLevel: 0).Data;
            var inside = logic.Core.AddMovementDto(day.AddHours(9), TestStart.Ana, MovementSource.PC, aprovmentLevel: 0).Data;
            var schedule = logic.Core.GetScheduleFromMovementDate(TestStart.Ana, day.AddHours(9));
            var settings = logic.Core.GetEmployeeParametersDto(logic.CrudService.Get<EmployeeDto>(TestStart.Ana));
            // The list runs from the schedule's StartOfDay to EndOfDay and is changed in place by
            // UpdateMovementsDto, as the Single assertion on it shows.
            var dayList = logic.MovementRepository.GetList(new List<Guid> { TestStart.Ana }, schedule.StartOfDay, schedule.EndOfDay);

            // The entry window opens at 07:00: the 06:00 clocking waits for approval and leaves the day's list
            logic.Core.UpdateMovementsDto(dayList, early, Entry, schedule, settings, null, null);
            // The 09:00 clocking is given the exit type even though it lies inside the entry
            // window, and the asserts show that type is kept.
            logic.Core.UpdateMovementsDto(dayList, inside, Exit, schedule, settings, null, null);

            Assert.False(logic.CrudService.Get<MovementDto>(early.IdMoviments).Approved);
            Assert.True(logic.CrudService.Get<MovementDto>(inside.IdMoviments).Approved);
            Assert.Equal(Exit, logic.CrudService.Get<MovementDto>(inside.IdMoviments).MovimentType);
            // After the 06:00 row is taken out of dayList, only the 09:00 one remains in it.
            Assert.Equal(inside.IdMoviments, Assert.Single(dayList).IdMoviments);

            // A time and access terminal: the first and the last clocking of the day count for time, one between is access only
            var device = AddDevice(logic, access: true);
            // AddMovement takes the schedule id as text, found from Rui's schedule at 09:00.
            var rui = logic.Core.GetScheduleFromMovementDate(TestStart.Rui, day.AddHours(9)).IdSchedules.ToString();
            // All three are sent as entries, and a return other than "-1" means each was accepted.
            foreach (var h in new[] { 9, 13, 18 })
                Assert.NotEqual("-1", logic.Core.AddMovement(day.AddHours(h), TestStart.Rui.ToString(), "Rui Costa", rui, Entry, device.IdDevices.ToString(), "", "", "0", -1));
            // A second clocking at 18:00 is refused with "-1" and adds no row.
            Assert.Equal("-1", logic.Core.AddMovement(day.AddHours(18), TestStart.Rui.ToString(), "Rui Costa", rui, Entry, device.IdDevices.ToString(), "", "", "0", -1));
            var rows = logic.MovementRepository.GetList(new List<Guid> { TestStart.Rui }, day, day.AddDays(1), false, false, 0);
            // The 13:00 clocking, between the day's first and last, loses its time flag and is
            // retyped as access allowed.
            Assert.Equal(new[] { true, false, true }, rows.Select(m => m.IsTimeMoviment));
            Assert.Equal(AppIdentifiers.idMovimentsTypeAccessAllowed, rows[1].MovimentType);
        }

        /// <summary>
        /// With TimeBetweenAccessMovs at 5, two clockings 3 minutes apart on an access terminal are
        /// both kept. Neither counts as a time clocking, and each keeps its own info text.
        /// </summary>
        [Fact]
        public void AddMovement_TwoClockingsWithinTheAccessTimeOfEachOtherAreAccessOnly_AndKeepTheirInfo()
        {
            var logic = TestStart.Open(TestStart.DataFile());
            // With 5 minutes, the 09:03 clocking falls within the access interval of the 09:00
            // one.
            logic.Parameters.ParametersDto.TimeBetweenAccessMovs = 5;
            var device = AddDevice(logic, access: true);
            var day = new DateTime(2026, 12, 10);
            var rui = logic.Core.GetScheduleFromMovementDate(TestStart.Rui, day.AddHours(9)).IdSchedules.ToString();

            // 09:00 and 09:03 on the same day: the earlier one becomes an access, the later is stored as access only
            logic.Core.AddMovement(day.AddHours(9), TestStart.Rui.ToString(), "Rui Costa", rui, Entry, device.IdDevices.ToString(), "", "door 1", "0", -1);
            logic.Core.AddMovement(day.AddHours(9).AddMinutes(3), TestStart.Rui.ToString(), "Rui Costa", rui, Entry, device.IdDevices.ToString(), "", "door 2", "0", -1);

            var rows = logic.MovementRepository.GetList(new List<Guid> { TestStart.Rui }, day, day.AddDays(1), false, false, 0);
            // The earlier row is retyped to access allowed, while the later one keeps the entry
            // type it was sent with.
            Assert.Equal(new[] { (false, AppIdentifiers.idMovimentsTypeAccessAllowed, "door 1"), (false, Entry, "door 2") },
                rows.Select(m => (m.IsTimeMoviment, m.MovimentType, m.InfoString)));
        }

        /// <summary>
        /// Requires approval outside the schedule through Rui's own employee parameter instead of
        /// the global one. It checks that a late device clocking stays unapproved, and that
        /// recalculating the day types 09:00 and 18:00 as entry and exit and writes the expected
        /// work summary.
        /// </summary>
        [Fact]
        public void OutsideTheSchedule_ADeviceClockingWaitsForApproval_AndOneRecalculationTypesTheOthersWithoutIt()
        {
            // Rui's own setting
            var logic = TestStart.Open(TestStart.DataFile());
            // DifferentParameters is set to "1" on Rui's employee row before the per-employee
            // parameter row is added.
            var rui = logic.CrudService.Get<EmployeeDto>(TestStart.Rui);
            rui.DifferentParameters = "1";
            logic.CrudService.Update(rui);
            // The parameter row is matched by its name string and holds its value as text.
            logic.CrudService.Add(new EmployeeParameterDto { IdEmployees = TestStart.Rui, Name = "requiredApprovalMovementsOutsideSchedule", Value = "True" });
            // Details are reloaded after both writes and before any clocking is made.
            logic.LoadDetails();
            var day = new DateTime(2026, 12, 10);

            // The exit window closes at 22:00
            Assert.True(Clock(logic, AddDevice(logic), 2, day.AddDays(-1).AddHours(23).AddMinutes(30)));
            // A clocking at 23:30 on the previous evening lies past the 22:00 exit window, so it
            // is accepted and stored unapproved.
            Assert.False(logic.MovementRepository.GetByEmployeeAndDate(TestStart.Rui, day.AddDays(-1).AddHours(23).AddMinutes(30)).Approved);

            // The 06:00 clocking, before the entry window opens at 07:00, is refused: 09:00 and 18:00 are the day's entry and exit
            logic.Core.AddMovementDto(day.AddHours(6), TestStart.Rui, MovementSource.PC, aprovmentLevel: 0);
            foreach (var h in new[] { 9, 18 })
                logic.Core.AddMovementDto(day.AddHours(h), TestStart.Rui, MovementSource.PC);
            // RecalcData recomputes Rui's day and writes the WorkResumeDto that is read below.
            logic.Core.RecalcData(TestStart.Rui, day, true);

            // Skip(1) drops the 06:00 row, the day's first, so only 09:00 and 18:00 are compared.
            Assert.Equal(new[] { ("09:00", Entry), ("18:00", Exit) }, Clockings(logic, TestStart.Rui, day, day.AddDays(1)).Skip(1));
            var resume = logic.CrudService.GetByColumns<WorkResumeDto>(new Dictionary<string, object> { { "IdEmployee", TestStart.Rui }, { "Date", day } }).Single();
            // Effective work and break time are compared together as one tuple.
            Assert.Equal((480f, new DateTime(2000, 1, 1)), (resume.HoursEfectiveWork, resume.BreakHours));
        }

        /// <summary>
        /// Adds device clockings for both employees with automatic analysis off. The assertions
        /// give the types that result, and require every stored row to carry the device id and the
        /// device source.
        /// </summary>
        [Fact]
        public void NewMoviment_AddsDeviceClockingsOfTwoEmployeesAsEntriesAndExits()
        {
            var logic = TestStart.Open(TestStart.DataFile());
            var device = AddDevice(logic);
            var day = new DateTime(2026, 12, 9);

            // Ana clocks four times through terminal number 1.
            foreach (var t in new[] { "08:55", "12:30", "13:30", "18:05" })
                Assert.True(Clock(logic, device, 1, day + TimeSpan.Parse(t)));
            foreach (var t in new[] { "09:30", "17:00" })
                Assert.True(Clock(logic, device, 2, day + TimeSpan.Parse(t)));
            // Rui's 01:00 clocking belongs to the day before (the day changes at 04:00)
            Assert.True(Clock(logic, device, 2, day.AddDays(1).AddHours(1)));

            Assert.Equal(new[] { ("08:55", Entry), ("12:30", Exit), ("13:30", BreakIn), ("18:05", Exit) }, Clockings(logic, TestStart.Ana, day, day.AddDays(1)));
            // Rui's range runs to 04:00 the next day so the 01:00 clocking is included; it is
            // shown with its day because it is not on the start date.
            Assert.Equal(new[] { ("09:30", Entry), ("17:00", Exit), ("10 01:00", BreakIn) }, Clockings(logic, TestStart.Rui, day, day.AddDays(1).AddHours(4)));
            // Both checks cover every stored movement of both employees.
            Assert.All(logic.CrudService.GetAll<MovementDto>(), m => Assert.Equal(device.IdDevices, m.Device));
            Assert.All(logic.CrudService.GetAll<MovementDto>(), m => Assert.Equal(MovementSource.Device, m.MovementSource));
        }

        /// <summary>
        /// Covers NewMoviment's refusals: exact duplicates, clockings inside the minimum interval,
        /// and numbers no employee has. The duplicate and interval helpers behind them are then
        /// called directly.
        /// </summary>
        [Fact]
        public void NewMoviment_RefusesDuplicatesClockingsInsideTheMinimumIntervalAndUnknownNumbers()
        {
            var logic = TestStart.Open(TestStart.DataFile());
            var device = AddDevice(logic);
            var at = new DateTime(2026, 12, 9, 12, 30, 0);
            Assert.True(Clock(logic, device, 1, at));

            // The same time again is refused.
            Assert.False(Clock(logic, device, 1, at));
            // Two minutes later lies inside the minimum interval and is refused.
            Assert.False(Clock(logic, device, 1, at.AddMinutes(2)));
            // Number 99 belongs to no employee.
            Assert.False(Clock(logic, device, 99, at.AddHours(1)));
            // The duplicate check is per employee, so Rui has no duplicate at the same time.
            Assert.True(logic.Core.IsDuplicatedMoviment(at, TestStart.Ana.ToString(), true));
            Assert.False(logic.Core.IsDuplicatedMoviment(at, TestStart.Rui.ToString(), true));
            var last = logic.MovementRepository.GetByEmployeeAndDate(TestStart.Ana, at);
            // The result is true at 5 minutes after the stored clocking, and true 4 minutes before
            // it even when no last movement is passed. It is false at 6 minutes, so the 5-minute
            // boundary counts as inside.
            Assert.True(logic.Core.IgnoreMinInterval(TestStart.Ana.ToString(), at.AddMinutes(5), last));
            Assert.True(logic.Core.IgnoreMinInterval(TestStart.Ana.ToString(), at.AddMinutes(-4), null));
            Assert.False(logic.Core.IgnoreMinInterval(TestStart.Ana.ToString(), at.AddMinutes(6), last));
            // Only the first clocking was stored; the direct helper calls add no rows.
            Assert.Single(logic.CrudService.GetAll<MovementDto>());
        }

        /// <summary>
        /// Covers how device clockings are classified: by the schedule with automatic analysis on,
        /// on a day with no schedule, by task codes and by work codes.
        /// </summary>
        [Fact]
        public void NewMoviment_ClassifiesByTheScheduleWithAutomaticAnalysis_TasksAndWorkCodes()
        {
            var logic = TestStart.Open(TestStart.DataFile());
            var p = logic.Parameters.ParametersDto;
            var device = AddDevice(logic);
            var day = new DateTime(2026, 12, 9);
            var saturday = new DateTime(2026, 12, 12);

            // The entry window is 07:00-11:00, the exit window 16:00-22:00; a day without schedule is extra hours
            p.AutomaticAnalyseMovs = true;
            // With analysis on, 12:30 and 13:30 become a plain exit and entry, unlike the break
            // return seen with analysis off. The 19:00 and 20:00 clockings after the day's exit
            // become an extra-hours entry and exit.
            foreach (var t in new[] { "08:55", "12:30", "13:30", "18:05", "19:00", "20:00" })
                Assert.True(Clock(logic, device, 1, day + TimeSpan.Parse(t)));
            // The same terminal number is used on a day with no schedule, and both clockings
            // become extra hours.
            foreach (var t in new[] { 10, 14 })
                Assert.True(Clock(logic, device, 1, saturday.AddHours(t)));
            // Analysis is switched off before the task part, so the later clockings are classified
            // without it.
            p.AutomaticAnalyseMovs = false;

            Assert.Equal(new[] { ("08:55", Entry), ("12:30", Exit), ("13:30", Entry), ("18:05", Exit),
                ("19:00", AppIdentifiers.idMovimentsTypeEntryExtraHours), ("20:00", AppIdentifiers.idMovimentsTypeExitExtraHours) },
                Clockings(logic, TestStart.Ana, day, day.AddDays(1)));
            Assert.Equal(new[] { ("10:00", AppIdentifiers.idMovimentsTypeEntryExtraHours), ("14:00", AppIdentifiers.idMovimentsTypeExitExtraHours) },
                Clockings(logic, TestStart.Ana, saturday, saturday.AddDays(1)));

            // A task code starts and stops its task; another code stops the open task a second before it starts
            logic.CrudService.Add(new TaskManagementDto { Code = "T100", Name = "Assembly" });
            logic.CrudService.Add(new TaskManagementDto { Code = "T200", Name = "Packing" });
            var monday = new DateTime(2026, 12, 14);
            // Rui opens T100 at 10:00, and the same code at 11:00 stops it.
            Assert.True(Clock(logic, device, 2, monday.AddHours(10), "T100"));
            Assert.True(Clock(logic, device, 2, monday.AddHours(11), "T100"));
            // T100 opens again at 14:00. The T200 clocking at 15:00 stops it at 14:59:59, which
            // the HH:mm format shows as 14:59.
            Assert.True(Clock(logic, device, 2, monday.AddHours(14), "T100"));
            Assert.True(Clock(logic, device, 2, monday.AddHours(15), "T200"));
            // Work codes classify the time clockings: odd codes are entries, even codes exits
            p.TimeMovementsClassifiedWithWorkCode = true;
            // These are sent after the task rows but sort first and last by time in the listing.
            Assert.True(Clock(logic, device, 2, monday.AddHours(9), "1"));
            Assert.True(Clock(logic, device, 2, monday.AddHours(18), "2"));

            var start = AppIdentifiers.idMovimentsTypeTaskStart;
            var stop = AppIdentifiers.idMovimentsTypeTaskStop;
            Assert.Equal(new[] { ("09:00", Entry), ("10:00", start), ("11:00", stop), ("14:00", start), ("14:59", stop), ("15:00", start), ("18:00", Exit) },
                Clockings(logic, TestStart.Rui, monday, monday.AddDays(1)));
            // The stop row, one second before 15:00, carries the code of the task it closes.
            Assert.Equal("T100", logic.MovementRepository.GetByEmployeeAndDate(TestStart.Rui, monday.AddHours(15).AddSeconds(-1)).WorkCode);
            // A clocking classified by its work code is flagged ManualyClassified.
            Assert.True(logic.MovementRepository.GetByEmployeeAndDate(TestStart.Rui, monday.AddHours(18)).ManualyClassified);
        }

        /// <summary>
        /// Runs two automatic in/out rules through CheckAutomaticInsOuts twice. The second run must
        /// add nothing, because LastRun has moved past the days already handled.
        /// </summary>
        [Fact]
        public void CheckAutomaticInsOuts_AddsTheClockingsOfEachDayToRun()
        {
            var logic = TestStart.Open(TestStart.DataFile());
            // Keep the dates the code computes (without it, a clocking that is not manual takes the time of now)
            logic.Parameters.ParametersDto.UseLocalTime = true;
            // DaysToRepeat lists weekdays with 1 for Sunday, so "23456" covers Monday to Friday.
            // Ana's rule follows the schedule and adds both the entry and the exit for each day
            // from BeginDate to EndDate.
            logic.CrudService.Add(new EmployeeAutomaticInOutDto { IdEmployee = TestStart.Ana, AccordingToSchedule = 1, AddEntryExitMovements = true, DaysToRepeat = "23456",
                BeginDate = new DateTime(2026, 12, 4), LastRun = new DateTime(2026, 12, 3), EndDate = new DateTime(2026, 12, 8) });
            // Rui's rule adds a fixed 08:30 entry instead, and "17" covers Sunday and Saturday.
            logic.CrudService.Add(new EmployeeAutomaticInOutDto { IdEmployee = TestStart.Rui, Time = "08:30", MovimentType = Entry, DaysToRepeat = "17",
                BeginDate = new DateTime(2026, 12, 4), LastRun = new DateTime(2026, 12, 3), EndDate = new DateTime(2026, 12, 7) });

            Assert.True(logic.Core.CheckAutomaticInsOuts());
            // The second call also succeeds, and the exact lists below show that it added no
            // duplicates.
            Assert.True(logic.Core.CheckAutomaticInsOuts());

            // Ana: weekdays by the schedule (Fri 4, Mon 7, Tue 8); Rui: 08:30 on Sundays and Saturdays (5, 6)
            var from = new DateTime(2026, 12, 1);
            Assert.Equal(new[] { ("04 09:00", Entry), ("04 18:00", Exit), ("07 09:00", Entry), ("07 18:00", Exit), ("08 09:00", Entry), ("08 18:00", Exit) },
                Clockings(logic, TestStart.Ana, from, from.AddDays(14)));
            Assert.Equal(new[] { ("05 08:30", Entry), ("06 08:30", Entry) }, Clockings(logic, TestStart.Rui, from, from.AddDays(14)));
            Assert.All(logic.CrudService.GetAll<MovementDto>(), m => Assert.Equal(MovementSource.ScheduleMovement, m.MovementSource));
            // Ana's LastRun moves to the last second of her EndDate day.
            Assert.Equal(new DateTime(2026, 12, 8, 23, 59, 59), logic.CrudService.GetAll<EmployeeAutomaticInOutDto>().Single(r => r.IdEmployee == TestStart.Ana).LastRun);
        }

        /// <summary>
        /// Adds the schedule's missing exit when a day closes: once through a direct call for Ana,
        /// and once through a recalculation with AutomaticOutOnDayEnd for Rui. Then clockings
        /// rejected outside the schedule bring the schedule's entry and exit beside them.
        /// </summary>
        [Fact]
        public void AutomaticCloseDays_AndRejectedMovementsOutsideSchedule_AddTheScheduleClockings()
        {
            var logic = TestStart.Open(TestStart.DataFile());
            var p = logic.Parameters.ParametersDto;
            var day = new DateTime(2026, 12, 15);
            logic.Core.AddMovementDto(day.AddHours(9), TestStart.Ana, MovementSource.PC);
            var schedule = logic.Core.GetScheduleFromDate(TestStart.Ana, day);
            // The direct call takes the day's clockings from the schedule's StartOfDay to
            // EndOfDay, with false as its last argument.
            logic.Core.AutomaticCloseDaysDto(TestStart.Ana, logic.MovementRepository.GetList(new List<Guid> { TestStart.Ana }, schedule.StartOfDay, schedule.EndOfDay), schedule, false);
            // Through the recalculation, with the parameter
            p.AutomaticOutOnDayEnd = true;
            // Rui enters at 08:30, yet the added exit still takes the schedule's 18:00.
            logic.Core.AddMovementDto(day.AddHours(8.5), TestStart.Rui, MovementSource.PC);
            logic.Core.RecalcData(TestStart.Rui, day, true);

            // Ana gets her 18:00 exit from the direct call, made before AutomaticOutOnDayEnd was
            // set.
            Assert.Equal(new[] { ("09:00", Entry), ("18:00", Exit) }, Clockings(logic, TestStart.Ana, day, day.AddDays(1)));
            Assert.Equal(new[] { ("08:30", Entry), ("18:00", Exit) }, Clockings(logic, TestStart.Rui, day, day.AddDays(1)));

            // A clocking before the entry window (07:00) or after the exit window (22:00) brings one at the schedule's hour
            p.RejectedMovementsOutsideScheduleCreateMovementOnSchedule = true;
            var next = day.AddDays(1);
            var early = logic.Core.AddMovementDto(next.AddHours(6), TestStart.Ana, MovementSource.PC).Data;
            var late = logic.Core.AddMovementDto(next.AddHours(23), TestStart.Ana, MovementSource.PC, Exit).Data;
            // The list is read once, before any of the three calls.
            var list = logic.MovementRepository.GetList(new List<Guid> { TestStart.Ana }, next, next.AddDays(1));
            logic.Core.CheckRejectedMovementsOutsideScheduleCreateMovementOnSchedule(TestStart.Ana, early.IdMoviments, list);
            logic.Core.CheckRejectedMovementsOutsideScheduleCreateMovementOnSchedule(TestStart.Ana, late.IdMoviments, list);
            // The call is repeated for the late clocking, and the single 18:00 exit in the result
            // shows the repeat adds nothing.
            logic.Core.CheckRejectedMovementsOutsideScheduleCreateMovementOnSchedule(TestStart.Ana, late.IdMoviments, list);

            // The early and late clockings are kept, with the 09:00 entry and the 18:00 exit
            // created between them.
            Assert.Equal(new[] { ("06:00", Entry), ("09:00", Entry), ("18:00", Exit), ("23:00", Exit) }, Clockings(logic, TestStart.Ana, next, next.AddDays(1)));
        }

        [Fact]
        public void Zones_AreFoundByCircleOrPolygon_ForTheEmployeesZones()
        {
            var logic = TestStart.Open(TestStart.DataFile());
            // Zone hours are times of day on a fixed base date; running from midnight to 23:59:59
            // keeps both zones open all day.
            var allDay = new DateTime(2000, 1, 1, 23, 59, 59);
            var office = new ZoneDto { Name = "Office", StartHour = allDay.Date, EndHour = allDay };
            var yard = new ZoneDto { Name = "Yard", StartHour = allDay.Date, EndHour = allDay };
            logic.CrudService.Add(office);
            logic.CrudService.Add(yard);
            // Office: 200 m around a point; Yard: a square of four corners
            logic.CrudService.Add(new ZoneGeofenceDto { IdZones = office.IdZones, IdPolygons = Guid.NewGuid(), Type = "circle", Coordinates = "38.7223,-9.1393", Radius = 200 });
            var square = Guid.NewGuid();
            // A polygon is several rows sharing one IdPolygons, one corner per row; these four
            // form a square around 41.15,-8.65.
            foreach (var corner in new[] { "41.10,-8.70", "41.10,-8.60", "41.20,-8.60", "41.20,-8.70" })
                logic.CrudService.Add(new ZoneGeofenceDto { IdZones = yard.IdZones, IdPolygons = square, Type = "polygon", Coordinates = corner });
            // Only the Yard is assigned to Ana, and this decides the refusal at the end.
            logic.CrudService.Add(new EmployeeZoneDto { IdEmployees = TestStart.Ana, IdZones = yard.IdZones });
            logic.LoadDetails();
            var ana = logic.CrudService.Get<EmployeeDto>(TestStart.Ana);

            // With no employee, every zone is searched. The point is about 0.0007 degrees from the
            // centre on each axis, roughly 100 m, which is inside the 200 radius.
            Assert.Equal("Office", logic.Core.GetZoneDtoByCoordinates(null, "38.7230", "-9.1400", true).Data.Name);
            Assert.Equal("Yard", logic.Core.GetZoneDtoByCoordinates(ana, "41.15", "-8.65", true).Data.Name);
            Assert.Equal(yard.IdZones.ToString(), logic.Core.CheckActualEmployeeZone(TestStart.Ana.ToString(), "41.15", "-8.65"));
            // CheckActualEmployeeZone returns the zone id as text, and with a null employee it
            // still finds the Office.
            Assert.Equal(office.IdZones.ToString(), logic.Core.CheckActualEmployeeZone(null, "38.7230", "-9.1400"));
            var movement = new MovementDto { IdEmployee = TestStart.Ana, Date = new DateTime(2026, 12, 7, 9, 0, 0), Latitude = 38.7230, Longitude = -9.1400 };
            logic.CrudService.Add(movement);
            // GetZoneName also stores the zone it finds on the movement, as the read-back below
            // shows.
            Assert.Equal("Office", logic.Core.GetZoneName(movement));
            Assert.Equal(office.IdZones, logic.CrudService.Get<MovementDto>(movement.IdMoviments).IdZones);

            // A clocking that must be in a zone takes the zone, or is refused outside the employee's zones
            logic.Parameters.ParametersDto.NeedToBeInZoneForMovimentsBeAccepted = true;
            // Inside the Yard the clocking is accepted and takes the Yard's id.
            var inYard = logic.Core.CheckMovementToAdd(TestStart.Ana, MovementSource.ManualEventManualOnline, new DateTime(2026, 12, 8, 9, 0, 0), latitude: 41.15, longitude: -8.65);
            Assert.Equal(yard.IdZones, inYard.Data.IdZones);
            // The Office point lies in a zone, but not one of Ana's, so it is refused as not
            // assigned.
            Assert.Equal(ErrorType.EmployeeNotAssignedToZone, logic.Core.CheckMovementToAdd(TestStart.Ana, MovementSource.ManualEventManualOnline, new DateTime(2026, 12, 8, 18, 0, 0), latitude: 38.7230, longitude: -9.1400).ErrorType);
        }

        [Fact]
        public void Zones_RefuseNoCoordinatesNoZoneOfTheEmployeeAndClosedHours()
        {
            var logic = TestStart.Open(TestStart.DataFile());
            // Equal start and end hours leave this zone with no open hours.
            var closed = new ZoneDto { Name = "Closed", StartHour = new DateTime(2000, 1, 1), EndHour = new DateTime(2000, 1, 1) };
            logic.CrudService.Add(closed);
            logic.CrudService.Add(new ZoneGeofenceDto { IdZones = closed.IdZones, IdPolygons = Guid.NewGuid(), Type = "circle", Coordinates = "38.7223,-9.1393", Radius = 200 });
            logic.LoadDetails();
            var rui = logic.CrudService.Get<EmployeeDto>(TestStart.Rui);

            // With the last argument true, a point in no zone gives NotFound; with it false (two
            // lines below), the same kind of miss gives BusinessException.
            Assert.Equal(ErrorType.NotFound, logic.Core.GetZoneDtoByCoordinates(null, "0", "-9.1393", true).ErrorType);
            // Rui has no zones assigned, so even the circle's centre is refused.
            Assert.Equal(ErrorType.BusinessException, logic.Core.GetZoneDtoByCoordinates(rui, "38.7223", "-9.1393", false).ErrorType);
            Assert.Equal(ErrorType.BusinessException, logic.Core.GetZoneDtoByCoordinates(null, "40.0", "-8.0", false).ErrorType);
            // With the last argument true the closed hours refuse the zone, while the next line,
            // with false, returns it for the same point.
            Assert.Equal(ErrorType.ScheduleZoneNotAllowed, logic.Core.GetZoneDtoByCoordinates(null, "38.7223", "-9.1393", true).ErrorType);
            Assert.Equal(closed.IdZones, logic.Core.GetZoneDtoByCoordinates(null, "38.7223", "-9.1393", false).Data.IdZones);
            // For an employee with no zone, or a point in no zone, an empty string comes back
            // instead of an id.
            Assert.Equal("", logic.Core.CheckActualEmployeeZone(TestStart.Rui.ToString(), "38.7223", "-9.1393"));
            Assert.Equal("", logic.Core.CheckActualEmployeeZone(null, "0", "0"));
        }

        [Fact]
        public void AddProfileAndDeviceCommands_StoreTheRows()
        {
            var logic = TestStart.Open(TestStart.DataFile());
            // The count is taken before adding, so the check below shows exactly one profile was
            // added to the cached table.
            var profiles = logic.AuxiliarTables.Profiles.Count;

            // The code passed by name is stored on the profile row.
            var profile = logic.Core.AddProfileDto("Night shift", "22:00-06:00", code: "NS");
            logic.Core.AddCommandsDeviceDto(AppIdentifiers.idDevices, AppIdentifiers.idCommandsSendUser, "Reboot", "reboot");
            // SendUsersCommand stores a second command row whose text is built from its arguments;
            // the whole string is compared below.
            logic.Core.SendUsersCommand(AppIdentifiers.idDevices, 2, hasFace: false, privilege: 14);

            Assert.Equal("NS", logic.CrudService.Get<ProfileDto>(profile.IdProfile).Code);
            Assert.Equal(profiles + 1, logic.AuxiliarTables.Profiles.Count);
            Assert.Single(logic.EmployeeDetails.ProfileList, x => x.IdProfile == profile.IdProfile);
            var commands = logic.CrudService.GetAll<CommandsDeviceDto>().ToList();
            // The commands are compared in the order GetAll returns them, the reboot first.
            Assert.Equal(new[] { "reboot", "2|True|True|True|False|True|14|15|True|True|True|True|True|True|True|True" }, commands.Select(c => c.Command));
            // Both rows carry the built-in user id and device id.
            Assert.All(commands, c => Assert.Equal(AppIdentifiers.idUsers, c.IdUsers));
            Assert.All(commands, c => Assert.Equal(AppIdentifiers.idDevices, c.IdDevices));
        }
    }
}
