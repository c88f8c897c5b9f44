/*
 * Builds daily attendance figures for an employee from clock movements and a schedule. Real
 * punches are mapped onto the ten M1 to M10 columns of a WorkResumeDto by nearest expected time.
 * Worked time is summed from entry and exit pairs, movement times are adjusted by schedule
 * tolerance parameters, absence hours are totalled, and automatic exit and task-stop movements are
 * inserted for days left open. The work-hours calculators pass each movement through
 * CheckMovementParameters before pairing. For exempt schedules the automatic close methods call
 * those calculators to work out where the missing exit falls, and flags in
 * _logic.Parameters.ParametersDto switch each rule on or off.
 */
using ClosedXML.Excel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using track.application.Dtos;
using track.application.Dtos.Aggregates;
using track.application.Helpers;
using track.application.Interfaces;
using track.domain;
using track.domain.Constants;
using track.domain.Entities;
using track.domain.Enums;
using track.domain.Helpers;
using track.infrastructure.logging;

namespace track.application.Logic
{
    public partial class Core
    {
        #region helper methods

        #region Attribute movements to work resume columns M1 to M10
        /// <summary>
        /// Greedily assigns each real movement, in time order, to the nearest still-free expected
        /// movement among the first ten. A movement with no free expected slot goes to the first
        /// free column, and once all ten are taken any further movement is dropped. Example:
        /// expected 08:00, 12:00, 13:00, 17:00 with real 08:05 and 17:10 give M1=08:05 and
        /// M4=17:10, with M2 and M3 left at the minimum date.
        /// </summary>
        public static void FillWorkResumeDtoWithMovements(ScheduleDto schedule, List<MovementDto> realMovementsList, WorkResumeDto workResume)
        {
            // Get expected movement times from schedule
            List<DateTime> expectedMovements = GetExpectedMovements(schedule);

            // Get all movement timestamps
            List<DateTime> allMovements = realMovementsList
                .Select(m => m.Date)
                .OrderBy(d => d)
                .ToList();

            // Initialize array for M1-M10
            DateTime?[] finalMovements = new DateTime?[10];
            // Marks which of the ten columns already hold a movement, so no column receives two
            // movements.
            bool[] usedMovements = new bool[10];

            // Match movements with expected movements
            foreach (DateTime movement in allMovements)
            {
                // Find the closest expected movement
                int closestIndex = -1;
                // Starts at the largest span so the first free expected slot always becomes the
                // initial candidate.
                TimeSpan minDifference = TimeSpan.MaxValue;

                // Expected movements beyond the tenth are never considered, because only ten
                // columns exist.
                for (int i = 0; i < expectedMovements.Count && i < 10; i++)
                {
                    if (!usedMovements[i])
                    {
                        // Duration makes the distance absolute, so early and late punches compete
                        // equally; on a tie the lower index wins because the comparison is strict.
                        TimeSpan difference = (expectedMovements[i] - movement).Duration();
                        if (difference < minDifference)
                        {
                            minDifference = difference;
                            closestIndex = i;
                        }
                    }
                }

                // If we found a match or there's an unused slot
                if (closestIndex != -1 && closestIndex < 10)
                {
                    // closestIndex is set only inside the loop bounded by 10, so reaching here
                    // means a free expected slot was found.
                    finalMovements[closestIndex] = movement;
                    usedMovements[closestIndex] = true;
                }
                else
                {
                    // Find first unused slot
                    for (int i = 0; i < 10; i++)
                    {
                        // Reached when every expected slot is used or there are none. The movement
                        // fills the first free column, so a fifth punch against four expected
                        // movements goes to M5. If all ten columns are taken the movement is
                        // discarded.
                        if (!usedMovements[i])
                        {
                            finalMovements[i] = movement;
                            usedMovements[i] = true;
                            break;
                        }
                    }
                }
            }

            // Reorder movements to fill gaps while maintaining chronological order
            List<DateTime?> sortedMovements = finalMovements.Where(x => x.HasValue).OrderBy(x => x.Value).ToList();
            // Occupied columns keep their positions, but their values are rewritten in ascending
            // order, because greedy matching can put a later punch before an earlier one. Example:
            // with expected 08:00, 12:00, 13:00, 17:00, real 12:40 goes to M3 (nearest 13:00) and
            // then 12:50 goes to M2 (nearest free 12:00). This pass turns that into M2=12:40 and
            // M3=12:50.
            int sortedIndex = 0;

            // Fill from index 0 to 9
            for (int i = 0; i < 10; i++)
            {
                if (finalMovements[i].HasValue)
                {
                    // sortedMovements holds exactly as many items as there are occupied columns,
                    // so sortedIndex never runs past its end.
                    finalMovements[i] = sortedMovements[sortedIndex++];
                }
            }

            // Set WorkResumeDto properties M1-M10
            for (int i = 0; i < 10; i++)
            {
                // Properties are found by the names M1 to M10 through reflection; if one is
                // missing, the null-conditional call skips it.
                var property = typeof(WorkResumeDto).GetProperty($"M{i + 1}");
                // Empty columns are written with AppConstants.GetMinimunDate() rather than left
                // null.
                var value = finalMovements[i] ?? AppConstants.GetMinimunDate();
                property?.SetValue(workResume, value);
            }
        }


        /// <summary>
        /// Builds the ordered times the schedule expects punches at: the entry, then an entry and
        /// an exit for each break whose ProccessTimeAndMovs is false, then the exit. A schedule
        /// with one such break gives four times, which line up with M1 to M4 in
        /// FillWorkResumeDtoWithMovements.
        /// </summary>
        public static List<DateTime> GetExpectedMovements(ScheduleDto schedule)
        {
            List<DateTime> expectedMovements = new List<DateTime>();

            // Entry
            expectedMovements.Add(schedule.EntryHourDate);

            // Breaks
            if (schedule.BreaksList != null && schedule.BreaksList.Count > 0)
            {
                foreach (BreakDto breakItem in schedule.BreaksList)
                {
                    // Breaks with ProccessTimeAndMovs set are left out, so they reserve no M
                    // column.
                    if (breakItem.ProccessTimeAndMovs == false)
                    {
                        expectedMovements.Add(breakItem.EntryHourDate);
                        expectedMovements.Add(breakItem.ExitHourDate);
                    }
                }
            }

            // Exit
            expectedMovements.Add(schedule.ExitHourDate);

            // Sort
            expectedMovements.Sort();
            // Sorted so that slot order follows time order, however the breaks are listed.
            return expectedMovements;
        }
        #endregion


        /// <summary>
        /// Returns true when the employee has, on the calendar day of date, at least one absence
        /// whose reason DomainLogicHelper.IsSystemFault does not flag; absences flagged that way do
        /// not count. The repository is queried from start to stop and the result is then narrowed
        /// to that one day by DateOfProccess. idEmployee must be a Guid string, since Guid.Parse
        /// throws otherwise.
        /// </summary>
        public bool IsEmployeeOnAbsenceForDate(string idEmployee, DateTime date, DateTime start, DateTime stop, bool isento)
        {
            List<AbsenceWithReasonDto> list = _logic.AbsenceRepository.GetAbsencesWithReasonListDto(new List<Guid> { Guid.Parse(idEmployee) }, start, stop).Where(x => x.Absence.DateOfProccess.Date == date.Date).ToList();

            if (list != null && list.Count > 0)
            {
                // verify if exists at least one absence without system faults
                for (int i = 0; i < list.Count; i++)
                {
                    if (!DomainLogicHelper.IsSystemFault(list[i].Reason.IdReasons.ToString(), true))
                    {
                        // exists at least one absence without system fault
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Looks up vacations covering the single day date. When any record comes back,
        /// numberOfDays takes the first record's NumberDays and the method returns true; otherwise
        /// numberOfDays stays 0.
        /// </summary>
        public bool IsEmployeeOnVacations(string idEmployee, DateTime date, out int numberOfDays)
        {
            numberOfDays = 0;

            List<VacationDto> vacation = _logic.VacationRepository.GetVacationListDto(new List<Guid> { Guid.Parse(idEmployee) }, date, date, 1);

            if (vacation != null && vacation.Count > 0)
            {
                numberOfDays = Convert.ToInt32(vacation[0].NumberDays);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sums worked time from a DataTable of movements in row order: each entry opens a span and
        /// the first exit after it closes the span. A second entry before an exit replaces the open
        /// start, a second exit is ignored, and an entry with no later exit adds nothing. Example:
        /// entry 08:00, exit 12:00, entry 13:00, exit 17:00 gives 8h, while entry 08:00, entry
        /// 08:10, exit 12:00 gives 3h50. Break tolerance and driveHour may then add time, and the
        /// total is rounded.
        /// </summary>
        public TimeSpan CalculateWorkHours(DataTable moviments, ScheduleDto schedule, bool driveHour)
        {
            TimeSpan workHours = TimeSpan.Zero;
            DateTime lastEntry = new DateTime();
            // Starts as if the last movement were an exit, so a leading exit with no entry before
            // it adds nothing.
            bool isLastExit = true;

            #region calculate the total working hours for employee - ignore consecutive movements and correct dates/times based on movive params
            foreach (DataRow dr in moviments.Rows)
            {
                // Rows are skipped only when an ignoreMove column exists and holds true; a table
                // without that column uses every row.
                if (!moviments.Columns.Contains("ignoreMove") || !Conversions.GetBool(dr["ignoreMove"], false))
                {
                    string movimentType = dr["movimentType"].ToString();

                    // Each date is read with the IgnoreSecondsOfMovements setting and then moved
                    // by CheckMovementParameters, so clamping and tolerance snapping happen before
                    // spans are measured.
                    DateTime correctMovementDate = CheckMovementParameters(Conversions.GetDateTime(dr["date"], _logic.Parameters.ParametersDto.IgnoreSecondsOfMovements), schedule);

                    if (DomainLogicHelper.IsEntryMovement(movimentType, false))
                    {
                        isLastExit = false;
                        lastEntry = correctMovementDate;
                    }
                    else if (DomainLogicHelper.IsExitMovement(movimentType, false))
                    {
                        if (!isLastExit)
                        {
                            isLastExit = true;
                            // Both ends are adjusted dates, so a snapped entry or exit changes the
                            // worked time directly.
                            workHours += correctMovementDate - lastEntry;
                        }
                    }
                }
            }
            #endregion

            #region MovementsInBreakToleranceCountToWork
            // this code counts the time between first and last movement of break, if it is less than the tolerance
            if (schedule != null && _logic.Parameters.ParametersDto.MovementsInBreakToleranceCountToWork && moviments.Rows.Count > 2)
            {
                // Checks each exit that is followed directly by an entry, starting from the second
                // row, and uses the raw dates without CheckMovementParameters. When the gap
                // exceeds the duration of the break GetCorrectBreak returns for the exit time, the
                // excess counts as work only if it is smaller than that break's entry tolerance
                // (EntryHourDate minus StartEntryHourDate). Example: a 60 min break with 15 min
                // tolerance, exit 12:00 and entry 13:10 give 10 min, which is added; entry 13:20
                // gives 20 min, which is not.
                for (int i = 1; i < moviments.Rows.Count - 1; i++)
                {
                    string movimentType = moviments.Rows[i]["movimentType"].ToString();
                    string movimentTypeNext = moviments.Rows[i + 1]["movimentType"].ToString();
                    if (DomainLogicHelper.IsExitMovement(movimentType, false) && DomainLogicHelper.IsEntryMovement(movimentTypeNext, false))
                    {
                        DateTime correctMovementDate = Conversions.GetDateTime(moviments.Rows[i]["date"], _logic.Parameters.ParametersDto.IgnoreSecondsOfMovements);
                        DateTime correctMovementDatePlusOne = Conversions.GetDateTime(moviments.Rows[i + 1]["date"], _logic.Parameters.ParametersDto.IgnoreSecondsOfMovements);
                        BreakDto correctBreak = GetCorrectBreak(schedule, correctMovementDate);
                        // No time is added when no break is found for the exit time.
                        if (correctBreak != null)
                        {
                            TimeSpan diff = correctMovementDatePlusOne - correctMovementDate;
                            if (diff > correctBreak.TsDuration)
                            {
                                TimeSpan diffToCount = diff - correctBreak.TsDuration;
                                if (diffToCount.TotalMinutes < (correctBreak.EntryHourDate - correctBreak.StartEntryHourDate).TotalMinutes)
                                {
                                    workHours = workHours.Add(diffToCount);
                                }
                            }
                        }
                    }
                }
            }
            #endregion

            #region driveHour
            // A flat hour is added on top of all movement-based time.
            if (driveHour)
            {
                // 2017.04.10 - driver hour is a normal 1 hour rest, and if employee has 8 (7)* hours in one place doesn't work, 
                // in other place works but more than 2 hours (breaks walking [visiting] by clients) with benefits in year end prize!
                workHours = workHours.Add(TimeSpan.FromHours(1));
            }
            #endregion

            #region Round
            // Rounding is applied to the final total, including any break excess and the drive
            // hour.
            return TimeRoundingHelper.RoundEffectiveHours(_logic, workHours);
            #endregion
        }

        /// <summary>
        /// Uses the same pairing and break-tolerance rules as CalculateWorkHours, but over
        /// MovementDto items, and skips any item with IgnoreMove set in both passes. Unlike the
        /// DataTable version, it doubles Saturday hours when HoursOnSaturdayCountDouble is on and
        /// returns the total without rounding.
        /// </summary>
        public TimeSpan CalculateWorkHoursDto(List<MovementDto> movementsList, ScheduleDto schedule, bool driveHour)
        {
            TimeSpan workHours = TimeSpan.Zero;
            DateTime lastEntry = new DateTime();
            bool isLastExit = true;

            #region calculate the total working hours for employee - ignore consecutive movements and correct dates/times based on movive params
            foreach (MovementDto mov in movementsList)
            {
                if (!mov.IgnoreMove)
                {
                    // GetCorrectMovementDate applies IgnoreSecondsOfMovements to the movement
                    // before CheckMovementParameters moves it.
                    DateTime correctMovementDate = CheckMovementParameters(DomainLogicHelper.GetCorrectMovementDate(_logic.Parameters.ParametersDto.IgnoreSecondsOfMovements, mov), schedule);

                    if (DomainLogicHelper.IsEntryMovement(mov.MovimentType, false))
                    {
                        isLastExit = false;
                        lastEntry = correctMovementDate;
                    }
                    else if (DomainLogicHelper.IsExitMovement(mov.MovimentType, false))
                    {
                        if (!isLastExit)
                        {
                            isLastExit = true;
                            workHours += correctMovementDate - lastEntry;
                        }
                    }
                }
            }
            #endregion

            #region MovementsInBreakToleranceCountToWork
            // this code counts the time between first and last movement of break, if it is less than the tolerance
            if (schedule != null && _logic.Parameters.ParametersDto.MovementsInBreakToleranceCountToWork && movementsList.Count > 2)
            {
                for (int i = 1; i < movementsList.Count - 1; i++)
                {
                    MovementDto mov = movementsList[i];
                    MovementDto movNext = movementsList[i + 1];
                    // A pair counts only when neither movement is ignored, so an ignored punch
                    // between an exit and an entry stops that gap from being credited.
                    if (!mov.IgnoreMove && !movNext.IgnoreMove)
                    {
                        Guid movimentType = mov.MovimentType;
                        Guid movimentTypeNext = movNext.MovimentType;
                        if (DomainLogicHelper.IsExitMovement(movimentType, false) && DomainLogicHelper.IsEntryMovement(movimentTypeNext, false))
                        {
                            DateTime correctMovementDate = DomainLogicHelper.GetCorrectMovementDate(_logic.Parameters.ParametersDto.IgnoreSecondsOfMovements, mov);
                            DateTime correctMovementDatePlusOne = DomainLogicHelper.GetCorrectMovementDate(_logic.Parameters.ParametersDto.IgnoreSecondsOfMovements, movNext);
                            BreakDto correctBreak = GetCorrectBreak(schedule, correctMovementDate);
                            if (correctBreak != null)
                            {
                                TimeSpan diff = correctMovementDatePlusOne - correctMovementDate;
                                if (diff > correctBreak.TsDuration)
                                {
                                    TimeSpan diffToCount = diff - correctBreak.TsDuration;
                                    if (diffToCount.TotalMinutes < (correctBreak.EntryHourDate - correctBreak.StartEntryHourDate).TotalMinutes)
                                    {
                                        workHours = workHours.Add(diffToCount);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            #endregion

            #region driveHour
            if (driveHour)
            {
                // 2017.04.10 - driver hour is a normal 1 hour rest, and if employee has 8 (7)* hours in one place doesn't work, 
                // in other place works but more than 2 hours (breaks walking [visiting] by clients) with benefits in year end prize!
                workHours = workHours.Add(TimeSpan.FromHours(1));
            }
            #endregion

            #region HoursOnSaturdayCountDouble
            if (_logic.Parameters.ParametersDto.HoursOnSaturdayCountDouble)
            {
                if (schedule != null && schedule.Date.DayOfWeek == DayOfWeek.Saturday)
                {
                    // Doubling runs after the drive hour is added, so that hour is doubled too: 4h
                    // of movements plus the drive hour on a Saturday gives 10h. The day comes from
                    // schedule.Date, so a null schedule never doubles.
                    workHours = TimeSpan.FromTicks(workHours.Ticks * 2);
                }
            }
            #endregion
            #region Round
            // Callers get the unrounded value.
            return workHours;
            #endregion
        }

        /// <summary>
        /// Adjusts one movement time against the schedule windows in up to three steps, which run
        /// in order and each see the previous result. Nothing changes when there is no schedule,
        /// the employee has no schedule or the schedule is exempt (Isento). The entry and exit
        /// rules are both checked for every movement, whatever its type.
        /// </summary>
        private DateTime CheckMovementParameters(DateTime movDate, ScheduleDto schedule)
        {
            if (schedule == null) return movDate;

            if (schedule.EmployeeHasSchedule && schedule.Isento == false)
            {
                #region Movements count only within the schedule time
                // Clamps the time into the whole schedule window, StartEntryHourDate to
                // StopExitHourDate, so punches outside it add no extra time.
                if (_logic.Parameters.ParametersDto.WorkHoursOnlyInScheduleTime)
                {
                    if (movDate < schedule.StartEntryHourDate)
                    {
                        movDate = schedule.StartEntryHourDate;
                    }
                    if (movDate > schedule.StopExitHourDate)
                    {
                        movDate = schedule.StopExitHourDate;
                    }
                }
                #endregion

                #region MovementsInToleranceCountToWork
                if (_logic.Parameters.ParametersDto.MovementsInToleranceCountToWork)
                {
                    // A late arrival up to StopEntryHourDate is moved back to EntryHourDate, and
                    // an early leave from StartExitHourDate onward is moved to ExitHourDate.
                    // Example: entry 09:00 with StopEntryHourDate 09:15 turns a 09:10 punch into
                    // 09:00.
                    if (movDate >= schedule.EntryHourDate && movDate <= schedule.StopEntryHourDate)
                    {
                        movDate = schedule.EntryHourDate;
                    }
                    if (movDate <= schedule.ExitHourDate && movDate >= schedule.StartExitHourDate)
                    {
                        movDate = schedule.ExitHourDate;
                    }
                }
                #endregion

                #region UseScheduleTimeIfMovementsInTolerancePeriod
                // Snaps any punch inside the full entry window (StartEntryHourDate to
                // StopEntryHourDate) or the full exit window (StartExitHourDate to
                // StopExitHourDate) to the scheduled time. Example: with entry 09:00 and a window
                // from 08:45, the clamp first turns an 08:30 punch into 08:45 and this step then
                // makes it 09:00.
                if (_logic.Parameters.ParametersDto.UseScheduleTimeIfMovementsInTolerancePeriod)
                {
                    if (movDate >= schedule.StartEntryHourDate && movDate <= schedule.StopEntryHourDate)
                    {
                        movDate = schedule.EntryHourDate;
                    }
                    if (movDate <= schedule.StopExitHourDate && movDate >= schedule.StartExitHourDate)
                    {
                        movDate = schedule.ExitHourDate;
                    }
                }
                #endregion
            }

            return movDate;
        }

        /// <summary>
        /// Walks the day's absences once and fills three totals from each absence's Hours and
        /// Minutes; one absence can feed several of them. The return value sums absences whose
        /// reason counts to effective hours, except the hours-balance reason. discountHours sums
        /// absences with DiscountFromExpectedHours equal to 1, and discountFromCompensatoryBreak
        /// sums those whose reason discounts from the compensatory break. A null or empty list
        /// leaves all three at zero.
        /// </summary>
        public TimeSpan GetAbsencesTotalTimeForDay(List<AbsenceWithReasonDto> listAbsences, out TimeSpan discountHours, out TimeSpan discountFromCompensatoryBreak)
        {
            discountHours = TimeSpan.Zero;
            discountFromCompensatoryBreak = TimeSpan.Zero;
            TimeSpan totalAbsenceTime = TimeSpan.Zero;

            if (listAbsences == null || listAbsences.Count == 0)
            {
                return TimeSpan.Zero;
            }


            foreach (AbsenceWithReasonDto absence in listAbsences)
            {
                TimeSpan totalHoursAbsence = new TimeSpan(absence.Absence.Hours, absence.Absence.Minutes, 0);
                // The hours-balance exclusion compares Absence.Reason, while the counting flags
                // come from the joined Reason object.
                if (absence.Absence.Reason != AppIdentifiers.idReasonsHoursBalance && absence.Reason.CountToEffectiveHours)
                {
                    totalAbsenceTime = totalAbsenceTime.Add(totalHoursAbsence);
                }
                if (absence.Reason.DiscountFromExpectedHours == 1)
                {
                    discountHours = discountHours.Add(totalHoursAbsence);
                }
                if (absence.Reason.DiscountFromCompensatoryBreak)
                {
                    discountFromCompensatoryBreak = discountFromCompensatoryBreak.Add(totalHoursAbsence);
                }
            }

            return totalAbsenceTime;
        }

        /// <summary>
        /// Sums Hours and Minutes of the absences whose reason has DiscountFromExpectedHours equal
        /// to 0; absences with no reason attached are skipped, and a null or empty list gives zero.
        /// </summary>
        public TimeSpan GetTotalAbsencesForDay(List<AbsenceWithReasonDto> listAbsencesOfDay)
        {
            TimeSpan totalAbsenceTime = TimeSpan.Zero;
            if (listAbsencesOfDay == null || listAbsencesOfDay.Count == 0)
            {
                return TimeSpan.Zero;
            }

            foreach (AbsenceWithReasonDto absence in listAbsencesOfDay)
            {
                if (absence.Reason != null && absence.Reason.DiscountFromExpectedHours == 0)
                {
                    totalAbsenceTime = totalAbsenceTime.Add(new TimeSpan(absence.Absence.Hours, absence.Absence.Minutes, 0));
                }
            }
            return totalAbsenceTime;
        }

        /// <summary>
        /// Closes a day whose last row is an entry by inserting an automatic exit, but only when
        /// the employee has a schedule. The table must hold at least one row, and its last row is
        /// taken as the latest movement. For an exempt schedule the exit goes after the last punch
        /// by the shortfall against TsExpectedWorkHours. Otherwise the exit is set at ExitHourDate
        /// when the last punch came before StartExitHourDate, with an optional task stop before it.
        /// The method returns true in every case.
        /// </summary>
        public bool AutomaticCloseDays(string idEmployee, DataTable dtMoviments, ScheduleDto schedule, bool driveHour)
        {
            if (DomainLogicHelper.IsEntryMovement(dtMoviments.Rows[dtMoviments.Rows.Count - 1]["movimentType"].ToString(), false) && schedule.EmployeeHasSchedule)
            {
                // verifica se o funcionario tem o horario do dia por fechar e não saida
                if (schedule.Isento)
                {
                    // funcionario isento de horario, pode entrar e sair antes do fim do horario ou trabalhar mais que o horario
                    TimeSpan TsSchedule = CalculateWorkHours(dtMoviments, schedule, driveHour);
                    // The open final entry adds no worked time, since it has no exit. Example:
                    // entry 08:00, exit 12:00, entry 14:00 with 8h expected gives 4h worked and an
                    // exit at 18:00. Nothing is added once the expected hours are reached.
                    if (schedule.TsExpectedWorkHours > TsSchedule)
                    {
                        TimeSpan diff = schedule.TsExpectedWorkHours - TsSchedule;
                        DateTime date = Convert.ToDateTime(dtMoviments.Rows[dtMoviments.Rows.Count - 1]["date"]);
                        // Only the Hours, Minutes and Seconds parts of the shortfall are added;
                        // its Days part is not.
                        date = date.AddHours(diff.Hours);
                        date = date.AddMinutes(diff.Minutes);
                        date = date.AddSeconds(diff.Seconds);
                        if (!IsDuplicatedMoviment(date, idEmployee, false))
                        {
                            AddMovementDto(date, Guid.Parse(idEmployee), MovementSource.PC, AppIdentifiers.idMovimentsTypeExitWork, null, "", false, true, "Saída automática de horário", _logic.EmployeeDetails.User.IdUsers, "0", 1, null, "", 0);
                            AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "ApplicationCore (automaticOutEmployee) - automatic schedule out moviment added for employee (" + idEmployee + ")!");
                        }
                    }
                }
                else
                {
                    #region Fecho de movimento: Se o utilizador fez as 5 batidas mas não bateu a saída que é o horário de saída baseado no horario dele, o register faz a saída pelo horário e fecha o resumo
                    // A last punch at or after StartExitHourDate is left open; only a day whose
                    // last entry came before the exit window gets the scheduled exit.
                    if (Convert.ToDateTime(dtMoviments.Rows[dtMoviments.Rows.Count - 1]["date"]) < schedule.StartExitHourDate)
                    {
                        // tem batida por fechar, alguem saiu antes da saida do horario
                        if (!IsDuplicatedMoviment(schedule.ExitHourDate, idEmployee, false))
                        {
                            #region Automatically close tasks to show number of real hours for the employee
                            if (_logic.Parameters.ParametersDto.AutomaticCloseTask)
                            {
                                // Reads the last stored movement from one day before the scheduled
                                // exit up to one second before it. If that movement is an exit to
                                // exterior work or a task start, a task is treated as still open.
                                var lastMovement = _logic.MovementRepository.GetList([Guid.Parse(idEmployee)], schedule.ExitHourDate.AddDays(-1), schedule.ExitHourDate.AddSeconds(-1))
                                .OrderByDescending(x => x.Date)
                                .FirstOrDefault();

                                if (lastMovement != null)
                                {
                                    Guid lastMovementType = lastMovement.MovimentType;
                                    if (lastMovementType == AppIdentifiers.idMovimentsTypeExitToExteriorWork || lastMovementType == AppIdentifiers.idMovimentsTypeTaskStart) // Exit To Exterior or Start Task
                                    {
                                        AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "Last employee moviment is entry task, forgot to close task. Automatic close");

                                        // This window runs up to ExitHourDate itself and keeps
                                        // only movements that carry a work code, so the task stop
                                        // reuses the latest code.
                                        var lastMovementWithCode = _logic.MovementRepository.GetList([Guid.Parse(idEmployee)], schedule.ExitHourDate.AddDays(-1), schedule.ExitHourDate)
                                        .Where(x => !string.IsNullOrEmpty(x.WorkCode))
                                        .OrderByDescending(x => x.Date)
                                        .FirstOrDefault();

                                        if (lastMovementWithCode != null)
                                        {
                                            string workCode = lastMovementWithCode.WorkCode;
                                            DateTime date = schedule.ExitHourDate.AddSeconds(-1); // -1 segundo apenas para evitar conflito com movimento de saída criado automaticamente
                                            if (!IsDuplicatedMoviment(date, idEmployee, false))
                                            {
                                                AddMovementDto(date, Guid.Parse(idEmployee), MovementSource.PC, AppIdentifiers.idMovimentsTypeTaskStop, null, "", false, true, "Fecho de tarefa automático com movimento de assiduidade", _logic.EmployeeDetails.User.IdUsers, workCode, 1);
                                            }
                                        }
                                    }
                                }
                            }
                            #endregion

                            // The exit is written at ExitHourDate, one second after any automatic
                            // task stop, so the task closes before the attendance exit.
                            AddMovementDto(schedule.ExitHourDate, Guid.Parse(idEmployee), MovementSource.PC, AppIdentifiers.idMovimentsTypeExitWork, null, "", false, true, "Saída automática de horário", _logic.EmployeeDetails.User.IdUsers, "0", 1, null, "", 0);
                            AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "ApplicationCore (automaticOutEmployee) - automatic schedule out moviment added for employee (" + idEmployee + ")!");
                        }
                    }
                    #endregion
                }
            }
            return true;
        }

        /// <summary>
        /// Does the same as AutomaticCloseDays for a MovementDto list, returns nothing, and does
        /// nothing for an empty list. The open-day decision uses the last movement of the full
        /// list, but the exempt-schedule hours are computed from a filtered list.
        /// </summary>
        public void AutomaticCloseDaysDto(Guid idEmployees, List<MovementDto> movementsList, ScheduleDto schedule, bool driveHour)
        {
            // Filter out visits starting with - (trial workCode -1) or 1XXX (a 4 digit code on visits always starting with 1)
            List<MovementDto> _movementsList = movementsList.Where(x =>
            {
                // Keeps only movements whose WorkCode parses as an integer from -1 to 10, so null,
                // non-numeric and larger codes are dropped. Example: codes "0", "-1", "1234" and
                // null keep only the first two.
                return int.TryParse(x.WorkCode, out int result) && (result >= -1 && result <= 10);
            }).ToList();

            // Last from the full list of moviments, could be a visit, so it would cause erros on auto-generated moviments
            MovementDto lastMovement = movementsList.LastOrDefault();
            // An empty list has no movement to close.
            if (lastMovement == null) return;
            // verifica se o funcionario tem o horario do dia por fechar e não saida
            if (DomainLogicHelper.IsEntryMovement(lastMovement.MovimentType, false) && schedule.EmployeeHasSchedule)
            {
                if (schedule.Isento)
                {
                    // funcionario isento de horario, pode entrar e sair antes do fim do horario ou trabalhar mais que o horario
                    TimeSpan TsSchedule = CalculateWorkHoursDto(_movementsList, schedule, driveHour);
                    // The shortfall is measured on the filtered list, so dropped movements add no
                    // worked time, while the new exit is placed after lastMovement from the full
                    // list.
                    if (schedule.TsExpectedWorkHours > TsSchedule)
                    {
                        TimeSpan diff = schedule.TsExpectedWorkHours - TsSchedule;
                        DateTime date = lastMovement.Date;
                        date = date.AddHours(diff.Hours);
                        date = date.AddMinutes(diff.Minutes);
                        date = date.AddSeconds(diff.Seconds);
                        if (!IsDuplicatedMoviment(date, idEmployees.ToString(), false))
                        {
                            AddMovementDto(date, idEmployees, MovementSource.PC, AppIdentifiers.idMovimentsTypeExitWork, null, "", false, true, "Saída automática de horário", _logic.EmployeeDetails.User.IdUsers, "0", 1, null, "", 0);
                            AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "ApplicationCore (automaticOutEmployee) - automatic schedule out moviment added for employee (" + idEmployees + ")!");
                        }
                    }
                }
                else
                {
                    #region Se o utilizador fez as 5 batidas mas nao bateu a saida que e o horario de saida baseado no horario dele, o register faz a saida pelo horario e fecha o resumo
                    if (lastMovement.Date < schedule.StartExitHourDate)
                    {
                        // tem batida por fechar, alguem saiu antes da saida do horario
                        if (!IsDuplicatedMoviment(schedule.ExitHourDate, idEmployees.ToString(), false))
                        {
                            #region Automatically close tasks to show number of real hours for the employee
                            if (_logic.Parameters.ParametersDto.AutomaticCloseTask)
                            {
                                // Same open-task check as AutomaticCloseDays, read from the
                                // repository rather than from movementsList.
                                var lastWorkMovement = _logic.MovementRepository.GetList([idEmployees], schedule.ExitHourDate.AddDays(-1), schedule.ExitHourDate.AddSeconds(-1))
                                .OrderByDescending(x => x.Date)
                                .FirstOrDefault();

                                if (lastWorkMovement != null)
                                {
                                    Guid lastWorkMovementType = lastWorkMovement.MovimentType;
                                    if (lastWorkMovementType == AppIdentifiers.idMovimentsTypeExitToExteriorWork || lastWorkMovementType == AppIdentifiers.idMovimentsTypeTaskStart) // Exit To Exterior or Start Task
                                    {
                                        AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "Last employee moviment is entry task, forgot to close task. Automatic close");

                                        var lastMovementWithCode = _logic.MovementRepository.GetList([idEmployees], schedule.ExitHourDate.AddDays(-1), schedule.ExitHourDate)
                                        .Where(x => !string.IsNullOrEmpty(x.WorkCode))
                                        .OrderByDescending(x => x.Date)
                                        .FirstOrDefault();

                                        if (lastMovementWithCode != null)
                                        {
                                            string workCode = lastMovementWithCode.WorkCode;
                                            DateTime date = schedule.ExitHourDate.AddSeconds(-1); // -1 segundo apenas para evitar conflito com movimento de saída criado automaticamente
                                            if (!IsDuplicatedMoviment(date, idEmployees.ToString(), false))
                                            {
                                                AddMovementDto(date, idEmployees, MovementSource.PC, AppIdentifiers.idMovimentsTypeTaskStop, null, "", false, true, "Fecho de tarefa automático com movimento de assiduidade", _logic.EmployeeDetails.User.IdUsers, workCode, 1);
                                            }
                                        }
                                    }
                                }
                            }
                            #endregion

                            // The scheduled exit follows any task stop written one second earlier.
                            AddMovementDto(schedule.ExitHourDate, idEmployees, MovementSource.PC, AppIdentifiers.idMovimentsTypeExitWork, null, "", false, true, "Saída automática de horário", _logic.EmployeeDetails.User.IdUsers, "0", 1, null, "", 0);
                            AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "ApplicationCore (automaticOutEmployee) - automatic schedule out moviment added for employee (" + idEmployees + ")!");
                        }
                    }
                    #endregion
                }
            }
        }
        #endregion
    }
}
