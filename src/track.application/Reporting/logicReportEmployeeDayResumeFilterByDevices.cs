/*
 * Builds a day-by-day report of each selected employee's time-clock movements, taken from one
 * query filtered by device and date range and returned in ascending order. For each employee, the
 * movements in each one-day window from the search start are paired into entries and exits. The
 * paired intervals add up to the day's effective time, and every movement becomes a time string.
 * An entry left open at the end of a day can be closed by the first movement of the next day if
 * that movement is an exit. The day rows go into a display table and a matching export table with
 * Portuguese headers. After all rows exist, both tables get one movement column per position, up
 * to the longest day. A third table lists each employee who had movements.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Collections.Generic;

using track.application.Helpers;
using track.application.Models;
using track.application.Interfaces;

namespace track.application.Reporting
{
    public class logicReportEmployeeDayResumeFilterByDevices
    {
        /// <summary>
        /// The display table is both returned and assigned through the ref parameter; the same
        /// holds for the employee and export tables.
        /// </summary>
        public static DataTable ConsultData(
            ILogicContext pLogic,
            ArrayList selectedIdEmployees,
            string listIdEmployees,
            string listIdDevices,
            DateTime searchStart,
            DateTime searchStop,
            ref DataTable result,
            ref DataTable selectedEmployees,
            ref DataTable export)
        {
            // Each ArrayList entry is converted with ToString and Guid.Parse; this runs before the
            // try block, so an entry that fails to parse throws to the caller.
            List<Guid> employeeIds = selectedIdEmployees.Cast<object>().Select(x => Guid.Parse(x.ToString())).ToList();

            // The guid column is a key created per row that links the row to its movement strings
            // in allDades.
            result = new DataTable();
            result.Columns.Add("guid", typeof(string));
            result.Columns.Add("idEmployees", typeof(string));
            result.Columns.Add("number", typeof(int));
            result.Columns.Add("rhEmployeeNumber", typeof(string));
            result.Columns.Add("name", typeof(string));
            result.Columns.Add("depName", typeof(string));
            result.Columns.Add("date", typeof(string));
            result.Columns.Add("weekDayName", typeof(string));
            result.Columns.Add("weekCalc", typeof(int));
            result.Columns.Add("efectiveHours", typeof(string));
            result.Columns.Add("HoursEfectiveWork", typeof(float));

            // Export rows are added in the same order as result rows, and the final fill step
            // depends on row x being the same day in both tables.
            export = new DataTable();
            export.Columns.Add("Número", typeof(int));
            export.Columns.Add("Número ERP", typeof(string));
            export.Columns.Add("Nome", typeof(string));
            export.Columns.Add("Departamento", typeof(string));
            export.Columns.Add("Data", typeof(string));
            export.Columns.Add("Dia da semana", typeof(string));
            export.Columns.Add("Semana", typeof(int));
            export.Columns.Add("Horas efetivas", typeof(string));

            // Maps each row's guid to that day's movement time strings in order; blank strings
            // mark a missing entry or exit.
            Dictionary<string, List<string>> allDades = new Dictionary<string, List<string>>();

            selectedEmployees = new DataTable();
            selectedEmployees.Columns.Add("idEmployees", typeof(string));
            selectedEmployees.Columns.Add("number", typeof(int));
            selectedEmployees.Columns.Add("name", typeof(string));
            selectedEmployees.Columns.Add("depName", typeof(string));
            selectedEmployees.Columns.Add("rhEmployeeNumber", typeof(string));

            try
            {
                List<Guid> deviceIds = new List<Guid>();
                // A null or empty device list leaves an empty list; otherwise quotes are removed
                // and each part is parsed, and a bad id throws into the catch below.
                if (!string.IsNullOrEmpty(listIdDevices))
                {
                    deviceIds = listIdDevices.Split(new char[] { ',' })
                        .Select(x => Guid.Parse(x.Replace("'", ""))).ToList();
                }

                // ========== CONSULTA OTIMIZADA VIA AGGREGATE LIST ==========
                var aggregateFilter = new MovementAggregateFilter
                {
                    EmployeeIds = employeeIds,
                    DeviceIds = deviceIds,
                    StartDate = searchStart,
                    EndDate = searchStop,
                    OnlyTimeMovements = true,
                    Order = "ASC"
                };
                // One query covers all employees and devices, and the movements are filtered per
                // employee in memory.
                var allMovements = pLogic.MovementRepository.GetAggregateList(aggregateFilter);

                // Tracks the longest movement list of any row, which sets how many movement
                // columns are added at the end.
                int totalMovementesCol = 0;
                foreach (var idEmployee in employeeIds)
                {
                    // Each employee's scan restarts at the search start, so the day windows are
                    // 24-hour spans anchored at that time of day.
                    DateTime start = searchStart;
                    DateTime end = searchStop;

                    // Filtrar movimentos do funcionário em memória
                    var employeeMovements = allMovements
                        .Where(x => x.Employee.IdEmployees == idEmployee)
                        .ToList();

                    if (employeeMovements.Any())
                    {
                        // Copiar para lista local para manipulação (RemoveAt, etc.)
                        List<Dtos.Aggregates.MovementAggregateDto> listMovements = employeeMovements.ToList();

                        if (listMovements != null && listMovements.Count > 0)
                        {
                            // Guardar uma linha por id funcionário para exibir no datagrid superior.
                            string idEmployeeStr = listMovements[0].Employee.IdEmployees.ToString();
                            // The first movement provides the employee details that are repeated
                            // on all of that employee's rows.
                            int numberStr = listMovements[0].Employee.Number;
                            string nameStr = listMovements[0].Employee.Name;
                            string depNameStr = listMovements[0].Department?.Name ?? "";
                            string rhEmployeeNumberStr = listMovements[0].Employee.RhEmployeeNumber;

                            // One row per employee who has movements in the range; employees
                            // without movements get no row here or in the other tables.
                            selectedEmployees.Rows.Add(idEmployeeStr, numberStr, nameStr, depNameStr, rhEmployeeNumberStr);

                            // Loop sobre períodos por dia (filtragem em memória)
                            while (start < end)
                            {
                                // Only movements strictly after the window start and strictly
                                // before the start plus one day fall in this window.
                                var dayMovements = listMovements
                                    .Where(x => x.Movement.Date > start && x.Movement.Date < start.AddDays(1))
                                    .OrderBy(x => x.Movement.Date)
                                    .ToList();

                                if (dayMovements.Count > 0)
                                {
                                    string guid = Guid.NewGuid().ToString();
                                    // Pairing state: 0 means an entry is expected next and 1 means
                                    // an exit is expected.
                                    int sequenceMovimentation = 0;
                                    List<string> fieldsColumn = new List<string>();
                                    TimeSpan totalTime = new TimeSpan();
                                    // The default DateTime stands for "no open entry", and only
                                    // exits that close a real entry add to totalTime.
                                    DateTime dateEntrada = new DateTime();

                                    // For example, entries at 08:00 and 13:00 with exits at 12:00
                                    // and 17:30 give the fields 08:00, 12:00, 13:00 and 17:30 and
                                    // a total of 08:30.
                                    foreach (var mov in dayMovements)
                                    {
                                        DateTime date = mov.Movement.Date;
                                        string movMovimentType = mov.Movement.MovimentType.ToString();

                                        if (sequenceMovimentation % 2 == 0) // PAR -> Entrada
                                        {
                                            if (DomainLogicHelper.IsEntryMovement(movMovimentType, false))
                                            {
                                                dateEntrada = date;
                                                fieldsColumn.Add(date.ToString("HH:mm"));
                                                sequenceMovimentation = 1;
                                            }
                                            else if (DomainLogicHelper.IsExitMovement(movMovimentType, false))
                                            {
                                                // An exit with no entry before it adds a blank
                                                // placeholder and then its time, for example "" and
                                                // "08:05", and nothing is added to the total.
                                                dateEntrada = new DateTime();
                                                fieldsColumn.Add("");
                                                fieldsColumn.Add(date.ToString("HH:mm"));
                                                sequenceMovimentation = 0;
                                            }
                                        }
                                        else // IMPAR -> Saída
                                        {
                                            if (DomainLogicHelper.IsEntryMovement(movMovimentType, false))
                                            {
                                                // An entry while an exit is expected adds a blank
                                                // for the missing exit and then its own time, and
                                                // the state stays at 1. Its time is not kept as the
                                                // open entry, so the exit that follows adds nothing
                                                // to totalTime.
                                                dateEntrada = new DateTime();
                                                fieldsColumn.Add("");
                                                fieldsColumn.Add(date.ToString("HH:mm"));
                                                sequenceMovimentation = 1;
                                            }
                                            else if (DomainLogicHelper.IsExitMovement(movMovimentType, false))
                                            {
                                                // An interval is added only when a real entry is
                                                // still open.
                                                if (dateEntrada != new DateTime())
                                                {
                                                    totalTime = totalTime + (date - dateEntrada);
                                                }
                                                fieldsColumn.Add(date.ToString("HH:mm"));
                                                sequenceMovimentation = 0;
                                            }
                                        }

                                        // Movements used for a day are removed from the employee's
                                        // working list; a movement of neither type is removed as
                                        // well, and it adds no field and leaves the state as it
                                        // is.
                                        listMovements.Remove(mov);
                                    }

                                    // Se entrou mas não saiu, buscar saída no próximo dia
                                    if (sequenceMovimentation == 1)
                                    {
                                        // An entry left open looks at the next window, from one to
                                        // two days after the start, with both ends exclusive.
                                        var nextDayMovements = listMovements
                                            .Where(x => x.Movement.Date > start.AddDays(1) && x.Movement.Date < start.AddDays(2))
                                            .OrderBy(x => x.Movement.Date)
                                            .ToList();

                                        if (nextDayMovements.Count > 0)
                                        {
                                            var firstEntrada = nextDayMovements[0];
                                            // Only a first next-day movement that is an exit
                                            // closes the entry; otherwise the day ends with the
                                            // entry still open.
                                            if (DomainLogicHelper.IsExitMovement(firstEntrada.Movement.MovimentType.ToString(), false))
                                            {
                                                DateTime date = firstEntrada.Movement.Date;
                                                if (dateEntrada != new DateTime())
                                                {
                                                    totalTime = totalTime + (date - dateEntrada);
                                                }
                                                // The asterisk marks an exit taken from the next
                                                // day; removing it keeps that day from starting its
                                                // pairing with it.
                                                fieldsColumn.Add(date.ToString("HH:mm") + "*");
                                                listMovements.Remove(firstEntrada);
                                            }
                                        }
                                    }

                                    if (fieldsColumn.Count > totalMovementesCol)
                                    {
                                        totalMovementesCol = fieldsColumn.Count;
                                    }

                                    allDades.Add(guid, fieldsColumn);
                                    // The "hh\:mm" format shows only the hours component of the
                                    // TimeSpan, so a total of 25:30 would print as 01:30.
                                    export.Rows.Add(numberStr, rhEmployeeNumberStr, nameStr, depNameStr,
                                        DateTimeHelper.DateTimeToStringToShowToUser(start),
                                        BusinessCalendarHelper.GetWeekDayName(start, 0),
                                        BusinessCalendarHelper.GetWeekCalc(start),
                                        totalTime.ToString(@"hh\:mm"));

                                    // HoursEfectiveWork receives the total in minutes, for example
                                    // 510 for 08:30.
                                    result.Rows.Add(guid, idEmployeeStr, numberStr, rhEmployeeNumberStr, nameStr, depNameStr,
                                        DateTimeHelper.DateTimeToStringToShowToUser(start),
                                        BusinessCalendarHelper.GetWeekDayName(start, 0),
                                        BusinessCalendarHelper.GetWeekCalc(start),
                                        totalTime.ToString(@"hh\:mm"),
                                        totalTime.TotalMinutes);
                                }

                                start = start.AddDays(1);
                            }
                        }
                    }
                }

                // Columns are added only after every row is known; a widest row of 6 fields gives
                // mov1..mov6 and "Movimento 1".."Movimento 6".
                for (int a = 0; a < totalMovementesCol; a++)
                {
                    result.Columns.Add($"mov{a + 1}");
                    export.Columns.Add($"Movimento {a + 1}");
                }

                // Rows with fewer fields than the widest row leave their later movement columns
                // empty.
                for (int x = 0; x < result.Rows.Count; x++)
                {
                    List<string> ret = allDades[result.Rows[x]["guid"].ToString()];
                    for (int y = 0; y < ret.Count; y++)
                    {
                        result.Rows[x][$"mov{y + 1}"] = ret[y];
                        export.Rows[x][$"Movimento {y + 1}"] = ret[y];
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged with an empty message, and the tables are returned with
                // whatever had been filled before it.
                track.infrastructure.logging.AppLog.Log.Error("", ex);
            }
            return result;
        }
    }
}
