/*
 * Records absence requests for one employee and adds automatic clock movements.
 * ProcessAbsencesToDB first checks the requested span against the reason's duration limits and
 * returns before any write if a limit fails. It then walks the span one calendar day at a time and
 * uses the schedule dictionary and work resume rows to decide whether each day gets an absence.
 * For each day it fits the times to the schedule and fixed periods, caps the duration and checks
 * vacation balance, then adds or updates the record, registers approvals and tracking requests,
 * and triggers recalculation. CheckAddMovementAutomaticInsOuts shifts a movement time by a random
 * offset and hands it to CheckMovementToAdd.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using track.application.Dtos;
using track.application.Dtos.Aggregates;
using track.application.Helpers;
using track.application.Interfaces;
using track.application.Models;
using track.domain.Constants;
using track.domain.Entities;
using track.domain.Enums;
using track.resources;
using ClosedXML.Excel;
using Newtonsoft.Json.Linq;

namespace track.application.Logic
{
    public partial class Core
    {
        /// <summary>
        /// The returned list mixes int codes and absence objects. Codes -2 to -5 mean a duration
        /// limit failed and are the only entry. Otherwise each processed day may add -6 (locked
        /// day), 99 (not enough vacation balance) or the added or updated absence. Newly inserted
        /// ids are also collected in idAbsencesList.
        /// </summary>
        public ArrayList ProcessAbsencesToDB(Guid idEmployees, DateTime startDate, DateTime endDate, Guid idReasons, string justification, bool approved, bool insert, Guid idAbsences, bool diasSeguidos, string absenceJustificationPath, bool approvedBySuperior, bool isToApprove, out List<Guid> idAbsencesList, string idEmployeeToDoTheAction = "", string app = "")
        {
            // The out list is assigned before any early return, so callers always get a list,
            // which is empty when validation fails.
            idAbsencesList = new List<Guid>();

            // An empty acting-employee id falls back to the employee held in
            // _logic.EmployeeDetails, and that id is passed to approvals and tracking requests.
            if (idEmployeeToDoTheAction == "")
                idEmployeeToDoTheAction = _logic.EmployeeDetails.Employee.IdEmployees.ToString();

            // A null, empty or single-space justification is replaced by a timestamped text,
            // worded differently for insert and for edit.
            if (string.IsNullOrEmpty(justification) || justification == " ")
            {
                if (insert)
                    justification = "Criada em " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                else
                    justification = "Editada em " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            }

            // The cursor keeps startDate's time of day and moves by whole days while it is not
            // past endDate. Example: start at 09:00 and end two days later at 08:00 processes day
            // 0 and day 1; day 2 at 09:00 is past the end.
            var processedDate = startDate;
            var resultCode = new ArrayList();

            // Schedules are loaded from two days before the start to the end of the day after
            // endDate. The loop later indexes this by currentDate.Date, which can come from a work
            // resume row.
            var schedules = GetSchedulesDictionary(idEmployees, startDate.AddDays(-2), AppConstants.GetEndDay(endDate.AddDays(1)));
            bool isMultipleDaysAbsence = false;

            // Both conditions are needed. Example: 22:00 to 06:00 the next day crosses a date but
            // lasts only 8 hours, so it stays single-day. 09:00 on day 0 to 09:00 on day 2 lasts
            // 48 hours and counts as multi-day.
            if (startDate.Date < endDate.Date && (endDate - startDate).TotalHours > 24)
                isMultipleDaysAbsence = true;

            // If the reason is not found, every limit stays 0 (disabled) and every reason flag
            // stays false.
            var reason = _logic.AuxiliarTables.Reasons.FirstOrDefault(x => x.IdReasons == idReasons);
            var reasonAdjustFixedPeriod = false;
            var reasonSeparateFixedPeriod = false;
            var reasonDiscountFromVacations = false;
            var reasonMinDuration = 0;
            var reasonMaxDuration = 0;
            var reasonMinDurationMinutes = 0;
            var reasonMaxDurationMinutes = 0;
            var reasonDeleteVacationDay = false;
            var reasonAddAbsencesOnHolidaysIfHaveSchedule = false;
            var reasonCode = string.Empty;

            if (reason != null)
            {
                reasonAdjustFixedPeriod = reason.AdjustFixedPeriod == 1;
                reasonSeparateFixedPeriod = reason.SeparateFixedPeriod == 1;
                reasonDiscountFromVacations = reason.DiscountFromVacations == 1;
                reasonMinDuration = reason.MinDuration;
                reasonMaxDuration = reason.MaxDuration;
                reasonMinDurationMinutes = reason.MinDurationMinutes;
                reasonMaxDurationMinutes = reason.MaxDurationMinutes;
                reasonDeleteVacationDay = reason.DeleteVacationDay;
                reasonAddAbsencesOnHolidaysIfHaveSchedule = reason.AddAbsencesOnHolidaysIfHaveSchedule;
                reasonCode = reason.Code;
            }

            // The day limits compare fractional elapsed days, and a value of 0 disables the check.
            // Example: MinDuration 2 with a 36-hour span gives 1.5 days and returns -2.
            if (reasonMinDuration > 0 && (endDate - startDate).TotalDays < reasonMinDuration)
            {
                resultCode.Add(-2);
                return resultCode;
            }

            if (reasonMaxDuration > 0 && (endDate - startDate).TotalDays > reasonMaxDuration)
            {
                resultCode.Add(-3);
                return resultCode;
            }

            // The minute limits follow the same pattern. Example: MinDurationMinutes 60 with a
            // 45-minute span returns -4.
            if (reasonMinDurationMinutes > 0)
            {
                if ((endDate - startDate).TotalMinutes < reasonMinDurationMinutes)
                {
                    resultCode.Add(-4);
                    return resultCode;
                }
            }

            if (reasonMaxDurationMinutes > 0)
            {
                if ((endDate - startDate).TotalMinutes > reasonMaxDurationMinutes)
                {
                    resultCode.Add(-5);
                    return resultCode;
                }
            }

            // Work resume rows cover the day before the start through the last second of the day
            // after the end.
            var workResume = _logic.WorkResumeRepository.GetWorkResumeAggregate(new List<Guid>() { idEmployees }, startDate.Date.AddDays(-1), endDate.Date.AddDays(2).AddSeconds(-1));

            if (string.IsNullOrEmpty(workResume != null && workResume.Count > 0 ? workResume.First().Employee.Name : ""))
            {
                var employee = _logic.AuxiliarTables.Employees.FirstOrDefault(x => x.IdEmployees == idEmployees);

                if (employee != null)
                    _ = employee.Name;
            }

            // Each loop pass handles one calendar day, and every continue advances the cursor
            // first so the loop always ends.
            while (processedDate <= endDate)
            {
                var currentDate = processedDate;
                WorkResumeAggregateDto workResumeActual = null;

                // A work resume row is used only for a single-day-style request. A multi-day
                // absence, or a request on one date from hour 0 to hour 23, is instead resolved
                // from the schedule and VerifyHolidays.
                if (workResume != null && workResume.Count > 0 && !isMultipleDaysAbsence && (startDate.Date != endDate.Date || startDate.Hour != 0 || endDate.Hour != 23))
                {
                    workResumeActual = workResume
                        .FirstOrDefault(x => x.WorkResume.Date.Date == processedDate.Date);
                }

                // The vacation query covers the whole requested range, not just this day, and runs
                // again on every loop pass. Each pass can delete the first vacation returned and
                // subtract its days from the resume of processedDate's year.
                if (reasonDeleteVacationDay)
                {
                    var list = _logic.VacationRepository.GetVacationListDto(new List<Guid>() { idEmployees }, startDate, endDate, 1);

                    if (list != null && list.Count > 0)
                    {
                        var dto = list.First();

                        if (dto.NumberDays >= 1)
                        {
                            _logic.VacationRepository.DeleteVacation(idEmployees, dto.IdVacations);

                            var vacationResumeList = _logic.CrudService.GetByFilters<VacationResumeDto>(
                                new[]
                                {
                                    CrudFilter.Equal("IdEmployee", idEmployees),
                                    CrudFilter.Equal("Year", processedDate.Year),
                                },
                                new[]
                                {
                                    CrudOrderBy.Ascending("Year"),
                                });

                            if (vacationResumeList.Count > 0)
                            {
                                var vacationResumeDto = vacationResumeList[0];
                                vacationResumeDto.Used -= dto.NumberDays;
                                _logic.CrudService.Update(vacationResumeDto);
                            }
                        }
                    }
                }

                // When a resume row exists, its date (which may carry a time) becomes the day used
                // for lookups and records.
                if (workResumeActual != null)
                    currentDate = workResumeActual.WorkResume.Date;

                // The resume's holiday flag takes priority. VerifyHolidays is asked only when no
                // resume row matched.
                var holiday = workResumeActual == null ? VerifyHolidays(currentDate.Date, idEmployees) : workResumeActual.WorkResume.IsHoliday;

                var workScheduleDay = schedules[currentDate.Date];

                // Without diasSeguidos, days with no schedule are skipped. Scheduled holidays are
                // also skipped unless the reason allows absences on them. With diasSeguidos, no
                // day is skipped here, and unscheduled days reach the day-off branch.
                if (!diasSeguidos)
                {
                    if (workScheduleDay.EmployeeHasSchedule && holiday && !reasonAddAbsencesOnHolidaysIfHaveSchedule)
                    {
                        processedDate = processedDate.AddDays(1);
                        continue;
                    }
                    else if (!workScheduleDay.EmployeeHasSchedule)
                    {
                        processedDate = processedDate.AddDays(1);
                        continue;
                    }
                }

                // A locked day adds -6 and is skipped, so a long span can return several -6
                // entries alongside created absences.
                if (CheckIfDayIsLocked(null, idEmployees, currentDate))
                {
                    resultCode.Add(-6);
                    processedDate = processedDate.AddDays(1);
                    continue;
                }

                if (workScheduleDay.EmployeeHasSchedule)
                {
                    DateTime minWorkHour = workScheduleDay.MinWorkHours;

                    // A weekly schedule with a zero daily minimum gets a daily target of weekly
                    // minutes divided by 5, on weekdays that are not holidays. Example: 2400
                    // weekly minutes is 40 hours; 40 / 5 = 8, so minWorkHour becomes 08:00.
                    if (workScheduleDay.WeekSchedule && minWorkHour.Hour == 0 && minWorkHour.Minute == 0 && minWorkHour.Second == 0
                        && currentDate.DayOfWeek != DayOfWeek.Saturday && currentDate.DayOfWeek != DayOfWeek.Sunday && !holiday)
                    {
                        var totalHours = TimeSpan.FromMinutes(workScheduleDay.MinutesMinWeekWorkHours);
                        var numWorkDays = 5;

                        var nhoras = (totalHours.TotalHours / numWorkDays);

                        minWorkHour = minWorkHour.AddHours(nhoras);
                    }

                    // Break time comes from the resume row's time of day and is zero when there is
                    // no row.
                    var breakHours = new TimeSpan(0, 0, 0, 0);

                    if (workResumeActual != null)
                    {
                        var dt = workResumeActual.WorkResume.BreakHours;

                        breakHours = new TimeSpan(dt.Hour, dt.Minute, dt.Second);
                    }

                    DateTime agendaEntry;
                    DateTime agendaExit;

                    // A multi-day absence takes each day's full scheduled window. A single-day
                    // request is clamped into the window. Example: schedule 09:00–18:00 and
                    // request 08:00–11:00 give entry 09:00 and exit 11:00.
                    if (isMultipleDaysAbsence)
                    {
                        agendaEntry = workScheduleDay.EntryHourDate;
                        agendaExit = workScheduleDay.ExitHourDate;
                    }
                    else
                    {
                        agendaEntry = startDate;
                        agendaExit = endDate;

                        if (agendaEntry < workScheduleDay.EntryHourDate)
                            agendaEntry = workScheduleDay.EntryHourDate;

                        if (agendaEntry > workScheduleDay.ExitHourDate)
                            agendaEntry = workScheduleDay.ExitHourDate;

                        if (agendaExit < workScheduleDay.EntryHourDate)
                            agendaExit = workScheduleDay.EntryHourDate;

                        if (agendaExit > workScheduleDay.ExitHourDate)
                            agendaExit = workScheduleDay.ExitHourDate;
                    }

                    TimeSpan absenceTime;

                    // Fixed-period handling only ever narrows entry and exit to the fixed periods
                    // that the schedule defines.
                    if (reasonAdjustFixedPeriod)
                    {
                        if (workScheduleDay.Fixed1 && workScheduleDay.Fixed2)
                        {
                            if (reasonSeparateFixedPeriod)
                            {
                                /*FIRST ELIPSE*/
                                var updateExisting = !insert;
                                var adjustedEntry = workScheduleDay.FixedStart1Date; //initial
                                var adjustedExit = workScheduleDay.FixedStop1Date; // end


                                // Each fixed period is intersected with the agenda window.
                                // Example: period 09:00–13:00 and window 11:00–18:00 give
                                // 11:00–13:00.
                                if (adjustedEntry < agendaEntry)
                                    adjustedEntry = agendaEntry;

                                if (adjustedExit > agendaExit)
                                    adjustedExit = agendaExit;

                                // No record is written for a period that does not overlap the
                                // window.
                                if (adjustedEntry < adjustedExit)
                                {
                                    absenceTime = CalculateAbsenceTime(workScheduleDay, currentDate, adjustedEntry, adjustedExit, breakHours);
                                    if (updateExisting)
                                    {
                                        updateExisting = false;
                                        var updated = UpdateAbsence(idAbsences, idEmployees, idReasons, currentDate, adjustedEntry, adjustedExit, absenceTime, justification, approved, false, "", approvedBySuperior, absenceJustificationPath);

                                        if (updated != null)
                                        {
                                            resultCode.Add(updated);
                                            RecalcEmployeeContingentValues(idEmployees, currentDate, idReasons);
                                        }

                                        // Approvals and tracking requests run for the existing id
                                        // even when UpdateAbsence returned null.
                                        AddOrUpdateApprovals("absences", idAbsences.ToString(), idEmployeeToDoTheAction, idEmployees.ToString(), approved, isToApprove);
                                        CheckTrackingRequests(idAbsences.ToString(), "absences", idEmployees.ToString(), approved, false, idEmployeeToDoTheAction);
                                    }
                                    else
                                    {
                                        AbsenceDto absenceDto = AddAbsence(idEmployees, idReasons, currentDate, adjustedEntry, adjustedExit, absenceTime, justification, approved, false, "", approvedBySuperior, absenceJustificationPath);

                                        if (absenceDto != null)
                                        {
                                            resultCode.Add(absenceDto);
                                            idAbsencesList.Add(absenceDto.IdAbsences);
                                            RecalcEmployeeContingentValues(idEmployees, currentDate, idReasons);
                                            AddOrUpdateApprovals("absences", absenceDto.IdAbsences.ToString(), idEmployeeToDoTheAction, idEmployees.ToString(), approved, isToApprove);
                                            CheckTrackingRequests(absenceDto.IdAbsences.ToString(), "absences", idEmployees.ToString(), approved, false, idEmployeeToDoTheAction);
                                        }
                                    }
                                }

                                /*SECOND ELIPSE*/

                                adjustedEntry = workScheduleDay.FixedStart2Date; //initial
                                adjustedExit = workScheduleDay.FixedStop2Date; // end

                                if (adjustedEntry < agendaEntry)
                                    adjustedEntry = agendaEntry;

                                if (adjustedExit > agendaExit)
                                    adjustedExit = agendaExit;

                                if (adjustedEntry < adjustedExit)
                                {
                                    absenceTime = CalculateAbsenceTime(workScheduleDay, currentDate, adjustedEntry, adjustedExit, breakHours);
                                    if (updateExisting)
                                    {
                                        updateExisting = false;
                                        var updated = UpdateAbsence(idAbsences, idEmployees, idReasons, currentDate, adjustedEntry, adjustedExit, absenceTime, justification, approved, false, "", approvedBySuperior, absenceJustificationPath);

                                        if (updated != null)
                                        {
                                            resultCode.Add(updated);
                                            RecalcEmployeeContingentValues(idEmployees, currentDate, idReasons);
                                        }

                                        AddOrUpdateApprovals("absences", idAbsences.ToString(), idEmployeeToDoTheAction, idEmployees.ToString(), approved, isToApprove);
                                        CheckTrackingRequests(idAbsences.ToString(), "absences", idEmployees.ToString(), approved, false, idEmployeeToDoTheAction);
                                    }
                                    else
                                    {
                                        AbsenceDto absenceDto = AddAbsence(idEmployees, idReasons, currentDate, adjustedEntry, adjustedExit, absenceTime, justification, approved, false, "", approvedBySuperior, absenceJustificationPath);

                                        if (absenceDto != null)
                                        {
                                            resultCode.Add(absenceDto);
                                            idAbsencesList.Add(absenceDto.IdAbsences);
                                            RecalcEmployeeContingentValues(idEmployees, currentDate, idReasons);
                                            AddOrUpdateApprovals("absences", absenceDto.IdAbsences.ToString(), idEmployeeToDoTheAction, idEmployees.ToString(), approved, isToApprove);
                                            CheckTrackingRequests(absenceDto.IdAbsences.ToString(), "absences", idEmployees.ToString(), approved, false, idEmployeeToDoTheAction);
                                        }
                                    }
                                }

                                // This path ends the day here, so the minimum-time cap, the
                                // vacation check and the exempt or weekly rebuild below are never
                                // applied to separated periods.
                                if (_logic.Parameters.ParametersDto.AutomaticRecalcData)
                                    RecalcData(null, string.Empty, currentDate, currentDate, recalcMovements: false, null, new List<Guid>() { idEmployees });

                                processedDate = processedDate.AddDays(1);
                                continue;
                            }
                            else
                            {
                                // Without separation, the absence is clamped to the span from the
                                // first period's start to the second period's end. An edge that
                                // falls in the gap moves to the nearest period edge. Example:
                                // periods 09:00–13:00 and 14:00–18:00 with request 13:30–17:00
                                // give 14:00–17:00.
                                if (agendaEntry < workScheduleDay.FixedStart1Date)
                                    agendaEntry = workScheduleDay.FixedStart1Date;

                                if (agendaExit > workScheduleDay.FixedStop2Date)
                                    agendaExit = workScheduleDay.FixedStop2Date;

                                //between breaks
                                if (agendaEntry > workScheduleDay.FixedStop1Date && agendaEntry < workScheduleDay.FixedStart2Date)
                                    agendaEntry = workScheduleDay.FixedStart2Date;

                                if (agendaExit < workScheduleDay.FixedStart2Date && agendaExit > workScheduleDay.FixedStop1Date)
                                    agendaExit = workScheduleDay.FixedStop1Date;
                            }
                        }
                        else if (workScheduleDay.Fixed1)
                        {
                            // When only one fixed period exists, the absence is clamped to that
                            // period alone.
                            if (agendaEntry < workScheduleDay.FixedStart1Date)
                                agendaEntry = workScheduleDay.FixedStart1Date;

                            if (agendaExit > workScheduleDay.FixedStop1Date)
                                agendaExit = workScheduleDay.FixedStop1Date;
                        }
                        else if (workScheduleDay.Fixed2)
                        {
                            if (agendaEntry < workScheduleDay.FixedStart2Date)
                                agendaEntry = workScheduleDay.FixedStart2Date;

                            if (agendaExit > workScheduleDay.FixedStop2Date)
                                agendaExit = workScheduleDay.FixedStop2Date;
                        }
                    }

                    absenceTime = CalculateAbsenceTime(workScheduleDay, currentDate, agendaEntry, agendaExit, breakHours);

                    // The cap is the daily minimum work time plus any whole days in absenceTime.
                    // Example: a minimum of 08:00 and a computed 9 hours cap to 8 hours. A
                    // computed 1 day 3 hours gives a cap of 1 day 8 hours, so that value is not
                    // cut.
                    var minWorkTime = new TimeSpan(minWorkHour.Hour, minWorkHour.Minute, minWorkHour.Second);

                    minWorkTime = minWorkTime.Add(TimeSpan.FromDays(absenceTime.Days)); // adds dias overtime

                    if (absenceTime > minWorkTime)
                        absenceTime = minWorkTime;

                    // The balance is read for startDate's year, not the current day's year. The
                    // year resume is computed once if missing. If it is still missing, the day
                    // adds 99 and is skipped.
                    if (reasonDiscountFromVacations)
                    {
                        var vacationResumeList = _logic.CrudService.GetByFilters<VacationResumeDto>(
                                    new []
                                    {
                                        CrudFilter.Equal("IdEmployee", idEmployees),
                                        CrudFilter.Equal("Year", startDate.Year),
                                    },
                                    new []
                                    {
                                        CrudOrderBy.Ascending("Year"),
                                    }
                            ).ToList();

                        if (vacationResumeList.Count == 0)
                        {
                            CalcVacationsResume(idEmployees.ToString(), startDate.Year);

                            vacationResumeList = _logic.CrudService.GetByFilters<VacationResumeDto>(
                                new []
                                {
                                    CrudFilter.Equal("IdEmployee", idEmployees),
                                    CrudFilter.Equal("Year", startDate.Year),
                                },
                                new []
                                {
                                    CrudOrderBy.Ascending("Year"),
                                }
                            ).ToList();
                        }


                        var vacationResume = vacationResumeList.FirstOrDefault();

                        if (vacationResume == null)
                        {
                            resultCode.Add(99);
                            processedDate = processedDate.AddDays(1);
                            continue;
                        }

                        // Older days count only when OlderApproved is set. Nothing is deducted
                        // here; the resume is refreshed after the loop.
                        var total = (double)vacationResume.Total;
                        var older = (double)vacationResume.Older;

                        if (!vacationResume.OlderApproved)
                            older = 0;

                        var used = (double)vacationResume.Used;

                        var availableDays = (total + older) - used;

                        // An absence longer than half the daily minimum (or one with whole days)
                        // needs at least 1 available day; a shorter one needs any positive
                        // balance. Example: 22 total, 3 unapproved older and 21.5 used leave 0.5
                        // days. A 5-hour absence against an 8-hour minimum then gets 99, while a
                        // 3-hour absence passes.
                        if (absenceTime.Days > 0 || absenceTime.TotalHours > (minWorkTime.TotalHours / 2))
                        {
                            if (availableDays < 1)
                            {
                                resultCode.Add(99);
                                processedDate = processedDate.AddDays(1);
                                continue;
                            }
                        }
                        else if (availableDays <= 0)
                        {
                            resultCode.Add(99);
                            processedDate = processedDate.AddDays(1);
                            continue;
                        }
                    }

                    // For exempt or weekly schedules, the stored interval is rebuilt from
                    // absenceTime. It is anchored at the exit when StartPreviousDay is set,
                    // otherwise at the entry. Only the hour, minute and second parts are used.
                    // Example: entry 09:00 and 8 hours give exit 17:00.
                    if (workScheduleDay.Isento || workScheduleDay.WeekSchedule)
                    {
                        if (workScheduleDay.StartPreviousDay)
                        {
                            agendaEntry = agendaExit
                                            .AddHours(-absenceTime.Hours)
                                            .AddMinutes(-absenceTime.Minutes)
                                            .AddSeconds(-absenceTime.Seconds);
                        }
                        else
                        {
                            agendaExit = agendaEntry
                                            .AddHours(absenceTime.Hours)
                                            .AddMinutes(absenceTime.Minutes)
                                            .AddSeconds(absenceTime.Seconds);
                        }
                    }

                    // After an insert, idAbsences holds the newest id, so the approval calls
                    // below, and on later days, refer to the latest inserted absence.
                    if (insert)
                    {
                        AbsenceDto absenceDto = AddAbsence(idEmployees, idReasons, currentDate, agendaEntry, agendaExit, absenceTime, justification, approved, false, "", approvedBySuperior, absenceJustificationPath);

                        if (absenceDto != null)
                        {
                            resultCode.Add(absenceDto);
                            idAbsences = absenceDto.IdAbsences;
                            idAbsencesList.Add(absenceDto.IdAbsences);
                            RecalcEmployeeContingentValues(idEmployees, currentDate, idReasons);
                        }

                        // After an insert, recalculation depends only on the parameter, even if
                        // AddAbsence returned null. The update path below recalculates only when
                        // the update succeeded.
                        if (_logic.Parameters.ParametersDto.AutomaticRecalcData)
                            RecalcData(null, idEmployees.ToString(), currentDate, currentDate, recalcMovements: false, null, null);
                    }
                    else
                    {
                        var updated = UpdateAbsence(idAbsences, idEmployees, idReasons, currentDate, agendaEntry, agendaExit, absenceTime, justification, approved, false, "", approvedBySuperior, absenceJustificationPath);

                        if (updated != null)
                        {
                            resultCode.Add(updated);

                            RecalcEmployeeContingentValues(idEmployees, currentDate, idReasons);
                            if (_logic.Parameters.ParametersDto.AutomaticRecalcData)
                                RecalcData(null, idEmployees.ToString(), currentDate, currentDate, recalcMovements: false, null, null);
                        }
                    }

                    // Approvals and tracking requests are registered for every scheduled day that
                    // reaches this point, including days where the add or update returned null.
                    AddOrUpdateApprovals("absences", idAbsences.ToString(), idEmployeeToDoTheAction, idEmployees.ToString(), approved, isToApprove);
                    CheckTrackingRequests(idAbsences.ToString(), "absences", idEmployees.ToString(), approved, false, idEmployeeToDoTheAction);
                }
                //caso letra H (day off)
                else if (diasSeguidos)
                {
                    // Only diasSeguidos days without a schedule reach this branch. It records a
                    // zero-length absence at the middle of the day.
                    DateTime middleOfDayTime;
                
                    // With no schedule entry, noon is used. Otherwise the midpoint is taken from
                    // the day's start and end. Example: 06:00–22:00 is 16 hours, so half of that
                    // added to 06:00 gives 14:00.
                    if (!schedules.ContainsKey(currentDate.Date))
                    {
                        middleOfDayTime = new DateTime(currentDate.Year, currentDate.Month, currentDate.Day, 12, 0, 0);
                    }
                    else
                    {
                        var schedule = schedules[currentDate.Date];
                        middleOfDayTime = schedule.StartOfDay + TimeSpan.FromTicks((schedule.EndOfDay - schedule.StartOfDay).Ticks / 2);
                    }
                
                    if (insert)
                    {
                        AbsenceDto absenceDto = AddAbsence(idEmployees, idReasons, currentDate, middleOfDayTime, middleOfDayTime, new TimeSpan(0, 0, 0, 0), justification, approved, false, "", approvedBySuperior, absenceJustificationPath);
                        if (absenceDto != null)
                        {
                            idAbsences = absenceDto.IdAbsences;
                            resultCode.Add(absenceDto);
                            idAbsencesList.Add(absenceDto.IdAbsences);
                            RecalcEmployeeContingentValues(idEmployees, currentDate, idReasons);
                        }

                        if (_logic.Parameters.ParametersDto.AutomaticRecalcData)
                            RecalcData(null, idEmployees.ToString(), currentDate, currentDate, recalcMovements: false, null, null);
                    }
                    else
                    {
                        var absenceDto = UpdateAbsence(idAbsences, idEmployees, idReasons, currentDate, middleOfDayTime, middleOfDayTime, new TimeSpan(0, 0, 0, 0), justification, approved, false, "", approvedBySuperior, absenceJustificationPath);

                        if (absenceDto != null)
                        {
                            resultCode.Add(absenceDto);
                            RecalcEmployeeContingentValues(idEmployees, currentDate, idReasons);
                            if (_logic.Parameters.ParametersDto.AutomaticRecalcData)
                                RecalcData(null, idEmployees.ToString(), currentDate, currentDate, recalcMovements: false, null, null);
                        }
                    }

                    AddOrUpdateApprovals("absences", idAbsences.ToString(), idEmployeeToDoTheAction, idEmployees.ToString(), approved, isToApprove);
                    CheckTrackingRequests(idAbsences.ToString(), "absences", idEmployees.ToString(), approved, false, idEmployeeToDoTheAction);
                }

                // The cursor advances by exactly one day, keeping the starting time of day.
                processedDate = processedDate.AddDays(1);
            }

            // The vacation resume for startDate's year is refreshed once after the loop. The early
            // validation returns never reach this line.
            RefreshVacationsResume(idEmployees.ToString(), startDate.Year);

            return resultCode;
        }

        /// <summary>
        /// Adds an automatic movement, optionally only if none of the same type exists yet that
        /// day. Only randomTime's time of day matters: it is the widest random shift, in seconds,
        /// applied forward or, with negative, backward.
        /// </summary>
        public void CheckAddMovementAutomaticInsOuts(Guid idEmployees, DateTime dateMove, DateTime randomTime, Guid idMovimentsType, bool negative, bool checkType = false)
        {
            if (checkType)
            {
                // The lookup runs from midnight to dateMove itself, so only movements recorded
                // earlier that day can cause a skip.
                var listCheck = _logic.MovementRepository.GetList(new List<Guid> { idEmployees }, dateMove.Date, dateMove, true, false, (int)MovementCategory.Avulso);

                if (listCheck != null)
                {
                    var checkInSameDay = listCheck.Where(x => x.MovimentType == idMovimentsType);

                    if (checkInSameDay != null && checkInSameDay.Count() > 0)
                        return;
                }
            }

            int randomSeconds;

            // Any nonzero time of day enables the shift. Example: randomTime at 00:10 allows up to
            // 600 seconds, moving the movement later, or earlier when negative is set.
            if (randomTime.TimeOfDay.TotalMinutes > 0)
            {
                if (!negative)
                    randomSeconds = MathHelper.RandomInt(0, (int)randomTime.TimeOfDay.TotalSeconds);
                else
                    randomSeconds = -MathHelper.RandomInt(0, (int)randomTime.TimeOfDay.TotalSeconds);

                dateMove = dateMove.AddSeconds(randomSeconds);
            }

            // The movement is sent with the schedule-movement source, a fixed label, the current
            // user's id and the Avulso category, the same category the duplicate check searches.
            CheckMovementToAdd(idEmployees, MovementSource.ScheduleMovement, dateMove, idMovimentsType, null, "", false, true,
                    "Marcação Automática", _logic.EmployeeDetails.User.IdUsers, "0", (int)MovementCategory.Avulso);
        }
    }

}
