using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using track.application.Dtos.Aggregates;
using track.application.Helpers;
using track.application.Interfaces;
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
        /// Break time is the sum of the gaps from each exit to the next entry, taken in list order,
        /// so the list must be chronological. For example, exit 12:00, entry 13:00, exit 15:00,
        /// entry 15:10 gives 1:10. A trailing exit adds nothing, and of two consecutive exits the
        /// later one counts.
        /// </summary>
        public void CalculateBreakHours(WorkResumeDto workResume,
            List<MovementDto> todayTimeMovementsList)
        {
            // Reset first so that repeated calls do not accumulate.
            workResume.BreakHoursTimeSpan = TimeSpan.Zero;
            var lastExitBreakTime = new DateTime();
            var exitMovs = false;
            foreach (var movement in todayTimeMovementsList)
            {
                // Flagged movements are skipped entirely and do not close or open a gap.
                if (movement.IgnoreToBreakTime) { continue; }

                var movementTime = DomainLogicHelper.GetCorrectMovementDate(
                    _logic.Parameters.ParametersDto.IgnoreSecondsOfMovements, movement);

                // Verificar se é uma entrada:
                if (DomainLogicHelper.IsEntryMovement(movement.MovimentType, false))
                {
                    if (exitMovs)
                    {
                        workResume.BreakHoursTimeSpan +=
                            movementTime - lastExitBreakTime;
                    }

                    exitMovs = false;
                }
                else if (DomainLogicHelper.IsExitMovement(movement.MovimentType, false))
                {
                    exitMovs = true;
                    lastExitBreakTime = movementTime;
                }
            }
        }

        /// <summary>
        /// Picks the break a movement belongs to. Breaks marked ProccessTimeAndMovs are never
        /// candidates.
        /// </summary>
        public BreakDto GetCorrectBreak(ScheduleDto schedule, DateTime dateMoviment)
        {
            var breaks = schedule.BreaksList.Where(x => !x.ProccessTimeAndMovs).ToList();

            // 0 -> Pertence?
            if (breaks.Count == 1)
            {
                // A single break is accepted when the movement lies within 60 minutes of the
                // window's start or stop. For example, a window of 11:45–14:10 accepts 15:00,
                // which is 50 minutes from the stop.
                var currentBreak = breaks[0];

                // Verificar se está no intervalo de horário do movimento, poderá ter 1 hora de tolerância para cada lado
                var startDiff = Math.Abs((currentBreak.StartEntryHourDate - dateMoviment).TotalMinutes);
                var stopDiff = Math.Abs((currentBreak.StopExitHourDate - dateMoviment).TotalMinutes);

                return startDiff > 60 && stopDiff > 60 ? null : currentBreak;
            }

            // 1 -> Pertence?
            var result = breaks.Where(br => dateMoviment >= br.StartEntryHourDate && dateMoviment <= br.StopExitHourDate);
            if (result.Any()) { return result.First(); }

            // 2 -> Qual é o unico que atende a entrada?, qual atende a saída?, qual está mais próximo?
            return breaks
                .Select(br => new
                {
                    Break = br,
                    EntryDifference = Math.Abs((br.EntryHourDate - dateMoviment).TotalMinutes),
                    ExitDifference = Math.Abs((br.ExitHourDate - dateMoviment).TotalMinutes)
                })
                .OrderBy(x => Math.Min(x.EntryDifference, x.ExitDifference))
                .ThenBy(x => x.ExitDifference)
                .Select(x => x.Break)
                .FirstOrDefault();
        }

        /// <summary>
        /// Finalises one day's resume and its dependent rows. It returns false and writes nothing
        /// when date is later than now. Handlers run in a fixed order because later steps read the
        /// extra hours, absences and tsTotalAbsences set by earlier ones.
        /// </summary>
        public bool SaveWorkResume(EmployeesWorkResumeInformation employeesWorkResumeInformation,
            List<AbsenceWithReasonDto> listAbsencesOfDay,
            WorkResumeDto workResume, DateTime date,
            List<MovementDto> todayTimeMovementsList,
            TimeSpan discountFromCompensatoryBreakTime,
            bool halfHoliday, ScheduleDto schedule,
            TimeSpan tsTotalAbsences, bool hasSystemFault)
        {
            // The comparison uses the current time, not just today's date.
            if (date > DateTime.Now)
            {
                AppLog.Log.Debug((_logic.UseCloud ? (_logic.ClientId + " ") : "") +
                                 "Save work resume skiped because date (" + date + ") > DateTime.Now (" + DateTime.Now +
                                 ")");

                return false;
            }

            if (_logic.Parameters.ParametersDto.AlwaysDiscountLateTime)
            {
                // Applied only when effective equals minimum, and floored at zero. For example,
                // 8:00 with 0:20 late becomes 7:40.
                if (workResume.MinWorkHoursTimeSpan == workResume.EfectiveWorkHoursTimeSpan)
                {
                    //Atrasos sempre contam
                    if (workResume.LateTimeTimeSpan < workResume.EfectiveWorkHoursTimeSpan)
                    {
                        workResume.EfectiveWorkHoursTimeSpan -= workResume.LateTimeTimeSpan;
                    }
                    else
                    {
                        workResume.EfectiveWorkHoursTimeSpan = TimeSpan.Zero;
                    }
                }
            }

            #region Validate refresh work resume in same day

            bool refreshWorkResume;

            // A false value deletes an existing row and skips adding a new one. That only happens
            // for an all-zero day with no movement between StartOfDay and EndOfDay.
            if (workResume.MinWorkHoursTimeSpan.TotalMinutes == 0 &&
                workResume.EfectiveWorkHoursTimeSpan.TotalMinutes == 0 &&
                workResume.ExtraHoursTimeSpan.TotalMinutes == 0 &&
                !workResume.IsOnAbsences && !workResume.IsOnVacancies && !schedule.Isento &&
                !workResume.Late && !workResume.Fault)
            {
                // O Cálculo gerou dados com valores zerados. Se tiver algum movimento para este dia, não remove o workresume
                // porque irá apagar o registro de Movement também. Apresentará somente os dados sem nenhum cálculo.
                refreshWorkResume = employeesWorkResumeInformation.MovementsList
                    .Where(x => x.Date >= schedule.StartOfDay && x.Date <= schedule.EndOfDay).Count() > 0;
            }
            else
            {
                refreshWorkResume = true;
            }

            #endregion


            // IgnoreExtraHours is nullable, and .Value throws when it has no value.
            bool ignoreExtraHours = employeesWorkResumeInformation.Employee.IgnoreExtraHours.Value;

            List<TypeExtraHourDto> typeExtraHours;

            if (ignoreExtraHours)
            {
                workResume.ExtraHoursTimeSpan = TimeSpan.Zero;
            }
            else if (_logic.Parameters.ParametersDto.HiddeExtraHoursOnDayWithSchedule && schedule.EmployeeHasSchedule)
            {
                workResume.ExtraHoursTimeSpan = TimeSpan.Zero;
            }
            else
            {
                if (!employeesWorkResumeInformation.EmployeeParameters.OneMoveADay)
                {
                    if (!_logic.Parameters.ParametersDto.HourPackageShowExtraHours &&
                        employeesWorkResumeInformation.EmployeeParameters.PackageHourDay)
                    {
                        // Caso os banco de horas não exiba extra
                        HourPackageResumeDto hourPackageResume = _logic.HourPackageRepository.GetHourPackageResumeListDto(
                                new List<Guid>() { employeesWorkResumeInformation.Employee.IdEmployees },
                                date, AppConstants.GetEndDay(date))
                            .FirstOrDefault();

                        if (hourPackageResume != null && hourPackageResume.Approved)
                        {
                            workResume.ExtraHoursTimeSpan = TimeSpan.Zero;
                        }
                    }

                    //Somar a tolerancia com extra hours
                    ApplyExtraHoursDiscountTolerance(workResume, halfHoliday, schedule, todayTimeMovementsList);

                    RemoveToleranceTimeFromExtraHours(workResume, halfHoliday, schedule, todayTimeMovementsList);

                    // The threshold is checked before the fixed discount. For example, with a
                    // minimum of 30 and a discount of 15, 45 minutes becomes 30 while 20 minutes
                    // becomes 0.
                    if (_logic.Parameters.ParametersDto.MinExtraHoursWorkDays > 0)
                    {
                        if (workResume.ExtraHoursTimeSpan.TotalMinutes < _logic.Parameters.ParametersDto.MinExtraHoursWorkDays)
                        {
                            workResume.ExtraHoursTimeSpan = TimeSpan.Zero;
                        }
                    }

                    if (_logic.Parameters.ParametersDto.ValueToDiscountFromExtraHours > 0)
                    {
                        if (workResume.ExtraHoursTimeSpan.TotalMinutes <
                            _logic.Parameters.ParametersDto.ValueToDiscountFromExtraHours)
                        {
                            workResume.ExtraHoursTimeSpan = TimeSpan.Zero;
                        }
                        else
                        {
                            workResume.ExtraHoursTimeSpan = workResume.ExtraHoursTimeSpan.Subtract(
                                TimeSpan.FromMinutes(_logic.Parameters.ParametersDto.ValueToDiscountFromExtraHours));
                        }
                    }
                }
            }

            // Each handler may add absences and raises tsTotalAbsences by ref, so later handlers
            // see the earlier totals.
            if (!employeesWorkResumeInformation.EmployeeParameters.OneMoveADay)
            {
                #region Check mandatory movements

                HandleMandatoryMovements(employeesWorkResumeInformation.Employee.IdEmployees,
                    employeesWorkResumeInformation.EmployeeParameters,
                    todayTimeMovementsList,
                    schedule, listAbsencesOfDay,
                    ref tsTotalAbsences, workResume);

                #endregion

                #region Check Monthly Late

                HandleMaxLateMonth(employeesWorkResumeInformation.Employee.IdEmployees, date, workResume, schedule,
                    todayTimeMovementsList, listAbsencesOfDay, ref tsTotalAbsences);

                #endregion

                HandleLateEntryOrEarlyExit(employeesWorkResumeInformation.Employee.IdEmployees, workResume, schedule,
                    todayTimeMovementsList, listAbsencesOfDay, ref tsTotalAbsences);

                HandleFixedSchedules(todayTimeMovementsList, date, workResume, schedule,
                    employeesWorkResumeInformation.Employee.IdEmployees, listAbsencesOfDay, ref tsTotalAbsences);

                HandleAddAbsenceIfNoBreakMovements(employeesWorkResumeInformation.Employee.IdEmployees,
                    todayTimeMovementsList, workResume, schedule, listAbsencesOfDay, ref tsTotalAbsences);

                HandleAddAbsenceIfBreakLongerThanDuration(employeesWorkResumeInformation.Employee.IdEmployees,
                    todayTimeMovementsList, workResume, schedule, listAbsencesOfDay, ref tsTotalAbsences);
            }

            #region Faults | MaxFaultsMonth e FaultAfter

            if (workResume.Fault)
            {
                // A full fault is full-day, except on a half holiday, where the day's minimum
                // hours are booked instead.
                addFaultToAbsences(employeesWorkResumeInformation.Employee.IdEmployees, date, !halfHoliday,
                    halfHoliday ? workResume.MinWorkHoursTimeSpan : TimeSpan.Zero,
                    todayTimeMovementsList, schedule, listAbsencesOfDay, ref tsTotalAbsences, workResume);
            }
            else if (_logic.Parameters.ParametersDto.AbsenceInNotFullWork &&
                     workResume.EfectiveWorkHoursTimeSpan < workResume.MinWorkHoursTimeSpan
                     && !schedule.MonthIsento)
            {
                // Coloca falta em dias de semana e em dias de feriado, caso o feriado esteja configurado, caso o colaborador
                // tenha escala de trabalho.
                if (!workResume.IsHoliday || (workResume.IsHoliday &&
                                              _logic.Parameters.ParametersDto
                                                  .HolidayAsNormalDayIfEmployeeHasSchedule &&
                                              schedule.EmployeeHasSchedule) ||
                    (workResume.IsHoliday && halfHoliday))
                {
                    bool skipMaxAbsences = true;

                    // For example, a minimum of 8:00, effective 6:00, day absences of 1:00 and
                    // tsTotalAbsences of 0:30 leave 0:30 missing.
                    TimeSpan tsMissingHour = workResume.MinWorkHoursTimeSpan - workResume.EfectiveWorkHoursTimeSpan -
                                             GetTotalAbsencesForDay(listAbsencesOfDay) -
                                             tsTotalAbsences;

                    if (tsMissingHour.TotalMinutes > 0)
                    {
                        // A shortfall within MaxAbsencesWorkDays minutes books no fault. With a
                        // limit of 15, the 0:30 shortfall is still booked.
                        if (_logic.Parameters.ParametersDto.MaxAbsencesWorkDays > 0)
                        {
                            TimeSpan maxAbsencesWorkDays =
                                TimeSpan.FromMinutes(_logic.Parameters.ParametersDto.MaxAbsencesWorkDays);

                            if (tsMissingHour <= maxAbsencesWorkDays)
                            {
                                skipMaxAbsences = false;
                            }
                        }

                        if (skipMaxAbsences)
                        {
                            workResume.Fault = true;

                            addFaultToAbsences(employeesWorkResumeInformation.Employee.IdEmployees, date, false,
                                tsMissingHour,
                                todayTimeMovementsList, schedule, listAbsencesOfDay, ref tsTotalAbsences,
                                workResume);
                        }
                    }
                }
            }

            #endregion

            if (!employeesWorkResumeInformation.EmployeeParameters.OneMoveADay)
            {
                #region All work time out is extra

                // Atualmente ele irá considerar toda hora que não esteja no período da escala do colaborador como extra
                HandleAllWorkingTimeOutsideTheSchedulePeriodIsConsideredExtraHours(todayTimeMovementsList, schedule,
                    workResume);

                #endregion

                #region Discount one hour | Discount hour after X

                HandleDiscountOneHourDinnerAfter20h(todayTimeMovementsList, workResume);

                #endregion

                #region Max extra hours

                HandleExtraHoursLimits(date, workResume, schedule,
                    employeesWorkResumeInformation.Employee.IdEmployees);

                #endregion
            }

            #region Extra Hours

            // Loaded after all extra-hour adjustments. HandleNightWork also uses it.
            typeExtraHours = GetEmployeeTypeExtraHour(employeesWorkResumeInformation.Employee.IdEmployees,
                employeesWorkResumeInformation.Employee.Country,
                employeesWorkResumeInformation.EmployeeParameters.DifferentTypeExtraHours);

            // Extra hours are hidden on scheduled days, except on absence days, vacation days, and
            // holidays not treated as normal working days.
            if (!_logic.Parameters.ParametersDto.HiddeExtraHoursOnDayWithSchedule || !schedule.EmployeeHasSchedule ||
                workResume.IsOnAbsences || workResume.IsOnVacancies ||
                (workResume.IsHoliday &&
                 (!_logic.Parameters.ParametersDto.HolidayAsNormalDayIfEmployeeHasSchedule ||
                  !schedule.EmployeeHasSchedule) &&
                 !halfHoliday))
            {
                TimeSpan tsExtraHours = workResume.ExtraHoursTimeSpan;

                // A manual value replaces the computed one, even when the computed one is larger.
                if (workResume.ExtraHoursManual)
                {
                    tsExtraHours = workResume.ExtraHoursManualValueTimeSpan;
                }

                if (tsExtraHours > TimeSpan.Zero)
                {
                    AddExtraHours(employeesWorkResumeInformation.Employee.IdEmployees, date, tsExtraHours,
                        todayTimeMovementsList, employeesWorkResumeInformation.EmployeeParameters,
                        schedule, typeExtraHours, workResume.IsHoliday);
                }
            }

            #endregion Extra Hours

            CheckAbsencesAndExtraHoursOnWeekSchedule(employeesWorkResumeInformation, date, schedule, listAbsencesOfDay,
                workResume);
            #region HandleNightWork

            HandleNightWork(date, employeesWorkResumeInformation.EmployeeParameters, schedule,
                employeesWorkResumeInformation.Employee.IdEmployees, typeExtraHours, todayTimeMovementsList, workResume);

            #endregion HandleNightWork

            #region CalculateDateTimes

            // With no movements, the minimum date stands in for the last movement time.
            CalculateDateTimes(workResume, schedule, date, employeesWorkResumeInformation.EmployeeParameters,
                todayTimeMovementsList.Count > 0
                    ? todayTimeMovementsList.Last().Date
                    : AppConstants.GetMinimunDate());

            #endregion CalculateDateTimes

            #region Break Time

            var compensatoryBreakMinutes = CalculateCompensatoryBreakMinutes(workResume, schedule, date,
                employeesWorkResumeInformation);

            CalculateCompensatoryBreak(employeesWorkResumeInformation.EmployeeParameters, schedule, workResume,
                compensatoryBreakMinutes, discountFromCompensatoryBreakTime);

            #endregion Break Time

            CalculateMeal(workResume, schedule);

            #region Efective work hours computing about absence justifications.

            // Only absences approved both ways with a flagged reason add to effective and full
            // effective hours.
            if (listAbsencesOfDay.Count > 0)
            {
                foreach (AbsenceWithReasonDto item in listAbsencesOfDay)
                {
                    if (item.Reason != null &&
                        item.Reason.AbsenceTimeIsAddedToTheEffectiveHoursColumn &&
                        item.Absence.Approved &&
                        item.Absence.ApprovedBySuperior)
                    {
                        TimeSpan absenceToAdd = TimeSpan.FromMinutes((item.Absence.Hours * 60) + item.Absence.Minutes);

                        workResume.EfectiveWorkHoursTimeSpan = workResume.EfectiveWorkHoursTimeSpan.Add(absenceToAdd);
                        workResume.FullEfectiveWorkHoursTimeSpan =
                            workResume.FullEfectiveWorkHoursTimeSpan.Add(absenceToAdd);
                    }
                }
            }

            #endregion

            // Any remaining absence minutes or a system fault mark the day as a fault, and a fault
            // always implies IsOnAbsences.
            if (!workResume.Fault)
            {
                // Adiciona falta caso a atribuição do sistema tenha gerado falta ou registre falta de acordo com as horas de ausência. 
                if (hasSystemFault || tsTotalAbsences.TotalMinutes > 0)
                {
                    workResume.Fault = true;
                }
            }

            if (!workResume.IsOnAbsences && workResume.Fault)
            {
                workResume.IsOnAbsences = true;
            }

            #region ApprovalStatus Workresume

            GetApprovalStatus(employeesWorkResumeInformation.Employee.IdEmployees, workResume, date);

            #endregion

            #region Absence description

            // All four descriptions use the same filter and the " | " separator. For example, 2h05
            // is shown as "Name - 02:05".
            workResume.AbsenceDescription = string.Join(" | ",
                listAbsencesOfDay.Where(a => a.Reason != null && a.Absence.Approved && a.Absence.ApprovedBySuperior)
                    .Select(a => string.Format("{0} - {1:D2}:{2:D2}", a.Reason.Name,
                        a.Absence.Hours, a.Absence.Minutes)));
            workResume.AbsenceDescriptionDetails = string.Join(" | ",
                listAbsencesOfDay.Where(a => a.Reason != null && a.Absence.Approved && a.Absence.ApprovedBySuperior)
                    .Select(a => string.Format("{0} - {1:D2}:{2:D2} ({3})", a.Reason.Name,
                        a.Absence.Hours, a.Absence.Minutes,
                        a.Absence.Comments)));

            workResume.AbsenceDescriptionCode = string.Join(" | ",
                listAbsencesOfDay.Where(a => a.Reason != null && a.Absence.Approved && a.Absence.ApprovedBySuperior)
                    .Select(a => a.Reason.Code + " - " + a.Reason.Name));

            workResume.AbsenceDescriptionOnlyName = string.Join(" | ",
                listAbsencesOfDay.Where(a => a.Reason != null && a.Absence.Approved && a.Absence.ApprovedBySuperior)
                    .Select(a => a.Reason.Name));

            if (workResume.IsOnVacancies)
            {
                // Vacations is appended after the absences, or used alone when there are none.
                workResume.AbsenceDescription = workResume.AbsenceDescription.Trim() == ""
                    ? Resx.Vacations
                    : workResume.AbsenceDescription + " | " + Resx.Vacations;
            }

            #endregion


            // Colors consider only absences approved both ways. Reason is not checked for null in
            // this filter.
            DetermineColors(
                listAbsencesOfDay.Where(a => a.Absence.Approved && a.Absence.ApprovedBySuperior).ToList(),
                workResume,
                date, todayTimeMovementsList);

            DetermineExtraHoursToDisplay(workResume, ignoreExtraHours, employeesWorkResumeInformation.EmployeeParameters);

            #region HandleToleranceTimeDoesNotCountToEffectiveHours

            HandleToleranceTimeDoesNotCountToEffectiveHours(
                workResume,
                schedule,
                halfHoliday,
                todayTimeMovementsList,
                workResume.MinWorkHoursTimeSpan);

            #endregion HandleToleranceTimeDoesNotCountToEffectiveHours

            HandleEmployeesCostCenterAllocation(employeesWorkResumeInformation, date, todayTimeMovementsList,
                employeesWorkResumeInformation.Employee.IdEmployees.ToString());

            #region Before save

            // Snapshot of the extra hours as they stand at save time.
            workResume.ExtraHoursOriginalValue = workResume.ExtraHours;

            // A new resume that should not be refreshed is never written.
            if (workResume.IsNew)
            {
                if (refreshWorkResume)
                {
                    _logic.CrudService.Add(workResume);
                }
            }
            else
            {
                if (refreshWorkResume)
                {
                    _logic.CrudService.Update(workResume);
                }
                else
                {
                    _logic.CrudService.Delete<WorkResumeDto>(workResume.IdWorkResume);
                }
            }

            #endregion Before save

            // Receives the refresh flag so the details follow the same add, update or delete
            // decision.
            SaveWorkResumeExtraHoursDetails(refreshWorkResume, workResume, schedule, todayTimeMovementsList);

            #region Hour package Resume

            ResumePackageHours(date, employeesWorkResumeInformation.Employee, schedule, workResume,
                employeesWorkResumeInformation.EmployeeParameters, listAbsencesOfDay);

            #endregion

            return true;
        }
    }
}
