/*
 * Builds the rows for a custom extra-hours report from each employee's daily work summaries and
 * the extra-hour intervals stored under them. The comma-separated employee list is split, stripped
 * of spaces and single quotes, and reduced to the entries that parse as GUIDs. One repository call
 * loads the summaries for the date range and a second loads the interval details for all of them
 * together. An interval is listed when its day or the interval itself is approved and it has a
 * non-zero duration. When only one interval is shown for a day, the summary's display value can
 * replace its times. A second table, passed back by reference, lists each employee and date that
 * produced at least one row.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;

using track.application.Helpers;
using track.application.Dtos.Aggregates;
using track.application.Interfaces;

namespace track.application.Reporting
{
    public class logicReportCustomExtraHours
    {
        /// <summary>
        /// Consulta apurada dos dados de horas extras para relatório customizado.
        /// Usa WorkResumeAggregateDto + WorkResumeExtraHourDto.
        /// </summary>
        public static DataTable ConsultaData(
            ILogicContext pLogic,
            string listEmployees,
            DateTime startDate,
            DateTime endDate,
            ref DataTable selectedEmployees)
        {
            // Each result row is one listed interval: date is formatted yyyy-MM-dd and the start,
            // end and total columns are HH:mm strings.
            DataTable result = new DataTable();
            result.Columns.Add("idEmployee", typeof(string));
            result.Columns.Add("number", typeof(int));
            result.Columns.Add("name", typeof(string));
            result.Columns.Add("depName", typeof(string));
            result.Columns.Add("date", typeof(string));
            result.Columns.Add("startDate", typeof(string));
            result.Columns.Add("endDate", typeof(string));
            result.Columns.Add("total", typeof(string));

            // Replaced on every call through the ref parameter, so whatever the caller passed in
            // is discarded.
            selectedEmployees = new DataTable();
            selectedEmployees.Columns.Add("idEmployee", typeof(string));
            selectedEmployees.Columns.Add("number", typeof(int));
            selectedEmployees.Columns.Add("name", typeof(string));
            selectedEmployees.Columns.Add("depName", typeof(string));
            selectedEmployees.Columns.Add("date", typeof(string));
            selectedEmployees.Columns.Add("rhEmployeeNumber", typeof(string));

            // Parsear lista de IDs de funcionários
            List<Guid> employeeIds = listEmployees.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => x.Trim().Trim(new char[] { '\'' }))
                .Where(x => Guid.TryParse(x, out _))
                .Select(Guid.Parse)
                .ToList();

            // Buscar WorkResumes via repository (method overload com List<Guid>)
            var workResumes = pLogic.WorkResumeRepository.GetWorkResumeAggregate(
                employeeIds, startDate, endDate);

            // With no summaries both tables go back with their columns defined and no rows.
            if (workResumes != null && workResumes.Count > 0)
            {
                // Buscar detalhe das horas extras por resumo
                var workResumeIds = workResumes.Select(w => w.WorkResume.IdWorkResume).ToList();
                // Details for every summary come back in one call and are grouped by summary id,
                // so the loop below uses a dictionary lookup instead of a query per day.
                var allExtraHoursDetail = pLogic.WorkResumeRepository.GetWorkResumeExtraHoursListDto(workResumeIds);
                var extraHoursDetailByWorkResume = allExtraHoursDetail
                    .GroupBy(x => x.IdWorkResume)
                    .ToDictionary(g => g.Key, g => g.ToList());

                foreach (var wr in workResumes)
                {
                    string date = wr.WorkResume.Date.ToString("yyyy-MM-dd");
                    // Day-level approval makes every interval of that day eligible; without it,
                    // only intervals flagged as approved on their own pass the check below.
                    bool isDayApproved = wr.WorkResume.ExtraHoursAproved;

                    // A summary with no entry or an empty list gets null here and adds no rows.
                    var extraHoursDetail = extraHoursDetailByWorkResume
                        .TryGetValue(wr.WorkResume.IdWorkResume, out var details) && details != null && details.Count > 0
                        ? details
                        : null;

                    if (extraHoursDetail != null && extraHoursDetail.Count > 0)
                    {
                        // The number of intervals approved on their own, used to detect a day
                        // where exactly one interval will be shown.
                        var hoursApproved = extraHoursDetail.Count(x => x.ExtraHoursApproved);

                        // A summary without an employee or department still produces rows, with
                        // empty strings in those columns.
                        string idEmployee = wr.Employee?.IdEmployees.ToString() ?? "";
                        string number = wr.Employee?.Number.ToString() ?? "";
                        string name = wr.Employee?.Name ?? "";
                        string depName = wr.Department?.Name ?? "";
                        string rhEmployeeNumber = wr.Employee?.RhEmployeeNumber ?? "";

                        foreach (var extraHourDetail in extraHoursDetail)
                        {
                            var isHourApproved = extraHourDetail.ExtraHoursApproved;

                            if (isDayApproved || isHourApproved)
                            {
                                bool addDep = false;
                                DateTime extraHoursStart = extraHourDetail.ExtraStart;
                                DateTime extraHoursEnd = extraHourDetail.ExtraEnd;
                                DateTime extraHours = extraHourDetail.ExtraHours;

                                // The duration is read from only the hour and minute of this
                                // DateTime, so an interval of 00:00 is skipped.
                                if (extraHours.Hour > 0 || extraHours.Minute > 0)
                                {
                                    bool displayHandled = false;

                                    // Se resumo aprovado e apenas 1 registro detalhado:
                                    // usar ExtraHoursToDisplay do resumo
                                    if (extraHoursDetail.Count == 1 && isDayApproved || !isDayApproved && hoursApproved == 1)
                                    {
                                        string extraHoursToDisplay = wr.WorkResume.ExtraHoursToDisplay;
                                        // If the display value matches the interval's own HH:mm,
                                        // the default row below is written instead.
                                        if (extraHoursToDisplay != extraHours.ToString("HH:mm"))
                                        {
                                            // Se displayValue é diferente de 00:00, calcula startTime
                                            // subtraindo ExtraHoursToDisplayTimeSpan do endTime
                                            if (wr.WorkResume.ExtraHoursToDisplay != "00:00")
                                            {
                                                // The interval keeps its end and starts earlier by
                                                // the display span; for example, an end of 19:30 and
                                                // a span of 1:15 give 18:15–19:30 with a total of
                                                // 01:15.
                                                DateTime startTimeToDisplay = extraHoursEnd.AddMinutes(-wr.WorkResume.ExtraHoursToDisplayTimeSpan.TotalMinutes);
                                                result.Rows.Add(idEmployee, number, name, depName, date,
                                                    startTimeToDisplay.ToString("HH:mm"), extraHoursEnd.ToString("HH:mm"), extraHoursToDisplay);
                                                addDep = true;
                                            }
                                            // This is also set when the display value is "00:00",
                                            // so that interval writes no row and its employee and
                                            // date are not recorded.
                                            displayHandled = true;
                                        }
                                    }

                                    if (!displayHandled)
                                    {
                                        // The default row uses the interval's own start, end and
                                        // duration.
                                        result.Rows.Add(idEmployee, number, name, depName, date,
                                            extraHoursStart.ToString("HH:mm"), extraHoursEnd.ToString("HH:mm"),
                                            extraHours.ToString("HH:mm"));
                                        addDep = true;
                                    }
                                }

                                if (addDep)
                                {
                                    // The filter on employee id and date keeps one row per
                                    // employee per day, even when that day lists several
                                    // intervals.
                                    if (selectedEmployees.Select($"idEmployee = '{idEmployee}' AND date = '{date}'").Length == 0)
                                    {
                                        selectedEmployees.Rows.Add(idEmployee, number, name, depName, date, rhEmployeeNumber);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The employee and date table reaches the caller only through the ref parameter.
            return result;
        }
    }
}
