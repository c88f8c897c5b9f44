/*
 * Builds a report of the hours each employee spent on selected tasks over a date range.
 * ConsultData resolves each task and finds the employees who have at least one movement with the
 * task's code in the range. For each such employee it asks DoCalculateTaskTime for the time spent.
 * That helper walks the employee's work days, pairs the task-code movements of each day into start
 * and end times, adds the spans and passes the sum through the shared task-time rounding. Ids that
 * are not Guids and tasks not found are skipped silently; any exception is logged and the rows so
 * far are returned.
 */
using track.application.Dtos.Aggregates;
using track.application.Helpers;
using track.application.Interfaces;
using track.application.Models;
using track.domain.Entities;
using track.infrastructure.logging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace track.application.Reporting
{
    public class logicReportTaskEmployee
    {
        /// <summary>
        /// selectedIdTasks must hold strings; another element type fails the cast in the loop and
        /// ends the run through the catch.
        /// </summary>
        public static DataTable ConsultData(ILogicContext pLogic, ArrayList selectedIdTasks, DateTime searchStart, DateTime searchStop, ref DataTable result)
        {
            result = new DataTable();
            result.Columns.Add("idTaskManagement", typeof(string));
            result.Columns.Add("numberOfHours", typeof(int));
            result.Columns.Add("name", typeof(string));
            result.Columns.Add("code", typeof(string));
            result.Columns.Add("nameDevice", typeof(string));
            result.Columns.Add("number", typeof(string));
            result.Columns.Add("codeAuxiliar", typeof(string));

            try
            {
                foreach (string idTask in selectedIdTasks)
                {
                    if (Guid.TryParse(idTask, out Guid idTaskGuid))
                    {
                        TaskManagementDto task = pLogic.CrudService.Get<TaskManagementDto>(idTaskGuid);
                        if (task != null)
                        {
                            // A missing cost centre gives an empty code, and this value, not the
                            // task's own code, fills the code column.
                            string costCenter = pLogic.CrudService.Get<CostCenterDto>(task.IdCostCenter)?.Code ?? string.Empty;
                            string codeAuxiliar = task.CodeAuxiliar ?? string.Empty;
                            string name = task.Name ?? string.Empty;
                            string code = task.Code ?? string.Empty;
                            string nameDevice = task.NameDevice ?? string.Empty;

                            var movementAggregates = pLogic.MovementRepository.GetAggregateList(new MovementAggregateFilter
                            {
                                StartDate = searchStart,
                                EndDate = searchStop,
                                WorkCodes = new List<string> { code }
                            }) ?? new List<MovementAggregateDto>();

                            // Grouping by employee and keeping the first movement yields one row
                            // per employee per task, however many movements that employee has.
                            // Movements without an employee record are dropped.
                            var distinctAggregates = movementAggregates
                                .Where(m => m.Movement != null && m.Employee != null)
                                .GroupBy(m => m.Movement.IdEmployee)
                                .Select(g => g.First())
                                .ToList();

                            foreach (var aggregate in distinctAggregates)
                            {
                                var movement = aggregate.Movement;

                                // Hours are recomputed per employee from the work days, not from
                                // the movements just loaded, which only decide who appears.
                                TimeSpan numberOfHours = DoCalculateTaskTime(
                                    pLogic,
                                    movement.IdEmployee.ToString(),
                                    code,
                                    searchStart,
                                    searchStop);

                                // Hours are rounded to the nearest whole number with the default
                                // midpoint rule, so 2.5 becomes 2 and 3.5 becomes 4.
                                result.Rows.Add(
                                    idTask,
                                    (int)Math.Round(numberOfHours.TotalHours),
                                    name,
                                    costCenter,
                                    nameDevice,
                                    aggregate.Employee.Number.ToString(),
                                    codeAuxiliar);
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                AppLog.Log.Error("", exception);
            }

            return result;
        }

        /// <summary>
        /// Sums the time one employee spent on one work code across the work days in the range.
        /// totalTime starts at zero, and when no work days are found only the final rounding step
        /// can change it.
        /// </summary>
        private static TimeSpan DoCalculateTaskTime(ILogicContext pLogic, string idEmployee, string code, DateTime startDate, DateTime stopDate)
        {
            TimeSpan totalTime = new TimeSpan(0, 0, 0);

            List<Guid> idsEmployees = new List<Guid>
            {
                Guid.Parse(idEmployee)
            };

            // The seven false flags are passed as given; only the start and end of each returned
            // work day are read below.
            List<WorkResumeAggregateDto> globalWorkResumes = pLogic.WorkResumeRepository.GetWorkResumeAggregate(
                idsEmployees,
                startDate,
                stopDate,
                false,
                false,
                false,
                false,
                false,
                false,
                false);

            if (globalWorkResumes != null)
            {
                foreach (var globalResume in globalWorkResumes)
                {
                    DateTime resumeStartDateOriginal = globalResume.WorkResume.StartOfDay;
                    DateTime resumeEndDateOriginal = globalResume.WorkResume.EndOfDay;

                    // Movements are reloaded per work day, bounded by that day's start and end, so
                    // a pair never spans two work days.
                    var movements = pLogic.MovementRepository.GetAggregateList(new MovementAggregateFilter
                    {
                        EmployeeIds = idsEmployees,
                        StartDate = resumeStartDateOriginal,
                        EndDate = resumeEndDateOriginal,
                        WorkCodes = new List<string> { code }
                    }) ?? new List<MovementAggregateDto>();

                    // A null work code is treated as "0", both for this check and for the
                    // dictionary key below.
                    var filteredMovements = movements
                        .Where(m => m.Movement != null && DomainLogicHelper.IsWorkCodeMovement(m.Movement.WorkCode ?? "0"))
                        .ToList();

                    if (filteredMovements.Count == 0)
                    {
                        continue;
                    }

                    Dictionary<string, List<DateTime>> taskMovementDicc = new Dictionary<string, List<DateTime>>();
                    foreach (var aggregate in filteredMovements)
                    {
                        var m = aggregate.Movement;
                        // With IgnoreSecondsOfMovements set, seconds are dropped, so 08:00:45
                        // counts as 08:00:00 and spans become whole minutes.
                        DateTime movementDate = pLogic.Parameters.ParametersDto.IgnoreSecondsOfMovements 
                            ? new DateTime(m.Date.Year, m.Date.Month, m.Date.Day, m.Date.Hour, m.Date.Minute, 0) 
                            : m.Date;
                        string workCode = m.WorkCode ?? "0";

                        if (!taskMovementDicc.ContainsKey(workCode))
                            taskMovementDicc.Add(workCode, new List<DateTime>());

                        taskMovementDicc[workCode].Add(movementDate);
                    }

                    // Within each code the dates are paired in the order the repository returned
                    // them: item 1 minus item 0, item 3 minus item 2, and so on. For 08:00, 12:00
                    // and 13:00 this adds 4 hours, and the unmatched 13:00 adds nothing. No sort
                    // happens here, so the pairing depends on that order.
                    foreach (string natureKey in taskMovementDicc.Keys)
                    {
                        bool isPair = false;

                        for (int i = 0; i < taskMovementDicc[natureKey].Count; i++)
                        {
                            if (isPair)
                            {
                                totalTime = totalTime.Add(taskMovementDicc[natureKey][i] - taskMovementDicc[natureKey][i - 1]);
                            }

                            isPair = !isPair;
                        }
                    }
                }
            }

            // Rounding is applied once to the grand total, not to each work day.
            totalTime = TimeRoundingHelper.RoundTaskTime(pLogic, totalTime);

            return totalTime;
        }
    }
}
