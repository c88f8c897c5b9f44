/*
 * Builds a per-device attendance table by pairing each employee's consecutive movements on the
 * same day into entry/exit rows with the time between them. ConsultData fills both ref tables:
 * result gets one row per pair or per unpaired movement, and selectedDevices lists each device
 * that produced a row. For every device id it loads movement aggregates within the date range and
 * sorts them by employee number and time. It then walks them while holding the pending movement in
 * idEmployee, date and lastRecord. An exception is logged, and the rows built so far are kept.
 */
using System;
using System.Collections;
using System.Data;
using track.application.Helpers;
using track.application.Interfaces;
using track.infrastructure.logging;

namespace track.application.Reporting
{
    public class logicReportAccumulatedPerDevice
    {

        /// <summary>
        /// Both ref tables are replaced before any work, so callers get the schema even when
        /// nothing is found, and the returned table is the same object as result. Ids that are not
        /// valid GUIDs are skipped. A non-string element makes the foreach cast throw; the catch
        /// logs it, and the remaining devices are not processed.
        /// </summary>
        public static DataTable ConsultData(ILogicContext pLogic,ArrayList selectedIdDevices, DateTime searchStart, DateTime searchStop, ref DataTable result, ref DataTable selectedDevices)
        {
            // Rows are added positionally below, so the object arrays must follow this column
            // order.
            result = new DataTable();
            result.Columns.Add("idDevices", System.Type.GetType("System.String"));
            result.Columns.Add("deviceName", System.Type.GetType("System.String"));
            result.Columns.Add("idEmployee", System.Type.GetType("System.String"));
            result.Columns.Add("number", System.Type.GetType("System.Int32"));
            result.Columns.Add("name", System.Type.GetType("System.String"));
            result.Columns.Add("depName", System.Type.GetType("System.String"));
            result.Columns.Add("date", System.Type.GetType("System.String"));
            result.Columns.Add("weekDayName", System.Type.GetType("System.String"));
            result.Columns.Add("weekCalc", System.Type.GetType("System.Int32"));
            result.Columns.Add("movEntry1", System.Type.GetType("System.String"));
			result.Columns.Add("movExit1", System.Type.GetType("System.String"));
			result.Columns.Add("efectiveHours", System.Type.GetType("System.String"));
            result.Columns.Add("extraInfo", System.Type.GetType("System.String"));
            // efectiveMinutes holds the span's TotalMinutes as a number, while efectiveHours holds
            // the same span as hh:mm text.
            result.Columns.Add("efectiveMinutes", System.Type.GetType("System.Single"));

            // Each device that contributed rows is added once, because a Select filter on
            // idDevices is checked before each insert.
            selectedDevices = new DataTable();
            selectedDevices.Columns.Add("idDevices", System.Type.GetType("System.String"));
            selectedDevices.Columns.Add("name", System.Type.GetType("System.String"));
            try
            {
                // Load by Device
                foreach (string idDevice in selectedIdDevices)
                {
                    // Inicio o controles necesarios
                    if (Guid.TryParse(idDevice, out Guid ids))
                    { 
                        // One query is made per device within the search window, so pairing only
                        // sees movements returned for this device.
                        var results = pLogic.MovementRepository.GetAggregateList(
                                                                new track.application.Models.MovementAggregateFilter {
                                                                    DeviceIds  = new System.Collections.Generic.List<System.Guid> {ids},
                                                                    StartDate  = searchStart,
                                                                    EndDate    = searchStop
                                                                }
                        ); 

                        // Variables
                        string idEmployee="";
                        // An empty idEmployee means no movement is pending, and date and
                        // lastRecord describe the pending one. They are declared inside the device
                        // loop, so nothing pending carries over to the next device.
                        DateTime date=DateTime.Now;
                        track.application.Dtos.Aggregates.MovementAggregateDto lastRecord = null;

                        // Proceso los Resultados
                        foreach (track.application.Dtos.Aggregates.MovementAggregateDto row in results.OrderBy(r => r.Employee.Number).ThenBy(r => r.Movement.Date))
                        {
                            // Sorting by employee number and then movement time puts each
                            // employee's movements in time order, which the pairing relies on.
                            string Aux_idEmployee = row.Employee.IdEmployees.ToString();
                            DateTime Aux_date     = row.Movement.Date;
                            // A missing device or department yields an empty name. Employee is
                            // read without a check, so a row without one throws into the catch.
                            string Aux_deviceName = row.Device?.Name ?? "";
                            string Aux_number     = row.Employee.Number.ToString();
                            string Aux_name       = row.Employee.Name ?? "";
                            string Aux_depName    = row.Department?.Name ?? "";

                            // No movement is pending, so the current one becomes the entry that
                            // waits for its exit.
                            if (idEmployee == "")
                            {
                                date  = Aux_date;
                                idEmployee = Aux_idEmployee;
                                lastRecord = row;
                            }
                            else
                            {
                                // The same employee on the same calendar day closes the pair.
                                // Example: 08:00 then 12:15 give movEntry1 08:00, movExit1 12:15,
                                // efectiveHours 04:15 and efectiveMinutes 255.
                                if (Aux_idEmployee == idEmployee  && date.Date == Aux_date.Date)
                                {
                                    if (date.Date == Aux_date.Date)
                                    {
                                        // Rows are time-sorted within an employee and share a
                                        // date, so the span is between zero and under 24 hours and
                                        // fits hh:mm.
                                        TimeSpan ts = Aux_date - date;
                                        result.Rows.Add(new object[] { idDevice        , Aux_deviceName
                                                                     , Aux_idEmployee  , Aux_number
                                                                     , Aux_name        , Aux_depName
                                                                     , Aux_date.ToString("yyyy-MM-dd")
                                                                     , BusinessCalendarHelper.GetWeekDayName(Aux_date, 0)
                                                                     , BusinessCalendarHelper.GetWeekCalc(Aux_date)
                                                                     , date.ToString("HH:mm")
                                                                     , Aux_date.ToString("HH:mm")
                                                                     , ts.ToString(@"hh\:mm")
                                                                     , ""
                                                                     , ts.TotalMinutes });
                                        // Devices
                                        if (selectedDevices.Select(string.Format("idDevices = '{0}'", idDevice)).Length == 0)
                                        {
                                            selectedDevices.Rows.Add(new object[] { idDevice, Aux_deviceName });
                                        }
                                        // Clearing idEmployee ends the pair, so the next movement
                                        // opens a new entry instead of pairing with this exit.
                                        idEmployee = "";
                                    }
                                }
                                else
                                {
                                    // Cuando el dispositivo tiene solo 1 registro del empleado y al hacer el cambio no lo incluyo
                                    result.Rows.Add(new object[] { idDevice        , lastRecord.Device?.Name ?? ""
                                                                     , idEmployee      , lastRecord.Employee.Number.ToString()
                                                                     , lastRecord.Employee.Name ?? ""
                                                                     , lastRecord.Department?.Name ?? ""
                                                                     , date.ToString("yyyy-MM-dd")
                                                                     , BusinessCalendarHelper.GetWeekDayName(date, 0)
                                                                     , BusinessCalendarHelper.GetWeekCalc(date)
                                                                     , date.ToString("HH:mm")
                                                                     , ""
                                                                     , "00:00"
                                                                     , ""
                                                                     , 0 });
                                    // Devices
                                    if (selectedDevices.Select(string.Format("idDevices = '{0}'", idDevice)).Length == 0)
                                    {
                                        selectedDevices.Rows.Add(new object[] { idDevice, Aux_deviceName});
                                    } 
                                    
                                    // Se crea el Nuevo
                                    date = Aux_date;
                                    // The current movement becomes the new pending entry. Example:
                                    // 17:00 on one day then 08:00 the next give a lone 17:00 row
                                    // (blank exit, 00:00, 0 minutes), and 08:00 then waits for its
                                    // pair.
                                    idEmployee = Aux_idEmployee;
                                    lastRecord = row;
                                }
                            }
                        }

                        // Por si falto cuando el dispositivo tiene solo 1 registro del empleado y al hacer el cambio no lo incluyo
                        if (idEmployee != "" && lastRecord != null)
                        {
                            // A movement still pending after the device's last row is written as a
                            // lone entry so it is not lost. Example: 08:00, 12:00 and 13:00 give
                            // one paired row and one lone 13:00 row.
                            result.Rows.Add(new object[] { idDevice        , lastRecord.Device?.Name ?? ""
                                                                     , idEmployee      , lastRecord.Employee.Number.ToString()
                                                                     , lastRecord.Employee.Name ?? ""
                                                                     , lastRecord.Department?.Name ?? ""
                                                                     , date.ToString("yyyy-MM-dd")
                                                                     , BusinessCalendarHelper.GetWeekDayName(date, 0)
                                                                     , BusinessCalendarHelper.GetWeekCalc(date)
                                                                     , date.ToString("HH:mm")
                                                                     , ""
                                                                     , "00:00"
                                                                     , ""
                                                                     , 0 });
                            // Devices
                            if (selectedDevices.Select(string.Format("idDevices = '{0}'", idDevice)).Length == 0)
                            {
                                selectedDevices.Rows.Add(new object[] { idDevice, lastRecord.Device?.Name ?? ""});
                            }
                        }
                    }
                }

            }
            catch (Exception err)
            {
                // The error is logged with an empty message and not rethrown, and rows added
                // before the failure stay in both tables.
                AppLog.Log.Error("", err);               
            }

            // Return
            return result;
        }
    }
}
