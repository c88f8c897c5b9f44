/*
 * Builds a table of task hours for a set of employees from movements alone, with one row per day
 * and work code, plus a table of the employees who had any task movement. For each employee, one
 * repository call loads the time movements of the whole range, and only those whose type
 * IsTaskMovement accepts are kept. The range is then walked one day at a time over that list in
 * memory. Each day's movements are grouped by work code into MovementObject entries and fed
 * through a counter that puts start-type movements in entry slots and stop-type ones in exit
 * slots, up to five pairs. An entry still open at the end of the day is closed with the earliest
 * matching stop of the next day, marked with "*". Every movement handled is removed from the
 * shared list, so a later day does not count it again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using track.application.Interfaces;
using track.application.Dtos.Aggregates;
using track.application.Models;
using track.domain;
using track.application.Helpers;
using track.domain.Entities;
using track.infrastructure.logging;
namespace track.application.Reporting
{
    /// <summary>
    /// Represents part of the analysis of movements made by employees, and their movements.
    /// </summary>
    public class MovementObject{
        /// <summary>
        /// Id of the movement in the DB
        /// </summary>
        public Guid Id { get; set; }
        /// <summary>
        /// Date of the movement
        /// </summary>
        public DateTime Date { get; set; }
        /// <summary>
        /// Id of the movements type in the DB
        /// </summary>
        public Guid MovimentType { get; set; }
        /// <summary>
        /// WorkCode of the movements (here it is one of the stratifications done)
        /// </summary>
        public string WorkCode { get; set; }
        /// <summary>
        /// Info about the movement
        /// </summary>
        public MovementAggregateDto Aggregate { get; set; }
    }
    /// <summary>
    /// This class holds only the static ConsultData, and no state is kept between calls.
    /// </summary>
    public class logicReportHoursByEmployeesWhitoutSchedule
    {
        /// <summary>
        /// No work resume or schedule is read here. The result depends on the context parameters
        /// IgnoreSecondsOfMovements and AllDaysInReports.
        /// </summary>
        public static DataTable ConsultData(ILogicContext pLogic, ArrayList selectedIdEmployees, DateTime searchStart, DateTime searchStop, ref DataTable result, ref DataTable selectedEmployees)
        {
            // Entries are parsed with ToString and Guid.Parse before the try block, so a null
            // entry or one that is not a Guid throws to the caller.
            List<Guid> employeeIds = selectedIdEmployees.Cast<object>().Select(x => Guid.Parse(x.ToString())).ToList();

            // Both Rows.Add calls for result pass values by position in this column order, and
            // extraInfo receives the raw work code.
            result = new DataTable();
            result.Columns.Add("idEmployee", typeof(string));
            result.Columns.Add("number", typeof(int));
            result.Columns.Add("name", typeof(string));
            result.Columns.Add("depName", typeof(string));
            result.Columns.Add("date", typeof(string));
            result.Columns.Add("weekDayName", typeof(string));
            result.Columns.Add("movEntry1", typeof(string));
            result.Columns.Add("movExit1", typeof(string));
            result.Columns.Add("movEntry2", typeof(string));
            result.Columns.Add("movExit2", typeof(string));
            result.Columns.Add("movEntry3", typeof(string));
            result.Columns.Add("movExit3", typeof(string));
            result.Columns.Add("movEntry4", typeof(string));
            result.Columns.Add("movExit4", typeof(string));
            result.Columns.Add("movEntry5", typeof(string));
            result.Columns.Add("movExit5", typeof(string));
            result.Columns.Add("efectiveHours", typeof(string));
            result.Columns.Add("extraInfo", typeof(string));


            // Unlike the table in logicReportHoursByEmployees, this one has no rhEmployeeNumber
            // column.
            selectedEmployees = new DataTable();
            selectedEmployees.Columns.Add("idEmployee", typeof(string));
            selectedEmployees.Columns.Add("number", typeof(int));
            selectedEmployees.Columns.Add("name", typeof(string));
            selectedEmployees.Columns.Add("depName", typeof(string));

            // Any exception is logged and stops the work for the remaining employees, and the
            // tables keep the rows already added.
            try
            {
                foreach (Guid idEmployees in employeeIds)
                {
                    string emplID = idEmployees.ToString();
                    // SearchStart moves forward one day per iteration, while the movement query
                    // below still uses the unchanged range parameters.
                    DateTime SearchStart = searchStart;
                    DateTime SearchStop = searchStop;

                    // ? 1 query por employee: carregar todos os movements do período
                    var allMovements = pLogic.MovementRepository.GetAggregateList(
                        new MovementAggregateFilter
                        {
                            EmployeeIds = new List<Guid> { idEmployees },
                            StartDate = searchStart,
                            EndDate = searchStop,
                            OnlyTimeMovements = true
                        });

                    // A null reply becomes an empty list. This list is shared by all the
                    // employee's days, and each movement used is removed from it.
                    var employeeMovements = allMovements == null
                        ? new List<MovementAggregateDto>()
                        : allMovements.Where(m =>
                            m.Movement != null &&
                            DomainLogicHelper.IsTaskMovement(m.Movement.MovimentType)).ToList();

                    // An employee with no task movement in the range gets neither a
                    // selectedEmployees row nor any result rows, even when AllDaysInReports is
                    // set.
                    if (employeeMovements.Count > 0)
                    {
                        // The employee's data comes from the first movement, and a null Department
                        // gives an empty department name.
                        int employeeNumber = employeeMovements[0].Employee.Number;
                        string employeeName = employeeMovements[0].Employee.Name;
                        string employeeDepName = employeeMovements[0].Department?.Name ?? string.Empty;

                        selectedEmployees.Rows.Add(emplID, employeeNumber, employeeName, employeeDepName);

                        // Each iteration covers one day from searchStart up to searchStop, and a
                        // range whose start is not before its stop writes no day rows. Each step
                        // is a whole day from searchStart's own time of day, so the days line up
                        // with midnight only when searchStart does.
                        while (SearchStart < SearchStop)
                        {
                            DateTime dataTime = SearchStart;
                            DateTime dataTimeTo = SearchStart.AddDays(1);

                            // ? Filtra em-memória em vez de nova query por dia
                            List<MovementAggregateDto> tmpWorkAggregateResults = employeeMovements
                                .Where(m => m.Movement.Date > dataTime && m.Movement.Date < dataTimeTo)
                                .ToList();

                            // A day with no movement left in its window gets a blank row only when
                            // AllDaysInReports is set.
                            if (tmpWorkAggregateResults.Count > 0)
                            {
                                // Movements are grouped by work code, and within each group they
                                // keep the order of the repository list, with no sort.
                                Dictionary<string, List<MovementObject>> dMatrix = new Dictionary<string, List<MovementObject>>();

                                for (int i = 0; i < tmpWorkAggregateResults.Count; i++)
                                {
                                    MovementAggregateDto aggregate = tmpWorkAggregateResults[i];
                                    // With IgnoreSecondsOfMovements set, seconds are dropped, so
                                    // the cut time is what the pairing and the hour sums use.
                                    DateTime aggregateDate = pLogic.Parameters.ParametersDto.IgnoreSecondsOfMovements
                                        ? new DateTime(aggregate.Movement.Date.Year, aggregate.Movement.Date.Month, aggregate.Movement.Date.Day, aggregate.Movement.Date.Hour, aggregate.Movement.Date.Minute, 0)
                                        : aggregate.Movement.Date;

                                    // A null WorkCode is grouped and reported as "0", and the
                                    // next-day search uses the same substitution so the codes
                                    // match.
                                    string workCode = aggregate.Movement.WorkCode ?? "0";
                                    if (!dMatrix.ContainsKey(workCode))
                                        dMatrix.Add(workCode, new List<MovementObject>());

                                    // Aggregate keeps a reference to the source entry so it can be
                                    // removed from employeeMovements once used.
                                    dMatrix[workCode].Add(new MovementObject
                                    {
                                        Id = aggregate.Movement.IdMoviments,
                                        Date = aggregateDate,
                                        MovimentType = aggregate.Movement.MovimentType,
                                        WorkCode = workCode,
                                        Aggregate = aggregate
                                    });
                                }

                                foreach (string movCode in dMatrix.Keys)
                                {
                                    // Inicializa todas as variáveis de sub-linha no início de cada iteração de workCode
                                    DateTime entry1 = new DateTime(2000, 01, 01);
                                    DateTime exit1 = new DateTime(2000, 01, 01);
                                    DateTime entry2 = new DateTime(2000, 01, 01);
                                    DateTime exit2 = new DateTime(2000, 01, 01);
                                    DateTime entry3 = new DateTime(2000, 01, 01);
                                    DateTime exit3 = new DateTime(2000, 01, 01);
                                    DateTime entry4 = new DateTime(2000, 01, 01);
                                    DateTime exit4 = new DateTime(2000, 01, 01);
                                    DateTime entry5 = new DateTime(2000, 01, 01);
                                    DateTime exit5 = new DateTime(2000, 01, 01);
                                    string tempEntry1 = "";
                                    string tempOut1 = "";
                                    string tempEntry2 = "";
                                    string tempOut2 = "";
                                    string tempEntry3 = "";
                                    string tempOut3 = "";
                                    string tempEntry4 = "";
                                    string tempOut4 = "";
                                    string tempEntry5 = "";
                                    string tempOut5 = "";

                                    // lineCounter holds the pair state: an odd value means an
                                    // entry is open and waiting for its exit, an even value means
                                    // the last pair is closed, and 10 means all five pairs are
                                    // used. A slot whose year is still 2000 was never set.
                                    int lineCounter = 0;

                                    for (int iDMatrix = 0; iDMatrix < dMatrix[movCode].Count; iDMatrix++)
                                    {
                                        DateTime MovementTime = dMatrix[movCode][iDMatrix].Date;
                                        Guid movementType = dMatrix[movCode][iDMatrix].MovimentType;

                                        // A start or exit-to-exterior movement opens a pair. A
                                        // second start while a pair is open (counter 1) moves on
                                        // to the next pair and leaves the open one without an
                                        // exit. At counter 9 or 10, no case matches and the
                                        // movement is ignored.
                                        if (movementType == AppIdentifiers.idMovimentsTypeTaskStart
                                            || movementType == AppIdentifiers.idMovimentsTypeExitToExteriorWork)
                                        {
                                            switch (lineCounter)
                                            {
                                                case 0:
                                                    entry1 = MovementTime;
                                                    tempEntry1 = MovementTime.ToString("HH:mm");
                                                    lineCounter = 1;
                                                    break;
                                                case 1:
                                                case 2:
                                                    entry2 = MovementTime;
                                                    tempEntry2 = MovementTime.ToString("HH:mm");
                                                    lineCounter = 3;
                                                    break;
                                                case 3:
                                                case 4:
                                                    entry3 = MovementTime;
                                                    tempEntry3 = MovementTime.ToString("HH:mm");
                                                    lineCounter = 5;
                                                    break;
                                                case 5:
                                                case 6:
                                                    entry4 = MovementTime;
                                                    tempEntry4 = MovementTime.ToString("HH:mm");
                                                    lineCounter = 7;
                                                    break;
                                                case 7:
                                                case 8:
                                                    entry5 = MovementTime;
                                                    tempEntry5 = MovementTime.ToString("HH:mm");
                                                    lineCounter = 9;
                                                    break;
                                            }
                                        }

                                        // A stop or entry-after-exterior movement closes the
                                        // current pair. At counter 0 it fills exit1 while entry1
                                        // is unset, so that pair shows an exit but adds no time,
                                        // and at counter 10 it is ignored. Example: start 08:00,
                                        // stop 12:00, start 13:00, stop 17:00 move the counter 1,
                                        // 2, 3, 4.
                                        if (movementType == AppIdentifiers.idMovimentsTypeTaskStop
                                            || movementType == AppIdentifiers.idMovimentsTypeEntryAfterExteriorWork)
                                        {
                                            switch (lineCounter)
                                            {
                                                case 0:
                                                case 1:
                                                    exit1 = MovementTime;
                                                    tempOut1 = MovementTime.ToString("HH:mm");
                                                    lineCounter = 2;
                                                    break;
                                                case 2:
                                                case 3:
                                                    exit2 = MovementTime;
                                                    tempOut2 = MovementTime.ToString("HH:mm");
                                                    lineCounter = 4;
                                                    break;
                                                case 4:
                                                case 5:
                                                    exit3 = MovementTime;
                                                    tempOut3 = MovementTime.ToString("HH:mm");
                                                    lineCounter = 6;
                                                    break;
                                                case 6:
                                                case 7:
                                                    exit4 = MovementTime;
                                                    tempOut4 = MovementTime.ToString("HH:mm");
                                                    lineCounter = 8;
                                                    break;
                                                case 8:
                                                case 9:
                                                    exit5 = MovementTime;
                                                    tempOut5 = MovementTime.ToString("HH:mm");
                                                    lineCounter = 10;
                                                    break;
                                            }
                                        }

                                        //Remove os movimentos da lista de resultados
                                        employeeMovements.Remove(dMatrix[movCode][iDMatrix].Aggregate);
                                    }

                                    // An odd counter means the day ended with an entry still open
                                    // for this code.
                                    if (lineCounter == 1 || lineCounter == 3 || lineCounter == 5 || lineCounter == 7 || lineCounter == 9)
                                    {
                                        // The search covers the following day with both bounds
                                        // exclusive. It looks only at stop-type movements of the
                                        // same code, ordered by time so the earliest one closes
                                        // the pair.
                                        DateTime NextDayDateFrom = SearchStart.AddDays(1);
                                        DateTime NextDayDateTo = SearchStart.AddDays(2);

                                        List<MovementAggregateDto> tmpNextDayResults =
                                            employeeMovements
                                                .Where(m => m.Movement.Date > NextDayDateFrom
                                                         && m.Movement.Date < NextDayDateTo
                                                         && (m.Movement.WorkCode ?? "0") == movCode
                                                         && (m.Movement.MovimentType == AppIdentifiers.idMovimentsTypeTaskStop
                                                          || m.Movement.MovimentType == AppIdentifiers.idMovimentsTypeEntryAfterExteriorWork))
                                                .OrderBy(m => m.Movement.Date)
                                                .ToList();

                                        if (tmpNextDayResults.Count > 0)
                                        {
                                            MovementAggregateDto aggregateNextDay = tmpNextDayResults[0];

                                            // The next-day exit gets the same seconds cut as the
                                            // day's own movements.
                                            DateTime aggregateDate = pLogic.Parameters.ParametersDto.IgnoreSecondsOfMovements
                                                ? new DateTime(aggregateNextDay.Movement.Date.Year, aggregateNextDay.Movement.Date.Month, aggregateNextDay.Movement.Date.Day, aggregateNextDay.Movement.Date.Hour, aggregateNextDay.Movement.Date.Minute, 0)
                                                : aggregateNextDay.Movement.Date;

                                            // Only odd counters reach this switch. The exit goes
                                            // into the open pair's slot, and the "*" marks a time
                                            // taken from the next day. Example: starts at 09:00
                                            // and 14:00 with a stop at 11:30 leave counter 3, and
                                            // a stop at 01:15 the next day gives exit2 "01:15*"
                                            // and counter 4.
                                            switch (lineCounter)
                                            {
                                                case 0:
                                                case 1:
                                                case 2: exit1 = aggregateDate; tempOut1 = aggregateDate.ToString("HH:mm") + "*"; lineCounter = 2; break;
                                                case 3: exit2 = aggregateDate; tempOut2 = aggregateDate.ToString("HH:mm") + "*"; lineCounter = 4; break;
                                                case 5: exit3 = aggregateDate; tempOut3 = aggregateDate.ToString("HH:mm") + "*"; lineCounter = 6; break;
                                                case 7: exit4 = aggregateDate; tempOut4 = aggregateDate.ToString("HH:mm") + "*"; lineCounter = 8; break;
                                                case 9: exit5 = aggregateDate; tempOut5 = aggregateDate.ToString("HH:mm") + "*"; lineCounter = 10; break;
                                            }

                                            //Remove os movimentos da lista de resultados
                                            employeeMovements.Remove(aggregateNextDay);
                                        }
                                    }

                                    // A code gets no row when none of its movements has one of the
                                    // four handled types, since the counter then stays at 0.
                                    if (lineCounter > 0)
                                    {
                                        // The slots keep full dates, so a pair closed on the next
                                        // day spans midnight. In the example above, 2:30 plus
                                        // 11:15 gives 13:45:00.
                                        TimeSpan iWorkedTime = new TimeSpan();

                                        // A pair counts only when the counter has passed it and
                                        // both sides were set, so an exit without an entry adds
                                        // nothing.
                                        if (lineCounter >= 2 && entry1.Year != 2000 && exit1.Year != 2000)
                                            iWorkedTime += exit1 - entry1;

                                        if (lineCounter >= 4 && entry2.Year != 2000 && exit2.Year != 2000)
                                            iWorkedTime += exit2 - entry2;

                                        if (lineCounter >= 6 && entry3.Year != 2000 && exit3.Year != 2000)
                                            iWorkedTime += exit3 - entry3;

                                        if (lineCounter >= 8 && entry4.Year != 2000 && exit4.Year != 2000)
                                            iWorkedTime += exit4 - entry4;

                                        if (lineCounter >= 10 && entry5.Year != 2000 && exit5.Year != 2000)
                                            iWorkedTime += exit5 - entry5;

                                        // Unlike logicReportHoursByEmployees, the hours are not
                                        // rounded and include seconds, and extraInfo holds the raw
                                        // work code instead of a task name.
                                        result.Rows.Add(
                                            emplID,
                                            employeeNumber,
                                            employeeName,
                                            employeeDepName,
                                            DateTimeHelper.DateTimeToStringToShowToUser(SearchStart),
                                            BusinessCalendarHelper.GetWeekDayName(SearchStart, 0),
                                            tempEntry1, tempOut1,
                                            tempEntry2, tempOut2,
                                            tempEntry3, tempOut3,
                                            tempEntry4, tempOut4,
                                            tempEntry5, tempOut5,
                                            iWorkedTime.ToString("hh\\:mm\\:ss"),
                                            movCode
                                        );
                                    }
                                }
                            }
                            else if (pLogic.Parameters.ParametersDto.AllDaysInReports)
                            {
                                // This placeholder row for a day without movements has empty
                                // slots, hours of 00:00 and no work code.
                                result.Rows.Add(
                                    emplID,
                                    employeeNumber,
                                    employeeName,
                                    employeeDepName,
                                    DateTimeHelper.DateTimeToStringToShowToUser(SearchStart),
                                    BusinessCalendarHelper.GetWeekDayName(SearchStart, 0),
                                    "", "", "", "", "", "", "", "", "", "", "00:00", ""
                                );
                            }

                            // The date moves forward by exactly one day and keeps searchStart's
                            // time of day.
                            SearchStart = SearchStart.AddDays(1);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AppLog.Log.Error("", ex);
            }

            // This is the same instance as the ref parameter result, also after a logged failure,
            // when it holds the rows added so far.
            return result;
        }
    }
}
