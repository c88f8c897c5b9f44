/*
 * Builds a weekly attendance report per device. The searched range is first split into one week
 * row per device and week number from BusinessCalendarHelper.GetWeekCalc, each holding the dates
 * of its days. The selected employees' movements on the selected devices are then fetched in a
 * single query. For each week row and each selected department, matching movements are grouped
 * into per-employee rows that hold, for every day, the times rounded to the half hour and the
 * minutes worked, counted by pairing consecutive times. Each group is framed by a header row and a
 * "Total" row, totalFinal collects the sum of all group totals, and week rows with no movements
 * are removed at the end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using track.application.Dtos.Aggregates;
using track.application.Helpers;
using track.application.Interfaces;
using track.application.Models;
using track.domain;
using track.infrastructure.logging;

namespace track.application.Reporting
{
    /// <summary>
    /// Holds only static methods and no fields, so nothing is kept between calls.
    /// </summary>
    public class logicReportEmployeesByDevice
    {
        /// <summary>
        /// Returns the same DataTable it assigns to result, so the return value and the ref
        /// argument are one object. selectedIdDevices maps a device id string to its display name.
        /// selectedDepartments must hold strings, since the foreach casts each element; a
        /// non-string element throws inside the try block and ends the pass, which is only logged.
        /// listIdEmployees and listIdDevices are comma-separated GUID lists for the repository
        /// query. Both ref tables are rebuilt before anything can fail.
        /// </summary>
        public static DataTable ConsultData(ILogicContext pLogic,
                                             Dictionary<string, string> selectedIdDevices,
                                             ArrayList selectedDepartments,
                                             string listIdEmployees,
                                             string listIdDevices,
                                             DateTime searchStart,
                                             DateTime searchStop,
                                             ref DataTable result,
                                             ref DataTable selectedDevicesWeeks,
                                             ref int totalFinal)
        {
            // The column order here is the positional order of all three result.Rows.Add calls
            // below: device, device name, employee id, employee number, rhEmployeeNumber, name,
            // department, week. Then, for each day from Monday to Sunday, come its date, raw time
            // list, joined times, minutes and formatted minutes, and finally the week total.
            // Adding or moving a column means changing every one of those calls.
            result = new DataTable();
            result.Columns.Add("idDevices", typeof(string));
            result.Columns.Add("deviceName", typeof(string));
            result.Columns.Add("idEmployees", typeof(string));
            // In this table "number" is the employee number and the week number goes in "week",
            // while in selectedDevicesWeeks "number" is the week number.
            result.Columns.Add("number", typeof(int));
            result.Columns.Add("rhEmployeeNumber", typeof(string));

            result.Columns.Add("name", typeof(string));
            result.Columns.Add("depName", typeof(string));
            result.Columns.Add("week", typeof(int));

            //MONDAY
            result.Columns.Add("mondayDate", typeof(string));
            // The *Movs columns keep the rounded times as a List<DateTime>, so each new movement
            // can be appended and the day's minutes recomputed from the whole list. The *MovsStr,
            // *Total and *TotalStr columns are rebuilt from it on every update.
            result.Columns.Add("mondayMovs", typeof(List<DateTime>));
            result.Columns.Add("mondayMovsStr", typeof(string));
            result.Columns.Add("mondayTotal", typeof(int));
            result.Columns.Add("mondayTotalStr", typeof(string));

            //TUESDAY
            result.Columns.Add("tuesdayDate", typeof(string));
            result.Columns.Add("tuesdayMovs", typeof(List<DateTime>));
            result.Columns.Add("tuesdayMovsStr", typeof(string));
            result.Columns.Add("tuesdayTotal", typeof(int));
            result.Columns.Add("tuesdayTotalStr", typeof(string));

            //WEDNESDAY
            result.Columns.Add("wednesdayDate", typeof(string));
            result.Columns.Add("wednesdayMovs", typeof(List<DateTime>));
            result.Columns.Add("wednesdayMovsStr", typeof(string));
            result.Columns.Add("wednesdayTotal", typeof(int));
            result.Columns.Add("wednesdayTotalStr", typeof(string));

            //THURSDAY
            result.Columns.Add("thursdayDate", typeof(string));
            result.Columns.Add("thursdayMovs", typeof(List<DateTime>));
            result.Columns.Add("thursdayMovsStr", typeof(string));
            result.Columns.Add("thursdayTotal", typeof(int));
            result.Columns.Add("thursdayTotalStr", typeof(string));

            //FRIDAY
            result.Columns.Add("fridayDate", typeof(string));
            result.Columns.Add("fridayMovs", typeof(List<DateTime>));
            result.Columns.Add("fridayMovsStr", typeof(string));
            result.Columns.Add("fridayTotal", typeof(int));
            result.Columns.Add("fridayTotalStr", typeof(string));

            //SATURDAY
            result.Columns.Add("saturdayDate", typeof(string));
            result.Columns.Add("saturdayMovs", typeof(List<DateTime>));
            result.Columns.Add("saturdayMovsStr", typeof(string));
            result.Columns.Add("saturdayTotal", typeof(int));
            result.Columns.Add("saturdayTotalStr", typeof(string));

            //SUNDAY
            result.Columns.Add("sundayDate", typeof(string));
            result.Columns.Add("sundayMovs", typeof(List<DateTime>));
            result.Columns.Add("sundayMovsStr", typeof(string));
            result.Columns.Add("sundayTotal", typeof(int));
            result.Columns.Add("sundayTotalStr", typeof(string));

            //TOTAL
            result.Columns.Add("total", typeof(int));
            result.Columns.Add("totalStr", typeof(string));

            //WEEK

            selectedDevicesWeeks = new DataTable();
            // One row per device and week, with each day column holding that day's date as
            // yyyy-MM-dd if it lies in the searched range, or "" otherwise. "id" is the row's
            // insertion index, and the removal step at the end uses it to find rows to drop.
            selectedDevicesWeeks.Columns.Add("id", typeof(int));
            selectedDevicesWeeks.Columns.Add("idDevices", typeof(string));
            selectedDevicesWeeks.Columns.Add("name", typeof(string));
            selectedDevicesWeeks.Columns.Add("number", typeof(int));
            selectedDevicesWeeks.Columns.Add("monday", typeof(string));
            selectedDevicesWeeks.Columns.Add("tuesday", typeof(string));
            selectedDevicesWeeks.Columns.Add("wednesday", typeof(string));
            selectedDevicesWeeks.Columns.Add("thursday", typeof(string));
            selectedDevicesWeeks.Columns.Add("friday", typeof(string));
            selectedDevicesWeeks.Columns.Add("saturday", typeof(string));
            selectedDevicesWeeks.Columns.Add("sunday", typeof(string));

            // Visits every day of the range once per device. dt keeps the time of day of
            // searchStart, so the last day is included only while that time is not later than
            // searchStop. If searchStart is after searchStop, no week rows are made and the report
            // stays empty.
            foreach (var devices in selectedIdDevices)
                for (var dt = searchStart; dt <= searchStop; dt = dt.AddDays(1))
                {
                    // Finds the row for this device and this day's week number; all days with the
                    // same week number share one row.
                    var dcWeek = selectedDevicesWeeks.Select(string.Format("idDevices = '{0}' AND number = '{1}'", devices.Key, BusinessCalendarHelper.GetWeekCalc(dt)));

                    // For the first day seen for a device and week, a new row is added whose id is
                    // the current row count. That id stays unique because rows are removed only
                    // after this loop. The arguments follow the column order, so the date lands in
                    // the column for dt.DayOfWeek and the other day columns start as "".
                    if (dcWeek.Length == 0)
                    {
                        switch (dt.DayOfWeek)
                        {
                            case DayOfWeek.Sunday:
                                // Sunday is the last column, so its date is the last argument even
                                // though DayOfWeek.Sunday is the first enum value.
                                selectedDevicesWeeks.Rows.Add(selectedDevicesWeeks.Rows.Count, devices.Key, devices.Value, BusinessCalendarHelper.GetWeekCalc(dt), "", "", "", "", "", "", dt.ToString("yyyy-MM-dd"));
                                break;
                            case DayOfWeek.Monday:
                                selectedDevicesWeeks.Rows.Add(selectedDevicesWeeks.Rows.Count, devices.Key, devices.Value, BusinessCalendarHelper.GetWeekCalc(dt), dt.ToString("yyyy-MM-dd"), "", "", "", "", "", "");
                                break;
                            case DayOfWeek.Tuesday:
                                selectedDevicesWeeks.Rows.Add(selectedDevicesWeeks.Rows.Count, devices.Key, devices.Value, BusinessCalendarHelper.GetWeekCalc(dt), "", dt.ToString("yyyy-MM-dd"), "", "", "", "", "");
                                break;
                            case DayOfWeek.Wednesday:
                                selectedDevicesWeeks.Rows.Add(selectedDevicesWeeks.Rows.Count, devices.Key, devices.Value, BusinessCalendarHelper.GetWeekCalc(dt), "", "", dt.ToString("yyyy-MM-dd"), "", "", "", "");
                                break;
                            case DayOfWeek.Thursday:
                                selectedDevicesWeeks.Rows.Add(selectedDevicesWeeks.Rows.Count, devices.Key, devices.Value, BusinessCalendarHelper.GetWeekCalc(dt), "", "", "", dt.ToString("yyyy-MM-dd"), "", "", "");
                                break;
                            case DayOfWeek.Friday:
                                selectedDevicesWeeks.Rows.Add(selectedDevicesWeeks.Rows.Count, devices.Key, devices.Value, BusinessCalendarHelper.GetWeekCalc(dt), "", "", "", "", dt.ToString("yyyy-MM-dd"), "", "");
                                break;
                            case DayOfWeek.Saturday:
                                selectedDevicesWeeks.Rows.Add(selectedDevicesWeeks.Rows.Count, devices.Key, devices.Value, BusinessCalendarHelper.GetWeekCalc(dt), "", "", "", "", "", dt.ToString("yyyy-MM-dd"), "");
                                break;
                        }
                    }
                    else
                    {
                        // Later days of the same week only fill their own column on the row
                        // already found.
                        switch (dt.DayOfWeek)
                        {
                            case DayOfWeek.Sunday:
                                dcWeek[0]["sunday"] = dt.ToString("yyyy-MM-dd");
                                break;
                            case DayOfWeek.Monday:
                                dcWeek[0]["monday"] = dt.ToString("yyyy-MM-dd");
                                break;
                            case DayOfWeek.Tuesday:
                                dcWeek[0]["tuesday"] = dt.ToString("yyyy-MM-dd");
                                break;
                            case DayOfWeek.Wednesday:
                                dcWeek[0]["wednesday"] = dt.ToString("yyyy-MM-dd");
                                break;
                            case DayOfWeek.Thursday:
                                dcWeek[0]["thursday"] = dt.ToString("yyyy-MM-dd");
                                break;
                            case DayOfWeek.Friday:
                                dcWeek[0]["friday"] = dt.ToString("yyyy-MM-dd");
                                break;
                            case DayOfWeek.Saturday:
                                dcWeek[0]["saturday"] = dt.ToString("yyyy-MM-dd");
                                break;
                        }
                    }
                }


            // All work with the repository and the result rows runs inside this try. On an
            // exception the error is logged, and result is returned with the rows added so far,
            // while totalFinal holds the sum of the groups finished before the failure.
            try
            {
                totalFinal = 0;
                // Ids of week rows that got no movements are collected here and removed after the
                // loop, since removing rows from selectedDevicesWeeks while the foreach enumerates
                // it would throw.
                var removeId = new List<int>();

                var listIdEmployeesGuid = ParseGuidList(listIdEmployees);
                var listIdDevicesGuid = ParseGuidList(listIdDevices);

                // Without at least one valid employee GUID and one valid device GUID nothing is
                // queried. result keeps only its columns, and selectedDevicesWeeks keeps every
                // week row, because the removal step is never reached.
                if (listIdEmployeesGuid.Count == 0 || listIdDevicesGuid.Count == 0)
                {
                    return result;
                }

                // One query covers the whole range, and the per-week and per-department filtering
                // below works in memory on this list. A null answer becomes an empty list. Entries
                // with no movement or no employee are dropped, and so are those for which
                // DomainLogicHelper.IsWorkCodeMovement is true, with a null work code tested as
                // "0".
                var movementAggregateList = pLogic.MovementRepository.GetAggregateList(new MovementAggregateFilter
                {
                    EmployeeIds = listIdEmployeesGuid,
                    StartDate = searchStart,
                    EndDate = searchStop,
                    DeviceIds = listIdDevicesGuid
                })
                ?.Where(m => m.Movement != null && m.Employee != null && !DomainLogicHelper.IsWorkCodeMovement(m.Movement.WorkCode ?? "0"))
                .ToList() ?? new List<MovementAggregateDto>();

                // For each device/week row, every selected department forms its own group in
                // result: a header row, one row per employee and a closing "Total" row.
                foreach (DataRow drWeek in selectedDevicesWeeks.Rows)
                {
                    // Becomes true when any department has movements in this week; if it stays
                    // false, the week row is marked for removal.
                    bool hasMov = false;

                    foreach (string department in selectedDepartments)
                    {
                        // The window runs from the first to the last filled day of the row. Both
                        // values come back as midnight of their dates, because the columns hold
                        // date-only text.
                        var startWeek = GetWeekStartFromRow(drWeek);
                        var endWeek = GetWeekEndFromRow(drWeek);

                        // Year 2000 is the value both helpers return when no day column is filled,
                        // so a row in that state is skipped.
                        if (startWeek.Year != 2000)
                        {
                            // Moves the end to the last second of its day; for example, a last
                            // date of Sunday 00:00 becomes Sunday 23:59:59.
                            endWeek = endWeek.AddDays(1).AddSeconds(-1);

                            // The week row holds the key given in selectedIdDevices, compared to
                            // each movement's device as text, so both must have exactly the same
                            // form, case included.
                            var deviceIdStr = drWeek["idDevices"].ToString();

                            // Sorting by employee and then by date keeps every day's list in time
                            // order, which CalcNumberMinutes needs to pair a start with the right
                            // end.
                            var movements = movementAggregateList
                                .Where(m =>
                                    m.Department?.IdDepartment.ToString() == department &&
                                    m.Movement?.Device.ToString() == deviceIdStr &&
                                    m.Movement.Date > startWeek &&
                                    m.Movement.Date < endWeek
                                )
                                .OrderBy(m => m.Movement.IdEmployee)
                                .ThenBy(m => m.Movement.Date)
                                .ToList();

                            // A department with no movements in this window adds no rows at all,
                            // neither a header nor a total.
                            if (movements.Count > 0)
                            {
                                hasMov = true;

                                // The header row takes its device and department from the group's
                                // first movement. Both name and depName hold the department name,
                                // and its employee id is the text of Guid.Empty, so the employee
                                // lookup below matches it only for an employee whose id has that
                                // same text. Its time strings are "" rather than "00:00".
                                var first = movements[0];

                                result.Rows.Add(
                                    first.Movement?.Device.ToString() ?? "",
                                    first.Device?.Name ?? "",
                                    Guid.Empty.ToString(),
                                    0,
                                    "",
                                    first.Department?.Name ?? "",
                                    first.Department?.Name ?? "",
                                    Convert.ToInt32(drWeek["number"]),
                                    drWeek["monday"].ToString(),
                                    new List<DateTime>(),
                                    "",
                                    0,
                                    "",
                                    drWeek["tuesday"].ToString(),
                                    new List<DateTime>(),
                                    "",
                                    0,
                                    "",
                                    drWeek["wednesday"].ToString(),
                                    new List<DateTime>(),
                                    "",
                                    0,
                                    "",
                                    drWeek["thursday"].ToString(),
                                    new List<DateTime>(),
                                    "",
                                    0,
                                    "",
                                    drWeek["friday"].ToString(),
                                    new List<DateTime>(),
                                    "",
                                    0,
                                    "",
                                    drWeek["saturday"].ToString(),
                                    new List<DateTime>(),
                                    "",
                                    0,
                                    "",
                                    drWeek["sunday"].ToString(),
                                    new List<DateTime>(),
                                    "",
                                    0,
                                    "",
                                    0,
                                    "");

                                // Running minutes for this department group, used for the "Total"
                                // row and added to totalFinal. It changes by the same amounts as
                                // each employee row's total.
                                var total = 0;

                                foreach (var mov in movements)
                                {
                                    // This text is both written into a new row and used in the
                                    // lookup filter, so a new row is found again by the same
                                    // filter.
                                    var emp = mov.Movement.IdEmployee.ToString();

                                    // Employee rows are keyed by employee, week and device;
                                    // department is not part of the key.
                                    var existingRows = result.Select(string.Format("idEmployees = '{0}' AND week = '{1}' AND idDevices = '{2}'", emp, drWeek["number"], drWeek["idDevices"]));

                                    // The first movement of an employee in this week adds a row
                                    // with every day at 0 minutes and "00:00". The row is then
                                    // selected again, so the update below treats new and existing
                                    // rows the same way.
                                    if (existingRows != null && existingRows.Length == 0)
                                    {
                                        result.Rows.Add(
                                            drWeek["idDevices"].ToString(),
                                            drWeek["name"].ToString(),
                                            emp,
                                            mov.Employee?.Number ?? 0,
                                            mov.Employee?.RhEmployeeNumber ?? "",
                                            mov.Employee?.Name ?? "",
                                            mov.Department?.Name ?? "",
                                            Convert.ToInt32(drWeek["number"]),
                                            drWeek["monday"].ToString(),
                                            new List<DateTime>(),
                                            "",
                                            0,
                                            "00:00",
                                            drWeek["tuesday"].ToString(),
                                            new List<DateTime>(),
                                            "",
                                            0,
                                            "00:00",
                                            drWeek["wednesday"].ToString(),
                                            new List<DateTime>(),
                                            "",
                                            0,
                                            "00:00",
                                            drWeek["thursday"].ToString(),
                                            new List<DateTime>(),
                                            "",
                                            0,
                                            "00:00",
                                            drWeek["friday"].ToString(),
                                            new List<DateTime>(),
                                            "",
                                            0,
                                            "00:00",
                                            drWeek["saturday"].ToString(),
                                            new List<DateTime>(),
                                            "",
                                            0,
                                            "00:00",
                                            drWeek["sunday"].ToString(),
                                            new List<DateTime>(),
                                            "",
                                            0,
                                            "00:00",
                                            0,
                                            "00:00");
                                        existingRows = result.Select(string.Format("idEmployees = '{0}' AND week = '{1}' AND idDevices = '{2}'", emp, drWeek["number"], drWeek["idDevices"]));
                                    }

                                    // The update always works on the first matching row.
                                    if (existingRows != null && existingRows.Length > 0)
                                    {
                                        // Every day's list and minutes are read, though only the
                                        // day of this movement changes; all seven are written back
                                        // below.
                                        var mondayMovs = (List<DateTime>)existingRows[0]["mondayMovs"];
                                        var mondayTotal = Convert.ToInt32(existingRows[0]["mondayTotal"]);

                                        var tuesdayMovs = (List<DateTime>)existingRows[0]["tuesdayMovs"];
                                        var tuesdayTotal = Convert.ToInt32(existingRows[0]["tuesdayTotal"]);

                                        var wednesdayMovs = (List<DateTime>)existingRows[0]["wednesdayMovs"];
                                        var wednesdayTotal = Convert.ToInt32(existingRows[0]["wednesdayTotal"]);

                                        var thursdayMovs = (List<DateTime>)existingRows[0]["thursdayMovs"];
                                        var thursdayTotal = Convert.ToInt32(existingRows[0]["thursdayTotal"]);

                                        var fridayMovs = (List<DateTime>)existingRows[0]["fridayMovs"];
                                        var fridayTotal = Convert.ToInt32(existingRows[0]["fridayTotal"]);

                                        var saturdayMovs = (List<DateTime>)existingRows[0]["saturdayMovs"];
                                        var saturdayTotal = Convert.ToInt32(existingRows[0]["saturdayTotal"]);

                                        var sundayMovs = (List<DateTime>)existingRows[0]["sundayMovs"];
                                        var sundayTotal = Convert.ToInt32(existingRows[0]["sundayTotal"]);

                                        var totalAdd = Convert.ToInt32(existingRows[0]["total"]);

                                        // Rounds to the nearest half hour, ties going up, using
                                        // hour and minute only, so seconds are dropped. For
                                        // example, 08:14 becomes 08:00, both 08:15 and 08:44
                                        // become 08:30, and 08:45 becomes 09:00.
                                        var dtHourMin = mov.Movement.Date;

                                        var h = dtHourMin.Hour;
                                        var m = dtHourMin.Minute;
                                        if (m >= 45)
                                        {
                                            h += 1;
                                            m = 00;
                                        }
                                        else if (m >= 15)
                                        {
                                            m = 30;
                                        }
                                        else
                                        {
                                            m = 00;
                                        }

                                        // Building from Date with AddHours lets an hour of 24 roll
                                        // over, so 23:50 becomes 00:00 of the next day instead of
                                        // throwing.
                                        dtHourMin = dtHourMin.Date.AddHours(h).AddMinutes(m);

                                        // The day comes from the unrounded time, so the 23:50 case
                                        // above still goes into the list of its own day.
                                        switch (mov.Movement.Date.DayOfWeek)
                                        {
                                            // Appends the time, recomputes the day's minutes from
                                            // the whole list, and moves both the row total and the
                                            // group total by the change. For example, 08:00 and
                                            // 12:00 give 240; adding 13:00 leaves it unpaired and
                                            // still 240; adding 17:00 gives 480, so both totals
                                            // rise by 240.
                                            case DayOfWeek.Sunday:
                                                sundayMovs.Add(dtHourMin);
                                                var sundayTotalInt = CalcNumberMinutes(sundayMovs);
                                                totalAdd = totalAdd - sundayTotal + sundayTotalInt;
                                                total = total - sundayTotal + sundayTotalInt;
                                                sundayTotal = sundayTotalInt;
                                                break;

                                            case DayOfWeek.Monday:
                                                mondayMovs.Add(dtHourMin);
                                                var mondayTotalInt = CalcNumberMinutes(mondayMovs);
                                                totalAdd = totalAdd - mondayTotal + mondayTotalInt;
                                                total = total - mondayTotal + mondayTotalInt;
                                                mondayTotal = mondayTotalInt;
                                                break;

                                            case DayOfWeek.Tuesday:
                                                tuesdayMovs.Add(dtHourMin);
                                                var tuesdayTotalInt = CalcNumberMinutes(tuesdayMovs);
                                                totalAdd = totalAdd - tuesdayTotal + tuesdayTotalInt;
                                                total = total - tuesdayTotal + tuesdayTotalInt;
                                                tuesdayTotal = tuesdayTotalInt;
                                                break;

                                            case DayOfWeek.Wednesday:
                                                wednesdayMovs.Add(dtHourMin);
                                                var wednesdayTotalInt = CalcNumberMinutes(wednesdayMovs);
                                                totalAdd = totalAdd - wednesdayTotal + wednesdayTotalInt;
                                                total = total - wednesdayTotal + wednesdayTotalInt;
                                                wednesdayTotal = wednesdayTotalInt;
                                                break;

                                            case DayOfWeek.Thursday:
                                                thursdayMovs.Add(dtHourMin);
                                                var thursdayTotalInt = CalcNumberMinutes(thursdayMovs);
                                                totalAdd = totalAdd - thursdayTotal + thursdayTotalInt;
                                                total = total - thursdayTotal + thursdayTotalInt;
                                                thursdayTotal = thursdayTotalInt;
                                                break;

                                            case DayOfWeek.Friday:
                                                fridayMovs.Add(dtHourMin);
                                                var fridayTotalInt = CalcNumberMinutes(fridayMovs);
                                                totalAdd = totalAdd - fridayTotal + fridayTotalInt;
                                                total = total - fridayTotal + fridayTotalInt;
                                                fridayTotal = fridayTotalInt;
                                                break;

                                            case DayOfWeek.Saturday:
                                                saturdayMovs.Add(dtHourMin);
                                                var saturdayTotalInt = CalcNumberMinutes(saturdayMovs);
                                                totalAdd = totalAdd - saturdayTotal + saturdayTotalInt;
                                                total = total - saturdayTotal + saturdayTotalInt;
                                                saturdayTotal = saturdayTotalInt;
                                                break;
                                        }

                                        // Writes all days back, rebuilding each joined text and
                                        // each total formatted by
                                        // DateTimeHelper.TimeSpanToHourFormat.
                                        existingRows[0]["mondayMovs"] = mondayMovs;
                                        existingRows[0]["mondayMovsStr"] = ListDateTimeToString(mondayMovs);
                                        existingRows[0]["mondayTotal"] = mondayTotal;
                                        existingRows[0]["mondayTotalStr"] = DateTimeHelper.TimeSpanToHourFormat(TimeSpan.FromMinutes(mondayTotal));

                                        existingRows[0]["tuesdayMovs"] = tuesdayMovs;
                                        existingRows[0]["tuesdayMovsStr"] = ListDateTimeToString(tuesdayMovs);
                                        existingRows[0]["tuesdayTotal"] = tuesdayTotal;
                                        existingRows[0]["tuesdayTotalStr"] = DateTimeHelper.TimeSpanToHourFormat(TimeSpan.FromMinutes(tuesdayTotal));

                                        existingRows[0]["wednesdayMovs"] = wednesdayMovs;
                                        existingRows[0]["wednesdayMovsStr"] = ListDateTimeToString(wednesdayMovs);
                                        existingRows[0]["wednesdayTotal"] = wednesdayTotal;
                                        existingRows[0]["wednesdayTotalStr"] = DateTimeHelper.TimeSpanToHourFormat(TimeSpan.FromMinutes(wednesdayTotal));

                                        existingRows[0]["thursdayMovs"] = thursdayMovs;
                                        existingRows[0]["thursdayMovsStr"] = ListDateTimeToString(thursdayMovs);
                                        existingRows[0]["thursdayTotal"] = thursdayTotal;
                                        existingRows[0]["thursdayTotalStr"] = DateTimeHelper.TimeSpanToHourFormat(TimeSpan.FromMinutes(thursdayTotal));

                                        existingRows[0]["fridayMovs"] = fridayMovs;
                                        existingRows[0]["fridayMovsStr"] = ListDateTimeToString(fridayMovs);
                                        existingRows[0]["fridayTotal"] = fridayTotal;
                                        existingRows[0]["fridayTotalStr"] = DateTimeHelper.TimeSpanToHourFormat(TimeSpan.FromMinutes(fridayTotal));

                                        existingRows[0]["saturdayMovs"] = saturdayMovs;
                                        existingRows[0]["saturdayMovsStr"] = ListDateTimeToString(saturdayMovs);
                                        existingRows[0]["saturdayTotal"] = saturdayTotal;
                                        existingRows[0]["saturdayTotalStr"] = DateTimeHelper.TimeSpanToHourFormat(TimeSpan.FromMinutes(saturdayTotal));

                                        existingRows[0]["sundayMovs"] = sundayMovs;
                                        existingRows[0]["sundayMovsStr"] = ListDateTimeToString(sundayMovs);
                                        existingRows[0]["sundayTotal"] = sundayTotal;
                                        existingRows[0]["sundayTotalStr"] = DateTimeHelper.TimeSpanToHourFormat(TimeSpan.FromMinutes(sundayTotal));

                                        // The row total already includes this movement's change,
                                        // so it is stored as it is.
                                        existingRows[0]["total"] = totalAdd;
                                        existingRows[0]["totalStr"] = DateTimeHelper.TimeSpanToHourFormat(TimeSpan.FromMinutes(totalAdd));

                                    }
                                }
                                // Adds the group's minutes to the grand total once all its
                                // movements are done.
                                totalFinal = totalFinal + total;

                                // The closing row uses AppIdentifiers.Default1 as its employee id
                                // and "Total" as its name. Only its week total is filled; its day
                                // columns stay at 0 and "".
                                result.Rows.Add(
                                    first.Movement?.Device.ToString() ?? "",
                                    first.Device?.Name ?? "",
                                    AppIdentifiers.Default1.ToString(),
                                    0,
                                    "",
                                    "Total",
                                    first.Department?.Name ?? "",
                                    Convert.ToInt32(drWeek["number"]),
                                    drWeek["monday"].ToString(),
                                    new List<DateTime>(),
                                    "",
                                    0,
                                    "",
                                    drWeek["tuesday"].ToString(),
                                    new List<DateTime>(),
                                    "",
                                    0,
                                    "",
                                    drWeek["wednesday"].ToString(),
                                    new List<DateTime>(),
                                    "",
                                    0,
                                    "",
                                    drWeek["thursday"].ToString(),
                                    new List<DateTime>(),
                                    "",
                                    0,
                                    "",
                                    drWeek["friday"].ToString(),
                                    new List<DateTime>(),
                                    "",
                                    0,
                                    "",
                                    drWeek["saturday"].ToString(),
                                    new List<DateTime>(),
                                    "",
                                    0,
                                    "",
                                    drWeek["sunday"].ToString(),
                                    new List<DateTime>(),
                                    "",
                                    0,
                                    "",
                                    total,
                                    DateTimeHelper.TimeSpanToHourFormat(TimeSpan.FromMinutes(total)));
                            }
                        }
                    }

                    // The week row is marked only when none of the departments had movements in
                    // it.
                    if (!hasMov)
                        removeId.Add(Convert.ToInt32(drWeek["id"]));
                }

                foreach (int id in removeId)
                {
                    // The filter on the unique "id" finds the single row to drop.
                    DataRow[] dcWeek = selectedDevicesWeeks.Select(string.Format("id = {0}", id));
                    if (dcWeek != null && dcWeek.Length > 0)
                        selectedDevicesWeeks.Rows.Remove(dcWeek[0]);
                }
            }
            catch (Exception ex)
            {
                // The error is logged with an empty message and is not rethrown, and the method
                // goes on to return result as it stands.
                AppLog.Log.Error("", ex);
            }

            return result;
        }
        /// <summary>
        /// Joins the movement times of a day as "HH:mm" text, marking an odd count with "*".
        /// </summary>
        private static string ListDateTimeToString(List<DateTime> list)
        {
            var str = "";

            foreach (var dt in list)
            {
                // Joins the times in the order they were added; for example, 08:00, 12:00 and
                // 13:00 give "08:00 - 12:00 - 13:00", and an empty list gives "".
                str += str == "" ? dt.ToString("HH:mm") : " - " + dt.ToString("HH:mm");
            }

            // The star shows that the last time has no pair, so CalcNumberMinutes adds nothing for
            // it.
            if (list.Count % 2 != 0)
                str += "*";

            return str;
        }
        /// <summary>
        /// Adds the minutes between consecutive pairs of times, taking the first, third and so on
        /// as starts and the time after each as its end, and ignoring a last unpaired time. For
        /// example, 08:00, 12:00, 13:00 and 17:30 give 240 + 270 = 510. The list must be in time
        /// order.
        /// </summary>
        private static int CalcNumberMinutes(List<DateTime> list)
        {
            var acumulatedTime = new TimeSpan(0, 0, 0);
            // A year of 2000 means no start is open; the value is reset after each pair is closed.
            var inTime = new DateTime(2000, 1, 1);

            foreach (var dtTemp in list)
            {
                // The first time of a pair opens it, and the second closes it and adds the
                // difference.
                if (inTime.Year != 2000)
                {
                    acumulatedTime += (dtTemp - inTime);
                    inTime = new DateTime(2000, 1, 1);
                }
                else
                {
                    inTime = dtTemp;
                }
            }

            // Truncates to whole minutes; the rounded times built in ConsultData have no seconds,
            // so nothing is lost for them.
            return (int)acumulatedTime.TotalMinutes;
        }

        /// <summary>
        /// Turns text such as "'id1', id2" into GUIDs. Entries are split on commas with empty ones
        /// dropped, spaces and single quotes are trimmed from both ends, and an entry that does not
        /// parse as a GUID is skipped without error.
        /// </summary>
        private static List<Guid> ParseGuidList(string listString)
        {
            // Null, empty or blank input gives an empty list, which makes ConsultData return
            // before querying.
            if (string.IsNullOrWhiteSpace(listString))
            {
                return new List<Guid>();
            }

            return listString
                .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => x.Trim().Trim('\''))
                .Where(x => Guid.TryParse(x, out _))
                .Select(Guid.Parse)
                .ToList();
        }
        /// <summary>
        /// Return the work week start date
        /// </summary>
        /// <param name="drWeek"></param>
        /// <returns></returns>
        private static DateTime GetWeekStartFromRow(DataRow drWeek)
        {
            // This value is returned when every day column is empty, and ConsultData recognises it
            // by its year.
            DateTime weekStart = new DateTime(2000, 1, 1);

            // Takes the first filled column in Monday-to-Sunday order, parsing its date text into
            // midnight of that day.
            if (drWeek["monday"].ToString() != "")
            {
                weekStart = Convert.ToDateTime(drWeek["monday"].ToString());
            }
            else if (drWeek["tuesday"].ToString() != "")
            {
                weekStart = Convert.ToDateTime(drWeek["tuesday"].ToString());
            }
            else if (drWeek["wednesday"].ToString() != "")
            {
                weekStart = Convert.ToDateTime(drWeek["wednesday"].ToString());
            }
            else if (drWeek["thursday"].ToString() != "")
            {
                weekStart = Convert.ToDateTime(drWeek["thursday"].ToString());
            }
            else if (drWeek["friday"].ToString() != "")
            {
                weekStart = Convert.ToDateTime(drWeek["friday"].ToString());
            }
            else if (drWeek["saturday"].ToString() != "")
            {
                weekStart = Convert.ToDateTime(drWeek["saturday"].ToString());
            }
            else if (drWeek["sunday"].ToString() != "")
            {
                weekStart = Convert.ToDateTime(drWeek["sunday"].ToString());
            }

            return weekStart;
        }


        /// <summary>
        /// Return the work week end date
        /// </summary>
        /// <param name="drWeek"></param>
        /// <returns></returns>
        private static DateTime GetWeekEndFromRow(DataRow drWeek)
        {
            // This value is returned when no day column is filled.
            DateTime weekEnd = new DateTime(2000, 1, 1);

            // Each filled column overwrites the one before, so the last filled column in
            // Monday-to-Sunday order wins; for example, a row with only wednesday and thursday
            // filled ends on thursday's date.
            if (drWeek["monday"].ToString() != "")
            {
                weekEnd = Convert.ToDateTime(drWeek["monday"].ToString());
            }

            if (drWeek["tuesday"].ToString() != "")
            {
                weekEnd = Convert.ToDateTime(drWeek["tuesday"].ToString());
            }

            if (drWeek["wednesday"].ToString() != "")
            {
                weekEnd = Convert.ToDateTime(drWeek["wednesday"].ToString());
            }

            if (drWeek["thursday"].ToString() != "")
            {
                weekEnd = Convert.ToDateTime(drWeek["thursday"].ToString());
            }

            if (drWeek["friday"].ToString() != "")
            {
                weekEnd = Convert.ToDateTime(drWeek["friday"].ToString());
            }

            if (drWeek["saturday"].ToString() != "")
            {
                weekEnd = Convert.ToDateTime(drWeek["saturday"].ToString());
            }

            if (drWeek["sunday"].ToString() != "")
            {
                weekEnd = Convert.ToDateTime(drWeek["sunday"].ToString());
            }

            return weekEnd;
        }
    }
}
