/*
 * Recalculates one employee's daily work summary for a single date and hands it to SaveWorkResume,
 * returning whether that succeeded. ResumeWorkHours picks or creates the day's summary, keeps only
 * the movements and absences inside the schedule's day window, and clears every computed field
 * before recalculating. It then applies absences, breaks and vacations, and splits worked time
 * into effective and extra hours. The split follows one of three paths: a scheduled normal day, a
 * day without a schedule, or a vacation or holiday day. It changes shared state on the partial
 * class, sets IgnoredRecalc for closed days and sets PackageHourDay on the employee parameters,
 * and any exception is logged and turned into a false result.
 */
using System;
using System.Linq;
using track.application.Dtos.Aggregates;
using track.application.Helpers;
using track.domain;
using track.domain.Constants;
using track.domain.Entities;
using track.infrastructure.logging;

namespace track.application.Logic
{
    public partial class Core
    {
        /// <summary>
        /// Resume diary work shift and calendar for an employee with its details
        /// </summary>
        /// <param name="employeesWorkResumeInformation">Employee information details</param>
        /// <param name="date">Date to calculate</param>
        /// <returns>If method was performed successfully or not</returns>
        public bool ResumeWorkHours(EmployeesWorkResumeInformation employeesWorkResumeInformation, DateTime date)
        {
            // The whole calculation sits in one try block, so an exception from any helper, a
            // delete or a lookup ends the run with false and saves nothing.
            try
            {
                // Only summaries whose Date equals the requested date exactly are matched, so a
                // stored date carrying a time part would not be found here.
                var workResumesList = employeesWorkResumeInformation.WorkResumesList.Where(x => x.Date == date).ToList();

                // When no summary exists, a new one is built with IsNew set. Its extra hours start
                // approved exactly when the global parameters do not require approval of extra
                // hours.
                WorkResumeDto workResume;
                if (workResumesList.Count > 0)
                {
                    // The first match is kept and any further summaries for the same date are
                    // deleted, so the day ends up with a single summary. The deleted items still
                    // stay in the local list.
                    workResume = workResumesList.FirstOrDefault();

                    if (workResumesList.Count > 1)
                    {
                        foreach (var item in workResumesList.Skip(1))
                            _logic.CrudService.Delete<WorkResumeDto>(item.IdWorkResume);
                    }
                }
                else
                    workResume = new WorkResumeDto
                    {
                        IdEmployee = employeesWorkResumeInformation.Employee.IdEmployees,
                        Date = date,
                        Day = date.Day,
                        Month = date.Month,
                        Year = date.Year,
                        IsNew = true,
                        ExtraHoursAproved = !_logic.Parameters.ParametersDto.ApprovalExtraHoursRequired
                    };

                // A closed day is left untouched. IgnoredRecalc is raised for the caller and true
                // is returned, so skipping counts as success.
                if (workResume.Closed)
                {
                    IgnoredRecalc = true; 
                    return true;
                }

                // The client id prefix is added only when the logic runs in cloud mode, and the
                // log-line prefixes below follow the same pattern.
                AppLog.Log.Info($"{(_logic.UseCloud ? _logic.ClientId + " " : "")}" + $"CALCULATE WORK HOURS - employee ({employeesWorkResumeInformation.Employee.IdEmployees}, {employeesWorkResumeInformation.Employee.Number}, {employeesWorkResumeInformation.Employee.Name}) on date {DateTimeHelper.DateTimeToStringOnlyDate(date)}");

                // A null schedule for the date stops the calculation with false, before any field
                // of the summary is changed.
                var schedule = employeesWorkResumeInformation.SchedulesDictionary[date.Date];
                if (schedule == null) return false;

                //check if employee have month absences and save it on a single day
                AddMonthAbsence(employeesWorkResumeInformation.Employee.IdEmployees, date);

                // Movements are kept when their work code is blank or parses to an integer from -1
                // to 10, and their time falls inside the schedule's StartOfDay..EndOfDay window,
                // ends included. For example, a code of "11" or "abc" drops the movement, while ""
                // or "3" keeps it.
                var movementsListTmp = employeesWorkResumeInformation.MovementsList.Where
                        (
                            x =>
                                (string.IsNullOrWhiteSpace(x.WorkCode) || ((int.TryParse(x.WorkCode, out var workCode)) && (workCode >= -1 && workCode <= 10))) &&
                                x.Date >= schedule.StartOfDay && x.Date <= schedule.EndOfDay
                        )
                    .ToList();

                // The expected break data is loaded onto the summary before the reset block below,
                // and that block does not clear it.
                GetExpectedBreakTimeFromSchedule(schedule, workResume);

                // Every computed field is reset before recalculation, so a reused summary carries
                // no value from an earlier run. Observations are not reset here and are handled
                // further down.
                workResume.IsOnAbsences = false;
                workResume.IsOnVacancies = false;
                workResume.Fault = false;
                workResume.Late = false;
                workResume.LateTime = AppConstants.GetMinimunDate();
                workResume.IdWorkInformation = AppIdentifiers.idWorkInformationDefault;

                workResume.EfectiveWorkHours = AppConstants.GetMinimunDate();
                workResume.FullEfectiveWorkHours = AppConstants.GetMinimunDate();
                workResume.ExtraHours = AppConstants.GetMinimunDate();

                // The exception check runs on the filtered movements. Its result drives both the
                // boolean flag and the numeric HasExceptions field, which is 1 or 0.
                workResume.NotTratedExceptions = CheckExceptions(employeesWorkResumeInformation.Employee.IdEmployees.ToString(), date, movementsListTmp);

                workResume.HasExceptions = workResume.NotTratedExceptions ? 1 : 0;
                workResume.IdWorkInformation = AppIdentifiers.idWorkInformationDefault;
                workResume.Comments = string.Empty;

                workResume.AbsenceHours = 0;
                workResume.AbsenceMinutes = 0;
                workResume.RemoveBreakHour = false;

                //add empty blank spaces on odd movements so that the movements are not showned with a space
                if (_logic.Parameters.ParametersDto.ShowBlankSpacesInOddMovements && (movementsListTmp.Count % 2 != 0) && schedule.EmployeeHasSchedule && !schedule.Isento)
                    FillWorkResumeDtoWithMovements(schedule, movementsListTmp, workResume);
                else
                    for (int i = 0; i < 10; i++)
                        typeof(WorkResumeDto).GetProperty("M" + (i + 1))?.SetValue(workResume, i < movementsListTmp.Count ? movementsListTmp[i].Date : AppConstants.GetMinimunDate());

                workResume.ExtraDiurnal = AppConstants.GetMinimunDate();
                workResume.ExtraStart = AppConstants.GetMinimunDate();
                workResume.ExtraEnd = AppConstants.GetMinimunDate();

                workResume.ExtraNight = AppConstants.GetMinimunDate();
                workResume.ExtraNightStart = AppConstants.GetMinimunDate();
                workResume.ExtraNightEnd = AppConstants.GetMinimunDate();

                workResume.WeeklyComplementaryBreakUntil8h = AppConstants.GetMinimunDate();
                workResume.WeeklyComplementaryBreakAfter8h = AppConstants.GetMinimunDate();
                workResume.HolidayUntil8h = AppConstants.GetMinimunDate();
                workResume.HolidayAfter8h = AppConstants.GetMinimunDate();
                workResume.CompensatoryBreak = AppConstants.GetMinimunDate();
                workResume.WeeklyRequiredBreakUntil8h = AppConstants.GetMinimunDate();
                workResume.WeeklyRequiredBreakAfter8h = AppConstants.GetMinimunDate();
                workResume.Meal = 0;

                workResume.CompensatoryBreakSeconds = 0;
                workResume.ExtraHoursToDisplay = "00:00";

                workResume.TextColor = string.Empty;
                workResume.BackColor = string.Empty;

                workResume.AbsenceDescription = string.Empty;
                workResume.AbsenceDescriptionDetails = string.Empty;
                workResume.AbsenceDescriptionCode = string.Empty;
                workResume.AbsenceDescriptionOnlyName = string.Empty;
                workResume.NightWork = AppConstants.GetMinimunDate();
                workResume.ExtraHoursOriginalValue = AppConstants.GetMinimunDate();
                workResume.HasMovementsToApprove = false;
                workResume.HasAbsencesToApprove = false;
                workResume.HasVacationsToApprove = false;
                workResume.HasHoursPackageToApprove = false;

                // The expected work time starts from the schedule, and absences, vacations and
                // holidays may reduce it below.
                workResume.MinWorkHoursTimeSpan = schedule.TsExpectedWorkHours;
                workResume.Isento = schedule.Isento;
                workResume.IdSchedule = schedule.IdSchedules;
                workResume.ChangedSchedule = schedule.ChangedSchedule;
                workResume.StartOfDay = schedule.StartOfDay;
                workResume.EndOfDay = schedule.EndOfDay;

                // Days without a schedule get the configured default observation only when none
                // exists. A scheduled day clears the observation only if it still holds exactly
                // that default text, so user-entered notes survive.
                if (!schedule.EmployeeHasSchedule && string.IsNullOrWhiteSpace(workResume.Observations))
                    workResume.Observations = _logic.Parameters.ParametersDto.DescriptionToAppearInDaysWithoutSchedule;
                else if (schedule.EmployeeHasSchedule && workResume.Observations == _logic.Parameters.ParametersDto.DescriptionToAppearInDaysWithoutSchedule)
                    workResume.Observations = string.Empty;

                // The day counts as telework as soon as any one kept movement is marked as
                // telework.
                workResume.IsTeleworkDay = movementsListTmp.Any(x => x.IsTelework);
                var faltaTime = TimeSpan.Zero;

                // Both lunch options are stored as integers on the employee, and only the value 1
                // enables them.
                var removeLunchHour = employeesWorkResumeInformation.Employee.RemoveLunchHour == 1;
                var removeLunchHourWithoutMoviments = employeesWorkResumeInformation.Employee.RemoveLunchHourWithoutMoviments == 1;
                var absencesTime = TimeSpan.Zero;
                var hasMovments = movementsListTmp.Count > 0;
                // The holiday check returns two flags. isHalfHoliday is used later to halve the
                // expected hours rather than zero them.
                var (isHoliday, isHalfHoliday) = VerifyHolidaysWithHalfDay(date, employeesWorkResumeInformation.Employee.IdEmployees);
                workResume.IsHoliday = isHoliday;
                // PackageHourDay is written onto the shared employee parameters for this date's
                // weekday, or for the holiday marker, so its value reflects the last date
                // calculated.
                employeesWorkResumeInformation.EmployeeParameters.PackageHourDay = employeesWorkResumeInformation.EmployeeParameters.HourPackageDayToUse.Contains(DomainLogicHelper.GetDayOhWeek(workResume.IsHoliday, date));
                workResume.IsPackageHoursDay = employeesWorkResumeInformation.EmployeeParameters.PackageHourDay ? 1 : 0;
                // Only absences that both start and end inside the schedule's day window are
                // counted. An absence that crosses the window edge is left out.
                var absencesList = employeesWorkResumeInformation.AbsencesList.Where(x => x.Absence.StartDate >= schedule.StartOfDay && x.Absence.StartDate <= schedule.EndOfDay && x.Absence.EndDate >= schedule.StartOfDay && x.Absence.EndDate <= schedule.EndOfDay).ToList();
                workResume.IsOnAbsences = absencesList.Count > 0;
                var totalAbsencesTime = new TimeSpan();
                var isSystemFault = false;
                // Each absence's hours and minutes form a duration. Absences that
                // DomainLogicHelper.IsSystemFault accepts do not reduce the expected time and do
                // not add to faltaTime; they only set isSystemFault, which is passed on to
                // SaveWorkResume.
                if (workResume.IsOnAbsences)
                {
                    AppLog.Log.Debug($"{(_logic.UseCloud ? _logic.ClientId + " " : "")}" + $"CALCULATE WORK HOURS - employee:{employeesWorkResumeInformation.Employee.IdEmployees} is on absences on date:{DateTimeHelper.DateTimeToString(date)}");
                    //ABSENCES
                    foreach (var item in absencesList)
                    {
                        var absencesTime_tmp = new TimeSpan(item.Absence.Hours, item.Absence.Minutes, 0);
                        if (!DomainLogicHelper.IsSystemFault(item.Absence.Reason, true))
                        {
                            // The expected time is reduced only when the absence reason is marked
                            // to discount from expected hours. Every other non-system absence
                            // still adds to faltaTime.
                            if (item.Reason.DiscountFromExpectedHours == 1)
                                workResume.MinWorkHoursTimeSpan = workResume.MinWorkHoursTimeSpan.Subtract(absencesTime_tmp);

                            faltaTime = faltaTime.Add(absencesTime_tmp);
                        }
                        else
                            isSystemFault = true;

                    }
                    // The expected time is clamped at zero. For example, 8h expected less absences
                    // of 5h and 4h gives -1h, which becomes 0.
                    if (workResume.MinWorkHoursTimeSpan.TotalMinutes < 0)
                        workResume.MinWorkHoursTimeSpan = TimeSpan.Zero;
                }
                else
                    AppLog.Log.Debug($"{(_logic.UseCloud ? _logic.ClientId + " " : "")}" + $"CALCULATE WORK HOURS - employee:{employeesWorkResumeInformation.Employee.IdEmployees} isnt on absences on date:{DateTimeHelper.DateTimeToString(date)}");

                // Break processing runs only for a scheduled, non-Isento day that is not a
                // holiday, unless holidays are treated as normal days. It collects absence time
                // inside breaks into totalAbsencesTime by reference.
                if (!workResume.IsOnVacancies && (!workResume.IsHoliday || (workResume.IsHoliday && _logic.Parameters.ParametersDto.HolidayAsNormalDayIfEmployeeHasSchedule &&
                                                                            schedule.EmployeeHasSchedule)) && (schedule.EmployeeHasSchedule && !schedule.Isento))
                    ProccessTimeAndMovsFromBreaks(employeesWorkResumeInformation.Employee.IdEmployees, schedule, movementsListTmp, absencesList, ref totalAbsencesTime, workResume);

                // The measured break time is computed only when there are movements, the schedule
                // does not ignore breaks and the employee is not on one movement a day. In every
                // other case it is zero.
                if (hasMovments && !schedule.IgnoreBreakHours && !employeesWorkResumeInformation.EmployeeParameters.OneMoveADay)
                    CalculateBreakHours(workResume, movementsListTmp);
                else
                    workResume.BreakHoursTimeSpan = TimeSpan.Zero;

                // The first vacation starting within this date's day wins, or else one whose
                // DateOfProccess equals the date. Finding one switches the day to the vacation
                // path.
                var vacationsDto = employeesWorkResumeInformation.VacationsList.FirstOrDefault(x => (x.StartDate >= date && x.StartDate <= AppConstants.GetEndDay(date.Date)) || x.DateOfProccess == date);
                workResume.IsOnVacancies = vacationsDto != null;
                if (workResume.IsOnVacancies)
                {
                    AppLog.Log.Debug($"{(_logic.UseCloud ? _logic.ClientId + " " : "")}" + $"CALCULATE WORK HOURS - employee:{employeesWorkResumeInformation.Employee.IdEmployees} is on vacations on date:{DateTimeHelper.DateTimeToString(date)}");

                    // For a vacation day, DiscountVacationsDayIfWork receives whether there were
                    // movements, so the vacation can be adjusted when the employee worked.
                    DiscountVacationsDayIfWork(employeesWorkResumeInformation.Employee.IdEmployees, workResume, hasMovments, date, vacationsDto);
                }
                else
                    AppLog.Log.Debug($"{(_logic.UseCloud ? _logic.ClientId + " " : "")}" + $"CALCULATE WORK HOURS - employee:{employeesWorkResumeInformation.Employee.IdEmployees} isnt on vacations on date:{DateTimeHelper.DateTimeToString(date)}");

                // The normal-day path covers non-vacation days that are either not holidays or
                // holidays treated as normal on a scheduled day. All other days fall to the
                // vacation and holiday branch at the end.
                if (!workResume.IsOnVacancies && (!workResume.IsHoliday || (workResume.IsHoliday &&
                                                                        _logic.Parameters.ParametersDto.HolidayAsNormalDayIfEmployeeHasSchedule && schedule.EmployeeHasSchedule)))
                {
                    if (schedule.EmployeeHasSchedule)
                    {
                        // Movements flagged to be ignored for break time are left out of this
                        // count. The count feeds the two-movement tests for break removal.
                        var movementsCount = movementsListTmp?.Count(x => !x.IgnoreToBreakTime) ?? 0;

                        AppLog.Log.Debug($"{(_logic.UseCloud ? _logic.ClientId + " " : "")}" + $"CALCULATE WORK HOURS - employee:{employeesWorkResumeInformation.Employee.IdEmployees} success selecting schedule details from scheduleID:{schedule.IdSchedules}");

                        // With movements, the effective hours are calculated. Without any, a Fault
                        // is raised only when the schedule is not weekly, not monthly Isento and
                        // no absence time was recorded in faltaTime.
                        if (hasMovments)
                        {
                            // An employee on one movement a day is credited with exactly the
                            // expected hours. Anyone else gets the time computed from the
                            // movements.
                            if (employeesWorkResumeInformation.EmployeeParameters.OneMoveADay)
                                workResume.EfectiveWorkHoursTimeSpan = workResume.FullEfectiveWorkHoursTimeSpan = workResume.MinWorkHoursTimeSpan;
                            else
                                workResume.EfectiveWorkHoursTimeSpan = workResume.FullEfectiveWorkHoursTimeSpan = CalculateWorkHoursDto(movementsListTmp, schedule, workResume.DriveHour);

                            var existMovBreakBefore = false;
                            var existMovBreakAfter = false;

                            // The first and last kept movements act as the day's entry and exit,
                            // taken in the order the list holds them.
                            var movEntrada = movementsListTmp[0].Date;
                            var movSaida = movementsListTmp[movementsListTmp.Count - 1].Date;

                            if (!schedule.Isento && schedule.BreaksList.Count > 0)
                                foreach (var item in schedule.BreaksList)
                                {
                                    // These flags may come from different breaks: one break can
                                    // set "before" and another can set "after".
                                    if (movEntrada < item.EntryHourDate) existMovBreakBefore = true;
                                    if (movSaida > item.ExitHourDate) existMovBreakAfter = true;
                                }

                            bool isToRemoveBreakHours;

                            // Breaks are removed when the employee always removes lunch, or when
                            // removal without movements applies. That second case needs no
                            // measured break, exactly two counted movements, and either an Isento
                            // schedule or an entry and exit that span the breaks.
                            if (!employeesWorkResumeInformation.EmployeeParameters.OneMoveADay &&
                                (removeLunchHour ||
                                     (removeLunchHourWithoutMoviments && workResume.BreakHoursTimeSpan.TotalMinutes == 0 && movementsCount == 2 &&
                                      (schedule.Isento || (existMovBreakAfter && existMovBreakBefore))))
                            )
                            {

                                isToRemoveBreakHours = true;

                                // The removal is cancelled for a two-movement day worked shorter
                                // than the schedule's threshold. For example, with a threshold of
                                // 300 and 240 minutes worked, no break is taken off.
                                if (schedule.NotDiscountBreakIfWorkLessThanMinutes > 0 && movementsCount == 2 &&
                                    workResume.EfectiveWorkHoursTimeSpan.TotalMinutes <
                                    schedule.NotDiscountBreakIfWorkLessThanMinutes)
                                    isToRemoveBreakHours = false;

                                if (isToRemoveBreakHours)
                                {
                                    //sum all the break hours
                                    var breakHoursSum = workResume.BreakHoursToRemoveTimeSpan;

                                    if (!schedule.Isento && schedule.BreaksList != null && schedule.BreaksList.Count > 0)
                                    {
                                        breakHoursSum = TimeSpan.Zero;

                                        foreach (var breaksDto in schedule.BreaksList)
                                            if (breaksDto.CountToRemoveLunchHour)
                                            {
                                                var entradaPausa = movEntrada < breaksDto.EntryHourDate;
                                                var saidaPausa = movSaida > breaksDto.ExitHourDate;

                                                if ((entradaPausa) && (saidaPausa))
                                                    breakHoursSum += breaksDto.TsDuration;
                                            }
                                    }

                                    // Only the part of the expected break not already taken is
                                    // removed, and effective time never drops below zero. For
                                    // example, a 60-minute break with 20 minutes taken takes 40
                                    // minutes off 8h, giving 7h20.
                                    if (breakHoursSum > TimeSpan.Zero && workResume.BreakHoursTimeSpan < breakHoursSum)
                                    {
                                        workResume.RemoveBreakHour = true;
                                        var breakHours = breakHoursSum - workResume.BreakHoursTimeSpan;
                                        if (workResume.EfectiveWorkHoursTimeSpan - breakHours <= TimeSpan.Zero)
                                            workResume.EfectiveWorkHoursTimeSpan = TimeSpan.Zero;
                                        else
                                            workResume.EfectiveWorkHoursTimeSpan -= breakHours;
                                    }
                                }
                            }
                            // Full effective time is fixed here, after the break deduction. The
                            // splitting into extra hours below changes only the effective time.
                            workResume.FullEfectiveWorkHoursTimeSpan = workResume.EfectiveWorkHoursTimeSpan;

                            // With no expected hours in the schedule, the day is marked normal and
                            // no extra hours are derived from it.
                            if (schedule.TsExpectedWorkHours == TimeSpan.Zero)
                            {
                                AppLog.Log.Debug($"{(_logic.UseCloud ? _logic.ClientId + " " : "")}" +
                                                 $"CALCULATE WORK HOURS - employee:{employeesWorkResumeInformation.Employee.IdEmployees}" +
                                                 " doesnt have min work hours");

                                workResume.Comments += " || doesnt have min work hours";

                                workResume.IdWorkInformation = AppIdentifiers.idWorkInformationNormal;
                            }
                            else
                            {
                                AppLog.Log.Debug($"{(_logic.UseCloud ? _logic.ClientId + " " : "")}" +
                                                 $"CALCULATE WORK HOURS - employee:{employeesWorkResumeInformation.Employee.IdEmployees}" +
                                                 " have min work hours");

                                workResume.IdWorkInformation = AppIdentifiers.idWorkInformationNormal;

                                // For short days, the absence time from GetAbsencesTotalTimeForDay
                                // can make up the gap, and the target is the expected time plus
                                // the absence reductor. For example, with 8h expected, a reductor
                                // of 0, 1h30 of absence time and 7h worked, the total is 8h30,
                                // which leaves 30min extra and 6h30 effective.
                                if (workResume.EfectiveWorkHoursTimeSpan < workResume.MinWorkHoursTimeSpan)
                                {
                                    var absencesReductorTime = GetAbsencesTotalTimeForDay(absencesList, out var absencesReductor, out absencesTime);
                                    var daybreaksMinTotalTime = workResume.MinWorkHoursTimeSpan + absencesReductor;
                                    // The absence time is capped at the target, so it cannot make
                                    // up more than a full day.
                                    if (absencesReductorTime > daybreaksMinTotalTime)
                                        absencesReductorTime = daybreaksMinTotalTime;

                                    if (workResume.EfectiveWorkHoursTimeSpan + absencesReductorTime >= daybreaksMinTotalTime)
                                    {
                                        workResume.ExtraHoursTimeSpan = workResume.EfectiveWorkHoursTimeSpan + absencesReductorTime - daybreaksMinTotalTime;

                                        // Effective time is reduced by the extra only when it is
                                        // larger than the extra, which keeps it from reaching zero
                                        // or below.
                                        if (workResume.EfectiveWorkHoursTimeSpan > workResume.ExtraHoursTimeSpan)
                                            workResume.EfectiveWorkHoursTimeSpan -= workResume.ExtraHoursTimeSpan;

                                        workResume.Comments += "|| Work Extra Hours";
                                        workResume.IdWorkInformation = AppIdentifiers.idWorkInformationExtraHours;
                                    }
                                    else
                                    {
                                        workResume.Comments += "|| not Work Expected Hours";
                                        workResume.IdWorkInformation = AppIdentifiers.idWorkInformationIncomplet;
                                    }
                                }
                                else if (workResume.EfectiveWorkHoursTimeSpan > workResume.MinWorkHoursTimeSpan)
                                {
                                    var absencesReductorTime = GetAbsencesTotalTimeForDay(absencesList,
                                        out var absencesReductor, out absencesTime);
                                    var daybreaksMinTotalTime = workResume.MinWorkHoursTimeSpan + absencesReductor;

                                    if (absencesReductorTime.TotalMinutes > 0 &&
                                        workResume.EfectiveWorkHoursTimeSpan + absencesReductorTime >= daybreaksMinTotalTime)
                                    {
                                        workResume.ExtraHoursTimeSpan = workResume.EfectiveWorkHoursTimeSpan + absencesReductorTime - daybreaksMinTotalTime;

                                        if (workResume.EfectiveWorkHoursTimeSpan > workResume.ExtraHoursTimeSpan)
                                            workResume.EfectiveWorkHoursTimeSpan -= workResume.ExtraHoursTimeSpan;

                                        workResume.Comments += "|| Work Extra Hours";
                                        workResume.IdWorkInformation = AppIdentifiers.idWorkInformationExtraHours;
                                    }
                                    else
                                    {
                                        workResume.Comments += "|| Work Extra Hours";
                                        workResume.ExtraHoursTimeSpan = workResume.EfectiveWorkHoursTimeSpan - workResume.MinWorkHoursTimeSpan;
                                        workResume.EfectiveWorkHoursTimeSpan -= workResume.ExtraHoursTimeSpan;
                                        workResume.IdWorkInformation = AppIdentifiers.idWorkInformationNormal;
                                    }
                                }
                                else
                                    workResume.IdWorkInformation = AppIdentifiers.idWorkInformationNormal;
                            }

                            // Fault and late checks are skipped for employees on one movement a
                            // day.
                            if (!employeesWorkResumeInformation.EmployeeParameters.OneMoveADay)
                            {
                                VerifyFault(schedule, movementsListTmp, workResume);

                                VerifyLate(absencesList, movementsListTmp, schedule, workResume);
                            }

                            // Late is derived from whatever late time is on the summary after the
                            // late check, and any non-zero duration counts.
                            if (TimeSpan.Zero != workResume.LateTimeTimeSpan)
                                workResume.Late = true;
                        }
                        else if (!schedule.WeekSchedule && !schedule.MonthIsento && (faltaTime.TotalMinutes == 0))
                            workResume.Fault = true;
                    }
                    else
                    {
                        // On a day without a schedule, every worked hour counts as extra, and the
                        // day is marked as extra only when that time is positive.
                        AppLog.Log.Debug($"{(_logic.UseCloud ? _logic.ClientId + " " : "")}" + $"CALCULATE WORK HOURS - Employee dont have any schedule selected");

                        if (hasMovments)
                        {
                            workResume.ExtraHoursTimeSpan = workResume.FullEfectiveWorkHoursTimeSpan = CalculateWorkHoursDto(movementsListTmp, schedule, workResume.DriveHour);

                            if (workResume.ExtraHoursTimeSpan.TotalMinutes > 0)
                                workResume.IdWorkInformation = AppIdentifiers.idWorkInformationExtraHours;

                            workResume.Comments += "|| employee work and dont have expected schedule";
                            
                            // A configured deduction applies only above the minimum worked time.
                            // For example, with a 30-minute deduction, a 360-minute minimum and 7h
                            // worked, both full and extra become 6h30.
                            if (_logic.Parameters.ParametersDto.TimeToRemoveOnDayWithoutSchedule > 0 &&
                                workResume.FullEfectiveWorkHoursTimeSpan.TotalMinutes >
                                _logic.Parameters.ParametersDto.MinWorkTimeOnDayWithoutScheduleToRemoveTime)
                            {
                                workResume.FullEfectiveWorkHoursTimeSpan = workResume.FullEfectiveWorkHoursTimeSpan.Add(-TimeSpan.FromMinutes(_logic.Parameters.ParametersDto.TimeToRemoveOnDayWithoutSchedule));
                                workResume.ExtraHoursTimeSpan = workResume.FullEfectiveWorkHoursTimeSpan;
                            }
                        }
                    }
                }
                else
                {
                    // This branch handles vacation days and holidays that are not treated as
                    // normal days, and lowers the expected time before any worked time is weighed
                    // against it.
                    var absencesJoinMinToDays = false;
                    if (vacationsDto != null)
                    {
                        // A vacation under one day reduces the expected time by its length, and a
                        // whole-day vacation zeroes it.
                        if (vacationsDto.NumberDays < 1.0f)
                        {
                            absencesJoinMinToDays = true;

                            var vacationStartDate = vacationsDto.StartDate;
                            var vacationEndDate = vacationsDto.EndDate;
                            var tmpTime = vacationEndDate - vacationStartDate;
                            // A zero-length span, or one whose hour part is 23, counts as half the
                            // expected hours, so 8h expected removes 4h. With more than one break,
                            // break durations that end before the vacation end are taken out of
                            // the span instead.
                            if (tmpTime.TotalMinutes == 0 || tmpTime.Hours == 23)
                                tmpTime = new TimeSpan(schedule.TsExpectedWorkHours.Ticks / 2);
                            else if (schedule.BreaksList.Count > 1)
                            {
                                foreach (var breaksDto in schedule.BreaksList)
                                    if (breaksDto.ExitHourDate < vacationEndDate)
                                        tmpTime -= breaksDto.ExitHourDate - breaksDto.EntryHourDate;
                            }

                            workResume.MinWorkHoursTimeSpan = workResume.MinWorkHoursTimeSpan.Add(-tmpTime);
                            if (workResume.MinWorkHoursTimeSpan < TimeSpan.Zero)
                                workResume.MinWorkHoursTimeSpan = TimeSpan.Zero;
                        }
                        else
                            workResume.MinWorkHoursTimeSpan = TimeSpan.Zero;
                    }

                    // A half holiday halves the expected time, so 8h becomes 4h. A full holiday
                    // zeroes it. This applies after any vacation reduction.
                    if (workResume.IsHoliday)
                    {
                        if (isHalfHoliday)
                            workResume.MinWorkHoursTimeSpan = new TimeSpan(workResume.MinWorkHoursTimeSpan.Ticks / 2);
                        else
                            workResume.MinWorkHoursTimeSpan = TimeSpan.Zero;
                    }

                    if (hasMovments)
                    {
                        workResume.FullEfectiveWorkHoursTimeSpan = CalculateWorkHoursDto(movementsListTmp, schedule, workResume.DriveHour);
                        // For a partial vacation or half holiday, only the time worked beyond the
                        // reduced expected time becomes extra. For example, 6h worked against 4h
                        // expected gives 2h extra and 4h effective.
                        if (absencesJoinMinToDays || isHalfHoliday)
                        {
                            workResume.EfectiveWorkHoursTimeSpan = workResume.FullEfectiveWorkHoursTimeSpan;
                            if (workResume.EfectiveWorkHoursTimeSpan > workResume.MinWorkHoursTimeSpan)
                            {
                                workResume.ExtraHoursTimeSpan = workResume.EfectiveWorkHoursTimeSpan - workResume.MinWorkHoursTimeSpan;
                                workResume.EfectiveWorkHoursTimeSpan -= workResume.ExtraHoursTimeSpan;
                            }
                        }
                        else
                        {
                            // Otherwise all worked time, after the optional no-schedule deduction,
                            // is extra, and effective time keeps the value reset to the minimum
                            // date earlier.
                            if (_logic.Parameters.ParametersDto.TimeToRemoveOnDayWithoutSchedule > 0 &&
                                workResume.FullEfectiveWorkHoursTimeSpan.TotalMinutes >
                                _logic.Parameters.ParametersDto.MinWorkTimeOnDayWithoutScheduleToRemoveTime)
                            {
                                workResume.FullEfectiveWorkHoursTimeSpan = workResume.FullEfectiveWorkHoursTimeSpan.Add(-TimeSpan.FromMinutes(_logic.Parameters.ParametersDto.TimeToRemoveOnDayWithoutSchedule));
                            }

                            workResume.ExtraHoursTimeSpan = workResume.FullEfectiveWorkHoursTimeSpan;
                        }

                        if (workResume.ExtraHoursTimeSpan > TimeSpan.Zero)
                            workResume.IdWorkInformation = AppIdentifiers.idWorkInformationExtraHours;

                        workResume.Comments += "|| employee work and is on vacations or in absences";
                    }
                }

                // Rounding is applied last, to both totals, so the extra-hour split above uses the
                // unrounded values.
                workResume.FullEfectiveWorkHoursTimeSpan = TimeRoundingHelper.RoundEffectiveHours(_logic, workResume.FullEfectiveWorkHoursTimeSpan);
                workResume.EfectiveWorkHoursTimeSpan = TimeRoundingHelper.RoundEffectiveHours(_logic, workResume.EfectiveWorkHoursTimeSpan);

                // The outcome of the save decides the method's result. The absence, holiday, break
                // and system-fault data gathered above go with the summary.
                return SaveWorkResume(employeesWorkResumeInformation, absencesList, workResume, date, movementsListTmp, absencesTime, isHalfHoliday, schedule, totalAbsencesTime, isSystemFault);
            }
            catch (Exception err)
            {
                // Any failure is logged with an empty message and reported as false. Summaries
                // already deleted at the start of the run stay deleted.
                AppLog.Log.Error("", err);

                return false;
            }
        }
    }
}
