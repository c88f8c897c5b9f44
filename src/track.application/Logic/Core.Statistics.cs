/*
 * Sorts today's employees into attendance status lists and saves them: in, late, late out, on
 * break, faults, vacations, absences, extra hours and others. It also provides the absence and
 * holiday lookups used for that. calcStatistics drives each run: it loads the day's information,
 * merges every schedule's timed operations into the shared Operations list and consumes the ones
 * already due, then calls LoadEmployeesInfoBasedOnTheLastMovs, which places employees by their
 * latest non-task movement. The filled lists are stored on Core's properties and pruned so that a
 * higher-priority status wins, then handed to addStatisticsToDB. Holiday checks resolve the
 * employee's work city, match holidays by month and day, and can cache the answer in a work resume
 * row.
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
using track.domain;
using track.domain.Entities;
using track.domain.Enums;
using track.infrastructure.logging;

namespace track.application.Logic
{
    public partial class Core
    {
        /// <summary>
        /// Adds employees to the status lists according to their latest non-task movement. Only
        /// enabled employees with one of the three approval types below are classified, and each is
        /// classified at most once: the first opened schedule that reaches an employee removes them
        /// from the working list. Anyone no schedule reaches is classified at the end from today's
        /// movements alone. As a side effect, schedules listed in notStartedSchedulesCoreId are
        /// removed from the caller's schedulesUnfinished list.
        /// </summary>
        public void LoadEmployeesInfoBasedOnTheLastMovs(ArrayList schedulesUnfinished, ArrayList notStartedSchedulesCoreId, DateTime dateToday,
            ref ArrayList employeesIN, ref ArrayList employeesLATE, ref ArrayList employeesLATEOUT, ref ArrayList
            employeesONBREAK, ref ArrayList employeesFAULTS, ref ArrayList employeesVACANCIES, ref ArrayList employeesABCENSES, ref ArrayList employeesEXTRAHOURS, ref ArrayList employeesOthers)

        {
            // Working set of employee ids still to classify; removing an id marks that employee as
            // handled, so later schedules and the final loop skip them.
            var employees = _logic.AuxiliarTables.Employees
                             .Where(x => x.Enable &&
                                 (
                                     x.TypeOfApproval == TypeOfApproval.SemVerificacao || // 0
                                     x.TypeOfApproval == TypeOfApproval.nVezesMes ||      // 3
                                     x.TypeOfApproval == TypeOfApproval.nVezesSemana      // 4
                                 )
                             )
                             .Select(x => x.IdEmployees)
                             .ToList();

            // Iterate a copy, because removing from an ArrayList while enumerating it throws
            // InvalidOperationException.
            ArrayList tmpSchedulesUnfinished = new ArrayList();
            tmpSchedulesUnfinished.AddRange(schedulesUnfinished);


            foreach (CoreSchedules cs in tmpSchedulesUnfinished)
            {
                foreach (int id in notStartedSchedulesCoreId)
                {
                    if (cs.Id == id)
                    {
                        // This removes from the caller's list, not from the copy; one match is
                        // enough, so the inner loop stops.
                        schedulesUnfinished.Remove(cs);
                        break;
                    }
                }
            }

            DateTime endHour;
            foreach (CoreSchedules cs in schedulesUnfinished)
            {
                if (cs.ScheduleDto != null)
                {
                    // Midnight of the schedule date is the fallback if reading HourToChangeDay
                    // throws; the error is only logged.
                    endHour = new DateTime(cs.Date.Year, cs.Date.Month, cs.Date.Day, 0, 0, 0);
                    try
                    {
                        endHour = cs.ScheduleDto.HourToChangeDay;
                    }
                    catch (Exception exc)
                    {
                        AppLog.Log.Error("", exc);
                    }
                    // Only the time of day of HourToChangeDay is kept, moved onto the schedule's
                    // date, and it becomes the lower bound of every movement query for this
                    // schedule. For example, a change hour of 04:00 means movements are counted
                    // from 04:00 of the schedule date.
                    endHour = new DateTime(cs.Date.Year, cs.Date.Month, cs.Date.Day, endHour.Hour, endHour.Minute, endHour.Second);

                    // Isento schedules have no entry window: an employee counts as IN only if the
                    // latest movement is an entry made on dateToday's calendar day; anything else,
                    // including no movement at all, goes to Others.
                    if (cs.ScheduleDto.Isento)
                    {
                        foreach (Guid id in cs.Employees)
                        {
                            if (employees.Contains(id))
                            {
                                // Removed before the lookup, so the employee is not classified
                                // again by a later schedule or by the final loop.
                                employees.Remove(id);
                                bool isOthers = true;
                                var movs = _logic.MovementRepository.GetList(new List<Guid>() { id }, endHour, DateTime.Now, true, false, 1, false);
                                // Task movements are dropped and the rest ordered by ascending
                                // date, so Last() is the most recent attendance movement.
                                var moves = movs.Where(m => !DomainLogicHelper.IsTaskMovement(m.MovimentType)).OrderBy(m => m.Date).ToList();
                                if (moves != null && moves.Count > 0)
                                {
                                    var tmp = moves.Last();
                                    Guid typeMov = tmp.MovimentType;
                                    DateTime dateMov = tmp.Date;

                                    if (typeMov == AppIdentifiers.idMovimentsTypeEntryWork || typeMov == AppIdentifiers.idMovimentsTypeEntryAfterBreak)
                                    {
                                        if (dateMov.Date == dateToday.Date)
                                        {
                                            employeesIN.Add(id.ToString());
                                            isOthers = false;
                                        }
                                    }
                                }
                                if (isOthers)
                                {
                                    employeesOthers.Add(id.ToString());
                                }
                            }
                        }
                        // Skips the entry-window logic, which only applies to non-Isento
                        // schedules.
                        continue;
                    }

                    DateTime hour = cs.ScheduleDto.EntryHour;
                    // Entry time is the schedule's date combined with the time of day of
                    // EntryHour.
                    DateTime entryTime = new DateTime(cs.Date.Year, cs.Date.Month, cs.Date.Day, hour.Hour, hour.Minute, hour.Second);
                    hour = cs.ScheduleDto.StartEntryHour;
                    // StartEntryHour and StopEntryHour are used as durations through their hour,
                    // minute and second parts: the window opens StartEntryHour before entryTime
                    // and closes StopEntryHour after it. For example, EntryHour 09:00,
                    // StartEntryHour 01:00 and StopEntryHour 00:15 give a window from 08:00 to
                    // 09:15.
                    DateTime startEntyTime = entryTime;
                    startEntyTime = startEntyTime.AddHours(-hour.Hour);
                    startEntyTime = startEntyTime.AddMinutes(-hour.Minute);
                    startEntyTime = startEntyTime.AddSeconds(-hour.Second);
                    hour = cs.ScheduleDto.StopEntryHour;
                    DateTime stopEntyTime = entryTime;
                    stopEntyTime = stopEntyTime.AddHours(hour.Hour);
                    stopEntyTime = stopEntyTime.AddMinutes(hour.Minute);
                    stopEntyTime = stopEntyTime.AddSeconds(hour.Second);
                    hour = cs.ScheduleDto.ExitHour;
                    DateTime exitTime = new DateTime(cs.Date.Year, cs.Date.Month, cs.Date.Day, hour.Hour, hour.Minute, hour.Second);
                    hour = cs.ScheduleDto.StartExitHour;
                    DateTime endExitTime = exitTime;
                    endExitTime = endExitTime.AddHours(-hour.Hour);
                    endExitTime = endExitTime.AddMinutes(-hour.Minute);
                    endExitTime = endExitTime.AddSeconds(-hour.Second);
                    hour = cs.ScheduleDto.StopExitHour;
                    DateTime stopExitTime = exitTime;
                    stopExitTime = stopExitTime.AddHours(hour.Hour);
                    stopExitTime = stopExitTime.AddMinutes(hour.Minute);
                    stopExitTime = stopExitTime.AddSeconds(hour.Second);

                    // Employees are classified only once the entry window has opened; otherwise
                    // they stay in the working list and are handled by the final loop.
                    if (startEntyTime < dateToday)
                    {
                        foreach (Guid id in cs.Employees)
                        {
                            if (employees.Contains(id))
                            {
                                employees.Remove(id);
                                string sid = id.ToString();
                                bool addIn = false;
                                bool addLateIn = false;
                                bool addLateOut = false;
                                bool isOthers = true;

                                var movs = _logic.MovementRepository.GetList(new List<Guid>() { id }, endHour, DateTime.Now, true, false, 1, false);
                                var mov = movs.Where(m => !DomainLogicHelper.IsTaskMovement(m.MovimentType)).OrderBy(m => m.Date).ToList();
                                if (mov != null && mov.Count > 0)
                                {
                                    var tmp = mov.Last();
                                    Guid typeMov = tmp.MovimentType;
                                    DateTime dateMov = tmp.Date;

                                    // A latest movement older than yesterday's midnight does not
                                    // count as presence. If the employee is already in the
                                    // absences or faults list, continue skips them entirely, so
                                    // they do not also land in Others. Otherwise all flags stay
                                    // false and the closed-window check below decides.
                                    if (dateMov < DateTime.Now.Date.AddDays(-1))
                                    {
                                        if (employeesABCENSES.Contains(sid) || employeesFAULTS.Contains(sid))
                                        {
                                            continue;
                                        }
                                    }
                                    else if (typeMov == AppIdentifiers.idMovimentsTypeEntryWork || typeMov == AppIdentifiers.idMovimentsTypeEntryAfterBreak)
                                    {
                                        // addIn is set for both entry and break-out, because
                                        // either one shows the employee started work; it drives
                                        // the lateness check below.
                                        employeesIN.Add(sid);
                                        addIn = true;
                                        isOthers = false;
                                        if (employeesFAULTS.Contains(sid)) employeesFAULTS.Remove(sid);
                                    }
                                    else if (typeMov == AppIdentifiers.idMovimentsTypeExitForBreak)
                                    {
                                        employeesONBREAK.Add(sid);
                                        addIn = true;
                                        isOthers = false;
                                        if (employeesFAULTS.Contains(sid)) employeesFAULTS.Remove(sid);
                                    }
                                    else if (typeMov == AppIdentifiers.idMovimentsTypeEntryExtraHours)
                                    {
                                        // addLateIn only keeps the employee out of LATEOUT; extra
                                        // hours do not get the lateness check.
                                        addLateIn = true;
                                        employeesEXTRAHOURS.Add(sid);
                                        isOthers = false;
                                        if (employeesFAULTS.Contains(sid)) employeesFAULTS.Remove(sid);
                                    }
                                    else if (typeMov == AppIdentifiers.idMovimentsTypeExitWork || typeMov == AppIdentifiers.idMovimentsTypeExitExtraHours)
                                    {
                                        // A latest exit still shows the employee came in, so it
                                        // keeps them off LATEOUT, but no list is filled here and
                                        // they end in Others.
                                        addLateOut = true;
                                    }
                                }

                                // Once the entry window has closed, present employees are checked
                                // for lateness, and employees with no qualifying latest movement
                                // go to LATEOUT.
                                if (stopEntyTime < dateToday)
                                {
                                    if (addIn)
                                    {
                                        // Counts movements only up to the close of the entry
                                        // window. If there are none, the employee is LATE as well
                                        // as IN or ONBREAK. For example, with a window closing at
                                        // 09:15 and a first entry at 09:30, this query is empty.
                                        var mlate = _logic.MovementRepository.GetList(new List<Guid>() { id }, endHour, stopEntyTime, true, false, 1, false);
                                        var movList = mlate.Where(m => !DomainLogicHelper.IsTaskMovement(m.MovimentType)).ToList();
                                        if (movList == null || movList.Count == 0)
                                        {
                                            employeesLATE.Add(sid);
                                            isOthers = false;
                                        }
                                    }
                                    else if (!addLateIn && !addLateOut)
                                    {
                                        employeesLATEOUT.Add(sid);
                                        isOthers = false;
                                    }
                                }
                                // Others receives the employee only when no status list took them.
                                if (isOthers)
                                {
                                    employeesOthers.Add(sid);
                                }
                            }
                        }

                    }
                }
            }
            // Employees not reached by any opened schedule. Only movements since today's midnight
            // count, and no lateness is judged for them.
            foreach (Guid g in employees)
            {
                var mov = _logic.MovementRepository.GetList(new List<Guid>() { g }, DateTime.Now.Date, DateTime.Now, true, false, 1, false).Where(m => !DomainLogicHelper.IsTaskMovement(m.MovimentType)).OrderBy(m => m.Date).ToList();
                if (mov != null && mov.Count > 0)
                {
                    var tmp = mov.Last();
                    Guid typeMov = tmp.MovimentType;
                    DateTime dateMov = tmp.Date;

                    if (dateMov < DateTime.Now.Date.AddDays(-1))
                    {
                        employeesOthers.Add(g.ToString());
                    }
                    else
                    if (typeMov == AppIdentifiers.idMovimentsTypeEntryWork || typeMov == AppIdentifiers.idMovimentsTypeEntryAfterBreak)
                    {
                        employeesIN.Add(g.ToString());
                        if (employeesFAULTS.Contains(g)) employeesFAULTS.Remove(g.ToString());
                    }
                    else if (typeMov == AppIdentifiers.idMovimentsTypeExitForBreak)
                    {
                        employeesONBREAK.Add(g.ToString());
                    }
                    else if (typeMov == AppIdentifiers.idMovimentsTypeEntryExtraHours)
                    {
                        employeesEXTRAHOURS.Add(g.ToString());
                        if (employeesFAULTS.Contains(g)) employeesFAULTS.Remove(g.ToString());
                    }
                    else
                    {
                        // A latest movement that is an exit or any other type puts the employee in
                        // Others.
                        employeesOthers.Add(g.ToString());
                    }
                }
                else
                {
                    // No attendance movement today also means Others.
                    employeesOthers.Add(g.ToString());
                }

            }
        }


        /// <summary>
        /// Returns the Guids of employees who are neither on absence nor on vacation on the given
        /// date. Absence is checked over the whole day, from 00:00:00 to 23:59:59. Because of the
        /// &amp;&amp; short-circuit, vacation is looked up only for employees not on absence.
        /// isento is passed through unchanged.
        /// </summary>
        private ArrayList RemoveEmployeesOnAbsencesOrOnVacations(List<Guid> employeeIds, DateTime date, bool isento)
        {
            ArrayList employeesToKeep = new ArrayList();
            foreach (Guid g in employeeIds)
            {
                TimeSpan ts;
                int days;
                if (!isEmployeeOnAbcence(g.ToString(), date, out ts, new DateTime(date.Year, date.Month, date.Day, 0, 0, 0), new DateTime(date.Year, date.Month, date.Day, 23, 59, 59), isento)
                    && !IsEmployeeOnVacations(g.ToString(), date, out days))
                {
                    employeesToKeep.Add(g);
                }
            }

            return employeesToKeep;
        }

        /// <summary>
        /// Returns true when an absence processed on date's calendar day, whose reason is not a
        /// system fault, spans date itself (both bounds inclusive). timeOfAbsenceBlock receives
        /// that absence's length, or zero when none match. start and stop only bound the repository
        /// query. Guid.Parse throws FormatException for an id that is not a Guid.
        /// </summary>
        public bool isEmployeeOnAbcence(string idEmployee, DateTime date, out TimeSpan timeOfAbsenceBlock, DateTime start, DateTime stop, bool isento)
        {
            DateTime starttmp = start;
            DateTime stoptmp = stop;
            timeOfAbsenceBlock = new TimeSpan(0, 0, 0);

            // Of the absences returned for the start to stop range, only those whose
            // DateOfProccess falls on date's calendar day are kept.
            List<AbsenceWithReasonDto> absences = _logic.AbsenceRepository.GetAbsencesWithReasonListDto(new List<Guid>() { Guid.Parse(idEmployee) }, starttmp, stoptmp, null)
                  .Where(x => x.Absence.DateOfProccess.Date == date.Date).ToList();
            

            if (absences != null && absences.Count > 0)
            {
                if (absences.Count == 0) return false;
                else
                {
                    bool verify = false;
                    for (int i = 0; i < absences.Count; i++)
                    {
                        // Absences whose reason is a system fault never count.
                        if (!DomainLogicHelper.IsSystemFault(absences[i].Reason.IdReasons))
                        {
                            starttmp = absences[i].Absence.StartDate;
                            stoptmp = absences[i].Absence.EndDate;
                            // The comparison uses the full date and time of date. For example, an
                            // absence from 14:00 to 18:00 matches a date at 15:30 and yields 4
                            // hours, but does not match the same day at 00:00.
                            if (date >= starttmp && date <= stoptmp)
                            {
                                // When several absences match, the last one in the list sets the
                                // duration.
                                timeOfAbsenceBlock = stoptmp.Subtract(starttmp);
                                verify = true;
                            }
                        }
                    }
                    return verify;
                }

            }
            return false;
        }
       
        /// <summary>
        /// Rebuilds all nine status lists from scratch at the current time and passes them to
        /// addStatisticsToDB. Operations survives across calls, and each run removes the operations
        /// that are already due. Any exception stops the run and is logged; the finish line is
        /// logged either way.
        /// </summary>
        public void calcStatistics()
        {
            try
            {
                AppLog.Log.Info((_logic.UseCloud ? _logic.ClientId + " " : "") + " Start Recalc statistics " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));

                // Operations is created only on the first run and is kept between runs.
                if (Operations == null)
                {
                    Operations = new ArrayList();
                }
                // The lists are replaced, not cleared, so references taken from a previous run
                // keep their old contents.
                EmployeesIN = new ArrayList();
                EmployeesLATE = new ArrayList();
                EmployeesONBREAK = new ArrayList();
                EmployeesLATEOUT = new ArrayList();
                EmployeesFAULTS = new ArrayList();
                EmployeesEXTRAHOURS = new ArrayList();
                EmployeesVACANCIES = new ArrayList();
                EmployeesABCENSES = new ArrayList();
                EmployeesOthers = new ArrayList();
                // This instant is the cut-off for consuming operations and for opening and closing
                // entry windows.
                DateToday = DateTime.Now;
                ArrayList schedulesContinued = new ArrayList();
                ArrayList notStartedSchedulesCoreId = new ArrayList();
                #region verificar horarios todo o dia

                DaysInformation newDay = LoadDayInformation(DateToday);

                // - Adicionar as novas operações apanhadas no dia de hoje à lista
                //de operações
                AddNewOperations(newDay);

                // Sorted ascending, because the loop below stops at the first operation that is
                // not yet due and leaves everything after it.
                Operations.Sort(new track.application.Logic.Objects.OperationComparer(track.application.Logic.Objects.SortDirection.Asc));
                if (Operations.Count != 0)
                {
                    CoreOperations oper = (CoreOperations)Operations[0];
                    // Consumes each operation whose time has already passed. A consumed CAPS_ON
                    // operation records its schedule id, and the loop ends when the list runs
                    // empty.
                    while (DateToday > oper.OperationTime)
                    {
                        if (oper.OperationType == (int)EnumOperationType.CAPS_ON)
                        {
                            schedulesContinued.Add(oper.IdCoreSchedule);
                        }
                        Operations.Remove(Operations[0]);
                        //Ver se ainda ha operações

                        if (Operations.Count <= 0)
                            break;

                        oper = (CoreOperations)Operations[0];
                    }
                    // The operations left are still in the future; a CAPS_OFF among them marks its
                    // schedule as not started, and LoadEmployeesInfoBasedOnTheLastMovs then drops
                    // that schedule.
                    for (int oi = 0; oi < Operations.Count; oi++)
                    {
                        oper = (CoreOperations)Operations[oi];
                        if (oper.OperationType == (int)EnumOperationType.CAPS_OFF)
                        {
                            notStartedSchedulesCoreId.Add(oper.IdCoreSchedule);
                        }
                    }
                }

                // Vacations, absences and faults come straight from the day's information; the
                // pruning below decides which of them survive.
                EmployeesVACANCIES.AddRange(newDay.EmployeesOnVacations);
                EmployeesABCENSES.AddRange(newDay.EmployeesOnAbsences);
                EmployeesFAULTS.AddRange(newDay.EmployeesFault);
                //a pessoa coreschedule tem lista de funcionários

                ArrayList schedulesUnfinished = new ArrayList();
                schedulesUnfinished.AddRange(newDay.CoreSchedules);
                ArrayList tmpSchedulesUnfinished = new ArrayList();
                tmpSchedulesUnfinished.AddRange(schedulesUnfinished);
                // Iterate a copy, because schedules are removed from schedulesUnfinished inside
                // the loop.
                foreach (CoreSchedules cs in tmpSchedulesUnfinished)
                {
                    if (cs.ScheduleDto != null && cs.ScheduleDto.Isento) // todo o dia
                    {
                        // Isento schedules dated before today skip the check below, so they stay
                        // in schedulesUnfinished even if they were recorded as continued.
                        if (cs.Date.Date < DateToday.Date)
                        {
                            continue;
                        }
                        // Isento schedules dated after today are marked as not started, so they
                        // are excluded from classification.
                        if (cs.Date.Date > DateToday.Date) //tem que entrar amanha ou mais tarde
                        {
                            notStartedSchedulesCoreId.Add(cs.Id);
                        }

                    }

                    // Schedules with a CAPS_ON operation already due are left out of the schedules
                    // that get classified.
                    foreach (int id in schedulesContinued)
                    {
                        if (cs.Id == id)
                        {
                            schedulesUnfinished.Remove(cs);
                            break;
                        }
                    }
                }
                // C# cannot pass properties by ref, so the lists go through locals and are
                // assigned back afterwards.
                ArrayList employeesIN = EmployeesIN;
                ArrayList employeesLATE = EmployeesLATE;
                ArrayList employeesLATEOUT = EmployeesLATEOUT;
                ArrayList employeesONBREAK = EmployeesONBREAK;
                ArrayList employeesFAULTS = EmployeesFAULTS;
                ArrayList employeesVACANCIES = EmployeesVACANCIES;
                ArrayList employeesABCENSES = EmployeesABCENSES;
                ArrayList employeesEXTRAHOURS = EmployeesEXTRAHOURS;
                ArrayList employeesOthers = EmployeesOthers;

                LoadEmployeesInfoBasedOnTheLastMovs(schedulesUnfinished, notStartedSchedulesCoreId, DateToday,
                                 ref employeesIN, ref employeesLATE, ref employeesLATEOUT, ref employeesONBREAK, ref employeesFAULTS
                    , ref employeesVACANCIES, ref employeesABCENSES, ref employeesEXTRAHOURS, ref employeesOthers);

                EmployeesIN = employeesIN;
                EmployeesLATE = employeesLATE;
                EmployeesLATEOUT = employeesLATEOUT;
                EmployeesONBREAK = employeesONBREAK;
                EmployeesFAULTS = employeesFAULTS;
                EmployeesVACANCIES = employeesVACANCIES;
                EmployeesABCENSES = employeesABCENSES;
                EmployeesEXTRAHOURS = employeesEXTRAHOURS;
                EmployeesOthers = employeesOthers;

                // Precedence pruning. Each loop removes its employees from lower-priority lists in
                // the order IN, ONBREAK, EXTRAHOURS, VACANCIES, ABSENCES, FAULTS, LATE, LATEOUT,
                // and Others loses anyone found in another list. IN does not remove from LATE, so
                // a late arrival stays in both. For example, an employee in IN, LATE and FAULTS
                // ends in IN and LATE.
                foreach (string id in EmployeesIN)
                {
                    if (EmployeesLATEOUT.Contains(id))
                    {
                        EmployeesLATEOUT.Remove(id);
                    }
                    if (EmployeesONBREAK.Contains(id))
                    {
                        EmployeesONBREAK.Remove(id);
                    }
                    if (EmployeesFAULTS.Contains(id))
                    {
                        EmployeesFAULTS.Remove(id);
                    }
                    if (EmployeesVACANCIES.Contains(id))
                    {
                        EmployeesVACANCIES.Remove(id);
                    }
                    if (EmployeesABCENSES.Contains(id))
                    {
                        EmployeesABCENSES.Remove(id);
                    }
                    if (EmployeesEXTRAHOURS.Contains(id))
                    {
                        EmployeesEXTRAHOURS.Remove(id);
                    }
                    if (EmployeesOthers.Contains(id))
                    {
                        EmployeesOthers.Remove(id);
                    }
                }
                // Like IN, ONBREAK leaves LATE untouched.
                foreach (string id in EmployeesONBREAK)
                {
                    if (EmployeesLATEOUT.Contains(id))
                    {
                        EmployeesLATEOUT.Remove(id);
                    }

                    if (EmployeesFAULTS.Contains(id))
                    {
                        EmployeesFAULTS.Remove(id);
                    }
                    if (EmployeesVACANCIES.Contains(id))
                    {
                        EmployeesVACANCIES.Remove(id);
                    }
                    if (EmployeesABCENSES.Contains(id))
                    {
                        EmployeesABCENSES.Remove(id);
                    }
                    if (EmployeesEXTRAHOURS.Contains(id))
                    {
                        EmployeesEXTRAHOURS.Remove(id);
                    }
                    if (EmployeesOthers.Contains(id))
                    {
                        EmployeesOthers.Remove(id);
                    }
                }
                // Extra hours outrank vacations, absences and faults but do not touch LATE.
                foreach (string id in EmployeesEXTRAHOURS)
                {
                    if (EmployeesLATEOUT.Contains(id))
                    {
                        EmployeesLATEOUT.Remove(id);
                    }

                    if (EmployeesFAULTS.Contains(id))
                    {
                        EmployeesFAULTS.Remove(id);
                    }
                    if (EmployeesVACANCIES.Contains(id))
                    {
                        EmployeesVACANCIES.Remove(id);
                    }
                    if (EmployeesABCENSES.Contains(id))
                    {
                        EmployeesABCENSES.Remove(id);
                    }
                    if (EmployeesOthers.Contains(id))
                    {
                        EmployeesOthers.Remove(id);
                    }
                }
                // A vacation outranks absence, fault, lateness and Others.
                foreach (string a in EmployeesVACANCIES)
                {
                    if (EmployeesLATE.Contains(a))
                    {
                        EmployeesLATE.Remove(a);
                    }
                    if (EmployeesLATEOUT.Contains(a))
                    {
                        EmployeesLATEOUT.Remove(a);
                    }
                    if (EmployeesFAULTS.Contains(a))
                    {
                        EmployeesFAULTS.Remove(a);
                    }
                    if (EmployeesABCENSES.Contains(a))
                    {
                        EmployeesABCENSES.Remove(a);
                    }
                    if (EmployeesOthers.Contains(a))
                    {
                        EmployeesOthers.Remove(a);
                    }
                }
                // An absence outranks fault, lateness and Others.
                foreach (string a in EmployeesABCENSES)
                {
                    if (EmployeesLATE.Contains(a))
                    {
                        EmployeesLATE.Remove(a);
                    }
                    if (EmployeesLATEOUT.Contains(a))
                    {
                        EmployeesLATEOUT.Remove(a);
                    }
                    if (EmployeesFAULTS.Contains(a))
                    {
                        EmployeesFAULTS.Remove(a);
                    }
                    if (EmployeesOthers.Contains(a))
                    {
                        EmployeesOthers.Remove(a);
                    }
                }
                // A fault removes both lateness lists and Others.
                foreach (string id in EmployeesFAULTS)
                {
                    if (EmployeesLATE.Contains(id))
                    {
                        EmployeesLATE.Remove(id);
                    }

                    if (EmployeesLATEOUT.Contains(id))
                    {
                        EmployeesLATEOUT.Remove(id);
                    }
                    if (EmployeesOthers.Contains(id))
                    {
                        EmployeesOthers.Remove(id);
                    }

                }
                // LATE outranks LATEOUT.
                foreach (string id in EmployeesLATE)
                {
                    if (EmployeesLATEOUT.Contains(id))
                    {
                        EmployeesLATEOUT.Remove(id);
                    }
                    if (EmployeesOthers.Contains(id))
                    {
                        EmployeesOthers.Remove(id);
                    }
                }
                // Anyone still in LATEOUT leaves Others, so Others ends up holding only employees
                // in no other list.
                foreach (string id in EmployeesLATEOUT)
                {
                    if (EmployeesOthers.Contains(id))
                    {
                        EmployeesOthers.Remove(id);
                    }
                }
                #endregion

                string metainfo = string.Empty;
                // metainfo is passed as an empty string.
                addStatisticsToDB(EmployeesIN, EmployeesLATE, EmployeesLATEOUT, EmployeesFAULTS, EmployeesONBREAK, EmployeesVACANCIES, EmployeesABCENSES, EmployeesEXTRAHOURS, metainfo, EmployeesOthers);

            }
            catch (Exception err)
            {
                AppLog.Log.Error("", err);
            }
            finally
            {
                AppLog.Log.Info((_logic.UseCloud ? _logic.ClientId : "") + " Finish Recalc statistics " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            }
        }

        /// <summary>
        /// Appends every operation of each schedule in newDay to the shared Operations list;
        /// schedules whose Operations is null are skipped. Operations must already exist, which
        /// calcStatistics ensures before calling this.
        /// </summary>
        public void AddNewOperations(DaysInformation newDay)
        {
            //foreach new days in the DaysInformation - iterate all CoreSchedules
            for (int i = 0; i < newDay.CoreSchedules.Count; i++)
            {
                CoreSchedules cs = (CoreSchedules)newDay.CoreSchedules[i];
                if (cs.Operations != null)
                {
                    //Add all operations from CoreSchedules to the operation list.
                    Operations.AddRange(cs.Operations);
                }
            }
        }

        /// <summary>
        /// Get holidays from the worresume, if the value doesn't exist the verify all the holidays
        /// </summary>
        /// <param name="drWorkResume"></param>
        /// <param name="date"></param>
        /// <param name="idEmployee"></param>
        /// <returns></returns>
        public bool GetHolidayFromWorkResume(DataRow drWorkResume, DateTime date, string idEmployee)
        {

            // Cached answer: when the row's isHoliday value parses as a bool, it is returned
            // without checking holidays. A database null in that column does not parse.
            if (drWorkResume != null && bool.TryParse(drWorkResume["isHoliday"].ToString(), out bool holiday))
            {
                return holiday;
            }

            // With no cached value, holidays are checked. If a row exists, the result is written
            // to its work resume, found by idWorkResume, so the next call returns it from the
            // cache. With no row, or no resume found, nothing is stored.
            bool IsHoliday = VerifyHolidays(date, idEmployee);
            if (drWorkResume != null)
            {
                var resume = _logic.CrudService.Get<WorkResumeDto>(Guid.Parse(drWorkResume["idWorkResume"].ToString()));
                if (resume != null)
                {
                    resume.IsHoliday = IsHoliday;
                    _logic.CrudService.Update(resume);
                }
            }
            return IsHoliday;

        }

        /// <summary>
        /// Verify if the date is a holiday
        /// </summary>
        /// <param name="date"></param>
        /// <param name="idEmployee"></param>
        /// <returns></returns>
        public bool VerifyHolidays(DateTime date, string idEmployee)
        {
            // Guid.Parse throws FormatException for an id that is not a Guid; only the isHoliday
            // part of the result is returned.
            return VerifyHolidaysWithHalfDay(date, Guid.Parse(idEmployee)).Item1;
        }

        /// <summary>
        /// Verify if the date is a holiday
        /// </summary>
        /// <param name="date"></param>
        /// <param name="idEmployees"></param>
        /// <returns></returns>
        public bool VerifyHolidays(DateTime date, Guid idEmployees)
        {
            // Returns only the isHoliday part of the result.
            return VerifyHolidaysWithHalfDay(date, idEmployees).Item1;
        }
        /// <summary>
        /// Verify if the date is a holiday
        /// </summary>
        /// <param name="date"></param>
        /// <param name="idEmployees"></param>
        /// <returns></returns>
        public (bool isHoliday, bool halfDay) VerifyHolidaysWithHalfDay(DateTime date, Guid idEmployees)
        {
            // Returns whether date is a holiday for the employee and whether it is a half day. The
            // global IgnoreHolidays setting is replaced by the employee's own setting when the
            // employee is found, and the default city AppIdentifiers.idCity is replaced by the
            // employee's work city when one exists. Any exception is logged and gives (false,
            // false).
            try
            {
                bool? ignoreHoliday = _logic.Parameters.ParametersDto.IgnoreHolidays;
                Guid idCity = AppIdentifiers.idCity;
                //Verificar se e afferido pelos feriados
                var employee = _logic.AuxiliarTables.Employees.FirstOrDefault(emp => emp.IdEmployees == idEmployees);
                if (employee != null)
                {
                    ignoreHoliday = employee.IgnoreHolidays;
                    // ve a tabela de cidades
                    var employeeWorkCity = _logic.AuxiliarTables.EmployeeWorkCities
                        .FirstOrDefault(empC => empC.IdEmployee == idEmployees);
                    if (employeeWorkCity != null)
                    {
                        idCity = employeeWorkCity.IdCity;
                    }
                }

                // If the chosen setting is null, .Value throws, and the catch below turns that
                // into (false, false).
                if (!ignoreHoliday.Value)
                {
                    //Verificar se tem algum feriado nesta data
                    //Check if there is a holiday on that day
                    // Tabela de Feriados
                    // não tenho nada a ver com o idemployee. Só quero saber quais os feriados que existem (um ou mais) no dia da validação dos registos de ponto (date)
                    var holidaysCurrentDay = _logic.AuxiliarTables.Holidays
                            .Where(hol => hol.Date.Month == date.Month
                                        && hol.Date.Day == date.Day)
                            .ToList();

                    // Holidays are matched by month and day only, so a holiday applies in every
                    // year. It counts when its city is the default AppIdentifiers.idCity, which
                    // applies whatever the employee's city, or the employee's work city. The first
                    // match decides, and its HalfDay flag is returned.
                    foreach (var holiday in holidaysCurrentDay)
                    {
                        // Em que dia/dias calhou um feriado (holiday.Date)
                        // Qual a cidade desse feriado (holiday.HolidayCity)
                        // E na tabela de feriados, vou verificar se existe na tabela dos employees, qual é a cidade onde ele trabalha (id city)
                        // Se a cidado feriado holidayCity, for a cidade onde trabalha idcity, como é que sabemos qual a cidade onde trabalha?
                        // (tabela EmployeesWorkLocation)
                        if (holiday.HolidayCity == AppIdentifiers.idCity || holiday.HolidayCity == idCity)
                        {
                            return (true, holiday.HalfDay);
                        }
                    }
                }
            }
            catch (Exception error)
            {
                AppLog.Log.Error("", error);
            }
            // Reached when holidays are ignored, nothing matches, or an exception was caught.
            return (false, false);

        }

        /// <summary>
        /// Pairs an ErrorType with its message text.
        /// </summary>
        private class DurationValidationResult
        {
            public ErrorType ErrorType { get; set; }
            public string ErrorMessage { get; set; }
        }
    }
}
