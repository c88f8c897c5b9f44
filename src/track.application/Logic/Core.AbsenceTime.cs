/*
 * Turns a day's surplus worked time into extra-hour records split across the employee's extra-hour
 * types, and measures how much of a scheduled workday an absence takes up.
 * AddExtraHoursWeekSchedule trims and optionally rounds the surplus down, then hands it out in
 * order: up to a period cap under the until-limit type, to the after-limit type once the period
 * total has reached the cap, then to third, second and first-hour tiers, or, failing a first-hour
 * type, to a default type. Period totals come from stored extra-hour records counted from the day
 * GetBeginLimitDate picks. CalculateAbsenceTime clips the absence to the schedule, removes
 * overlapping break time and caps the result at the day's minimum work hours.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using track.domain.Entities;
using track.domain;
using track.infrastructure.logging;
using track.domain.Constants;
using track.application.Models;
using track.application.Interfaces;

namespace track.application.Logic
{
    public partial class Core
    {
        /// <summary>
        /// Each call may write several extra-hour records for the same date, one per type that
        /// receives a share, through AddExtraHoursDto; if no matching type exists the hours are
        /// only logged.
        /// </summary>
        public void AddExtraHoursWeekSchedule(EmployeesWorkResumeInformation employeesWorkResumeInformation, DateTime date, TimeSpan extraHours)
        {

            // Seconds are dropped first so that only whole minutes reach the rounding and the hour
            // conversion.
            extraHours = extraHours.Subtract(TimeSpan.FromSeconds(extraHours.Seconds));

            bool differentTypeExtraHours = employeesWorkResumeInformation.Employee.DifferentTypeExtraHours;


            decimal roundHoursExtra;
            // When rounding is on, minutes are rounded down to a multiple of MinTimeForExtraHours;
            // for example with 15, 1:37 becomes 1:30, and 0:10 becomes 0:00 and is discarded
            // below.
            if (_logic.Parameters.ParametersDto.RoundParamExtraHours)
            {
                int minTimeForExtraHours = Convert.ToInt32(_logic.Parameters.ParametersDto.MinTimeForExtraHours);

                // The loop checks one band of minutes per step: band 0 is 1 to min-1, band i is
                // strictly between min*i and min*(i+1); a value exactly on a multiple is already
                // rounded and left alone.
                int countFinish = 60 / minTimeForExtraHours;
                for (int i = 0; i < countFinish; i++)
                {
                    // n minutes (0 to n-1) convert to 0
                    if (i == 0)
                    {
                        if (extraHours.Minutes > 0 && extraHours.Minutes < minTimeForExtraHours)
                        {
                            extraHours = extraHours.Subtract(TimeSpan.FromMinutes(extraHours.Minutes));
                        }
                    }
                    else if (extraHours.Minutes > (minTimeForExtraHours * (i)) && extraHours.Minutes < minTimeForExtraHours * (i + 1))
                    {
                        // Moving back by val - min*i lands exactly on the lower multiple, so 37
                        // minutes with a 15-minute step loses 7 minutes.
                        int val = extraHours.Minutes;
                        extraHours = extraHours.Add(TimeSpan.FromMinutes((minTimeForExtraHours * i) - val));
                    }
                }
                roundHoursExtra = Convert.ToDecimal(extraHours.TotalHours);
            }
            else
            {
                roundHoursExtra = Convert.ToDecimal(extraHours.TotalHours);
            }
            // Two decimals keep the later comparisons with stored quantities stable; 1:20 gives
            // 1.33, not 1.3333.
            roundHoursExtra = Math.Round(roundHoursExtra, 2);
            // Nothing is recorded for a zero surplus, including one that rounding pulled down to
            // zero.
            if (roundHoursExtra <= 0)
            {
                return;
            }

            // The types returned here decide which of the branches below can take hours; a missing
            // type simply lets the hours fall through to the next branch.
            List<TypeExtraHourDto> employeeTypesExtraHours = GetEmployeeTypeExtraHour(employeesWorkResumeInformation.Employee.IdEmployees, employeesWorkResumeInformation.Employee.Country, employeesWorkResumeInformation.EmployeeParameters.DifferentTypeExtraHours);

            // The until-limit type takes hours only while the period total stays below its
            // NumberHours cap; a cap of zero or less skips it.
            TypeExtraHourDto typeExtraHourDto = employeeTypesExtraHours.FirstOrDefault(x => x.IdTypeExtraHours == AppIdentifiers.idTypeExtraHoursUntilLimit);
            if (typeExtraHourDto != null)
            {
                int numberHours = typeExtraHourDto.NumberHours;
                if (numberHours > 0)
                {
                    decimal totalSum = 0;

                    // The period runs from the configured first day (of this month or the previous
                    // one) up to the end of the given date, so hours already stored for that same
                    // day count toward the total.
                    DateTime beginLimit = GetBeginLimitDate(date, _logic.Parameters.ParametersDto.FirstDayOfProcessingExtraHoursUntilAndAfterLimit);
                    List<ExtraHourDto> extraHoursAdded = _logic.CrudService.GetByFilters<ExtraHourDto>(new CrudFilter[] { CrudFilter.In("IdEmployees", new List<Guid>() { employeesWorkResumeInformation.Employee.IdEmployees}),
                    CrudFilter.Between("Date",beginLimit, AppConstants.GetEndDay(date))},
                    new CrudOrderBy[] { CrudOrderBy.Ascending("Date") });

                    // Every stored extra-hour record of the employee in the period is summed,
                    // whatever its type.
                    if (extraHoursAdded != null && extraHoursAdded.Count > 0)
                    {
                        foreach (ExtraHourDto item in extraHoursAdded)
                        {
                            totalSum = totalSum + item.Quantity;
                        }

                        totalSum = Math.Round(totalSum, 2);
                    }

                    // At or above the cap this branch records nothing and the whole amount moves
                    // on.
                    if (totalSum < numberHours)
                    {
                        // Only the part that fits under the cap is recorded here; for example cap
                        // 10, total 8.5 and 2.5 new hours gives 1.5 recorded and 1 carried on. The
                        // check above guarantees restOfHours is positive.
                        if (totalSum + roundHoursExtra > numberHours)
                        {
                            decimal restOfHours = (numberHours - totalSum);
                            if (restOfHours > 0)
                            {
                                AddExtraHoursDto(employeesWorkResumeInformation.Employee.IdEmployees, date, date, restOfHours, typeExtraHourDto.IdTypeExtraHours, typeExtraHourDto.IdTypeExtraHoursByCountry);
                            }
                            roundHoursExtra = roundHoursExtra - restOfHours;
                        }
                        else
                        {
                            if (roundHoursExtra > 0)
                            {
                                AddExtraHoursDto(employeesWorkResumeInformation.Employee.IdEmployees, date, date, roundHoursExtra, typeExtraHourDto.IdTypeExtraHours, typeExtraHourDto.IdTypeExtraHoursByCountry);
                            }
                            // When everything fits under the cap, nothing is left for the other
                            // types.
                            return;
                        }
                    }
                }
            }

            // The after-limit type takes the whole remainder once the period total has reached its
            // cap; below the cap it records nothing and the tiers below are used.
            typeExtraHourDto = employeeTypesExtraHours.FirstOrDefault(x => x.IdTypeExtraHours == AppIdentifiers.idTypeExtraHoursAfterLimit);
            if (typeExtraHourDto != null)
            {
                int numberHours = typeExtraHourDto.NumberHours;
                if (numberHours > 0)
                {
                    decimal totalSum = 0;

                    DateTime beginLimit = GetBeginLimitDate(date, _logic.Parameters.ParametersDto.FirstDayOfProcessingExtraHoursUntilAndAfterLimit);
                    List<ExtraHourDto> extraHoursAdded = _logic.CrudService.GetByFilters<ExtraHourDto>(new CrudFilter[] { CrudFilter.In("IdEmployees", new List<Guid>() { employeesWorkResumeInformation.Employee.IdEmployees}),
                    CrudFilter.Between("Date",beginLimit, AppConstants.GetEndDay(date))},
                    new CrudOrderBy[] { CrudOrderBy.Ascending("Date") });

                    if (extraHoursAdded != null && extraHoursAdded.Count > 0)
                    {
                        foreach (ExtraHourDto item in extraHoursAdded)
                        {
                            totalSum = totalSum + item.Quantity;
                        }

                        totalSum = Math.Round(totalSum, 2);
                    }

                    if (totalSum >= numberHours)
                    {
                        if (roundHoursExtra > 0)
                        {
                            AddExtraHoursDto(employeesWorkResumeInformation.Employee.IdEmployees, date, date, roundHoursExtra, typeExtraHourDto.IdTypeExtraHours, typeExtraHourDto.IdTypeExtraHoursByCountry);
                        }
                        return;
                    }
                }
            }

            // The tiers work from the top: the share above 2 hours goes to the third-hour type,
            // leaving exactly 2; for example 3.25 gives 1.25 here, 1 to the second tier and 1 to
            // the first.
            if (roundHoursExtra > 2)
            {
                typeExtraHourDto = employeeTypesExtraHours.FirstOrDefault(x => x.IdTypeExtraHours == AppIdentifiers.idTypeExtraHoursThirdExtraHour);
                if (typeExtraHourDto != null)
                {
                    decimal restOfHours = roundHoursExtra - 2;
                    if (restOfHours > 0)
                    {
                        AddExtraHoursDto(employeesWorkResumeInformation.Employee.IdEmployees, date, date, restOfHours, typeExtraHourDto.IdTypeExtraHours, typeExtraHourDto.IdTypeExtraHoursByCountry);
                    }
                    // If the third-hour type is missing, the full amount stays and is passed to
                    // the lower tiers.
                    roundHoursExtra = roundHoursExtra - restOfHours;
                }
            }

            // Same split at 1 hour for the second-hour type, leaving exactly 1 for the first tier.
            if (roundHoursExtra > 1)
            {
                typeExtraHourDto = employeeTypesExtraHours.FirstOrDefault(x => x.IdTypeExtraHours == AppIdentifiers.idTypeExtraHoursSecondExtraHour);
                if (typeExtraHourDto != null)
                {
                    decimal restOfHours = roundHoursExtra - 1;
                    if (restOfHours > 0)
                    {
                        AddExtraHoursDto(employeesWorkResumeInformation.Employee.IdEmployees, date, date, restOfHours, typeExtraHourDto.IdTypeExtraHours, typeExtraHourDto.IdTypeExtraHoursByCountry);
                    }
                    roundHoursExtra = roundHoursExtra - restOfHours;
                }
            }

            // The first-hour type takes whatever is left, and finding it ends the method even when
            // the remainder is zero.
            typeExtraHourDto = employeeTypesExtraHours.FirstOrDefault(x => x.IdTypeExtraHours == AppIdentifiers.idTypeExtraHoursFirstExtraHour);
            if (typeExtraHourDto != null)
            {
                if (roundHoursExtra > 0)
                {
                    AddExtraHoursDto(employeesWorkResumeInformation.Employee.IdEmployees, date, date, roundHoursExtra, typeExtraHourDto.IdTypeExtraHours, typeExtraHourDto.IdTypeExtraHoursByCountry);
                }
                return;
            }

            // The default type is used only when no first-hour type exists for the employee.
            typeExtraHourDto = employeeTypesExtraHours.FirstOrDefault(x => x.IdTypeExtraHours == AppIdentifiers.idTypeExtraHoursDefault);
            if (typeExtraHourDto != null)
            {
                if (roundHoursExtra > 0)
                {
                    AddExtraHoursDto(employeesWorkResumeInformation.Employee.IdEmployees, date, date, roundHoursExtra, typeExtraHourDto.IdTypeExtraHours, typeExtraHourDto.IdTypeExtraHoursByCountry);
                }
                return;
            }

            // Reached only when neither a first-hour nor a default type exists; the remaining
            // hours are logged and not stored.
            AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "There are " + roundHoursExtra.ToString() + " extraHours that not be contabelized for employee " + employeesWorkResumeInformation.Employee.IdEmployees.ToString() + " on day " + date.ToString("yyyy-MM-dd"));
        }

        /// <summary>
        /// Returns the part of the scheduled day covered by the absence, net of breaks and never
        /// longer than the day's minimum work hours; a null schedule gives zero.
        /// </summary>
        public TimeSpan CalculateAbsenceTime(ScheduleDto schedule, DateTime day, DateTime absenceStart, DateTime absenceStop, TimeSpan durationOfBreak)
        {
            // An absence time with a year before 2010 is taken as a time of day only and is moved
            // onto the given day.
            if (absenceStart.Year < 2010)
                absenceStart = new DateTime(day.Year, day.Month, day.Day, absenceStart.Hour, absenceStart.Minute, absenceStart.Second);
            if (absenceStop.Year < 2010)
                absenceStop = new DateTime(day.Year, day.Month, day.Day, absenceStop.Hour, absenceStop.Minute, absenceStop.Second);
            // A stop earlier than the start means the absence runs past midnight, so the stop
            // moves to the next day.
            if (absenceStop < absenceStart)
                absenceStop = absenceStop.AddDays(1);

            if (schedule == null)
                return new TimeSpan();

            DateTime minWorkHours = schedule.MinWorkHours;

            // For a weekly schedule with no daily minimum, a weekday gets a fifth of the weekly
            // minimum; for example 2400 minutes is 40 hours, giving 8 hours a day. Weekends keep a
            // zero minimum.
            if (schedule.WeekSchedule && minWorkHours.Hour == 0 && minWorkHours.Minute == 0 && minWorkHours.Second == 0 && day.DayOfWeek != DayOfWeek.Saturday && day.DayOfWeek != DayOfWeek.Sunday)
            {
                var tsMinutesMinWeek = TimeSpan.FromMinutes(schedule.MinutesMinWeekWorkHours);
                var hoursPerDay = tsMinutesMinWeek.TotalHours / 5;
                minWorkHours = minWorkHours.AddHours(hoursPerDay);
            }

            // Exempt schedules count the whole absence; otherwise only the part inside the entry
            // and exit hours counts.
            TimeSpan totalAbsence = GetAbsenceDurationWithSchedule(schedule.EntryHourDate, schedule.ExitHourDate, absenceStart, absenceStop, schedule.Isento);

            // Breaks are built once and stored on the schedule, so later calls with the same
            // schedule object reuse them.
            if (schedule.BreaksList == null) schedule.BreaksList = GetScheduleBreaks(schedule);
            var breaksAbsence = GetTotalBreaksTimeOnAbsence(absenceStart, absenceStop, schedule.BreaksList, durationOfBreak);
            // Breaks are subtracted only when they are strictly shorter than the absence, so the
            // result never goes negative.
            if (totalAbsence > breaksAbsence)
                totalAbsence = totalAbsence.Subtract(breaksAbsence);

            // Seconds of the minimum are ignored in the cap.
            var durationOfWorkDay = new TimeSpan(minWorkHours.Hour, minWorkHours.Minute, 0);

            // If the absence is greater than the work day, return the entire work day as the absence
            if (totalAbsence >= durationOfWorkDay)
                return durationOfWorkDay;
            return totalAbsence;
        }

        /// <summary>
        /// Picks the first matching overlap case between the absence and the schedule window,
        /// comparing full date and time values; no overlap gives zero.
        /// </summary>
        public TimeSpan GetAbsenceDurationWithSchedule(DateTime startScheduleAux, DateTime endScheduleAux, DateTime absenceStartAux, DateTime absenceStopAux, bool isento)
        {
            TimeSpan durationOfAbsenceWithSchedule = TimeSpan.Zero;
            // For an exempt schedule the whole absence counts, wherever it falls.
            if (isento)
            {
                return absenceStopAux.Subtract(absenceStartAux);
            }
            //caso1
            if (absenceStartAux <= startScheduleAux && absenceStopAux >= endScheduleAux)
            {
                // A full-cover result is one day plus the schedule's hours and minutes, so it
                // always exceeds a workday and CalculateAbsenceTime then caps it to the minimum
                // work hours.
                TimeSpan ss = (endScheduleAux.Subtract(startScheduleAux));
                return new TimeSpan(1, ss.Hours, ss.Minutes, 0);
            }
            //caso2
            if (absenceStartAux < startScheduleAux && absenceStopAux > startScheduleAux)
            {
                // The absence starts before the schedule and ends inside it, so only the time from
                // the schedule entry counts.
                return absenceStopAux.Subtract(startScheduleAux);
            }
            //caso3
            if (absenceStopAux > endScheduleAux && absenceStartAux < endScheduleAux)
            {
                return endScheduleAux.Subtract(absenceStartAux);
            }
            //caso4
            if (startScheduleAux <= absenceStartAux && endScheduleAux >= absenceStopAux)
            {
                return absenceStopAux.Subtract(absenceStartAux);
            }
            //caso5
            if (absenceStopAux > endScheduleAux && absenceStartAux > startScheduleAux)
            {
                return endScheduleAux.Subtract(absenceStartAux);
            }
            return durationOfAbsenceWithSchedule;
        }

        /// <summary>
        /// Sums the break time that falls inside the absence, comparing times of day only; breaks
        /// flagged ProccessTimeAndMovs are skipped.
        /// </summary>
        private TimeSpan GetTotalBreaksTimeOnAbsence(DateTime absenceStart, DateTime absenceStop, List<BreakDto> breaksList, TimeSpan durationOfBreak)
        {
            // The absence is moved to day 1 of year 1 with seconds dropped, so the comparisons
            // below only line up with break times kept on that same date.
            var _absenceStart = new DateTime(1, 1, 1, absenceStart.Hour, absenceStart.Minute, 0);
            var _absenceStop = new DateTime(1, 1, 1, absenceStop.Hour, absenceStop.Minute, 0);

            TimeSpan totalBreaksAbsence = TimeSpan.Zero;
            foreach (BreakDto br in breaksList)
            {
                if (br.ProccessTimeAndMovs) continue;

                DateTime breakEntryHour = new DateTime();
                DateTime breakExitHour = new DateTime();

                // A window longer than the break means a floating break; it only counts when the
                // break actually taken (durationOfBreak) is shorter than the allowed duration.
                if (br.TsInterval > br.TsDuration)
                {
                    if (durationOfBreak < br.TsDuration)
                    {
                        // An absence covering the whole window counts the full break duration, not
                        // the window length.
                        if (_absenceStart <= br.EntryHourDate && _absenceStop >= br.ExitHourDate)
                            totalBreaksAbsence = totalBreaksAbsence.Add(br.TsDuration);
                        else
                        {
                            // A floating break is placed at the start of its window; for example
                            // window 12:00 to 14:00, 60 minutes and an absence from 12:30 counts
                            // 12:30 to 13:00, that is 30 minutes.
                            if (br.EntryHourDate < _absenceStart)
                            {
                                breakExitHour = br.EntryHourDate;
                                if (breakExitHour.AddMinutes(br.TsDuration.TotalMinutes) > _absenceStart)
                                {
                                    breakExitHour = br.EntryHourDate;
                                    breakExitHour = breakExitHour.AddMinutes(br.TsDuration.TotalMinutes);
                                    var timeToAdd = breakExitHour.Subtract(_absenceStart);
                                    totalBreaksAbsence = totalBreaksAbsence.Add(timeToAdd);
                                    continue;
                                }
                            }
                            // Otherwise it is placed at the end of its window, and the part before
                            // the absence stop counts; a break matched by the start rule is not
                            // checked here.
                            if (br.ExitHourDate > _absenceStop)
                            {
                                breakEntryHour = br.ExitHourDate;
                                if (breakEntryHour.AddMinutes(-br.TsDuration.TotalMinutes) < _absenceStop)
                                {
                                    breakEntryHour = br.ExitHourDate;
                                    var timeToAdd = _absenceStop.Subtract(breakEntryHour.AddMinutes(-br.TsDuration.TotalMinutes));
                                    totalBreaksAbsence = totalBreaksAbsence.Add(timeToAdd);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A fixed break counts its full length inside the absence, capped at its
                    // duration, or only its overlapping part at either edge; for example break
                    // 13:00 to 14:00 and absence from 13:30 counts 30 minutes.
                    if (_absenceStart <= br.EntryHourDate && _absenceStop >= br.ExitHourDate) // Pausa dentro da falta
                    {
                        breakExitHour = br.ExitHourDate;
                        var timeToAdd = breakExitHour.Subtract(br.EntryHourDate);
                        if (timeToAdd > br.TsDuration) timeToAdd = br.TsDuration;
                        totalBreaksAbsence = totalBreaksAbsence.Add(timeToAdd);
                    }
                    else if (br.EntryHourDate < _absenceStart && br.ExitHourDate > _absenceStart) // Pausa comeca antes da falta mas acaba dentro
                    {
                        breakExitHour = br.ExitHourDate;
                        var timeToAdd = breakExitHour.Subtract(_absenceStart);
                        totalBreaksAbsence = totalBreaksAbsence.Add(timeToAdd);
                    }
                    else if (br.ExitHourDate > _absenceStop && br.EntryHourDate < _absenceStop) // Pausa comeca dentro da falta mas acaba fora
                    {
                        var timeToAdd = _absenceStop.Subtract(br.EntryHourDate);
                        totalBreaksAbsence = totalBreaksAbsence.Add(timeToAdd);
                    }
                }
            }
            return totalBreaksAbsence;
        }

        /// <summary>
        /// Gives the first day of the extra-hour period holding date: firstDay of the same month,
        /// or of the previous month if that day is still ahead, clamped to the month's length.
        /// </summary>
        private static DateTime GetBeginLimitDate(DateTime date, int firstDay)
        {
            DateTime begin = new DateTime(date.Year, date.Month, Math.Min(firstDay, DateTime.DaysInMonth(date.Year, date.Month)));
            // For example firstDay 21 and 10 March gives 21 February; firstDay 31 in a 30-day
            // month gives the 30th.
            if (begin > date)
            {
                DateTime prev = new DateTime(date.Year, date.Month, 1).AddMonths(-1);
                begin = new DateTime(prev.Year, prev.Month, Math.Min(firstDay, DateTime.DaysInMonth(prev.Year, prev.Month)));
            }
            return begin;
        }
    }
}
