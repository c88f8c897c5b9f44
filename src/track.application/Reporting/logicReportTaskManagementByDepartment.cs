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
    public class logicReportTaskManagementByDepartment
    {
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
                for (dateTime = searchStart; dateTime <= searchStop; dateTime = dateTime.AddDays(1.0))
                {
                    DataRow[] dataRowArray = selectedCostCenterWeeks.Select(string.Format("idCostCenter = '{0}' AND number = '{1}'", keyValuePair.Key, BusinessCalendarHelper.GetWeekCalc(dateTime)));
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
            try
            {
                totalFinal = 0;
                List<int> intList = new List<int>();
                var parsedEmpIds = ParseGuidList(listIdEmployees);
                var parsedWorkCodes = ParseWorkCodeList(listWorkCodes);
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

                foreach (DataRow weekRow in selectedCostCenterWeeks.Rows)
                {
                    bool flag = false;
                    var weekWorkCodes = ParseWorkCodeList(weekRow["workcode"].ToString());
                    if (weekWorkCodes.Count != 0)
                    {
                        foreach (string department in selectedDepartments)
                        {
                            var startWeek = GetWeekStartFromRow(weekRow);
                            var endWeek = GetWeekEndFromRow(weekRow);
                            if (startWeek.Year != 2000)
                            {
                                endWeek = endWeek.AddDays(1.0).AddSeconds(-1.0);
                                var costCenterMovements = movements
                                    .Where(m => m.Department?.IdDepartment.ToString() == department &&
                                               weekWorkCodes.Contains(m.Movement?.WorkCode ?? "") &&
                                               m.Movement.Date > startWeek && m.Movement.Date < endWeek)
                                    .OrderBy(m => m.Movement.IdEmployee)
                                    .ThenBy(m => m.Movement.Date)
                                    .ToList();

                                if (costCenterMovements.Count > 0)
                                {
                                    flag = true;
                                    var firstMovement = costCenterMovements[0];
                                    result.Rows.Add(weekRow["idCostCenter"].ToString(), weekRow["name"].ToString(), Guid.Empty.ToString(), 0, "", firstMovement.Department?.Name ?? "", firstMovement.Department?.Name ?? "", Convert.ToInt32(weekRow["number"]), weekRow["monday"].ToString(), new List<DateTime>(), "", 0, "", weekRow["tuesday"].ToString(), new List<DateTime>(), "", 0, "", weekRow["wednesday"].ToString(), new List<DateTime>(), "", 0, "", weekRow["thursday"].ToString(), new List<DateTime>(), "", 0, "", weekRow["friday"].ToString(), new List<DateTime>(), "", 0, "", weekRow["saturday"].ToString(), new List<DateTime>(), "", 0, "", weekRow["sunday"].ToString(), new List<DateTime>(), "", 0, "", 0, "");
                                    int num = 0;
                                    foreach (var movement in costCenterMovements)
                                    {
                                        var employeeId = movement.Movement.IdEmployee.ToString();
                                        var rowarray = result.Select(string.Format("idEmployees = '{0}' AND week = '{1}' AND idCostCenter = '{2}'", employeeId, weekRow["number"], weekRow["idCostCenter"]));
                                        if (rowarray.Length == 0)
                                        {
                                            result.Rows.Add(weekRow["idCostCenter"].ToString(), weekRow["name"].ToString(), employeeId, movement.Employee?.Number ?? 0, movement.Employee?.RhEmployeeNumber ?? "", movement.Employee?.Name ?? "", movement.Department?.Name ?? "", Convert.ToInt32(weekRow["number"]), weekRow["monday"].ToString(), new List<DateTime>(), "", 0, "00:00", weekRow["tuesday"].ToString(), new List<DateTime>(), "", 0, "00:00", weekRow["wednesday"].ToString(), new List<DateTime>(), "", 0, "00:00", weekRow["thursday"].ToString(), new List<DateTime>(), "", 0, "00:00", weekRow["friday"].ToString(), new List<DateTime>(), "", 0, "00:00", weekRow["saturday"].ToString(), new List<DateTime>(), "", 0, "00:00", weekRow["sunday"].ToString(), new List<DateTime>(), "", 0, "00:00", 0, "00:00");
                                            rowarray = result.Select(string.Format("idEmployees = '{0}' AND week = '{1}' AND idCostCenter = '{2}'", employeeId, weekRow["number"], weekRow["idCostCenter"]));
                                        }
                                        if (rowarray.Length != 0)
                                        {
                                            List<DateTime> dateTimeList1 = (List<DateTime>)rowarray[0]["mondayMovs"];
                                            int num1 = Convert.ToInt32(rowarray[0]["mondayTotal"]);
                                            List<DateTime> dateTimeList2 = (List<DateTime>)rowarray[0]["tuesdayMovs"];
                                            int num2 = Convert.ToInt32(rowarray[0]["tuesdayTotal"]);
                                            List<DateTime> dateTimeList3 = (List<DateTime>)rowarray[0]["wednesdayMovs"];
                                            int num3 = Convert.ToInt32(rowarray[0]["wednesdayTotal"]);
                                            List<DateTime> dateTimeList4 = (List<DateTime>)rowarray[0]["thursdayMovs"];
                                            int num4 = Convert.ToInt32(rowarray[0]["thursdayTotal"]);
                                            List<DateTime> dateTimeList5 = (List<DateTime>)rowarray[0]["fridayMovs"];
                                            int num5 = Convert.ToInt32(rowarray[0]["fridayTotal"]);
                                            List<DateTime> dateTimeList6 = (List<DateTime>)rowarray[0]["saturdayMovs"];
                                            int num6 = Convert.ToInt32(rowarray[0]["saturdayTotal"]);
                                            List<DateTime> dateTimeList7 = (List<DateTime>)rowarray[0]["sundayMovs"];
                                            int num7 = Convert.ToInt32(rowarray[0]["sundayTotal"]);
                                            int num8 = Convert.ToInt32(rowarray[0]["total"]);
                                            DateTime movementDate = DomainLogicHelper.GetCorrectMovementDate(pLogic.Parameters.ParametersDto.IgnoreSecondsOfMovements, movement.Movement);
                                            switch (movementDate.DayOfWeek)
                                            {
                                                case DayOfWeek.Sunday:
                                                    dateTimeList7.Add(movementDate);
                                                    int num9 = logicReportTaskManagementByDepartment.CalcNumberMinutes(dateTimeList7);
                                                    num8 = num8 - num7 + num9;
                                                    num -= num7 - num9;
                                                    num7 = num9;
                                                    break;
                                                case DayOfWeek.Monday:
                                                    dateTimeList1.Add(movementDate);
                                                    int num10 = logicReportTaskManagementByDepartment.CalcNumberMinutes(dateTimeList1);
                                                    num8 = num8 - num1 + num10;
                                                    num -= num1 - num10;
                                                    num1 = num10;
                                                    break;
                                                case DayOfWeek.Tuesday:
                                                    dateTimeList2.Add(movementDate);
                                                    int num11 = logicReportTaskManagementByDepartment.CalcNumberMinutes(dateTimeList2);
                                                    num8 = num8 - num2 + num11;
                                                    num -= num2 - num11;
                                                    num2 = num11;
                                                    break;
                                                case DayOfWeek.Wednesday:
                                                    dateTimeList3.Add(movementDate);
                                                    int num12 = logicReportTaskManagementByDepartment.CalcNumberMinutes(dateTimeList3);
                                                    num8 = num8 - num3 + num12;
                                                    num -= num3 - num12;
                                                    num3 = num12;
                                                    break;
                                                case DayOfWeek.Thursday:
                                                    dateTimeList4.Add(movementDate);
                                                    int num13 = logicReportTaskManagementByDepartment.CalcNumberMinutes(dateTimeList4);
                                                    num8 = num8 - num4 + num13;
                                                    num -= num4 - num13;
                                                    num4 = num13;
                                                    break;
                                                case DayOfWeek.Friday:
                                                    dateTimeList5.Add(movementDate);
                                                    int num14 = logicReportTaskManagementByDepartment.CalcNumberMinutes(dateTimeList5);
                                                    num8 = num8 - num5 + num14;
                                                    num -= num5 - num14;
                                                    num5 = num14;
                                                    break;
                                                case DayOfWeek.Saturday:
                                                    dateTimeList6.Add(movementDate);
                                                    int num15 = logicReportTaskManagementByDepartment.CalcNumberMinutes(dateTimeList6);
                                                    num8 = num8 - num6 + num15;
                                                    num -= num6 - num15;
                                                    num6 = num15;
                                                    break;
                                            }
                                            rowarray[0]["mondayMovs"] = dateTimeList1;
                                            rowarray[0]["mondayMovsStr"] = logicReportTaskManagementByDepartment.ListDateTimeToString(dateTimeList1);
                                            rowarray[0]["mondayTotal"] = num1;
                                            rowarray[0]["mondayTotalStr"] = DateTimeHelper.TimeSpanToHourFormat(TimeSpan.FromMinutes(num1));
                                            rowarray[0]["tuesdayMovs"] = dateTimeList2;
                                            rowarray[0]["tuesdayMovsStr"] = logicReportTaskManagementByDepartment.ListDateTimeToString(dateTimeList2);
                                            rowarray[0]["tuesdayTotal"] = num2;
                                            rowarray[0]["tuesdayTotalStr"] = DateTimeHelper.TimeSpanToHourFormat(TimeSpan.FromMinutes(num2));
                                            rowarray[0]["wednesdayMovs"] = dateTimeList3;
                                            rowarray[0]["wednesdayMovsStr"] = logicReportTaskManagementByDepartment.ListDateTimeToString(dateTimeList3);
                                            rowarray[0]["wednesdayTotal"] = num3;
                                            rowarray[0]["wednesdayTotalStr"] = DateTimeHelper.TimeSpanToHourFormat(TimeSpan.FromMinutes(num3));
                                            rowarray[0]["thursdayMovs"] = dateTimeList4;
                                            rowarray[0]["thursdayMovsStr"] = logicReportTaskManagementByDepartment.ListDateTimeToString(dateTimeList4);
                                            rowarray[0]["thursdayTotal"] = num4;
                                            rowarray[0]["thursdayTotalStr"] = DateTimeHelper.TimeSpanToHourFormat(TimeSpan.FromMinutes(num4));
                                            rowarray[0]["fridayMovs"] = dateTimeList5;
                                            rowarray[0]["fridayMovsStr"] = logicReportTaskManagementByDepartment.ListDateTimeToString(dateTimeList5);
                                            rowarray[0]["fridayTotal"] = num5;
                                            rowarray[0]["fridayTotalStr"] = DateTimeHelper.TimeSpanToHourFormat(TimeSpan.FromMinutes(num5));
                                            rowarray[0]["saturdayMovs"] = dateTimeList6;
                                            rowarray[0]["saturdayMovsStr"] = logicReportTaskManagementByDepartment.ListDateTimeToString(dateTimeList6);
                                            rowarray[0]["saturdayTotal"] = num6;
                                            rowarray[0]["saturdayTotalStr"] = DateTimeHelper.TimeSpanToHourFormat(TimeSpan.FromMinutes(num6));
                                            rowarray[0]["sundayMovs"] = dateTimeList7;
                                            rowarray[0]["sundayMovsStr"] = logicReportTaskManagementByDepartment.ListDateTimeToString(dateTimeList7);
                                            rowarray[0]["sundayTotal"] = num7;
                                            rowarray[0]["sundayTotalStr"] = DateTimeHelper.TimeSpanToHourFormat(TimeSpan.FromMinutes(num7));
                                            rowarray[0]["total"] = num8;
                                            rowarray[0]["totalStr"] = DateTimeHelper.TimeSpanToHourFormat(TimeSpan.FromMinutes(num8));
                                        }
                                    }
                                    totalFinal += num;
                                    result.Rows.Add(weekRow["idCostCenter"].ToString(), weekRow["name"].ToString(), track.domain.AppIdentifiers.Default1.ToString(), 0, "", "Total", firstMovement.Department?.Name ?? "", Convert.ToInt32(weekRow["number"]), weekRow["monday"].ToString(), new List<DateTime>(), "", 0, "", weekRow["tuesday"].ToString(), new List<DateTime>(), "", 0, "", weekRow["wednesday"].ToString(), new List<DateTime>(), "", 0, "", weekRow["thursday"].ToString(), new List<DateTime>(), "", 0, "", weekRow["friday"].ToString(), new List<DateTime>(), "", 0, "", weekRow["saturday"].ToString(), new List<DateTime>(), "", 0, "", weekRow["sunday"].ToString(), new List<DateTime>(), "", 0, "", num, DateTimeHelper.TimeSpanToHourFormat(TimeSpan.FromMinutes(num)));
                                }
                            }
                        }
                        if (!flag)
                            intList.Add(Convert.ToInt32(weekRow["id"]));
                    }
                }
                foreach (int num in intList)
                {
                    int delid = num;
                    DataRow[] drSelectedWeek = selectedCostCenterWeeks.Select(string.Format("id = {0}", delid));
                    if (drSelectedWeek != null && drSelectedWeek.Length != 0)
                        selectedCostCenterWeeks.Rows.Remove(drSelectedWeek[0]);
                }
            }
            catch (Exception ex)
            {
                AppLog.Log.Error("", ex);
            }
            return result;
        }

        private static string ListDateTimeToString(List<DateTime> list)
        {
            string str = "";
            foreach (DateTime dateTime in list)
                str += !(str == "") ? " - " + dateTime.ToString("HH:mm") : dateTime.ToString("HH:mm");
            if (list.Count % 2 != 0)
                str += "*";
            return str;
        }

        private static int CalcNumberMinutes(List<DateTime> list)
        {
            TimeSpan timeSpan = new TimeSpan(0, 0, 0);
            DateTime dateTime = new DateTime(2000, 1, 1);
            foreach (DateTime time in list)
            {
                if (dateTime.Year != 2000)
                {
                    timeSpan += time - dateTime;
                    dateTime = new DateTime(2000, 1, 1);
                }
                else
                    dateTime = time;
            }
            return (int)timeSpan.TotalMinutes;
        }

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

        private static List<string> ParseWorkCodeList(string listString)
        {
            if (string.IsNullOrWhiteSpace(listString)) return new List<string>();
            return listString
                .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => x.Trim().Trim('\''))
                .Where(x => !string.IsNullOrEmpty(x))
                .ToList();
        }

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
