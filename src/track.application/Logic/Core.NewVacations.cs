/*
 * Records a daily cost center allocation for an employee and saves or edits vacation requests.
 * HandleEmployeesCostCenterAllocation either creates a one-day allocation or rewrites the earliest
 * overlapping non-manual one. In both cases the cost center comes from GetCostCenterAllocation.
 * SaveNewVacations runs its rejection checks in a fixed order, then converts the request into a
 * number of days and checks it against the yearly vacation resume. For half days it narrows the
 * request to a time window taken from the employee's schedule. It then writes the vacation rows,
 * approvals and tracking requests, and reports the outcome as an integer code, with negative
 * values for each kind of rejection or failure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using track.application.Interfaces;
using track.application.Models;
using track.application.Dtos.Aggregates;
using track.application.Extensions;
using track.application.Helpers;
using track.application.Services;
using track.domain;
using track.domain.Constants;
using track.domain.Entities;
using track.infrastructure.logging;
using System.Reflection;
using static track.domain.Constants.ConstantAppLog;
using track.application;
using ClosedXML.Excel;

namespace track.application.Logic
{
    /// <summary>
    /// Main Class for Calculations Terminals
    /// </summary>
    public partial class Core
    {
        /// <summary>
        /// Handles employees cost center allocation
        /// </summary>
        /// <param name="employeesWorkResumeInformation">Employees work resume information</param>
        /// <param name="date">Date</param>
        /// <param name="todayTimeMovementsList">Today Time Movements List</param>
        /// <param name="idEmployee">Id Employee</param>
        public void HandleEmployeesCostCenterAllocation(EmployeesWorkResumeInformation employeesWorkResumeInformation,
                                                        DateTime date,
                                                        List<MovementDto> todayTimeMovementsList,
                                                        string idEmployee)
        {
            // Loads the employee's allocations that overlap the given day: StartDate no later than
            // the end of that day and EndDate no earlier than its midnight, earliest start first.
            // Guid.Parse on idEmployee is outside any try block, so a malformed id throws to the
            // caller.
            List<EmployeeCostCenterAllocationDto> employeesStartDateMovement = _logic.CrudService.GetByFilters<EmployeeCostCenterAllocationDto>(new List<CrudFilter>
                {
                    CrudFilter.Equal("IdEmployees", idEmployee),
                    CrudFilter.LessThanOrEqual("StartDate", DateTimeHelper.DateTimeToString(AppConstants.GetEndDay(date))),
                    CrudFilter.GreaterThanOrEqual("EndDate", DateTimeHelper.DateTimeToString(date.Date))
                },
                CrudOrderBy.Ascending("StartDate")
            );

            // With no overlapping allocation, a new approved, non-manual row is added covering
            // exactly this day, from midnight to AppConstants.GetEndDay.
            if (employeesStartDateMovement == null || !employeesStartDateMovement.Any())
            {
                EmployeeCostCenterAllocationDto employeeCostCenterAllocation = new EmployeeCostCenterAllocationDto
                {
                    IdEmployees = Guid.Parse(idEmployee),
                    IdCostCenter = Guid.Parse(GetCostCenterAllocation(employeesWorkResumeInformation, todayTimeMovementsList)),
                    StartDate = date.Date,
                    EndDate = AppConstants.GetEndDay(date),
                    Percentage = 0,
                    ManualChange = false,
                    Approved = true
                };

                _logic.CrudService.Add(employeeCostCenterAllocation);
            }
            else
            {
                // Only the earliest-starting overlapping row is considered; any later overlapping
                // rows are left as they are.
                var result = employeesStartDateMovement.First();

                // Rows flagged ManualChange are never overwritten. Any other row is rewritten to
                // cover only this day, with a freshly computed cost center, even if it previously
                // spanned several days.
                if (result.ManualChange == false)
                {
                    result.IdEmployees = Guid.Parse(idEmployee);
                    result.IdCostCenter = Guid.Parse(GetCostCenterAllocation(employeesWorkResumeInformation, todayTimeMovementsList));
                    result.StartDate = date.Date;
                    result.EndDate = AppConstants.GetEndDay(date);
                    result.Percentage = 0;
                    result.ManualChange = false;
                    result.Approved = true;

                    _logic.CrudService.Update(result);
                }
            }
        }

        /// <summary>
        /// Get cost center allocation
        /// </summary>
        /// <param name="employeesWorkResumeInformation">Employees work resume information</param>
        /// <param name="todayTimeMovementsList">Today Time Movements List</param>
        public string GetCostCenterAllocation(EmployeesWorkResumeInformation employeesWorkResumeInformation,
                                              List<MovementDto> todayTimeMovementsList)
        {
            // AppIdentifiers.idCostCenter is the fallback result. It is returned when no rule
            // below finds a cost center, and also when an exception is caught.
            string idCostCenter = AppIdentifiers.idCostCenter.ToString();

            try
            {
                // A fixed cost center on the employee takes priority over anything derived from
                // the day's movements.
                if (employeesWorkResumeInformation.Employee.FixedCostCenter == true)
                {
                    idCostCenter = employeesWorkResumeInformation.Employee.IdCostCenter.ToString();
                }
                else
                {
                    // With movements present, the result is the cost center seen most often across
                    // the devices that recorded them. With no movements, it falls back to the
                    // employee's own cost center list.
                    if (todayTimeMovementsList.Count > 0)
                    {
                        Dictionary<Guid, int> countByCC = new Dictionary<Guid, int>();

                        foreach (MovementDto row in todayTimeMovementsList)
                        {
                            // Movements whose Device equals AppIdentifiers.idDevices are not
                            // counted, and neither are movements whose device is missing from the
                            // auxiliary Devices table.
                            if (row.Device != AppIdentifiers.idDevices)
                            {
                                var device = _logic.AuxiliarTables.Devices.FirstOrDefault(x => x.IdDevices == row.Device);
                                if (device != null)
                                {
                                    // A device's IdCostCenterAffectation is used unless it equals
                                    // AppIdentifiers.idCostCenter, in which case the device's own
                                    // IdCostCenter counts instead.
                                    Guid costCenterResult = device.IdCostCenterAffectation == AppIdentifiers.idCostCenter ? device.IdCostCenter : device.IdCostCenterAffectation;

                                    if (!countByCC.ContainsKey(costCenterResult))
                                    {
                                        countByCC[costCenterResult] = 0;
                                    }

                                    countByCC[costCenterResult]++;
                                }
                            }
                        }

                        if (countByCC.Count > 0)
                        {
                            // Picks the highest count. For example, movements at devices mapped to
                            // X, X and Y give X with 2. On a tie, the stable sort keeps the
                            // dictionary's enumeration order. If every movement was skipped, the
                            // fallback id is kept.
                            idCostCenter = countByCC
                                .OrderByDescending(kv => kv.Value)
                                .First().Key.ToString();
                        }
                    }
                    else
                    {
                        // Takes the first entry of the employee's cost center list. A null list or
                        // an empty list both leave the fallback id unchanged.
                        EmployeeCostCenterDto employeeCostCenter = _logic.EmployeeRepository.GetEmployeeCostCenterListDto(new List<Guid>() { employeesWorkResumeInformation.Employee.IdEmployees })?.FirstOrDefault();

                        if (employeeCostCenter != null)
                        {
                            idCostCenter = employeeCostCenter.IdCostCenter.ToString();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged and swallowed, so the caller still receives the value held
                // so far, usually the fallback id.
                _logic.LogExceptions("", e, MethodBase.GetCurrentMethod().Name);
            }

            return idCostCenter;
        }

        /// <summary>
        /// Save new vacations
        /// </summary>
        /// <param name="idVacation">id vacation</param>
        /// <param name="idEmployee">id employee</param>
        /// <param name="empNumber">employee number</param>
        /// <param name="startDate">start date</param>
        /// <param name="endDate">End date</param>
        /// <param name="comm">Observations</param>
        /// <param name="insert">True if insert False if edit</param>
        /// <param name="idTypeVac">id vacation type</param>
        public int SaveNewVacations(string idVacation, string idEmployee, string empNumber, DateTime startDate, DateTime endDate, string comm, bool insert, string idTypeVac)
        {
            // Return codes: -1 an approved vacation already overlaps; -2 an approved absence
            // overlaps a request of the AppIdentifiers.idVacationsDay type; -3 the department
            // limit is exceeded; -4 no vacation days result; -5 no resume row, or too few
            // remaining days on insert; -6 a half-day window overlaps an absence; -7 too few
            // remaining days on edit; -8 a write failed or an exception occurred; 1 success; 2
            // success with some days skipped.
            double numbDaysActVac = 0.0;

            try
            {
                // The overlap checks run before anything else, including on edit.
                // alreadyExistsAbsences has no try block of its own, so any exception it raises
                // ends up in the outer catch and returns -8.
                if (alreadyExists(startDate, endDate, idEmployee))
                {
                    return -1;
                }
                else if (alreadyExistsAbsences(idEmployee, startDate, endDate) && idTypeVac == AppIdentifiers.idVacationsDay.ToString())
                {
                    return -2;
                }
                else
                {
                    // A limit of zero or less turns the department check off. Otherwise all
                    // employees in the requester's department are collected, and their approved
                    // vacations overlapping the requested range are counted.
                    if (this._logic.Parameters.ParametersDto.LimitDepartmentVacations > 0)
                    {
                        EmployeeDto emp = this._logic.CrudService.Get<EmployeeDto>(Guid.Parse(idEmployee));

                        if (emp != null)
                        {
                            List<Guid> employees = this._logic.CrudService.GetByFilter<EmployeeDto>(CrudFilter.Equal("IdDepartment", emp.IdDepartment), CrudOrderBy.Ascending("Number"))
                                .Select(e => e.IdEmployees)
                                .ToList();

                            List<VacationDto> vacsDepartment = this._logic.VacationRepository.GetVacationListDto(employees, startDate, endDate, (int)SituationVacations.Approved);
                            // The count includes the requester's own vacations, but -3 is returned
                            // only if at least one of them belongs to someone else. For example,
                            // with a limit of 2 and three overlapping vacations, one of them a
                            // colleague's, the result is -3.
                            if (vacsDepartment != null && vacsDepartment.Count > this._logic.Parameters.ParametersDto.LimitDepartmentVacations)
                            {
                                foreach (VacationDto v in vacsDepartment)
                                {
                                    if (v.IdEmployees.ToString() != idEmployee)
                                    {
                                        return -3;
                                    }
                                }
                            }
                        }
                    }

                    // Converts the requested range and type into a number of vacation days; the
                    // calculation lives in VacationHelper.
                    numbDaysActVac = VacationHelper.CalculateNumbDaysVacations(this._logic, idEmployee, startDate, endDate, idTypeVac);

                    
                    // A result of exactly one day triggers GetHalfDayStarEndDate, which overwrites
                    // both dates through its out parameters. Its last argument is the start date
                    // as it was before the call. Any type other than AppIdentifiers.idVacationsDay
                    // then counts as 0.5 days.
                    if (numbDaysActVac == 1.0)
                    {
                        GetHalfDayStarEndDate(out startDate, out endDate, idTypeVac, idEmployee, startDate);

                        if (idTypeVac != AppIdentifiers.idVacationsDay.ToString())
                        {
                            numbDaysActVac = 0.5;
                        }
                    }

                    // Zero or negative days, for example a range with no countable days, is
                    // rejected before anything is written.
                    if (numbDaysActVac <= 0)
                    {
                        return -4;
                    }

                    // Schedules are loaded from the day before the start to the end of the day
                    // after the end. Every date the loop and the half-day code look up is
                    // therefore covered.
                    Dictionary<DateTime, ScheduleDto> schedules = GetSchedulesDictionary(Guid.Parse(idEmployee), startDate.AddDays(-1), AppConstants.GetEndDay(endDate.AddDays(1)));

                    // Balances are read from the resume row for the start date's year only. The
                    // other years in a range that crosses a year boundary are not consulted.
                    List<VacationResumeDto> vacationResumeLst = _logic.CrudService.GetByFilters<VacationResumeDto>(new CrudFilter[]
                        {
                        CrudFilter.Equal("IdEmployee", Guid.Parse(idEmployee)),
                        CrudFilter.Equal("Year", startDate.Year)
                        },
                        CrudOrderBy.Ascending("Year")
                    ).ToList();

                    // If that year has no resume yet, CalcVacationsResume builds it and the query
                    // is repeated once. If it is still missing, -5 is returned below.
                    if (vacationResumeLst.Count == 0)
                    {
                        CalcVacationsResume(idEmployee, startDate.Year);
                        vacationResumeLst = _logic.CrudService.GetByFilters<VacationResumeDto>(new CrudFilter[]
                            {
                            CrudFilter.Equal("IdEmployee", Guid.Parse(idEmployee)),
                            CrudFilter.Equal("Year", startDate.Year)
                            },
                            CrudOrderBy.Ascending("Year")
                        ).ToList();
                    }

                    VacationResumeDto vacationResume = vacationResumeLst.FirstOrDefault();

                    if (vacationResume == null)
                    {
                        return -5;
                    }

                    // Periods in which this employee may not take vacation; any day inside one is
                    // skipped while the rows are being written.
                    List<EmployeeNotAllowVacationDto> employeeNorAllowVac = _logic.CrudService.GetByColumn<EmployeeNotAllowVacationDto>(Guid.Parse(idEmployee), "IdEmployees", CrudOrderBy.Ascending("StartDate"));

                    if (insert == true)
                    {
                        double total = vacationResume.Total;
                        double older = vacationResume.Older;
                        double used = vacationResume.Used;
                        // Balance example: total 22, older 3 and used 10 give 15 remaining, so a
                        // 16-day request returns -5.
                        double remaining = total + older - used;

                        if (numbDaysActVac > remaining)
                        {
                            return -5;
                        }

                        int validateFraction = 0;

                        // For fractional requests on a day with a schedule, startDate and endDate
                        // are replaced by a time window on that day. The absence overlap is then
                        // checked again against that window.
                        if (numbDaysActVac < 1)
                        {
                            if (schedules.ContainsKey(startDate.Date) && schedules[startDate.Date].EmployeeHasSchedule)
                            {
                                ScheduleDto schedule = schedules[startDate.Date];
                                DateTime minWorkingSchedule = schedule.MinWorkHours;
                                // Half of the schedule's minimum working hours, in whole hours by
                                // integer division: 8 gives 4, and 7 gives 3.
                                int interval = minWorkingSchedule.Hour / 2;

                                // With Isento set, the window is fixed: afternoon starts at 14:00
                                // and morning at 9:00, each lasting interval hours. With an
                                // interval of 4, an afternoon request becomes 14:00 to 18:00.
                                if (schedule.Isento)
                                {
                                    if (idTypeVac == AppIdentifiers.idVacationsAfternoon.ToString())
                                    {
                                        startDate = new DateTime(startDate.Year, startDate.Month, startDate.Day, 14, 00, 00);
                                        endDate = startDate.AddHours(interval);
                                    }
                                    else if (idTypeVac == AppIdentifiers.idVacationsMorning.ToString())
                                    {
                                        startDate = new DateTime(startDate.Year, startDate.Month, startDate.Day, 9, 00, 00);
                                        endDate = startDate.AddHours(interval);
                                    }
                                }
                                else if (schedule.BreaksList != null && schedule.BreaksList.Count > 0)
                                {
                                    // Only the first break is used. Afternoon runs from that
                                    // break's entry time to the schedule's exit time, and morning
                                    // runs from the schedule's entry time to the break's exit
                                    // time.
                                    BreakDto breakDto = schedule.BreaksList.FirstOrDefault();
                                    DateTime startHourBreak = breakDto.EntryHourDate;
                                    DateTime endHourBreak = breakDto.ExitHourDate;

                                    if (idTypeVac == AppIdentifiers.idVacationsAfternoon.ToString())
                                    {
                                        startDate = new DateTime(startDate.Year, startDate.Month, startDate.Day, startHourBreak.Hour, startHourBreak.Minute, startHourBreak.Second);
                                        endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, schedule.ExitHourDate.Hour, schedule.ExitHourDate.Minute, schedule.ExitHourDate.Second);
                                    }
                                    else if (idTypeVac == AppIdentifiers.idVacationsMorning.ToString())
                                    {
                                        startDate = new DateTime(startDate.Year, startDate.Month, startDate.Day, schedule.EntryHourDate.Hour, schedule.EntryHourDate.Minute, schedule.EntryHourDate.Second);
                                        endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, endHourBreak.Hour, endHourBreak.Minute, endHourBreak.Second);
                                    }
                                }
                                else
                                {
                                    // Without breaks, the window is interval hours taken from the
                                    // end of the day (afternoon) or from the start (morning). With
                                    // an exit time of 17:00 and an interval of 4, afternoon is
                                    // 13:00 to 17:00.
                                    if (idTypeVac == AppIdentifiers.idVacationsAfternoon.ToString())
                                    {
                                        startDate = new DateTime(startDate.Year, startDate.Month, startDate.Day, schedule.ExitHourDate.Hour - interval, schedule.ExitHourDate.Minute, schedule.ExitHourDate.Second);
                                        endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, schedule.ExitHourDate.Hour, schedule.ExitHourDate.Minute, schedule.ExitHourDate.Second);
                                    }
                                    else if (idTypeVac == AppIdentifiers.idVacationsMorning.ToString())
                                    {
                                        startDate = new DateTime(startDate.Year, startDate.Month, startDate.Day, schedule.EntryHourDate.Hour, schedule.EntryHourDate.Minute, schedule.EntryHourDate.Second);
                                        endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, schedule.EntryHourDate.Hour + interval, schedule.EntryHourDate.Minute, schedule.EntryHourDate.Second);
                                    }
                                }
                            }

                            // Re-checks approved absences against the narrowed half-day window, so
                            // an absence elsewhere in the day does not block the request.
                            bool alreadyExit = alreadyExistsAbsences(idEmployee, startDate, endDate);

                            if (alreadyExit)
                            {
                                return -6;
                            }
                        }

                        bool hasBreakInSchedules = false;
                        // Walks the range one day at a time, keeping startDate's time of day, and
                        // includes endDate. A half-day window falls within one day, so this loop
                        // runs once for it.
                        for (DateTime stDate = startDate; stDate <= endDate; stDate = stDate.AddDays(1))
                        {
                            // Days inside a not-allowed period are skipped. They are remembered so
                            // that the method returns 2 instead of 1.
                            if (employeeNorAllowVac.Any(x => x.StartDate <= stDate && x.EndDate >= stDate))
                            {
                                hasBreakInSchedules = true;
                                continue;
                            }
                            // Because && binds tighter than ||, VacationsWithoutSchedule alone
                            // lets every day through. Otherwise a day needs an active schedule and
                            // must not be a holiday according to VerifyHolidays.
                            if (_logic.Parameters.ParametersDto.VacationsWithoutSchedule || schedules.ContainsKey(stDate.Date) && schedules[stDate.Date].EmployeeHasSchedule && !VerifyHolidays(stDate, idEmployee))
                            {
                                bool approved = true;

                                // Users with AdminApprovalBool are approved directly. Everyone
                                // else goes through CheckApprovedOrNot, which receives "-1" as the
                                // record id because the row does not exist yet.
                                if (!_logic.EmployeeDetails.User.AdminApprovalBool)
                                {
                                    approved = CheckApprovedOrNot("vacations",
                                        "-1",
                                        _logic.EmployeeDetails.Employee.IdEmployees.ToString(),
                                        idEmployee,
                                        _logic.EmployeeDetails.User.AutomaticApproval,
                                        true,
                                        true);
                                }

                                string idVac;

                                // A fractional request becomes one row for the whole window with
                                // the fractional day count. A full-day request becomes one row per
                                // accepted day, from midnight to 23:59 with one day each, so a
                                // three-day request yields three rows.
                                if (numbDaysActVac < 1)
                                {
                                    idVac = _logic.VacationRepository.AddVacation(Guid.Parse(idEmployee), stDate, endDate, numbDaysActVac, comm, approved, Guid.Parse(idTypeVac), true);
                                }
                                else
                                {
                                    idVac = _logic.VacationRepository.AddVacation(Guid.Parse(idEmployee), stDate, stDate.AddDays(1).AddMinutes(-1), 1, comm, approved, Guid.Parse(idTypeVac), true);

                                }

                                // Once any AddVacation returns "-1", validateFraction stays at -1
                                // for the rest of the loop; later successful days do not reset it.
                                validateFraction = idVac != "-1" ? validateFraction : -1;

                                AddOrUpdateApprovals("vacations", idVac, _logic.EmployeeDetails.Employee.IdEmployees.ToString(), idEmployee, approved, true);

                                CheckTrackingRequests(idVac, "vacations", idEmployee, approved, false, "");

                                if (_logic.Parameters.ParametersDto.AutomaticRecalcData)
                                {
                                    RecalcData(null, idEmployee, stDate, stDate);
                                }
                            }
                        }

                        // The start year's resume is refreshed only when every row was added. A
                        // single failed insert makes the result -8.
                        if (validateFraction >= 0)
                        {
                            RefreshVacationsResume(idEmployee, startDate.Year, "-1");

                            if (hasBreakInSchedules)
                            {
                                return 2;
                            }
                        }
                        else
                        {
                            return -8;
                        }
                    }
                    else
                    {
                        double total = vacationResume.Total;
                        double older = vacationResume.Older;
                        double used = vacationResume.Used;
                        VacationDto currentVac = _logic.CrudService.Get<VacationDto>(Guid.Parse(idVacation));
                        // The vacation being edited is already counted in Used, so its days are
                        // added back. For example, with total 22, older 0 and used 10 including
                        // this 2-day vacation, 14 days remain. A missing vacation adds 0.
                        double remaining = total + older - used + (currentVac?.NumberDays ?? 0);

                        if (numbDaysActVac > remaining)
                        {
                            return -7;
                        }

                        // Applies the same half-day window rules as the insert branch, based on
                        // the start day's schedule.
                        if (numbDaysActVac < 1 && schedules.ContainsKey(startDate.Date) && schedules[startDate.Date].EmployeeHasSchedule)
                        {
                            ScheduleDto schedule = schedules[startDate.Date];
                            DateTime minWorkingSchedule = schedule.MinWorkHours;
                            int interval = minWorkingSchedule.Hour / 2;

                            if (schedule.Isento)
                            {
                                if (idTypeVac == AppIdentifiers.idVacationsAfternoon.ToString())
                                {
                                    startDate = new DateTime(startDate.Year, startDate.Month, startDate.Day, 14, 00, 00);
                                    endDate = startDate.AddHours(interval);
                                }
                                else if (idTypeVac == AppIdentifiers.idVacationsMorning.ToString())
                                {
                                    startDate = new DateTime(startDate.Year, startDate.Month, startDate.Day, 9, 00, 00);
                                    endDate = startDate.AddHours(interval);
                                }
                            }
                            else if (schedule.BreaksList != null && schedule.BreaksList.Count > 0)
                            {
                                BreakDto breakDto = schedule.BreaksList.FirstOrDefault();
                                DateTime startHourBreak = breakDto.EntryHourDate;
                                DateTime endHourBreak = breakDto.ExitHourDate;

                                if (idTypeVac == AppIdentifiers.idVacationsAfternoon.ToString())
                                {
                                    startDate = new DateTime(startDate.Year, startDate.Month, startDate.Day, startHourBreak.Hour, startHourBreak.Minute, startHourBreak.Second);
                                    endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, schedule.ExitHourDate.Hour, schedule.ExitHourDate.Minute, schedule.ExitHourDate.Second);
                                }
                                else if (idTypeVac == AppIdentifiers.idVacationsMorning.ToString())
                                {
                                    startDate = new DateTime(startDate.Year, startDate.Month, startDate.Day, schedule.EntryHourDate.Hour, schedule.EntryHourDate.Minute, schedule.EntryHourDate.Second);
                                    endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, endHourBreak.Hour, endHourBreak.Minute, endHourBreak.Second);
                                }
                            }
                            else
                            {
                                if (idTypeVac == AppIdentifiers.idVacationsAfternoon.ToString())
                                {
                                    startDate = new DateTime(startDate.Year, startDate.Month, startDate.Day, schedule.ExitHourDate.Hour - interval, schedule.ExitHourDate.Minute, schedule.ExitHourDate.Second);
                                    endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, schedule.ExitHourDate.Hour, schedule.ExitHourDate.Minute, schedule.ExitHourDate.Second);
                                }
                                else if (idTypeVac == AppIdentifiers.idVacationsMorning.ToString())
                                {
                                    startDate = new DateTime(startDate.Year, startDate.Month, startDate.Day, schedule.EntryHourDate.Hour, schedule.EntryHourDate.Minute, schedule.EntryHourDate.Second);
                                    endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, schedule.EntryHourDate.Hour + interval, schedule.EntryHourDate.Minute, schedule.EntryHourDate.Second);
                                }
                            }
                        }

                        // On edit, CheckApprovedOrNot receives the existing vacation id and false
                        // where insert passes true.
                        bool approved = true;

                        if (!_logic.EmployeeDetails.User.AdminApprovalBool)
                        {
                            approved = CheckApprovedOrNot("vacations",
                                idVacation,
                                _logic.EmployeeDetails.Employee.IdEmployees.ToString(),
                                idEmployee,
                                _logic.EmployeeDetails.User.AutomaticApproval,
                                false,
                                true);
                        }

                        int updateVac = -1;

                        // The existing row is updated in place with the new dates, day count,
                        // comment, approval state and type. If the row is not found, or Update
                        // returns false, updateVac stays at -1.
                        VacationDto vac = _logic.CrudService.Get<VacationDto>(Guid.Parse(idVacation));
                        if (vac != null)
                        {
                            vac.StartDate = startDate;
                            vac.EndDate = endDate;
                            vac.NumberDays = (float)numbDaysActVac;
                            vac.Observations = comm;
                            vac.Approved = approved;
                            vac.IdVacationsType = Guid.Parse(idTypeVac);

                            updateVac = _logic.CrudService.Update(vac) ? 0 : -1;
                        }

                        // Approvals and tracking requests are recorded, and the recalculation
                        // runs, whether or not the update succeeded. Only the return value
                        // reflects the failure.
                        AddOrUpdateApprovals("vacations", idVacation, _logic.EmployeeDetails.Employee.IdEmployees.ToString(), idEmployee, approved, true);

                        CheckTrackingRequests(idVacation, "vacations", idEmployee, approved, false, "");

                        if (_logic.Parameters.ParametersDto.AutomaticRecalcData)
                        {
                            RecalcData(null, idEmployee, startDate, startDate);
                        }

                        // A successful edit refreshes the resume for the start date's year. A
                        // failed one returns -8.
                        if (updateVac >= 0)
                        {
                            RefreshVacationsResume(idEmployee, startDate.Year, "-1");
                        }
                        else
                        {
                            return -8;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception from the steps above, including a malformed Guid, is logged and
                // reported as -8.
                AppLog.Log.Error("", e);
                return -8;
            }

            // Reached after a successful edit, or after an insert in which every row was written
            // and no day was skipped.
            return 1;
        }

        /// <summary>
        /// Returns true if the employee already has any approved vacation overlapping the range.
        /// Exceptions, including an unparsable id, are logged and give false, so the new vacation
        /// is not blocked.
        /// </summary>
        private bool alreadyExists(DateTime startDate, DateTime endDate, string idEmp)
        {
            try
            {
                List<VacationDto> allVacationsListAux = _logic.VacationRepository.GetVacationListDto(new List<Guid>() { Guid.Parse(idEmp) }, startDate, endDate, (int)SituationVacations.Approved);

                if (allVacationsListAux != null && allVacationsListAux.Count > 0)
                {
                    return true;
                }

            }
            catch (Exception e)
            {
                AppLog.Log.Error("", e);
            }

            return false;
        }

        /// <summary>
        /// Returns true if the employee has any absence overlapping the range with the
        /// SituationVacations.Approved situation. Errors are not caught here.
        /// </summary>
        private bool alreadyExistsAbsences(string idEmployee, DateTime startDate, DateTime endDate)
        {
            List<AbsenceWithReasonDto> allAbsencesListAux = _logic.AbsenceRepository.GetAbsencesWithReasonListDto(new List<Guid>() { Guid.Parse(idEmployee) }, startDate, endDate, null, 0, (int)SituationVacations.Approved);
            return allAbsencesListAux != null && allAbsencesListAux.Count > 0;
        }


    }
}
