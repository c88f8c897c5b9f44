/*
 * Builds a table of task production records for a comma-separated list of employees between two
 * dates, adding each task's index type and value. Rows holding -1 values, or every row when recalc
 * is true, get their production index recalculated through the core logic and their package hours
 * derived from it. The stored record is then updated to match. Each row then gets an accumulated
 * total of the employee's production index over all non-deleted records ending no later than that
 * row. Errors are logged, and the table built so far is returned.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using track.domain.Constants;
using track.domain.Entities;

using track.domain.Helpers;
using track.infrastructure.logging;
using track.application.Interfaces;
using track.application.Models;

namespace track.application.Reporting
{
    public class logicReportTaskManagementProductionEmployees
    {
        /// <summary>
        /// A null or empty list yields a table with columns but no rows.
        /// </summary>
        public static DataTable ConsultData(ILogicContext pLogic, string idEmployeeslist, DateTime searchStart, DateTime searchStop, bool recalc)
        {
            DataTable table = new DataTable();
            table.Columns.Add("idTaskManagementProduction", typeof(string));
            table.Columns.Add("idEmployees", typeof(string));
            table.Columns.Add("startDate", typeof(DateTime));
            table.Columns.Add("idTaskManagement", typeof(string));
            table.Columns.Add("taskManagementIndexType", typeof(int));
            table.Columns.Add("taskManagementIndexValue", typeof(float));
            table.Columns.Add("indexProduction", typeof(float));
            table.Columns.Add("packageHours", typeof(float));
            table.Columns.Add("countToPackageHours", typeof(Boolean));
            table.Columns.Add("average", typeof(float));
            table.Columns.Add("numberMinutes", typeof(int));
            table.Columns.Add("endDate", typeof(DateTime));
            table.Columns.Add("accumulated", typeof(float));

            try
            {
                List<Guid> idEmployeesList = new List<Guid>();
                if (!string.IsNullOrEmpty(idEmployeeslist))
                    idEmployeesList = idEmployeeslist.Split(',').Select(x => Guid.Parse(x.Replace("'", "").Trim())).ToList();

                List<TaskManagementProductionDto> productionList = new List<TaskManagementProductionDto>();
                // Production records are fetched with one repository call per employee and
                // appended in employee order.
                foreach (Guid idEmployee in idEmployeesList)
                {
                    List<TaskManagementProductionDto> prodEmployee = pLogic.TaskManagementRepository.GetTaskManagementProductionByDateAndEmployee(idEmployee, searchStart, searchStop);
                    productionList.AddRange(prodEmployee);
                }
                
                foreach (TaskManagementProductionDto prod in productionList)
                {
                    // The task's production index, which the recalculation below uses
                    TaskManagementDto task = pLogic.CrudService.Get<TaskManagementDto>(prod.IdTaskManagement);
                    // When the task record is not found, index type and value fall back to 0.
                    // Accumulated starts at 0 and is filled in by the second pass.
                    table.Rows.Add(
                        prod.IdTaskManagementProduction.ToString(),
                        prod.IdEmployees.ToString(),
                        prod.StartDate,
                        prod.IdTaskManagement.ToString(),
                        task?.TaskManagementIndexType ?? 0,
                        task?.TaskManagementIndexValue ?? 0,
                        prod.IndexProduction,
                        prod.PackageHours,
                        prod.CountToPackageHours,
                        prod.Average,
                        prod.NumberMinutes,
                        prod.EndDate,
                        0f
                    );
                }

                if (table != null)
                {
                    for (int i = 0; i < table.Rows.Count; i++)
                    {
                        // A row is recalculated when any of the three values reads -1 or when
                        // recalc is set, provided its production id is not the empty GUID.
                        if (((table.Rows[i]["indexProduction"].ToString() == "-1" || table.Rows[i]["packageHours"].ToString() == "-1" || table.Rows[i]["accumulated"].ToString() == "-1") || recalc) && table.Rows[i]["idTaskManagementProduction"].ToString() != "00000000-0000-0000-0000-000000000000")
                        {
                            Double indexProduction = pLogic.Core.RecalcTaskManagementProduction
                                (
                                table.Rows[i]["idEmployees"].ToString(),
                                Convert.ToDateTime(table.Rows[i]["startDate"]),
                                table.Rows[i]["idTaskManagement"].ToString(),
                                Convert.ToInt32(table.Rows[i]["taskManagementIndexType"]),
                                Conversions.GetDouble(table.Rows[i]["taskManagementIndexValue"], 0)
                                );
                            Double packageHours = 0;
                            // Package hours are computed only when the record counts toward
                            // package hours and its average is positive, which keeps the division
                            // defined; otherwise they are 0. For example, average 10, 60 minutes
                            // and index 8 give (600 - 480) / 10 = 12.
                            if (Convert.ToBoolean(table.Rows[i]["countToPackageHours"]) && Conversions.GetDouble(table.Rows[i]["average"], 0) > 0)
                                packageHours = Math.Round(((Conversions.GetDouble(table.Rows[i]["average"], 0) * Convert.ToInt32(table.Rows[i]["numberMinutes"])) - (indexProduction * Convert.ToInt32(table.Rows[i]["numberMinutes"]))) / Conversions.GetDouble(table.Rows[i]["average"], 0), 2);
                            
                            // The stored record is reloaded and updated with the new values. If it
                            // is not found, only the table row changes.
                            TaskManagementProductionDto taskManagementProdDB = pLogic.CrudService.Get<TaskManagementProductionDto>(Guid.Parse(table.Rows[i]["idTaskManagementProduction"].ToString()));
                            if (taskManagementProdDB != null)
                            {
                                taskManagementProdDB.IndexProduction = (float)indexProduction;
                                taskManagementProdDB.PackageHours = (float)packageHours;
                                pLogic.CrudService.Update(taskManagementProdDB);
                            }
                            table.Rows[i]["indexProduction"] = indexProduction;
                            table.Rows[i]["packageHours"] = packageHours;
                        }
                        DateTime endDate = Convert.ToDateTime(table.Rows[i]["endDate"]);
                        Guid idEmployee = Guid.Parse(table.Rows[i]["idEmployees"].ToString());


                        // The sum runs after the updates above, so it covers this row's
                        // recalculated index and those of earlier rows, and records with a null
                        // index count as 0. Each row issues its own query.
                        Double accumulated = pLogic.CrudService.GetByFilters<TaskManagementProductionDto>(new[]
                            {
                                CrudFilter.Equal("IdEmployees", idEmployee),
                                CrudFilter.LessThanOrEqual("EndDate", endDate),
                                CrudFilter.IsNull("DeletedAt")
                            })
                            .Sum(p => p.IndexProduction ?? 0);

                        table.Rows[i]["accumulated"] = accumulated;
                    }
                }
            }
            catch (Exception e)
            {
                AppLog.Log.Error("", e);
            }
            return table;
        }
    }
}
