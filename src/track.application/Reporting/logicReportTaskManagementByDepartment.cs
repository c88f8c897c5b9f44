/*
 * Builds a weekly timesheet report grouped by cost center, department and employee. ConsultData
 * first lays out a calendar for the search range in selectedCostCenterWeeks, with one row per cost
 * center and week number. It then loads the movements for the chosen employees and work codes with
 * a single repository call, and for each week row and department files every matching movement
 * under its employee's weekday. Daily minutes come from CalcNumberMinutes, which pairs consecutive
 * movements, and ListDateTimeToString renders them as text. GetWeekStartFromRow and
 * GetWeekEndFromRow take a week's bounds from the day columns the calendar row has filled. The
 * results are handed back through the ref tables and totalFinal, and week rows whose work codes
 * matched no movement are dropped from the calendar.
 */
using track.application.Helpers;
using track.application.Interfaces;
using track.infrastructure.logging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace track.application.Reporting
{
    /// <summary>
    /// All members are static and no state is kept between calls; each ConsultData call builds new
    /// tables from scratch.
    /// </summary>
    public class logicReportTaskManagementByDepartment
    {
        /// <summary>
        /// selectedIdCostCenter maps a cost center id to a tuple whose Item1 is stored as the week
        /// row's name and whose Item2 is parsed as a comma-separated work-code list;
        /// selectedDepartments holds strings compared with the department id's text. The returned
        /// table is the same object assigned to result, and if an exception occurs both tables come
        /// back as far as they were filled.
        /// </summary>
        public static DataTable ConsultData(
          ILogicContext pLogic,
          Dictionary<string, Tuple<string, string>> selectedIdCostCenter,
          ArrayList selectedDepartments,
          string listIdEmployees,
          string listWorkCodes,
          DateTime searchStart,
          DateTime searchStop,
          ref DataTable result,
          ref DataTable selectedCostCenterWeeks,
          ref int totalFinal)
        {
            // Each weekday gets five columns in the order date, movement list, movement text,
            // minutes, formatted minutes; every result.Rows.Add call below passes values
            // positionally in this order, so changing the columns here means changing those calls
            // too.
            result = new DataTable();
            result.Columns.Add("idCostCenter", typeof(string));
            result.Columns.Add("costCenterName", typeof(string));
            result.Columns.Add("idEmployees", typeof(string));
            result.Columns.Add("number", typeof(int));
            result.Columns.Add("rhEmployeeNumber", typeof(string));
            result.Columns.Add("name", typeof(string));
            result.Columns.Add("depName", typeof(string));
            result.Columns.Add("week", typeof(int));
            result.Columns.Add("mondayDate", typeof(string));
            result.Columns.Add("mondayMovs", typeof(List<DateTime>));
            result.Columns.Add("mondayMovsStr", typeof(string));
            result.Columns.Add("mondayTotal", typeof(int));
            result.Columns.Add("mondayTotalStr", typeof(string));
            result.Columns.Add("tuesdayDate", typeof(string));
            result.Columns.Add("tuesdayMovs", typeof(List<DateTime>));
            result.Columns.Add("tuesdayMovsStr", typeof(string));
            result.Columns.Add("tuesdayTotal", typeof(int));
            result.Columns.Add("tuesdayTotalStr", typeof(string));
            result.Columns.Add("wednesdayDate", typeof(string));
            result.Columns.Add("wednesdayMovs", typeof(List<DateTime>));
            result.Columns.Add("wednesdayMovsStr", typeof(string));
            result.Columns.Add("wednesdayTotal", typeof(int));
            result.Columns.Add("wednesdayTotalStr", typeof(string));
            result.Columns.Add("thursdayDate", typeof(string));
            result.Columns.Add("thursdayMovs", typeof(List<DateTime>));
            result.Columns.Add("thursdayMovsStr", typeof(string));
            result.Columns.Add("thursdayTotal", typeof(int));
            result.Columns.Add("thursdayTotalStr", typeof(string));
            result.Columns.Add("fridayDate", typeof(string));
            result.Columns.Add("fridayMovs", typeof(List<DateTime>));
            result.Columns.Add("fridayMovsStr", typeof(string));
            result.Columns.Add("fridayTotal", typeof(int));
            result.Columns.Add("fridayTotalStr", typeof(string));
            result.Columns.Add("saturdayDate", typeof(string));
            result.Columns.Add("saturdayMovs", typeof(List<DateTime>));
            result.Columns.Add("saturdayMovsStr", typeof(string));
            result.Columns.Add("saturdayTotal", typeof(int));
            result.Columns.Add("saturdayTotalStr", typeof(string));
            result.Columns.Add("sundayDate", typeof(string));
            result.Columns.Add("sundayMovs", typeof(List<DateTime>));
            result.Columns.Add("sundayMovsStr", typeof(string));
            result.Columns.Add("sundayTotal", typeof(int));
            result.Columns.Add("sundayTotalStr", typeof(string));
            result.Columns.Add("total", typeof(int));
            result.Columns.Add("totalStr", typeof(string));
            // Holds the calendar rows: id is the row count at insertion and stays unique because
            // nothing is removed until the end, and each day column holds a yyyy-MM-dd date or an
            // empty string.
            selectedCostCenterWeeks = new DataTable();
            selectedCostCenterWeeks.Columns.Add("id", typeof(int));
            selectedCostCenterWeeks.Columns.Add("idCostCenter", typeof(string));
            selectedCostCenterWeeks.Columns.Add("name", typeof(string));
            selectedCostCenterWeeks.Columns.Add("workcode", typeof(string));
            selectedCostCenterWeeks.Columns.Add("number", typeof(int));
            selectedCostCenterWeeks.Columns.Add("monday", typeof(string));
            selectedCostCenterWeeks.Columns.Add("tuesday", typeof(string));
            selectedCostCenterWeeks.Columns.Add("wednesday", typeof(string));
            selectedCostCenterWeeks.Columns.Add("thursday", typeof(string));
            selectedCostCenterWeeks.Columns.Add("friday", typeof(string));
            selectedCostCenterWeeks.Columns.Add("saturday", typeof(string));
            selectedCostCenterWeeks.Columns.Add("sunday", typeof(string));
            foreach (KeyValuePair<string, Tuple<string, string>> keyValuePair in selectedIdCostCenter)
            {
                DateTime dateTime;
                // The range is inclusive of searchStop and steps one day at a time; if searchStart
                // is later than searchStop, no calendar rows are created.
                for (dateTime = searchStart; dateTime <= searchStop; dateTime = dateTime.AddDays(1.0))
                {
                    // Looks for the row already created for this cost center and this GetWeekCalc
                    // value, so all dates that share a week number end up in one row.
                    DataRow[] dataRowArray = selectedCostCenterWeeks.Select(string.Format("idCostCenter = '{0}' AND number = '{1}'", keyValuePair.Key, BusinessCalendarHelper.GetWeekCalc(dateTime)));
                    // The first date seen for a week creates the row with only its own weekday
                    // column set; the else branch below fills the remaining days as the loop
                    // reaches them. For example, a range covering only Wednesday to Friday of one
                    // week number yields one row per cost center with wednesday, thursday and
                    // friday filled and the other four empty.
                    if (dataRowArray.Length == 0)
                    {
                        switch (dateTime.DayOfWeek)
                        {
                            case DayOfWeek.Sunday:
                                selectedCostCenterWeeks.Rows.Add(selectedCostCenterWeeks.Rows.Count, keyValuePair.Key, keyValuePair.Value.Item1, keyValuePair.Value.Item2, BusinessCalendarHelper.GetWeekCalc(dateTime), "", "", "", "", "", "", dateTime.ToString("yyyy-MM-dd"));
                                break;
                            case DayOfWeek.Monday:
                                selectedCostCenterWeeks.Rows.Add(selectedCostCenterWeeks.Rows.Count, keyValuePair.Key, keyValuePair.Value.Item1, keyValuePair.Value.Item2, BusinessCalendarHelper.GetWeekCalc(dateTime), dateTime.ToString("yyyy-MM-dd"), "", "", "", "", "", "");
                                break;
                            case DayOfWeek.Tuesday:
                                selectedCostCenterWeeks.Rows.Add(selectedCostCenterWeeks.Rows.Count, keyValuePair.Key, keyValuePair.Value.Item1, keyValuePair.Value.Item2, BusinessCalendarHelper.GetWeekCalc(dateTime), "", dateTime.ToString("yyyy-MM-dd"), "", "", "", "", "");
                                break;
                            case DayOfWeek.Wednesday:
                                selectedCostCenterWeeks.Rows.Add(selectedCostCenterWeeks.Rows.Count, keyValuePair.Key, keyValuePair.Value.Item1, keyValuePair.Value.Item2, BusinessCalendarHelper.GetWeekCalc(dateTime), "", "", dateTime.ToString("yyyy-MM-dd"), "", "", "", "");
                                break;
                            case DayOfWeek.Thursday:
                                selectedCostCenterWeeks.Rows.Add(selectedCostCenterWeeks.Rows.Count, keyValuePair.Key, keyValuePair.Value.Item1, keyValuePair.Value.Item2, BusinessCalendarHelper.GetWeekCalc(dateTime), "", "", "", dateTime.ToString("yyyy-MM-dd"), "", "", "");
                                break;
                            case DayOfWeek.Friday:
                                selectedCostCenterWeeks.Rows.Add(selectedCostCenterWeeks.Rows.Count, keyValuePair.Key, keyValuePair.Value.Item1, keyValuePair.Value.Item2, BusinessCalendarHelper.GetWeekCalc(dateTime), "", "", "", "", dateTime.ToString("yyyy-MM-dd"), "", "");
                                break;
                            case DayOfWeek.Saturday:
                                selectedCostCenterWeeks.Rows.Add(selectedCostCenterWeeks.Rows.Count, keyValuePair.Key, keyValuePair.Value.Item1, keyValuePair.Value.Item2, BusinessCalendarHelper.GetWeekCalc(dateTime), "", "", "", "", "", dateTime.ToString("yyyy-MM-dd"), "");
                                break;
                        }
                    }
                    else
                    {
                        // The row exists already, so only the column for this weekday is filled
                        // in.
                        switch (dateTime.DayOfWeek)
                        {
                            case DayOfWeek.Sunday:
                                dataRowArray[0]["sunday"] = dateTime.ToString("yyyy-MM-dd");
                                break;
                            case DayOfWeek.Monday:
                                dataRowArray[0]["monday"] = dateTime.ToString("yyyy-MM-dd");
                                break;
                            case DayOfWeek.Tuesday:
                                dataRowArray[0]["tuesday"] = dateTime.ToString("yyyy-MM-dd");
                                break;
                            case DayOfWeek.Wednesday:
                                dataRowArray[0]["wednesday"] = dateTime.ToString("yyyy-MM-dd");
                                break;
                            case DayOfWeek.Thursday:
                                dataRowArray[0]["thursday"] = dateTime.ToString("yyyy-MM-dd");
                                break;
                            case DayOfWeek.Friday:
                                dataRowArray[0]["friday"] = dateTime.ToString("yyyy-MM-dd");
                                break;
                            case DayOfWeek.Saturday:
                                dataRowArray[0]["saturday"] = dateTime.ToString("yyyy-MM-dd");
                                break;
                        }
                    }
                }
            }
            // Errors past this point are logged and swallowed, so callers get whatever rows were
            // added before the failure.
            try
            {
                // totalFinal is reset before the early return so that a call with no employees or
                // work codes reports zero.
                totalFinal = 0;
                // Calendar row ids to delete are collected here and removed after the loop,
                // because removing rows while foreach enumerates Rows would invalidate the
                // enumeration.
                List<int> removeId = new List<int>();
                var parsedEmpIds = ParseGuidList(listIdEmployees);
                var parsedWorkCodes = ParseWorkCodeList(listWorkCodes);
                // Without any valid employee GUID or work code, result has columns but no rows,
                // and selectedCostCenterWeeks keeps every calendar row.
                if (parsedEmpIds.Count == 0 || parsedWorkCodes.Count == 0)
                    return result;

                // Get all movements in the date range for the selected employees and work codes
                var allMovements = pLogic.MovementRepository.GetAggregateList(new track.application.Models.MovementAggregateFilter
                {
                    EmployeeIds = parsedEmpIds,
                    StartDate = searchStart,
                    EndDate = searchStop,
                    WorkCodes = parsedWorkCodes
                });

                // Keep only movements that have a movement and an employee
                var movements = allMovements?.Where(m => m.Movement != null && m.Employee != null).ToList() ?? new List<track.application.Dtos.Aggregates.MovementAggregateDto>();

                // Each calendar row is one cost center and week; its movements are grouped by
                // department below.
                foreach (DataRow weekRow in selectedCostCenterWeeks.Rows)
                {
                    // Becomes true once any department has a movement in this week; otherwise the
                    // week row is scheduled for removal.
                    bool hasMov = false;
                    // The work codes come from the cost center tuple's Item2, stored in the
                    // workcode column.
                    var weekWorkCodes = ParseWorkCodeList(weekRow["workcode"].ToString());
                    // A week row without work codes is neither reported nor removed.
                    if (weekWorkCodes.Count != 0)
                    {
                        // Each ArrayList element is cast to string, so the list must contain
                        // strings only.
                        foreach (string department in selectedDepartments)
                        {
                            var startWeek = GetWeekStartFromRow(weekRow);
                            var endWeek = GetWeekEndFromRow(weekRow);
                            // 1 January 2000 is the value both helpers return when no day column
                            // is filled, and here it means the row has no dates.
                            if (startWeek.Year != 2000)
                            {
                                // Moves the end from midnight of the last filled day to 23:59:59
                                // of that day; both comparisons below are strict, so a movement
                                // exactly at the start day's midnight is not counted.
                                endWeek = endWeek.AddDays(1.0).AddSeconds(-1.0);
                                // Ordering by employee and then date makes each day's list grow in
                                // time order, which CalcNumberMinutes relies on to pair an entry
                                // with the next one.
                                var costCenterMovements = movements
                                    .Where(m => m.Department?.IdDepartment.ToString() == department &&
                                               weekWorkCodes.Contains(m.Movement?.WorkCode ?? "") &&
                                               m.Movement.Date > startWeek && m.Movement.Date < endWeek)
                                    .OrderBy(m => m.Movement.IdEmployee)
                                    .ThenBy(m => m.Movement.Date)
                                    .ToList();

                                if (costCenterMovements.Count > 0)
                                {
                                    hasMov = true;
                                    // The first movement is used only for the department name in
                                    // the header and footer rows.
                                    var firstMovement = costCenterMovements[0];
                                    // Header row for this department and week: idEmployees holds
                                    // Guid.Empty, the department name goes into both name and
                                    // depName, and the minute texts are left empty.
                                    result.Rows.Add(weekRow["idCostCenter"].ToString(), weekRow["name"].ToString(), Guid.Empty.ToString(), 0, "", firstMovement.Department?.Name ?? "", firstMovement.Department?.Name ?? "", Convert.ToInt32(weekRow["number"]), weekRow["monday"].ToString(), new List<DateTime>(), "", 0, "", weekRow["tuesday"].ToString(), new List<DateTime>(), "", 0, "", weekRow["wednesday"].ToString(), new List<DateTime>(), "", 0, "", weekRow["thursday"].ToString(), new List<DateTime>(), "", 0, "", weekRow["friday"].ToString(), new List<DateTime>(), "", 0, "", weekRow["saturday"].ToString(), new List<DateTime>(), "", 0, "", weekRow["sunday"].ToString(), new List<DateTime>(), "", 0, "", 0, "");
                                    // Running minutes for this department and week; it is adjusted
                                    // by each day's change rather than summed again.
                                    int total = 0;
                                    foreach (var movement in costCenterMovements)
                                    {
                                        var employeeId = movement.Movement.IdEmployee.ToString();
                                        // The lookup key is employee, week and cost center without
                                        // the department, so when a later department has movements
                                        // for the same employee in the same week and cost center,
                                        // they go into the row created earlier.
                                        var rowarray = result.Select(string.Format("idEmployees = '{0}' AND week = '{1}' AND idCostCenter = '{2}'", employeeId, weekRow["number"], weekRow["idCostCenter"]));
                                        if (rowarray.Length == 0)
                                        {
                                            // A new employee row starts with empty movement lists,
                                            // zero minutes and "00:00" texts; the select is then
                                            // repeated to obtain the DataRow just added.
                                            result.Rows.Add(weekRow["idCostCenter"].ToString(), weekRow["name"].ToString(), employeeId, movement.Employee?.Number ?? 0, movement.Employee?.RhEmployeeNumber ?? "", movement.Employee?.Name ?? "", movement.Department?.Name ?? "", Convert.ToInt32(weekRow["number"]), weekRow["monday"].ToString(), new List<DateTime>(), "", 0, "00:00", weekRow["tuesday"].ToString(), new List<DateTime>(), "", 0, "00:00", weekRow["wednesday"].ToString(), new List<DateTime>(), "", 0, "00:00", weekRow["thursday"].ToString(), new List<DateTime>(), "", 0, "00:00", weekRow["friday"].ToString(), new List<DateTime>(), "", 0, "00:00", weekRow["saturday"].ToString(), new List<DateTime>(), "", 0, "00:00", weekRow["sunday"].ToString(), new List<DateTime>(), "", 0, "00:00", 0, "00:00");
                                            rowarray = result.Select(string.Format("idEmployees = '{0}' AND week = '{1}' AND idCostCenter = '{2}'", employeeId, weekRow["number"], weekRow["idCostCenter"]));
                                        }
                                        if (rowarray.Length != 0)
                                        {
                                            // The current lists and minute totals are read from
                                            // the row so that the new movement can be merged with
                                            // what earlier movements left there.
                                            List<DateTime> mondayMovs = (List<DateTime>)rowarray[0]["mondayMovs"];
                                            int mondayTotal = Convert.ToInt32(rowarray[0]["mondayTotal"]);
                                            List<DateTime> tuesdayMovs = (List<DateTime>)rowarray[0]["tuesdayMovs"];
                                            int tuesdayTotal = Convert.ToInt32(rowarray[0]["tuesdayTotal"]);
                                            List<DateTime> wednesdayMovs = (List<DateTime>)rowarray[0]["wednesdayMovs"];
                                            int wednesdayTotal = Convert.ToInt32(rowarray[0]["wednesdayTotal"]);
                                            List<DateTime> thursdayMovs = (List<DateTime>)rowarray[0]["thursdayMovs"];
                                            int thursdayTotal = Convert.ToInt32(rowarray[0]["thursdayTotal"]);
                                            List<DateTime> fridayMovs = (List<DateTime>)rowarray[0]["fridayMovs"];
                                            int fridayTotal = Convert.ToInt32(rowarray[0]["fridayTotal"]);
                                            List<DateTime> saturdayMovs = (List<DateTime>)rowarray[0]["saturdayMovs"];
                                            int saturdayTotal = Convert.ToInt32(rowarray[0]["saturdayTotal"]);
                                            List<DateTime> sundayMovs = (List<DateTime>)rowarray[0]["sundayMovs"];
                                            int sundayTotal = Convert.ToInt32(rowarray[0]["sundayTotal"]);
                                            int totalAdd = Convert.ToInt32(rowarray[0]["total"]);
                                            // The helper adjusts the movement date according to
                                            // the IgnoreSecondsOfMovements parameter, and the
                                            // adjusted date both picks the weekday and is the
                                            // value stored.
                                            DateTime movementDate = DomainLogicHelper.GetCorrectMovementDate(pLogic.Parameters.ParametersDto.IgnoreSecondsOfMovements, movement.Movement);
                                            switch (movementDate.DayOfWeek)
                                            {
                                                case DayOfWeek.Sunday:
                                                    sundayMovs.Add(movementDate);
                                                    // The day's minutes are recomputed from its whole
                                                    // list, and the change is applied to the employee's
                                                    // week total and to the department total. For
                                                    // example, a Monday list of 08:00 and 12:00 gives
                                                    // 240 minutes; adding 13:00 leaves 240 (change 0),
                                                    // and adding 17:00 gives 480 (change +240).
                                                    int sundayTotalInt = logicReportTaskManagementByDepartment.CalcNumberMinutes(sundayMovs);
                                                    totalAdd = totalAdd - sundayTotal + sundayTotalInt;
                                                    total -= sundayTotal - sundayTotalInt;
                                                    sundayTotal = sundayTotalInt;
                                                    break;
                                                case DayOfWeek.Monday:
                                                    mondayMovs.Add(movementDate);
                                                    int mondayTotalInt = logicReportTaskManagementByDepartment.CalcNumberMinutes(mondayMovs);
                                                    totalAdd = totalAdd - mondayTotal + mondayTotalInt;
                                                    total -= mondayTotal - mondayTotalInt;
                                                    mondayTotal = mondayTotalInt;
                                                    break;
                                                case DayOfWeek.Tuesday:
                                                    tuesdayMovs.Add(movementDate);
                                                    int tuesdayTotalInt = logicReportTaskManagementByDepartment.CalcNumberMinutes(tuesdayMovs);
                                                    totalAdd = totalAdd - tuesdayTotal + tuesdayTotalInt;
                                                    total -= tuesdayTotal - tuesdayTotalInt;
                                                    tuesdayTotal = tuesdayTotalInt;
                                                    break;
                                                case DayOfWeek.Wednesday:
                                                    wednesdayMovs.Add(movementDate);
                                                    int wednesdayTotalInt = logicReportTaskManagementByDepartment.CalcNumberMinutes(wednesdayMovs);
                                                    totalAdd = totalAdd - wednesdayTotal + wednesdayTotalInt;
                                                    total -= wednesdayTotal - wednesdayTotalInt;
                                                    wednesdayTotal = wednesdayTotalInt;
                                                    break;
                                                case DayOfWeek.Thursday:
                                                    thursdayMovs.Add(movementDate);
                                                    int thursdayTotalInt = logicReportTaskManagementByDepartment.CalcNumberMinutes(thursdayMovs);
                                                    totalAdd = totalAdd - thursdayTotal + thursdayTotalInt;
                                                    total -= thursdayTotal - thursdayTotalInt;
                                                    thursdayTotal = thursdayTotalInt;
                                                    break;
                                                case DayOfWeek.Friday:
                                                    fridayMovs.Add(movementDate);
                                                    int fridayTotalInt = logicReportTaskManagementByDepartment.CalcNumberMinutes(fridayMovs);
                                                    totalAdd = totalAdd - fridayTotal + fridayTotalInt;
                                                    total -= fridayTotal - fridayTotalInt;
                                                    fridayTotal = fridayTotalInt;
                                                    break;
                                                case DayOfWeek.Saturday:
                                                    saturdayMovs.Add(movementDate);
                                                    int saturdayTotalInt = logicReportTaskManagementByDepartment.CalcNumberMinutes(saturdayMovs);
                                                    totalAdd = totalAdd - saturdayTotal + saturdayTotalInt;
                                                    total -= saturdayTotal - saturdayTotalInt;
                                                    saturdayTotal = saturdayTotalInt;
                                                    break;
                                            }
                                            // Every day is written back even though only one
                                            // changed, which keeps the list, text, minutes and
                                            // formatted columns consistent with each other.
                                            rowarray[0]["mondayMovs"] = mondayMovs;
                                            rowarray[0]["mondayMovsStr"] = logicReportTaskManagementByDepartment.ListDateTimeToString(mondayMovs);
                                            rowarray[0]["mondayTotal"] = mondayTotal;
                                            rowarray[0]["mondayTotalStr"] = DateTimeHelper.TimeSpanToHourFormat(TimeSpan.FromMinutes(mondayTotal));
                                            rowarray[0]["tuesdayMovs"] = tuesdayMovs;
                                            rowarray[0]["tuesdayMovsStr"] = logicReportTaskManagementByDepartment.ListDateTimeToString(tuesdayMovs);
                                            rowarray[0]["tuesdayTotal"] = tuesdayTotal;
                                            rowarray[0]["tuesdayTotalStr"] = DateTimeHelper.TimeSpanToHourFormat(TimeSpan.FromMinutes(tuesdayTotal));
                                            rowarray[0]["wednesdayMovs"] = wednesdayMovs;
                                            rowarray[0]["wednesdayMovsStr"] = logicReportTaskManagementByDepartment.ListDateTimeToString(wednesdayMovs);
                                            rowarray[0]["wednesdayTotal"] = wednesdayTotal;
                                            rowarray[0]["wednesdayTotalStr"] = DateTimeHelper.TimeSpanToHourFormat(TimeSpan.FromMinutes(wednesdayTotal));
                                            rowarray[0]["thursdayMovs"] = thursdayMovs;
                                            rowarray[0]["thursdayMovsStr"] = logicReportTaskManagementByDepartment.ListDateTimeToString(thursdayMovs);
                                            rowarray[0]["thursdayTotal"] = thursdayTotal;
                                            rowarray[0]["thursdayTotalStr"] = DateTimeHelper.TimeSpanToHourFormat(TimeSpan.FromMinutes(thursdayTotal));
                                            rowarray[0]["fridayMovs"] = fridayMovs;
                                            rowarray[0]["fridayMovsStr"] = logicReportTaskManagementByDepartment.ListDateTimeToString(fridayMovs);
                                            rowarray[0]["fridayTotal"] = fridayTotal;
                                            rowarray[0]["fridayTotalStr"] = DateTimeHelper.TimeSpanToHourFormat(TimeSpan.FromMinutes(fridayTotal));
                                            rowarray[0]["saturdayMovs"] = saturdayMovs;
                                            rowarray[0]["saturdayMovsStr"] = logicReportTaskManagementByDepartment.ListDateTimeToString(saturdayMovs);
                                            rowarray[0]["saturdayTotal"] = saturdayTotal;
                                            rowarray[0]["saturdayTotalStr"] = DateTimeHelper.TimeSpanToHourFormat(TimeSpan.FromMinutes(saturdayTotal));
                                            rowarray[0]["sundayMovs"] = sundayMovs;
                                            rowarray[0]["sundayMovsStr"] = logicReportTaskManagementByDepartment.ListDateTimeToString(sundayMovs);
                                            rowarray[0]["sundayTotal"] = sundayTotal;
                                            rowarray[0]["sundayTotalStr"] = DateTimeHelper.TimeSpanToHourFormat(TimeSpan.FromMinutes(sundayTotal));
                                            // The employee's week total is the sum of the seven
                                            // day totals, kept current by the difference updates
                                            // above.
                                            rowarray[0]["total"] = totalAdd;
                                            rowarray[0]["totalStr"] = DateTimeHelper.TimeSpanToHourFormat(TimeSpan.FromMinutes(totalAdd));
                                        }
                                    }
                                    // The grand total accumulates one department-week at a time.
                                    totalFinal += total;
                                    // Footer row closing this department and week: name is
                                    // "Total", idEmployees holds AppIdentifiers.Default1, and only
                                    // the total columns carry values.
                                    result.Rows.Add(weekRow["idCostCenter"].ToString(), weekRow["name"].ToString(), track.domain.AppIdentifiers.Default1.ToString(), 0, "", "Total", firstMovement.Department?.Name ?? "", Convert.ToInt32(weekRow["number"]), weekRow["monday"].ToString(), new List<DateTime>(), "", 0, "", weekRow["tuesday"].ToString(), new List<DateTime>(), "", 0, "", weekRow["wednesday"].ToString(), new List<DateTime>(), "", 0, "", weekRow["thursday"].ToString(), new List<DateTime>(), "", 0, "", weekRow["friday"].ToString(), new List<DateTime>(), "", 0, "", weekRow["saturday"].ToString(), new List<DateTime>(), "", 0, "", weekRow["sunday"].ToString(), new List<DateTime>(), "", 0, "", total, DateTimeHelper.TimeSpanToHourFormat(TimeSpan.FromMinutes(total)));
                                }
                            }
                        }
                        // A week row that had work codes but no movements in any selected
                        // department is marked for deletion from the calendar.
                        if (!hasMov)
                            removeId.Add(Convert.ToInt32(weekRow["id"]));
                    }
                }
                foreach (int id in removeId)
                {
                    // Rows are found by their id column rather than by position, because row
                    // positions would shift after each removal.
                    DataRow[] drSelectedWeek = selectedCostCenterWeeks.Select(string.Format("id = {0}", id));
                    if (drSelectedWeek != null && drSelectedWeek.Length != 0)
                        selectedCostCenterWeeks.Rows.Remove(drSelectedWeek[0]);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged with an empty message and not rethrown.
                AppLog.Log.Error("", ex);
            }
            // The same table is returned here and through the result parameter.
            return result;
        }

        /// <summary>
        /// Joins the times as HH:mm with " - " between them, for example 08:00, 12:00 and 13:00
        /// become "08:00 - 12:00 - 13:00*"; an empty list gives an empty string.
        /// </summary>
        private static string ListDateTimeToString(List<DateTime> list)
        {
            string str = "";
            foreach (DateTime dateTime in list)
                str += !(str == "") ? " - " + dateTime.ToString("HH:mm") : dateTime.ToString("HH:mm");
            // An odd count means the last movement has no partner, and the asterisk flags that.
            if (list.Count % 2 != 0)
                str += "*";
            return str;
        }

        /// <summary>
        /// Pairs entries in list order, first with second and third with fourth, and sums each
        /// pair's gap; an unpaired last entry adds nothing. For example, 08:00, 12:00, 13:00 and
        /// 17:30 give 240 + 270 = 510.
        /// </summary>
        private static int CalcNumberMinutes(List<DateTime> list)
        {
            TimeSpan timeSpan = new TimeSpan(0, 0, 0);
            // A year of 2000 marks that no entry is waiting for its partner; after each pair the
            // marker is restored.
            DateTime dateTime = new DateTime(2000, 1, 1);
            foreach (DateTime time in list)
            {
                if (dateTime.Year != 2000)
                {
                    // Subtracts the waiting entry from the current one, so the list must be in
                    // ascending order for the result to be positive.
                    timeSpan += time - dateTime;
                    dateTime = new DateTime(2000, 1, 1);
                }
                else
                    dateTime = time;
            }
            // Fractions of a minute are cut off, so a pair 59 seconds apart counts as 0.
            return (int)timeSpan.TotalMinutes;
        }

        /// <summary>
        /// Splits on commas, trims whitespace and then single quotes so that a quoted list such as
        /// 'id1','id2' is accepted, and silently drops entries that are not valid GUIDs; null or
        /// blank input gives an empty list.
        /// </summary>
        private static List<Guid> ParseGuidList(string listString)
        {
            if (string.IsNullOrWhiteSpace(listString)) return new List<Guid>();
            return listString
                .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => x.Trim().Trim('\''))
                .Where(x => Guid.TryParse(x, out _))
                .Select(Guid.Parse)
                .ToList();
        }

        /// <summary>
        /// Same splitting and trimming as ParseGuidList, but keeps every non-empty entry; an entry
        /// made of quotes only, such as '', trims to empty and is dropped.
        /// </summary>
        private static List<string> ParseWorkCodeList(string listString)
        {
            if (string.IsNullOrWhiteSpace(listString)) return new List<string>();
            return listString
                .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => x.Trim().Trim('\''))
                .Where(x => !string.IsNullOrEmpty(x))
                .ToList();
        }

        /// <summary>
        /// Returns the first filled day in Monday-to-Sunday order, at midnight, or 1 January 2000
        /// when no day is filled.
        /// </summary>
        private static DateTime GetWeekStartFromRow(DataRow drWeek)
        {
            DateTime weekStartFromRow = new DateTime(2000, 1, 1);
            if (drWeek["monday"].ToString() != "")
                weekStartFromRow = Convert.ToDateTime(drWeek["monday"].ToString());
            else if (drWeek["tuesday"].ToString() != "")
                weekStartFromRow = Convert.ToDateTime(drWeek["tuesday"].ToString());
            else if (drWeek["wednesday"].ToString() != "")
                weekStartFromRow = Convert.ToDateTime(drWeek["wednesday"].ToString());
            else if (drWeek["thursday"].ToString() != "")
                weekStartFromRow = Convert.ToDateTime(drWeek["thursday"].ToString());
            else if (drWeek["friday"].ToString() != "")
                weekStartFromRow = Convert.ToDateTime(drWeek["friday"].ToString());
            else if (drWeek["saturday"].ToString() != "")
                weekStartFromRow = Convert.ToDateTime(drWeek["saturday"].ToString());
            else if (drWeek["sunday"].ToString() != "")
                weekStartFromRow = Convert.ToDateTime(drWeek["sunday"].ToString());
            return weekStartFromRow;
        }

        /// <summary>
        /// Each later filled column overwrites the earlier one, so the result is the last filled
        /// day in Monday-to-Sunday order; for a row filled Monday to Sunday that is Sunday. 1
        /// January 2000 is returned when nothing is filled.
        /// </summary>
        private static DateTime GetWeekEndFromRow(DataRow drWeek)
        {
            DateTime weekEndFromRow = new DateTime(2000, 1, 1);
            if (drWeek["monday"].ToString() != "")
                weekEndFromRow = Convert.ToDateTime(drWeek["monday"].ToString());
            if (drWeek["tuesday"].ToString() != "")
                weekEndFromRow = Convert.ToDateTime(drWeek["tuesday"].ToString());
            if (drWeek["wednesday"].ToString() != "")
                weekEndFromRow = Convert.ToDateTime(drWeek["wednesday"].ToString());
            if (drWeek["thursday"].ToString() != "")
                weekEndFromRow = Convert.ToDateTime(drWeek["thursday"].ToString());
            if (drWeek["friday"].ToString() != "")
                weekEndFromRow = Convert.ToDateTime(drWeek["friday"].ToString());
            if (drWeek["saturday"].ToString() != "")
                weekEndFromRow = Convert.ToDateTime(drWeek["saturday"].ToString());
            if (drWeek["sunday"].ToString() != "")
                weekEndFromRow = Convert.ToDateTime(drWeek["sunday"].ToString());
            return weekEndFromRow;
        }
    }
}
