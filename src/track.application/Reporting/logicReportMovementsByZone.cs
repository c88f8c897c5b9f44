/*
 * Builds a report of clock movements grouped by zone for a date range and fills two
 * caller-supplied tables: one row per movement in result and one row per zone that has movements
 * in selectedZones. It first loads time movements that carry coordinates. For each one still
 * lacking a zone it resolves a zone and writes the zones back to the database in one batch.
 * Resolved zones are also set on the loaded objects, which lets the second pass find movements
 * whose zone was only just worked out. That second pass walks the selected zone ids and copies the
 * matching movements out. Errors are logged and the partly filled table is returned.
 */
using track.application.Dtos;
using track.application.Dtos.Aggregates;
using track.application.Helpers;
using track.application.Interfaces;
using track.application.Models;
using track.infrastructure.logging;
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ClosedXML.Excel;

namespace track.application.Reporting
{
    public class logicReportMovementsByZone
    {
        /// <summary>
        /// Both ref tables are replaced with fresh ones, and the returned table is the same object
        /// as result. selectedIdZones must hold strings; any other element fails the cast in the
        /// loop and ends the run through the catch.
        /// </summary>
        public static DataTable ConsultData(ILogicContext pLogic, ArrayList selectedIdZones, DataTable dtZones, DateTime searchStart, DateTime searchStop, ref DataTable result, ref DataTable selectedZones)
        {
            result = new DataTable();
            result.Columns.Add("idZones", typeof(string));
            result.Columns.Add("movementName", typeof(string));
            result.Columns.Add("idEmployees", typeof(string));
            result.Columns.Add("number", typeof(string));
            result.Columns.Add("name", typeof(string));
            result.Columns.Add("department", typeof(string));
            result.Columns.Add("date", typeof(string));
            result.Columns.Add("zone", typeof(string));

            selectedZones = new DataTable();
            selectedZones.Columns.Add("idZones", typeof(string));
            selectedZones.Columns.Add("name", typeof(string));

            try
            {
                var aggregates = pLogic.MovementRepository.GetAggregateList(new MovementAggregateFilter
                {
                    StartDate = searchStart,
                    EndDate = searchStop,
                    OnlyTimeMovements = true,
                    OnlyWithCoordinates = true
                });

                List<MovementAggregateDto> withoutZone = aggregates?.Where(m => m.Movement != null && !m.Movement.IdZones.HasValue).ToList() ?? new List<MovementAggregateDto>();

                if (withoutZone.Count > 0)
                {
                    string sqlZones = "";
                    foreach (var aggregate in withoutZone)
                    {
                        var m = aggregate.Movement;
                        string idEmployee = m.IdEmployee.ToString();
                        string latitude = (m.Latitude?.ToString() ?? "");
                        string longitude = (m.Longitude?.ToString() ?? "");
                        // There are three outcomes. A Guid found in dtZones updates both the
                        // object and the database. A Guid not in dtZones leaves the movement
                        // untouched. Anything that is not a Guid writes the empty Guid to the
                        // database only, so the in-memory movement stays without a zone and is
                        // left out of this report.
                        string idZones = pLogic.Core.CheckActualEmployeeZone(idEmployee, latitude, longitude, false);
                        if (Guid.TryParse(idZones, out _))
                        {
                            DataRow[] drZones = dtZones.Select("idZones = '" + idZones + "'");
                            if (drZones != null && drZones.Length > 0)
                            {
                                m.IdZones = Guid.Parse(idZones);
                                sqlZones += string.Format("UPDATE Moviments SET idZones = '{0}' WHERE idMoviments = '{1}'; ", idZones, m.IdMoviments);
                            }
                        }
                        else
                        {
                            sqlZones += string.Format("UPDATE Moviments SET idZones = '{0}' WHERE idMoviments = '{1}'; ", Guid.Empty, m.IdMoviments);
                        }
                    }

                    // All updates go out in a single call, and only when at least one statement
                    // was built.
                    if (sqlZones != "")
                        pLogic.ExecuteCustom(sqlZones);
                }

                foreach (string idZones in selectedIdZones)
                {
                    DataRow[] zoneRow = dtZones.Select($"idZones = '{idZones}'");
                    if (zoneRow.Length == 0)
                        continue;
                    string zoneName = zoneRow[0]["name"].ToString();

                    // Matching compares the Guid's default string form, which is lower-case and
                    // hyphenated, with the selected id exactly as given, so ids in another case or
                    // format find no rows.
                    var rows = aggregates?.Where(m => m.Movement?.IdZones?.ToString() == idZones).ToList() ?? new List<MovementAggregateDto>();

                    // A zone with no movements is left out of selectedZones as well as result.
                    if (rows.Count == 0)
                        continue;

                    selectedZones.Rows.Add(idZones, zoneName);

                    foreach (var r in rows)
                    {
                        string movementName = r.MovimentType?.Name ?? "";
                        string idEmployee = r.Movement.IdEmployee.ToString();
                        string number = (r.Employee?.Number.ToString() ?? "");
                        string employeeName = (r.Employee?.Name ?? "");
                        string department = (r.Department?.Name ?? "");
                        result.Rows.Add(
                            idZones, movementName, idEmployee, number, employeeName, department, DateTimeHelper.DateTimeToString(r.Movement.Date), zoneName);
                    }
                }
            }
            catch (Exception exception)
            {
                AppLog.Log.Error("", exception);
            }

            return result;
        }
    }
}
