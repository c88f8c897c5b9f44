/*
 * Builds a table of worked hours for a set of employees, with one row per work resume and work
 * code, plus a table that lists each employee who had at least one work resume in the range. Work
 * resumes for all selected employees are fetched in one repository call and then split per
 * employee in memory. For each work resume, a second repository call loads the time movements
 * between that resume's StartOfDay and EndOfDay. Movements with work codes "0" to "10" are
 * dropped, and the rest are grouped by code and paired in the order received into entry and exit
 * times. The pairs are summed, optionally reduced by a break difference, rounded, and written out
 * with the task name looked up by code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using track.application.Dtos.Aggregates;
using track.application.Helpers;
using track.application.Models;
using track.application.Interfaces;
using track.domain;
using track.domain.Entities;
using track.infrastructure.logging;

namespace track.application.Reporting
{
    public class logicReportHoursByEmployees
    {
        public static DataTable ConsultData(ILogicContext pLogic, ArrayList selectedIdEmployees, DateTime searchStart, DateTime searchStop, ref DataTable result, ref DataTable selectedEmployees)
        {
            // Entries are turned into Guids through ToString and Guid.Parse before the try block,
            // so a null entry or a string that is not a Guid throws straight to the caller.
            List<Guid> employeeIds = selectedIdEmployees.Cast<object>().Select(x => Guid.Parse(x.ToString())).ToList();

            // Both ref tables are replaced by new instances, so any table the caller passed in is
            // discarded. Rows are added by position, so this column order must match the value
            // order in the Rows.Add call further down.
            result = new DataTable();
            result.Columns.Add("idEmployee", typeof(string));
            result.Columns.Add("number", typeof(int));
            result.Columns.Add("name", typeof(string));
            result.Columns.Add("depName", typeof(string));
            result.Columns.Add("date", typeof(string));
            result.Columns.Add("weekDayName", typeof(string));
            result.Columns.Add("movEntry1", typeof(string));
            result.Columns.Add("movExit1", typeof(string));
            result.Columns.Add("movEntry2", typeof(string));
            result.Columns.Add("movExit2", typeof(string));
            result.Columns.Add("movEntry3", typeof(string));
            result.Columns.Add("movExit3", typeof(string));
            result.Columns.Add("movEntry4", typeof(string));
            result.Columns.Add("movExit4", typeof(string));
            result.Columns.Add("movEntry5", typeof(string));
            result.Columns.Add("movExit5", typeof(string));
            result.Columns.Add("efectiveHours", typeof(string));
            result.Columns.Add("extraInfo", typeof(string));

            // The fifth column, rhEmployeeNumber, is filled from the last work resume seen for the
            // employee.
            selectedEmployees = new DataTable();
            selectedEmployees.Columns.Add("idEmployee", typeof(string));
            selectedEmployees.Columns.Add("number", typeof(int));
            selectedEmployees.Columns.Add("name", typeof(string));
            selectedEmployees.Columns.Add("depName", typeof(string));
            selectedEmployees.Columns.Add("rhEmployeeNumber", typeof(string));

            // Any exception in this block is logged and stops the work for all remaining
            // employees, and the tables are returned with the rows added so far.
            try
            {
                // One call loads the work resumes of every selected employee for the whole range,
                // and the loop below only filters this list.
                List<WorkResumeAggregateDto> allWorkResumes = pLogic.WorkResumeRepository
                    .GetWorkResumeAggregate(employeeIds, searchStart, searchStop);

                foreach (Guid idEmployees in employeeIds)
                {
                    // These start empty for each employee and are overwritten by every work
                    // resume, so the selectedEmployees row holds the values from the last one.
                    int employeeNumber = 0;
                    string employeeName = string.Empty;
                    string departmentName = string.Empty;
                    string rhEmployeeNumber = string.Empty;

                    // The repository's order is kept, so an employee's rows follow the order in
                    // which the work resumes were returned.
                    List<WorkResumeAggregateDto> workResumeAggregates = allWorkResumes
                        .Where(x => x.WorkResume.IdEmployee == idEmployees)
                        .ToList();

                    if (workResumeAggregates != null)
                    {
                        foreach (WorkResumeAggregateDto workResumeAggregate in workResumeAggregates)
                        {
                            employeeNumber = workResumeAggregate.Employee.Number;
                            employeeName = workResumeAggregate.Employee.Name;
                            departmentName = workResumeAggregate.Department.Name;
                            rhEmployeeNumber = workResumeAggregate.Employee.RhEmployeeNumber;

                            DateTime workResumeDate = workResumeAggregate.WorkResume.Date;
                            string weekDayName = BusinessCalendarHelper.GetWeekDayName(workResumeDate, 0);

                            string movEntry1 = string.Empty, movExit1 = string.Empty,
                                   movEntry2 = string.Empty, movExit2 = string.Empty,
                                   movEntry3 = string.Empty, movExit3 = string.Empty,
                                   movEntry4 = string.Empty, movExit4 = string.Empty,
                                   movEntry5 = string.Empty, movExit5 = string.Empty;

                            // This value is a placeholder that is replaced for each work code
                            // before a row is written, and a day with no usable movements writes
                            // no row at all.
                            string stTime = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(new DateTime(1999, 1, 1, 0, 0, 0), false);
                            string taskName = "";

                            DateTime startOfDay = workResumeAggregate.WorkResume.StartOfDay;
                            DateTime endOfDay = workResumeAggregate.WorkResume.EndOfDay;

                            // There is one query per work resume, limited to this employee and to
                            // the day's StartOfDay to EndOfDay window, with OnlyTimeMovements set.
                            List<MovementAggregateDto> tmpWorkAggregateResults = pLogic.MovementRepository.GetAggregateList(
                                new MovementAggregateFilter
                                {
                                    EmployeeIds = new List<Guid> { workResumeAggregate.WorkResume.IdEmployee },
                                    StartDate = startOfDay,
                                    EndDate = endOfDay,
                                    OnlyTimeMovements = true
                                });

                            // This counts the usable movements across all work codes of the day,
                            // not per code, and the break rule below tests this total.
                            int numberOfTimeMovements = 0;
                            Dictionary<string, List<DateTime>> dMatrix = new Dictionary<string, List<DateTime>>();

                            if (tmpWorkAggregateResults != null)
                            {
                                // Movements whose work code is in this set, or is null (read as
                                // "0"), are left out, so only other codes produce rows.
                                HashSet<string> standardWorkCodes = new HashSet<string> { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "10" };

                                // No sorting happens here, so the entry and exit pairing below
                                // depends on the order the repository returned.
                                List<MovementAggregateDto> orderedAggregates = tmpWorkAggregateResults
                                    .Where(m => m.Movement != null && !standardWorkCodes.Contains(m.Movement.WorkCode ?? "0"))
                                    .ToList();

                                numberOfTimeMovements = orderedAggregates.Count;
                                foreach (MovementAggregateDto aggregate in orderedAggregates)
                                {
                                    // With IgnoreSecondsOfMovements set, the time is cut to the
                                    // minute before any difference is taken, e.g. 08:15:42 becomes
                                    // 08:15:00.
                                    DateTime aggregateDate = pLogic.Parameters.ParametersDto.IgnoreSecondsOfMovements
                                        ? new DateTime(aggregate.Movement.Date.Year, aggregate.Movement.Date.Month, aggregate.Movement.Date.Day, aggregate.Movement.Date.Hour, aggregate.Movement.Date.Minute, 0)
                                        : aggregate.Movement.Date;

                                    string workCode = aggregate.Movement.WorkCode ?? "0";
                                    if (!dMatrix.ContainsKey(workCode))
                                        dMatrix.Add(workCode, new List<DateTime>());

                                    dMatrix[workCode].Add(aggregateDate);
                                }
                            }

                            // Each work code yields one row. Example: the times 08:00, 12:00,
                            // 13:00 and 17:30 under one code close pairs at i=1 and i=3, giving
                            // 4:00 plus 4:30, so 8:30 before the break and rounding steps.
                            foreach (string key in dMatrix.Keys)
                            {
                                TimeSpan iTimeUsedTime = new TimeSpan(0, 0, 0);
                                // odd is true on every second timestamp, which closes a pair with
                                // the one before it. With an odd count, the last timestamp is
                                // shown but adds no time.
                                bool odd = false;
                                movEntry1 = string.Empty; movExit1 = string.Empty;
                                movEntry2 = string.Empty; movExit2 = string.Empty;
                                movEntry3 = string.Empty; movExit3 = string.Empty;
                                movEntry4 = string.Empty; movExit4 = string.Empty;
                                movEntry5 = string.Empty; movExit5 = string.Empty;

                                for (int i = 0; i < dMatrix[key].Count; i++)
                                {
                                    if (odd)
                                        iTimeUsedTime = iTimeUsedTime.Add(dMatrix[key][i] - dMatrix[key][i - 1]);

                                    odd = !odd;

                                    // Only the first ten timestamps get a column, but later ones
                                    // still add to the total through the pairing above.
                                    switch (i)
                                    {
                                        case 0:
                                            movEntry1 = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(dMatrix[key][i], false);
                                            break;
                                        case 1:
                                            movExit1 = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(dMatrix[key][i], false);
                                            break;
                                        case 2:
                                            movEntry2 = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(dMatrix[key][i], false);
                                            break;
                                        case 3:
                                            movExit2 = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(dMatrix[key][i], false);
                                            break;
                                        case 4:
                                            movEntry3 = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(dMatrix[key][i], false);
                                            break;
                                        case 5:
                                            movExit3 = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(dMatrix[key][i], false);
                                            break;
                                        case 6:
                                            movEntry4 = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(dMatrix[key][i], false);
                                            break;
                                        case 7:
                                            movExit4 = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(dMatrix[key][i], false);
                                            break;
                                        case 8:
                                            movEntry5 = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(dMatrix[key][i], false);
                                            break;
                                        case 9:
                                            movExit5 = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(dMatrix[key][i], false);
                                            break;
                                    }
                                }

                                try
                                {
                                    // The break rule runs only when the day has exactly two usable
                                    // movements in total. It applies to an employee with either
                                    // flag equal to 1, on a work resume whose IdSchedule differs
                                    // from AppIdentifiers.idSchedules.
                                    if (numberOfTimeMovements == 2)
                                    {
                                        bool removeLunchHour = workResumeAggregate.Employee.RemoveLunchHour.GetValueOrDefault() == 1;
                                        bool removeAlways = workResumeAggregate.Employee.RemoveLunchHourWithoutMoviments.GetValueOrDefault() == 1;

                                        if ((removeLunchHour || removeAlways) && workResumeAggregate.WorkResume.IdSchedule != AppIdentifiers.idSchedules)
                                        {
                                            DateTime startBreakTime = workResumeAggregate.WorkResume.ExpectedBreakHours;
                                            DateTime endBreakTime = workResumeAggregate.WorkResume.BreakHours;
                                            // The difference between ExpectedBreakHours and
                                            // BreakHours is subtracted only when it is positive;
                                            // when BreakHours is equal or later, nothing changes.
                                            if (startBreakTime > endBreakTime)
                                                iTimeUsedTime = iTimeUsedTime.Subtract(startBreakTime - endBreakTime);
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // A failure in the break rule is logged, the time is kept
                                    // without the reduction, and the row is still written.
                                    AppLog.Log.Error("", ex);
                                }

                                // Rounding is handed to TimeRoundingHelper. The hh\:mm format then
                                // shows the hours and minutes of the result, leaving out any whole
                                // days.
                                iTimeUsedTime = TimeRoundingHelper.RoundTaskTime(pLogic, iTimeUsedTime);
                                stTime = iTimeUsedTime.ToString("hh\\:mm");

                                taskName = key;
                                // taskName starts as the raw code and is replaced by the Name of
                                // the first task whose Code column matches, when such a task
                                // exists and its Name is not null. This costs one lookup per row.
                                TaskManagementDto codeTask = pLogic.CrudService.GetByColumn<TaskManagementDto>(key, "Code").FirstOrDefault();
                                if (codeTask != null)
                                    taskName = codeTask.Name ?? taskName;

                                // The values are positional and must stay in step with the column
                                // order set at the top of the method.
                                result.Rows.Add(
                                    workResumeAggregate.WorkResume.IdEmployee.ToString(),
                                    employeeNumber, employeeName, departmentName,
                                    DateTimeHelper.DateTimeToStringToShowToUser(workResumeDate), weekDayName,
                                    movEntry1, movExit1, movEntry2, movExit2,
                                    movEntry3, movExit3, movEntry4, movExit4,
                                    movEntry5, movExit5,
                                    stTime, taskName);
                            }
                        }

                        // A selected employee with no work resume in the range is not listed in
                        // selectedEmployees.
                        if (workResumeAggregates.Count > 0)
                        {
                            selectedEmployees.Rows.Add(idEmployees.ToString(), employeeNumber, employeeName, departmentName, rhEmployeeNumber);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AppLog.Log.Error("", ex);
            }
            // This is the same instance as the ref parameter result.
            return result;
        }
    }
}
