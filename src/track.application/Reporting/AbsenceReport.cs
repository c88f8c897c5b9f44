/*
 * Builds absence and vacation report view models for a list of employees, over either a date range
 * or a calendar year. Each public method follows the same path. It normalizes the period and
 * returns an empty result for a null or empty employee list. It then loads all absences,
 * vacations, work resumes or vacation resumes for every employee in one bulk call through pLogic.
 * Finally it filters those collections per employee in memory and turns the totals into display
 * strings. The only shared state is the pLogic context from the base class, so the methods need no
 * particular call order; GetAbsenceFullDay serves only the absence type report.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using track.domain.Entities;

using track.application.Helpers;
using track.application.Models;
using track.application.Interfaces;

using track.application.Dtos.Aggregates;
using track.application.ReportViewModel;

namespace track.application.Reporting
{
    /// <summary>
    /// Holds no fields of its own; every method reads data through the inherited pLogic and builds
    /// a fresh result on each call.
    /// </summary>
    public class AbsenceReport : ReportBase
    {
        #region CTOR

        /// <summary>
        /// The context handed to the base class is what later calls reach as pLogic for
        /// repositories, parameters, CrudService and Core.
        /// </summary>
        public AbsenceReport(ILogicContext logic) : base(logic)
        {
        }

        #endregion //CTOR

        #region Absenteeism Report

        /// <summary>
        /// Gives each employee a percentage of absent time over expected time. TotalAbsenteeism is
        /// the plain mean of those percentages, not weighted by hours: employees at 10% and 30%
        /// give 20%, whatever their hours.
        /// </summary>
        public AbsenteeismReportResult GetAbsenteeismReport(List<Guid> idEmployeeList, DateTime startDate, DateTime endDate)
        {
            // Both bounds are normalized before the repository query; the start is cut to midnight
            // so the first day is taken whole.
            startDate = startDate.Date;
            endDate = domain.Constants.AppConstants.GetEndDay(endDate);

            // This object is returned unchanged on early exit, so callers get empty Items and
            // untouched Totals rather than null.
            var absentResult = new AbsenteeismReportResult();
            // Running sum and count of per-employee percentages, used only for the mean at the
            // end.
            double absenteeismTotal = 0.0;
            int absenteeismCount = 0;

            //parametros
            if (idEmployeeList == null || idEmployeeList.Count == 0)
            {
                // Returns before any repository call, so an empty selection costs no query.
                return absentResult;
            }

            //buscar todos nas datas
            var wresults = pLogic.WorkResumeRepository.GetWorkResumeAggregate(idEmployeeList, startDate, endDate, false, false, false, false, false, false, true);

            //processar cada funcionario, se tiver resultado coloca na coleção
            foreach (var idEmployee in idEmployeeList)
            {
                // Linear filter of the bulk result for each employee, so the work is employees ×
                // work resumes.
                var wempresults = wresults.Where(x => x.Employee.IdEmployees == idEmployee).ToList();
                // Employees with no work resumes in the range are left out of Items and out of the
                // mean; they are not counted as 0%.
                if (wempresults.Count == 0)
                {
                    continue;
                }

                // Per-employee accumulators; totalMinWork is the denominator and the two absence
                // spans form the numerator.
                TimeSpan totalMinWork = TimeSpan.Zero;
                TimeSpan totalAbsence = TimeSpan.Zero;
                TimeSpan totalSystemFault = TimeSpan.Zero;
                // Counts only days whose expected time is above zero.
                int workDays = 0;

                if (wempresults != null && wempresults.Count > 0)
                {
                    foreach (var wr in wempresults)
                    {
                        // Each day adds its expected minimum time to the denominator, even when it
                        // is zero.
                        totalMinWork += wr.WorkResume.MinWorkHoursTimeSpan;

                        if (wr.Absences != null && wr.Absences.Count > 0)
                        {
                            //a lista tem as ausencias do periodo todo: so as do dia da jornada
                            foreach (AbsenceWithReasonDto absence in wr.Absences.Where(a => a.Absence.DateOfProccess.Date == wr.WorkResume.Date.Date))
                            {
                                // Absence length is built from its Hours and Minutes fields, with
                                // seconds set to zero.
                                TimeSpan qtAbsence = new TimeSpan(absence.Absence.Hours, absence.Absence.Minutes, 0);
                                // Reasons with DiscountFromExpectedHours == 1 also add their time
                                // to the denominator, so such an absence counts in both expected
                                // and absent time; any other value leaves the denominator alone.
                                if (absence.Reason.DiscountFromExpectedHours == 1)
                                {
                                    totalMinWork += qtAbsence;
                                }

                                // Only reasons with CountAbsenteeism == 1 reach the numerator;
                                // other reasons can still affect the denominator through the check
                                // above.
                                if (absence.Reason.CountAbsenteeism == 1)
                                {
                                    // IsSystemFault splits counted time between TotalFaults and
                                    // Absences; both halves go into the percentage.
                                    if (DomainLogicHelper.IsSystemFault(absence.Reason.IdReasons, false))
                                    {
                                        totalSystemFault += qtAbsence;
                                    }
                                    else
                                    {
                                        totalAbsence += qtAbsence;
                                    }
                                }
                            }
                        }

                        // A day with no expected time is not a work day, but its absences were
                        // still added above.
                        if (wr.WorkResume.MinWorkHoursTimeSpan.TotalMinutes > 0)
                        {
                            workDays += 1;
                        }
                    }

                    //calcular o totalizador
                    double absenceHours = totalMinWork.TotalHours;
                    // Example: expected 160h, absences 6h, system faults 2h gives 8 / 160 × 100 =
                    // 5, shown as "5%". A zero denominator yields 0 instead of dividing.
                    double absencesHoursTotal = (totalAbsence + totalSystemFault).TotalHours;
                    double absenteeismPercentage = absenceHours > 0 ? (absencesHoursTotal / absenceHours) * 100.0 : 0;

                    // Identity and department come from the first aggregate of the employee; every
                    // aggregate in the list belongs to the same employee.
                    WorkResumeAggregateDto work = wempresults.First();
                    // The percentage string uses the current culture because no culture is passed,
                    // so its decimal separator can differ from the invariant-formatted numbers in
                    // the other reports.
                    absentResult.Items.Add(new AbsenteeismReportViewModel
                    {
                        IdEmployee = work.Employee.IdEmployees,
                        Number = work.Employee.Number,
                        Name = work.Employee.Name,
                        RhEmployeeNumber = work.Employee.RhEmployeeNumber,
                        Department = work.Department.Name,
                        DaysWork = $"{workDays} dia(s)",
                        MinWorkHours = DateTimeHelper.TimeSpanToHourFormat(totalMinWork),
                        Absences = DateTimeHelper.TimeSpanToHourFormat(totalAbsence),
                        TotalFaults = DateTimeHelper.TimeSpanToHourFormat(totalSystemFault),
                        Absenteeism = absenteeismPercentage.ToString("0.##") + "%"
                    });

                    // Company totals add the raw TimeSpans of each included employee; formatting
                    // is left to the consumer.
                    absentResult.Totals.TotalMinHours += totalMinWork;
                    absentResult.Totals.TotalAbsences += totalAbsence;
                    absentResult.Totals.TotalFault += totalSystemFault;
                    absenteeismTotal += absenteeismPercentage;
                    absenteeismCount++;
                }
            }

            // Guarded so that an input with no usable employee never divides by zero;
            // TotalAbsenteeism then keeps its default.
            if (absenteeismCount > 0)
            {
                absentResult.Totals.TotalAbsenteeism = (absenteeismTotal / ((double)absenteeismCount)).ToString("0.##") + "%";
            }

            return absentResult;
        }

        #endregion //Absenteeism Report

        #region Current Absence

        /// <summary>
        /// Builds one calendar row per employee, with one cell per day from startDate to endDate.
        /// Each row also holds the vacation day sum and the justified and unjustified absence
        /// times. Only approved absences are fetched.
        /// </summary>
        public List<AbsenceReportViewModel> GetAbsenceReport(List<EmployeeReportDto> employeeReportList, DateTime startDate, DateTime endDate)
        {
            // The start is cut to midnight so that the day loop below steps through whole dates.
            startDate = startDate.Date;
            endDate = domain.Constants.AppConstants.GetEndDay(endDate);

            List<AbsenceReportViewModel> result = new List<AbsenceReportViewModel>();

            //parametros
            if (employeeReportList == null || employeeReportList.Count == 0)
            {
                // Null or empty input yields an empty list and no repository calls.
                return result;
            }

            //obter os ids dos funcionarios para fazer a pesquisa
            List<Guid> idEmployeeList = employeeReportList.Select(x => x.IdEmployees).ToList();

            //obeter todas as ausencias no periodo especificado
            var absences = pLogic.AbsenceRepository.GetAbsencesWithReasonListDto(
                idEmployeeList, startDate, endDate, null, (short)track.domain.AbsenceOptions.OnlyApproved, (short)track.domain.SortOrderOptions.ASC, false);

            //obter todas as ferias
            var vacations = pLogic.VacationRepository.GetVacationListDto(idEmployeeList, startDate, endDate, (short)track.domain.SortOrderOptions.ASC);

            //percorrer cada funcionario, preencher as datas e os valores das ausencias e ferias
            foreach (var employee in employeeReportList)
            {
                // A row is created for every employee, even without data, unlike the absenteeism
                // report, which skips employees with no data.
                AbsenceReportViewModel item = new AbsenceReportViewModel
                {
                    IdEmployee = employee.IdEmployees,
                    Number = employee.Number,
                    Name = employee.Name,
                    Department = employee.DepartmentName,
                    RhEmployeeNumber = employee.RhEmployeeNumber
                };

                //obter da coleção as feriaas e ausencias do funcionário
                var vacationWithStatus = vacations.Where(x => x.IdEmployees == employee.IdEmployees).ToList();
                // Absences and vacations are matched to the employee by id from the bulk results.
                var absencesResult = absences.Where(x => x.Absence.IdEmployees == employee.IdEmployees).ToList();
                // Sums NumberDays as stored on each vacation record the repository returned,
                // without clipping to the report range.
                double totalVacal = vacationWithStatus.Sum(x => x.NumberDays);

                //totalizar as ausencias justificadas e as faltas
                TimeSpan fullAbsences = TimeSpan.Zero;
                // Every absence is classified by IsSystemFault alone: those go to InjustAbsences,
                // the rest to JustAbsences; CountAbsenteeism plays no part here.
                TimeSpan faultAbsences = TimeSpan.Zero;

                foreach (var absence in absencesResult)
                {
                    var ts = new TimeSpan(absence.Absence.Hours, absence.Absence.Minutes, 0);
                    if (DomainLogicHelper.IsSystemFault(absence.Reason.IdReasons, false))
                    {
                        faultAbsences = faultAbsences.Add(ts);
                    }
                    else
                    {
                        fullAbsences = fullAbsences.Add(ts);
                    }
                }

                //gerar as datas no intervalo
                DateTime currentDate = startDate;
                // Inclusive loop on midnight dates; a range from the 1st to the 3rd yields three
                // cells, and the last cell is the last midnight not past endDate.
                while (currentDate <= endDate)
                {
                    // Default cell is empty text with the white background and black text
                    // literals, which are kept when nothing happens that day.
                    AbsenceReportDaysViewModel day = new AbsenceReportDaysViewModel
                    {
                        Day = currentDate.Day,
                        DayOfWeek = currentDate.DayOfWeek,
                        Value = string.Empty,
                        BackgroundColor = "#FFFFFF",
                        ForegroundColor = "#000000"
                    };

                    //pesquisar na coleção, ferias e ausencias
                    var vac1 = vacationWithStatus.Where(x => x.DateOfProccess.Date == currentDate.Date || x.StartDate.Date == currentDate.Date).ToList();
                    // Absences match only on DateOfProccess, and vacations match on DateOfProccess
                    // or StartDate, so a vacation record marks those dates rather than every day
                    // of its span.
                    var abs1 = absencesResult.Where(x => x.Absence.DateOfProccess.Date == currentDate.Date).ToList();

                    // Collects one text entry per vacation or absence found on the day.
                    List<string> results = new List<string>();
                    if (vac1.Count > 0)
                    {
                        // Adds one literal "F" for each matching vacation record, so two
                        // overlapping records show two entries.
                        results.AddRange(vac1.Select(v => "F"));
                    }
                    if (abs1.Count > 0)
                    {
                        foreach (var abs in abs1)
                        {
                            // Each absence shows its reason abbreviation followed by its formatted
                            // duration.
                            string absenceTime = DateTimeHelper.TimeSpanToHourFormat(new TimeSpan(abs.Absence.Hours, abs.Absence.Minutes, 0));
                            results.Add(abs.Reason.Abbreviation + " - " + absenceTime);
                        }
                    }

                    if (results.Count > 0)
                    {
                        // Entries join with "; ": one vacation and two absences on a day give
                        // three entries in one cell.
                        day.Value = string.Join("; ", results);
                        // When a day has both, the first absence reason's colors win over the
                        // vacation colors from the parameters.
                        if (abs1.Count > 0)
                        {
                            ReasonDto reason = abs1.First().Reason;
                            day.BackgroundColor = reason.BackColor;
                            day.ForegroundColor = reason.TextColor;
                        }
                        else
                        {
                            day.BackgroundColor = pLogic.Parameters.ParametersDto.VacationsBackColor;
                            day.ForegroundColor = pLogic.Parameters.ParametersDto.VacationsTextColor;
                        }
                    }

                    // Cells are added even when empty, so every row has the same number of days as
                    // the range.
                    item.Days.Add(day);

                    //incrementar data
                    currentDate = currentDate.AddDays(1);
                }

                // "0.##" with the invariant culture gives "2.5" for 2.5 and "3" for 3.
                item.Vacancies = totalVacal.ToString("0.##", CultureInfo.InvariantCulture);
                item.JustAbsences = DateTimeHelper.TimeSpanToHourFormat(fullAbsences);
                item.InjustAbsences = DateTimeHelper.TimeSpanToHourFormat(faultAbsences);

                result.Add(item);
            }

            return result;
        }

        #endregion //Current Absence

        #region Absence Type Report

        /// <summary>
        /// Returns one row per employee and absence reason. reasonList and option are passed
        /// straight to the repository as filters, and the rows end up sorted by employee Number,
        /// then by reason name.
        /// </summary>
        public List<AbsenceTypeReportViewModel> GetAbsenceTypeReport(List<EmployeeReportDto> employeeReportList, DateTime startDate, DateTime endDate, List<Guid> reasonList, int option)
        {
            startDate = startDate.Date;
            // Same normalization as the other range reports; work resumes are fetched with the
            // same bounds so that GetAbsenceFullDay can find the day of each absence.
            endDate = domain.Constants.AppConstants.GetEndDay(endDate);

            //preencher o resultado
            List<AbsenceTypeReportViewModel> result = new List<AbsenceTypeReportViewModel>();

            //parametros
            if (employeeReportList == null || employeeReportList.Count == 0)
            {
                // Empty input returns before either repository call.
                return result;
            }

            //obter os ids dos funcionarios para fazer a pesquisa
            List<Guid> idEmployeeList = employeeReportList.Select(x => x.IdEmployees).ToList();

            //obeter todas as ausencias no periodo especificado
            var absences = pLogic.AbsenceRepository.GetAbsencesWithReasonListDto(
                idEmployeeList, startDate, endDate, reasonList, option, 
                (short)track.domain.SortOrderOptions.ASC, false);

            //obter todas as jornadas
            var workresumes = pLogic.WorkResumeRepository.GetWorkResumeAggregate(
                idEmployeeList, startDate, endDate, false, false, false, false, false, false, true);

            //percorrer cada funcionario, agrupar as ausencias por motivo
            foreach (var employee in employeeReportList)
            {
                //obter da coleção as ausencias e jornadas do funcionário
                var absArray = absences.Where(x => x.Absence.IdEmployees == employee.IdEmployees).ToList();
                // Work resumes are matched on WorkResume.IdEmployee here; GetAbsenceFullDay checks
                // Employee.IdEmployees again on the same list.
                var employeeWorkResumes = workresumes.Where(x => x.WorkResume.IdEmployee == employee.IdEmployees).ToList();

                // The Select is lazy and runs once when AddRange enumerates it; employees with no
                // absences produce no groups and so no rows.
                var groupList = absArray.GroupBy(x => x.Reason.IdReasons).Select(g => 
                {
                    // Per-reason accumulators: full days, total time, and the set of date labels.
                    TimeSpan totalTime = TimeSpan.Zero;
                    double fullDays = 0;
                    List<string> days = new List<string>();
                    foreach (var item in g)
                    {
                        // Each absence adds 0 or 1 from GetAbsenceFullDay, so EntireDays counts
                        // absences that cover the whole expected day.
                        fullDays += GetAbsenceFullDay(item, employeeWorkResumes);
                        // Total time is the sum of each record's Hours and Minutes, whatever its
                        // date span.
                        totalTime = totalTime.Add(new TimeSpan(item.Absence.Hours, item.Absence.Minutes, 0));

                        //colocar da data inicio até a data final
                        var dates = Enumerable.Range(0, (item.Absence.EndDate.Date - item.Absence.StartDate.Date).Days + 1)
                                              .Select(offset => item.Absence.StartDate.AddDays(offset).ToString("dd MMM"));
                        // Adds one label per calendar day from StartDate to EndDate inclusive: the
                        // 3rd to the 5th gives three labels. Month names follow the current
                        // culture. An EndDate more than a day before StartDate gives a negative
                        // count, which Enumerable.Range rejects.
                        days.AddRange(dates);
                    }

                    // AbsenceDays is the number of records in the group, not days. Days are
                    // de-duplicated and then ordered as text, so "02 Feb" comes before "10 Jan".
                    return new AbsenceTypeReportViewModel
                    {
                        IdEmployee = employee.IdEmployees,
                        Number = employee.Number,
                        EmployeeName = employee.Name,
                        Department = employee.DepartmentName,
                        RhEmployeeNumber = employee.RhEmployeeNumber,
                        Reason = g.First().Reason.Name,
                        EntireDays = fullDays.ToString("0.##", CultureInfo.InvariantCulture),
                        AbsenceDays = g.Count().ToString(),
                        AbsenceTime = DateTimeHelper.TimeSpanToHourFormat(totalTime),
                        Days = string.Join("; ", days.Distinct().OrderBy(x => x))
                    };
                });

                //adicionar no resultado
                result.AddRange(groupList);
            }

            //ordernar pelo empregado e serarar pelo tipo de ausência
            result = result
                        .OrderBy(x => x.Number)
                        .ThenBy(x => x.Reason)
                        .ToList();

            return result;
        }

        /// <summary>
        /// Returns 1 when an absence counts as a whole day, otherwise 0. It finds the work resume
        /// whose StartOfDay–EndOfDay window holds the absence start. For DiscountFromExpectedHours
        /// reasons the day is whole only if expected time is zero. For other reasons it is whole
        /// when absence time is at least expected time: with 8h expected, 8h gives 1 and 4h gives
        /// 0.
        /// </summary>
        private int GetAbsenceFullDay(AbsenceWithReasonDto absence, List<WorkResumeAggregateDto> workResumeList)
        {
            // Zero is also what is returned if an exception is caught below.
            int result = 0;

            try
            {
                //obter da jornada a data da ausencia, o total minutos e comparar com o tempo ausente, 
                //se o tempo for igual, considerar dia integral
                DateTime startDate = absence.Absence.StartDate;
                // Compares full timestamps against the day window, so an absence starting outside
                // every StartOfDay–EndOfDay span finds nothing.
                WorkResumeAggregateDto workResume = workResumeList.FirstOrDefault(x => x.Employee.IdEmployees == absence.Absence.IdEmployees && (x.WorkResume.StartOfDay <= startDate && x.WorkResume.EndOfDay >= startDate));
                if (workResume != null)
                {
                    TimeSpan tsExpectedTime = workResume.WorkResume.MinWorkHoursTimeSpan;

                    if (absence.Reason.DiscountFromExpectedHours == 1)
                    {
                        if (tsExpectedTime.TotalMinutes == 0)
                        {
                            result = 1;
                        }
                    }
                    else
                    {
                        //comparar o horário da ausencia com a jornada
                        TimeSpan tsAbsenceTime = new TimeSpan(absence.Absence.Hours, absence.Absence.Minutes, 0);
                        if (tsAbsenceTime.TotalMinutes >= tsExpectedTime.TotalMinutes)
                        {
                            result = 1;
                        }
                    }
                }
                else
                {
                    // No matching work day counts the absence as a full day.
                    result = 1;
                }
            }
            catch (Exception ex)
            {
                // Errors are logged with the method name and swallowed; the caller then adds 0 for
                // this absence.
                track.infrastructure.logging.AppLog.Log.Error("GetAbsenceFullDay: " + ex.Message, ex);
            }

            return result;
        }

        #endregion //Absence Type Report

        #region Vacation Report

        /// <summary>
        /// Builds one row per employee for the year, holding a formatted day string for each month
        /// plus totals. The totals cover approved vacation, enjoyed days, unapproved days, days
        /// moved to next year, and a balance against the vacation resume. Employees are processed
        /// ordered by Number, then Name.
        /// </summary>
        public List<VacationReportViewModel> GetVacationReport(List<EmployeeReportDto> employeeReportList, int year, bool showPeriodTotal, bool groupConsecutivePeriods)
        {
            var byYearList = new List<VacationReportViewModel>();

            if (employeeReportList == null || employeeReportList.Count == 0)
            {
                return byYearList;
            }

            // Year bounds; the end is midnight of 31 December and is not passed through GetEndDay
            // as in the range reports.
            DateTime startDate = new DateTime(year, 1, 1);
            DateTime endDate = new DateTime(year, 12, 31);

            //obter os ids dos funcionarios para fazer a pesquisa
            List<Guid> idEmployeeList = employeeReportList.Select(x => x.IdEmployees).ToList();

            //obeter todas as ferias no periodo especificado
            var vacations = pLogic.VacationRepository.GetVacationListDto(idEmployeeList, startDate, endDate, (short)track.domain.SortOrderOptions.ASC);

            //obeter todas as ausencias no periodo especificado
            var absences = pLogic.AbsenceRepository.GetAbsencesWithReasonListDto(
                idEmployeeList, startDate, endDate, null, (short)track.domain.AbsenceOptions.OnlyApproved,
                (short)track.domain.SortOrderOptions.ASC, false);

            //obter os resumes de ferias so do ano de referencia
            var resumes = pLogic.CrudService.GetByFilters<VacationResumeDto>(
                new[] { CrudFilter.In<Guid>("IdEmployee", idEmployeeList), CrudFilter.Equal("Year", year) },
                new[] { CrudOrderBy.Ascending("Year") }
            );

            //percorrer cada funcionario, preencher as datas e os valores das vacation e ferias
            foreach (var employee in employeeReportList.OrderBy(x => x.Number).ThenBy(x => x.Name))
            {
                //resultado
                VacationReportViewModel item = new VacationReportViewModel
                {
                    IdEmployee = employee.IdEmployees,
                    Number = employee.Number,
                    Name = employee.Name,
                    Department = employee.DepartmentName,
                    RhEmployeeNumber = employee.RhEmployeeNumber
                };

                //obter da coleção as feriaas e ausencias do funcionário
                var vacationWithStatus = vacations.Where(v => v.IdEmployees == employee.IdEmployees).ToList();
                // The per-employee lists are reused by all twelve month passes below.
                var absencesResult = absences.Where(a => a.Absence.IdEmployees == employee.IdEmployees).ToList();

                //loop percorrer os 12 meses obter a relação dos dias
                //monta a lista das datas e faz resumo dos totais
                double enjoyed = 0.0;
                // notApproved counts unapproved vacation days, totVacancies sums the approved and
                // discounting days of each month, and absencesNextYear collects days for the next
                // year.
                double notApproved = 0.0;
                double totVacancies = 0.0;
                double absencesYear = 0.0;
                double absencesNextYear = 0.0;

                // Every vacation and absence range is walked again for each month, keeping only
                // its days in that month and year, so a record that spans months adds to each
                // month once.
                for (int month = 1; month <= 12; month++)
                {
                    //juntar as ferias + ausencias por mes
                    List<int> daysOfMonth = new List<int>();
                    double numberDays = 0;

                    foreach (var vc in vacationWithStatus)
                    {
                        // Only the Approved flag decides here; ApprovedBySuperior is not checked,
                        // unlike the by-group report.
                        bool approved = vc.Approved;

                        DateTime itemStart = vc.StartDate.Date;
                        DateTime itemEnd = vc.EndDate.Date;
                        for (DateTime date = itemStart; date <= itemEnd; date = date.AddDays(1))
                        {
                            //se for do mesmo ano e o mes atual, coloca na coleção
                            if (date.Year == year && date.Month == month)
                            {
                                if (approved)
                                {
                                    //aprovada, no resultado final contabilizar
                                    daysOfMonth.Add(date.Day);
                                    // The weight for each day comes from the whole record:
                                    // NumberDays below 1 makes every day 0.5, otherwise 1. A
                                    // three-day record adds 3 and a half-day record adds 0.5.
                                    double totalDay = vc.NumberDays < 1 ? 0.5 : 1;
                                    numberDays += totalDay;

                                    // Compared with local today at midnight, so today and later
                                    // days are approved but not yet enjoyed.
                                    if (date < DateTime.Now.Date)
                                    {
                                        enjoyed += totalDay;
                                    }
                                }
                                else
                                {
                                    // Unapproved days add to notApproved only; they are not put in
                                    // daysOfMonth, so they do not appear in the month string.
                                    notApproved += vc.NumberDays < 1 ? 0.5 : 1;
                                }
                            }
                        }
                    }

                    //juntar os dias da ausencia como soma ao mes/ano da ferias
                    foreach (var id in absencesResult.Where(a => a.Reason.DiscountFromVacations == 1).ToList())
                    {
                        // Absences whose reason has DiscountFromVacations == 1 count as vacation
                        // days in the totals, but they are not added to daysOfMonth. They appear
                        // in the month string only if the reason also has ShowInVacations.
                        DateTime itemStart = id.Absence.StartDate.Date;
                        DateTime itemEnd = id.Absence.EndDate.Date;
                        for (DateTime date = itemStart; date <= itemEnd; date = date.AddDays(1))
                        {
                            //se for do mesmo ano e o mes atual, coloca na coleção
                            if (date.Year == year && date.Month == month)
                            {
                                TimeSpan ts = new TimeSpan(id.Absence.Hours, id.Absence.Minutes, 0);
                                // Each day weighs 1 when the absence lasts more than 300 minutes,
                                // otherwise 0.5: 8h gives 1, and exactly 5h gives 0.5.
                                double totalDay = ts.TotalMinutes > 300 ? 1 : 0.5;
                                numberDays += totalDay;
                                absencesYear += totalDay;

                                //se a data for menor que a data atual colocar 
                                if (date < DateTime.Now.Date)
                                {
                                    enjoyed += totalDay;
                                }
                            }
                        }
                    }

                    //verificar se tem algum lançamento de ausencia para apresentar no resultado
                    foreach (var ida in absencesResult.Where(a => a.Reason.ShowInVacations == 1).ToList())
                    {
                        // Reasons flagged ShowInVacations only add day numbers for display and
                        // never change any total. A day already listed from a vacation is added
                        // again.
                        DateTime itemStart = ida.Absence.StartDate.Date;
                        DateTime itemEnd = ida.Absence.EndDate.Date;
                        for (DateTime date = itemStart; date <= itemEnd; date = date.AddDays(1))
                        {
                            //se for do mesmo ano e o mes atual, coloca na coleção
                            if (date.Year == year && date.Month == month)
                            {
                                daysOfMonth.Add(date.Day);
                            }
                        }
                    }

                    // Days are sorted before formatting, since vacations and absences were
                    // appended in record order.
                    daysOfMonth.Sort();
                    string vac = VacationHelper.BuildVacationsString(
                                    pLogic,
                                    employee.IdEmployees,
                                    month,
                                    year,
                                    daysOfMonth,
                                    showPeriodTotal,
                                    groupConsecutivePeriods
                    );

                    // Maps the month number to its fixed grid column, GridColumnEmployee1 through
                    // 12.
                    if (month == 1)
                    {
                        item.GridColumnEmployee1 = vac;
                    }
                    else if (month == 2)
                    {
                        item.GridColumnEmployee2 = vac;
                    }
                    else if (month == 3)
                    {
                        item.GridColumnEmployee3 = vac;
                    }
                    else if (month == 4)
                    {
                        item.GridColumnEmployee4 = vac;
                    }
                    else if (month == 5)
                    {
                        item.GridColumnEmployee5 = vac;
                    }
                    else if (month == 6)
                    {
                        item.GridColumnEmployee6 = vac;
                    }
                    else if (month == 7)
                    {
                        item.GridColumnEmployee7 = vac;
                    }
                    else if (month == 8)
                    {
                        item.GridColumnEmployee8 = vac;
                    }
                    else if (month == 9)
                    {
                        item.GridColumnEmployee9 = vac;
                    }
                    else if (month == 10)
                    {
                        item.GridColumnEmployee10 = vac;
                    }
                    else if (month == 11)
                    {
                        item.GridColumnEmployee11 = vac;
                    }
                    else if (month == 12)
                    {
                        item.GridColumnEmployee12 = vac;
                    }

                    // Adds approved vacation days and discounting absence days of the month to the
                    // yearly amount used.
                    totVacancies += numberDays;
                }

                //juntar os dias da ausencia que devem descontar no ano seguinte
                foreach (var ida in absencesResult.Where(a => a.Reason.DiscountFromVacationsNextYear > 0).ToList())
                {
                    // Here any DiscountFromVacationsNextYear above 0 qualifies, and each record
                    // counts once by its duration (1 above 300 minutes, else 0.5), whatever its
                    // date span.
                    TimeSpan ts = new TimeSpan(ida.Absence.Hours, ida.Absence.Minutes, 0);
                    double totalDay = ts.TotalMinutes > 300 ? 1 : 0.5;
                    absencesNextYear += totalDay;
                }

                // Without a resume for the year all three stay 0, so the balance becomes minus the
                // days used.
                double older = 0;
                double expected = 0;
                double total = 0;
                VacationResumeDto vs = resumes.FirstOrDefault(x => x.IdEmployee == employee.IdEmployees);
                if (vs != null)
                {
                    // Total and Older go through Conversions.GetDouble with a fallback of 0.
                    expected = domain.Helpers.Conversions.GetDouble(vs.Total, 0);
                    older = domain.Helpers.Conversions.GetDouble(vs.Older, 0);
                    total = expected + older;
                }

                // Balance subtracts both used and unapproved days: a total of 25 with 10 used and
                // 3 unapproved gives 12.
                double saldo = total - totVacancies - notApproved;
                // "#0.0" with the invariant culture always shows one decimal: 12 becomes "12.0"
                // and 0.5 becomes "0.5".
                item.Vacancies = totVacancies.ToString("#0.0", CultureInfo.InvariantCulture);
                item.TotVacancies = total.ToString("#0.0", CultureInfo.InvariantCulture);
                item.Saldo = saldo.ToString("#0.0", CultureInfo.InvariantCulture);
                item.Enjoyed = enjoyed.ToString("#0.0", CultureInfo.InvariantCulture);
                item.NotApproved = notApproved.ToString("#0.0", CultureInfo.InvariantCulture);
                item.Older = older.ToString("#0.0", CultureInfo.InvariantCulture);
                item.AbsencesNextYear = absencesNextYear.ToString("#0.0", CultureInfo.InvariantCulture);
                byYearList.Add(item);
            }

            return byYearList;
        }

        #endregion //Vacation Report

        #region Vacation Resume Report

        /// <summary>
        /// Returns one summary row per employee that has a vacation resume for the year. Employees
        /// without one are left out. Employees are processed ordered by Number, then Name.
        /// </summary>
        public List<VacationResumeReportViewModel> GetVacationResumeReport(List<EmployeeReportDto> employeeReportList, int year)
        {
            var byYearList = new List<VacationResumeReportViewModel>();

            //parametros
            if (employeeReportList == null || employeeReportList.Count == 0)
            {
                return byYearList;
            }

            // Year bounds for the vacation and absence queries, with no GetEndDay normalization.
            DateTime startDate = new DateTime(year, 1, 1);
            DateTime endDate = new DateTime(year, 12, 31);

            //obter os ids dos funcionarios para fazer a pesquisa
            List<Guid> idEmployeeList = employeeReportList.Select(x => x.IdEmployees).ToList();

            //obeter todas as ferias no periodo especificado
            var vacations = pLogic.VacationRepository.GetVacationListDto(idEmployeeList, startDate, endDate, (short)track.domain.SortOrderOptions.Default);

            //obeter todas as ausencias no periodo especificado
            var absences = pLogic.AbsenceRepository.GetAbsencesWithReasonListDto(
                idEmployeeList, startDate, endDate, null, (short)track.domain.AbsenceOptions.OnlyApproved,
                (short)track.domain.SortOrderOptions.ASC, false);

            //obter os resumes de ferias so do ano de referencia
            var resumes = pLogic.CrudService.GetByFilters<VacationResumeDto>(
                new[] { CrudFilter.In<Guid>("IdEmployee", idEmployeeList), CrudFilter.Equal("Year", year) },
                new[] { CrudOrderBy.Ascending("Year") }
            );

            //percorrer cada funcionario, preencher as datas e os valores das vacation e ferias
            foreach (var employee in employeeReportList.OrderBy(x => x.Number).ThenBy(x => x.Name))
            {
                //obter da coleção as feriaas e ausencias do funcionário
                var vacationList = vacations.Where(v => v.IdEmployees == employee.IdEmployees).ToList();
                // Per-employee lists taken from the bulk results by id.
                var absencesResult = absences.Where(a => a.Absence.IdEmployees == employee.IdEmployees).ToList();

                var summary = resumes.FirstOrDefault(x => x.IdEmployee == employee.IdEmployees);
                // The whole row depends on the resume, because expected and older days come only
                // from it.
                if (summary != null)
                {
                    //expected, older, total
                    double expected = summary.Total;
                    double older = summary.Older;
                    double total = expected + older;

                    //juntar as ferias ja gozadas
                    double absencesDiscountVacations = vacationList.Where(x => x.Approved == true && x.ApprovedBySuperior == true && x.StartDate < DateTime.Now).Sum(v => v.NumberDays);
                    // Discounting absences that started before now are weighed as in the yearly
                    // report: more than 300 minutes gives 1, otherwise 0.5.
                    double absencesDiscountVacationsTmp = 0.0;
                    foreach (var id in absencesResult.Where(a => a.Reason.DiscountFromVacations == 1 && a.Absence.StartDate < DateTime.Now).ToList())
                    {
                        TimeSpan ts = new TimeSpan(id.Absence.Hours, id.Absence.Minutes, 0);
                        absencesDiscountVacationsTmp += ts.TotalMinutes > 300 ? 1 : 0.5;
                    }

                    //juntar os dias da ausencia que devem descontar no ano seguinte
                    double absencesNextYear = 0.0;
                    // Next-year absences here require DiscountFromVacationsNextYear == 1 exactly,
                    // over the whole year.
                    foreach (var ida in absencesResult.Where(a => a.Reason.DiscountFromVacationsNextYear == 1).ToList())
                    {
                        TimeSpan ts = new TimeSpan(ida.Absence.Hours, ida.Absence.Minutes, 0);
                        absencesNextYear += ts.TotalMinutes > 300 ? 1 : 0.5;
                    }

                    //juntar as ausencias que descontam no ano
                    double absencesYear = vacationList.Where(x => x.Approved == true && x.ApprovedBySuperior == true). Sum(v => v.NumberDays);
                    // Discounting absences over the whole year, with no date cut-off, kept apart
                    // so that AbsencesYear can show them alone.
                    double absencesYearTmp = 0.0;
                    foreach (var id in absencesResult.Where(a => a.Reason.DiscountFromVacations == 1).ToList())
                    {
                        TimeSpan ts = new TimeSpan(id.Absence.Hours, id.Absence.Minutes, 0);
                        absencesYearTmp += ts.TotalMinutes > 300 ? 1 : 0.5;
                    }

                    // Example: expected 22 plus older 3 gives total 25; doubly approved vacation
                    // of 10 plus discounting absences of 1.5 gives discounted 11.5 and balance
                    // 13.5. Unapproved vacation does not reduce this balance.
                    double enjoyed = absencesDiscountVacations + absencesDiscountVacationsTmp;
                    double discounted = absencesYear + absencesYearTmp;
                    double balance = total - discounted; 

                    // The Approved column holds discounted, which is vacation plus absence days,
                    // while AbsencesYear holds only the absence part.
                    VacationResumeReportViewModel item = new VacationResumeReportViewModel
                    {
                        IdEmployee = employee.IdEmployees,
                        Number = employee.Number,
                        Name = employee.Name,
                        Department = employee.DepartmentName,
                        RhEmployeeNumber = employee.RhEmployeeNumber,
                        Expected = expected.ToString("#0.0", CultureInfo.InvariantCulture),
                        Older = older.ToString("#0.0", CultureInfo.InvariantCulture),
                        Total = total.ToString("#0.0", CultureInfo.InvariantCulture),
                        Approved = discounted.ToString("#0.0", CultureInfo.InvariantCulture),
                        AbsencesYear = absencesYearTmp.ToString("#0.0", CultureInfo.InvariantCulture),
                        Balance = balance.ToString("#0.0", CultureInfo.InvariantCulture),
                        Enjoyed = enjoyed.ToString("#0.0", CultureInfo.InvariantCulture),
                        AbsencesNextYear = absencesNextYear.ToString("#0.0", CultureInfo.InvariantCulture)
                    };

                    byYearList.Add(item);
                }
            }

            return byYearList;
        }

        #endregion //Vacation Resume Report

        #region Vacation By Group Report

        /// <summary>
        /// option picks the months: 0 is one month, 1 a quarter, 2 a half-year, and anything else
        /// the whole year. For each employee and each month it builds a row of 31 day cells marked
        /// with holidays, vacations and informative absences. Alongside, it builds per-month
        /// company totals of approved and unapproved vacation for each day.
        /// </summary>
        public VacationByGroupReportResult GetVacationByGroupReport(List<EmployeeReportDto> employeeReportList, int year, int option, int optionValue)
        {
            var result = new VacationByGroupReportResult();

            if (employeeReportList == null || employeeReportList.Count == 0)
            {
                return result;
            }

            // Determina os meses a incluir no relatório
            var months = new List<int>();
            switch (option)
            {
                // A month outside 1–12 is clamped: 0 becomes January and 13 becomes December.
                case 0: // Mês - optionValue: 1-12
                    int month = optionValue;
                    if (month < 1) month = 1;
                    if (month > 12) month = 12;
                    months.Add(month);
                    break;
                case 1: // Trimestre - optionValue: 0,1,2,3
                    // optionValue 0–2 picks the first three quarters; any other value, including
                    // negatives, gives October–December.
                    if (optionValue == 0) { months.AddRange(new[] { 1, 2, 3 }); }
                    else if (optionValue == 1) { months.AddRange(new[] { 4, 5, 6 }); }
                    else if (optionValue == 2) { months.AddRange(new[] { 7, 8, 9 }); }
                    else { months.AddRange(new[] { 10, 11, 12 }); }
                    break;
                case 2: // Semestre - optionValue: 0 ou 1
                    // Only 0 gives January–June; any other value gives the second half.
                    if (optionValue == 0) { months.AddRange(new[] { 1, 2, 3, 4, 5, 6 }); }
                    else { months.AddRange(new[] { 7, 8, 9, 10, 11, 12 }); }
                    break;
                default: // Ano completo
                    months.AddRange(Enumerable.Range(1, 12));
                    break;
            }

            // Monta os meses selecionados para o cabeçalho
            foreach (var m in months)
            {
                // Header entries follow the order of months, which is always ascending.
                result.SelectedMonths.Add(new SelectedMonthViewModel()
                {
                    Year = year,
                    Month = m,
                    MonthText = BusinessCalendarHelper.GetMonthText(m)
                });
            }

            // Prepara os dados de ausência e férias para o período
            List<Guid> idEmployeeList = employeeReportList.Select(x => x.IdEmployees).ToList();
            // The chosen months are always contiguous, so the range runs from the 1st of the first
            // month to the last day of the last one: quarter 1 gives 1 April to 30 June. The end
            // is at midnight, and later checks compare dates only.
            DateTime minDate = new DateTime(year, months.Min(), 1);
            DateTime maxDate = new DateTime(year, months.Max(), DateTime.DaysInMonth(year, months.Max()));
            // Vacations are fetched unfiltered; only absences are cut down to reasons with
            // ShowInVacations after the call.
            var vacations = pLogic.VacationRepository.GetVacationListDto(idEmployeeList, minDate, maxDate, (short)track.domain.SortOrderOptions.Default);
            // Apenas ausências "informativas" (ShowInVacations = 1)
            var absences = pLogic.AbsenceRepository.GetAbsencesWithReasonListDto(
                idEmployeeList, minDate, maxDate, null, (short)track.domain.AbsenceOptions.OnlyApproved,
                (short)track.domain.SortOrderOptions.ASC, false)
                .Where(a => a.Reason != null && a.Reason.ShowInVacations == 1)
                .ToList();

            // Inicializa o acumulador de totais da empresa por mês
            var totalsByMonth = new Dictionary<int, VacationByGroupTotalsRowViewModel>();
            // One totals row per selected month, looked up by month number when vacation days are
            // added below.
            foreach (var m in months)
            {
                totalsByMonth[m] = new VacationByGroupTotalsRowViewModel
                {
                    Year = year,
                    Month = m,
                    MonthText = BusinessCalendarHelper.GetMonthText(m)
                };
            }

            // Percorre funcionários (ordem por número e nome)
            foreach (var employee in employeeReportList.OrderBy(x => x.Number).ThenBy(x => x.Name))
            {
                // Each employee gets one row per selected month, so the row count is employees ×
                // months.
                foreach (var month in months)
                {
                    // Cells past this length become grey padding, so every row has exactly 31
                    // cells.
                    int totalDays = DateTime.DaysInMonth(year, month);

                    var row = new VacationByGroupReportViewModel
                    {
                        IdEmployee = employee.IdEmployees,
                        Number = employee.Number,
                        Name = employee.Name,
                        Department = employee.DepartmentName,
                        RhEmployeeNumber = employee.RhEmployeeNumber,
                        Year = year,
                        Month = month,
                        MonthText = BusinessCalendarHelper.GetMonthText(month)
                    };

                    // Preenche as colunas dos dias 1..31
                    for (int day = 1; day <= 31; day++)
                    {
                        if (day <= totalDays)
                        {
                            DateTime date = new DateTime(year, month, day);
                            // The cell text starts as the weekday name, and suffixes are appended
                            // by the checks that follow.
                            string weekName = BusinessCalendarHelper.GetWeekDayName(date);
                            string textColor = "#000000";
                            string backColor = "#FFFFFF";

                            // Weekend colors from the parameters apply first, so later matches can
                            // override them.
                            if (date.DayOfWeek == DayOfWeek.Saturday || date.DayOfWeek == DayOfWeek.Sunday)
                            {
                                textColor = pLogic.Parameters.ParametersDto.WeekendsTextColor;
                                backColor = pLogic.Parameters.ParametersDto.WeekendsBackColor;
                            }

                            // Called for every employee and day shown, and it overrides weekend
                            // colors while appending " H".
                            if (pLogic.Core.VerifyHolidays(date, employee.IdEmployees))
                            {
                                weekName += " H";
                                textColor = pLogic.Parameters.ParametersDto.HolidaysTextColor;
                                backColor = pLogic.Parameters.ParametersDto.HolidaysBackColor;
                            }

                            // Verifica se há férias para o funcionário nesta data
                            var vacationOnDay = vacations.FirstOrDefault(v =>
                                v.IdEmployees == employee.IdEmployees &&
                                v.StartDate.Date <= date &&
                                v.EndDate.Date >= date);

                            // Only the first vacation covering the date is used; vacation takes
                            // precedence over an absence, and its colors replace holiday or
                            // weekend colors.
                            if (vacationOnDay != null)
                            {
                                // Approval here requires both Approved and ApprovedBySuperior.
                                bool isApproved = vacationOnDay.Approved && vacationOnDay.ApprovedBySuperior;
                                // Half-day status comes from the whole record, not from the day.
                                bool isHalfDay = vacationOnDay.NumberDays < 1;

                                if (isApproved)
                                {
                                    weekName += isHalfDay ? " FA2" : " FA";

                                    // Acumula para os totais da empresa no mês (férias aprovadas)
                                    totalsByMonth[month].ApprovedByDay[day - 1] += isHalfDay ? 0.5 : 1.0;

                                    textColor = "#000000";
                                    backColor = "#93C949";
                                }
                                else
                                {
                                    // Unapproved vacation gets its own suffix, its own totals
                                    // array and fixed colors.
                                    weekName += isHalfDay ? " FM2" : " FM";

                                    // Acumula para os totais da empresa no mês (férias não aprovadas)
                                    totalsByMonth[month].NotApprovedByDay[day - 1] += isHalfDay ? 0.5 : 1.0;

                                    textColor = "#000000";
                                    backColor = "#EFE15F";
                                }
                            }
                            else
                            {
                                // Verifica se há ausência informativa para o funcionário nesta data
                                var absenceOnDay = absences.FirstOrDefault(a =>
                                    a.Absence.IdEmployees == employee.IdEmployees &&
                                    a.Absence.StartDate.Date <= date &&
                                    a.Absence.EndDate.Date >= date);

                                // Checked only when there is no vacation that day; the first
                                // covering absence appends its reason Code, and blank reason
                                // colors fall back to black text on white.
                                if (absenceOnDay != null)
                                {
                                    weekName += " " + absenceOnDay.Reason.Code;
                                    textColor = string.IsNullOrWhiteSpace(absenceOnDay.Reason.TextColor) ? "#000000" : absenceOnDay.Reason.TextColor;
                                    backColor = string.IsNullOrWhiteSpace(absenceOnDay.Reason.BackColor) ? "#FFFFFF" : absenceOnDay.Reason.BackColor;
                                }
                            }

                            row.Days.Add(new VacationByGroupDayViewModel
                            {
                                Day = day,
                                Value = weekName,
                                TextColor = textColor,
                                BackColor = backColor
                            });
                        }
                        else
                        {
                            // Padding cells for days the month lacks keep the grid rectangular.
                            row.Days.Add(new VacationByGroupDayViewModel
                            {
                                Day = day,
                                Value = string.Empty,
                                TextColor = "#e3e3e3",
                                BackColor = "#e3e3e3"
                            });
                        }
                    }

                    // Rows are added employee by employee and reordered after the loop.
                    result.Rows.Add(row);
                }
            }

            // Materializa os totais da empresa (ordenados pelos meses selecionados)
            result.Totals = months.Select(mo => totalsByMonth[mo]).ToList();

            // Ordena por mês e depois por número e nome do funcionário
            result.Rows = result.Rows
                .OrderBy(r => r.Month)
                .ThenBy(r => r.Number)
                .ThenBy(r => r.Name)
                .ToList();

            // Rows come back grouped by month, then ordered by employee Number and Name, and
            // Totals follows the selected month order.
            return result;
        }

        #endregion //Vacation By Group Report
    }
}
