/*
 * Validates a vacation request for one employee and saves it as one or more vacation records, each
 * covering a single day. CheckVacationsToAddOrEdit runs the checks in order: employee, vacation
 * type, overlapping vacations and absences, department limit, days requested against days
 * available. It then hands each day to ProcessSingleDayVacation, which sets the day's hours from
 * the schedule, adds or updates the record and calls ProcessVacationsSuccess for alerts,
 * approvals, the yearly resume and recalculation. The schedules dictionary, the approval flags and
 * the blocked-period list are computed once and shared by every day processed. The remaining
 * public methods are small lookups over cached tables and approval rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using track.application.Dtos.Helpers;
using track.application.Helpers;
using track.application.Interfaces;
using track.application.Models;
using track.domain;
using track.domain.Constants;
using track.domain.Entities;
using track.domain.Enums;
using track.resources.Resources.Localization;

namespace track.application.Logic
{
    public partial class Core
    {
        #region Public Methods

        /// <summary>
        /// Verifies if an employee can schedule(create) vacation on those specific days(between startDate and endDate)
        /// </summary>
        /// <param name="idEmployee"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="idTypeVac"></param>
        /// <returns></returns>
        public ResultDto<List<VacationDto>> CheckVacationsToAddOrEdit(VacationDto vacationDto, Guid idEmployee, DateTime startDate, DateTime endDate,
            Guid idTypeVac, string observations, string portalUrl)
        {
            //VERIFICAR SE O FUNCIONARIO EXISTE
            var employeeDto = _logic.AuxiliarTables.Employees.FirstOrDefault(x => x.IdEmployees == idEmployee);
            // The lookup uses the in-memory employee table, so an employee missing from that cache
            // is rejected even if stored elsewhere.
            if (employeeDto == null)
                return new ResultDto<List<VacationDto>>
                {
                    Success = false,
                    ErrorType = ErrorType.EmployeeNotFound,
                    ErrorMessage = Resx.EmployeeNotFound
                };

            //VERIFICAR SE O TIPO DE FERIAS EXISTE
            if (idTypeVac != AppIdentifiers.idVacationsDay && idTypeVac != AppIdentifiers.idVacationsMorning && idTypeVac != AppIdentifiers.idVacationsAfternoon)
            {
                // Only the full-day, morning and afternoon identifiers are accepted; any other
                // type id ends the request with a generic error.
                return new ResultDto<List<VacationDto>>
                {
                    Success = false,
                    ErrorType = ErrorType.Error,
                    ErrorMessage = Resx.Error
                };
            }

            //VERIFICAR SE O NUMERO DE DIAS NÃO É MAIOR QUE UM DIA
            bool IsMultipleDays = startDate.Date < endDate.Date && (endDate - startDate).TotalHours > 24;
            // A null or new DTO always becomes a fresh record built from the arguments. An
            // existing record may only be edited within one day, so a multi-day edit is refused.
            // IsMultipleDays needs both a later calendar date and a span over 24 hours: 10th 09:00
            // to 11th 08:00 is 23 hours and counts as a single day.
            if (vacationDto == null || vacationDto.IsNew)
            {
                vacationDto = new VacationDto
                {
                    IdEmployees = idEmployee,
                    DateOfProccess = startDate.Date,
                    StartDate = startDate,
                    EndDate = endDate,
                    TypeVacation = idTypeVac,
                    Observations = observations,
                    IsNew = true
                };
            }
            else if (IsMultipleDays)
            {
                // Edits are stopped before any overlap or balance check, so nothing is queried or
                // changed.
                return new ResultDto<List<VacationDto>>
                {
                    Success = false,
                    ErrorType = ErrorType.YouAreTryingToEditYourVacationToIncludeMoreThanOneDay,
                    ErrorMessage = $"{Resx.YouAreTryingToEditYourVacationToIncludeMoreThanOneDay} {employeeDto.Number} - {employeeDto.Name}"
                };
            }

            //ANTI-OVERLAP: Check existing vacations (non-rejected) that overlap the requested period
            var existingVacations = _logic.VacationRepository.GetVacationListDto(
                new List<Guid> { idEmployee },
                startDate.Date.AddDays(-1),
                endDate.AddDays(1),
                0);
            // The query window is widened by one day on each side, but the test below is an exact
            // inclusive overlap, so a vacation ending exactly at startDate still conflicts. The
            // record being edited is skipped by id so it does not conflict with itself.
            foreach (var existingVac in existingVacations)
            {
                if (vacationDto.IdVacations == existingVac.IdVacations) continue;
                if (existingVac.StartDate <= endDate && existingVac.EndDate >= startDate)
                {
                    return new ResultDto<List<VacationDto>>
                    {
                        Success = false,
                        ErrorType = ErrorType.ThereAreAlreadyHolidaysInThisTimePeriodForTheEmployee,
                        ErrorMessage = $"{Resx.ThereAreAlreadyHolidaysInThisTimePeriodForTheEmployeeNumber} {employeeDto.Number} - {employeeDto.Name}"
                    };
                }
            }

            //ANTI-OVERLAP: Check existing absences with reasons overlapping the requested period
            var employeeIds = new List<Guid> { idEmployee };
            // Absences are read for the requested span only.
            var existingAbsences = _logic.AbsenceRepository.GetAbsencesWithReasonListDto(
                employeeIds, startDate.Date, endDate, null, 0, 0, false);
            foreach (var existingAbs in existingAbsences)
            {
                // Absences whose reason DomainLogicHelper.IsSystemFault accepts are ignored. Any
                // other absence in the span blocks the vacation.
                if (!Helpers.DomainLogicHelper.IsSystemFault(existingAbs.Reason.IdReasons, true))
                {
                    return new ResultDto<List<VacationDto>>
                    {
                        Success = false,
                        ErrorType = ErrorType.ThereAreAlreadyHolidaysInThisTimePeriodForTheEmployee,
                        ErrorMessage = $"{Resx.AlreadyThereIsAnAbsenceInThisPeriodOfTimeForTheEmployeeNumber} {employeeDto.Number} - {employeeDto.Name}"
                    };
                }
            }

            // A limit of zero or less turns the department check off.
            if (_logic.Parameters.ParametersDto.LimitDepartmentVacations > 0)
            {
                var employeesFromDepartment = _logic.AuxiliarTables.Employees.Where(x => x.IdDepartment == employeeDto.IdDepartment).Select(x => x.IdEmployees).ToList();
                // The list covers every employee of the department, including the requester.
                var vacationList = _logic.VacationRepository.GetVacationListDto(employeesFromDepartment, startDate, endDate, 1);
                // Blocking needs both more vacations than the limit and at least one belonging to
                // a colleague. Example: limit 2, three records found, one of them a colleague's,
                // so the request is refused. If all three are the requester's own, it passes.
                if (vacationList != null && vacationList.Count > _logic.Parameters.ParametersDto.LimitDepartmentVacations)
                {
                    if (vacationList.Any(x => x.IdEmployees != idEmployee))
                    {
                        return new ResultDto<List<VacationDto>>
                        {
                            Success = false,
                            ErrorType = ErrorType.ThereAreAlreadyScheduledVacationDaysForAnotherEmployeeInTheSameDepartment,
                            ErrorMessage = $"{Resx.ThereAreAlreadyScheduledVacationDaysForAnotherEmployeeInTheSameDepartmentEmployeeNumber} {employeeDto.Number} - {employeeDto.Name}"
                        };
                    }
                }
            }

            //GET SCHEDULES DICTIONARY
            var schedulesDictionary = GetSchedulesDictionary(idEmployee, startDate.AddDays(-1), AppConstants.GetEndDay(endDate.AddDays(1)), false,
                null, null, null, null, null, null, null, null, null, null, null, false, null, null);

            //NÚMERO DE DIAS ATUAIS DE FÉRIAS MARCADOS
            double vacations = CalculateNumbDaysVacations(idEmployee, startDate, endDate, idTypeVac, schedulesDictionary);
            // Zero means no scheduled, non-holiday day in the range, unless
            // VacationsWithoutSchedule is on, in which case every calendar day counts.
            if (vacations <= 0)
            {
                return new ResultDto<List<VacationDto>>
                {
                    Success = false,
                    ErrorType = ErrorType.YouHaveToSelectAtLeastOneDay,
                    ErrorMessage = $"{Resx.YouHaveToSelectAtLeastOneDay} {employeeDto.Number} - {employeeDto.Name}"
                };
            }

            //NÚMERO DE DIAS QUE O FUNCIONÁRIO AINDA TEM DISPONÍVEIS PARA MARCAR FÉRIAS
            var vacationResume = GetVacationResumeDto(idEmployee, startDate.Year);
            // GetVacationResumeDto falls back to CalcVacationsResume when no stored resume exists.
            // Null is only reached if that calculation returns null.
            if (vacationResume == null)
            {
                return new ResultDto<List<VacationDto>>
                {
                    Success = false,
                    ErrorType = ErrorType.Error,
                    ErrorMessage = $"{Resx.Error} {employeeDto.Number} - {employeeDto.Name}"
                };
            }
            // Days carried over count only when OlderApproved is set. Example: Total 22, Older 3
            // approved, Used 10 gives 15 available, so a request worth 16 days is refused.
            float olderFloat = vacationResume.OlderApproved ? vacationResume.Older : 0;

            double numberVacations = vacationResume.Total + olderFloat - vacationResume.Used;
            // The whole request is checked at once against the balance of the start date's year,
            // even when the days span two years.
            if (vacations > numberVacations)
            {
                return new ResultDto<List<VacationDto>>
                {
                    Success = false,
                    ErrorType = ErrorType.CannotSelectMoreDaysThanTheDaysYouHaveAvailable,
                    ErrorMessage = $"{Resx.CannotSelectMoreDaysThanTheDaysYouHaveAvailable} {employeeDto.Number} - {employeeDto.Name}"
                };
            }

            //VERIFY IF IS POSSIBLE TO SCHEDULE VACATIONS ON SELECTED DAYS
            var employeesNotAllowVacations = _logic.CrudService.GetByFilter<EmployeeNotAllowVacationDto>(
                CrudFilter.In("idEmployees", new List<Guid> { idEmployee }),
                CrudOrderBy.Ascending("StartDate")
            );

            //TRACKING REQUESTS
            bool approved = true;
            // Users with AdminApprovalBool set save the vacation as approved. For everyone else
            // CheckApprovedOrNot decides, using the current user's id and the employee's id.
            if (!_logic.EmployeeDetails.User.AdminApprovalBool)
            {
                approved = CheckApprovedOrNot("vacations", vacationDto.IdVacations, _logic.EmployeeDetails.Employee.IdEmployees, idEmployee,
                    _logic.EmployeeDetails.User.AutomaticApproval, vacationDto.IsNew, true);
            }

            bool approvedBySuperior = true;
            // When superior approval is required, the flag mirrors whether the current user is an
            // admin approver. Otherwise it stays true.
            if (_logic.Parameters.ParametersDto.NeedApprovedBySuperior)
            {
                approvedBySuperior = _logic.EmployeeDetails.User.AdminApprovalBool;
            }

            // Multi-day requests are cut into one new single-day record per calendar day. Errors
            // are collected without stopping the loop, so days that succeed are saved even when
            // other days fail and the overall result reports an error.
            if (IsMultipleDays)
            {
                startDate = startDate.Date;
                endDate = AppConstants.GetEndDay(endDate);

                var multipleResult = new List<VacationDto>();
                var multipleErrors = new List<string>();
                // Starting from midnight of the first date, one iteration runs per calendar day.
                // Example: 3rd 10:00 to 5th 12:00 processes the 3rd, 4th and 5th.
                for (DateTime day = startDate; day <= endDate; day = day.AddDays(1))
                {
                    // Start and end are both the day itself here. ProcessSingleDayVacation
                    // replaces them with times from the schedule or fixed hours.
                    var singleVacationDto = new VacationDto
                    {
                        IdEmployees = idEmployee,
                        DateOfProccess = day.Date,
                        StartDate = day,
                        EndDate = day,
                        TypeVacation = idTypeVac,
                        Observations = observations,
                        IsNew = true
                    };

                    // Every day shares the same approval flags, schedules dictionary and
                    // blocked-period list computed above.
                    var singleResult = ProcessSingleDayVacation(singleVacationDto, idEmployee, day, day, idTypeVac, observations, portalUrl,
                        employeeDto, approved, approvedBySuperior, schedulesDictionary, employeesNotAllowVacations, vacationResume);

                    // Only failures with a message are reported, and processing moves on to the
                    // next day.
                    if (!singleResult.Success)
                    {
                        if (!string.IsNullOrEmpty(singleResult.ErrorMessage))
                        {
                            multipleErrors.Add(singleResult.ErrorMessage);
                        }
                        continue;
                    }

                    // A day with no schedule or on a holiday comes back successful with no Data.
                    // Such days add nothing and are skipped without an error.
                    if (singleResult.Data != null && singleResult.Data.Count > 0)
                    {
                        multipleResult.AddRange(singleResult.Data);
                    }
                }

                // Failure messages are joined one per line. The result carries only the generic
                // error type, whatever the individual errors were.
                if (multipleErrors.Count > 0)
                {
                    string combinedError = string.Join(Environment.NewLine, multipleErrors);
                    return new ResultDto<List<VacationDto>>
                    {
                        Success = false,
                        ErrorType = ErrorType.Error,
                        ErrorMessage = combinedError
                    };
                }

                // The resume of the start year is refreshed once more after all days are saved.
                // Each day already triggered its own refresh in ProcessVacationsSuccess.
                if (multipleResult.Count > 0)
                {
                    RefreshVacationsResume(idEmployee, startDate.Year);

                    return new ResultDto<List<VacationDto>>
                    {
                        Success = true,
                        Data = multipleResult
                    };
                }
            }
            else
            {
                // The single-day path passes the original DTO through, so an edit updates the
                // existing record and a new request is added.
                return ProcessSingleDayVacation(vacationDto, idEmployee, startDate, endDate, idTypeVac, observations, portalUrl,
                    employeeDto, approved, approvedBySuperior, schedulesDictionary, employeesNotAllowVacations, vacationResume);
            }

            // Reached when a multi-day request produced neither errors nor saved days, for example
            // when every day in the span lacked a schedule or was a holiday.
            return new ResultDto<List<VacationDto>>
            {
                Success = false,
                ErrorType = ErrorType.Error,
                ErrorMessage = Resx.Error
            };
        }

        /// <summary>
        /// Handles one day: checks the blocked periods and the lock state, derives start and end
        /// times, then adds or updates the record. vacationDto is changed in place and returned as
        /// the single Data item.
        /// </summary>
        private ResultDto<List<VacationDto>> ProcessSingleDayVacation(VacationDto vacationDto, Guid idEmployee,
            DateTime vacationStart, DateTime vacationEnd, Guid idTypeVac, string observations, string portalUrl,
            EmployeeDto employeeDto, bool approved, bool approvedBySuperior,
            Dictionary<DateTime, ScheduleDto> schedulesDictionary, List<EmployeeNotAllowVacationDto> employeesNotAllowVacations,
            VacationResumeDto vacationResume)
        {
            // Schedules are keyed by date without time, so the lookup uses the date part. A day
            // missing from the dictionary gets a null schedule.
            DateTime dayOfProccess = vacationStart.Date;
            ScheduleDto schedule = schedulesDictionary.ContainsKey(dayOfProccess) ? schedulesDictionary[dayOfProccess] : null;

            //ONLY PROCESS DAYS IN WHICH THE EMPLOYEE HAS SCHEDULES - IT'S NOT POSSIBLE TO DO A VACATION FOR A DAY WITHOUT SCEHDULE
            //VERIFY IF IT'S POSSIBLE TO SCHEDULE VACATIONS ON THAT DAY
            if (employeesNotAllowVacations != null && employeesNotAllowVacations.Count > 0 &&
                employeesNotAllowVacations.FirstOrDefault(x => x.StartDate <= dayOfProccess && x.EndDate >= dayOfProccess) != null)
            {
                // Blocked periods are matched inclusively on both ends against the day's date.
                return new ResultDto<List<VacationDto>>
                {
                    Success = false,
                    ErrorType = ErrorType.VactionsDaysNotAllowed,
                    ErrorMessage = $"{Resx.VactionsDaysNotAllowed} {employeeDto.Number} - {employeeDto.Name}"
                };
            }

            //VERIFY IF THE DAY IS LOCKED OR NOT
            if (CheckIfDayIsLocked(null, idEmployee, dayOfProccess))
            {
                // A locked day cannot change, so it is refused before anything is written.
                return new ResultDto<List<VacationDto>>
                {
                    Success = false,
                    ErrorType = ErrorType.ValidatedDayItIsNotPossibleToMakeChanges,
                    ErrorMessage = $"{Resx.ValidatedDayItIsNotPossibleToMakeChanges} {employeeDto.Number} - {employeeDto.Name}"
                };
            }

            // A day qualifies when vacations without schedule are allowed, or when it has a
            // schedule and is not a holiday. Otherwise nothing is saved and the success result at
            // the end is returned with no Data.
            if (_logic.Parameters.ParametersDto.VacationsWithoutSchedule || (schedule != null && schedule.EmployeeHasSchedule && !VerifyHolidays(dayOfProccess, idEmployee)))
            {
                if (idTypeVac == AppIdentifiers.idVacationsDay)
                {
                    // A full day uses the schedule's entry and exit times when the employee has a
                    // schedule and is not Isento. Otherwise it covers the whole calendar day.
                    vacationDto.NumberDays = 1;
                    if (schedule != null && schedule.EmployeeHasSchedule && !schedule.Isento)
                    {
                        vacationStart = schedule.EntryHourDate;
                        vacationEnd = schedule.ExitHourDate;
                    }
                    else
                    {
                        vacationStart = vacationStart.Date;
                        vacationEnd = AppConstants.GetEndDay(vacationStart);
                    }
                }
                else
                {
                    // Half days count 0.5. The time window depends on whether a schedule exists
                    // and whether it is Isento.
                    vacationDto.NumberDays = 0.5F;
                    if (schedule != null && schedule.EmployeeHasSchedule)
                    {
                        // For Isento schedules the window is centred on the middle of the day and
                        // is half of MinWorkHours long. Example: StartOfDay 00:00 and EndOfDay
                        // 23:59 give an end of 24:00 and a midpoint of 12:00. With MinWorkHours
                        // 08:00, morning is 08:00–12:00 and afternoon 12:00–16:00.
                        if (schedule.Isento)
                        {
                            //valores teoricos apenas - O calculo está depois de aprovar as ferias
                            DateTime shedEnd = schedule.EndOfDay.AddMinutes(1);
                            DateTime shedStart = schedule.StartOfDay;
                            var middleOfDay = shedStart.AddTicks((shedEnd - schedule.StartOfDay).Ticks / 2);
                            // MinWorkHours is a DateTime whose time of day is used as a duration.
                            var halfHours = new TimeSpan(schedule.MinWorkHours.TimeOfDay.Ticks / 2);

                            if (idTypeVac == AppIdentifiers.idVacationsMorning)
                            {
                                vacationStart = middleOfDay - halfHours;
                                vacationEnd = middleOfDay;
                            }
                            else if (idTypeVac == AppIdentifiers.idVacationsAfternoon)
                            {
                                vacationStart = middleOfDay;
                                vacationEnd = middleOfDay + halfHours;
                            }
                        }
                        else
                        {
                            // For fixed schedules, morning starts at entry and afternoon ends at
                            // exit, each lasting half of MinWorkHours. Example: entry 09:00, exit
                            // 18:00, MinWorkHours 08:00 gives morning 09:00–13:00 and afternoon
                            // 14:00–18:00.
                            if (idTypeVac == AppIdentifiers.idVacationsMorning)
                            {
                                vacationStart = schedule.EntryHourDate;
                                vacationEnd = vacationStart.Add(new TimeSpan(schedule.MinWorkHours.TimeOfDay.Ticks / 2));
                            }
                            else if (idTypeVac == AppIdentifiers.idVacationsAfternoon)
                            {
                                vacationEnd = schedule.ExitHourDate;
                                vacationStart = vacationEnd.Add(-new TimeSpan(schedule.MinWorkHours.TimeOfDay.Ticks / 2));
                            }
                        }
                    }
                    else
                    {
                        // Without a schedule, which is only possible when VacationsWithoutSchedule
                        // is on, fixed windows of 09:00–13:00 and 14:00–18:00 are used.
                        if (idTypeVac == AppIdentifiers.idVacationsMorning)
                        {
                            vacationStart = vacationStart.Date.AddHours(9);
                            vacationEnd = vacationStart.AddHours(4);
                        }
                        else if (idTypeVac == AppIdentifiers.idVacationsAfternoon)
                        {
                            vacationStart = vacationStart.Date.AddHours(14);
                            vacationEnd = vacationStart.AddHours(4);
                        }
                    }
                }

                // Every field is overwritten from the arguments, so an edited record takes the new
                // type, times, observations and approval state.
                vacationDto.IdEmployees = idEmployee;
                vacationDto.DateOfProccess = dayOfProccess;
                vacationDto.StartDate = vacationStart;
                vacationDto.EndDate = vacationEnd;
                vacationDto.TypeVacation = idTypeVac;
                vacationDto.Observations = observations;
                vacationDto.Approved = approved;
                vacationDto.ApprovedBySuperior = approvedBySuperior;

                //UPDATE VACATION
                bool success;
                // New records are added and then linked to the employee through the junction,
                // using the IdVacations held by the DTO after Add. Updates skip the junction.
                if (vacationDto.IsNew)
                {
                    success = _logic.CrudService.Add(vacationDto);
                    if (success)
                    {
                        _logic.VacationRepository.AddEmployeeVacationsJunction(idEmployee, vacationDto.IdVacations);
                    }
                }
                else
                {
                    success = _logic.CrudService.Update(vacationDto);
                }

                if (success)
                {
                    // The list of dates passed on is just this one day formatted as text.
                    ProcessVacationsSuccess(idEmployee, vacationDto.IdVacations, approved, dayOfProccess, DateTimeHelper.DateTimeToString(dayOfProccess), portalUrl);

                    return new ResultDto<List<VacationDto>>
                    {
                        Success = true,
                        Data = new List<VacationDto> { vacationDto }
                    };
                }

                // The follow-up work is only done after a successful save.
                return new ResultDto<List<VacationDto>>
                {
                    Success = false,
                    ErrorType = ErrorType.Error,
                    ErrorMessage = $"{Resx.Error} {employeeDto.Number} - {employeeDto.Name}"
                };
            }

            // Success without Data marks a day that was skipped rather than saved.
            return new ResultDto<List<VacationDto>> { Success = true };
        }

        /// <summary>
        /// Returns the number of vacation days the range is worth. When VacationsWithoutSchedule is
        /// on it returns calendar days even for half-day types: 3rd to 5th gives 3.
        /// </summary>
        private double CalculateNumbDaysVacations(Guid idEmployee, DateTime startDate, DateTime endDate, Guid idTypeVac,
            Dictionary<DateTime, ScheduleDto> schedulesDictionary)
        {
            if (_logic.Parameters.ParametersDto.VacationsWithoutSchedule)
            {
                return (endDate.Date - startDate.Date).TotalDays + 1;
            }

            // Each scheduled, non-holiday day adds 1 for a full day or 0.5 for a half day.
            // Example: Monday to Sunday with Monday–Friday scheduled and a half-day type gives
            // 2.5.
            double vacations = 0;
            for (var day = startDate.Date; day <= endDate.Date; day = day.AddDays(1))
            {
                //ONLY PROCESS DAYS IN WHICH THE EMPLOYEE HAS SCHEDULES AND IS NOT A HOLIDAY
                if (schedulesDictionary.ContainsKey(day) && schedulesDictionary[day].EmployeeHasSchedule && !VerifyHolidays(day, idEmployee))
                {
                    if (idTypeVac == AppIdentifiers.idVacationsDay)
                    {
                        vacations += 1;
                    }
                    else
                    {
                        vacations += 0.5;
                    }
                }
            }

            return vacations;
        }

        /// <summary>
        /// Alerts go out only for records not approved: one for vacation faults and one for marked
        /// vacations, each with a link to the employee's vacation page for that date. Approval rows
        /// and tracking requests are then updated, and the year's resume is refreshed.
        /// </summary>
        private void ProcessVacationsSuccess(Guid idEmployee, Guid idVacations, bool approved,
            DateTime dayOfProccess, string listOfDates, string portalUrl)
        {
            if (!approved)
            {
                NeedToSendAlert(idEmployee, AppIdentifiers.idAlertsTypeEmployeesVacationsFaults, dayOfProccess, "", "", "", "", "", idVacations, "",
                    "AbsencesVacations/Vacations.aspx?idEmployee=" + idEmployee + "&date=" + dayOfProccess.ToString("yyyy-MM-dd"),
                    listOfDates, portalUrl, Resx.Vacations);

                NeedToSendAlert(idEmployee, AppIdentifiers.idAlertsTypeMarkVacations, dayOfProccess, "", "", "", "", "", idVacations, "",
                    "AbsencesVacations/Vacations.aspx?idEmployee=" + idEmployee + "&date=" + dayOfProccess.ToString("yyyy-MM-dd"),
                    listOfDates, portalUrl, Resx.Vacations);
            }

            //UPDATE TRACKING REQUEST APPROVAL
            AddOrUpdateApprovals("vacations", idVacations, _logic.EmployeeDetails.Employee.IdEmployees, idEmployee,
                approved, true);
            CheckTrackingRequests(idVacations, "vacations", idEmployee, approved, false, _logic.EmployeeDetails.Employee.IdEmployees);

            //UPDATE EMPLOYEE VACATIONS RESUME
            RefreshVacationsResume(idEmployee, dayOfProccess.Year);

            //RECALC DATA
            if (_logic.Parameters.ParametersDto.AutomaticRecalcData)
            {
                // Recalculation of the day's data runs only when AutomaticRecalcData is enabled.
                RecalcData(idEmployee, dayOfProccess, false);
            }
        }

        /// <summary>
        /// Gets the VacationResume from the database. If it doesn't exist a new one is created and returned.
        /// </summary>
        /// <param name="idEmployee"></param>
        /// <param name="year"></param>
        /// <returns></returns>
        public VacationResumeDto GetVacationResumeDto(Guid idEmployee, int year)
        {
            // Reads the stored resume for the employee and year. If none exists it is calculated
            // by CalcVacationsResume.
            return _logic.CrudService.GetByColumns<VacationResumeDto>(new Dictionary<string, object>
            {
                { "idEmployee", idEmployee },
                { "year", year }
            }).FirstOrDefault() ?? CalcVacationsResume(idEmployee, year);
        }

        #endregion

        /// <summary>
        /// Builds a new list on every call, so callers may change it without touching the cached
        /// table.
        /// </summary>
        public List<TaskManagementDto> GetTaskManagementsWithTime()
        {
            // A fixed entry with code "0" always comes first, followed by the cached task
            // managements when there are any.
            var list = new List<TaskManagementDto>
            {
                new TaskManagementDto { Code = "0", Name = "Assiduidade" }
            };
            if (_logic.AuxiliarTables.TaskManagements != null && _logic.AuxiliarTables.TaskManagements.Count > 0)
            {
                list.AddRange(_logic.AuxiliarTables.TaskManagements);
            }
            return list;
        }

        /// <summary>
        /// Builds, for each general id, the shortened names of the employees who approved it and
        /// whether the current user is among them. Empty or null input, or no approval rows, gives
        /// an empty dictionary.
        /// </summary>
        public Dictionary<Guid, ApprovalInfoDto> GetApprovalsInfoByIdGeneralList(List<Guid> idGeneralList)
        {
            if (idGeneralList == null || idGeneralList.Count == 0)
            {
                return new Dictionary<Guid, ApprovalInfoDto>();
            }

            // Rows come in ascending CreatedAt order, which matters below when several rows share
            // an id.
            var approvals = _logic.CrudService.GetByFilter<ApprovalDto>(
                CrudFilter.In("idGeneral", idGeneralList),
                CrudOrderBy.Ascending("CreatedAt")
            );

            if (approvals == null || approvals.Count == 0)
            {
                return new Dictionary<Guid, ApprovalInfoDto>();
            }

            // The current user's id is used to set HasApproved.
            var currentUserId = _logic.EmployeeDetails.IdEmployee;

            // Only employees with a non-blank name enter the map. Approvers without a name are
            // still checked for HasApproved but get no name.
            var employeeNames = _logic.AuxiliarTables.Employees?
                .Where(x => !string.IsNullOrWhiteSpace(x.Name))
                .ToDictionary(x => x.IdEmployees, x => x.Name)
                ?? new Dictionary<Guid, string>();

            // The capacity is only a size hint. Entries are keyed by IdGeneral, not by approval
            // row.
            var approvalInfoDictionary = new Dictionary<Guid, ApprovalInfoDto>(approvals.Count);

            foreach (var approval in approvals)
            {
                bool hasApproved = false;
                var approvedByNames = new List<string>();

                if (!string.IsNullOrWhiteSpace(approval.IdEmployeesWhoApproved))
                {
                    // Approver ids are stored as one semicolon-separated string. Empty pieces are
                    // dropped and pieces that are not valid GUIDs are skipped.
                    var employeeIds = approval.IdEmployeesWhoApproved.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var idString in employeeIds)
                    {
                        if (Guid.TryParse(idString, out Guid employeeId))
                        {
                            if (employeeId == currentUserId)
                            {
                                hasApproved = true;
                            }
                            if (employeeNames.TryGetValue(employeeId, out string employeeName))
                            {
                                // Encurtar o nome para Primeiro Nome + último nome
                                var nameParts = employeeName.Split(' ');
                                if (nameParts.Length > 1)
                                {
                                    approvedByNames.Add($"{nameParts[0]} {nameParts[nameParts.Length - 1]}");
                                }
                                else
                                {
                                    approvedByNames.Add(employeeName);
                                }
                            }
                        }
                    }
                }

                // The indexer overwrites, so when several rows share an IdGeneral the newest by
                // CreatedAt wins.
                approvalInfoDictionary[approval.IdGeneral] = new ApprovalInfoDto
                {
                    ApprovedByNames = string.Join("; ", approvedByNames),
                    HasApproved = hasApproved
                };
            }

            return approvalInfoDictionary;
        }

        public string GetCodeFromTypeExtraHours(Guid idTypeExtraHours)
        {
            // An unknown id gives an empty string rather than null.
            var type = _logic.AuxiliarTables.TypeExtraHours.FirstOrDefault(x => x.IdTypeExtraHours == idTypeExtraHours);
            if (type == null) return "";
            return type.Code;
        }

        /// <summary>
        /// Reads the threshold from the employee's parameters as returned by
        /// GetEmployeeParametersDto.
        /// </summary>
        public int GetMinExtraHoursToExport(EmployeeDto employee) => GetEmployeeParametersDto(employee).MinExtraHoursToExport;
    }
}
