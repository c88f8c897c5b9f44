/*
 * Builds a per-day report of effective time spent on selected tasks and on the tasks whose
 * IdParent points at them. ConsultData recreates both ref tables, then walks each task id and each
 * day in the range. For every employee with movements under the task or child code that day, it
 * calls DoCalculateTaskTime and adds up the results. DoCalculateTaskTime reads that employee's
 * work resumes, pairs successive movement times per work code into intervals and rounds the total.
 * A day gets a row only when the summed time is nonzero, and the row is flagged converted if a
 * production record for the task starts that day.
 */
using System;
using System.Data;
using System.Collections;
using System.Linq;
using track.application.Helpers;
using track.infrastructure.logging;
using track.application.Interfaces;

using track.application.Models;
using track.domain.Entities;

namespace track.application.Reporting
{
	public class logicReportTaskManagement
	{
		/// <summary>
		/// Both ref tables are replaced with new, empty ones. The returned table is the same object
		/// as result. Ids that are not GUIDs or match no task are skipped without a row.
		/// </summary>
		public static DataTable ConsultData(ILogicContext pLogic, ArrayList selectedIdTasks, DateTime searchStart, DateTime searchStop,
			ref DataTable result, ref DataTable dtSelectedTaks)
		{
			result = new DataTable();
			result.Columns.Add("idTaskManagement", typeof(String));
			result.Columns.Add("idTaskManagementUnits", typeof(String));
			result.Columns.Add("code", typeof(String));
			result.Columns.Add("name", typeof(String));
			result.Columns.Add("date", typeof(String));
			result.Columns.Add("efectiveHours", typeof(String));
			result.Columns.Add("efectiveMinutes", typeof(String));
			result.Columns.Add("extraInfo", typeof(String));
			result.Columns.Add("taskManagementIndexType", typeof(String));
			result.Columns.Add("taskManagementIndexValue", typeof(String));
			result.Columns.Add("converted", typeof(Boolean));

			dtSelectedTaks = new DataTable();
			dtSelectedTaks.Columns.Add("idTaskManagement", typeof(String));
			dtSelectedTaks.Columns.Add("code", typeof(String));
			dtSelectedTaks.Columns.Add("name", typeof(String));

			try
			{
				foreach(String idTask in selectedIdTasks)
				{
					Guid objectId;
					if(Guid.TryParse(idTask, out objectId))
					{
						TaskManagementDto vTask = pLogic.CrudService.Get<TaskManagementDto>(objectId);
						if(vTask != null)
						{
							String taskCode = vTask.Code ?? String.Empty;
							String taskName = vTask.Name ?? String.Empty;
							String taskIdTaskManagementUnits = vTask.IdTaskManagementUnits.ToString();
							String taskManagementIndexType = vTask.TaskManagementIndexType.ToString();
							String taskManagementIndexValue = vTask.TaskManagementIndexValue.ToString();

							var vaTasksChildren = pLogic.CrudService.GetByColumn<TaskManagementDto>(objectId, "IdParent", new CrudOrderBy[] { CrudOrderBy.Ascending("Name") }) ?? new System.Collections.Generic.List<TaskManagementDto>();

							// searchStop is exclusive, so a start of 1 March and a stop of 3 March
							// cover 1 and 2 March. Each day's window is built from its date parts
							// only, running from 00:00:00 to 23:59:59.
							for(DateTime vdDate = searchStart; vdDate < searchStop; vdDate = vdDate.AddDays(1))
							{
								TimeSpan vtEfectiveTime = new TimeSpan(0, 0, 0);
								DateTime vtStartSearchTime = new DateTime(vdDate.Year, vdDate.Month, vdDate.Day, 0, 0, 0);
								DateTime vtEndSearchTime = new DateTime(vdDate.Year, vdDate.Month, vdDate.Day, 23, 59, 59);
								// DoCalculateTaskTime only ever sets hasMoviments to true. Once
								// one employee shows movements, the flag stays true for the rest
								// of this day's task and child calculations.
								Boolean hasMoviments = false;
								Boolean hasTask = false;

								// DO Task Calculations
								var vaMoves = pLogic.MovementRepository.GetAggregateList(new Models.MovementAggregateFilter
								{
									StartDate = vtStartSearchTime,
									EndDate = vtEndSearchTime,
									WorkCodes = new System.Collections.Generic.List<String> { taskCode }
								}) ?? new System.Collections.Generic.List<Dtos.Aggregates.MovementAggregateDto>();
								// Only the first aggregate per employee is kept, and only for its
								// employee id. The time itself is recomputed from that employee's
								// work resumes.
								foreach(var aggregate in vaMoves.Where(m => m.Movement != null && m.Employee != null).GroupBy(m => m.Movement.IdEmployee).Select(g => g.First()))
								{
									vtEfectiveTime = vtEfectiveTime.Add(DoCalculateTaskTime(pLogic, aggregate.Movement.IdEmployee.ToString(), taskCode, vtStartSearchTime, vtEndSearchTime, ref hasMoviments));
									if(hasMoviments)
									{
										hasTask = true;
									}
								}

								// DO Children Tasks Calculations
								foreach(TaskManagementDto taskChild in vaTasksChildren)
								{
									String childTaskCode = taskChild.Code ?? String.Empty;
									var vaChildMoves = pLogic.MovementRepository.GetAggregateList(new Models.MovementAggregateFilter
									{
										StartDate = vtStartSearchTime,
										EndDate = vtEndSearchTime,
										WorkCodes = new System.Collections.Generic.List<String> { childTaskCode }
									}) ?? new System.Collections.Generic.List<Dtos.Aggregates.MovementAggregateDto>();
									foreach(var aggregate in vaChildMoves.Where(m => m.Movement != null && m.Employee != null).GroupBy(m => m.Movement.IdEmployee).Select(g => g.First()))
									{
										vtEfectiveTime = vtEfectiveTime.Add(DoCalculateTaskTime(pLogic, aggregate.Movement.IdEmployee.ToString(), childTaskCode, vtStartSearchTime, vtEndSearchTime, ref hasMoviments));
										if(hasMoviments)
										{
											hasTask = true;
										}
									}
								}

								if(hasTask)
								{
									Boolean vbConverted = false;
									// A day counts as converted when any TaskManagementProduction
									// record for this task has a StartDate between 00:00:00 and
									// 23:59:59 of that day.
									var existingConvertedTasks = pLogic.CrudService.GetByFilters<TaskManagementProductionDto>(
										new CrudFilter[] {
										CrudFilter.Equal("IdTaskManagement", objectId),
										CrudFilter.GreaterThanOrEqual("StartDate", vdDate.Date),
										CrudFilter.LessThanOrEqual("StartDate", vdDate.Date.AddDays(1).AddSeconds(-1)) },
										new CrudOrderBy[] { CrudOrderBy.Ascending("StartDate") });
									if(existingConvertedTasks != null && existingConvertedTasks.Count > 0)
									{
										vbConverted = true;
									}

									// Any nonzero fraction passes this check. A total of 30
									// seconds gives 0.5 minutes, so a row is added and its minutes
									// column reads "0".
									if(vtEfectiveTime.TotalMinutes != 0)
									{
										// Milliseconds are removed before formatting, so
										// 01:30:15.250 is shown as "01:30:15". The minutes column
										// is truncated, so 90.25 minutes becomes "90".
										result.Rows.Add(idTask, taskIdTaskManagementUnits, taskCode, taskName, DateTimeHelper.DateTimeToStringToShowToUser(vdDate), vtEfectiveTime.Subtract(new TimeSpan(0, 0, 0, 0, vtEfectiveTime.Milliseconds)).ToString(), ((int) vtEfectiveTime.TotalMinutes).ToString(),
											"", taskManagementIndexType, taskManagementIndexValue, vbConverted);

										// Add Task Informations
										if(dtSelectedTaks.Select("idTaskManagement = '" + idTask + "'").Length == 0)
										{
											dtSelectedTaks.Rows.Add(idTask, taskCode, taskName);
										}
									}
								}
							}
						}
					}
				}
			}
			catch(Exception e)
			{
				// The exception is logged and not rethrown, so callers get whatever rows were
				// added before the failure.
				AppLog.Log.Error("", e);
			}

			return result;
		}

		/// <summary>
		/// Works out one employee's time on one work code across that employee's work resumes in
		/// the given range.
		/// </summary>
		private static TimeSpan DoCalculateTaskTime(ILogicContext pLogic, String idEmployee, String code, DateTime startDate, DateTime stopDate, ref Boolean hasMoviments)
		{
			TimeSpan efectiveTime = new TimeSpan(0, 0, 0);
			// idEmployee must be a valid GUID string, or Guid.Parse throws.
			var listIdEmployees = new System.Collections.Generic.List<Guid>() { Guid.Parse(idEmployee) };

			var vaWorkResumes = pLogic.WorkResumeRepository.GetWorkResumeAggregate(
				listIdEmployees,
				startDate,
				stopDate,
				false,
				false,
				false,
				false,
				false,
				false,
				false);

			if(vaWorkResumes != null)
			{
				foreach(var vaWorkResumeAggregate in vaWorkResumes)
				{
					// Movements are fetched for the work resume's own StartOfDay to EndOfDay
					// window, not for the startDate to stopDate range.
					DateTime startOfDay = vaWorkResumeAggregate.WorkResume.StartOfDay;
					DateTime endOfDay = vaWorkResumeAggregate.WorkResume.EndOfDay;

					var vaMovements = pLogic.MovementRepository.GetAggregateList(new Models.MovementAggregateFilter
					{
						EmployeeIds = listIdEmployees,
						StartDate = startOfDay,
						EndDate = endOfDay,
						WorkCodes = new System.Collections.Generic.List<String> { code }
					}) ?? new System.Collections.Generic.List<Dtos.Aggregates.MovementAggregateDto>();

					// A null work code is checked as "0". Resumes with no matching movements are
					// skipped and leave hasMoviments unchanged.
					var listMovements = vaMovements.Where(m => m.Movement != null && DomainLogicHelper.IsWorkCodeMovement(m.Movement.WorkCode ?? "0")).ToList();
					if(listMovements.Count == 0)
					{
						continue;
					}
					else
					{
						hasMoviments = true;
					}

					System.Collections.Generic.Dictionary<String, System.Collections.Generic.List<DateTime>> dic = new System.Collections.Generic.Dictionary<String, System.Collections.Generic.List<DateTime>>();
					foreach(var m in listMovements)
					{
						// With IgnoreSecondsOfMovements set, each time is cut to the minute, so
						// 08:00:45 counts as 08:00:00.
						DateTime dttempDateTime = pLogic.Parameters.ParametersDto.IgnoreSecondsOfMovements ? new DateTime(m.Movement.Date.Year, m.Movement.Date.Month, m.Movement.Date.Day, m.Movement.Date.Hour, m.Movement.Date.Minute, 0) : m.Movement.Date;
						String workCode = m.Movement.WorkCode ?? "0";
						if(!dic.ContainsKey(workCode))
						{
							dic.Add(workCode, new System.Collections.Generic.List<DateTime>());
						}
						dic[workCode].Add(dttempDateTime);
					}

					// Times are paired in list order within each code: indexes 0 and 1, then 2 and
					// 3. For 08:00, 12:00 and 13:00 this gives 4 hours, and the unpaired 13:00
					// adds nothing.
					foreach(String tempCode in dic.Keys)
					{
						Boolean bSum = false;
						for(int i = 0; i < dic[tempCode].Count; i++)
						{
							if(bSum)
							{
								efectiveTime = efectiveTime.Add(dic[tempCode][i] - dic[tempCode][i - 1]);
							}
							bSum = !bSum;
						}
					}
				}
			}

			// Rounding is applied once to the total over all resumes, not to each interval.
			efectiveTime = TimeRoundingHelper.RoundTaskTime(pLogic, efectiveTime);

			return efectiveTime;
		}
	}
}
