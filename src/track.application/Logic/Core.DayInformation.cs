/*
 * Builds the working picture of one day and keeps two stored summaries. LoadDayInformation checks
 * holidays, gathers vacation and absence employee ids, and passes the date's profile-schedule
 * pairs to LoadDateSchedulesInfo. That method groups employees into CoreSchedules with timed
 * CoreOperations and moves anyone with an approved schedule change for the day to the target
 * schedule; the day's employee list is then flattened from those groups. GetTotalHourPackage
 * returns an employee's monthly hour-package balance, either read from a stored row or computed
 * from last month's capped carry-over plus approved entries and then stored. addStatisticsToDB
 * upserts one statistics row for the current day, and idCoreSchedulesCount is shared state
 * incremented for each new CoreSchedules.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using track.application.Dtos.Helpers;
using track.application.Helpers;
using track.application.Interfaces;
using track.application.Models;
using track.domain;
using track.domain.Constants;
using track.domain.Entities;
using track.infrastructure.logging;

namespace track.application.Logic
{
    public partial class Core
    {
        //dados
        public ArrayList Operations { get; set; }
        public DateTime DateToday { get; set; }
        /// <summary>
        /// These per-category lists share their names with the parameters of addStatisticsToDB, and
        /// inside that method the parameters shadow them, so it never reads these properties.
        /// </summary>
        public ArrayList EmployeesIN { get; set; }
        public ArrayList EmployeesLATE { get; set; }
        public ArrayList EmployeesLATEOUT { get; set; }
        public ArrayList EmployeesFAULTS { get; set; }
        public ArrayList EmployeesONBREAK { get; set; }
        public ArrayList EmployeesEXTRAHOURS { get; set; }
        public ArrayList EmployeesOthers { get; set; }
        public ArrayList EmployeesVACANCIES { get; set; }
        public ArrayList EmployeesABCENSES { get; set; }

        /// <summary>
        /// Returns the hour-package balance in minutes for the month that contains date. If a
        /// stored row already covers that month, its Balance is returned as is: no limit is applied
        /// and the resume list is ignored. Otherwise the balance is computed, clamped and stored,
        /// so the next call for the month reads it back. Each limit is off when zero (the negative
        /// ones when zero or above). On an exception the error is logged and whatever totalMinutes
        /// held is returned, which is 0 if the failure came before the computation.
        /// </summary>
        private int GetTotalHourPackage(EmployeeDto employee, DateTime date, List<HourPackageResumeDto> hourPackageResumeMonthList, int hourPackageMaxMonthMinutes, int hourPackageMaxMonthPass, int hourPackageMaxQuarterPass, int hourPackageMaxMonthMinutesNegative, int hourPackageMaxYearMinutes, int hourPackageYearTransitionMinutes, int hourPackageMaxYearMinutesNegative)
        {
            int totalMinutes = 0;

            try
            {
                // Rows are fetched by employee only; the month is selected in memory below.
                List<HourPackageDto> hourPackageTableList = _logic.CrudService.GetByFilter<HourPackageDto>(CrudFilter.In("IdEmployee", new List<Guid> { employee.IdEmployees }));
                // Descending date order makes each FirstOrDefault window check below pick the
                // latest row inside its window.
                hourPackageTableList = hourPackageTableList.OrderBy(x => x.IdEmployee).ThenByDescending(x => x.Date).ToList();

                DateTime firstDay;
                DateTime lastDay;

                //VERIFICAR EXISTENCIA NA TABELA GUARDA
                firstDay = new DateTime(date.Year, date.Month, 1);
                // This is the last second of the month: for 15 March, firstDay is 1 March 00:00:00
                // and lastDay is 31 March 23:59:59.
                lastDay = firstDay.AddMonths(1).AddSeconds(-1);

                var employeeHoursOnTableForSelectedMonth = hourPackageTableList.FirstOrDefault(x => firstDay <= x.Date && x.Date <= lastDay);

                if (employeeHoursOnTableForSelectedMonth != null)
                {
                    totalMinutes = (int)employeeHoursOnTableForSelectedMonth.Balance;
                }
                else
                {
                    //Calculate
                    int balanceLastMonth = 0;

                    var dateLastMonth = date.AddMonths(-1);

                    DateTime firstDayLastMonth = new DateTime(dateLastMonth.Year, dateLastMonth.Month, 1);
                    // This window runs from the first day of the previous month to the end of the
                    // selected month; since the selected month had no row, any match here falls in
                    // the previous month.
                    DateTime lastDayLastMonth = firstDay.AddMonths(1).AddSeconds(-1);

                    var employeeHoursOnTableForLastMonth = hourPackageTableList.FirstOrDefault(x => firstDayLastMonth <= x.Date && x.Date <= lastDayLastMonth);

                    // Without a previous-month row the carry-over stays 0, so the balance comes
                    // only from this month's entries.
                    if (employeeHoursOnTableForLastMonth != null)
                    {
                        balanceLastMonth = (int)employeeHoursOnTableForLastMonth.Balance;

                        // Carry-over limits only cut positive balances, so a negative carry-over
                        // passes through unchanged. They run in the order quarter, month, year
                        // transition, and the lowest active limit wins. Example: a carry-over of
                        // 600 in April, with a quarter limit of 480 and a month limit of 300,
                        // becomes 480 and then 300.
                        if (hourPackageMaxQuarterPass > 0)
                        {
                            // January, April, July and October are the months where the quarter
                            // limit applies.
                            if (date.Month == 1 || date.Month == 4 || date.Month == 7 || date.Month == 10)
                            {
                                if (balanceLastMonth > hourPackageMaxQuarterPass && hourPackageMaxQuarterPass > 0)
                                {
                                    balanceLastMonth = hourPackageMaxQuarterPass;
                                }
                            }
                        }

                        if (balanceLastMonth > hourPackageMaxMonthPass && hourPackageMaxMonthPass > 0)
                        {
                            balanceLastMonth = hourPackageMaxMonthPass;
                        }

                        // In January the year-transition limit applies as well: for example, a
                        // carry-over of 300 with a limit of 120 becomes 120.
                        if (date.Month == 1 && balanceLastMonth > hourPackageYearTransitionMinutes && hourPackageYearTransitionMinutes > 0)
                        {
                            balanceLastMonth = hourPackageYearTransitionMinutes;
                        }
                    }

                    // Counts only approved, employee-justified entries of the package-hours type,
                    // taking TotalManual when Manual is set and Total otherwise. The list is used
                    // as passed, with no date filter here, so which month's entries count is
                    // decided by the caller.
                    totalMinutes = hourPackageResumeMonthList.Where(x => x.Approved && x.IdTypeHourPackageReal == AppIdentifiers.idTypeHoursPackageRealPackageHours && x.JustificationByEmployee).Sum(x => (x.Manual ? (int)x.TotalManual : (int)x.Total));


                    totalMinutes = totalMinutes + balanceLastMonth;

                    // The month bounds and then the year bounds are applied to the sum. Example:
                    // entries of 90 plus a carry-over of 300 give 390; a monthly maximum of 360
                    // makes it 360, and a yearly maximum of 200 would then lower it to 200.
                    if (totalMinutes > hourPackageMaxMonthMinutes && hourPackageMaxMonthMinutes > 0)
                    {
                        totalMinutes = hourPackageMaxMonthMinutes;
                    }

                    if (totalMinutes < hourPackageMaxMonthMinutesNegative && hourPackageMaxMonthMinutesNegative < 0)
                    {
                        totalMinutes = hourPackageMaxMonthMinutesNegative;
                    }

                    if (totalMinutes > hourPackageMaxYearMinutes && hourPackageMaxYearMinutes > 0)
                    {
                        totalMinutes = hourPackageMaxYearMinutes;
                    }

                    if (totalMinutes < hourPackageMaxYearMinutesNegative && hourPackageMaxYearMinutesNegative < 0)
                    {
                        totalMinutes = hourPackageMaxYearMinutesNegative;
                    }


                    // The new row is dated to the first of the month, so the window check above
                    // finds it on later calls.
                    employeeHoursOnTableForSelectedMonth = new HourPackageDto()
                    {
                        IdEmployee = employee.IdEmployees,
                        Date = firstDay,
                        Month = date.Month,
                        Year = date.Year,
                        Balance = totalMinutes

                    };
                    // Once stored, this value is final for the month: later calls return it even
                    // if the resume entries or the limits change.
                    _logic.CrudService.Add(employeeHoursOnTableForSelectedMonth);

                }
            }
            catch (Exception ex)
            {
                // The error is logged with an empty message, and the method still returns a number
                // instead of throwing.
                AppLog.Log.Error("", ex);
            }

            return totalMinutes;
        }

        /// <summary>
        /// Finds the employee by id and forwards it, with its parameters from
        /// GetEmployeeParametersDto, to UpdateHoursPackageTable. Guid.Parse throws FormatException
        /// for a string that is not a GUID, and it is parsed again for each employee compared. If
        /// no employee matches, null is forwarded.
        /// </summary>
        public void updateHoursPackageTable(string idEmployee, DateTime date)
        {
            var employee = _logic.AuxiliarTables.Employees.FirstOrDefault(x => x.IdEmployees == Guid.Parse(idEmployee));

            UpdateHoursPackageTable(employee, date, GetEmployeeParametersDto(employee));
        }

        /*------INFORMAÇÕES GERAIS------*/

        /// <summary>
        /// CARREGAR A INFORMAÇÃO BASE PARA AQUELE DIA
        /// </summary>
        public DaysInformation LoadDayInformation(DateTime date)
        {
            var res = new DaysInformation(date);

            //HOLIDAYS
            res.HolidaysList = _logic.AuxiliarTables.Holidays
                .Where(x => x.Day == date.Day && x.Month == date.Month && (x.Year == date.Year || x.Fixed))
                .ToList();

            // A holiday matches on day and month, and also on year unless it is Fixed, so a Fixed
            // entry recurs every year. On a matching holiday, unless IgnoreHolidays is set, the
            // method returns with only HolidaysList filled, so no vacation, absence or schedule
            // data is loaded.
            if (res.HolidaysList.Count == 0 || _logic.Parameters.ParametersDto.IgnoreHolidays)//NÃO É DIA DE FERIADO
            {
                // Every employee in the auxiliary table is queried, and each lookup below covers
                // only this one day (date to date).
                List<Guid> employeesIds = _logic.AuxiliarTables.Employees.Select(x => x.IdEmployees).ToList();

                //VACATION
                var vacationList = _logic.VacationRepository.GetVacationListDto(employeesIds, date, date, 1);
                // If the repository returns null, EmployeesOnVacations keeps whatever the
                // DaysInformation constructor gave it.
                if (vacationList != null)
                {
                    var res1 = new ArrayList();

                    foreach (var v in vacationList)
                    {
                        // Contains keeps each id once even when several rows name the same
                        // employee; because the check is a linear scan, the cost grows with the
                        // square of the row count.
                        if (!res1.Contains(
                            v.IdEmployees.ToString()))
                        {
                            res1.Add(
                                v.IdEmployees.ToString());
                        }
                    }

                    res.EmployeesOnVacations = res1;
                }

                //ABSENCE
                var absenceWithReasonList = _logic.AbsenceRepository.GetAbsencesWithReasonListDto(employeesIds, date, date, null, 0, 1, false);
                if (absenceWithReasonList != null)
                {
                    var resAbs = new ArrayList();
                    var resFault = new ArrayList();

                    foreach (var a in absenceWithReasonList)
                    {
                        // Absences whose reason IsSystemFault marks as a fault go to
                        // EmployeesFault, and all others go to EmployeesOnAbsences. Both lists
                        // hold unique ids as strings, while the schedule employee lists below hold
                        // Guids.
                        if (!DomainLogicHelper.IsSystemFault(a.Reason.IdReasons, false))
                        {
                            string IdEmpString = a.Absence.IdEmployees.ToString();
                            if (!resAbs.Contains(IdEmpString))
                            {
                                resAbs.Add(IdEmpString);
                            }
                        }
                        else
                        {
                            string IdEmpString = a.Absence.IdEmployees.ToString();
                            if (!resFault.Contains(IdEmpString))
                            {
                                resFault.Add(IdEmpString);
                            }
                        }
                    }

                    res.EmployeesOnAbsences = resAbs;
                    res.EmployeesFault = resFault;
                }

                //PROFILES WITH SCHEDULE NORMAL BY DATE
                var dateIdSchedules = _logic.ScheduleRepository.GetDateIdSchedules(date);

                // With no schedules for the date, CoreSchedules stays as constructed and Employees
                // is built from it.
                if (dateIdSchedules != null && dateIdSchedules.Count > 0)
                {
                    res = LoadDateSchedulesInfo(dateIdSchedules, res, date);
                }

                // Employees comes from the schedule groups, so it reflects the removals and
                // schedule moves done in LoadDateSchedulesInfo.
                res.Employees = LoadAllEmployeesOnSchedules(res.CoreSchedules);
            }

            return res;

        }

        /// <summary>
        /// Concatenates the Employees of every CoreSchedules in order. An employee present in two
        /// groups appears twice, since nothing removes duplicates.
        /// </summary>
        private ArrayList LoadAllEmployeesOnSchedules(ArrayList coreSchedules)
        {
            var res = new ArrayList();

            for (var i = 0; i < coreSchedules.Count; i++)
            {
                var c = (CoreSchedules)coreSchedules[i];
                res.AddRange(c.Employees);
            }

            return res;
        }

        /// <summary>
        /// Adds a CoreSchedules for each profile-schedule pair that still has employees, then
        /// places the employees who have an approved schedule change. The first loop skips
        /// AppIdentifiers.idSchedules and moves changed employees into unscheduledEmployees, keyed
        /// by the schedule they change to. The second loop appends each such list to an existing
        /// group with that schedule id, or creates a new group. It changes and returns the same
        /// res.
        /// </summary>
        public DaysInformation LoadDateSchedulesInfo(List<ProfileScheduleForDateDto> dateSchedulesProfiles, DaysInformation res, DateTime data)
        {
            // Maps each target schedule id to an ArrayList of employee Guids collected across all
            // profiles.
            var unscheduledEmployees = new Hashtable();

            for (var i = 0; i < dateSchedulesProfiles.Count; i++)
            {
                var idSchedule = dateSchedulesProfiles[i].IdSchedule;

                //if scheduleChanged, change employees cards

                if (idSchedule != AppIdentifiers.idSchedules) //IGNORAR SE FOR O GT MODELO
                {
                    // This is always false here and is only passed on as the isYesterday argument.
                    var isYesterday = false;

                    var idProfile = dateSchedulesProfiles[i].IdProfile;
                    var employeesListByProfile = _logic.ProfileRepository.GetEmployeeIdsByProfile(idProfile, data);

                    if (employeesListByProfile != null && employeesListByProfile.Count > 0)
                    {
                        var employeesOnSchedule = RemoveEmployeesOnAbsencesOrOnVacations(employeesListByProfile, res.Date, isYesterday);

                        // The loop walks a clone because it removes entries from
                        // employeesOnSchedule; removing from the list being indexed would skip the
                        // element after each removal.
                        var employeesListCopy = (ArrayList)employeesOnSchedule.Clone();

                        for (var j = 0; j < employeesListCopy.Count; j++)
                        {
                            // Entries must be boxed Guids; any other element type makes this cast
                            // throw InvalidCastException.
                            var idEmployee = (Guid)employeesListCopy[j];

                            // Only approved changes for this employee dated within res.Date's day
                            // count. When there are several, the one with the highest
                            // IdSchedulesChange is taken.
                            var scheduleChangeList = _logic.CrudService.GetByFilters<ScheduleChangeDto>(new[]
                            {
                                CrudFilter.Equal("IdEmployee", idEmployee),
                                CrudFilter.Between("Date", res.Date.Date, AppConstants.GetEndDay(res.Date)),
                                CrudFilter.Equal("Status", (int)SchedulesChangeStatusEnum.Approved)
                            }).OrderByDescending(x => x.IdSchedulesChange).ToList();

                            if (scheduleChangeList != null && scheduleChangeList.Count > 0)
                            {
                                employeesOnSchedule.Remove(employeesListCopy[j]);

                                var idScheduleAfter = scheduleChangeList[0].IdScheduleAfter;

                                // Hashtable returns null for a missing key, which starts a new
                                // list; otherwise the employee is appended to the existing list.
                                if (unscheduledEmployees[idScheduleAfter] == null)
                                {
                                    var lista = new ArrayList() { idEmployee };
                                    unscheduledEmployees.Add(idScheduleAfter, lista);
                                }
                                else
                                {
                                    var lista = (ArrayList)unscheduledEmployees[idScheduleAfter];
                                    lista.Add(idEmployee);
                                    unscheduledEmployees[idScheduleAfter] = lista;
                                }
                            }
                        }

                        if (employeesOnSchedule.Count > 0)
                        {
                            // The shared counter gives this group a new id, which its operations
                            // also carry, so ids stay distinct across calls on the same Core.
                            idCoreSchedulesCount++;
                            var core = new CoreSchedules(idCoreSchedulesCount, res.Date, idSchedule.ToString(), employeesOnSchedule);
                            var scheduleDto = _logic.CrudService.Get<ScheduleDto>(idSchedule);

                            // If the schedule is not found, the group is still added, but without
                            // a ScheduleDto, breaks or operations.
                            if (scheduleDto != null)
                            {
                                core.ScheduleDto = scheduleDto;

                                var breaks = _logic.CrudService.GetByColumn<BreakDto>(idSchedule, "IdSchedules").OrderBy(b => b.ExitHour).ToList();
                                core.BreaksDtoList = breaks;

                                var operations = new ArrayList();

                                // For an Isento schedule, Operations is set to an empty list.
                                if (!scheduleDto.Isento)
                                {
                                    // Six timed operations are built on res.Date, added in this
                                    // fixed order and not sorted by time. Example: entry 09:00,
                                    // StartEntryHour 00:30 and StopEntryHour 00:15 give an alarmed
                                    // entry at 09:00, PossibilityEntry at 08:30 and EveryoneEntry
                                    // at 09:15; the last one carries the employee list.
                                    var entryHour = scheduleDto.EntryHour;
                                    var entryDateTime = new DateTime(res.Date.Year, res.Date.Month, res.Date.Day, entryHour.Hour, entryHour.Minute, entryHour.Second);
                                    var core1 = new CoreOperations(entryDateTime, (int)OperationsEnumeration.ScheduleEntry, idCoreSchedulesCount) { Alarm = true };
                                    operations.Add(core1);


                                    var startEntryHour = scheduleDto.StartEntryHour;

                                    var onHourDateTime = entryDateTime;
                                    onHourDateTime = onHourDateTime.AddHours(-startEntryHour.Hour);
                                    onHourDateTime = onHourDateTime.AddMinutes(-startEntryHour.Minute);
                                    onHourDateTime = onHourDateTime.AddSeconds(-startEntryHour.Second);
                                    var core2 = new CoreOperations(onHourDateTime, (int)OperationsEnumeration.PossibilityEntry, idCoreSchedulesCount);
                                    operations.Add(core2);

                                    var stopEntryHour = scheduleDto.StopEntryHour;
                                    var onHourEntryDateTime = entryDateTime;
                                    onHourEntryDateTime = onHourEntryDateTime.AddHours(stopEntryHour.Hour);
                                    onHourEntryDateTime = onHourEntryDateTime.AddMinutes(stopEntryHour.Minute);
                                    onHourEntryDateTime = onHourEntryDateTime.AddSeconds(stopEntryHour.Second);
                                    var core3 = new CoreOperations(onHourEntryDateTime, (int)OperationsEnumeration.EveryoneEntry, idCoreSchedulesCount) { Employees = employeesOnSchedule };
                                    operations.Add(core3);

                                    var exitHour = scheduleDto.ExitHour;
                                    // Exit is placed on the same calendar day as entry, with no
                                    // rollover past midnight. With ExitHour 18:00, StartExitHour
                                    // 00:30 and StopExitHour 01:00, operations fall at 18:00 with
                                    // an alarm, at 17:30, and at 19:00 as EveryoneExit.
                                    var exitDateTime = new DateTime(res.Date.Year, res.Date.Month, res.Date.Day, exitHour.Hour, exitHour.Minute, exitHour.Second);
                                    var core4 = new CoreOperations(exitDateTime, (int)OperationsEnumeration.ScheduleEntry, idCoreSchedulesCount) { Alarm = true };

                                    operations.Add(core4);

                                    var startExitHour = scheduleDto.StartExitHour;
                                    var onHourExitDateTime = exitDateTime;
                                    onHourExitDateTime = onHourExitDateTime.AddHours(-startExitHour.Hour);
                                    onHourExitDateTime = onHourExitDateTime.AddMinutes(-startExitHour.Minute);
                                    onHourExitDateTime = onHourExitDateTime.AddSeconds(-startExitHour.Second);
                                    var core5 = new CoreOperations(onHourExitDateTime, (int)OperationsEnumeration.ScheduleEntry, idCoreSchedulesCount);
                                    operations.Add(core5);

                                    var stopExitHour = scheduleDto.StopExitHour;
                                    var onHourExitDateTimeStop = exitDateTime;
                                    onHourExitDateTimeStop = onHourExitDateTimeStop.AddHours(stopExitHour.Hour);
                                    onHourExitDateTimeStop = onHourExitDateTimeStop.AddMinutes(stopExitHour.Minute);
                                    onHourExitDateTimeStop = onHourExitDateTimeStop.AddSeconds(stopExitHour.Second);
                                    var coreStopExit = new CoreOperations(onHourExitDateTimeStop, (int)OperationsEnumeration.EveryoneExit, idCoreSchedulesCount);
                                    operations.Add(coreStopExit);
                                }

                                core.Operations = operations;
                            }


                            res.CoreSchedules.Add(core);
                        }
                    }
                }
            }

            // Second phase: each list of changed employees joins the group whose IdSchedule string
            // equals the target id, or gets a new group built the same way as in the first loop.
            if (unscheduledEmployees.Keys.Count > 0)
            {
                foreach (var scheduleKey in unscheduledEmployees.Keys)
                {
                    var found = false;
                    var key = (Guid)scheduleKey;
                    var employees = (ArrayList)unscheduledEmployees[scheduleKey];

                    foreach (CoreSchedules cs in res.CoreSchedules)
                    {
                        if (cs.IdSchedule == key.ToString())
                        {
                            found = true;
                            cs.Employees.AddRange(employees);
                            // The break stops at the first match, so only one group receives these
                            // employees.
                            break;
                        }
                    }

                    if (!found)
                    {
                        // Each list was created holding at least one employee, so every group
                        // created here is non-empty.
                        idCoreSchedulesCount++;
                        var core = new CoreSchedules(idCoreSchedulesCount, res.Date, key.ToString(), employees);
                        // Here the Hashtable key serves as the schedule id; a missing schedule
                        // again leaves the group without a ScheduleDto or operations.
                        var scheduleDto = _logic.CrudService.Get<ScheduleDto>(key);

                        if (scheduleDto != null)
                        {
                            core.ScheduleDto = scheduleDto;

                            var breaks = _logic.CrudService.GetByColumn<BreakDto>(key, "IdSchedules").OrderBy(b => b.ExitHour).ToList();
                            core.BreaksDtoList = breaks;

                            var operations = new ArrayList();

                            if (!scheduleDto.Isento)
                            {
                                var entryHour = scheduleDto.EntryHour;
                                var entryDateTime = new DateTime(res.Date.Year, res.Date.Month, res.Date.Day, entryHour.Hour, entryHour.Minute, entryHour.Second);
                                var core1 = new CoreOperations(entryDateTime, (int)OperationsEnumeration.ScheduleEntry, idCoreSchedulesCount) { Alarm = true };
                                operations.Add(core1);


                                var startEntryHour = scheduleDto.StartEntryHour;

                                var onHourDateTime = entryDateTime;
                                onHourDateTime = onHourDateTime.AddHours(-startEntryHour.Hour);
                                onHourDateTime = onHourDateTime.AddMinutes(-startEntryHour.Minute);
                                onHourDateTime = onHourDateTime.AddSeconds(-startEntryHour.Second);
                                var core2 = new CoreOperations(onHourDateTime, (int)OperationsEnumeration.PossibilityEntry, idCoreSchedulesCount);
                                operations.Add(core2);

                                var stopEntryHour = scheduleDto.StopEntryHour;
                                var onHourEntryDateTime = entryDateTime;
                                onHourEntryDateTime = onHourEntryDateTime.AddHours(stopEntryHour.Hour);
                                onHourEntryDateTime = onHourEntryDateTime.AddMinutes(stopEntryHour.Minute);
                                onHourEntryDateTime = onHourEntryDateTime.AddSeconds(stopEntryHour.Second);
                                // EveryoneEntry here carries the list of employees who changed
                                // schedule.
                                var core3 = new CoreOperations(onHourEntryDateTime, (int)OperationsEnumeration.EveryoneEntry, idCoreSchedulesCount) { Employees = employees };
                                operations.Add(core3);

                                var exitHour = scheduleDto.ExitHour;
                                var exitDateTime = new DateTime(res.Date.Year, res.Date.Month, res.Date.Day, exitHour.Hour, exitHour.Minute, exitHour.Second);
                                var core4 = new CoreOperations(exitDateTime, (int)OperationsEnumeration.ScheduleEntry, idCoreSchedulesCount) { Alarm = true };

                                operations.Add(core4);

                                var startExitHour = scheduleDto.StartExitHour;
                                var onHourExitDateTime = exitDateTime;
                                onHourExitDateTime = onHourExitDateTime.AddHours(-startExitHour.Hour);
                                onHourExitDateTime = onHourExitDateTime.AddMinutes(-startExitHour.Minute);
                                onHourExitDateTime = onHourExitDateTime.AddSeconds(-startExitHour.Second);
                                var core5 = new CoreOperations(onHourExitDateTime, (int)OperationsEnumeration.ScheduleEntry, idCoreSchedulesCount);
                                operations.Add(core5);

                                var stopExitHour = scheduleDto.StopExitHour;
                                var onHourExitDateTimeStop = exitDateTime;
                                onHourExitDateTimeStop = onHourExitDateTimeStop.AddHours(stopExitHour.Hour);
                                onHourExitDateTimeStop = onHourExitDateTimeStop.AddMinutes(stopExitHour.Minute);
                                onHourExitDateTimeStop = onHourExitDateTimeStop.AddSeconds(stopExitHour.Second);
                                var coreStopExit = new CoreOperations(onHourExitDateTimeStop, (int)OperationsEnumeration.EveryoneExit, idCoreSchedulesCount);
                                operations.Add(coreStopExit);
                            }

                            core.Operations = operations;
                        }

                        res.CoreSchedules.Add(core);
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// CARREGAR A MATRIZ COM AS INFORMAÇÕES ESTATISTICAS (NÚMERO DE PESSOAS NA EMPRESA, FORA, FALTAS, NO TRABALHO, ETC)
        /// </summary>
        public void addStatisticsToDB(ArrayList EmployeesIN, ArrayList EmployeesLATE, ArrayList EmployeesLATEOUT,
                                             ArrayList EmployeesFAULTS, ArrayList EmployeesONBREAK, ArrayList EmployeesVACANCIES,
                                             ArrayList EmployeesABCENSES, ArrayList EmployeesEXTRAHOURS, string strConnectedDevices, ArrayList EmployeesOthers)
        {

            // The lists are turned into strings first, so the insert path and the update path
            // store the same values; strConnectedDevices is stored as passed.
            string strEmployeesIN = StringHelper.PutIdEmployeesOnString(EmployeesIN);
            string strEmployeesLATE = StringHelper.PutIdEmployeesOnString(EmployeesLATE);
            string strEmployeesLATEOUT = StringHelper.PutIdEmployeesOnString(EmployeesLATEOUT);
            string strEmployeesFAULTS = StringHelper.PutIdEmployeesOnString(EmployeesFAULTS);
            string strEmployeesONBREAK = StringHelper.PutIdEmployeesOnString(EmployeesONBREAK);
            string strEmployeesVACANCIES = StringHelper.PutIdEmployeesOnString(EmployeesVACANCIES);
            string strEmployeesABCENSES = StringHelper.PutIdEmployeesOnString(EmployeesABCENSES);
            string strEmployeesEXTRAHOURS = StringHelper.PutIdEmployeesOnString(EmployeesEXTRAHOURS);
            string strEmployeesOthers = StringHelper.PutIdEmployeesOnString(EmployeesOthers);

            // The row is chosen by the machine's current local day, not by DateToday or any date
            // argument, so a call just after midnight starts a new row.
            DateTime today = DateTime.Now;
            DateTime beg = new DateTime(today.Year, today.Month, today.Day, 0, 0, 0);
            DateTime end = new DateTime(today.Year, today.Month, today.Day, 23, 59, 59);

            var statisticList = _logic.CrudService.GetByFilters<StatisticDto>(new[]
            {
                CrudFilter.Between("Date",beg,end),
            }).OrderByDescending(x => x.Date).ToList();

            // Newest first: if several rows exist for today, only the latest is updated and the
            // others stay unchanged.
            var statistic = statisticList.FirstOrDefault();

            // With no row for today one is inserted; otherwise every field is overwritten, so each
            // call replaces the day's snapshot instead of adding to it.
            if (statistic == null)
            {

                _logic.CrudService.Add<StatisticDto>(new StatisticDto
                {
                    Date = today,
                    EmployeesIn = strEmployeesIN,
                    EmployeesLate = strEmployeesLATE,
                    EmployeesLateOut = strEmployeesLATEOUT,
                    EmployeesOnBreak = strEmployeesONBREAK,
                    EmployeesFault = strEmployeesFAULTS,
                    EmployeesVacation = strEmployeesVACANCIES,
                    EmployeesAbsences = strEmployeesABCENSES,
                    EmployeesExtraHours = strEmployeesEXTRAHOURS,
                    ConnectedDevices = strConnectedDevices,
                    EmployeesOthers = strEmployeesOthers
                });
            }
            else
            {
                // Date moves to the current time, which keeps the row inside today's window for
                // the next call.
                statistic.Date = today;
                statistic.EmployeesIn = strEmployeesIN;
                statistic.EmployeesLate = strEmployeesLATE;
                statistic.EmployeesLateOut = strEmployeesLATEOUT;
                statistic.EmployeesOnBreak = strEmployeesONBREAK;
                statistic.EmployeesFault = strEmployeesFAULTS;
                statistic.EmployeesVacation = strEmployeesVACANCIES;
                statistic.EmployeesAbsences = strEmployeesABCENSES;
                statistic.EmployeesExtraHours = strEmployeesEXTRAHOURS;
                statistic.ConnectedDevices = strConnectedDevices;
                statistic.EmployeesOthers = strEmployeesOthers;

                _logic.CrudService.Update(statistic);
            }

        }

    }
}
