/*
 * Builds the two tables behind a meal allowance report from work-resume aggregates loaded in one
 * repository call. The detail table gets one row for each day whose Meal value is not 1, and the
 * summary table gets one row per employee with discount and credit counts. The aggregates are
 * walked in order with running counters that are written to the employee's summary row when the
 * employee id changes and once more after the loop. Totals are only right if each employee's
 * records come together in the list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using track.application.Interfaces;
using track.application.Dtos.Aggregates;
using track.application.Helpers;
using track.domain;
using track.domain.Entities;
using track.infrastructure.logging;

namespace track.application.Reporting
{
    public class logicReportMealAllowance
    {
        /// <summary>
        /// idEmployeeslist is a comma-separated id list. Both ref tables are replaced with new
        /// instances, not filled in place.
        /// </summary>
        public static void ConsultData(ILogicContext pLogic, string idEmployeeslist,
            DateTime searchStart, DateTime searchStop,
            ref DataTable result, ref DataTable selectedEmployees)
        {
            try
            {
                // Every detail column is a string, so times and dates are stored as formatted
                // text.
                result = new DataTable();
                result.Columns.Add("idEmployee", typeof(string));
                result.Columns.Add("number", typeof(string));
                result.Columns.Add("name", typeof(string));
                result.Columns.Add("depName", typeof(string));
                result.Columns.Add("date", typeof(string));
                result.Columns.Add("m1", typeof(string));
                result.Columns.Add("m2", typeof(string));
                result.Columns.Add("m3", typeof(string));
                result.Columns.Add("m4", typeof(string));
                result.Columns.Add("schedule", typeof(string));
                result.Columns.Add("effective", typeof(string));
                result.Columns.Add("discounts", typeof(string));

                // Unlike the detail table, number is an int column here.
                selectedEmployees = new DataTable();
                selectedEmployees.Columns.Add("idEmployee", typeof(string));
                selectedEmployees.Columns.Add("number", typeof(int));
                selectedEmployees.Columns.Add("name", typeof(string));
                selectedEmployees.Columns.Add("depName", typeof(string));
                selectedEmployees.Columns.Add("totalDiscounts", typeof(string));
                selectedEmployees.Columns.Add("totalCredit", typeof(string));
                selectedEmployees.Columns.Add("rhEmployeeNumber", typeof(string));

                // These counters belong to the employee currently being read and are reset when
                // the employee changes.
                int TotalDiscounts = 0;
                int totalCredit = 0;

                // ? Uma única query para todos os employees
                List<Guid> employeeIds = idEmployeeslist
                    .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(x => x.Trim().Trim('\''))
                    .Where(x => Guid.TryParse(x, out _))
                    .Select(Guid.Parse)
                    .ToList();

                // The ids above are split on commas and stripped of spaces and single quotes. For
                // example, "'id1', id2" gives two Guids, entries that don't parse are dropped, and
                // an empty list is still passed on.
                List<WorkResumeAggregateDto> allWorkResumes = pLogic.WorkResumeRepository
                    .GetWorkResumeAggregate(employeeIds, searchStart, searchStop);

                // Holds the previous record's employee id. An empty value means no record has been
                // read yet.
                string laIdEmployeesVerify = "";
                DateTime dtForVerifyEmployeeMissingLines = searchStart;
                int laEmployeeNumber = 0;
                string laEmployeeName = "";
                string laEmployeeDepName = "";
                string laIdEmployees = "";

                foreach (WorkResumeAggregateDto workResumeAggregate in allWorkResumes)
                {
                    laIdEmployees = workResumeAggregate.WorkResume.IdEmployee.ToString();

                    // Reaching a new employee means the previous one is finished, so its counters
                    // are written before being reset.
                    if (laIdEmployeesVerify != "" && laIdEmployeesVerify != laIdEmployees)
                    {
                        // The filter embeds the id text in quotes. It is a Guid string, so it
                        // holds no quote characters.
                        DataRow[] rowSE = selectedEmployees.Select(string.Format("idEmployee = '{0}'", laIdEmployeesVerify));
                        if (rowSE.Length != 0)
                        {
                            rowSE[0]["totalDiscounts"] = TotalDiscounts;
                            rowSE[0]["totalCredit"] = totalCredit;
                        }
                        dtForVerifyEmployeeMissingLines = searchStart;
                        TotalDiscounts = 0;
                        totalCredit = 0;
                    }

                    DateTime workResumeDate = workResumeAggregate.WorkResume.Date;
                    laEmployeeNumber = workResumeAggregate.Employee.Number;
                    laEmployeeName = workResumeAggregate.Employee.Name;
                    laEmployeeDepName = workResumeAggregate.Department.Name;

                    // The summary row is added only on an employee's first record, with counters
                    // that are then zero. Its totals are overwritten when the employee is flushed.
                    if (selectedEmployees.Select(string.Format("idEmployee = '{0}'", laIdEmployees)).Length == 0)
                    {
                        selectedEmployees.Rows.Add(laIdEmployees, laEmployeeNumber, laEmployeeName, laEmployeeDepName, TotalDiscounts, totalCredit, workResumeAggregate.Employee.RhEmployeeNumber);
                    }

                    // The cast drops fractions, and the value is later read as minutes. Extra
                    // hours are added only when FullEffectiveHours is off.
                    int laEffectiveHours = (int)workResumeAggregate.WorkResume.HoursEfectiveWork;
                    if (!pLogic.Parameters.ParametersDto.FullEffectiveHours)
                        laEffectiveHours += (int)workResumeAggregate.WorkResume.HoursExtra;

                    // A Meal value of 1 counts as a credit and gives no detail row.
                    if (workResumeAggregate.WorkResume.Meal == 1)
                    {
                        totalCredit++;
                    }
                    else
                    {
                        // For example, 450 minutes becomes 07:30 in the effective column.
                        TimeSpan laEffectiveTime = TimeSpan.FromMinutes(laEffectiveHours);

                        string laSchedule = "";
                        // The bracketed entry and exit times are shown only when the schedule is
                        // not the AppIdentifiers.idSchedules one and was loaded.
                        if (workResumeAggregate.WorkResume.IdSchedule != AppIdentifiers.idSchedules && workResumeAggregate.Schedule != null)
                        {
                            laSchedule = string.Format("[{0}-{1}]",
                                workResumeAggregate.Schedule.EntryHour.ToString("HH:mm"),
                                workResumeAggregate.Schedule.ExitHour.ToString("HH:mm"));
                        }

                        // The counter goes up before the row is added, so the discounts column is
                        // a running ordinal: 1 on the first discounted day, 2 on the second.
                        TotalDiscounts++;
                        result.Rows.Add(laIdEmployees, laEmployeeNumber, laEmployeeName, laEmployeeDepName,
                            DateTimeHelper.DateTimeToStringToShowToUser(workResumeDate),
                            workResumeAggregate.WorkResume.M1.ToString("HH:mm"),
                            workResumeAggregate.WorkResume.M2.ToString("HH:mm"),
                            workResumeAggregate.WorkResume.M3.ToString("HH:mm"),
                            workResumeAggregate.WorkResume.M4.ToString("HH:mm"),
                            laSchedule,
                            laEffectiveTime.ToString("hh\\:mm"),
                            TotalDiscounts);
                    }

                    if (dtForVerifyEmployeeMissingLines <= workResumeDate)
                        dtForVerifyEmployeeMissingLines = workResumeDate.AddDays(1);

                    // Remembered so the next record can detect an employee change.
                    laIdEmployeesVerify = laIdEmployees;
                }

                // Flushes the last employee, which no change of id triggers. With no aggregates,
                // laIdEmployees is empty and no row matches.
                DataRow[] rowSEx = selectedEmployees.Select(string.Format("idEmployee = '{0}'", laIdEmployees));
                if (rowSEx.Length != 0)
                {
                    rowSEx[0]["totalDiscounts"] = TotalDiscounts;
                    rowSEx[0]["totalCredit"] = totalCredit;
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so callers receive whatever the tables
                // held at the failure.
                AppLog.Log.Error("", ex);
            }
        }
    }
}
