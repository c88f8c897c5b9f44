/*
 * Recalculates stored per-employee day data over a date range and derives related schedule,
 * vacation and monthly-absence values. The public RecalcData overloads all funnel into the
 * list-based one, which clears system faults, extra hours and exceptions for the range. It then
 * builds one work-resume bundle per employee and walks each day through RecalcEmployeeData, which
 * resumes work hours and refreshes contingents. The helpers share state through _logic: auxiliary
 * tables, parameters, repositories and the CRUD service. AddMonthAbsence sums the previous month's
 * resumes and absences into minutes and books a shortfall absence.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using track.application.Dtos.Aggregates;
using track.application.Dtos.Helpers;
using track.application.Helpers;
using track.application.Interfaces;
using track.application.Models;
using track.domain;
using track.domain.Constants;
using track.domain.Entities;
using track.domain.Enums;
using track.infrastructure.logging;

namespace track.application.Logic
{
    public partial class Core
    {
        /// <summary>
        /// Returns an empty list when the employee has no schedule; otherwise every break of the
        /// schedule gets absolute dates and tolerance windows.
        /// </summary>
        private List<BreakDto> GetScheduleBreaks(ScheduleDto schedule)
        {
            var limits = new List<BreakDto>();

            if (schedule.EmployeeHasSchedule)
            {
                limits = _logic.AuxiliarTables.Breaks.Where(x => x.IdSchedules == schedule.IdSchedules).ToList() ?? new List<BreakDto>();

                foreach (var limit in limits)
                {
                    // CorrectDate places each break hour inside the schedule's StartOfDay–EndOfDay
                    // window, so the dates and interval below are relative to that working day.
                    limit.EntryHourDate = DomainLogicHelper.CorrectDate(limit.ExitHour, schedule.StartOfDay, schedule.EndOfDay);
                    limit.ExitHourDate = DomainLogicHelper.CorrectDate(limit.EntryHour, schedule.StartOfDay, schedule.EndOfDay);

                    // The Start offsets are subtracted and the Stop offsets added, so each hour
                    // gets a window around it; with entry 13:00, StartEntryHour 00:10 and
                    // StopEntryHour 00:15 the window is 12:50–13:15.
                    limit.StartEntryHourDate = limit.EntryHourDate.Add(-limit.StartEntryHour.TimeOfDay);
                    limit.StopEntryHourDate = limit.EntryHourDate.Add(limit.StopEntryHour.TimeOfDay);
                    limit.StartExitHourDate = limit.ExitHourDate.Add(-limit.StartExitHour.TimeOfDay);
                    limit.StopExitHourDate = limit.ExitHourDate.Add(limit.StopExitHour.TimeOfDay);

                    // The interval is the span between the two anchored dates. The duration is the
                    // configured break length read as a time of day.
                    limit.TsInterval = limit.ExitHourDate - limit.EntryHourDate;
                    limit.TsDuration = limit.Duration.TimeOfDay;
                }
            }

            return limits;
        }

        public EmployeeParameterSettings GetEmployeeParametersDto(EmployeeDto employee)
        {
            // A fresh EmployeeParameters is built per call, so nothing is cached between reads.
            var employeeParameters = new EmployeeParameters(_logic);
            employeeParameters.GetEmployeeParameters(employee);
            return employeeParameters.EmployeeParametersDto;
        }

        public void SaveEmployeeParametersDto(EmployeeParameterSettings employeeParametersDto, EmployeeDto employee)
        {
            var employeeParameters = new EmployeeParameters(_logic);
            // Loading must come before saving; SaveEmployeeParameters writes whatever
            // LoadParameters placed in the instance.
            employeeParameters.LoadParameters(employeeParametersDto);
            employeeParameters.SaveEmployeeParameters(employee);
        }

        /// <summary>
        /// Employee ids are resolved in priority order: an explicit list wins, then the table's
        /// idEmployees column, then the single id string, then the ArrayList of strings. If none
        /// applies, the empty list makes the target overload return at once.
        /// </summary>
        public void RecalcData(DataTable dtEmployees, string idEmployees, DateTime startDate, DateTime endDate, bool recalcMovements = false, ArrayList selectedIdEmployees = null, List<Guid> idEmployeesList = null)
        {
            if (idEmployeesList == null)
            {
                idEmployeesList = new List<Guid>();
                if (dtEmployees != null)
                {
                    idEmployeesList = dtEmployees.AsEnumerable().Select(x => x.Field<Guid>("idEmployees")).ToList();
                }
                else if (!String.IsNullOrEmpty(idEmployees))
                {
                    // Guid.Parse throws FormatException on a malformed id, and this overload has
                    // no try block, so the exception reaches the caller.
                    idEmployeesList.Add(Guid.Parse(idEmployees));
                }
                else if (selectedIdEmployees != null && selectedIdEmployees.Count > 0)
                {
                    idEmployeesList = selectedIdEmployees.Cast<string>().Select(Guid.Parse).ToList();
                }
            }

            RecalcData(idEmployeesList, startDate, endDate, recalcMovements);
        }

        public void RecalcData(Guid idEmployee, DateTime date, bool recalcMovements)
        {
            RecalcData(new List<Guid> { idEmployee }, date, date, recalcMovements);
        }

        public void RecalcData(Guid idEmployee, DateTime startDate, DateTime endDate, bool recalcMovements)
        {
            RecalcData(new List<Guid> { idEmployee }, startDate, endDate, recalcMovements);
        }

        public void RecalcData(List<Guid> idEmployeesList, DateTime date, bool recalcMovements)
        {
            RecalcData(idEmployeesList, date, date, recalcMovements);
        }

        /// <summary>
        /// All exceptions are logged and swallowed. A failure after the deletions leaves those rows
        /// removed, and employees not yet processed are not rebuilt.
        /// </summary>
        public void RecalcData(List<Guid> idEmployeesList, DateTime startDate, DateTime endDate, bool recalcMovements)
        {
            try
            {
                if (idEmployeesList == null || idEmployeesList.Count == 0)
                {
                    return;
                }

                // Start is cut to midnight and end widened by GetEndDay, so the deletions and
                // rebuilds cover whole days.
                startDate = startDate.Date;
                endDate = AppConstants.GetEndDay(endDate);

                // Work cities are reloaded into the shared auxiliary tables before any employee is
                // processed.
                _logic.AuxiliarTables.EmployeeWorkCities = _logic.CrudService.GetAll<EmployeeWorkCityDto>(CrudOrderBy.Ascending("StartDate")).ToList();

                // Existing faults, extra hours and exceptions in the range are removed first, so
                // the per-day recalculation below writes them afresh instead of duplicating them.
                _logic.EmployeeRepository.DeleteSystemFaults(idEmployeesList, startDate, AppConstants.GetEndDay(endDate));
                _logic.EmployeeRepository.DeleteExtraHours(idEmployeesList, startDate, endDate);
                _logic.EmployeeRepository.DeleteExceptions(idEmployeesList, startDate, endDate);

                var list = BuildEmployeesDataToWorkResume(idEmployeesList, startDate, endDate, recalcMovements);
                foreach (var employeesWorkResumeInformation in list)
                {
                    RecalcEmployeeData(employeesWorkResumeInformation, startDate, endDate);
                }
            }
            catch (Exception ex)
            {
                AppLog.Log.Error("", ex);
            }
        }

        private void RecalcEmployeeData(EmployeesWorkResumeInformation employeesWorkResumeInformation, DateTime startDate, DateTime endDate)
        {
            try
            {
                startDate = startDate.Date;
                // End becomes 23:59:59 of its day. For example, 3 March becomes 3 March 23:59:59.
                endDate = endDate.Date.AddDays(1).AddSeconds(-1);

                // The bound is endDate.Date plus one minute. For 1–3 March it is 3 March 00:01, so
                // the loop runs 1, 2 and 3 March.
                for (; startDate <= endDate.Date.AddMinutes(1); startDate = startDate.AddDays(1))
                {
                    // Days after today are never recalculated; the loop stops at the first future
                    // day.
                    if (startDate > DateTime.Now.Date)
                        break;

                    // A failure here goes to the outer catch and stops this employee's remaining
                    // days. A contingent failure is caught per day and the loop moves on.
                    ResumeWorkHours(employeesWorkResumeInformation, startDate);

                    try
                    {
                        if (employeesWorkResumeInformation.EmployeeContingentList != null && employeesWorkResumeInformation.EmployeeContingentList.Count > 0)
                        {
                            CalcEmployeeContingent(employeesWorkResumeInformation.Employee, employeesWorkResumeInformation.EmployeeContingentList, startDate);

                            foreach (var employeeContingent in employeesWorkResumeInformation.EmployeeContingentList)
                            {
                                // Reasons are read from the database for every contingent on every
                                // day of the range.
                                var reasonContingents = _logic.CrudService.GetByColumn<ReasonContingentDto>(employeeContingent.IdContingent, "idContingent").ToList();

                                if (reasonContingents != null && reasonContingents.Count > 0)
                                {
                                    foreach (var reasonContingent in reasonContingents)
                                    {
                                        RecalcEmployeeContingentValues(employeesWorkResumeInformation.Employee.IdEmployees, startDate, reasonContingent.IdReasons);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        AppLog.Log.Error("", e);
                    }
                }
            }
            catch (Exception ex)
            {
                AppLog.Log.Error("", ex);
            }
        }

        private void AddMonthAbsence(Guid idEmployees, DateTime date)
        {
            try
            {
                // Runs only on the first day of a month when the parameter is on, and judges the
                // whole previous month.
                if (_logic.Parameters.ParametersDto.AddMonthlyAbsence && date.Day == 1)
                {
                    // For 1 March, dateMonthBefore is 1 February and dateEndMonth is the last day
                    // of February at 23:59:59.
                    var dateMonthBefore = new DateTime(date.AddMonths(-1).Year, date.AddMonths(-1).Month, 1);
                    var dateEndMonth = dateMonthBefore.AddMonths(1).AddSeconds(-1);

                    var idEmployeesList = new List<Guid> { idEmployees };

                    var workResumeList = _logic.CrudService.GetByFilters<WorkResumeDto>(
                        new[]
                        {
                            CrudFilter.In("IdEmployee", idEmployeesList),
                            CrudFilter.Between("Date", dateMonthBefore, dateEndMonth)
                        },
                        CrudOrderBy.Ascending("IdEmployee"),
                        CrudOrderBy.Ascending("Date")
                    ).ToList();

                    int expectedHours = 0;
                    int workHours = 0;

                    CalculateWorkAndExpectedHours(workResumeList, ref expectedHours, ref workHours);
                    AdjustWorkHoursForAbsences(idEmployees, dateMonthBefore, dateEndMonth, ref workHours);

                    // Despite the names, these totals are minutes; a negative result is a
                    // shortfall against the expected time.
                    var extraHours = workHours - expectedHours;

                    if (extraHours < 0)
                    {
                        var newTime = TimeSpan.FromMinutes(extraHours * -1);

                        // Only shortfalls under one day, that is below 1440 minutes, are booked.
                        if (newTime.Days < 1)
                        {
                            // The absence ends at 23:59:59 on the month's last day and starts
                            // extraHours minutes earlier. A shortfall of 120 minutes gives
                            // 21:59:59–23:59:59.
                            AddAbsence(idEmployees, AppIdentifiers.idReasonsMonthAbsence, dateEndMonth.Date, dateEndMonth.AddMinutes(extraHours), dateEndMonth, newTime, "",
                                _logic.Parameters.ParametersDto.AutomaticApproveSystemFaults, true, "", true, "");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AppLog.Log.Error("", ex);
            }
        }

        /// <summary>
        /// Adds to the caller's totals rather than resetting them, and leaves them unchanged for a
        /// null list. Each row is truncated to whole minutes by the int cast.
        /// </summary>
        private void CalculateWorkAndExpectedHours(List<WorkResumeDto> workResumeList, ref int expectedHours, ref int workHours)
        {
            if (workResumeList != null)
            {
                foreach (var workResume in workResumeList)
                {
                    expectedHours += (int)workResume.MinWorkHoursTimeSpan.TotalMinutes;
                    workHours += (int)workResume.EfectiveWorkHoursTimeSpan.TotalMinutes;

                    // Unless FullEffectiveHours is set, extra hours also count as worked time.
                    if (!_logic.Parameters.ParametersDto.FullEffectiveHours)
                    {
                        workHours += (int)workResume.ExtraHoursTimeSpan.TotalMinutes;
                    }
                }
            }
        }

        private void AdjustWorkHoursForAbsences(Guid idEmployees, DateTime dateMonthBefore, DateTime dateEndMonth, ref int workHours)
        {
            var absences = _logic.AbsenceRepository.GetAbsencesWithReasonListDto(new List<Guid> { idEmployees }, dateMonthBefore, dateEndMonth, null, 0, 1, false);
            if (absences != null)
            {
                foreach (var absence in absences)
                {
                    // Only absences whose reason counts toward effective hours raise worked time,
                    // by hours × 60 plus minutes; 1 h 30 adds 90.
                    if (absence.Reason.CountToEffectiveHours)
                    {
                        workHours += (absence.Absence.Hours * 60) + absence.Absence.Minutes;
                    }
                }
            }
        }

        private void DiscountVacationsDayIfWork(Guid idEmployees, WorkResumeDto workResume, bool haveMovs, DateTime date, VacationDto vacationOfDay)
        {
            // All five conditions must hold: a vacation day, the discount parameter, movements
            // that day, a known vacation record and at least one day on it.
            if (workResume.IsOnVacancies && _logic.Parameters.ParametersDto.DiscountVacationsIfWork && haveMovs && vacationOfDay != null && vacationOfDay.NumberDays >= 1)
            {
                // The vacation is deleted even when no vacation resume exists for that year; the
                // used-days adjustment is then skipped.
                _logic.VacationRepository.DeleteVacation(idEmployees, vacationOfDay.IdVacations);

                var actualResume = _logic.CrudService.GetByColumns<VacationResumeDto>(new Dictionary<string, object>
                {
                    { "idEmployee", idEmployees },
                    { "year", date.Year }
                }).FirstOrDefault();
                if (actualResume != null)
                {
                    // Used days for the calendar year of date drop by the whole NumberDays of the
                    // deleted vacation.
                    actualResume.Used -= vacationOfDay.NumberDays;
                    _logic.CrudService.Update(actualResume);
                }

                // Only the in-memory resume is changed here; this method does not persist the
                // cleared flag.
                workResume.IsOnVacancies = false;
            }
        }
    }
}
