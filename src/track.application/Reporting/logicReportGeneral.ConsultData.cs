/*
 * Builds the general report as in-memory DataTables: a result table with one row per selected
 * employee and day, copies of those rows in absences, delays, extra hours and faults tables, and
 * for each of these a table listing the employees that appear in it once. Work resumes for all
 * employees and the whole period come from one repository call; movements, schedules, absences and
 * vacations are then loaded per employee only when a flag or parameter needs them. Each day from
 * start to stop either gets a full row from its work resume or, with no work resume, an optional
 * day-off row, and the row just added is then sorted by its kind flags. Any exception stops the
 * work, is logged, and the tables are returned as filled so far.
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
using track.domain.Constants;
using track.domain.Entities;
using track.domain.Helpers;
using track.infrastructure.logging;
using track.resources.Resources.Localization;

namespace track.application.Reporting
{
    public partial class logicReportGeneral
    {
        // The columns AddRow and AddDefaultDayOffRow write, in their order; text unless typedColumns says otherwise
        private static readonly string[] resultColumns = (
            "idEmployee number name depName date dateStr weekDayName weekCalc movEntry1 movExit1 movEntry2 movExit2 movEntry3 movExit3 movEntry4 movExit4 " +
            "movEntry5 movExit5 expectedHours efectiveHoursOriginal extraHours late extraInfo absenceInfo hasErrors HoursExpectedWork HoursEfectiveWork " +
            "HoursLateTime HoursExtra textColor backColor rhEmployeeNumber scheduleInfo packageHoursMonthBefore packageHoursBalanceDay packageHoursBalanceMonth " +
            "packageHoursBalanceMonthAccumulated idWorkResume m1 m2 m3 m4 m5 m6 m7 m8 m9 m10 startOfDay endOfDay nightWork extraHoursOriginalValue " +
            "extraHoursManualValue extraHoursToDisplay extraHoursAproved packageHoursBalanceDayManual idHoursPackageResume packageHoursBalanceDayOriginal " +
            "hourPackageApproved systemAbsencesDeleted closed movementsDetails exists faults extraHoursDefault extraHoursFirstExtraHour extraHoursSecondExtraHour " +
            "extraHoursThirdExtraHour extraHoursSaturdays extraHoursSundays extraHoursHolidays extraHoursDay extraHoursNight extraHoursNocturnal " +
            "extraHoursUntilLimit extraHoursAfterLimit extraHoursOnDayOff extraHoursWorkOnHolidays extraHoursWorkOnSundays extraHoursWorkOnSaturdays " +
            "extraHoursFirstExtraHourNight extraHoursSecondExtraHourNight extraHoursOnDayOffNight zones efectiveWorkHoursManual efectiveWorkHoursManualValue " +
            "efectiveHours fullEfectiveWorkHours closedToEmployees observations diurnalWork hasVacations hasAbsences isDayOff").Split(' ');

        /// <summary>
        /// Columns whose type is not string, looked up by name when result is built; a column found
        /// in no group falls back to string, so "weekCalc" becomes int while "dateStr" stays
        /// string.
        /// </summary>
        private static readonly (Type type, string[] columns)[] typedColumns =
        {
            (typeof(int), new[] { "number", "weekCalc" }),
            (typeof(float), new[] { "HoursExpectedWork", "HoursEfectiveWork", "HoursLateTime", "HoursExtra" }),
            (typeof(DateTime), new[] { "date", "m1", "m2", "m3", "m4", "m5", "m6", "m7", "m8", "m9", "m10", "startOfDay", "endOfDay" }),
            (typeof(bool), new[] { "extraHoursAproved", "hourPackageApproved", "systemAbsencesDeleted", "closed", "exists", "faults", "efectiveWorkHoursManual", "closedToEmployees" })
        };

        /// <summary>
        /// General report: one row per employee and day of the period, from the day's work resume (movements, hours,
        /// absences, vacations); a day without a work resume gets a day-off row when AllDaysInReports is set, or when
        /// ShowExpectedHoursInAllReportDays is set and the day has a schedule (then with the day's absences and vacations).
        /// The absences/delays/extra hours/faults tables hold copies of the result rows of that kind, each with its employees.
        /// </summary>
        public static DataTable ConsultData(ILogicContext pLogic, ArrayList selectedIdEmployees, DateTime searchStart, DateTime searchStop, bool showAbsencesColor,
            bool showAbsenceDetails, bool showAbsenceCode, bool showAbsenceOnlyName, bool showMovementsDetails, bool showMovementsDetailsInObservations,
            ref DataTable result, ref DataTable selectedEmployees, ref DataTable resultAbsences, ref DataTable selectedEmployeesAbsences,
            ref DataTable resultDelays, ref DataTable selectedEmployeesDelays, ref DataTable resultExtraHours, ref DataTable selectedEmployeesExtraHours,
            ref DataTable resultFaults, ref DataTable selectedEmployeesFaults, ref DataTable totals,
            bool randomId, bool getParamExtraHours, bool showMovementsOrigin, bool showZones, bool includeLateOnFault,
            bool paramExtraHoursFormatHHmm, bool extraHoursSaturdaySundayHolidayHasDayOff, bool getResume)
        {
            result = new DataTable();
            // FirstOrDefault returns a default tuple whose type is null when no group holds the
            // column, and the null-coalescing then picks string; if a name sat in two groups, the
            // first group listed would win.
            foreach (string column in resultColumns)
                result.Columns.Add(column, typedColumns.FirstOrDefault(x => x.columns.Contains(column)).type ?? typeof(string));
            // Clone copies only the schema, so the four kind tables share every result column and
            // ImportRow later carries each value across unchanged.
            resultAbsences = result.Clone();
            resultDelays = result.Clone();
            resultExtraHours = result.Clone();
            resultFaults = result.Clone();

            // The column order matches the values AddEmployee passes to Rows.Add, so the two must
            // change together.
            selectedEmployees = new DataTable();
            selectedEmployees.Columns.Add("idEmployee", typeof(string));
            selectedEmployees.Columns.Add("number", typeof(int));
            selectedEmployees.Columns.Add("name", typeof(string));
            selectedEmployees.Columns.Add("depName", typeof(string));
            selectedEmployees.Columns.Add("rhEmployeeNumber", typeof(string));
            selectedEmployeesAbsences = selectedEmployees.Clone();
            selectedEmployeesDelays = selectedEmployees.Clone();
            selectedEmployeesExtraHours = selectedEmployees.Clone();
            selectedEmployeesFaults = selectedEmployees.Clone();

            // Totals per employee (getResume: extra hours by type, unjustified and late absences) are not built here: it stays empty,
            // as do the columns of extra hours by type (getParamExtraHours, paramExtraHoursFormatHHmm, extraHoursSaturdaySundayHolidayHasDayOff)
            // and of hour packages (packageHours*, idHoursPackageResume, hourPackageApproved)
            totals = new DataTable();

            // Nothing is rethrown: on any failure the tables keep the schemas and rows built up to
            // that point and the caller receives them as a normal result.
            try
            {
                // Each ArrayList item is read through ToString and must be Guid text; any other
                // value makes Guid.Parse throw, which the catch below logs before any row is
                // added.
                var idList = selectedIdEmployees.Cast<object>().Select(x => Guid.Parse(x.ToString())).ToList();
                var parameters = pLogic.Parameters.ParametersDto;
                DateTime start = searchStart.Date;
                // The period covers whole days: a start at 14:30 on day D becomes D 00:00 and a
                // stop at 09:00 on day E becomes E 23:59:59, so the day loop below includes E.
                DateTime stop = AppConstants.GetEndDay(searchStop);
                // allDays only lets the branch for days without a work resume run; whether such a
                // day really gets a row is decided again at the AddDefaultDayOffRow call.
                bool allDays = parameters.AllDaysInReports || parameters.ShowExpectedHoursInAllReportDays;
                // True only when both the role flag and the parameter are set; a missing
                // EmployeeDetails or Role counts as false. When true, only days with exceptions
                // get rows and days without a work resume get none.
                bool onlyDaysWithErrors = (pLogic.EmployeeDetails?.Role?.OnlyIsDataBool ?? false) && parameters.OnlyShowToRolesOnlyIsDataDaysWithErrors;
                bool needMovements = showMovementsOrigin || showMovementsDetails || showMovementsDetailsInObservations || showZones;

                // One query for all selected employees over the whole period; the loop below
                // filters it per employee.
                var workResumes = pLogic.WorkResumeRepository.GetWorkResumeAggregate(idList, start, stop, false, false, false, false, false, false, true);

                foreach (Guid idEmployees in idList)
                {
                    var employeeDays = workResumes.Where(x => x.WorkResume.IdEmployee == idEmployees).ToList();
                    if (employeeDays.Count == 0)
                        continue; // no work resume in the period: the employee is left out, as in the work resume report

                    string idEmployee = idEmployees.ToString();
                    // Employee and department data come from the first aggregate of the employee;
                    // a missing department gives an empty name.
                    EmployeeDto employee = employeeDays[0].Employee;
                    string depName = employeeDays[0].Department?.Name ?? string.Empty;

                    // The query ends one day after stop, so movements after midnight of the last
                    // day remain in the list that GetMovementLocation receives for marks past
                    // midnight.
                    var movements = needMovements
                        ? pLogic.MovementRepository.GetAggregateList(new MovementAggregateFilter { EmployeeIds = new List<Guid> { idEmployees }, StartDate = start, EndDate = stop.AddDays(1) })
                        : new List<MovementAggregateDto>();
                    // Schedules, absences and vacations are only needed for the schedule, absence
                    // and vacation details of days without a work resume; without
                    // ShowExpectedHoursInAllReportDays they stay empty, so those days show neither
                    // absences nor vacations.
                    var schedules = parameters.ShowExpectedHoursInAllReportDays
                        ? pLogic.Core.GetSchedulesDictionary(idEmployees, start.AddDays(-1), stop.AddDays(1), false)
                        : new Dictionary<DateTime, ScheduleDto>();
                    var absences = parameters.ShowExpectedHoursInAllReportDays
                        ? pLogic.AbsenceRepository.GetAbsencesWithReasonListDto(new List<Guid> { idEmployees }, start, stop)
                        : new List<AbsenceWithReasonDto>();
                    var vacations = parameters.ShowExpectedHoursInAllReportDays
                        ? pLogic.VacationRepository.GetVacationListDto(new List<Guid> { idEmployees }, start, stop)
                        : new List<VacationDto>();

                    // Both ends are midnights, so a period of three calendar days runs three
                    // times.
                    for (DateTime day = start; day <= stop.Date; day = day.AddDays(1))
                    {
                        // Remembers the row count so the code after the branches can tell whether
                        // this day added a row and where it sits.
                        int rowCount = result.Rows.Count;
                        bool toAbsences = false, toDelays = false, toExtraHours = false, toFaults = false;
                        // Only the first work resume dated on this day is used.
                        WorkResumeAggregateDto dayResume = employeeDays.FirstOrDefault(x => x.WorkResume.Date.Date == day);

                        if (dayResume != null)
                        {
                            WorkResumeDto workResume = dayResume.WorkResume;
                            var dayMovements = movements.Where(x => x.Movement.Date.Date == day).ToList();

                            // Marks: "HH:mm", "*" when past midnight, origin (T/A/M) on request
                            DateTime[] times = { workResume.M1, workResume.M2, workResume.M3, workResume.M4, workResume.M5, workResume.M6, workResume.M7, workResume.M8, workResume.M9, workResume.M10 };
                            string[] marks = new string[10];
                            string[] markDates = new string[10];
                            for (int i = 0; i < 10; i++)
                            {
                                // Empty mark slots hold the 2000-01-01 base date, and this year
                                // test treats that value and anything up to 2007 as no mark.
                                bool hasMark = times[i].Year > 2007;
                                // A mark at 01:15 on the next day gives "01:15*"; the origin text,
                                // when asked for, is looked up in all the employee's movements,
                                // not only the day's.
                                marks[i] = !hasMark ? string.Empty : DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(times[i])
                                    + (times[i] >= day.AddDays(1) ? "*" : string.Empty)
                                    + (showMovementsOrigin ? GetMovementLocation(movements, times[i]) : string.Empty);
                                // Empty slots are written as the base date text, so each of
                                // m1..m10 always receives a date value.
                                markDates[i] = (hasMark ? times[i] : new DateTime(2000, 1, 1)).ToString("yyyy-MM-dd HH:mm:ss");
                            }

                            // Justifications typed by hand (the automatic texts left out) and zones of the day's movements, on request
                            string movementsDetails = !(showMovementsDetails || showMovementsDetailsInObservations) ? string.Empty : string.Concat(dayMovements
                                .Select(x => (x.Movement.Justification ?? string.Empty).Replace("Marcação Mobile", string.Empty).Replace("Mobile (Offline)", string.Empty)
                                    .Replace("Mobile", string.Empty).Replace("Saída automática de horário", string.Empty).Replace("Marcação Automática", string.Empty)
                                    .Replace("Portal, Página de marcação", string.Empty).Trim())
                                .Where(x => x != string.Empty).Select(x => x + "; "));
                            // Zone names of the day's movements, empty names dropped, joined with
                            // " | ". In the details above, "Marcação Mobile" and "Mobile
                            // (Offline)" are removed before "Mobile", so they vanish whole instead
                            // of leaving "Marcação" or "(Offline)"; each kept justification ends
                            // in "; ", e.g. "Forgot card; ".
                            string zones = !showZones ? string.Empty : string.Join(" | ", dayMovements.Select(x => pLogic.Core.GetZoneName(x.Movement)).Where(x => !string.IsNullOrEmpty(x)));

                            // Hours as the work resume gives them; extra hours not approved as a whole count only their approved parts
                            string expectedHours = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(workResume.MinWorkHours);
                            string fullEfectiveWorkHours = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(workResume.FullEfectiveWorkHours, true);
                            // The FullEffectiveHours parameter makes the effective column show the
                            // full effective hours instead of the effective ones.
                            string efectiveWorkHours = parameters.FullEffectiveHours ? fullEfectiveWorkHours : DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(workResume.EfectiveWorkHours, true);
                            string manualValue = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(workResume.EfectiveWorkHoursManualValue);
                            string extraHours = workResume.ExtraHoursToDisplay;
                            // When the day's extra hours are not approved as a whole, the
                            // displayed value is rebuilt from its parts that are approved and not
                            // deleted.
                            if (!workResume.ExtraHoursAproved)
                            {
                                // Each part's duration is its time of day counted from the base
                                // date; parts of 00:30 approved, 01:00 not approved and 00:20
                                // approved but deleted add up to 00:30.
                                var approvedParts = dayResume.WorkResumeExtraHours.Where(x => !x.DeletedAt.HasValue && x.ExtraHoursApproved)
                                    .Aggregate(TimeSpan.Zero, (sum, x) => sum + x.ExtraHours.TimeOfDay);
                                // Rounding of the approved sum is controlled by the
                                // RoundExtraHours, MinTimeForExtraHours and RoundExtraHoursUp
                                // parameters.
                                if (parameters.RoundExtraHours)
                                    approvedParts = Conversions.RoundTimeSpan(approvedParts, parameters.MinTimeForExtraHours, parameters.RoundExtraHoursUp);
                                extraHours = DateTimeHelper.TimeSpanToHourFormat(approvedParts);
                            }
                            string late = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(workResume.LateTime);
                            // The text is parsed back so the HoursExtra column can receive whole
                            // minutes: "01:30" becomes 90.
                            TimeSpan extraHoursSpan = Conversions.GetTimeSpanFromString(extraHours);

                            // Precedence of the absence text: details, then code, then name only,
                            // else the default description.
                            string absenceInfo = showAbsenceDetails ? workResume.AbsenceDescriptionDetails
                                : showAbsenceCode ? workResume.AbsenceDescriptionCode
                                : showAbsenceOnlyName ? workResume.AbsenceDescriptionOnlyName
                                : workResume.AbsenceDescription;
                            bool hasExceptions = workResume.HasExceptions == 1;

                            // The kind flags compare formatted text, so a value formatted as
                            // "00:00" counts as none. A late time of "00:10" puts the row in
                            // delays and, with includeLateOnFault, in faults too.
                            toAbsences = workResume.IsOnAbsences;
                            toExtraHours = extraHours != "00:00";
                            toDelays = late != "00:00";
                            toFaults = hasExceptions || workResume.Fault || (includeLateOnFault && toDelays);

                            // With onlyDaysWithErrors, a day without exceptions adds no row and so
                            // reaches none of the kind tables either, because the row count stays
                            // the same.
                            if (!onlyDaysWithErrors || hasExceptions)
                            {
                                // Arguments follow the result column order: the ten marks fill
                                // movEntry1..movExit5, and the four empty strings fill the hour
                                // package columns. HoursEfectiveWork takes the manual value when
                                // the manual flag is set. extraInfo carries the movement details
                                // when they go to observations, else the work information name.
                                // Without showAbsencesColor the colours fall back to Black on
                                // White. diurnalWork is full effective minus night work, so 08:00
                                // with 02:00 at night gives 06:00. isDayOff is "S" only when the
                                // day's schedule is the idSchedules key.
                                AddRow(result, idEmployee, employee.Number, employee.Name, depName, day.ToString("yyyy-MM-dd HH:mm:ss"), day.DateTimeToStringToShowToUser(),
                                    BusinessCalendarHelper.GetWeekDayName(day), day.GetWeekCalc().ToString(),
                                    marks[0], marks[1], marks[2], marks[3], marks[4], marks[5], marks[6], marks[7], marks[8], marks[9],
                                    expectedHours, efectiveWorkHours, extraHours, late,
                                    showMovementsDetailsInObservations ? movementsDetails : dayResume.WorkInformation?.Name ?? string.Empty, absenceInfo,
                                    hasExceptions ? "true" : "false", workResume.HoursExpectedWork.ToString(),
                                    (workResume.EfectiveWorkHoursManual ? workResume.HoursEfectiveWorkManualValue : workResume.HoursEfectiveWork).ToString(),
                                    workResume.HoursLateTime.ToString(), ((int)extraHoursSpan.TotalMinutes).ToString(),
                                    showAbsencesColor ? workResume.TextColor : "Black", showAbsencesColor ? workResume.BackColor : "White",
                                    employee.RhEmployeeNumber, dayResume.Schedule?.Name ?? string.Empty,
                                    string.Empty, string.Empty, string.Empty, string.Empty, workResume.IdWorkResume.ToString(),
                                    markDates[0], markDates[1], markDates[2], markDates[3], markDates[4], markDates[5], markDates[6], markDates[7], markDates[8], markDates[9],
                                    workResume.StartOfDay.ToString("yyyy-MM-dd HH:mm:ss"), workResume.EndOfDay.ToString("yyyy-MM-dd HH:mm:ss"),
                                    nightWork: workResume.NightWork.ToString("HH:mm"),
                                    extraHoursOriginalValue: DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(workResume.ExtraHours, true),
                                    extraHoursManualValue: DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(workResume.ExtraHoursManualValue),
                                    efectiveHours: workResume.EfectiveWorkHoursManual ? manualValue : efectiveWorkHours, fullEfectiveWorkHours: fullEfectiveWorkHours,
                                    closed: workResume.Closed, movementsDetails: movementsDetails, exists: true, faults: workResume.Fault,
                                    zones: zones, efectiveWorkHoursManual: workResume.EfectiveWorkHoursManual, efectiveWorkHoursManualValue: manualValue,
                                    closedToEmployees: workResume.ClosedToEmployees, observations: workResume.Observations ?? string.Empty,
                                    diurnalWork: DateTimeHelper.TimeSpanToHourFormat(workResume.FullEfectiveWorkHoursTimeSpan - workResume.NightWorkTimeSpan),
                                    hasVacations: workResume.IsOnVacancies ? "S" : "N", hasAbsences: workResume.IsOnAbsences ? "S" : "N",
                                    isDayOff: dayResume.Schedule?.IdSchedules == AppIdentifiers.idSchedules ? "S" : "N",
                                    extraHoursToDisplay: workResume.ExtraHoursToDisplay ?? string.Empty, extraHoursAproved: workResume.ExtraHoursAproved);
                            }
                        }
                        else if (allDays)
                        {
                            // Day without work resume: schedule, absences and vacations of the day (with ShowExpectedHoursInAllReportDays)
                            string expectedHours = string.Empty, scheduleName = string.Empty, absenceInfo = string.Empty;
                            string textColor = string.Empty, backColor = string.Empty;
                            // Holidays are only checked when the expected hours or the colours
                            // need them; otherwise the day is never treated as a holiday.
                            bool isHoliday = (parameters.ShowExpectedHoursInAllReportDays || showAbsencesColor) && pLogic.Core.VerifyHolidays(day, idEmployee);
                            bool isVacationDay = false;
                            // An absence counts when the day falls between its start and end
                            // dates, both included; the list is empty when absences were not
                            // loaded.
                            List<AbsenceWithReasonDto> dayAbsences = absences.Where(x => x.StartDate.Date <= day && x.EndDate.Date >= day).ToList();
                            if (parameters.ShowExpectedHoursInAllReportDays)
                            {
                                // Expected hours and schedule name stay empty on a holiday or when
                                // the employee has no schedule that day, and an empty
                                // expectedHours then blocks the row unless AllDaysInReports is
                                // set.
                                if (schedules.TryGetValue(day, out ScheduleDto schedule) && schedule.EmployeeHasSchedule && !isHoliday)
                                {
                                    scheduleName = schedule.Name;
                                    expectedHours = schedule.MinWorkHours.ToString("HH:mm");
                                }
                                // The code flag only applies when details are off, keeping the
                                // same precedence as for days with a work resume.
                                if (dayAbsences.Count > 0)
                                    absenceInfo = AbsenceHelper.BuildAbsenceInfo(dayAbsences, showAbsenceDetails, showAbsenceCode && !showAbsenceDetails, showAbsenceOnlyName);
                                isVacationDay = vacations.Any(x => x.StartDate.Date <= day && x.EndDate.Date >= day);
                                if (isVacationDay)
                                    absenceInfo = absenceInfo.Trim() == string.Empty ? Resx.Vacations : absenceInfo + " | " + Resx.Vacations;
                            }
                            toAbsences = dayAbsences.Count > 0;

                            string extraInfo = parameters.DescriptionToAppearInDaysWithoutSchedule;
                            // Colour precedence: the first absence's reason, then vacations, then
                            // holiday, then weekend, else empty strings. The holiday suffix is
                            // added only here, so without colours a holiday keeps the plain
                            // description.
                            if (showAbsencesColor)
                            {
                                // Colours: the absence's reason, else vacations, holiday or weekend
                                (textColor, backColor) = toAbsences ? (dayAbsences[0].Reason?.TextColor ?? string.Empty, dayAbsences[0].Reason?.BackColor ?? string.Empty)
                                    : isVacationDay ? (parameters.VacationsTextColor, parameters.VacationsBackColor)
                                    : isHoliday ? (parameters.HolidaysTextColor, parameters.HolidaysBackColor)
                                    : BusinessCalendarHelper.IsWeekend(day) ? (parameters.WeekendsTextColor, parameters.WeekendsBackColor)
                                    : (string.Empty, string.Empty);
                                if (!toAbsences && !isVacationDay && isHoliday)
                                    extraInfo += " - " + Resx.Holiday;
                            }

                            // A day-off row needs AllDaysInReports or expected hours found from a
                            // schedule, and never appears when only days with errors are shown.
                            if ((parameters.AllDaysInReports || expectedHours != string.Empty) && !onlyDaysWithErrors)
                            {
                                AddDefaultDayOffRow(result, idEmployee, employee.Number, employee.Name, depName, day, expectedHours, extraInfo, absenceInfo,
                                    textColor, backColor, employee.RhEmployeeNumber, scheduleName, randomId, isVacationDay, toAbsences);
                            }
                        }

                        // No row for this day: nothing to list or copy.
                        if (result.Rows.Count == rowCount)
                            continue;

                        // The row at the remembered index is the first one added for this day.
                        DataRow row = result.Rows[rowCount];
                        // Every employee with at least one row is listed once; employees with no
                        // rows stay out of every employee table.
                        AddEmployee(selectedEmployees, idEmployee, employee, depName);
                        // ImportRow copies the row, so one day can sit in several kind tables at
                        // once; a day-off row can only reach the absences table, since its other
                        // flags stay false.
                        if (toAbsences) { resultAbsences.ImportRow(row); AddEmployee(selectedEmployeesAbsences, idEmployee, employee, depName); }
                        if (toDelays) { resultDelays.ImportRow(row); AddEmployee(selectedEmployeesDelays, idEmployee, employee, depName); }
                        if (toExtraHours) { resultExtraHours.ImportRow(row); AddEmployee(selectedEmployeesExtraHours, idEmployee, employee, depName); }
                        if (toFaults) { resultFaults.ImportRow(row); AddEmployee(selectedEmployeesFaults, idEmployee, employee, depName); }
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged with an empty message; the exception itself carries the details.
                AppLog.Log.Error("", ex);
            }

            // The returned table is the same object written to the result parameter.
            return result;
        }

        // Adds the employee to a table of selected employees once
        private static void AddEmployee(DataTable employees, string idEmployee, EmployeeDto employee, string depName)
        {
            // Looks up the employee by id with a DataTable filter before adding, so each table
            // lists an employee only once, in the column order of the schema.
            if (employees.Select($"idEmployee = '{idEmployee}'").Length == 0)
                employees.Rows.Add(idEmployee, employee.Number, employee.Name, depName, employee.RhEmployeeNumber);
        }
    }
}
