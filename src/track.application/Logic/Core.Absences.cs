/*
 * Records employee absences one day at a time and saves them with any attached justification
 * files. ProcessSingleDayAbsence finds the day's schedule and rejects locked days. For single-day
 * requests it also rejects days without a usable schedule. It clamps the request to the schedule,
 * and to its fixed periods when the reason asks for it, checks the vacation balance for reasons
 * that discount from vacations, and then creates or updates the absence through AddAbsence or
 * UpdateAbsence. Each successful save runs ProcessAbsencesSuccess, which sends alerts, records
 * approvals and triggers recalculations. ValidateAbsenceDuration checks a requested range against
 * a reason's limits, and CheckIfReasonDeleteVacationDay removes a same-day vacation and returns
 * its days to the yearly resume.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using track.application.Dtos.Aggregates;
using track.application.Dtos.Helpers;
using track.application.Helpers;
using track.domain;
using track.domain.Constants;
using track.domain.Entities;
using track.domain.Enums;
using track.infrastructure.logging;
using track.resources.Resources.Localization;

namespace track.application.Logic
{
    public partial class Core
    {
        /// <summary>
        /// Fills and saves the given absenceDto for one day, or saves one absence per fixed period,
        /// and returns the saved absences in Data. Rejections come back with Success false and a
        /// specific ErrorType. The generic Error result is reached only when the add or update
        /// returns null. When the day has a usable schedule, the scheduled path runs even if
        /// consecutiveDays is true. The consecutive-days branch further down is reached only when
        /// there is no schedule or the schedule reports no working hours.
        /// </summary>
        private ResultDto<List<AbsenceDto>> ProcessSingleDayAbsence(AbsenceDto absenceDto, Guid idEmployee, DateTime absenceStart, DateTime absenceEnd, Guid idReason, string comments, bool consecutiveDays, string absenceJustificationPath, string portalUrl, ReasonDto reasonDto, EmployeeDto employeeDto, bool approved, bool approvedBySuperior, List<VacationDto> allVacations, Dictionary<DateTime, ScheduleDto> schedulesDictionary, List<WorkResumeAggregateDto> workResumeList, DateTime originalStartDate, DateTime originalEndDate)
        {
            ScheduleDto schedule;

            // A request running from exactly 00:00 to 23:59 is treated as a whole day and matched
            // on the schedule's calendar date. Any other request is matched to the schedule whose
            // StartOfDay–EndOfDay window contains the start time. If such a window spans midnight,
            // the chosen schedule's Date can differ from absenceStart.Date.
            if (absenceStart.TimeOfDay == TimeSpan.Zero && absenceEnd.Hour == 23 && absenceEnd.Minute == 59)
            {
                schedule = schedulesDictionary.Values.FirstOrDefault(x => absenceStart.Date == x.Date);
            }
            else
            {
                schedule = schedulesDictionary.Values.FirstOrDefault(x => absenceStart >= x.StartOfDay && absenceStart <= x.EndOfDay);
            }

            // Without a matching schedule, the absence is booked on the calendar date of the
            // start. The formatted date string is only passed on to the alert calls.
            DateTime dayOfProccess = schedule != null ? schedule.Date : absenceStart.Date;
            string stringDatesProccessed = DateTimeHelper.DateTimeToStringOnlyDate(dayOfProccess);
            var workResume = workResumeList.FirstOrDefault(x => x.WorkResume != null && x.WorkResume.Date == dayOfProccess);

            // A day whose work resume is locked for this employee cannot receive absences, so the
            // method stops before any vacation is deleted or any record is written.
            if (workResume != null && workResume.WorkResume != null && CheckIfDayIsLocked(workResume.WorkResume, idEmployee, dayOfProccess))
            {
                return new ResultDto<List<AbsenceDto>>
                {
                    Success = false,
                    ErrorType = ErrorType.ValidatedDayItIsNotPossibleToMakeChanges,
                    ErrorMessage = $"{Resx.ValidatedDayItIsNotPossibleToMakeChanges} {employeeDto.Number} - {employeeDto.Name}"
                };
            }

            // With no schedule, the holiday check receives absenceStart including its time of day,
            // not just its date.
            bool isHoliday = VerifyHolidays(schedule != null ? schedule.Date : absenceStart, idEmployee);

            // Only single-day requests are refused here for lacking a schedule. Consecutive-day
            // requests carry on and are stored as whole-day markers further down.
            if (!consecutiveDays)
            {
                bool employeeHasSchedule = schedule != null && schedule.EmployeeHasSchedule;

                // Verificar se é um dia de trabalho válido:
                // - Tem horário
                // - Se for feriado, só pode aplicar falta em dia-a-dia se a presença no feriado estiver configurada
                // - Motivo tem de ter AddAbsencesOnHolidaysIfHaveSchedule activo para permitir aplicar faltas em dias de horário
                if (!employeeHasSchedule || employeeHasSchedule && isHoliday && !reasonDto.AddAbsencesOnHolidaysIfHaveSchedule)
                {
                    return new ResultDto<List<AbsenceDto>>
                    {
                        Success = false,
                        ErrorType = ErrorType.TheEmployeeHasNoDefinedWorkSchedule,
                        ErrorMessage = $"{Resx.TheEmployeeHasNoDefinedWorkSchedule} {employeeDto.Number} - {employeeDto.Name}"
                    };
                }
            }

            // From here on the day has working hours. Every save in this block uses the interval
            // after it has been clamped to the schedule.
            if (schedule != null && schedule.EmployeeHasSchedule)
            {
                // This runs before the vacation-balance check, so a vacation removed here stays
                // removed even if that check later rejects the absence.
                CheckIfReasonDeleteVacationDay(reasonDto.DeleteVacationDay, dayOfProccess, idEmployee, allVacations);

                var minWorkHours = schedule.MinWorkHours;

                if (schedule.WeekSchedule && minWorkHours.Hour == 0 && minWorkHours.Minute == 0 && minWorkHours.Second == 0 && dayOfProccess.DayOfWeek != DayOfWeek.Saturday && dayOfProccess.DayOfWeek != DayOfWeek.Sunday && !isHoliday)
                {
                    var minHoursLeft = TimeSpan.FromMinutes(schedule.MinutesMinWeekWorkHours).TotalHours / 5;
                    minWorkHours = minWorkHours.AddHours(minHoursLeft);
                }

                // Sums the durations of breaks whose ProccessTimeAndMovs flag is off. For example,
                // breaks of 30 and 15 minutes give 45 minutes, which CalculateAbsenceTime receives
                // separately from the interval.
                var nonPayingBreaks = new TimeSpan(schedule.BreaksList.Where(x => !x.ProccessTimeAndMovs).Sum(x => x.TsDuration.Ticks));

                // Keeps both ends inside the scheduled entry and exit times. For example, a
                // request for 07:00–20:00 on a 09:00–18:00 schedule becomes 09:00–18:00.
                if (absenceStart < schedule.EntryHourDate) { absenceStart = schedule.EntryHourDate; }
                if (absenceStart > schedule.ExitHourDate) { absenceStart = schedule.ExitHourDate; }
                if (absenceEnd < schedule.EntryHourDate) { absenceEnd = schedule.EntryHourDate; }
                if (absenceEnd > schedule.ExitHourDate) { absenceEnd = schedule.ExitHourDate; }

                if (reasonDto.AdjustFixedPeriod == 1)
                {
                    if (schedule.Fixed1 && schedule.Fixed2)
                    {
                        // With SeparateFixedPeriod, each fixed period gets its own absence, built
                        // from the intersection with the request. The passed absenceDto is not
                        // saved and the vacation-balance check is skipped. The result is Success
                        // true even if neither intersection was non-empty and the list is
                        // therefore empty.
                        if (reasonDto.SeparateFixedPeriod == 1)
                        {
                            var resultsSeparateFixed = new List<AbsenceDto>();

                            var resultSeparateFixed = ProcessFixedPeriodAbsence(idEmployee, idReason, dayOfProccess, absenceStart, absenceEnd, schedule.FixedStart1Date, schedule.FixedStop1Date, comments, approved, approvedBySuperior, absenceJustificationPath, originalStartDate, originalEndDate, stringDatesProccessed, portalUrl, reasonDto.Name);

                            if (resultSeparateFixed != null)
                            {
                                resultsSeparateFixed.Add(resultSeparateFixed);
                            }

                            resultSeparateFixed = ProcessFixedPeriodAbsence(idEmployee, idReason, dayOfProccess, absenceStart, absenceEnd, schedule.FixedStart2Date, schedule.FixedStop2Date, comments, approved, approvedBySuperior, absenceJustificationPath, originalStartDate, originalEndDate, stringDatesProccessed, portalUrl, reasonDto.Name);

                            if (resultSeparateFixed != null)
                            {
                                resultsSeparateFixed.Add(resultSeparateFixed);
                            }

                            return new ResultDto<List<AbsenceDto>>
                            {
                                Success = true,
                                Data = resultsSeparateFixed
                            };
                        }
                        else
                        {
                            // Limits the interval to the span from the first fixed start to the
                            // second fixed stop, then moves an end that falls in the gap between
                            // periods to the nearest period edge. With periods 09:00–12:00 and
                            // 14:00–18:00, a request for 13:00–17:00 starts at 14:00, and a
                            // request for 10:00–13:00 ends at 12:00.
                            if (absenceStart < schedule.FixedStart1Date) { absenceStart = schedule.FixedStart1Date; }
                            if (absenceEnd > schedule.FixedStop2Date) { absenceEnd = schedule.FixedStop2Date; }
                            if (absenceStart > schedule.FixedStop1Date && absenceStart < schedule.FixedStart2Date) { absenceStart = schedule.FixedStart2Date; }
                            if (absenceEnd < schedule.FixedStart2Date && absenceEnd > schedule.FixedStop1Date) { absenceEnd = schedule.FixedStop1Date; }
                        }
                    }
                    else if (schedule.Fixed1)
                    {
                        // Only the first fixed period exists, so the interval is narrowed to it.
                        // The second-period case below works the same way.
                        if (absenceStart < schedule.FixedStart1Date) { absenceStart = schedule.FixedStart1Date; }
                        if (absenceEnd > schedule.FixedStop1Date) { absenceEnd = schedule.FixedStop1Date; }
                    }
                    else if (schedule.Fixed2)
                    {
                        if (absenceStart < schedule.FixedStart2Date) { absenceStart = schedule.FixedStart2Date; }
                        if (absenceEnd > schedule.FixedStop2Date) { absenceEnd = schedule.FixedStop2Date; }
                    }
                }

                // The returned span sets the stored Hours and Minutes and also feeds the
                // vacation-balance check below.
                var ts = CalculateAbsenceTime(schedule, dayOfProccess, absenceStart, absenceEnd, nonPayingBreaks);

                // Validação consumo de dias de férias
                if (reasonDto.DiscountFromVacations == 1)
                {
                    // The balance is taken for the year of the booked day. Older days count only
                    // when OlderApproved is set, and no check is made if no resume exists. For
                    // example, Total 22, approved Older 3 and Used 24.5 leave 0.5: an absence
                    // longer than half the expected hours is rejected, while a shorter one is
                    // allowed.
                    var vacationResm = GetVacationResumeDto(idEmployee, dayOfProccess.Year);
                    if (vacationResm != null)
                    {
                        var olderDaysAvailable = vacationResm.OlderApproved ? vacationResm.Older : 0f;
                        var availableDays = (vacationResm.Total + olderDaysAvailable) - vacationResm.Used;

                        // Caso a falta seja de um dia ou mais OU algum periodo de tempo superior ao horario de trabalho não pode consumir mais que 1 dia de férias (daí o >=1)
                        // Considera que se for mais de meio dia de trabalho é conta como um dia completo de falta, não permitindo mais de metade do ts total
                        if ((ts.Days > 0 || ts.TotalHours > schedule.TsExpectedWorkHours.TotalHours / 2) && availableDays < 1)
                        {
                            return new ResultDto<List<AbsenceDto>>
                            {
                                Success = false,
                                ErrorType = ErrorType.CannotSelectMoreDaysThanTheDaysYouHaveAvailable,
                                ErrorMessage = $"{Resx.CannotSelectMoreDaysThanTheDaysYouHaveAvailable} {employeeDto.Number} - {employeeDto.Name}"
                            };
                        }
                        // Caso contrário não permite pedir faltas, se não tiver nem 1/2 dia
                        else if (availableDays <= 0)
                        {
                            return new ResultDto<List<AbsenceDto>>
                            {
                                Success = false,
                                ErrorType = ErrorType.CannotSelectMoreDaysThanTheDaysYouHaveAvailable,
                                ErrorMessage = $"{Resx.CannotSelectMoreDaysThanTheDaysYouHaveAvailable} {employeeDto.Number} - {employeeDto.Name}"
                            };
                        }
                    }
                }

                // For exempt or weekly schedules, the stored interval is rebuilt to be centred on
                // the middle of the day window. For example, a window of 00:00–23:59 gives a
                // 24-hour span and a midpoint of 12:00, so a 4-hour absence is stored as
                // 10:00–14:00.
                if (schedule.Isento || schedule.WeekSchedule)
                {
                    var middleTime = schedule.EndOfDay.AddMinutes(1) - schedule.StartOfDay;
                    var middleMarker = schedule.StartOfDay.AddTicks(middleTime.Ticks / 2);

                    var halfTime = new TimeSpan(ts.Ticks / 2);

                    absenceStart = middleMarker - halfTime;
                    absenceEnd = middleMarker + halfTime;
                }

                // The caller's absenceDto is modified in place. Its Hours and Minutes hold only
                // the hour and minute components of ts.
                absenceDto.IdEmployees = idEmployee;
                absenceDto.DateOfProccess = dayOfProccess;
                absenceDto.StartDate = absenceStart;
                absenceDto.EndDate = absenceEnd;
                absenceDto.Reason = idReason;
                absenceDto.Comments = comments;
                absenceDto.Approved = approved;
                absenceDto.Hours = ts.Hours;
                absenceDto.Minutes = ts.Minutes;
                absenceDto.ApprovedBySuperior = approvedBySuperior;
                absenceDto.SetBySoftware = false;

                var success = false;

                // IsNew decides between insert and update. A null result from either call counts
                // as failure and ends at the generic error below.
                if (absenceDto.IsNew)
                {
                    success = AddAbsence(absenceDto, absenceJustificationPath) != null;
                }
                else
                {
                    success = UpdateAbsence(absenceDto, absenceJustificationPath) != null;
                }

                if (success)
                {
                    // Alerts and recalculation use the dates originally requested, not the clamped
                    // interval.
                    ProcessAbsencesSuccess(idEmployee, absenceDto.IdAbsences, idReason, approved, dayOfProccess, originalStartDate, originalEndDate, stringDatesProccessed, portalUrl, reasonDto.Name);

                    return new ResultDto<List<AbsenceDto>>
                    {
                        Success = true,
                        Data = new List<AbsenceDto> { absenceDto }
                    };
                }
            }
            // Nos dias consecutivos consideramos todos, mesmo se não tiver horário!
            else if (consecutiveDays)
            {
                // Here the absence is recorded as a whole-day marker: a zero-length interval with
                // NumberDays 1 and no hours or minutes.
                CheckIfReasonDeleteVacationDay(reasonDto.DeleteVacationDay, dayOfProccess, idEmployee, allVacations);

                // The marker sits at the midpoint of the schedule window, or at 12:00 when there
                // is no schedule. For example, a window of 06:00–22:00 puts it at 14:00.
                var middleOfDayStartDate = schedule != null ? schedule.StartOfDay + TimeSpan.FromTicks((schedule.EndOfDay - schedule.StartOfDay).Ticks / 2) : new DateTime(dayOfProccess.Year, dayOfProccess.Month, dayOfProccess.Day, 12, 0, 00);

                absenceDto.IdEmployees = idEmployee;
                absenceDto.DateOfProccess = dayOfProccess;
                absenceDto.StartDate = middleOfDayStartDate;
                absenceDto.EndDate = middleOfDayStartDate;
                absenceDto.Reason = idReason;
                absenceDto.Comments = comments;
                absenceDto.Approved = approved;
                absenceDto.Hours = 0;
                absenceDto.Minutes = 0;
                absenceDto.ApprovedBySuperior = approvedBySuperior;
                absenceDto.SetBySoftware = false;
                absenceDto.NumberDays = 1;

                bool success;
                if (absenceDto.IsNew)
                {
                    success = AddAbsence(absenceDto, absenceJustificationPath) != null;
                }
                else
                {
                    success = UpdateAbsence(absenceDto, absenceJustificationPath) != null;
                }

                if (success)
                {
                    ProcessAbsencesSuccess(idEmployee, absenceDto.IdAbsences, idReason, approved, dayOfProccess, originalStartDate, originalEndDate, stringDatesProccessed, portalUrl, reasonDto.Name);

                    return new ResultDto<List<AbsenceDto>>
                    {
                        Success = true,
                        Data = new List<AbsenceDto> { absenceDto }
                    };
                }
            }

            // Reached only when saving the absence failed on either path.
            return new ResultDto<List<AbsenceDto>>
            {
                Success = false,
                ErrorType = ErrorType.Error,
                ErrorMessage = Resx.Error
            };
        }
        /// <summary>
        /// Returns null when the range is acceptable; otherwise it returns the first failing check,
        /// in the order min days, max days, min minutes, max minutes. A limit of 0 or less disables
        /// that check. Fractional days and minutes are compared. For example, with
        /// MaxDurationMinutes 120, a range of 09:00–11:30 gives 150 minutes and is rejected.
        /// </summary>
        private DurationValidationResult ValidateAbsenceDuration(ReasonDto reasonDto, DateTime startDate, DateTime endDate, EmployeeDto employeeDto)
        {
            var absenceTimeSpan = endDate - startDate;

            // Duração min em dias
            if (reasonDto.MinDuration > 0 && absenceTimeSpan.TotalDays < reasonDto.MinDuration)
            {
                return new DurationValidationResult
                {
                    ErrorType = ErrorType.DoNotHaveTheMinimumNumberOfDaysSelectedToUseThisAbsenceReason,
                    ErrorMessage = $"{Resx.NotHaveTheMinimumNumberOfDaysSelectedToUseThisAbsence} {employeeDto.Number} - {employeeDto.Name}"
                };
            }

            // Duração máx em dias
            if (reasonDto.MaxDuration > 0 && absenceTimeSpan.TotalDays > reasonDto.MaxDuration)
            {
                return new DurationValidationResult
                {
                    ErrorType = ErrorType.SelectedMorDaysThanAllowedToBeAbleToUseThisAbsenceReason,
                    ErrorMessage = $"{Resx.HaveSelectedMoreDaysThanAllowedToBeAbleToUseThisAbsenceReason} {employeeDto.Number} - {employeeDto.Name}"
                };
            }

            // Duração min em minutos
            if (reasonDto.MinDurationMinutes > 0 && absenceTimeSpan.TotalMinutes < reasonDto.MinDurationMinutes)
            {
                return new DurationValidationResult
                {
                    ErrorType = ErrorType.SelectedLessTimeThanAllowedToBeAbleToUseThisAbsenceReason,
                    ErrorMessage = $"{Resx.DoNotHaveTheMinimumTimeSelectedSoYouCanUseThisAbsenceRatio} {employeeDto.Number} - {employeeDto.Name}"
                };
            }

            // Duração máx em minutos
            if (reasonDto.MaxDurationMinutes > 0 && absenceTimeSpan.TotalMinutes > reasonDto.MaxDurationMinutes)
            {
                return new DurationValidationResult
                {
                    ErrorType = ErrorType.SelectedLongerThanAllowedToBeAbleToUseThisAbsenceRatio,
                    ErrorMessage = $"{Resx.SelectedLongerThanAllowedToBeAbleToUseThisAbsenceRatio} {employeeDto.Number} - {employeeDto.Name}"
                };
            }

            return null;
        }
        /// <summary>
        /// Saves the part of the request that overlaps one fixed period and returns it, or returns
        /// null if the overlap is empty or the save fails. For example, a request for 10:00–16:00
        /// and a period of 14:00–18:00 give 14:00–16:00 with a duration of 2 hours.
        /// ProcessAbsencesSuccess runs here for each saved part, so the caller does not call it
        /// again.
        /// </summary>
        private AbsenceDto ProcessFixedPeriodAbsence(Guid idEmployee, Guid idReason, DateTime dayOfProccess, DateTime absenceStart, DateTime absenceEnd, DateTime fixedStart, DateTime fixedEnd, string comments, bool approved, bool approvedBySuperior, string absenceJustificationPath, DateTime originalStartDate, DateTime originalEndDate, string stringDatesProccessed, string portalUrl, string reasonName)
        {
            DateTime fixedAbsenceStart = fixedStart > absenceStart ? fixedStart : absenceStart;
            DateTime fixedAbsenceEnd = fixedEnd < absenceEnd ? fixedEnd : absenceEnd;

            if (fixedAbsenceStart < fixedAbsenceEnd)
            {
                var resultAbsenceFixed = AddAbsence(idEmployee, idReason, dayOfProccess, fixedAbsenceStart, fixedAbsenceEnd, fixedAbsenceEnd - fixedAbsenceStart, comments, approved, false, "", approvedBySuperior, absenceJustificationPath);

                if (resultAbsenceFixed != null)
                {
                    ProcessAbsencesSuccess(idEmployee, resultAbsenceFixed.IdAbsences, idReason, approved, dayOfProccess, originalStartDate, originalEndDate, stringDatesProccessed, portalUrl, reasonName);

                    return resultAbsenceFixed;
                }
            }

            return null;
        }
        /// <summary>
        /// Follow-up work that each successfully saved absence needs. Unapproved absences raise two
        /// alert types, each linking to the consultation page for the employee and the start date
        /// formatted as yyyy-MM-dd. Contingent values, approval records and tracking requests are
        /// then updated. The employee held in _logic.EmployeeDetails is passed as the other party
        /// to approvals and tracking. A full data recalculation over startDate–endDate runs only
        /// when AutomaticRecalcData is enabled.
        /// </summary>
        private void ProcessAbsencesSuccess(Guid idEmployee, Guid idAbsence, Guid idReason, bool approved, DateTime dayOfProccess, DateTime startDate, DateTime endDate, string listOfDates, string portalUrl, string reasonName)
        {
            if (!approved)
            {
                NeedToSendAlert(idEmployee, AppIdentifiers.idAlertsTypeEmployeesVacationsFaults, startDate, "", "", "", "", "", idAbsence, "", "AbsencesVacations/FormConsultAbsences.aspx?idEmployee=" + idEmployee + "&date=" + startDate.ToString("yyyy-MM-dd"), listOfDates, portalUrl, Resx.Absence, reasonName);
                NeedToSendAlert(idEmployee, AppIdentifiers.idAlertsTypeMarkAbsences, startDate, "", "", "", "", "", idAbsence, "", "AbsencesVacations/FormConsultAbsences.aspx?idEmployee=" + idEmployee + "&date=" + startDate.ToString("yyyy-MM-dd"), listOfDates, portalUrl, Resx.Absence, reasonName);
            }

            RecalcEmployeeContingentValues(idEmployee, dayOfProccess, idReason);
            AddOrUpdateApprovals("absences", idAbsence, _logic.EmployeeDetails.Employee.IdEmployees, idEmployee, approved, true);
            CheckTrackingRequests(idAbsence, "absences", idEmployee, approved, false, _logic.EmployeeDetails.Employee.IdEmployees);

            if (_logic.Parameters.ParametersDto.AutomaticRecalcData)
            {
                RecalcData(idEmployee, startDate, endDate, false);
            }
        }
        public void CheckIfReasonDeleteVacationDay(bool deleteVacationDay, DateTime date, Guid idEmployee, List<VacationDto> vacationList)
        {
            if (deleteVacationDay && vacationList != null && vacationList.Count > 0)
            {
                // Takes the first vacation that either starts between the given date and the end
                // of that day or has a DateOfProccess exactly equal to it.
                var vacation = vacationList.FirstOrDefault(x => (x.StartDate >= date && x.StartDate <= AppConstants.GetEndDay(date.Date)) || x.DateOfProccess == date);

                // Vacations shorter than one day are left in place. Only vacations with NumberDays
                // of 1 or more are deleted.
                if (vacation != null && vacation.NumberDays >= 1)
                {
                    if (_logic.VacationRepository.DeleteVacation(idEmployee, vacation.IdVacations))
                    {
                        VacationResumeDto resume = _logic.CrudService.GetByColumns<VacationResumeDto>(new Dictionary<string, object>
                        {
                            { "idEmployee", idEmployee },
                            { "year", date.Year }
                        }).FirstOrDefault();

                        if (resume != null)
                        {
                            // The deleted days are returned to that year's balance. For example,
                            // Used 10 with a one-day vacation becomes 9. Nothing is adjusted if
                            // the delete fails or no resume exists.
                            resume.Used -= vacation.NumberDays;

                            _logic.CrudService.Update(resume);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Método para criar uma ausência.
        /// </summary>
        /// <param name="idEmployees">ID do trabalhador.</param>
        /// <param name="idReasons">ID do motivo.</param>
        /// <param name="date">Data da ausência.</param>
        /// <param name="startDate">Data de início da ausência (é guardado)</param>
        /// <param name="endDate">Data da fim da ausência (é guardado)</param>
        /// <param name="ts">Tempo da ausência.</param>
        /// <param name="comments">Comentários da ausência.</param>
        /// <param name="approved">Estado de aprovação da ausência.</param>
        /// <param name="setBySoftware">Flag que indica se a ausência foi colocada pelo software.</param>
        /// <param name="justify">Texto com a justificação da ausência.</param>
        /// <param name="approvedBySuperior">Flag que indica se a ausência foi aprovada por um superior.</param>
        /// <param name="absenceJustificationPath">Caminho para a justifiçação da ausência.</param>
        /// <returns>A ausência criada.</returns>
        public AbsenceDto AddAbsence(Guid idEmployees, Guid idReasons, DateTime date, DateTime startDate, DateTime endDate, TimeSpan ts, string comments = "", bool approved = true, bool setBySoftware = false, string justify = "", bool approvedBySuperior = true, string absenceJustificationPath = "")
        {
            // Builds a new DTO and delegates to the DTO overload. Hours and Minutes keep only the
            // hour and minute components of ts, so a span of 25 hours would be stored as Hours 1,
            // Minutes 0.
            var absenceDto = new AbsenceDto
            {
                IdEmployees = idEmployees,
                DateOfProccess = date,
                StartDate = startDate,
                EndDate = endDate,
                Reason = idReasons,
                Comments = comments,
                Approved = approved,
                Hours = ts.Hours,
                Minutes = ts.Minutes,
                ApprovedBySuperior = approvedBySuperior,
                SetBySoftware = setBySoftware,
                Justify = justify
            };

            return AddAbsence(absenceDto, absenceJustificationPath);
        }
        /// <summary>
        /// Método para criar uma ausência.
        /// </summary>
        /// <param name="absenceDto">DTO da ausência.</param>
        /// <param name="absenceJustificationPath">Caminho para a justifiçação da ausência.</param>
        /// <returns>A ausência criada.</returns>
        public AbsenceDto AddAbsence(AbsenceDto absenceDto, string absenceJustificationPath = "")
        {
            // The employee–absence junction is written only after the absence record is added
            // successfully; if the add fails, null is returned and nothing else is stored.
            if (_logic.CrudService.Add(absenceDto))
            {
                _logic.AbsenceRepository.AddEmployeeAbsencesJunction(absenceDto.IdEmployees, absenceDto.IdAbsences);

                // Several paths can be given, separated by ';'. Paths that do not exist are
                // skipped without notice. Each existing file is read whole into memory and stored
                // as its own justification record under its file name. An exception is logged but
                // does not undo the absence, so files stored before the error remain while later
                // ones are not stored.
                if (absenceJustificationPath != "")
                {
                    try
                    {
                        string[] justifications = absenceJustificationPath.Split(';');
                        foreach (string justificationPath in justifications)
                        {
                            if (File.Exists(justificationPath))
                            {
                                FileStream fileStream = new FileStream(justificationPath, FileMode.Open);
                                byte[] bytes = new byte[fileStream.Length];
                                // The whole file is read in one call, with its length cast to int.
                                fileStream.Read(bytes, 0, (int)fileStream.Length);
                                fileStream.Close();

                                AbsencesJustificationDto absencesJustificationDto = new AbsencesJustificationDto
                                {
                                    IdAbsences = absenceDto.IdAbsences,
                                    IdEmployees = absenceDto.IdEmployees,
                                    JustificationName = Path.GetFileName(justificationPath),
                                    JustificationBytes = bytes
                                };
                                _logic.CrudService.Add(absencesJustificationDto);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        var currentMethod = MethodBase.GetCurrentMethod().Name;
                        // The log line is prefixed with the client id when one is set.
                        var exceptionMessage = $"{(_logic.ClientId != "" ? _logic.ClientId + " " : "")}Error on {currentMethod}: {ex.Message} | StackTrace: {ex.StackTrace}";
                        AppLog.Log.Error(exceptionMessage, ex);
                    }
                }

                return absenceDto;
            }

            return null;
        }

        /// <summary>
        /// Método para atualizar uma ausência.
        /// </summary>
        /// <param name="idAbsences">ID da ausência.</param>
        /// <param name="idEmployees">ID do trabalhador.</param>
        /// <param name="idReasons">ID do motivo.</param>
        /// <param name="date">Data da ausência.</param>
        /// <param name="startDate">Data de início da ausência (é guardado)</param>
        /// <param name="endDate">Data da fim da ausência (é guardado)</param>
        /// <param name="ts">Tempo da ausência.</param>
        /// <param name="comments">Comentários da ausência.</param>
        /// <param name="approved">Estado de aprovação da ausência.</param>
        /// <param name="setBySoftware">Flag que indica se a ausência foi colocada pelo software.</param>
        /// <param name="justify">Texto com a justificação da ausência.</param>
        /// <param name="approvedBySuperior">Flag que indica se a ausência foi aprovada por um superior.</param>
        /// <param name="absenceJustificationPath">Caminho para a justifiçação da ausência.</param>
        /// <returns>A ausência atualizada.</returns>
        public AbsenceDto UpdateAbsence(Guid idAbsences, Guid idEmployees, Guid idReasons, DateTime date, DateTime startDate, DateTime endDate, TimeSpan ts, string comments = "", bool approved = true, bool setBySoftware = false, string justify = "", bool approvedBySuperior = true, string absenceJustificationPath = "")
        {
            // Loads the stored absence and overwrites every field with the given values. Returns
            // null when no absence has that id.
            var absenceDto = _logic.CrudService.Get<AbsenceDto>(idAbsences);

            if (absenceDto != null)
            {
                absenceDto.IdEmployees = idEmployees;
                absenceDto.DateOfProccess = date;
                absenceDto.StartDate = startDate;
                absenceDto.EndDate = endDate;
                absenceDto.Reason = idReasons;
                absenceDto.Comments = comments;
                absenceDto.Approved = approved;
                absenceDto.Hours = ts.Hours;
                absenceDto.Minutes = ts.Minutes;
                absenceDto.ApprovedBySuperior = approvedBySuperior;
                absenceDto.SetBySoftware = setBySoftware;
                absenceDto.Justify = justify;

                return UpdateAbsence(absenceDto, absenceJustificationPath);
            }

            return null;
        }
        /// <summary>
        /// Método para atualizar uma ausência.
        /// </summary>
        /// <param name="absenceDto">DTO da ausência.</param>
        /// <param name="absenceJustificationPath">Caminho para a justifiçação da ausência.</param>
        /// <returns>A ausência atualizada.</returns>
        public AbsenceDto UpdateAbsence(AbsenceDto absenceDto, string absenceJustificationPath = "")
        {
            // A null DTO or a failed update returns null and no files are attached.
            if (absenceDto != null && _logic.CrudService.Update(absenceDto))
            {
                // Justification files are added as new records alongside any already stored.
                // Nothing here removes earlier ones, and unlike AddAbsence no junction row is
                // written.
                if (absenceJustificationPath != "")
                {
                    try
                    {
                        string[] justifications = absenceJustificationPath.Split(';');
                        foreach (string justificationPath in justifications)
                        {
                            if (File.Exists(justificationPath))
                            {
                                FileStream fileStream = new FileStream(justificationPath, FileMode.Open);
                                byte[] bytes = new byte[fileStream.Length];
                                fileStream.Read(bytes, 0, (int)fileStream.Length);
                                fileStream.Close();

                                AbsencesJustificationDto absencesJustificationDto = new AbsencesJustificationDto
                                {
                                    IdAbsences = absenceDto.IdAbsences,
                                    IdEmployees = absenceDto.IdEmployees,
                                    JustificationName = Path.GetFileName(justificationPath),
                                    JustificationBytes = bytes
                                };
                                _logic.CrudService.Add(absencesJustificationDto);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        var currentMethod = MethodBase.GetCurrentMethod().Name;
                        var exceptionMessage = $"{(_logic.ClientId != "" ? _logic.ClientId + " " : "")}Error on {currentMethod}: {ex.Message} | StackTrace: {ex.StackTrace}";
                        AppLog.Log.Error(exceptionMessage, ex);
                    }
                }

                return absenceDto;
            }

            return null;
        }
    }
}
