/*
 * Turns one employee's day of clock movements, compared against the schedule, into absences for
 * lateness, early exits, breaks that run over, skipped breaks, missed fixed-schedule blocks and
 * missing mandatory movements, and can also recompute extra hours worked outside the schedule.
 * Every absence goes through CheckIfCanAddAbsence or addFaultToAbsences. The list of the day's
 * absences, the running total passed by ref and the WorkResumeDto are passed from method to method
 * and changed as they go. The late flag and late time written by the entry and break handlers are
 * read by HandleMaxLateMonth, so it only sees them when it is called after those handlers. Most
 * handlers do nothing unless their parameter switch is on and the day counts as a working day: the
 * employee has a schedule, is not on vacation, and the day is not a holiday unless holidays with a
 * schedule count as normal days.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using track.domain.Entities;
using track.application.Helpers;
using track.domain.Helpers;
using track.domain;
using track.resources;
using static track.infrastructure.logging.AppLog;
using track.application.Dtos.Aggregates;
using track.application.Dtos.Helpers;
using track.application.Interfaces;

namespace track.application.Logic
{
    public partial class Core
    {
        /// <summary>
        /// Adds an absence when the monthly late limit is exceeded
        /// </summary>
        private void HandleMaxLateMonth(Guid idEmployees, DateTime date, WorkResumeDto workResume, ScheduleDto schedule, List<MovementDto> todayTimeMovementsList, List<AbsenceWithReasonDto> listAbsencesOfDay, ref TimeSpan tsTotalAbsences)
        {
            // Runs only when a monthly limit is set and today is already marked late. The late sum
            // is in minutes, although the variable is named in hours.
            if (_logic.Parameters.ParametersDto.MaxLateMonth > 0 && workResume.Late)
            {
                DateTime firstDay = new DateTime(date.Year, date.Month, 1, 0, 0, 0);
                // Midnight minus one second is the last moment of the previous day, so the query
                // covers the month up to yesterday and leaves today out. Today's late minutes are
                // added separately on the next line.
                DateTime yesterday = date.Date.AddSeconds(-1);
                List<WorkResumeAggregateDto> workResumeList = _logic.WorkResumeRepository.GetWorkResumeAggregate(new List<Guid>() { idEmployees }, firstDay, yesterday, false, false, false, false, false, false, false);
                // Example: 50 minutes late earlier this month plus 20 today gives 70. With
                // MaxLateMonth set to 60, the limit is exceeded.
                double monthTotalLateHours = workResumeList.Sum(x => x.WorkResume.LateTimeTimeSpan.TotalMinutes) + workResume.LateTimeTimeSpan.TotalMinutes;
                if (monthTotalLateHours > _logic.Parameters.ParametersDto.MaxLateMonth)
                {
                    if (_logic.Parameters.ParametersDto.AddFullDayAbsenceOnMaxLate)
                    {
                        // A full-day absence is added only on the day the total crosses the limit,
                        // when the total before today was strictly below it. In the example, 50 is
                        // below 60, so today gets the absence. A later late day starts from 70 and
                        // gets none. If the earlier total was exactly 60, no full-day absence is
                        // ever added.
                        if (monthTotalLateHours - workResume.LateTimeTimeSpan.TotalMinutes < _logic.Parameters.ParametersDto.MaxLateMonth)
                        {
                            addFaultToAbsences(idEmployees, date, true, schedule.TsExpectedWorkHours, todayTimeMovementsList, schedule, listAbsencesOfDay, ref tsTotalAbsences, workResume);
                        }
                    }
                    else
                    {
                        // Otherwise, only the first entry movement of the day is checked. If it is
                        // after the scheduled entry, the span from the scheduled entry to that
                        // movement becomes a late absence. The loop stops at the first entry
                        // either way, and non-entry movements before it are skipped.
                        foreach (MovementDto move in todayTimeMovementsList)
                        {
                            if (DomainLogicHelper.IsEntryMovement(move.MovimentType))
                            {
                                DateTime moveDate = DomainLogicHelper.GetCorrectMovementDate(_logic.Parameters.ParametersDto.IgnoreSecondsOfMovements, move);
                                if (moveDate > schedule.EntryHourDate)
                                {
                                    CheckIfCanAddAbsence(idEmployees, schedule.EntryHourDate, moveDate, AppIdentifiers.idReasonsLate, true, false, schedule, listAbsencesOfDay, ref tsTotalAbsences, workResume);
                                    break;
                                }
                                else break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds absences for late entries and early exits
        /// </summary>
        private void HandleLateEntryOrEarlyExit(Guid idEmployee, WorkResumeDto workResume, ScheduleDto schedule, List<MovementDto> todayTimeMovementsList, List<AbsenceWithReasonDto> listAbsencesOfDay, ref TimeSpan tsTotalAbsences)
        {
            // Either switch enables the loop. The first one governs the day's first entry and last
            // exit, and the second governs break movements.
            if (_logic.Parameters.ParametersDto.FaultInCaseOfLateEntryOrEarlyExit || _logic.Parameters.ParametersDto.FaultInCaseOfLateEntryOrEarlyExitBreaks)
            {
                // Exempt schedules and days with no movements are skipped.
                if (schedule.EmployeeHasSchedule && (!workResume.IsHoliday || (workResume.IsHoliday && _logic.Parameters.ParametersDto.HolidayAsNormalDayIfEmployeeHasSchedule && schedule.EmployeeHasSchedule)) && !schedule.Isento && !workResume.IsOnVacancies && todayTimeMovementsList.Count > 0)
                {
                    try
                    {
                        foreach (MovementDto movement in todayTimeMovementsList)
                        {
                            if (!movement.IgnoreMove)
                            {
                                DateTime dt = DomainLogicHelper.GetCorrectMovementDate(_logic.Parameters.ParametersDto.IgnoreSecondsOfMovements, movement);
                                // The day's entry is the movement found at position zero through
                                // IndexOf. An entry found later in the list is not treated as the
                                // day's entry here.
                                if (DomainLogicHelper.IsEntryMovement(movement.MovimentType) && _logic.Parameters.ParametersDto.FaultInCaseOfLateEntryOrEarlyExit && todayTimeMovementsList.IndexOf(movement) == 0)
                                {
                                    //se atraso
                                    AdjustForFixedSchedule(schedule, ref dt, true);

                                    // StopEntryHourDate is the end of the entry tolerance, so a
                                    // late absence is only added when the movement passes it.
                                    if (dt > schedule.StopEntryHourDate)
                                    {
                                        // The start of the late span depends on
                                        // ToleranceCountToLateEntry. Example: entry 09:00,
                                        // tolerance ending 09:10, movement at 09:25. Counting the
                                        // tolerance gives 09:00–09:25 (25 minutes); otherwise it
                                        // gives 09:10–09:25 (15 minutes).
                                        TimeSpan tsLatePresence = CheckIfCanAddAbsence(idEmployee, _logic.Parameters.ParametersDto.ToleranceCountToLateEntry ? schedule.EntryHourDate : schedule.StopEntryHourDate, dt, AppIdentifiers.idReasonsLate, true, false, schedule, listAbsencesOfDay, ref tsTotalAbsences, workResume);
                                        // Late time from the first entry is only recorded when the
                                        // day is not already flagged late. If an earlier step set
                                        // the flag, this span goes to the absence but not to
                                        // LateTimeTimeSpan.
                                        if (!workResume.Late)
                                        {
                                            if (tsLatePresence.TotalMinutes > 0)
                                            {
                                                workResume.Late = true;
                                                workResume.LateTimeTimeSpan = workResume.LateTimeTimeSpan.Add(tsLatePresence);
                                            }
                                        }
                                    }
                                }
                                else if (DomainLogicHelper.IsExitMovement(movement.MovimentType) && todayTimeMovementsList.IndexOf(movement) == todayTimeMovementsList.Count - 1 && _logic.Parameters.ParametersDto.FaultInCaseOfLateEntryOrEarlyExit)
                                {
                                    //se saida antecipada
                                    AdjustForFixedSchedule(schedule, ref dt, false);

                                    // StartExitHourDate is the start of the exit tolerance, so
                                    // only exits before it count as early.
                                    if (dt < schedule.StartExitHourDate)
                                    {
                                        // This runs opposite to the late case: the span starts at
                                        // the movement and ends at either the scheduled exit or
                                        // the tolerance start. The returned span is not stored, so
                                        // early exits do not touch the late fields.
                                        CheckIfCanAddAbsence(idEmployee, dt, _logic.Parameters.ParametersDto.ToleranceCountToEarlyExit ? schedule.ExitHourDate : schedule.StartExitHourDate, AppIdentifiers.idReasonsEarlyExit, false, true, schedule, listAbsencesOfDay, ref tsTotalAbsences, workResume);
                                    }
                                }
                                else if (movement.MovimentType == AppIdentifiers.idMovimentsTypeEntryAfterBreak && _logic.Parameters.ParametersDto.FaultInCaseOfLateEntryOrEarlyExitBreaks)
                                {
                                    // Break movements are reached only when the movement is
                                    // neither the first entry nor the last exit tested above.
                                    HandleBreakEntry(idEmployee, schedule, dt, movement, todayTimeMovementsList, workResume, listAbsencesOfDay, ref tsTotalAbsences);

                                }
                                else if (movement.MovimentType == AppIdentifiers.idMovimentsTypeExitForBreak && _logic.Parameters.ParametersDto.FaultInCaseOfLateEntryOrEarlyExitBreaks)
                                {
                                    HandleBreakExit(idEmployee, schedule, dt, workResume, listAbsencesOfDay, ref tsTotalAbsences);

                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Any exception stops the loop, and it is logged and swallowed. Absences
                        // added before the failure stay in the list and in the total.
                        Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "Error process daily extra hours: " + e.Message);
                        Log.Error("", e);
                    }
                }
            }
        }
        /// <summary>
        /// When FaultInCaseOfMissingFixedSchedule is on and the moment falls strictly inside a
        /// fixed block, the moment is moved to the block's start (isStart) or stop. The late or
        /// early span computed afterwards then ends at the block boundary. Example: block
        /// 12:00–13:00 and an entry at 12:20, with isStart true, gives 12:00.
        /// </summary>
        private void AdjustForFixedSchedule(ScheduleDto schedule, ref DateTime dateMoviment, bool isStart)
        {
            if (_logic.Parameters.ParametersDto.FaultInCaseOfMissingFixedSchedule)
            {
                if (schedule.Fixed1 && dateMoviment > schedule.FixedStart1Date && dateMoviment < schedule.FixedStop1Date)
                {
                    dateMoviment = isStart ? schedule.FixedStart1Date : schedule.FixedStop1Date;
                }
                // The second block is checked after the first, using the value the first check may
                // already have changed.
                if (schedule.Fixed2 && dateMoviment > schedule.FixedStart2Date && dateMoviment < schedule.FixedStop2Date)
                {
                    dateMoviment = isStart ? schedule.FixedStart2Date : schedule.FixedStop2Date;
                }
            }
        }

        /// <summary>
        /// Checks a return from a break, either against the break's own return window or against
        /// the break's allowed duration.
        /// </summary>
        private void HandleBreakEntry(Guid idEmployee, ScheduleDto schedule, DateTime dateMoviment, MovementDto movement, List<MovementDto> todayTimeMovementsList, WorkResumeDto workResume, List<AbsenceWithReasonDto> listAbsencesOfDay, ref TimeSpan tsTotalAbsences)
        {
            // When GetCorrectBreak returns null, the movement produces no absence.
            BreakDto breakOfEntry = GetCorrectBreak(schedule, dateMoviment);
            if (breakOfEntry != null)
            {
                // The adjusted time is used by both checks below. The earlier exit-for-break time
                // read later is not adjusted.
                AdjustForFixedSchedule(schedule, ref dateMoviment, true);

                //se atraso
                bool isAbsenceAdded = false;
                // For a return from a break, the break's ExitHourDate and StopExitHourDate are the
                // scheduled return and the end of its tolerance.
                if (dateMoviment > breakOfEntry.StopExitHourDate)
                {
                    // The tolerance switch picks the start of the span the same way as for the
                    // day's first entry, but the late fields are updated here whether or not the
                    // day was already late.
                    TimeSpan tsLatePresence = CheckIfCanAddAbsence(idEmployee, _logic.Parameters.ParametersDto.ToleranceCountToLateEntry ? breakOfEntry.ExitHourDate : breakOfEntry.StopExitHourDate, dateMoviment, AppIdentifiers.idReasonsLate, false, false, schedule, listAbsencesOfDay, ref tsTotalAbsences, workResume);
                    if (tsLatePresence.TotalMinutes > 0)
                    {
                        workResume.Late = true;
                        workResume.LateTimeTimeSpan = workResume.LateTimeTimeSpan.Add(tsLatePresence);
                        isAbsenceAdded = true;
                    }
                }
                //adiciona ao atraso 
                if (!isAbsenceAdded && todayTimeMovementsList.IndexOf(movement) > 0 && todayTimeMovementsList[todayTimeMovementsList.IndexOf(movement) - 1].MovimentType == AppIdentifiers.idMovimentsTypeExitForBreak)
                {
                    DateTime previousExitDate = DomainLogicHelper.GetCorrectMovementDate(_logic.Parameters.ParametersDto.IgnoreSecondsOfMovements, todayTimeMovementsList[todayTimeMovementsList.IndexOf(movement) - 1]);
                    TimeSpan workTime = dateMoviment - previousExitDate;
                    if (workTime > breakOfEntry.TsDuration)
                    {
                        // The excess is placed at the end of the break, right before the return.
                        // Example: out 12:05, back 13:20, duration 60 minutes gives 75 minutes.
                        // The 15-minute excess becomes 13:05–13:20.
                        TimeSpan tsLatePresence = CheckIfCanAddAbsence(idEmployee, dateMoviment.AddMinutes(-((workTime - breakOfEntry.TsDuration).TotalMinutes)), dateMoviment, AppIdentifiers.idReasonsLate, false, false, schedule, listAbsencesOfDay, ref tsTotalAbsences, workResume);
                        if (tsLatePresence.TotalMinutes > 0)
                        {
                            workResume.Late = true;
                            workResume.LateTimeTimeSpan = workResume.LateTimeTimeSpan.Add(tsLatePresence);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks a departure for break against the break's window. It adds an early-exit absence
        /// when the employee leaves before the break is allowed to start.
        /// </summary>
        private void HandleBreakExit(Guid idEmployee, ScheduleDto schedule, DateTime dateMoviment, WorkResumeDto workResume, List<AbsenceWithReasonDto> listAbsencesOfDay, ref TimeSpan tsTotalAbsences)
        {

            BreakDto breakOfExit = GetCorrectBreak(schedule, dateMoviment);
            if (breakOfExit != null)
            {
                AdjustForFixedSchedule(schedule, ref dateMoviment, false);

                //se antecipação
                if (dateMoviment < breakOfExit.StartEntryHourDate)
                {
                    CheckIfCanAddAbsence(idEmployee, dateMoviment, _logic.Parameters.ParametersDto.ToleranceCountToEarlyExit ? breakOfExit.EntryHourDate : breakOfExit.StartEntryHourDate, AppIdentifiers.idReasonsEarlyExit, false, false, schedule, listAbsencesOfDay, ref tsTotalAbsences, workResume);
                }
            }
        }

        /// <summary>
        /// Adds absences for fixed blocks in the schedule, which are periods the employee must be
        /// present. Up to two blocks are handled, each with its own start and stop.
        /// </summary>
        private void HandleFixedSchedules(List<MovementDto> todayTimeMovementsList, DateTime date, WorkResumeDto workResume, ScheduleDto schedule, Guid idEmployees, List<AbsenceWithReasonDto> listAbsencesOfDay, ref TimeSpan tsTotalAbsences)
        {
            if (!workResume.IsOnVacancies &&
                _logic.Parameters.ParametersDto.FaultInCaseOfMissingFixedSchedule &&
                schedule.EmployeeHasSchedule &&
                (!workResume.IsHoliday || (workResume.IsHoliday && _logic.Parameters.ParametersDto.HolidayAsNormalDayIfEmployeeHasSchedule && schedule.EmployeeHasSchedule))
                )
            {
                // With movements present, each active block is checked against them on its own.
                if (todayTimeMovementsList.Count > 0)
                {
                    if (schedule.Fixed1)
                    {
                        ProcessFixedSchedule(todayTimeMovementsList, schedule.FixedStart1Date, schedule.FixedStop1Date, idEmployees, schedule, listAbsencesOfDay, ref tsTotalAbsences, workResume);
                    }
                    if (schedule.Fixed2)
                    {
                        ProcessFixedSchedule(todayTimeMovementsList, schedule.FixedStart2Date, schedule.FixedStop2Date, idEmployees, schedule, listAbsencesOfDay, ref tsTotalAbsences, workResume);
                    }
                }
                else if (todayTimeMovementsList.Count == 0)
                {
                    // With no movements and both blocks active, the whole day is recorded through
                    // addFaultToAbsences using the expected work hours, instead of the two blocks
                    // separately.
                    if (schedule.Fixed1 && schedule.Fixed2)
                    {
                        addFaultToAbsences(idEmployees, date, true, schedule.TsExpectedWorkHours, todayTimeMovementsList, schedule, listAbsencesOfDay, ref tsTotalAbsences, workResume);
                    }
                    else
                    {
                        // With only one block active and no movements, just that block's span is
                        // charged.
                        if (schedule.Fixed1)
                        {
                            ProcessFixedScheduleWithoutMovements(schedule.FixedStart1Date, schedule.FixedStop1Date, idEmployees, schedule, listAbsencesOfDay, ref tsTotalAbsences, workResume);
                        }
                        if (schedule.Fixed2)
                        {
                            ProcessFixedScheduleWithoutMovements(schedule.FixedStart2Date, schedule.FixedStop2Date, idEmployees, schedule, listAbsencesOfDay, ref tsTotalAbsences, workResume);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works out which parts of one fixed block the employee was absent for. It assumes the
        /// movements are in chronological order.
        /// </summary>
        private void ProcessFixedSchedule(List<MovementDto> todayTimeMovementsList, DateTime startFixedDate, DateTime stopFixedDate, Guid idEmployees, ScheduleDto schedule, List<AbsenceWithReasonDto> listAbsencesOfDay, ref TimeSpan tsTotalAbsences, WorkResumeDto workResume)
        {
            // A single movement cannot show presence across the block, so the whole block is
            // charged.
            if (todayTimeMovementsList.Count == 1)
            {
                CheckIfCanAddAbsence(idEmployees, startFixedDate, stopFixedDate, AppIdentifiers.idReasonsFaultFixedSchedule, false, false, schedule, listAbsencesOfDay, ref tsTotalAbsences, workResume);
            }
            else
            {
                bool absenceAdded = false;
                for (var i = 0; i < todayTimeMovementsList.Count; i++)
                {
                    MovementDto movement = todayTimeMovementsList[i];
                    DateTime dateMovimentToCheck = movement.Date;
                    // Interval checks use the time with seconds removed when that parameter is on.
                    // The Where filters below use the raw Date.
                    DateTime dateMovimentToCheckWithOutSeconds = _logic.Parameters.ParametersDto.IgnoreSecondsOfMovements ? Conversions.IgnoreSeconds(dateMovimentToCheck) : dateMovimentToCheck;
                    if (DomainLogicHelper.IsEntryMovement(movement.MovimentType))
                    {
                        // An entry strictly inside the block means the employee arrived partway
                        // through it.
                        if (dateMovimentToCheckWithOutSeconds > startFixedDate && dateMovimentToCheckWithOutSeconds < stopFixedDate)
                        {
                            // The absence starts at the earliest movement inside the block before
                            // this entry, or at the block start if there is none. Example: block
                            // 12:00–13:00, exit 12:10, entry 12:40 gives 12:10–12:40 rather than
                            // 12:00–12:40.
                            var listMovimentsOnIntervalOfFixedSchedule = todayTimeMovementsList.Where(m => m.Date > startFixedDate && m.Date <= dateMovimentToCheck.AddSeconds(-1)).ToList();
                            DateTime dateFixedToCheck = startFixedDate;
                            if (listMovimentsOnIntervalOfFixedSchedule != null && listMovimentsOnIntervalOfFixedSchedule.Count > 0)
                            {
                                dateFixedToCheck = listMovimentsOnIntervalOfFixedSchedule[0].Date;
                            }

                            TimeSpan tsMissingWork = CheckIfCanAddAbsence(idEmployees, dateFixedToCheck, dateMovimentToCheckWithOutSeconds, AppIdentifiers.idReasonsFaultFixedSchedule, false, false, schedule, listAbsencesOfDay, ref tsTotalAbsences, workResume);
                            if (tsMissingWork.TotalMinutes > 0)
                            {
                                absenceAdded = true;
                            }
                        }
                        else if (i == 0 && dateMovimentToCheckWithOutSeconds > stopFixedDate)
                        {
                            TimeSpan tsMissingWork = CheckIfCanAddAbsence(idEmployees, startFixedDate, stopFixedDate, AppIdentifiers.idReasonsFaultFixedSchedule, false, false, schedule, listAbsencesOfDay, ref tsTotalAbsences, workResume);
                            if (tsMissingWork.TotalMinutes > 0)
                            {
                                absenceAdded = true;
                            }
                        }
                    }
                    else if (DomainLogicHelper.IsExitMovement(movement.MovimentType))
                    {
                        // An exit strictly inside the block means the employee left during it.
                        if (dateMovimentToCheckWithOutSeconds > startFixedDate && dateMovimentToCheckWithOutSeconds < stopFixedDate)
                        {
                            // The absence ends at the next movement inside the block, or at the
                            // block stop if there is none.
                            var listMovimentsOnIntervalOfFixedSchedule = todayTimeMovementsList.Where(m => m.Date >= dateMovimentToCheck.AddSeconds(1) && m.Date < stopFixedDate).ToList();
                            DateTime dateFixedToCheck = stopFixedDate;
                            if (listMovimentsOnIntervalOfFixedSchedule != null && listMovimentsOnIntervalOfFixedSchedule.Count > 0)
                            {
                                dateFixedToCheck = listMovimentsOnIntervalOfFixedSchedule[0].Date;
                                // The movement that closed the gap is skipped, so it is not
                                // checked again as an entry inside the block.
                                i++;
                            }
                            TimeSpan tsMissingWork = CheckIfCanAddAbsence(idEmployees, dateMovimentToCheckWithOutSeconds, dateFixedToCheck, AppIdentifiers.idReasonsFaultFixedSchedule, false, false, schedule, listAbsencesOfDay, ref tsTotalAbsences, workResume);
                            if (tsMissingWork.TotalMinutes > 0)
                            {
                                absenceAdded = true;
                            }
                        }
                        else if (i == todayTimeMovementsList.Count - 1 && dateMovimentToCheckWithOutSeconds < startFixedDate)
                        {
                            if (CheckIfCanAddAbsence(idEmployees, startFixedDate, stopFixedDate, AppIdentifiers.idReasonsFaultFixedSchedule, false, false, schedule, listAbsencesOfDay, ref tsTotalAbsences, workResume).TotalMinutes > 0)
                            {
                                absenceAdded = true;
                            }
                        }
                    }
                }
                // When nothing was charged, an exit at or before the block start followed by an
                // entry at or after its stop means the employee was out for the whole block. That
                // whole block is then charged.
                if (!absenceAdded)
                {
                    var listMovimentsBeforeStart = todayTimeMovementsList.Where(m => m.Date <= startFixedDate).ToList();
                    if (listMovimentsBeforeStart != null && listMovimentsBeforeStart.Count > 0)
                    {
                        // The last element is taken as the latest movement before the start, which
                        // relies on the chronological order.
                        Guid lastMovimentsBeforeStart = listMovimentsBeforeStart[listMovimentsBeforeStart.Count - 1].MovimentType;
                        var listMovimentsAfterStop = todayTimeMovementsList.Where(m => m.Date >= stopFixedDate).ToList();
                        if (listMovimentsAfterStop != null && listMovimentsAfterStop.Count > 0)
                        {
                            Guid firstMovimentsAfterStop = listMovimentsAfterStop[0].MovimentType;
                            if (DomainLogicHelper.IsExitMovement(lastMovimentsBeforeStart) && DomainLogicHelper.IsEntryMovement(firstMovimentsAfterStop))
                            {
                                //falta uma saida para almoço intervalo fixo
                                CheckIfCanAddAbsence(idEmployees, startFixedDate, stopFixedDate, AppIdentifiers.idReasonsFaultFixedSchedule, false, false, schedule, listAbsencesOfDay, ref tsTotalAbsences, workResume);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Charges a fixed block on a day with no movements, leaving out time already covered by
        /// existing absences.
        /// </summary>
        private void ProcessFixedScheduleWithoutMovements(DateTime startFixedDate, DateTime stopFixedDate, Guid idEmployees, ScheduleDto schedule, List<AbsenceWithReasonDto> listAbsencesOfDay, ref TimeSpan tsTotalAbsences, WorkResumeDto workResume)
        {
            //dar cabimento entre o intervalo fixo e as faltas ao trabalho que nao sejam sobrepostas
            TimeSpan tsMissingWork = CheckIfCanAddAbsence(idEmployees, startFixedDate, stopFixedDate, AppIdentifiers.idReasonsFaultFixedSchedule, false, false, schedule, listAbsencesOfDay, ref tsTotalAbsences, workResume);
            // A zero result leads to a second pass over the existing absences. For each one that
            // starts or ends inside the block, the uncovered part before or after it is charged
            // instead.
            if (tsMissingWork.TotalMinutes == 0)
            {
                foreach (AbsenceWithReasonDto absence in listAbsencesOfDay)
                {
                    // Example: block 12:00–13:00 and an existing absence from 12:30 gives
                    // 12:00–12:30.
                    if (startFixedDate < absence.Absence.StartDate && absence.Absence.StartDate < stopFixedDate)
                    {
                        CheckIfCanAddAbsence(idEmployees, startFixedDate, absence.Absence.StartDate, AppIdentifiers.idReasonsFaultFixedSchedule, false, false, schedule, listAbsencesOfDay, ref tsTotalAbsences, workResume);
                    }
                    // Example: block 12:00–13:00 and an existing absence ending 12:15 gives
                    // 12:15–13:00.
                    if (startFixedDate < absence.Absence.EndDate && absence.Absence.EndDate < stopFixedDate)
                    {
                        CheckIfCanAddAbsence(idEmployees, absence.Absence.EndDate, stopFixedDate, AppIdentifiers.idReasonsFaultFixedSchedule, false, false, schedule, listAbsencesOfDay, ref tsTotalAbsences, workResume);
                    }
                }
            }

        }

        /// <summary>
        /// Handles a day with exactly one entry and one exit. Any scheduled break that lies fully
        /// between them was not clocked, so its time is charged as a fault.
        /// </summary>
        public void HandleAddAbsenceIfNoBreakMovements(Guid idEmployees, List<MovementDto> todayTimeMovementsList, WorkResumeDto workResume, ScheduleDto schedule, List<AbsenceWithReasonDto> listAbsencesOfDay, ref TimeSpan tsTotalAbsences)
        {
            if (_logic.Parameters.ParametersDto.AddAbsenceIfNoBreakMovements && todayTimeMovementsList.Count == 2 && (!workResume.IsHoliday || (workResume.IsHoliday && _logic.Parameters.ParametersDto.HolidayAsNormalDayIfEmployeeHasSchedule && schedule.EmployeeHasSchedule)) && !workResume.IsOnVacancies && schedule.EmployeeHasSchedule)
            {
                DateTime firstMove = todayTimeMovementsList[0].Date;
                DateTime secondMove = todayTimeMovementsList[1].Date;
                foreach (BreakDto breakOfDay in schedule.BreaksList)
                {

                    // A break counts only when the raw first movement is before the break starts
                    // and the second is after the break ends.
                    if (firstMove < breakOfDay.EntryHourDate && secondMove > breakOfDay.ExitHourDate)
                    {
                        // When the break window (TsInterval) is longer than the allowed duration,
                        // only the duration is charged from the window's start. Example: window
                        // 12:00–14:00 with 60 minutes allowed gives 12:00–13:00. Otherwise the
                        // whole window is charged.
                        CheckIfCanAddAbsence(idEmployees, breakOfDay.EntryHourDate, breakOfDay.TsInterval > breakOfDay.TsDuration ? breakOfDay.EntryHourDate.Add(breakOfDay.TsDuration) : breakOfDay.ExitHourDate, AppIdentifiers.idReasonsFault, false, false, schedule, listAbsencesOfDay, ref tsTotalAbsences, workResume);
                    }
                }
            }
        }

        /// <summary>
        /// Compares each exit-then-entry gap with the allowed duration of the break nearest the
        /// exit, and charges any excess as a fault.
        /// </summary>
        public void HandleAddAbsenceIfBreakLongerThanDuration(Guid idEmployees, List<MovementDto> todayTimeMovementsList, WorkResumeDto workResume, ScheduleDto schedule, List<AbsenceWithReasonDto> listAbsencesOfDay, ref TimeSpan tsTotalAbsences)
        {
            try
            {
                if (_logic.Parameters.ParametersDto.AddAbsenceIfBreakLongerThanDuration && (!workResume.IsHoliday || (workResume.IsHoliday && _logic.Parameters.ParametersDto.HolidayAsNormalDayIfEmployeeHasSchedule && schedule.EmployeeHasSchedule)) && !workResume.IsOnVacancies && schedule.EmployeeHasSchedule && todayTimeMovementsList.Count > 2)
                {
                    // The loop starts at index 1 and pairs each movement with the next one, so the
                    // day's first movement is never the start of a pair. It needs more than two
                    // movements.
                    for (int i = 1; i < todayTimeMovementsList.Count - 1; i++)
                    {
                        MovementDto firstMove = todayTimeMovementsList[i];
                        MovementDto lastMove = todayTimeMovementsList[i + 1];

                        // Only the exit side of the pair is checked for IgnoreMove.
                        if (!firstMove.IgnoreMove && DomainLogicHelper.IsExitMovement(firstMove.MovimentType) && DomainLogicHelper.IsEntryMovement(lastMove.MovimentType))
                        {
                            DateTime firstCorrectMoveDate = DomainLogicHelper.GetCorrectMovementDate(_logic.Parameters.ParametersDto.IgnoreSecondsOfMovements, firstMove);
                            DateTime lastCorrectMoveDate = DomainLogicHelper.GetCorrectMovementDate(_logic.Parameters.ParametersDto.IgnoreSecondsOfMovements, lastMove);

                            // GetCorrectBreak finds the break for the exit time. A null result
                            // skips the pair.
                            BreakDto closestBreakOfDay = GetCorrectBreak(schedule, firstCorrectMoveDate);
                            if (closestBreakOfDay != null)
                            {

                                TimeSpan diff = lastCorrectMoveDate - firstCorrectMoveDate;

                                if (diff > closestBreakOfDay.TsDuration)
                                {
                                    TimeSpan tsToAdd = diff - closestBreakOfDay.TsDuration;
                                    DateTime dbFrom, dbTo;

                                    // These distances show which end of the gap strays further
                                    // from the scheduled break. The excess is placed at that end.
                                    TimeSpan diffFirst = (closestBreakOfDay.EntryHourDate - firstCorrectMoveDate).Duration();
                                    TimeSpan diffLast = (lastCorrectMoveDate - closestBreakOfDay.ExitHourDate).Duration();
                                    // Example: break 12:00–13:00 with 60 minutes allowed, out
                                    // 11:30, in 13:00 gives a 90-minute gap and 30 minutes of
                                    // excess. The exit is 30 minutes off and the return is 0
                                    // minutes off, so 11:30–12:00 is charged. If the return were
                                    // further off, the excess would end at the return.
                                    if (diffFirst > diffLast)
                                    {
                                        dbFrom = firstCorrectMoveDate;
                                        dbTo = firstCorrectMoveDate.Add(tsToAdd);
                                    }
                                    else
                                    {
                                        dbFrom = lastCorrectMoveDate.Add(-tsToAdd);
                                        dbTo = lastCorrectMoveDate;
                                    }

                                    CheckIfCanAddAbsence(idEmployees, dbFrom, dbTo, AppIdentifiers.idReasonsFault, false, false, schedule, listAbsencesOfDay, ref tsTotalAbsences, workResume);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so absences added for earlier pairs remain.
                Log.Error("", ex);
            }
        }

        /// <summary>
        /// Charges missing time when the employee's settings require two or four movements a day
        /// but fewer were made. The two-movement rule is checked first, and a day with no movements
        /// is not handled here.
        /// </summary>
        public void HandleMandatoryMovements(Guid idEmployees, EmployeeParameterSettings employeeParameters, List<MovementDto> todayTimeMovementsList, ScheduleDto schedule, List<AbsenceWithReasonDto> listAbsencesOfDay, ref TimeSpan tsTotalAbsences, WorkResumeDto workResume)
        {
            if (schedule.EmployeeHasSchedule)
            {
                if (employeeParameters.MandatoryToMake2Movements)
                {
                    if (todayTimeMovementsList.Count == 1)
                    {
                        // Half the expected work time is charged, ending at the scheduled exit.
                        // Example: 8 expected hours and exit at 17:00 give 13:00–17:00.
                        TimeSpan tsDif = TimeSpan.FromTicks(schedule.TsExpectedWorkHours.Ticks / 2);
                        DateTime dbDif = schedule.ExitHourDate.AddMinutes(-tsDif.TotalMinutes);

                        CheckIfCanAddAbsence(idEmployees, dbDif, schedule.ExitHourDate, AppIdentifiers.idReasonsFault, false, false, schedule, listAbsencesOfDay, ref tsTotalAbsences, workResume);
                        return;
                    }
                }
                else if (employeeParameters.MandatoryToMake4Movements)
                {
                    if (todayTimeMovementsList.Count == 1)
                    {


                        // With four movements required and only one made, the whole span from
                        // scheduled entry to exit is charged. The expected work hours are passed
                        // as an extra argument.
                        CheckIfCanAddAbsence(idEmployees, schedule.EntryHourDate, schedule.ExitHourDate, AppIdentifiers.idReasonsFault, false, false, schedule, listAbsencesOfDay, ref tsTotalAbsences, workResume, schedule.TsExpectedWorkHours);
                        return;
                    }
                    else if (todayTimeMovementsList.Count == 2 || todayTimeMovementsList.Count == 3)
                    {
                        // Two or three movements out of four required are charged the same half
                        // day, ending at the scheduled exit.
                        TimeSpan tsDif = TimeSpan.FromTicks(schedule.TsExpectedWorkHours.Ticks / 2);
                        DateTime dbDif = schedule.ExitHourDate.AddMinutes(-tsDif.TotalMinutes);

                        CheckIfCanAddAbsence(idEmployees, dbDif, schedule.ExitHourDate, AppIdentifiers.idReasonsFault, false, false, schedule, listAbsencesOfDay, ref tsTotalAbsences, workResume);
                    }
                }
            }
        }

        /// <summary>
        /// Recomputes extra hours as the time worked before the entry tolerance starts and after
        /// the exit tolerance ends, when that parameter is on.
        /// </summary>
        public void HandleAllWorkingTimeOutsideTheSchedulePeriodIsConsideredExtraHours(List<MovementDto> todayTimeMovementsList, ScheduleDto schedule, WorkResumeDto workResume)
        {
            if (_logic.Parameters.ParametersDto.AllWorkingTimeOutsideTheSchedulePeriodIsConsideredExtraHours && !schedule.Isento && schedule.EmployeeHasSchedule &&
                (!workResume.IsHoliday || (workResume.IsHoliday && _logic.Parameters.ParametersDto.HolidayAsNormalDayIfEmployeeHasSchedule && schedule.EmployeeHasSchedule)) &&
                todayTimeMovementsList.Count > 0)
            {
                if (schedule.EmployeeHasSchedule && todayTimeMovementsList.Count > 0)
                {
                    // Any extra hours already stored on the work resume are discarded and replaced
                    // by this calculation.
                    workResume.ExtraHoursTimeSpan = TimeSpan.Zero;

                    for (int i = 0; i < todayTimeMovementsList.Count; i++)
                    {

                        MovementDto move = todayTimeMovementsList[i];
                        DateTime dateMove = DomainLogicHelper.GetCorrectMovementDate(_logic.Parameters.ParametersDto.IgnoreSecondsOfMovements, move);


                        if (DomainLogicHelper.IsEntryMovement(move.MovimentType))
                        {
                            // An entry counts only when it is before the start of the entry
                            // tolerance. The extra time still runs up to the scheduled entry
                            // itself.
                            if (dateMove < schedule.StartEntryHourDate)
                            {
                                DateTime extrahoursEndDate = schedule.EntryHourDate;
                                //if possible get the next move
                                if (i + 1 < todayTimeMovementsList.Count)
                                {
                                    MovementDto nextMove = todayTimeMovementsList[i + 1];
                                    DateTime dateNextMove = DomainLogicHelper.GetCorrectMovementDate(_logic.Parameters.ParametersDto.IgnoreSecondsOfMovements, nextMove);
                                    // If the employee clocked out again before the scheduled
                                    // entry, the extra time ends at that exit instead. Example: in
                                    // 07:00, out 08:00, scheduled entry 09:00 gives 1 hour, not 2.
                                    if (dateNextMove < schedule.EntryHourDate && DomainLogicHelper.IsExitMovement(nextMove.MovimentType))
                                    {
                                        extrahoursEndDate = dateNextMove;
                                    }
                                }
                                // Example without an early exit: entry 07:00, tolerance start
                                // 08:45, scheduled entry 09:00 gives 2 hours.
                                workResume.ExtraHoursTimeSpan = workResume.ExtraHoursTimeSpan.Add(extrahoursEndDate - dateMove);
                            }
                        }
                        else if (DomainLogicHelper.IsExitMovement(move.MovimentType) && dateMove > schedule.StopExitHourDate)
                        {
                            DateTime extrahoursStartDate = schedule.ExitHourDate;
                            //if possible get the previous move
                            if (i > 0)
                            {
                                MovementDto previousMove = todayTimeMovementsList[i - 1];
                                DateTime datePreviousMove = DomainLogicHelper.GetCorrectMovementDate(_logic.Parameters.ParametersDto.IgnoreSecondsOfMovements, previousMove);
                                // If the employee clocked back in after the scheduled exit, the
                                // extra time starts at that entry instead of at the scheduled
                                // exit.
                                if (datePreviousMove > schedule.ExitHourDate && DomainLogicHelper.IsEntryMovement(previousMove.MovimentType))
                                {
                                    extrahoursStartDate = datePreviousMove;
                                }
                            }
                            // Example: scheduled exit 18:00, tolerance ending 18:15, exit 19:30
                            // gives 1.5 hours. If the employee had re-entered at 19:00, it would
                            // give 0.5 hours.
                            workResume.ExtraHoursTimeSpan = workResume.ExtraHoursTimeSpan.Add(dateMove - extrahoursStartDate);
                        }


                    }
                }

            }
        }
    }
}
