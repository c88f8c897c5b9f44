/*
 * Computes an employee's hour package (a bank of surplus or missing work time) and the absence
 * summary shown on a daily work resume. ResumePackageHoursWeek and ResumePackageHoursMonth follow
 * the same steps for the Monday-to-Sunday week or the calendar month around a date. Each loads the
 * period's package resume rows, absences and work resumes, then starts from the schedule's
 * required time. It deducts a daily share or the absence time for days not worked, compares the
 * result with the effective minutes worked, and stores the difference in one resume row dated at
 * the period's last second. Both then call UpdateHoursPackageTable, which adds that month's
 * qualifying resume rows to the capped previous-month balance and saves the total as one monthly
 * HourPackageDto. GetDayOfWeek supplies the day code that both methods match against
 * HourPackageDayToUse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using track.domain;
using track.domain.Constants;
using track.application.Models;
using track.application.Dtos.Aggregates;
using track.application.Dtos.Helpers;
using track.application.Helpers;
using track.application.Interfaces;
using track.domain.Entities;

namespace track.application.Logic
{
    public partial class Core
    {
        /// <summary>
        /// Rebuilds the absence texts and fault flag of one work resume from that day's absences
        /// and saves it. The four texts list only absences that have a reason and carry both
        /// approval flags, joined with " | ". Hours and minutes are padded to two digits, so 3 h 5
        /// min prints as "Name - 03:05". Fault instead checks every absence with a reason, approved
        /// or not, using IsSystemFault with false. DetermineColors runs before the CrudService
        /// update, so anything it sets on workResume is saved too. An empty list gives empty texts
        /// and Fault false.
        /// </summary>
        public void UpdateAbsencesInfo(WorkResumeDto workResume, System.DateTime date, List<AbsenceWithReasonDto> listAbsencesOfDay)
        {
            //Determinação do estado das absencias
            workResume.AbsenceDescription =
              string.Join(" | ",
                    listAbsencesOfDay.Where(a => a.Reason != null && a.Absence.Approved && a.Absence.ApprovedBySuperior) 
                                     .Select(a => string.Format("{0} - {1:D2}:{2:D2}", a.Reason.Name, a.Absence.Hours, a.Absence.Minutes))
                );

            //Determinação do estado das absencias
            workResume.AbsenceDescriptionDetails =
              string.Join(" | ",
                    listAbsencesOfDay.Where(a => a.Reason != null && a.Absence.Approved && a.Absence.ApprovedBySuperior)
                                     .Select(a => string.Format("{0} - {1:D2}:{2:D2} ({3})", a.Reason.Name, a.Absence.Hours, a.Absence.Minutes, a.Absence.Comments))
                );

            //Determinação do estado das absencias
            workResume.AbsenceDescriptionCode =
              string.Join(" | ",
                    listAbsencesOfDay.Where(a => a.Reason != null && a.Absence.Approved && a.Absence.ApprovedBySuperior)
                                     .Select(a => a.Reason.Code + " - " + a.Reason.Name)
                );

            //Determinação do estado das absencias
            workResume.AbsenceDescriptionOnlyName =
              string.Join(" | ",
                  listAbsencesOfDay.Where(a => a.Reason != null && a.Absence.Approved && a.Absence.ApprovedBySuperior)
                                   .Select(a => a.Reason.Name)
              );

            //Determinação da cor de fundo e da cor do tipo da falta
            DetermineColors(listAbsencesOfDay, workResume, date, new List<MovementDto>());

            //Marcar a falta caso exista falta a sistema
            workResume.Fault = listAbsencesOfDay.Where(x => x.Reason != null && DomainLogicHelper.IsSystemFault(x.Reason.IdReasons, false)).Count() > 0;

            //Update work resume absences description
            _logic.CrudService.Update<WorkResumeDto>(workResume);
        }

        /// <summary>
        /// Returns the day code that is matched against HourPackageDayToUse. When
        /// HolidayAsNormalDayIfEmployeeHasSchedule is true, the &amp;&amp; short-circuits:
        /// VerifyHolidays is never called and the date is treated as a normal weekday.
        /// </summary>
        public string GetDayOfWeek(System.Guid idEmployees, System.DateTime date)
        {
            //Verificar se o dia trabalhado é feriado,
            //caso o parametro "HolidayAsNormalDayIfEmployeeHasSchedule" seja true então não considerar o feriado
            //para que a exportação diária seja marcado como normal (Mon, Tue, Wed, Thu, Fri, Sat, Sun)
            var isHoliday = !_logic.Parameters.ParametersDto.HolidayAsNormalDayIfEmployeeHasSchedule
                                && VerifyHolidays(date, idEmployees);

            return DomainLogicHelper.GetDayOhWeek(isHoliday, date);
        }

        /// <summary>
        /// Returns false without writing anything when GetSchedulesDictionary returns null.
        /// Otherwise it saves the week result and refreshes the month balance, then returns true.
        /// The required time starts at MinutesMinWeekWorkHours and is only ever reduced.
        /// </summary>
        public bool ResumePackageHoursWeek(EmployeeDto employee, System.DateTime date, ScheduleDto schedule, EmployeeParameterSettings employeeParameters)
        {
            // Both bounds start on the given day, at 00:00:00 and at 23:59:59. The switch below
            // widens them to the full week.
            var auxDate = new System.DateTime(date.Year, date.Month, date.Day, 00, 00, 00);
            var endDate = new System.DateTime(date.Year, date.Month, date.Day, 23, 59, 59);

            //Validar data
            switch (date.DayOfWeek)
            {
                // Each case moves the start back to Monday and the end forward to Sunday. For a
                // Thursday the start goes back 3 days and the end forward 3, giving Monday
                // 00:00:00 to Sunday 23:59:59.
                case System.DayOfWeek.Monday: auxDate = auxDate.AddDays(0); endDate = endDate.AddDays(6); break;
                case System.DayOfWeek.Tuesday: auxDate = auxDate.AddDays(-1); endDate = endDate.AddDays(5); break;
                case System.DayOfWeek.Wednesday: auxDate = auxDate.AddDays(-2); endDate = endDate.AddDays(4); break;
                case System.DayOfWeek.Thursday: auxDate = auxDate.AddDays(-3); endDate = endDate.AddDays(3); break;
                case System.DayOfWeek.Friday: auxDate = auxDate.AddDays(-4); endDate = endDate.AddDays(2); break;
                case System.DayOfWeek.Saturday: auxDate = auxDate.AddDays(-5); endDate = endDate.AddDays(1); break;
                case System.DayOfWeek.Sunday: auxDate = auxDate.AddDays(-6); endDate = endDate.AddDays(0); break;
            }

            var time = System.TimeSpan.FromMinutes(schedule.MinutesMinWeekWorkHours); //Total da semana Valor default para os packages
            var timeAuxTolerance = schedule.ToleranceWeekIsento.TimeOfDay; //Para efeitos do calculo de balance hours tolerance

            var employees = new List<System.Guid>() { employee.IdEmployees };
            var packageHoursResume = _logic.HourPackageRepository.GetHourPackageResumeListDto(employees, auxDate, endDate);
            var absences = _logic.AbsenceRepository.GetAbsencesWithReasonListDto(employees, auxDate, endDate);
            var workHours = _logic.CrudService.GetByFilters<WorkResumeDto>(new[] { CrudFilter.In(nameof(WorkResumeDto.IdEmployee), employees), CrudFilter.Between(nameof(WorkResumeDto.Date), auxDate, endDate) }).OrderBy(x => x.IdEmployee).ThenBy(x => x.Date).ToList();

            // The daily share assumes a five-day week. For example, 2400 required minutes are 40
            // h, so each deducted day removes 8 h.
            var settedHourPerDay = (time.TotalHours / 5);

            //Top/Package Hours que pertencem a outro horário
            var schedulesPackage = GetSchedulesDictionary(employee.IdEmployees, auxDate, endDate);
            if (schedulesPackage == null) return false;

            // This branch runs only when the week's Monday falls in an earlier month or year than
            // date.
            if (auxDate.Year < date.Year || auxDate.Month < date.Month) //Calcula os dias inferiores ao mês corrente para os dias que não estão em opção "A" ou em "M"
            {
                // Walks forward from Monday. Each weekday with no dictionary entry, or with no
                // schedule flag, loses a daily share. The walk stops at the first scheduled day or
                // at date itself. The main loop continues from that point, so no day is handled
                // twice.
                while ((!schedulesPackage.ContainsKey(auxDate) || !schedulesPackage[auxDate].EmployeeHasSchedule) && auxDate < date)
                {
                    if (auxDate.DayOfWeek == System.DayOfWeek.Monday || auxDate.DayOfWeek == System.DayOfWeek.Tuesday
                        || auxDate.DayOfWeek == System.DayOfWeek.Wednesday || auxDate.DayOfWeek == System.DayOfWeek.Thursday || auxDate.DayOfWeek == System.DayOfWeek.Friday)
                        time = time.Subtract(System.TimeSpan.FromHours(settedHourPerDay));

                    auxDate = auxDate.AddDays(1);
                }
            }

            // auxDate always stays at midnight, so it remains below the 23:59:59 endDate until it
            // moves past Sunday.
            while (auxDate < endDate)
            {
                // Days missing from the dictionary add no deductions.
                if (schedulesPackage.ContainsKey(auxDate.Date))
                {
                    var employeeSchedule = schedulesPackage[auxDate.Date];

                    //NO CASO de por exemplo estar a trabalhar no 7 horas(exepção) e o mesmo estava a trabalhar no horário normal(8h) então abater as horas de hoje
                    if (employeeSchedule.EmployeeHasSchedule && employeeSchedule.IdSchedules.ToString() != schedule.IdSchedules.ToString())
                    {
                        time = time.Subtract(System.TimeSpan.FromHours(settedHourPerDay));
                    }
                    else
                    {
                        // Per-day rows are matched at midnight, so the week row stored at Sunday
                        // 23:59:59 is never zeroed here. Zeroing the per-day rows leaves the week
                        // row as the only one that carries this week's result.
                        var dayPackageHour = packageHoursResume.FirstOrDefault(x => x.Date == auxDate);

                        //Alterar valor a zeros
                        if (dayPackageHour != null && dayPackageHour.Total != 0)
                        {
                            //Se o package do dia está a zero então adiciona-se à bolsa de horas tanto hoje, como nos restantes dias da semana
                            dayPackageHour.Total = 0;
                            _logic.CrudService.Update<HourPackageResumeDto>(dayPackageHour);
                        }

                        //Desconto de absenteísmo admistrativo
                        var dayOfTheWeek = GetDayOfWeek(employee.IdEmployees, auxDate);
                        // Selects the absences whose processing time falls within this day, from
                        // 00:00:00 to 23:59:59.
                        foreach (var absence in absences.Where(x => auxDate <= x.Absence.DateOfProccess && x.Absence.DateOfProccess <= auxDate.AddDays(1).AddSeconds(-1)))
                        {
                            // An absence reduces the required time only if IsSystemFault with true
                            // rejects its reason and the day's code is in HourPackageDayToUse. It
                            // removes the absence's hours, then its minutes.
                            if (!DomainLogicHelper.IsSystemFault(absence.Reason.IdReasons, true) && employeeParameters.HourPackageDayToUse.Contains(dayOfTheWeek))
                            {
                                time = time.Subtract(System.TimeSpan.FromHours(absence.Absence.Hours));
                                time = time.Subtract(System.TimeSpan.FromMinutes(absence.Absence.Minutes));
                            }
                        }

                        //Dias EM FÉRIAS
                        var currentWorkResumeDay = workHours.FirstOrDefault(x => x.Date == auxDate);
                        // A vacation day removes one daily share, on top of any absence time
                        // already removed for that day.
                        if (currentWorkResumeDay != null && currentWorkResumeDay.IsOnVacancies && employeeParameters.HourPackageDayToUse.Contains(dayOfTheWeek))
                        {
                            time = time.Subtract(System.TimeSpan.FromHours(settedHourPerDay));
                        }

                        //Feriado
                        var validDay = auxDate.DayOfWeek != System.DayOfWeek.Sunday && auxDate.DayOfWeek != System.DayOfWeek.Saturday;
                        // Holidays on Saturday or Sunday are ignored. A weekday holiday removes
                        // one daily share.
                        if (validDay && VerifyHolidays(auxDate, employee.IdEmployees))
                        {
                            time = time.Subtract(System.TimeSpan.FromHours(settedHourPerDay));
                        }
                    }
                }

                auxDate = auxDate.AddDays(1);
            }

            //Bolsa somada da semana com true
            var totalWorkHour = 0;
            // Every loaded work resume of the week adds its effective minutes if its day code is
            // in HourPackageDayToUse. This includes days the loops above skipped.
            foreach (var workResume in workHours)
            {
                if (employeeParameters.HourPackageDayToUse.Contains(GetDayOfWeek(employee.IdEmployees, workResume.Date)))
                {
                    totalWorkHour += (int)workResume.FullEfectiveWorkHoursTimeSpan.TotalMinutes;
                }
            }

            //Cálculo do resultado definitivo
            var totalResult = (int)(totalWorkHour - time.TotalMinutes);

            //Tolerância
            if (totalResult > 0 && timeAuxTolerance.TotalMinutes > 0)
            {
                // Tolerance only shrinks a surplus and never makes it negative. With a 60-minute
                // surplus, 30 minutes of tolerance leaves 30 and 90 minutes leaves 0. A deficit
                // passes through unchanged.
                totalResult = (int)(totalResult - timeAuxTolerance.TotalMinutes);
                if (totalResult < 0) totalResult = 0;
            }

            //Package Resume Hour
            var packageHour = packageHoursResume.FirstOrDefault(x => x.Date == endDate);
            // The week result lives in one resume row dated Sunday 23:59:59. A zero result creates
            // no row, but an existing row is overwritten with any changed value, zero included.
            if (packageHour == null)
            {
                if (totalResult != 0) //Se tiver a 0 não interessa inserir na tabela
                {
                    // A new row takes its approval state from HoursPackageAutomaticallyApproved.
                    // JustificationByEmployee is true when no justification is needed, and
                    // UpdateHoursPackageTable counts a row only once it is approved and this flag
                    // is set.
                    packageHour = new HourPackageResumeDto
                    {
                        IdEmployee = employee.IdEmployees,
                        Total = totalResult,
                        Date = endDate,
                        Day = endDate.Day,
                        Month = endDate.Month,
                        Year = endDate.Year,
                        Approved = employeeParameters.HoursPackageAutomaticallyApproved,
                        IdTypeHourPackageReal = AppIdentifiers.idTypeHoursPackageRealPackageHours,
                        JustificationByEmployee = !employeeParameters.HourPackageNeedEmployeeJustification
                    };
                    _logic.CrudService.Add<HourPackageResumeDto>(packageHour);
                }
            }
            else if (packageHour.Total != totalResult)
            {
                packageHour.Total = totalResult;
                _logic.CrudService.Update<HourPackageResumeDto>(packageHour);
            }

            // Runs after the week row is saved, so the monthly balance includes it. It recomputes
            // the month of date, not the month of Sunday.
            UpdateHoursPackageTable(employee, date, employeeParameters);

            return true;
        }

        /// <summary>
        /// Follows the same steps over the calendar month, with three differences. The required
        /// time comes from MinMonthWorkHours and the daily share from a business-day count. No
        /// earlier-month pre-loop is needed. Absences, vacations and worked minutes are not
        /// filtered by HourPackageDayToUse.
        /// </summary>
        public bool ResumePackageHoursMonth(EmployeeDto employee, System.DateTime date, ScheduleDto schedule, EmployeeParameterSettings employeeParameters)
        {
            var auxDate = new System.DateTime(date.Year, date.Month, 1, 00, 00, 00);
            // Adding one month and taking away one second gives the month's last second, which the
            // month row uses as its date.
            var endDate = auxDate.AddMonths(1).AddSeconds(-1);

            //Total do Mês Valor default para os packages
            var totalMounthWork = schedule.MinMonthWorkHours;
            // MinMonthWorkHours holds the monthly minimum as a DateTime. Its distance from a base
            // date, chosen by its year, gives the required time as a TimeSpan.
            var baseDate = schedule.MinMonthWorkHours.Year == 2000 ? AppConstants.GetMinimunDate() : new System.DateTime(2001, 1, 1);
            var time = totalMounthWork - baseDate;
            var timeAuxTolerance = schedule.ToleranceMonthIsento.TimeOfDay; //Para efeitos do calculo de balance hours tolerance

            DateTime[] eventsDates = new DateTime[0];
            // BusinessDaysUntil receives an empty array of extra event dates.
            var daysTotal = BusinessCalendarHelper.BusinessDaysUntil(auxDate, endDate, eventsDates);
            // For example, 160 required hours over a count of 20 gives 8 h for each deducted day.
            var settetHourPerDay = (time.TotalHours / daysTotal);

            //Top/Package Hours que pertencem a outro horário
            var schedulesPackage = GetSchedulesDictionary(employee.IdEmployees, auxDate, endDate);

            // Returns false before any data is loaded or written.
            if (schedulesPackage == null) return false;

            var employees = new List<System.Guid>() { employee.IdEmployees };
            var packageHoursResume = _logic.HourPackageRepository.GetHourPackageResumeListDto(employees, auxDate, endDate);
            var absences = _logic.AbsenceRepository.GetAbsencesWithReasonListDto(employees, auxDate, endDate);
            var workHours = _logic.CrudService.GetByFilters<WorkResumeDto>(new[] { CrudFilter.In(nameof(WorkResumeDto.IdEmployee), employees), CrudFilter.Between(nameof(WorkResumeDto.Date), auxDate, endDate) }).OrderBy(x => x.IdEmployee).ThenBy(x => x.Date).ToList();

            while (auxDate < endDate)
            {
                if (schedulesPackage.ContainsKey(auxDate.Date))
                {
                    var employeeSchedule = schedulesPackage[auxDate.Date];

                    //NO CASO de por exemplo estar a trabalhar no 7 horas(exepção) e o mesmo estava a trabalhar no horário normal(8h) então abater as horas de hoje
                    if (employeeSchedule.EmployeeHasSchedule && employeeSchedule.IdSchedules.ToString() != schedule.IdSchedules.ToString())
                    {
                        // Same rule as the week: a day under a different schedule loses one whole
                        // daily share.
                        time = time.Subtract(System.TimeSpan.FromHours(settetHourPerDay));
                    }
                    else
                    {
                        // The month row sits at the last second of the month, so this midnight
                        // lookup never zeroes it.
                        var dayPackageHour = packageHoursResume.FirstOrDefault(x => x.Date == auxDate);

                        //Alterar valor a zeros
                        if (dayPackageHour != null && dayPackageHour.Total != 0)
                        {
                            //Se o package do dia está a zero então adiciona-se à bolsa de horas tanto hoje, como no resto do Mês
                            dayPackageHour.Total = 0;
                            _logic.CrudService.Update<HourPackageResumeDto>(dayPackageHour);
                        }

                        //Desconto de absenteísmo admistrativo
                        foreach (var absence in absences.Where(x => auxDate <= x.Absence.DateOfProccess && x.Absence.DateOfProccess <= auxDate.AddDays(1).AddSeconds(-1)))
                        {
                            // Any absence whose reason is not a system fault counts here, whatever
                            // the day's code.
                            if (!DomainLogicHelper.IsSystemFault(absence.Reason.IdReasons, true))
                            {
                                time = time.Subtract(System.TimeSpan.FromHours(absence.Absence.Hours));
                                time = time.Subtract(System.TimeSpan.FromMinutes(absence.Absence.Minutes));
                            }
                        }

                        //Dias EM FÉRIAS
                        var currentWorkResumeDay = workHours.FirstOrDefault(x => x.Date == auxDate);
                        if (currentWorkResumeDay != null && currentWorkResumeDay.IsOnVacancies)
                        {
                            time = time.Subtract(System.TimeSpan.FromHours(settetHourPerDay));
                        }

                        //Feriado
                        if (auxDate.DayOfWeek != System.DayOfWeek.Sunday && auxDate.DayOfWeek != System.DayOfWeek.Saturday)
                        {
                            // Only weekday holidays reduce the required time, by one daily share
                            // each.
                            if (VerifyHolidays(auxDate, employee.IdEmployees.ToString()))
                            {
                                time = time.Subtract(System.TimeSpan.FromHours(settetHourPerDay));
                            }
                        }
                    }
                }

                auxDate = auxDate.AddDays(1);
            }

            //Bolsa somada do mês
            var totalWorkHour = 0;
            // Every work resume of the month adds its effective minutes, with no day-code filter.
            foreach (var workResume in workHours)
            {
                totalWorkHour += (int)workResume.FullEfectiveWorkHoursTimeSpan.TotalMinutes;
            }

            //Cálculo do resultado definitivo
            var totalResult = (int)(totalWorkHour - time.TotalMinutes);

            //Tolerância
            if (totalResult > 0 && timeAuxTolerance.TotalMinutes > 0)
            {
                // Uses ToleranceMonthIsento with the same rule: a surplus is reduced but never
                // goes below zero.
                totalResult = (int)(totalResult - timeAuxTolerance.TotalMinutes);
                if (totalResult < 0) totalResult = 0;
            }

            //Package Resume Hour
            var packageHour = packageHoursResume.FirstOrDefault(x => x.Date == endDate);
            // Same insert-or-update rule as the week, keyed by the month's last second.
            if (packageHour == null)
            {
                if (totalResult != 0) //Se tiver a 0 não interessa inserir na tabela
                {
                    packageHour = new HourPackageResumeDto
                    {
                        IdEmployee = employee.IdEmployees,
                        Total = totalResult,
                        Date = endDate,
                        Day = endDate.Day,
                        Month = endDate.Month,
                        Year = endDate.Year,
                        Approved = employeeParameters.HoursPackageAutomaticallyApproved,
                        IdTypeHourPackageReal = AppIdentifiers.idTypeHoursPackageRealPackageHours,
                        JustificationByEmployee = !employeeParameters.HourPackageNeedEmployeeJustification
                    };
                    _logic.CrudService.Add<HourPackageResumeDto>(packageHour);
                }
            }
            else if (packageHour.Total != totalResult)
            {
                packageHour.Total = totalResult;
                _logic.CrudService.Update<HourPackageResumeDto>(packageHour);
            }

            // Refreshes the monthly balance after the month row is saved.
            UpdateHoursPackageTable(employee, date, employeeParameters);

            return true;
        }

        /// <summary>
        /// Recomputes the monthly HourPackageDto balance for date's month, in four steps. It takes
        /// the previous month's balance after its caps and adds this month's qualifying resume
        /// rows. It then applies the month and year caps and adds the manual adjustments. If the
        /// month has no row, one is created dated the first day of the month.
        /// </summary>
        public void UpdateHoursPackageTable(EmployeeDto employee, System.DateTime date, EmployeeParameterSettings employeeParameters)
        {
            var hourPackageBalance = 0;

            var firstDay = new System.DateTime(date.Year, date.Month, 1);
            var lastDay = firstDay.AddMonths(1).AddSeconds(-1);

            //Obtenção do Total do pacote do mês aplicado ao mês anterior ao da data *date
            List<Guid> employees = new List<Guid>() { employee.IdEmployees };
            // Loads every HourPackage row of the employee, newest date first.
            List<HourPackageDto> hourPackages = _logic.CrudService.GetByFilter<HourPackageDto>(CrudFilter.In<Guid>(nameof(HourPackageDto.IdEmployee), employees))
                                             .OrderBy(x => x.IdEmployee).ThenByDescending(x => x.Date).ToList();

            //Ajustes Manuais
            List<HourPackageManualAdjustmentDto> hourPackagesManualAdjustment = _logic.HourPackageRepository.GetHourPackageManualAdjustmentListDto(employees, firstDay, lastDay);

            var lastMonthBalance = 0;
            // For a date in March, the previous window covers all of February, from its first day
            // at 00:00:00 to its last second.
            var firstDayLastMonth = date.AddMonths(-1);
            var firstDayLastMonthDateTime = new System.DateTime(firstDayLastMonth.Year, firstDayLastMonth.Month, 1);
            var lastDayLastMonthDateTime = firstDayLastMonthDateTime.AddMonths(1).AddSeconds(-1);
            // Because of the descending order, this is the latest row within the previous month.
            var hourPackageAdded = hourPackages.FirstOrDefault(x => firstDayLastMonthDateTime <= x.Date
                                                                    && x.Date <= lastDayLastMonthDateTime);

            // Without a previous-month row the carry-over is 0, and none of the caps below apply.
            if (hourPackageAdded != null)
            {
                lastMonthBalance = (int)hourPackageAdded.Balance;

                if (employeeParameters.HourPackageMaxQuarterPass > 0)
                {
                    //NO final do ano passa o trimestre 
                    //Máximo em Positivo Trimestre
                    if (date.Month == 1 || date.Month == 4 || date.Month == 7 || date.Month == 10)
                    {
                        if (lastMonthBalance > employeeParameters.HourPackageMaxQuarterPass && employeeParameters.HourPackageMaxQuarterPass > 0)
                        {
                            lastMonthBalance = employeeParameters.HourPackageMaxQuarterPass;
                        }
                    }
                }

                //Máximo em Positivo Mês
                if (lastMonthBalance > employeeParameters.HourPackageMaxMonthPass && employeeParameters.HourPackageMaxMonthPass > 0)
                {
                    // Each cap only lowers a positive carry-over and applies only when its limit
                    // is above zero. Negative balances carry over unchanged.
                    lastMonthBalance = employeeParameters.HourPackageMaxMonthPass;
                }

                //Máximo em Positivo final Ano(dezembro)
                //O saldo transitado para o próximo ano é igual a ZERO ou não é possivel transitar o saldo
                if (date.Month == 1 && lastMonthBalance > employeeParameters.HourPackageYearTransitionMinutes && employeeParameters.HourPackageYearTransitionMinutes > 0)
                {
                    // In January this year-transition limit also applies, so the smallest of the
                    // positive limits wins.
                    lastMonthBalance = employeeParameters.HourPackageYearTransitionMinutes;
                }
            }

            //Horas do mês
            var packageHoursList = _logic.HourPackageRepository.GetHourPackageResumeListDto(employees, firstDay, lastDay);

            if (packageHoursList != null && packageHoursList.Count > 0)
            {
                // Only approved rows of the package-hours type with JustificationByEmployee set
                // are counted. A row with Manual set contributes TotalManual instead of Total. A
                // null or empty list leaves the sum at 0.
                hourPackageBalance = packageHoursList.Where(x => x.Approved && x.IdTypeHourPackageReal == AppIdentifiers.idTypeHoursPackageRealPackageHours
                                                                        && x.JustificationByEmployee)
                                                     .Sum(x => (int)(x.Manual ? x.TotalManual : x.Total));
            }

            // Example: month rows worth 120 plus a carry-over of 300 give 420. A month limit of
            // 360 then brings it down to 360.
            hourPackageBalance += lastMonthBalance;

            //Máximo em Positivo Mês
            if (hourPackageBalance > employeeParameters.HourPackageMaxMonthMinutes && employeeParameters.HourPackageMaxMonthMinutes > 0)
            {
                hourPackageBalance = employeeParameters.HourPackageMaxMonthMinutes;
            }

            //Máximo em Positivo para o ano
            if (hourPackageBalance > employeeParameters.HourPackageMaxYearMinutes && employeeParameters.HourPackageMaxYearMinutes > 0)
            {
                // The year limit is checked after the month limit. Each is skipped when it is zero
                // or less.
                hourPackageBalance = employeeParameters.HourPackageMaxYearMinutes;
            }

            //Ajustes Manuais
            if (hourPackagesManualAdjustment != null && hourPackagesManualAdjustment.Count > 0)
            {
                foreach (var hourPackageManualAdjustment in hourPackagesManualAdjustment)
                {
                    // Manual adjustments are added after the caps, so they can push the balance
                    // past a limit or below zero.
                    hourPackageBalance += hourPackageManualAdjustment.Balance;
                }
            }

            // Looks for a row already stored within the month. Because of the descending order,
            // the latest one is chosen.
            var auxHourPackageDtos = hourPackages.FirstOrDefault(x => firstDay <= x.Date && x.Date <= lastDay);

            if (auxHourPackageDtos == null)
            {
                auxHourPackageDtos = new HourPackageDto
                {
                    IdEmployee = employee.IdEmployees,
                    Date = firstDay,
                    Month = date.Month,
                    Year = date.Year,
                    Balance = hourPackageBalance
                };
                _logic.CrudService.Add<HourPackageDto>(auxHourPackageDtos);
            }
            else
            {
                // Writes only when the balance changed. The write also resets Date, Month and Year
                // to the first day of the month.
                if (auxHourPackageDtos.Balance != hourPackageBalance)
                {
                    auxHourPackageDtos.Balance = hourPackageBalance;
                    auxHourPackageDtos.Date = firstDay;
                    auxHourPackageDtos.Month = firstDay.Month;
                    auxHourPackageDtos.Year = firstDay.Year;
                    _logic.CrudService.Update<HourPackageDto>(auxHourPackageDtos);
                }
            }
        }
    }
}
