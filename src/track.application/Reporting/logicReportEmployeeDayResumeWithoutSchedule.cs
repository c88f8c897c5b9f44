/*
 * Builds a per-day attendance summary for a set of employees, without reference to any work
 * schedule, and returns it as a DataTable. For each employee it loads their time movements in the
 * search range, walks the range one day at a time, and pairs that day's entry and exit movements
 * into up to five entry/exit slots with a worked-time total. An entry left open at the end of a
 * day can be closed by the first movement of the next day if it is an exit, and that exit is then
 * flagged with an asterisk. A second table collects one identity row per employee who had at least
 * one movement.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using track.application.Helpers;
using track.application.Interfaces;
using track.application.Models;
using track.infrastructure.logging;

namespace track.application.Reporting
{
    /// <summary>
    /// Logic for the report engine
    /// </summary>
    public class logicReportEmployeeDayResumeWithoutSchedule
    {
        /// <summary>
        /// Both ref tables are replaced with freshly built tables, so whatever the caller passed in
        /// is discarded; the returned DataTable is the same object assigned to result.
        /// </summary>
        public static DataTable ConsultData(ILogicContext pLogic, ArrayList selectedIdEmployees, DateTime searchStart, DateTime searchStop, ref DataTable result, ref DataTable selectedEmployees)
        {
            // Each ArrayList entry is converted with ToString and Guid.Parse outside the try
            // block, so a null or non-GUID entry throws to the caller before any table is built.
            var employeeIds = selectedIdEmployees.Cast<object>().Select(x => Guid.Parse(x.ToString())).ToList();
            // The result column order must match the positional values passed to result.Rows.Add
            // further down, because the values are matched by index and not by name.
            result = new DataTable();
            result.Columns.Add("idEmployees", typeof(string));
            result.Columns.Add("number", typeof(int));
            result.Columns.Add("rhEmployeeNumber", typeof(string));
            result.Columns.Add("name", typeof(string));
            result.Columns.Add("depName", typeof(string));
            result.Columns.Add("date", typeof(string));
            result.Columns.Add("weekDayName", typeof(string));
            result.Columns.Add("weekCalc", typeof(int));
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
            result.Columns.Add("HoursEfectiveWork", typeof(float));

            // Receives one row per employee who has movements; employees without movements in the
            // range never appear here or in result.
            selectedEmployees = new DataTable();
            selectedEmployees.Columns.Add("idEmployees", typeof(string));
            selectedEmployees.Columns.Add("number", typeof(int));
            selectedEmployees.Columns.Add("name", typeof(string));
            selectedEmployees.Columns.Add("depName", typeof(string));
            selectedEmployees.Columns.Add("rhEmployeeNumber", typeof(string));
            try
            {
                // Each employee is processed independently, and the per-day cursor is reset from
                // searchStart for every employee.
                foreach (Guid idEmployee in employeeIds)
                {
                    DateTime dateStart = searchStart;
                    DateTime dateEnd = searchStop;

                    // Gets movements with aggregates
                    MovementAggregateFilter aggregateFilter = new MovementAggregateFilter
                    {
                        EmployeeIds = new List<Guid> { idEmployee },
                        StartDate = searchStart,
                        EndDate = searchStop,
                        OnlyTimeMovements = true,
                        Order = "ASC"
                    };

                    // One repository query per employee returns every matching movement with its
                    // related employee and department data, which the day loop then slices
                    // locally.
                    var movementsAggregates = pLogic.MovementRepository.GetAggregateList(aggregateFilter);

                    if (movementsAggregates.Any())                           // has movements ?
                    {                        
                        List<Dtos.Aggregates.MovementAggregateDto> listMovementDtoAddeds = movementsAggregates.ToList();
                        // Identity fields are read from the first aggregate, on the assumption
                        // that all aggregates belong to the single employee in the filter; a
                        // missing department becomes an empty string.
                        string EmployeeId = listMovementDtoAddeds[0].Employee.IdEmployees.ToString();
                        int EmployeeNumber = listMovementDtoAddeds[0].Employee.Number;
                        string EmployeeName = listMovementDtoAddeds[0].Employee.Name;
                        string DepartmentName = listMovementDtoAddeds[0].Department?.Name ?? "";
                        string EmployeeRhNumber = listMovementDtoAddeds[0].Employee.RhEmployeeNumber;

                        selectedEmployees.Rows.Add(EmployeeId, EmployeeNumber, EmployeeName, DepartmentName, EmployeeRhNumber);

                        // Iterates whole days from searchStart while the cursor stays before
                        // searchStop, so a range of 1 Jan 00:00 to 3 Jan 00:00 produces days 1 Jan
                        // and 2 Jan only.
                        while (dateStart < dateEnd)
                        {
                            // Both bounds are strict, so a movement stamped exactly at the cursor
                            // time (for example midnight when the range starts at midnight) falls
                            // in neither this day nor the previous day's window.
                            List<Dtos.Aggregates.MovementAggregateDto> movDtoDay =
                                listMovementDtoAddeds.Where(x => x.Movement.Date > dateStart && x.Movement.Date < dateStart.AddDays(1)).OrderBy(x => x.Movement.Date).ToList();
                            // found movements in only one day
                            if (movDtoDay.Count > 0)
                            {

                                // The year-2000 date marks a slot that was never filled; the
                                // totals below skip any pair whose entry or exit still carries it.
                                DateTime? dtEntry1 = new DateTime(2000, 01, 01);
                                DateTime? dtEntry2 = new DateTime(2000, 01, 01);
                                DateTime? dtEntry3 = new DateTime(2000, 01, 01);
                                DateTime? dtEntry4 = new DateTime(2000, 01, 01);
                                DateTime? dtEntry5 = new DateTime(2000, 01, 01);
                                DateTime? dtExit1 = new DateTime(2000, 01, 01);
                                DateTime? dtExit2 = new DateTime(2000, 01, 01);
                                DateTime? dtExit3 = new DateTime(2000, 01, 01);
                                DateTime? dtExit4 = new DateTime(2000, 01, 01);
                                DateTime? dtExit5 = new DateTime(2000, 01, 01);
                                string timeEntry1 = "";
                                string timeExit1 = "";
                                string timeEntry2 = "";
                                string timeExit2 = "";
                                string timeEntry3 = "";
                                string timeExit3 = "";
                                string timeEntry4 = "";
                                string timeExit4 = "";
                                string timeEntry5 = "";
                                string timeExit5 = "";
                                // State of the slot sequence: an odd value 2n-1 means entry n is
                                // open and waiting for its exit, an even value 2n means exit n was
                                // written, 0 means nothing was set yet, and 10 means all five
                                // pairs are filled.
                                int lastSetted = 0;

                                // Movements are ascending by date, so slots fill in chronological
                                // order.
                                foreach (var mItem in movDtoDay)
                                {
                                    //process a entry movement
                                    DateTime dateM = mItem.Movement.Date;
                                    string InMovement = mItem.Movement.MovimentType.ToString();
                                    // Movement types are classified by DomainLogicHelper; a
                                    // movement that is neither entry nor exit leaves the state
                                    // unchanged.
                                    if (DomainLogicHelper.IsEntryMovement(InMovement, false))
                                    {
                                        // From state 0 an entry opens pair 1, and from an odd
                                        // state (entry already open) it opens the next pair,
                                        // leaving the previous exit blank: entry 08:00 then entry
                                        // 09:00 gives entry1 08:00, empty exit1, entry2 09:00,
                                        // state 3.
                                        switch (lastSetted)
                                        {
                                            case 0:                                                
                                                dtEntry1 = dateM;
                                                timeEntry1 = dateM.ToString("HH:mm");
                                                lastSetted = 1;
                                                break;
                                            case 1:
                                            case 2:
                                                dtEntry2 = dateM;
                                                timeEntry2 = dateM.ToString("HH:mm");
                                                lastSetted = 3;
                                                break;
                                            case 3:
                                            case 4:
                                                dtEntry3 = dateM;
                                                timeEntry3 = dateM.ToString("HH:mm");
                                                lastSetted = 5;
                                                break;
                                            case 5:
                                            case 6:
                                                dtEntry4 = dateM;
                                                timeEntry4 = dateM.ToString("HH:mm");
                                                lastSetted = 7;
                                                break;
                                            case 7:
                                            case 8:
                                                dtEntry5 = dateM;
                                                timeEntry5 = dateM.ToString("HH:mm");
                                                lastSetted = 9;
                                                // An entry arriving in state 9 or 10 matches no case
                                                // and is dropped, so at most five entries are kept
                                                // per day.
                                                break;
                                        }
                                    }
                                    else if (DomainLogicHelper.IsExitMovement(InMovement, false))
                                    {
                                        // An exit closes the open pair, or from an even state (no
                                        // open entry) it fills the next exit slot with no entry:
                                        // exit 12:00 at state 0 writes exit1 only, and that pair
                                        // is left out of the total.
                                        switch (lastSetted)
                                        {
                                            case 0:
                                            case 1:
                                                dtExit1 = dateM;
                                                timeExit1 = dateM.ToString("HH:mm");
                                                lastSetted = 2;
                                                break;
                                            // Trace of a normal day: entry 08:00, exit 12:00,
                                            // entry 13:00, exit 17:00 moves the state 0→1→2→3→4
                                            // and fills entry1/exit1 and entry2/exit2.
                                            case 2:
                                            case 3:
                                                dtExit2 = dateM;
                                                timeExit2 = dateM.ToString("HH:mm");
                                                lastSetted = 4;
                                                break;
                                            case 4:
                                            case 5:
                                                dtExit3 = dateM;
                                                timeExit3 = dateM.ToString("HH:mm");
                                                lastSetted = 6;
                                                break;
                                            case 6:
                                            case 7:
                                                dtExit4 = dateM;
                                                timeExit4 = dateM.ToString("HH:mm");
                                                lastSetted = 8;
                                                break;
                                            case 8:
                                            case 9:
                                                dtExit5 = dateM;
                                                timeExit5 = dateM.ToString("HH:mm");
                                                lastSetted = 10;
                                                break;
                                        }
                                    }
                                    // Removing the movement from the employee's master list, not
                                    // from movDtoDay, avoids modifying the collection being
                                    // iterated, and keeps the next-day lookup below from seeing
                                    // movements that are already placed.
                                    listMovementDtoAddeds.Remove(mItem);
                                }
                                // An odd state means the day ended with an entry still open, such
                                // as a night shift that crosses midnight.
                                if (lastSetted == 1 || lastSetted == 3 || lastSetted == 5 || lastSetted == 7 || lastSetted == 9)
                                {
                                    // The window is the following calendar day of the cursor, with
                                    // the same strict bounds as the daily filter.
                                    List<Dtos.Aggregates.MovementAggregateDto> listMovementDtoAddedNextDay =
                                        listMovementDtoAddeds.Where(x => x.Movement.Date > dateStart.AddDays(1) && x.Movement.Date < dateStart.AddDays(2)).OrderBy(x => x.Movement.Date).ToList();
                                    if (listMovementDtoAddedNextDay.Count > 0)
                                    {
                                        // Only the earliest movement of the next day is
                                        // considered; if it is an entry, the open entry stays
                                        // without an exit.
                                        var mItem = listMovementDtoAddedNextDay[0];
                                        if (DomainLogicHelper.IsExitMovement(mItem.Movement.MovimentType.ToString(), false))
                                        {
                                            DateTime dateM = mItem.Movement.Date;
                                            // State is odd here, so only cases 1, 3, 5, 7 and 9
                                            // can match; the even cases simply mirror the daily
                                            // exit switch.
                                            switch (lastSetted)
                                            {
                                                case 0:
                                                case 1:
                                                    dtExit1 = dateM;
                                                    // The asterisk marks an exit taken from the next
                                                    // day. The full DateTime is stored, so the pair
                                                    // duration spans midnight: entry 22:00 and exit
                                                    // 06:00 the next day gives 8 hours.
                                                    timeExit1 = dateM.ToString("HH:mm")+"*";
                                                    lastSetted = 2;
                                                    break;
                                                case 2:
                                                case 3:
                                                    dtExit2 = dateM;
                                                    timeExit2 = dateM.ToString("HH:mm") + "*";
                                                    lastSetted = 4;
                                                    break;
                                                case 4:
                                                case 5:
                                                    dtExit3 = dateM;
                                                    timeExit3 = dateM.ToString("HH:mm") + "*";
                                                    lastSetted = 6;
                                                    break;
                                                case 6:
                                                case 7:
                                                    dtExit4 = dateM;
                                                    timeExit4 = dateM.ToString("HH:mm") + "*";
                                                    lastSetted = 8;
                                                    break;
                                                case 8:
                                                case 9:
                                                    dtExit5 = dateM;
                                                    timeExit5 = dateM.ToString("HH:mm") + "*";
                                                    lastSetted = 10;
                                                    break;
                                            }
                                            // Removing the borrowed exit means the next day's own
                                            // pass no longer includes it, so that day does not
                                            // begin with an unmatched exit.
                                            listMovementDtoAddeds.Remove(mItem);
                                        }
                                    }
                                }
                                // A day whose movements were all neither entries nor exits leaves
                                // the state at 0 and yields no row, even when all-days reporting
                                // is on.
                                if (lastSetted > 0)
                                {
                                    TimeSpan diffEntrExit = new TimeSpan();
                                    // Each pair is summed only if the state reached its exit
                                    // position and both ends hold real dates. Example: 08:00–12:00
                                    // plus 13:00–17:00 gives 8 hours, shown as "08:00" with 480
                                    // total minutes.
                                    if (lastSetted >= 2 && dtEntry1.Value.Year != 2000 && dtExit1.Value.Year != 2000)
                                        diffEntrExit = diffEntrExit + (dtExit1.Value - dtEntry1.Value);
                                    if (lastSetted >= 4 && dtEntry2.Value.Year != 2000 && dtExit2.Value.Year != 2000)
                                        diffEntrExit = diffEntrExit + (dtExit2.Value - dtEntry2.Value);
                                    if (lastSetted >= 6 && dtEntry3.Value.Year != 2000 && dtExit3.Value.Year != 2000)
                                        diffEntrExit = diffEntrExit + (dtExit3.Value - dtEntry3.Value);
                                    if (lastSetted >= 8 && dtEntry4.Value.Year != 2000 && dtExit4.Value.Year != 2000)
                                        diffEntrExit = diffEntrExit + (dtExit4.Value - dtEntry4.Value);
                                    if (lastSetted >= 10 && dtEntry5.Value.Year != 2000 && dtExit5.Value.Year != 2000)
                                        diffEntrExit = diffEntrExit + (dtExit5.Value - dtEntry5.Value);

                                    // The last two values are the hh:mm text and the total minutes
                                    // of the summed time; the remaining values follow the column
                                    // order set when result was built.
                                    result.Rows.Add(EmployeeId, EmployeeNumber, EmployeeRhNumber, EmployeeName, DepartmentName,
                                        DateTimeHelper.DateTimeToStringToShowToUser(dateStart), BusinessCalendarHelper.GetWeekDayName(dateStart, 0), BusinessCalendarHelper.GetWeekCalc(dateStart), timeEntry1, timeExit1, timeEntry2, timeExit2, timeEntry3, timeExit3, timeEntry4, timeExit4, timeEntry5, timeExit5, diffEntrExit.ToString(@"hh\:mm"), diffEntrExit.TotalMinutes
                                        );
                                    
                                }
                            }
                            else
                            {
                                // Days with no movements appear, with blank slots and a zero
                                // total, only when the AllDaysInReports parameter is set;
                                // otherwise they are left out.
                                if (pLogic.Parameters.ParametersDto.AllDaysInReports)
                                    result.Rows.Add(EmployeeId, EmployeeNumber, EmployeeRhNumber, EmployeeName, DepartmentName, 
                                        DateTimeHelper.DateTimeToStringToShowToUser(dateStart), BusinessCalendarHelper.GetWeekDayName(dateStart, 0), BusinessCalendarHelper.GetWeekCalc(dateStart), "", "", "", "", "", "", "", "", "", "", "00:00", 0);
                            }
                            // Advancing by exactly one day keeps the time of day of searchStart,
                            // which the next day's window is measured from.
                            dateStart = dateStart.AddDays(1);
                        } // for each day
                    }
                }
            }
            catch (Exception e) { AppLog.Log.Error("", e); }
            // Exceptions inside the try are logged and swallowed, so the caller can receive a
            // partly filled table without any error signal.
            return result;
        }

    }
}
