/*
 * Builds the in-memory tables behind a per-day timesheet report for a set of employees over a date
 * range. ConsultData recreates the three ref tables and loads work-resume aggregates once for all
 * employees. It then walks each employee's records in the order returned, writing one row per
 * recorded day and, depending on report parameters, blank filler rows for dates without a record.
 * Record rows carry up to ten punch times, daily and month-to-date balances, rounded extra hours,
 * device names found through GetMovementLocation and the day's cost-center allocation, whose share
 * also accumulates per code in totalEmployees.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using track.application.Dtos.Aggregates;
using track.application.Helpers;
using track.application.Interfaces;
using track.domain;
using track.domain.Constants;
using track.infrastructure.logging;

namespace track.application.Reporting
{
    /// <summary>
    /// Holder of static report-building methods with no state of its own; every lookup goes through
    /// the ILogicContext passed in.
    /// </summary>
    public class logicReportTimesheet
    {
        /// <summary>
        /// Fills result with one row per reported day and selectedEmployees with one row per
        /// employee that has a work-resume record in the fetched range. It also fills
        /// totalEmployees with accumulated allocation percentages per cost-center code. The ref
        /// tables are always replaced with new instances, so tables passed in are discarded, and
        /// the returned table is the same instance as result. Items of selectedIdEmployees are
        /// converted with ToString and Guid.Parse before the try block, so an item that is not a
        /// GUID throws to the caller instead of being logged.
        /// </summary>
        public static DataTable ConsultData(ILogicContext pLogic, System.Collections.ArrayList selectedIdEmployees, DateTime searchStart, DateTime searchStop, ref DataTable result, ref DataTable selectedEmployees, ref DataTable totalEmployees)
        {
            var idList = selectedIdEmployees.Cast<object>().Select(x => Guid.Parse(x.ToString())).ToList();

            // Thirty-three columns. Every Rows.Add below passes its values by position in exactly
            // this order, so inserting, removing or reordering a column here shifts every later
            // value into the wrong column. All columns but date are strings, including the hour
            // totals and the percentage, because those values are written as preformatted text.
            result = new DataTable();
            result.Columns.Add("idEmployee", typeof(string));
            result.Columns.Add("rhEmployeeNumber", typeof(string));
            result.Columns.Add("name", typeof(string));
            result.Columns.Add("profession", typeof(string));
            result.Columns.Add("professionDescription", typeof(string));
            result.Columns.Add("costCenter", typeof(string));
            result.Columns.Add("dislocatedText", typeof(string));
            result.Columns.Add("date", typeof(DateTime));
            result.Columns.Add("weekDayName", typeof(string));
            result.Columns.Add("schedule", typeof(string));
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
            result.Columns.Add("expectedHours", typeof(string));
            result.Columns.Add("efectiveHours", typeof(string));
            result.Columns.Add("lessHours", typeof(string));
            result.Columns.Add("lessHoursMonth", typeof(string));
            result.Columns.Add("plusHours", typeof(string));
            result.Columns.Add("plusHoursMonth", typeof(string));
            result.Columns.Add("extraHours", typeof(string));
            result.Columns.Add("extraHOursMonth", typeof(string));
            result.Columns.Add("absenceInfo", typeof(string));
            // For record rows, devices receives the distinct device names of the day's matched
            // punches joined with a comma and a space. affectation receives the name of the
            // cost-center allocation active on that day, and percentage receives the per-day share
            // as text with one decimal.
            result.Columns.Add("devices", typeof(string));
            result.Columns.Add("affectation", typeof(string));
            result.Columns.Add("costCenterCode", typeof(string));
            result.Columns.Add("percentage", typeof(string));

            // One row per employee with at least one fetched work-resume record, holding the same
            // identity fields as the first seven result columns.
            selectedEmployees = new DataTable();
            selectedEmployees.Columns.Add("idEmployee", typeof(string));
            selectedEmployees.Columns.Add("rhEmployeeNumber", typeof(string));
            selectedEmployees.Columns.Add("name", typeof(string));
            selectedEmployees.Columns.Add("profession", typeof(string));
            selectedEmployees.Columns.Add("professionDescription", typeof(string));
            selectedEmployees.Columns.Add("costCenter", typeof(string));
            selectedEmployees.Columns.Add("dislocatedText", typeof(string));

            // Accumulator with one row per costCenterCode. The first counted day that hits a code
            // inserts a row carrying that day's employee, and later days from any employee add to
            // its numeric percentage.
            totalEmployees = new DataTable();
            totalEmployees.Columns.Add("idEmployee", typeof(string));
            totalEmployees.Columns.Add("rhEmployeeNumber", typeof(string));
            totalEmployees.Columns.Add("name", typeof(string));
            totalEmployees.Columns.Add("costCenterCode", typeof(string));
            totalEmployees.Columns.Add("costCenterName", typeof(string));
            totalEmployees.Columns.Add("percentage", typeof(double));

            try
            {
                // Records are fetched from the first day of searchStart's month rather than from
                // searchStart, so the month-to-date balances of the first reported days can
                // include earlier days of that month. Example: searchStart on the 10th loads from
                // the 1st; records from the 1st to the 9th produce no rows but still feed the
                // running totals.
                var searchStartMinus = new DateTime(searchStart.Year, searchStart.Month, 1);
                // One repository call for all selected employees; its results are split per
                // employee in memory further down.
                var workResumeAggList = pLogic.WorkResumeRepository.GetWorkResumeAggregate(idList, searchStartMinus, searchStop, false, false, false, false, false, false, false);

                // Employees are handled one after another in the order of selectedIdEmployees.
                // result and totalEmployees are shared across them, so rows accumulate in that
                // order and cost-center totals mix employees.
                foreach (var idEmployees in idList)
                {
                    // String form of the id, used as the first value of every row and for the
                    // helper calls that take the employee as text.
                    var idEmployee = idEmployees.ToString();

                    // Schedules are loaded from the day before searchStart through the day after
                    // searchStop and keyed by date; only the filler-row logic reads them.
                    // Allocations kept below are those overlapping the range: starting on or
                    // before searchStop and ending on or after searchStart, with a default EndDate
                    // counting as open-ended. Movements are also loaded one day either side and
                    // limited to time movements, so punches just past midnight at either edge can
                    // still be matched.
                    var employeeSchedules = pLogic.Core.GetSchedulesDictionary(idEmployees, searchStart.AddDays(-1), searchStop.AddDays(1).GetEndDay(), false);

                    //Cost Centers of employee to add percentage on total
                    var costCenterAllocationList = pLogic.CrudService.GetByColumn<domain.Entities.EmployeeCostCenterAllocationDto>(idEmployees, nameof(domain.Entities.EmployeeCostCenterAllocationDto.IdEmployees))
                        .Where(x => x.StartDate <= searchStop && (x.EndDate >= searchStart || x.EndDate == new DateTime()))
                        .ToList();

                    //Get movements
                    var movList = pLogic.MovementRepository.GetAggregateList(new Models.MovementAggregateFilter()
                    {
                        EmployeeIds = new List<Guid>() { idEmployees },
                        StartDate = searchStart.AddDays(-1),
                        EndDate = searchStop.AddDays(1),
                        OnlyTimeMovements = true
                    });

                    // ToList never yields null, so the null test below matters only for the count.
                    // An employee without records skips straight to the optional trailing filler
                    // loop.
                    var workResumeAggregateList = workResumeAggList.Where(x => x.WorkResume.IdEmployee == idEmployees).ToList();
                    

                    // These values persist across this employee's records: each record overwrites
                    // them and the trailing filler loop reuses the last ones. number stays 0 when
                    // no record on or after searchStart was processed, which makes the trailing
                    // loop do its own employee lookup.
                    var number = 0;
                    var name = "";
                    var department = "";
                    var employeeRhNumber = "";
                    var scheduleText = "";
                    // Cursor for filler rows, pointing at the next date that has neither a record
                    // row nor a filler row yet. It starts at searchStart and is advanced both by
                    // the filler loops and once per processed record.
                    var searchDateStart = searchStart;
                    if (workResumeAggregateList != null && workResumeAggregateList.Count > 0)
                    {
                        var profession = "";
                        var professionDescription = "";
                        var dislocatedText = "";
                        var costCeneter = "";
                        // Identity details come from the cached auxiliary employee list; when the
                        // employee is missing there, profession, cost center and the dislocated
                        // text stay empty.
                        var employeeInfo = pLogic.AuxiliarTables.Employees.FirstOrDefault(x => x.IdEmployees == Guid.Parse(idEmployee));
                        if (employeeInfo != null)
                        {
                            // A null IdCostCenter is mapped to AppIdentifiers.idCostCenter, so
                            // both null and that identifier take the fallback branch. That branch
                            // reads the first EmployeeCostCenterDto stored for the employee and
                            // loads its cost center through CrudService.
                            var idCostCenter = employeeInfo.IdCostCenter != null ? employeeInfo.IdCostCenter.Value : AppIdentifiers.idCostCenter;
                            if (idCostCenter != AppIdentifiers.idCostCenter)
                            {
                                var costCenter = pLogic.AuxiliarTables.CostCenters.FirstOrDefault(c => c.IdCostCenter == idCostCenter);
                                if (costCenter != null)
                                {
                                    costCeneter = costCenter.Name;
                                }
                            }
                            else
                            {
                                //Get EmployeeCostCenter
                                var employeeCostCenter = pLogic.CrudService.GetByColumn<domain.Entities.EmployeeCostCenterDto>(idEmployees, nameof(domain.Entities.EmployeeCostCenterDto.IdEmployees)).FirstOrDefault();
                                // Only the first EmployeeCostCenterDto returned is used; if there
                                // is none, or its cost center cannot be loaded, the name stays
                                // empty.
                                if (employeeCostCenter != null)
                                {
                                    var cost = pLogic.CrudService.Get<domain.Entities.CostCenterDto>(employeeCostCenter.IdCostCenter);
                                    if (cost != null)
                                    {
                                        costCeneter = cost.Name;
                                    }
                                }
                            }

                            // The flag is stored as the display text Sim or Não, since the target
                            // column is a string.
                            dislocatedText = employeeInfo.Dislocated ? "Sim" : "Não";
                            profession = employeeInfo.Profession;
                        }

                        // Each reported day's share in percent: 100 divided by the number of this
                        // employee's records dated on or after searchStart, rounded to two
                        // decimals. Example: three records give 33.33, which is written to result
                        // as 33.3 by the one-decimal formatting that follows and added as 33.33 to
                        // totalEmployees. Lead-in records before searchStart are excluded from the
                        // count.
                        var percentage = Math.Round((1.0 / workResumeAggregateList.Count(x => x.WorkResume.Date >= searchStart) * 100), 2);
                        var percentage2Decimals = Math.Round(percentage, 1).ToString("F1");
                        // Records are processed in the order the repository returned them. The
                        // filler logic compares each record date with the searchDateStart cursor,
                        // so that order decides which gaps get filled.
                        foreach (WorkResumeAggregateDto workResumeAgg in workResumeAggregateList)
                        {
                            // Lead-in records from the month start only feed the month-to-date
                            // sums and produce no row.
                            if (workResumeAgg.WorkResume.Date < searchStart) { continue; }

                            string idWorkResume = workResumeAgg.WorkResume.IdWorkResume.ToString();

                            number = workResumeAgg.Employee.Number;
                            name = workResumeAgg.Employee.Name;
                            department = workResumeAgg.Department.Name;
                            employeeRhNumber = workResumeAgg.Employee.RhEmployeeNumber;
                            // Filler rows written before this record, and the trailing ones after
                            // the last record, show this same schedule name.
                            scheduleText = workResumeAgg.Schedule?.Name ?? "";
                            var schedueStart = workResumeAgg.WorkResume.StartOfDay;
                            var schedueEnd = workResumeAgg.WorkResume.EndOfDay;
                            var dateWorkResume = workResumeAgg.WorkResume.Date;

                            // Filler rows for the dates between the cursor and this record run
                            // when either parameter is on. With only
                            // ShowExpectedHoursInAllReportDays, a date is kept only if it has a
                            // schedule and is not a holiday; with AllDaysInReports every date in
                            // the gap is kept. Example: cursor on the 2nd, record dated the 5th,
                            // AllDaysInReports on: rows for the 2nd, 3rd and 4th, and the cursor
                            // ends on the 5th.
                            if (pLogic.Parameters.ParametersDto.AllDaysInReports || pLogic.Parameters.ParametersDto.ShowExpectedHoursInAllReportDays)
                            {
                                while (searchDateStart < dateWorkResume)
                                {
                                    var expectedHoursLoop = "";
                                    var absenceInfoLoop = "";
                                    var absenceBackColorLoop = "";
                                    var absenceTextColorLoop = "";
                                    var employeeOnVacations = false;
                                    var employeeInAbsence = false;

                                    if (pLogic.Parameters.ParametersDto.ShowExpectedHoursInAllReportDays)
                                    {
                                        // Without a schedule the absence window is the whole
                                        // calendar day, from midnight to one second before the
                                        // next midnight; a schedule entry for the date replaces it
                                        // with the schedule's start and end of day.
                                        var startDate = searchDateStart.Date;
                                        var endDate = startDate.AddDays(1).AddSeconds(-1);

                                        if (employeeSchedules.ContainsKey(searchDateStart.Date))
                                        {
                                            // Expected hours are set only when the dictionary has
                                            // the date, the entry says the employee has a
                                            // schedule, and the day is not a holiday for the
                                            // employee. An empty expectedHoursLoop then means the
                                            // date is not a working day for the skip test.
                                            if (employeeSchedules[searchDateStart.Date].EmployeeHasSchedule && !pLogic.Core.VerifyHolidays(searchDateStart, idEmployee))
                                            {
                                                var schedule = employeeSchedules[searchDateStart.Date];
                                                expectedHoursLoop = schedule.MinWorkHours.ToString("HH:mm");
                                                startDate = schedule.StartOfDay;
                                                endDate = schedule.EndOfDay;
                                                var isento = schedule.Isento;
                                            }
                                        }

                                        //Verificar faltas do colaborador
                                        var absenceList = pLogic.AbsenceRepository.GetAbsencesWithReasonListDto(new List<Guid>() { idEmployees }, startDate, endDate);
                                        // Any absence overlapping the window marks the day as an
                                        // absence. The colors are read from the first absence's
                                        // reason with null-safe access, and BuildAbsenceInfo
                                        // receives the whole list.
                                        if (absenceList != null && absenceList.Count > 0)
                                        {
                                            employeeInAbsence = true;

                                            absenceBackColorLoop = absenceList[0].Reason?.BackColor ?? "";
                                            absenceTextColorLoop = absenceList[0].Reason?.TextColor ?? "";
                                            absenceInfoLoop = AbsenceHelper.BuildAbsenceInfo(absenceList, false, false, false);
                                        }

                                        //Verificar se o colaborador está de férias na data atual
                                        employeeOnVacations = pLogic.Core.IsEmployeeOnVacations(idEmployee, searchDateStart, out _);
                                        // Vacation text is appended after any absence text with a
                                        // pipe separator, or used alone when there is no absence
                                        // text.
                                        if (employeeOnVacations)
                                        {
                                            absenceInfoLoop = absenceInfoLoop.Trim() == "" ? resources.Resources.Localization.Resx.Vacations : absenceInfoLoop + " | " + resources.Resources.Localization.Resx.Vacations;
                                        }
                                    }

                                    // This test is where expectedHoursLoop decides anything:
                                    // without AllDaysInReports, days without expected hours are
                                    // skipped. The cursor still advances first, so the while loop
                                    // keeps moving toward the record date.
                                    if (!pLogic.Parameters.ParametersDto.AllDaysInReports && expectedHoursLoop == "")
                                    {
                                        searchDateStart = searchDateStart.AddDays(1);
                                        continue;
                                    }
                                    else
                                    {
                                        var textColor = "";
                                        var backColor = "";
                                        var descriptionToAppearInDaysWithouSchedule = pLogic.Parameters.ParametersDto.DescriptionToAppearInDaysWithoutSchedule;

                                        if (pLogic.Parameters.ParametersDto.ShowAbsencesColor)
                                        {
                                            try
                                            {
                                                if (!employeeInAbsence)
                                                {
                                                    if (employeeOnVacations)
                                                    {
                                                        backColor = pLogic.Parameters.ParametersDto.VacationsBackColor;
                                                        textColor = pLogic.Parameters.ParametersDto.VacationsTextColor;
                                                    }
                                                    else if (pLogic.Core.VerifyHolidays(searchDateStart, idEmployee))
                                                    {
                                                        backColor = pLogic.Parameters.ParametersDto.HolidaysBackColor;
                                                        textColor = pLogic.Parameters.ParametersDto.HolidaysTextColor;
                                                        descriptionToAppearInDaysWithouSchedule = descriptionToAppearInDaysWithouSchedule + " - " + resources.Resources.Localization.Resx.Holiday;
                                                    }
                                                    else if (BusinessCalendarHelper.IsWeekend(searchDateStart))
                                                    {
                                                        backColor = pLogic.Parameters.ParametersDto.WeekendsBackColor;
                                                        textColor = pLogic.Parameters.ParametersDto.WeekendsTextColor;
                                                    }
                                                }
                                            }
                                            catch
                                            {
                                            }
                                        }

                                        // Filler rows are suppressed only when the current role's
                                        // OnlyIsDataBool and the
                                        // OnlyShowToRolesOnlyIsDataDaysWithErrors parameter are
                                        // both true. A filler day has no record, so unlike record
                                        // rows there is no exception flag that can override this.
                                        if (!pLogic.EmployeeDetails.Role.OnlyIsDataBool || !pLogic.Parameters.ParametersDto.OnlyShowToRolesOnlyIsDataDaysWithErrors)
                                        {
                                            // Filler row: the first ten values are the identity
                                            // fields, the cursor date, its weekday name and
                                            // scheduleText. The 23 remaining columns are empty
                                            // strings, so punches, balances, devices, allocation
                                            // and percentage are blank.
                                            result.Rows.Add(new object[]
                                            {
                                                idEmployee,
                                                employeeRhNumber,
                                                name,
                                                profession,
                                                professionDescription,
                                                costCeneter,
                                                dislocatedText,
                                                searchDateStart,
                                                BusinessCalendarHelper.GetWeekDayName(searchDateStart, 0),
                                                scheduleText,
                                                "",
                                                "",
                                                "",
                                                "",
                                                "",
                                                "",
                                                "",
                                                "",
                                                "",
                                                "",
                                                "",
                                                "",
                                                "",
                                                "",
                                                "",
                                                "",
                                                "",
                                                "",
                                                "",
                                                "",
                                                "",
                                                "",
                                                ""
                                            });
                                        }

                                        // For kept dates this is the advance that moves the while
                                        // loop forward; the skip branch above advances on its own.
                                        searchDateStart = searchDateStart.AddDays(1);
                                    }
                                }
                            }

                            // After the filler loop the cursor equals this record's date, so one
                            // step puts it on the following day. When neither filler parameter is
                            // on, the cursor simply moves one day per record without being
                            // compared to record dates. Example: records on the 1st and 3rd with
                            // AllDaysInReports on: after the 1st the cursor is the 2nd, the 3rd's
                            // filler loop writes the 2nd and stops on the 3rd, and this step moves
                            // it to the 4th.
                            searchDateStart = searchDateStart.AddDays(1);

                            var weekDayName = BusinessCalendarHelper.GetWeekDayName(dateWorkResume, 0);
                            var weekCalc = BusinessCalendarHelper.GetWeekCalc(dateWorkResume);
                            // Punch slots M1 to M10 map in order to the movEntry1/movExit1 through
                            // movEntry5/movExit5 columns. A slot is shown only when its year is
                            // after 2007, otherwise its text stays empty; the 2000-01-01 starting
                            // values fail that same test.
                            var m1 = "";
                            var m2 = "";
                            var m3 = "";
                            var m4 = "";
                            var m5 = "";
                            var m6 = "";
                            var m7 = "";
                            var m8 = "";
                            var m9 = "";
                            var m10 = "";
                            var movLocationList = new List<string>();

                            var mov1 = new DateTime(2000, 1, 1);
                            var mov2 = new DateTime(2000, 1, 1);
                            var mov3 = new DateTime(2000, 1, 1);
                            var mov4 = new DateTime(2000, 1, 1);
                            var mov5 = new DateTime(2000, 1, 1);
                            var mov6 = new DateTime(2000, 1, 1);
                            var mov7 = new DateTime(2000, 1, 1);
                            var mov8 = new DateTime(2000, 1, 1);
                            var mov9 = new DateTime(2000, 1, 1);
                            var mov10 = new DateTime(2000, 1, 1);

                            // Each slot is formatted, marked with a trailing asterisk when it
                            // falls on or after the midnight that follows the record date, and
                            // then looked up for its device. Example: a record dated the 10th with
                            // M1 at 01:30 on the 11th gets the asterisk, because that punch is not
                            // before the 11th at 00:00.
                            if (workResumeAgg.WorkResume.M1.Year > 2007)
                            {
                                mov1 = workResumeAgg.WorkResume.M1;
                                m1 = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(mov1);
                                if (mov1 >= dateWorkResume.Date.AddDays(1))
                                {
                                    m1 = m1 + "*";
                                }

                                // Item1 of the tuple is the device name of the movement whose
                                // timestamp matches this punch to the millisecond. It is empty
                                // when no movement matches or the movement has no device.
                                var movLocation = GetMovementLocation(
                                pLogic,
                                movList,
                                mov1,
                                costCenterAllocationList,
                                dateWorkResume);
                                var location = movLocation.Item1;

                                // Keeps first-seen order while dropping duplicates and empty
                                // names, so a device used for several punches appears only once in
                                // the devices column.
                                if (!movLocationList.Contains(location) && !string.IsNullOrEmpty(location))
                                    movLocationList.Add(location);

                            }
                            // The blocks for M2 through M10 repeat the M1 steps with only the slot
                            // changed, so any change to the punch handling has to be made in all
                            // ten blocks.
                            if (workResumeAgg.WorkResume.M2.Year > 2007)
                            {
                                mov2 = workResumeAgg.WorkResume.M2;
                                m2 = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(mov2);
                                if (mov2 >= dateWorkResume.Date.AddDays(1))
                                {
                                    m2 = m2 + "*";
                                }

                                var movLocation = GetMovementLocation(
                                    pLogic,
                                    movList,
                                    mov2,
                                    costCenterAllocationList,
                                    dateWorkResume);
                                var location = movLocation.Item1;

                                if (!movLocationList.Contains(location) && !string.IsNullOrEmpty(location))
                                    movLocationList.Add(location);

                            }
                            if (workResumeAgg.WorkResume.M3.Year > 2007)
                            {
                                mov3 = workResumeAgg.WorkResume.M3;
                                m3 = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(mov3);
                                if (mov3 >= dateWorkResume.Date.AddDays(1))
                                {
                                    m3 = m3 + "*";
                                }

                                var movLocation = GetMovementLocation(
                                    pLogic,
                                    movList,
                                    mov3,
                                    costCenterAllocationList,
                                    dateWorkResume);
                                var location = movLocation.Item1;

                                if (!movLocationList.Contains(location) && !string.IsNullOrEmpty(location))
                                    movLocationList.Add(location);

                            }
                            if (workResumeAgg.WorkResume.M4.Year > 2007)
                            {
                                mov4 = workResumeAgg.WorkResume.M4;
                                m4 = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(mov4);
                                if (mov4 >= dateWorkResume.Date.AddDays(1))
                                {
                                    m4 = m4 + "*";
                                }

                                var movLocation = GetMovementLocation(
                                    pLogic,
                                    movList,
                                    mov4,
                                    costCenterAllocationList,
                                    dateWorkResume);
                                var location = movLocation.Item1;

                                if (!movLocationList.Contains(location) && !string.IsNullOrEmpty(location))
                                    movLocationList.Add(location);

                            }
                            if (workResumeAgg.WorkResume.M5.Year > 2007)
                            {
                                mov5 = workResumeAgg.WorkResume.M5;
                                m5 = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(mov5);
                                if (mov5 >= dateWorkResume.Date.AddDays(1))
                                {
                                    m5 = m5 + "*";
                                }

                                var movLocation = GetMovementLocation(
                                    pLogic,
                                    movList,
                                    mov5,
                                    costCenterAllocationList,
                                    dateWorkResume);
                                var location = movLocation.Item1;

                                if (!movLocationList.Contains(location) && !string.IsNullOrEmpty(location))
                                    movLocationList.Add(location);

                            }
                            if (workResumeAgg.WorkResume.M6.Year > 2007)
                            {
                                mov6 = workResumeAgg.WorkResume.M6;
                                m6 = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(mov6);
                                if (mov6 >= dateWorkResume.Date.AddDays(1))
                                {
                                    m6 = m6 + "*";
                                }

                                var movLocation = GetMovementLocation(
                                    pLogic,
                                    movList,
                                    mov6,
                                    costCenterAllocationList,
                                    dateWorkResume);
                                var location = movLocation.Item1;

                                if (!movLocationList.Contains(location) && !string.IsNullOrEmpty(location))
                                    movLocationList.Add(location);

                            }
                            if (workResumeAgg.WorkResume.M7.Year > 2007)
                            {
                                mov7 = workResumeAgg.WorkResume.M7;
                                m7 = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(mov7);
                                if (mov7 >= dateWorkResume.Date.AddDays(1))
                                {
                                    m7 = m7 + "*";
                                }

                                var movLocation = GetMovementLocation(
                                    pLogic,
                                    movList,
                                    mov7,
                                    costCenterAllocationList,
                                    dateWorkResume);
                                var location = movLocation.Item1;

                                if (!movLocationList.Contains(location) && !string.IsNullOrEmpty(location))
                                    movLocationList.Add(location);

                            }
                            if (workResumeAgg.WorkResume.M8.Year > 2007)
                            {
                                mov8 = workResumeAgg.WorkResume.M8;
                                m8 = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(mov8);
                                if (mov8 >= dateWorkResume.Date.AddDays(1))
                                {
                                    m8 = m8 + "*";
                                }

                                var movLocation = GetMovementLocation(
                                    pLogic,
                                    movList,
                                    mov8,
                                    costCenterAllocationList,
                                    dateWorkResume);
                                var location = movLocation.Item1;

                                if (!movLocationList.Contains(location) && !string.IsNullOrEmpty(location))
                                    movLocationList.Add(location);

                            }
                            if (workResumeAgg.WorkResume.M9.Year > 2007)
                            {
                                mov9 = workResumeAgg.WorkResume.M9;
                                m9 = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(mov9);
                                if (mov9 >= dateWorkResume.Date.AddDays(1))
                                {
                                    m9 = m9 + "*";
                                }

                                var movLocation = GetMovementLocation(
                                    pLogic,
                                    movList,
                                    mov9,
                                    costCenterAllocationList,
                                    dateWorkResume);
                                var location = movLocation.Item1;

                                if (!movLocationList.Contains(location) && !string.IsNullOrEmpty(location))
                                    movLocationList.Add(location);

                            }
                            if (workResumeAgg.WorkResume.M10.Year > 2007)
                            {
                                mov10 = workResumeAgg.WorkResume.M10;
                                m10 = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(mov10);
                                if (mov10 >= dateWorkResume.Date.AddDays(1))
                                {
                                    m10 = m10 + "*";
                                }

                                var movLocation = GetMovementLocation(
                                    pLogic,
                                    movList,
                                    mov10,
                                    costCenterAllocationList,
                                    dateWorkResume);
                                var location = movLocation.Item1;

                                if (!movLocationList.Contains(location) && !string.IsNullOrEmpty(location))
                                    movLocationList.Add(location);

                            }

                            // The expected and effective text columns come from these time values.
                            // The balance columns further down instead use the numeric
                            // HoursExpectedWork and effective values, switching to the manual
                            // effective value when EfectiveWorkHoursManual is set.
                            var expectedWorkedHoursTime = workResumeAgg.WorkResume.MinWorkHours;
                            var efectiveWorkedHoursTime = workResumeAgg.WorkResume.EfectiveWorkHours;

                            var expectedWorkedHours = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(expectedWorkedHoursTime);
                            var efectiveWorkedHours = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(efectiveWorkedHoursTime);

                            var efectiveWorkedHoursManual = workResumeAgg.WorkResume.EfectiveWorkHoursManual;
                            var efectiveWorkedHoursManualValue = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(workResumeAgg.WorkResume.EfectiveWorkHoursManualValue);

                            // Approved records show ExtraHoursToDisplay as stored. Otherwise the
                            // text starts at 00:00 and, when extra-hour entries exist, is rebuilt
                            // from those entries that are flagged as approved one by one.
                            var extraHours = workResumeAgg.WorkResume.ExtraHoursToDisplay;
                            if (!workResumeAgg.WorkResume.ExtraHoursAproved)
                            {
                                extraHours = "00:00";

                                var extraHoursList = pLogic.WorkResumeRepository.GetWorkResumeExtraHoursListDto(new List<Guid>() { workResumeAgg.WorkResume.IdWorkResume });
                                if (extraHoursList != null && extraHoursList.Count > 0)
                                {
                                    // The sum is built on today's midnight as a base, adding only
                                    // the hour, minute and second of each approved entry's
                                    // ExtraHours, so the date part of the entries is ignored.
                                    // Example: approved entries of 01:20 and 00:50 add 2 hours 10
                                    // minutes to the base, printed as 02:10. With no approved
                                    // entry the base stays at midnight and prints 00:00.
                                    var timeAux = DateTime.Now;
                                    var extraHoursAux = timeAux.Date;
                                    foreach (var extraHour in extraHoursList)
                                    {
                                        if (extraHour.ExtraHoursApproved)
                                        {
                                            var extraHourAux = extraHour.ExtraHours;

                                            timeAux = extraHoursAux.AddHours(extraHourAux.Hour);
                                            timeAux = timeAux.AddMinutes(extraHourAux.Minute);
                                            extraHoursAux = timeAux.AddSeconds(extraHourAux.Second);
                                        }
                                    }
                                    var extraHoursFinal = extraHoursAux;

                                    // Optional rounding to steps of MinTimeForExtraHours minutes.
                                    // The hour is split into 60 / step blocks, and a minute
                                    // strictly inside a block moves to the block's lower edge, or
                                    // to its upper edge when RoundExtraHoursUp is set and the
                                    // offset into the block is at least half a step. Minutes
                                    // exactly on a block edge, including 0, are left as they are.
                                    if (pLogic.Parameters.ParametersDto.RoundExtraHours)
                                    {
                                        var minForExtTime = pLogic.Parameters.ParametersDto.MinTimeForExtraHours;
                                        // Integer division: a step of 15 gives four blocks
                                        // starting at 0, 15, 30 and 45; a step of 25 gives two
                                        // blocks ending at 50, so minutes 51 to 59 lie in no block
                                        // and are not rounded.
                                        var sectors = 60 / minForExtTime;

                                        for (var s = 0; s < sectors; s++)
                                        {
                                            if (s == 0)
                                            {
                                                if (extraHoursFinal.Minute > 0 && extraHoursFinal.Minute < minForExtTime)
                                                {
                                                    //Check if should round up
                                                    if (pLogic.Parameters.ParametersDto.RoundExtraHoursUp)
                                                    {
                                                        // Half a step is computed by integer division before
                                                        // the conversion to double, so a step of 15 gives 7
                                                        // rather than 7.5, and minute 7 already rounds up to
                                                        // 15.
                                                        double middleForMinTimeForExtraHours = pLogic.Parameters.ParametersDto.MinTimeForExtraHours / 2;

                                                        //Round up
                                                        if (extraHoursFinal.Minute >= middleForMinTimeForExtraHours)
                                                        {
                                                            // Rounding up adds the minutes missing to reach the
                                                            // step and clears the seconds; in the first block
                                                            // the target is the step itself, so 0:09 with a step
                                                            // of 15 becomes 0:15.
                                                            extraHoursFinal = extraHoursFinal.AddMinutes(minForExtTime - extraHoursFinal.Minute);
                                                            extraHoursFinal = extraHoursFinal.AddSeconds(-1 * extraHoursFinal.Second);
                                                        }
                                                        else //Round down
                                                        {
                                                            extraHoursFinal = extraHoursFinal.AddMinutes(-1 * extraHoursFinal.Minute);
                                                            extraHoursFinal = extraHoursFinal.AddSeconds(-1 * extraHoursFinal.Second);
                                                        }
                                                    }
                                                    else //Round down
                                                    {
                                                        extraHoursFinal = extraHoursFinal.AddMinutes(-1 * extraHoursFinal.Minute);
                                                        extraHoursFinal = extraHoursFinal.AddSeconds(-1 * extraHoursFinal.Second);
                                                    }
                                                }
                                            }
                                            else if (extraHoursFinal.Minute > minForExtTime * s && extraHoursFinal.Minute < (minForExtTime * (s + 1)))
                                            {
                                                //Check if should round up
                                                if (pLogic.Parameters.ParametersDto.RoundExtraHoursUp)
                                                {
                                                    double middleForMinTimeForExtraHours = pLogic.Parameters.ParametersDto.MinTimeForExtraHours / 2;

                                                    // minAux is the offset into the current block.
                                                    // Example with a step of 15 and minute 37: the block
                                                    // runs from 30 to 45, the offset is 7, which meets
                                                    // the half step of 7, so 8 minutes are added to
                                                    // reach 45. Minute 36 has an offset of 6 and goes
                                                    // down to 30, as does 37 when rounding up is off.
                                                    int minAux = extraHoursFinal.Minute - (minForExtTime * s);
                                                    if (minAux >= middleForMinTimeForExtraHours)
                                                    {
                                                        // After rounding up, the minute lands exactly on the
                                                        // next block edge, which the strict comparisons of
                                                        // later iterations leave untouched, so a value is
                                                        // rounded at most once. Rounding up from the last
                                                        // block moves it to minute 0 of the next hour.
                                                        extraHoursFinal = extraHoursFinal.AddMinutes(minForExtTime - minAux);
                                                        extraHoursFinal = extraHoursFinal.AddSeconds(-1 * extraHoursFinal.Second);
                                                    }
                                                    else
                                                    {
                                                        int offset = extraHoursFinal.Minute;
                                                        // Moves back to the block's lower edge by adding
                                                        // (step × s) − minute. Example with a step of 15, s
                                                        // = 2 and minute 33: adds −3 to reach 30.
                                                        extraHoursFinal = extraHoursFinal.AddMinutes((minForExtTime * s) - offset);
                                                        extraHoursFinal = extraHoursFinal.AddSeconds(-1 * extraHoursFinal.Second);
                                                    }
                                                }
                                                else //Round down
                                                {
                                                    int offset = extraHoursFinal.Minute;
                                                    extraHoursFinal = extraHoursFinal.AddMinutes((minForExtTime * s) - offset);
                                                    extraHoursFinal = extraHoursFinal.AddSeconds(-1 * extraHoursFinal.Second);
                                                }
                                            }
                                        }
                                    }
                                    // Hour and minute are zero-padded by hand to two digits each,
                                    // so 2 hours 5 minutes becomes 02:05; only the DateTime's Hour
                                    // and Minute are read.
                                    var extraString = $"{(extraHoursFinal.Hour >= 10 ? $"{extraHoursFinal.Hour}" : $"0{extraHoursFinal.Hour}")}" + ":" +
                                                      $"{(extraHoursFinal.Minute >= 10 ? $"{extraHoursFinal.Minute}" : $"0{extraHoursFinal.Minute}")}";

                                    extraHours = extraString;
                                }
                            }
                            var extraTime = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(workResumeAgg.WorkResume.ExtraHours);
                            var lateTime = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(workResumeAgg.WorkResume.LateTime);

                            var workInformation = workResumeAgg.WorkInformation.Name;

                            // Written to the absenceInfo column of this day's record row.
                            var absenceDescription = workResumeAgg.WorkResume.AbsenceDescription;

                            var hasExceptions = false;

                            var falta = workResumeAgg.WorkResume.Fault;
                            // HasExceptions is an integer flag and only the value 1 counts; it
                            // lets this day's row through the role filter below.
                            if (workResumeAgg.WorkResume.HasExceptions == 1)
                            {
                                hasExceptions = true;
                            }

                            var expectedWorkedHoursFloat = workResumeAgg.WorkResume.HoursExpectedWork;
                            // The balance uses the manual effective value when the record was
                            // edited manually, otherwise the full effective value. The same choice
                            // is repeated for every earlier day in the month loop, so daily and
                            // monthly balances are computed the same way.
                            var efectiveWorkedHoursFloat = efectiveWorkedHoursManual
                                ? workResumeAgg.WorkResume.HoursEfectiveWorkManualValue
                                : workResumeAgg.WorkResume.FullEfectiveWorkHoursValue;
                            var lessHoursFloat = workResumeAgg.WorkResume.HoursLateTime;
                            var extraHoursFloat = workResumeAgg.WorkResume.HoursExtra;
                            var efectiveWorkedTextColor = workResumeAgg.WorkResume.TextColor;
                            var efectiveWorkedBackColor = workResumeAgg.WorkResume.BackColor;

                            // Record rows are hidden from roles with OnlyIsDataBool only when
                            // OnlyShowToRolesOnlyIsDataDaysWithErrors is set and the day has no
                            // exception. Hidden days add nothing to totalEmployees either, since
                            // that update sits inside this block.
                            if (!pLogic.EmployeeDetails.Role.OnlyIsDataBool || !pLogic.Parameters.ParametersDto.OnlyShowToRolesOnlyIsDataDaysWithErrors || hasExceptions)
                            {
                                var lessWorkedHours = "";
                                var lessWorkedHoursMonth = "";
                                var plusWorkedHours = "";
                                var plusWorkedHoursMonth = "";
                                var extraWorkedHoursMonth = "";
                                // The difference is passed to TimeSpan.FromMinutes, so these float
                                // values count minutes. Example: expected 480 and effective 450
                                // give −30, shown as 00:30 in the less-hours column and 00:00 in
                                // the plus-hours column. A zero difference takes the else branch
                                // and shows 00:00 in both.
                                var floatDiff = efectiveWorkedHoursFloat - expectedWorkedHoursFloat;
                                if (floatDiff < 0)
                                {
                                    lessWorkedHours = TimeSpan.FromMinutes(floatDiff * -1).ToString(@"hh\:mm");
                                    plusWorkedHours = "00:00";
                                }
                                else
                                {
                                    plusWorkedHours = TimeSpan.FromMinutes(floatDiff).ToString(@"hh\:mm");
                                    lessWorkedHours = "00:00";
                                }
                                // Month-to-date accumulators for this record: the sum of negative
                                // differences, the sum of positive differences, and extra time in
                                // hours.
                                var lessClockMonthFloat = 0f;
                                float extraClockMonthFloat = 0f;
                                var extraClockMonthTime = 0.0;


                                // Running totals cover this employee's records from the first of
                                // the record's month up to, but not including, the record's own
                                // date, so the month columns show the balance before this day.
                                // Example: for a record on the 12th, records from the 1st to the
                                // 11th are summed, including lead-in days before searchStart.
                                foreach (var workResumeAggItem in workResumeAggregateList.Where(x => x.WorkResume.Date >= new DateTime(dateWorkResume.Year, dateWorkResume.Month, 1) && x.WorkResume.Date < dateWorkResume).ToList())
                                {
                                    // The balance difference is added before the try block, so it
                                    // still counts when the extra-hours part for the same day
                                    // fails.
                                    floatDiff = (workResumeAggItem.WorkResume.EfectiveWorkHoursManual ? workResumeAggItem.WorkResume.HoursEfectiveWorkManualValue : workResumeAggItem.WorkResume.FullEfectiveWorkHoursValue) - workResumeAggItem.WorkResume.HoursExpectedWork;
                                    if (floatDiff < 0)
                                    {
                                        lessClockMonthFloat += floatDiff;
                                    }
                                    else
                                    {
                                        extraClockMonthFloat += floatDiff;
                                    }

                                    // An error for one day, such as extra-hour text that does not
                                    // convert to two numbers, drops only that day's extra hours
                                    // from the monthly sum, and the loop continues with the next
                                    // day.
                                    try
                                    {
                                        // Same approval rule as for the current day: approved days
                                        // contribute ExtraHoursToDisplay, others the rounded sum
                                        // of their approved entries, and 00:00 when they have no
                                        // entries.
                                        var extraHourAux = "00:00";
                                        if (!workResumeAggItem.WorkResume.ExtraHoursAproved)
                                        {
                                            var extraHoursList = pLogic.WorkResumeRepository.GetWorkResumeExtraHoursListDto(new List<Guid>() { workResumeAggItem.WorkResume.IdWorkResume });
                                            if (extraHoursList != null && extraHoursList.Count > 0)
                                            {
                                                var timeAux = DateTime.Now;
                                                var extraHoursAux = timeAux.Date;
                                                foreach (var extraHour in extraHoursList)
                                                {
                                                    if (extraHour.ExtraHoursApproved)
                                                    {
                                                        var extraHourAux2 = extraHour.ExtraHours;

                                                        timeAux = extraHoursAux.AddHours(extraHourAux2.Hour);
                                                        timeAux = timeAux.AddMinutes(extraHourAux2.Minute);
                                                        extraHoursAux = timeAux.AddSeconds(extraHourAux2.Second);
                                                    }
                                                }
                                                {
                                                    // Same rounding as for the current day; the two
                                                    // copies have to be changed together to keep the
                                                    // daily and monthly extra hours consistent.
                                                    var extraHoursFinal = extraHoursAux;

                                                    if (pLogic.Parameters.ParametersDto.RoundExtraHours)
                                                    {
                                                        var minForExtTime = pLogic.Parameters.ParametersDto.MinTimeForExtraHours;
                                                        var sectors = 60 / minForExtTime;

                                                        for (var s = 0; s < sectors; s++)
                                                        {
                                                            if (s == 0)
                                                            {
                                                                if (extraHoursFinal.Minute > 0 && extraHoursFinal.Minute < minForExtTime)
                                                                {
                                                                    //Check if should round up
                                                                    if (pLogic.Parameters.ParametersDto.RoundExtraHoursUp)
                                                                    {
                                                                        double middleForMinTimeForExtraHours = pLogic.Parameters.ParametersDto.MinTimeForExtraHours / 2;

                                                                        //Round up
                                                                        if (extraHoursFinal.Minute >= middleForMinTimeForExtraHours)
                                                                        {
                                                                            extraHoursFinal = extraHoursFinal.AddMinutes(minForExtTime - extraHoursFinal.Minute);
                                                                            extraHoursFinal = extraHoursFinal.AddSeconds(-1 * extraHoursFinal.Second);
                                                                        }
                                                                        else //Round down
                                                                        {
                                                                            extraHoursFinal = extraHoursFinal.AddMinutes(-1 * extraHoursFinal.Minute);
                                                                            extraHoursFinal = extraHoursFinal.AddSeconds(-1 * extraHoursFinal.Second);
                                                                        }
                                                                    }
                                                                    else //Round down
                                                                    {
                                                                        extraHoursFinal = extraHoursFinal.AddMinutes(-1 * extraHoursFinal.Minute);
                                                                        extraHoursFinal = extraHoursFinal.AddSeconds(-1 * extraHoursFinal.Second);
                                                                    }
                                                                }
                                                            }
                                                            else if (extraHoursFinal.Minute > minForExtTime * s && extraHoursFinal.Minute < (minForExtTime * (s + 1)))
                                                            {
                                                                //Check if should round up
                                                                if (pLogic.Parameters.ParametersDto.RoundExtraHoursUp)
                                                                {
                                                                    double middleForMinTimeForExtraHours = pLogic.Parameters.ParametersDto.MinTimeForExtraHours / 2;

                                                                    int minAux = extraHoursFinal.Minute - (minForExtTime * s);
                                                                    if (minAux >= middleForMinTimeForExtraHours)
                                                                    {
                                                                        extraHoursFinal = extraHoursFinal.AddMinutes(minForExtTime - minAux);
                                                                        extraHoursFinal = extraHoursFinal.AddSeconds(-1 * extraHoursFinal.Second);
                                                                    }
                                                                    else
                                                                    {
                                                                        int offset = extraHoursFinal.Minute;
                                                                        extraHoursFinal = extraHoursFinal.AddMinutes((minForExtTime * s) - offset);
                                                                        extraHoursFinal = extraHoursFinal.AddSeconds(-1 * extraHoursFinal.Second);
                                                                    }
                                                                }
                                                                else //Round down
                                                                {
                                                                    int offset = extraHoursFinal.Minute;
                                                                    extraHoursFinal = extraHoursFinal.AddMinutes((minForExtTime * s) - offset);
                                                                    extraHoursFinal = extraHoursFinal.AddSeconds(-1 * extraHoursFinal.Second);
                                                                }
                                                            }
                                                        }
                                                    }
                                                    var extraString = $"{(extraHoursFinal.Hour >= 10 ? $"{extraHoursFinal.Hour}" : $"0{extraHoursFinal.Hour}")}" + ":" +
                                                                      $"{(extraHoursFinal.Minute >= 10 ? $"{extraHoursFinal.Minute}" : $"0{extraHoursFinal.Minute}")}";
                                                    extraHourAux = extraString;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            extraHourAux = workResumeAggItem.WorkResume.ExtraHoursToDisplay;
                                        }

                                        {
                                            // Text of the form HH:mm is added as fractional hours,
                                            // while text without a colon adds nothing. Example:
                                            // 01:45 adds 1.75.
                                            var hours = extraHourAux.Split(':');
                                            if (hours.Length > 1)
                                            {
                                                extraClockMonthTime = extraClockMonthTime + new TimeSpan(Convert.ToInt32(hours[0]), Convert.ToInt32(hours[1]), 0).TotalHours;
                                            }
                                        }


                                    }
                                    catch
                                    { }
                                }

                                // The sum of negative differences is negated before formatting,
                                // and FormatTotalHours prints whole hours beyond 24, so a month
                                // total of 1,530 minutes shows as 25:30.
                                lessWorkedHoursMonth = FormatTotalHours(TimeSpan.FromMinutes(lessClockMonthFloat * -1));
                                plusWorkedHoursMonth = FormatTotalHours(TimeSpan.FromMinutes(extraClockMonthFloat));

                                // The extra total is accumulated in hours rather than minutes,
                                // which is why FromHours is used here.
                                extraWorkedHoursMonth = FormatTotalHours(TimeSpan.FromHours(extraClockMonthTime));

                                // First allocation whose start date is on or before the record
                                // date and whose end date is on or after it, with a default end
                                // date meaning still open. When several allocations cover the day,
                                // the first in list order wins.
                                var costAllocation = costCenterAllocationList
                                        .FirstOrDefault(a => dateWorkResume.Date >= a.StartDate.Date && (a.EndDate == default(DateTime) || dateWorkResume.Date <= a.EndDate.Date));

                                var costCenterCode = "";
                                var costCenterName = "";
                                if (costAllocation != null)
                                {
                                    // Code and name come from the cached cost-center table; an
                                    // allocation whose cost center is not there leaves both empty,
                                    // and the day then adds nothing to totalEmployees.
                                    var costCenter = pLogic.AuxiliarTables.CostCenters.FirstOrDefault(c => c.IdCostCenter == costAllocation.IdCostCenter);
                                    if (costCenter != null)
                                    {
                                        costCenterCode = costCenter.Code;
                                        costCenterName = costCenter.Name;
                                    }
                                }

                                // Record row in the column order declared at the top. affectation
                                // gets costCenterName, devices the joined device names and
                                // percentage the one-decimal text. costCeneter in the sixth column
                                // is the employee's own cost center found earlier, which can
                                // differ from the day's allocation.
                                result.Rows.Add(new object[]
                                        {
                            idEmployee,
                            employeeRhNumber,
                            name,
                            profession,
                            professionDescription,
                            costCeneter,
                            dislocatedText,
                            dateWorkResume,
                            BusinessCalendarHelper.GetWeekDayName(dateWorkResume, 0),
                            scheduleText,
                            m1,
                            m2,
                            m3,
                            m4,
                            m5,
                            m6,
                            m7,
                            m8,
                            m9,
                            m10,
                            expectedWorkedHours,
                            efectiveWorkedHours,
                            lessWorkedHours,
                            lessWorkedHoursMonth,
                            plusWorkedHours,
                            plusWorkedHoursMonth,
                            extraHours,
                            extraWorkedHoursMonth,
                            absenceDescription,
                            string.Join(", ", movLocationList),
                            costCenterName,
                            costCenterCode,
                            percentage2Decimals
                                        });

                                if (!string.IsNullOrEmpty(costCenterCode))
                                {
                                    // DataTable.Select filter on the string column; single quotes
                                    // in the code are doubled because the filter syntax uses them
                                    // to delimit the literal.
                                    var totalRows = totalEmployees.Select("costCenterCode = '" + costCenterCode.Replace("'", "''") + "'");
                                    if (totalRows.Length == 0)
                                    {
                                        // The new row keeps the employee of the first day that
                                        // reached this code; percentage is stored as a double so
                                        // later days can be added to it.
                                        totalEmployees.Rows.Add(new object[]
                                        {
                                 idEmployee,
                                 employeeRhNumber,
                                 name,
                                 costCenterCode,
                                 costCenterName,
                                 percentage
                                        });
                                    }
                                    else
                                    {
                                        // Adds the two-decimal share of this day. Example: an
                                        // employee with four reported days, all under code X,
                                        // contributes 25 four times, giving 100; another employee
                                        // with days under X adds to the same row.
                                        totalRows[0]["percentage"] = Convert.ToDouble(totalRows[0]["percentage"]) + percentage;
                                    }
                                }
                            }


                        }

                        // Added once per employee with any fetched record, even when every record
                        // precedes searchStart and no day row was written.
                        selectedEmployees.Rows.Add(new object[]
                        {
                        idEmployee,
                        employeeRhNumber,
                        name,
                        profession,
                        professionDescription,
                        costCeneter,
                        dislocatedText
                        });
                    }

                    // Trailing filler rows run from the cursor up to, but not including,
                    // searchStop, and only when both parameters are on, while the in-gap filler
                    // needs just one. They are also written for employees without any record,
                    // starting at searchStart.
                    if (pLogic.Parameters.ParametersDto.AllDaysInReports && pLogic.Parameters.ParametersDto.ShowExpectedHoursInAllReportDays)
                    {
                        while (searchDateStart < searchStop)
                        {
                            // number is still 0 when no record on or after searchStart set it, so
                            // the employee is looked up in the auxiliary table. If it is missing
                            // there, or its Number is also 0, no trailing row is written but the
                            // loop still runs to the end of the range.
                            if (number == 0)
                            {
                                var employeeDto = pLogic.AuxiliarTables.Employees.FirstOrDefault(e => e.IdEmployees == Guid.Parse(idEmployee));
                                if (employeeDto != null)
                                {
                                    number = employeeDto.Number;
                                    name = employeeDto.Name;
                                    var nameDept = pLogic.AuxiliarTables.Departments.FirstOrDefault(x => x.IdDepartment == employeeDto.IdDepartment);
                                    department = (nameDept != null) ? nameDept.Name : "";
                                }
                            }

                            if (number != 0)
                            {
                                // Same expected-hours, absence and vacation evaluation as the
                                // in-gap filler, applied to the cursor date.
                                var expectedHoursLoop = "";
                                var absenceInfoLoop = "";
                                var absenceBackColorLoop = "";
                                var absenceTextColorLoop = "";
                                var employeeOnVacations = false;
                                var employeeInAbsence = false;

                                if (pLogic.Parameters.ParametersDto.ShowExpectedHoursInAllReportDays)
                                {
                                    var startDate = searchDateStart.Date;
                                    var endDate = startDate.AddDays(1).AddSeconds(-1);

                                    if (employeeSchedules.ContainsKey(searchDateStart.Date))
                                    {
                                        if (employeeSchedules[searchDateStart.Date].EmployeeHasSchedule && !pLogic.Core.VerifyHolidays(searchDateStart, idEmployee))
                                        {
                                            var schedule = employeeSchedules[searchDateStart.Date];
                                            expectedHoursLoop = schedule.MinWorkHours.ToString("HH:mm");
                                            startDate = schedule.StartOfDay;
                                            endDate = schedule.EndOfDay;
                                            var isento = schedule.Isento;
                                        }
                                    }

                                    //Verificar faltas do colaborador
                                    var absenceList = pLogic.AbsenceRepository.GetAbsencesWithReasonListDto(new List<Guid>() { Guid.Parse(idEmployee) }, startDate, endDate);
                                    if (absenceList != null && absenceList.Count > 0)
                                    {
                                        employeeInAbsence = true;

                                        absenceBackColorLoop = absenceList[0].Reason.BackColor ?? "";
                                        absenceTextColorLoop = absenceList[0].Reason.TextColor ?? "";
                                        absenceInfoLoop = AbsenceHelper.BuildAbsenceInfo(absenceList, false, false, false);
                                    }

                                    //Verificar se o colaborador está de férias na data atual
                                    employeeOnVacations = pLogic.Core.IsEmployeeOnVacations(idEmployee, searchDateStart, out _);
                                    if (employeeOnVacations)
                                    {
                                        absenceInfoLoop = absenceInfoLoop.Trim() == "" ? resources.Resources.Localization.Resx.Vacations : absenceInfoLoop + " | " + resources.Resources.Localization.Resx.Vacations;
                                    }
                                }

                                if (!pLogic.Parameters.ParametersDto.AllDaysInReports && expectedHoursLoop == "")
                                {
                                    searchDateStart = searchDateStart.AddDays(1);
                                    continue;
                                }
                                else
                                {
                                    var textColor = "";
                                    var backColor = "";
                                    var descriptionToAppearInDaysWithouSchedule = pLogic.Parameters.ParametersDto.DescriptionToAppearInDaysWithoutSchedule;
                                    if (pLogic.Parameters.ParametersDto.ShowAbsencesColor)
                                    {
                                        try
                                        {
                                            if (!employeeInAbsence)
                                            {
                                                if (employeeOnVacations)
                                                {
                                                    backColor = pLogic.Parameters.ParametersDto.VacationsBackColor;
                                                    textColor = pLogic.Parameters.ParametersDto.VacationsTextColor;
                                                }
                                                else if (pLogic.Core.VerifyHolidays(searchDateStart, idEmployee))
                                                {
                                                    backColor = pLogic.Parameters.ParametersDto.HolidaysBackColor;
                                                    textColor = pLogic.Parameters.ParametersDto.HolidaysTextColor;
                                                    descriptionToAppearInDaysWithouSchedule = descriptionToAppearInDaysWithouSchedule + " - " + resources.Resources.Localization.Resx.Holiday;
                                                }
                                                else if (BusinessCalendarHelper.IsWeekend(searchDateStart))
                                                {
                                                    backColor = pLogic.Parameters.ParametersDto.WeekendsBackColor;
                                                    textColor = pLogic.Parameters.ParametersDto.WeekendsTextColor;
                                                }
                                            }
                                        }
                                        catch
                                        {
                                        }
                                    }

                                    if (!pLogic.EmployeeDetails.Role.OnlyIsDataBool || !pLogic.Parameters.ParametersDto.OnlyShowToRolesOnlyIsDataDaysWithErrors)
                                    {
                                        // Trailing filler row. Unlike the in-gap version it leaves
                                        // profession, its description, cost center and dislocated
                                        // text empty, and employeeRhNumber is empty when no record
                                        // set it.
                                        result.Rows.Add(new object[]
                                        {
                                                idEmployee,
                                                employeeRhNumber,
                                                name,
                                                "",
                                                "",
                                                "",
                                                "",
                                                searchDateStart,
                                                BusinessCalendarHelper.GetWeekDayName(searchDateStart, 0),
                                                scheduleText,
                                                "",
                                                "",
                                                "",
                                                "",
                                                "",
                                                "",
                                                "",
                                                "",
                                                "",
                                                "",
                                                "",
                                                "",
                                                "",
                                                "",
                                                "",
                                                "",
                                                "",
                                                "",
                                                "",
                                                "",
                                                "",
                                                "",
                                                ""
                                        });
                                    }
                                }
                            }
                            // The cursor advances on every path, including days without an
                            // employee number, so the loop always reaches searchStop.
                            searchDateStart = searchDateStart.AddDays(1);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Any failure after the tables are created is logged and not rethrown, and the
                // method returns the rows added up to that point, so the tables may hold only part
                // of the report.
                AppLog.Log.Error("", ex);
            }

            // Same instance as the ref result parameter.
            return result;
        }

        /// <summary>
        /// Finds the movement whose timestamp equals the punch when both are formatted down to
        /// milliseconds, and returns its device name with the name and code of the cost-center
        /// allocation active on date. The allocation part depends only on date and the allocation
        /// list, but is filled only when a movement matched. A null movement list, or no match,
        /// yields three empty strings.
        /// </summary>
        public static (string, string, string) GetMovementLocation(
            ILogicContext pLogic,
            List<MovementAggregateDto> movementList,
            DateTime movement,
            List<domain.Entities.EmployeeCostCenterAllocationDto> employeesCostCenterAllocationList,
            DateTime date)
        {
            string device = "";
            string location = "";
            string locationCode = "";

            if (movementList != null)
            {
                // Comparing formatted text ignores ticks below a millisecond and the DateTimeKind.
                // When several movements share the timestamp, the first one in list order wins.
                var movementLocationAux = movementList.FirstOrDefault(m => m.Movement.Date.ToString("yyyy-MM-dd HH:mm:ss.fff") == movement.ToString("yyyy-MM-dd HH:mm:ss.fff"));

                if (movementLocationAux != null)
                {
                    device = movementLocationAux.Device?.Name ?? "";

                    if (employeesCostCenterAllocationList != null)
                    {
                        // Same active-on-date rule as in ConsultData: starts on or before date and
                        // ends on or after it, or has a default end date.
                        var allocation = employeesCostCenterAllocationList.FirstOrDefault(a => date.Date >= a.StartDate.Date && (a.EndDate == default || date.Date <= a.EndDate.Date));
                        if (allocation != null)
                        {
                            var costCenter = pLogic.AuxiliarTables.CostCenters.FirstOrDefault(c => c.IdCostCenter == allocation.IdCostCenter);
                            if (costCenter != null)
                            {
                                location = costCenter.Name;
                                locationCode = costCenter.Code;
                            }
                        }
                    }
                }
            }

            return (device, location, locationCode);
        }

        /// <summary>
        /// Formats a duration as whole total hours with at least two digits, a colon and the minute
        /// component. Example: 1 day 2 hours 5 minutes prints 26:05, where TimeSpan's own hh format
        /// would print 02.
        /// </summary>
        private static string FormatTotalHours(TimeSpan value)
        {
            return ((int)value.TotalHours).ToString("00") + ":" + value.ToString(@"mm");
        }
    }
}
