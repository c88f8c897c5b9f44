/*
 * Builds a per-zone report of time accumulated by employees from their movements in a date range.
 * ConsultData loads movements that have coordinates and names their zones from dtZones. For
 * movements without a zone it resolves one and writes it back to the database. It then keeps only
 * movements in the selected zones, filling the selectedZones and selectedEmployees tables as it
 * goes. The kept movements are sorted and walked once, and each run of one employee on one day in
 * one zone becomes a result row through AddResult. AddResult splits paired times into three daily
 * bands with AddTime.
 */
using ClosedXML.Excel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using track.application.Helpers;
using track.application.Interfaces;
using track.application.Logic;
using track.application.Models;
using track.infrastructure.logging;
using track.resources;

namespace track.application.Reporting
{
    /// <summary>
    /// Stateless: every member is static, and all working data lives in locals and in the ref
    /// tables passed in.
    /// </summary>
    public class logicReportAccumulatedPerZone
    {
        /// <summary>
        /// The three ref tables are replaced with new empty tables of fixed schema before any query
        /// runs, so callers always get the columns even when the try block fails. The return value
        /// is the same table that is assigned to result.
        /// </summary>
        public static DataTable ConsultData(ILogicContext pLogic, System.Collections.ArrayList selectedIdZones, DataTable dtZones, DateTime searchStart, DateTime searchStop, ref DataTable result, ref DataTable selectedZones, ref DataTable selectedEmployees)
        {
            // Column order here must match the positional object array built in AddResult, because
            // rows are added by position rather than by name.
            result = new DataTable();
            result.Columns.Add("idZones", typeof(string));
            result.Columns.Add("idEmployees", typeof(string));
            result.Columns.Add("zone", typeof(string));
            result.Columns.Add("number", typeof(string));
            result.Columns.Add("name", typeof(string));
            result.Columns.Add("depName", typeof(string));
            result.Columns.Add("date", typeof(string));
            result.Columns.Add("weekDayName", typeof(string));
            result.Columns.Add("weekCalc", typeof(int));
            result.Columns.Add("mov1", typeof(string));
            result.Columns.Add("mov2", typeof(string));
            result.Columns.Add("mov3", typeof(string));
            result.Columns.Add("mov4", typeof(string));
            result.Columns.Add("mov5", typeof(string));
            result.Columns.Add("mov6", typeof(string));
            result.Columns.Add("mov7", typeof(string));
            result.Columns.Add("mov8", typeof(string));
            result.Columns.Add("mov9", typeof(string));
            result.Columns.Add("mov10", typeof(string));
            result.Columns.Add("numberHoursNormal", typeof(string));
            result.Columns.Add("numberHours1718", typeof(string));
            result.Columns.Add("numberHoursAfter18", typeof(string));
            // The minute columns are numeric so callers can add them up; the matching hour columns
            // above are formatted "hh:mm" text of the same spans.
            result.Columns.Add("numberMinutesNormal", typeof(float));
            result.Columns.Add("numberMinutes1718", typeof(float));
            result.Columns.Add("numberMinutesAfter18", typeof(float));
            result.Columns.Add("rhEmployeeNumber", typeof(string));

            selectedZones = new DataTable();
            selectedZones.Columns.Add("idZones", typeof(string));
            selectedZones.Columns.Add("name", typeof(string));

            selectedEmployees = new DataTable();
            selectedEmployees.Columns.Add("idEmployees", typeof(string));
            selectedEmployees.Columns.Add("number", typeof(int));
            selectedEmployees.Columns.Add("name", typeof(string));
            selectedEmployees.Columns.Add("depName", typeof(string));
            selectedEmployees.Columns.Add("rhEmployeeNumber", typeof(string));

            try
            {
                // Only movements with coordinates are loaded, because a missing zone is later
                // resolved from latitude and longitude.
                var aggregates = pLogic.MovementRepository.GetAggregateList(new MovementAggregateFilter
                {
                    StartDate = searchStart,
                    EndDate = searchStop,
                    OnlyWithCoordinates = true
                });

                //mapear e setar zona
                var aggregatesMapping = new List<(track.application.Dtos.Aggregates.MovementAggregateDto agg, string z)>();
                // Each movement is paired with a zone name. The name stays an empty string when
                // the movement has no zone id or when its id has no row in dtZones.
                foreach (var agg in aggregates)
                {
                    var zoneName = "";

                    if (agg.Movement.IdZones != null && agg.Movement.IdZones != Guid.Empty)
                    {
                        var rows = dtZones.Select($@"idZones = '{agg.Movement.IdZones}'");
                        if (rows != null && rows.Length > 0)
                            zoneName = rows[0]["name"].ToString();
                    }

                    aggregatesMapping.Add((agg, zoneName));
                }

                // Movements whose zone is null or Guid.Empty are resolved one by one, and the
                // database updates are collected into one SQL batch.
                var noIdZones = aggregatesMapping.Where(x => x.agg.Movement.IdZones == null || x.agg.Movement.IdZones == Guid.Empty).ToList();
                if (noIdZones.Any())
                {
                    var updateSql = "";
                    foreach (var item in noIdZones)
                    {
                        //consulta e define IdZone
                        var movement = item.agg;

                        // The zone is looked up by employee and position, with missing coordinates
                        // passed as empty strings. The method returns a string, and only text that
                        // parses as a Guid counts as a found zone.
                        var selectZones = pLogic.Core.CheckActualEmployeeZone(movement.Employee.IdEmployees.ToString(), movement.Movement.Latitude?.ToString() ?? "", movement.Movement.Longitude?.ToString() ?? "", false);

                        if (Guid.TryParse(selectZones, out var idZone))
                        {
                            movement.Movement.IdZones = idZone;

                            var rows = dtZones.Select($"idZones = '{ selectZones }'");
                            if (rows != null && rows.Length > 0)
                            {
                                // The resolved movement and its zone name are written back into
                                // aggregatesMapping by movement id, so the zone filter below sees
                                // the new zone and name.
                                var index = aggregatesMapping.FindIndex(x => x.agg.Movement.IdMoviments == movement.Movement.IdMoviments);
                                aggregatesMapping[index] = (movement, rows[0]["name"].ToString());

                                // The update is queued only when the resolved zone exists in
                                // dtZones. If a Guid parses but has no row there, the id is set on
                                // the movement but no update is queued and the name stays empty.
                                updateSql += $"UPDATE Moviments SET idZones = '{selectZones}' WHERE idMoviments = '{movement.Movement.IdMoviments}'; ";
                            }
                        }
                        else
                        {
                            // When no zone is found, Guid.Empty is stored both in memory and in
                            // the database.
                            movement.Movement.IdZones = Guid.Empty;
                            updateSql += $"UPDATE Moviments SET idZones = '{Guid.Empty}' WHERE idMoviments = '{movement.Movement.IdMoviments}'; ";
                        }
                    }

                    // All queued updates go out in a single ExecuteCustom call, which is skipped
                    // when nothing was queued.
                    if (updateSql != "")
                        pLogic.ExecuteCustom(updateSql);
                }

                var aggregatesFiltered = new List<(track.application.Dtos.Aggregates.MovementAggregateDto agg, string z)>();
                // Each element of selectedIdZones is cast to string. A non-string element throws,
                // ends in the catch block and leaves the result partly filled.
                foreach (var idZones in selectedIdZones)
                {
                    var idZone = (string)idZones;
                    var z = dtZones.Select($"idZones = '{idZone}'");
                    if (z.Length > 0)
                    {
                        var zoneName = z[0]["name"].ToString();
                        // Matching compares Guid.ToString(), which gives lowercase hyphenated
                        // text, so the selected ids must be in that same form to match.
                        var filter = aggregatesMapping.Where(x => x.agg.Movement.IdZones?.ToString() == idZone).ToList();

                        if (filter.Any())
                        {
                            // A zone row is added only when at least one movement falls in it.
                            // Selected zones that are missing from dtZones are skipped entirely.
                            selectedZones.Rows.Add(new object[] { idZone, zoneName });

                            //não repetir funcionários
                            var hashEmpl = new HashSet<string>();

                            // hashEmpl is recreated for each zone, so an employee appears once per
                            // zone. The same employee can appear again under another selected
                            // zone.
                            foreach (var item in filter)
                            {
                                var agg = item.agg;
                                var idEmployees = agg.Employee.IdEmployees.ToString();

                                if (!hashEmpl.Contains(idEmployees))
                                {
                                    hashEmpl.Add(idEmployees);
                                    selectedEmployees.Rows.Add(new object[] { idEmployees, agg.Employee.Number, agg.Employee.Name ?? "", agg.Department?.Name ?? "", agg.Employee.RhEmployeeNumber ?? "" });
                                }

                                // Every movement is kept, not just the first per employee, with
                                // the selected zone's name attached.
                                aggregatesFiltered.Add((agg, zoneName));
                            }
                        }
                    }
                }

                if (aggregatesFiltered.Any())
                {
                    // Sorting by employee number and then by time puts each employee's movements
                    // for a day next to each other. The walk below relies on this, because it
                    // closes a group whenever the employee, the day or the zone changes from one
                    // item to the next.
                    var orderedAggregates = aggregatesFiltered.OrderBy(x => x.agg.Employee.Number).ThenBy(x => x.agg.Movement.Date).ToList();

                    // These hold the group currently being built. An empty actualIdEmployee marks
                    // that no group has started yet.
                    string actualIdEmployee = "";
                    string actualIdZone = "";
                    DateTime actualEmployeeDateTime = DateTime.Now;

                    (track.application.Dtos.Aggregates.MovementAggregateDto agg, string z) actualMovementZone = (null, "");
                    var countMovements = 0;

                    // The DateTime.Now values are only placeholders. AddResult reads just the
                    // first count slots, so values left over from an earlier group are ignored.
                    DateTime mov1 = DateTime.Now;
                    DateTime mov2 = DateTime.Now;
                    DateTime mov3 = DateTime.Now;
                    DateTime mov4 = DateTime.Now;
                    DateTime mov5 = DateTime.Now;
                    DateTime mov6 = DateTime.Now;
                    DateTime mov7 = DateTime.Now;
                    DateTime mov8 = DateTime.Now;
                    DateTime mov9 = DateTime.Now;
                    DateTime mov10 = DateTime.Now;

                    foreach (var item in orderedAggregates)
                    {
                        var agg = item.agg;
                        var zoneName = item.z;

                        var idEmployees = agg.Employee.IdEmployees.ToString();
                        var dtMovement = agg.Movement.Date;

                        var idZones = agg.Movement.IdZones?.ToString() ?? "";

                        // The first movement opens the first group as slot 1, with count 1.
                        if (actualIdEmployee == "")
                        {
                            actualEmployeeDateTime = dtMovement;
                            actualIdEmployee = idEmployees;
                            actualIdZone = idZones;

                            actualMovementZone = (agg, zoneName);

                            mov1 = dtMovement;
                            countMovements++;

                            continue;
                        }

                        //sempre a mesma matrícula no mesmo dia
                        if (idEmployees == actualIdEmployee && actualEmployeeDateTime.Date == dtMovement.Date)
                        {
                            //validar se zona é diferente
                            if (actualIdZone == idZones)
                            {
                                // countMovements is the number of times already stored, so it
                                // selects the next free slot. For example, with count 2 the third
                                // time goes into mov3. From the eleventh movement on no slot is
                                // written, but the count keeps growing.
                                switch (countMovements)
                                {
                                    case 0:
                                        mov1 = dtMovement;
                                        break;
                                    case 1:
                                        mov2 = dtMovement;
                                        break;
                                    case 2:
                                        mov3 = dtMovement;
                                        break;
                                    case 3:
                                        mov4 = dtMovement;
                                        break;
                                    case 4:
                                        mov5 = dtMovement;
                                        break;
                                    case 5:
                                        mov6 = dtMovement;
                                        break;
                                    case 6:
                                        mov7 = dtMovement;
                                        break;
                                    case 7:
                                        mov8 = dtMovement;
                                        break;
                                    case 8:
                                        mov9 = dtMovement;
                                        break;
                                    case 9:
                                        mov10 = dtMovement;
                                        break;
                                }

                                countMovements++;
                                continue;
                            }

                            //se mudou zona, adiciona resultado tabela
                            AddResult(mov1, mov2, mov3, mov4, mov5, mov6, mov7, mov8, mov9, mov10, countMovements, actualMovementZone.agg, actualMovementZone.z, ref result);

                            // After the finished group is written, the current movement starts a
                            // new group as its first time, so the count restarts at 1, not 0.
                            actualEmployeeDateTime = dtMovement;
                            actualIdEmployee = idEmployees;
                            actualIdZone = idZones;

                            actualMovementZone = (agg, zoneName);

                            mov1 = dtMovement;
                            countMovements = 1;

                            continue;
                        }

                        //se mudou matrícula ou mudou o dia, adiciona resultado tabela
                        AddResult(mov1, mov2, mov3, mov4, mov5, mov6, mov7, mov8, mov9, mov10, countMovements, actualMovementZone.agg, actualMovementZone.z, ref result);

                        // Reached when the employee or the calendar day changes. The same
                        // flush-and-restart as for a zone change applies.
                        actualEmployeeDateTime = dtMovement;
                        actualIdEmployee = idEmployees;
                        actualIdZone = idZones;

                        actualMovementZone = (agg, zoneName);

                        mov1 = dtMovement;
                        countMovements = 1;
                    }

                    // The last group is never closed inside the loop, so it is written here once
                    // the walk ends.
                    if (actualIdEmployee != "")
                    {
                        //anda o restante
                        AddResult(mov1, mov2, mov3, mov4, mov5, mov6, mov7, mov8, mov9, mov10, countMovements, actualMovementZone.agg, actualMovementZone.z, ref result);
                    }
                }
            }
            catch (Exception Ex)
            {
                // Any failure is only logged, and the method still returns whatever rows were
                // added before it.
                AppLog.Log.Error("", Ex);
            }

            return result;
        }

        /// <summary>
        /// Turns one group into a result row. Times are paired as first–second, third–fourth and so
        /// on, and each pair's span is split across three bands, all on mov1's calendar day.
        /// </summary>
        private static void AddResult(DateTime mov1, DateTime mov2, DateTime mov3, DateTime mov4, DateTime mov5, DateTime mov6, DateTime mov7, DateTime mov8, DateTime mov9, DateTime mov10, int count, track.application.Dtos.Aggregates.MovementAggregateDto movement, string zoneName, ref DataTable result)
        {
            TimeSpan tsTimeNormal = new TimeSpan(0, 0, 0);
            TimeSpan tsTime1718 = new TimeSpan(0, 0, 0);
            TimeSpan tsTimeAfter18 = new TimeSpan(0, 0, 0);

            // The bands are 08:00–17:00, 17:00–18:00 and 18:00–midnight. Time before 08:00 falls
            // in no band and is not counted.
            var dtMin = mov1.Date.AddHours(8);
            var dtMax17 = mov1.Date.AddHours(17);
            var dtMin17 = mov1.Date.AddHours(17);
            var dtMax18 = mov1.Date.AddHours(18);
            var dtMin18 = mov1.Date.AddHours(18);
            var dtMax = mov1.Date.AddDays(1);

            // count > 1 means the second time of the pair exists. An unpaired last time adds
            // nothing: with count 5, only pairs (1,2) and (3,4) are summed, and mov5 is only
            // displayed.
            if (count > 1)
            {
                // For example, mov1 16:30 and mov2 18:45 give 30 minutes normal (16:30–17:00), 60
                // minutes in 17–18, and 45 minutes after 18 (18:00–18:45).
                tsTimeNormal = tsTimeNormal.Add(AddTime(mov1, mov2, dtMin, dtMax17));
                tsTime1718 = tsTime1718.Add(AddTime(mov1, mov2, dtMin17, dtMax18));
                tsTimeAfter18 = tsTimeAfter18.Add(AddTime(mov1, mov2, dtMin18, dtMax));
            }

            if (count > 3)
            {
                tsTimeNormal = tsTimeNormal.Add(AddTime(mov3, mov4, dtMin, dtMax17));
                tsTime1718 = tsTime1718.Add(AddTime(mov3, mov4, dtMin17, dtMax18));
                tsTimeAfter18 = tsTimeAfter18.Add(AddTime(mov3, mov4, dtMin18, dtMax));
            }

            if (count > 5)
            {
                tsTimeNormal = tsTimeNormal.Add(AddTime(mov5, mov6, dtMin, dtMax17));
                tsTime1718 = tsTime1718.Add(AddTime(mov5, mov6, dtMin17, dtMax18));
                tsTimeAfter18 = tsTimeAfter18.Add(AddTime(mov5, mov6, dtMin18, dtMax));
            }

            if (count > 7)
            {
                tsTimeNormal = tsTimeNormal.Add(AddTime(mov7, mov8, dtMin, dtMax17));
                tsTime1718 = tsTime1718.Add(AddTime(mov7, mov8, dtMin17, dtMax18));
                tsTimeAfter18 = tsTimeAfter18.Add(AddTime(mov7, mov8, dtMin18, dtMax));
            }

            if (count > 9)
            {
                tsTimeNormal = tsTimeNormal.Add(AddTime(mov9, mov10, dtMin, dtMax17));
                tsTime1718 = tsTime1718.Add(AddTime(mov9, mov10, dtMin17, dtMax18));
                tsTimeAfter18 = tsTimeAfter18.Add(AddTime(mov9, mov10, dtMin18, dtMax));
            }

            // Values must follow the column order set up in ConsultData. weekCalc is the only int
            // column, and the three TotalMinutes values fill the float columns.
            result.Rows.Add(new object[] {
                movement.Movement.IdZones?.ToString() ?? "",
                movement.Employee.IdEmployees.ToString(),
                zoneName,
                movement.Employee.Number.ToString(),
                movement.Employee.Name ?? "",
                movement.Department?.Name ?? "",
                mov1.ToString("yyyy-MM-dd"),
                BusinessCalendarHelper.GetWeekDayName( mov1, default),
                BusinessCalendarHelper.GetWeekCalc( mov1),
                count > 0 ? mov1.ToString("HH:mm") : "",
                count > 1 ? mov2.ToString("HH:mm") : "",
                count > 2 ? mov3.ToString("HH:mm") : "",
                count > 3 ? mov4.ToString("HH:mm") : "",
                count > 4 ? mov5.ToString("HH:mm") : "",
                count > 5 ? mov6.ToString("HH:mm") : "",
                count > 6 ? mov7.ToString("HH:mm") : "",
                count > 7 ? mov8.ToString("HH:mm") : "",
                count > 8 ? mov9.ToString("HH:mm") : "",
                count > 9 ? mov10.ToString("HH:mm") : "",
                tsTimeNormal.ToString(@"hh\:mm"),
                tsTime1718.ToString(@"hh\:mm"),
                tsTimeAfter18.ToString(@"hh\:mm"),
                tsTimeNormal.TotalMinutes,
                tsTime1718.TotalMinutes,
                tsTimeAfter18.TotalMinutes,
                movement.Employee.RhEmployeeNumber ?? ""
            });
        }

        /// <summary>
        /// Returns how much of the span from start to end lies inside the band from dateMin to
        /// dateMax.
        /// </summary>
        private static TimeSpan AddTime(DateTime dateToCheckStart, DateTime dateToCheckEnd, DateTime dateMin, DateTime dateMax)
        {
            // Both ends are clamped into the band, so a pair lying wholly outside it gives zero.
            // For example, 07:00–07:45 against the 08:00–17:00 band becomes 08:00–08:00.
            if (dateToCheckStart < dateMin)
                dateToCheckStart = dateMin;

            if (dateToCheckEnd < dateMin)
                dateToCheckEnd = dateMin;

            if (dateToCheckStart > dateMax)
                dateToCheckStart = dateMax;

            if (dateToCheckEnd > dateMax)
                dateToCheckEnd = dateMax;

            // Within a group the times are in ascending order, so start never comes after end and
            // the result is zero or positive.
            return dateToCheckEnd - dateToCheckStart;
        }
    }
}
