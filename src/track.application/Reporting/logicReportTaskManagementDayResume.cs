/*
 * Builds a per-day summary table of clock movements for a comma-separated list of employees, with
 * one row per employee per day from searchStart up to but not including searchStop. All movements
 * for the valid ids come from one repository query and are then filtered in memory by employee and
 * day. When the employee has a schedule for that day, the schedule sets the day's window.
 * Movements are paired in time order into worked time and task time, rounded through
 * TimeRoundingHelper and formatted as hh:mm strings. Any exception is logged, and the rows built
 * so far are returned.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using track.application.Helpers;
using track.application.Interfaces;
using track.application.Models;
using track.domain.Constants;
using track.domain.Entities;
using track.domain.Helpers;
using track.infrastructure.logging;

namespace track.application.Reporting
{
    public class logicReportTaskManagementDayResume
    {
        /// <summary>
        /// The table is created here and assigned to result, so the caller's variable and the
        /// return value refer to the same table, and any table passed in through result is
        /// discarded. The columns are added before the try, so even a failing call returns the full
        /// column layout.
        /// </summary>
        public static DataTable ConsultData(ILogicContext pLogic, String idEmployees, DateTime searchStart, DateTime searchStop, ref DataTable result)
        {
            result = new DataTable();
            result.Columns.Add("idEmployees", typeof(String));
            result.Columns.Add("number", typeof(Int32));
            result.Columns.Add("name", typeof(String));
            result.Columns.Add("date", typeof(String));
            result.Columns.Add("moviments", typeof(String));
            result.Columns.Add("expectedHours", typeof(String));
            result.Columns.Add("timeHours", typeof(String));
            result.Columns.Add("taskHours", typeof(String));

            try
            {
                // Quotes and spaces are stripped, so input such as 'id1', 'id2' splits into bare
                // GUID strings. Ids that fail to parse are left out of the query filter rather
                // than raising.
                List<String> ids = idEmployees.Replace("'", "").Replace(" ", "").Split(',').ToList();

                // Preparar filtro de movimentos para todos os funcionários
                List<Guid> validGuids = new List<Guid>();

                foreach (String id in ids)
                {
                    Guid guid;
                    if (Guid.TryParse(id, out guid))
                        validGuids.Add(guid);
                }

                MovementAggregateFilter filter = new MovementAggregateFilter
                {
                    EmployeeIds = validGuids,
                    StartDate = searchStart,
                    EndDate = searchStop,
                    Order = "ASC"
                };

                // Uma única consulta para todos os movimentos
                List<track.application.Dtos.Aggregates.MovementAggregateDto> allMovements = pLogic.MovementRepository.GetAggregateList(filter);

                idEmployees = idEmployees.Replace("'", "").Replace(" ", "");

                // This loop uses Guid.Parse, so unlike the filter above, an unparsable id throws
                // here and ends the whole report through the catch block. Empty input splits into
                // one empty id and ends the same way.
                foreach (String idEmployee in idEmployees.Split(','))
                {
                    EmployeeDto employee = pLogic.AuxiliarTables.Employees.FirstOrDefault(x => x.IdEmployees == Guid.Parse(idEmployee));

                    // Ids with no matching employee in the auxiliary tables produce no rows.
                    if (employee != null)
                    {
                        Int32 number = employee.Number;
                        String name = employee.Name;
                        DateTime date = searchStart;

                        // Schedules are loaded once per employee, from the day before searchStart
                        // to the end of the day after searchStop, so each day in the loop can be
                        // looked up by its date.
                        var schedulesDict = pLogic.Core.GetSchedulesDictionary(Guid.Parse(idEmployee), date.AddDays(-1), AppConstants.GetEndDay(searchStop.AddDays(1)), false);
                        // Each pass adds one row and moves date forward one day. Date keeps any
                        // time of day carried by searchStart, and the loop stops once it reaches
                        // searchStop.
                        while (date < searchStop)
                        {
                            TimeSpan minHoursWorked = new TimeSpan();
                            TimeSpan hoursWorked = new TimeSpan();
                            TimeSpan hoursTask = new TimeSpan();

                            String moviments = "";
                            // Without a schedule, the day's window runs from midnight to 23:59:59
                            // of that date, and expected hours stay at zero.
                            DateTime filterStartDate = date.Date;
                            DateTime filterEndDate = filterStartDate.AddDays(1).AddSeconds(-1);

                            // A schedule replaces the default window with its own start and end of
                            // day, so movements outside the calendar date can belong to this day.
                            if (
                                schedulesDict.ContainsKey(date.Date) &&
                                schedulesDict[date.Date].EmployeeHasSchedule
                            )
                            {
                                ScheduleDto schedule = schedulesDict[date.Date];
                                minHoursWorked = schedule.MinWorkHours.TimeOfDay;
                                filterStartDate = schedule.StartOfDay;
                                filterEndDate = schedule.EndOfDay;
                            }

                             // Both bounds are exclusive, so a movement exactly at the window's
                             // start or end is not counted for the day.
                             List<track.application.Dtos.Aggregates.MovementAggregateDto> movementsDay = allMovements
                                .Where(x => x.Employee.IdEmployees.ToString() == idEmployee 
                                    && x.Movement.Date > filterStartDate 
                                    && x.Movement.Date < filterEndDate)
                                .OrderBy(x => x.Movement.Date)
                                .ToList();

                            if (movementsDay.Count > 0)
                            {
                                DateTime hourStart = new DateTime();
                                DateTime hourTask = new DateTime();
                                bool hasHourStart = false;
                                bool hasHourTask = false;
                                // Movements are paired in time order, separately for each kind: a
                                // movement opens an interval if none of its kind is open and
                                // closes it otherwise. For example, attendance movements at 08:00,
                                // 12:00, 13:00 and 17:30 give 4:00 + 4:30 = 08:30 worked, and a
                                // fifth one would leave an interval open.
                                foreach (track.application.Dtos.Aggregates.MovementAggregateDto item in movementsDay)
                                {
                                    DateTime hourMov = Conversions.GetDateTime(item.Movement.Date, pLogic.Parameters.ParametersDto.IgnoreSecondsOfMovements);
                                    String workCode = item.Movement.WorkCode;

                                    if (moviments != "")
                                        moviments += " | ";

                                    moviments += hourMov.ToString("HH:mm:ss");
                                    
                                    // Movements whose work code is not a task code count as
                                    // attendance and are marked (A). Task movements are marked (T)
                                    // and feed hoursTask.
                                    if (!DomainLogicHelper.IsWorkCodeMovement(workCode))
                                    {
                                        moviments += "(A)";
                                        if (hasHourStart)
                                        {
                                            hoursWorked = hoursWorked + (hourMov - hourStart);
                                            hasHourStart = false;
                                        }
                                        else
                                        {
                                            hourStart = hourMov;
                                            hasHourStart = true;
                                        }
                                    }
                                    else
                                    {
                                        moviments += "(T)";
                                        if (hasHourTask)
                                        {
                                            hoursTask = hoursTask + (hourMov - hourTask);
                                            hasHourTask = false;
                                        }
                                        else
                                        {
                                            hourTask = hourMov;
                                            hasHourTask = true;
                                        }
                                    }
                                }

                                // Only on the current date is an interval still open after the
                                // last movement closed at the current time. On past days it is
                                // dropped.
                                if (date.Date == DateTime.Now.Date)
                                {
                                    if (hasHourStart)
                                        hoursWorked = hoursWorked + (DateTime.Now - hourStart);

                                    if (hasHourTask)
                                        hoursTask = hoursTask + (DateTime.Now - hourTask);
                                }
                            }

                            // Rounding is applied even on days with no movements, where both
                            // values start at zero.
                            hoursWorked = TimeRoundingHelper.RoundEffectiveHours(pLogic, hoursWorked);
                            hoursTask = TimeRoundingHelper.RoundTaskTime(pLogic, hoursTask);

                            // For spans under a day, TimeSpan.ToString gives hh:mm:ss, and the
                            // first five characters keep hh:mm, so 08:30:00 becomes 08:30.
                            result.Rows.Add(idEmployee, number, name, date.ToString("yyyy-MM-dd"), moviments, minHoursWorked.ToString().Substring(0, 5), hoursWorked.ToString().Substring(0, 5), hoursTask.ToString().Substring(0, 5));
                            date = date.AddDays(1);
                        }
                    }
                }

            }
            catch (Exception e)
            {
                AppLog.Log.Error("", e);
            }
            return result;
        }
    }
}
