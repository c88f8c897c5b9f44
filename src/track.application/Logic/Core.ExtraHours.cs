/*
 * Splits one employee's extra hours for a day across the configured extra-hour types and books
 * each portion through AddExtraHoursDto. AddExtraHours turns the total into decimal hours and
 * splits it into day and night parts. It then walks a fixed sequence of buckets: time reaching
 * into an unscheduled previous or next day, time reaching into a neighbouring holiday, the holiday
 * or weekend itself, time-window types, the until/after limit checked against records already
 * stored, night and sequential tiers, the day type, and finally the first-extra-hour or default
 * type. Each bucket subtracts what it booked from a running remainder, and the method returns once
 * the remainder is used up or a bucket claims all of it; hours no bucket takes are only logged at
 * debug level.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Linq;
using track.application.Dtos.Helpers;
using track.application.Helpers;
using track.application.Interfaces;
using track.application.Models;
using track.domain;
using track.domain.Entities;
using track.infrastructure.logging;
using track.resources;

namespace track.application.Logic
{
    public partial class Core
    {
        /// <summary>
        /// Books the extra hours of one employee for one date, using the day's movements, the
        /// schedule, the employee parameters and the available extra-hour types. The buckets are
        /// tried in the order they appear, so moving a section changes which type wins when several
        /// could apply. typeExtraHoursList and todayTimeMovementsList are read, never changed. A
        /// type missing from typeExtraHoursList simply disables its bucket, and the hours move on
        /// to the next one.
        /// </summary>
        public void AddExtraHours(Guid idEmployees, DateTime date, TimeSpan extraHours,
            List<MovementDto> todayTimeMovementsList,
            EmployeeParameterSettings employeeParameters, ScheduleDto schedule,
            List<TypeExtraHourDto> typeExtraHoursList, bool isHoliday)
        {
            // GetExtraHours converts the TimeSpan to decimal hours. Zero or negative totals book
            // nothing at all.
            var extraHoursDecimal = GetExtraHours(extraHours);
            if (extraHoursDecimal <= 0)
                return;
            // The day and night split is computed once, from the movements and the schedule. The
            // later night and sequential section recomputes it against whatever remainder is left
            // at that point.
            var (day, night) = GetExtraHoursDayAndNight(extraHoursDecimal, todayTimeMovementsList, schedule,
                employeeParameters);
            // Each lookup takes the first type with a matching identifier, or null when the list
            // lacks it. A null result switches off the section that uses that type.
            var auxExtraHourFind = typeExtraHoursList.FirstOrDefault(x => x.IdTypeExtraHours == AppIdentifiers.idTypeExtraHoursDefault);
            var ExtraHourFind = typeExtraHoursList.FirstOrDefault(x => x.IdTypeExtraHours == AppIdentifiers.idTypeExtraHoursFirstExtraHour);
            var ExtraHourFind2 = typeExtraHoursList.FirstOrDefault(x => x.IdTypeExtraHours == AppIdentifiers.idTypeExtraHoursSecondExtraHour);
            var ExtraHourFind3 = typeExtraHoursList.FirstOrDefault(x => x.IdTypeExtraHours == AppIdentifiers.idTypeExtraHoursThirdExtraHour);
            var ExtraHourOnSaturdays = typeExtraHoursList.FirstOrDefault(x => x.IdTypeExtraHours == AppIdentifiers.idTypeExtraHoursSaturdays);
            var ExtraHourOnSundays = typeExtraHoursList.FirstOrDefault(x => x.IdTypeExtraHours == AppIdentifiers.idTypeExtraHoursSundays);
            var ExtraHourOnHolidays = typeExtraHoursList.FirstOrDefault(x => x.IdTypeExtraHours == AppIdentifiers.idTypeExtraHoursHolidays);
            var ExtraHourDay = typeExtraHoursList.FirstOrDefault(x => x.IdTypeExtraHours == AppIdentifiers.idTypeExtraHoursDay);
            var ExtraHourNight = typeExtraHoursList.FirstOrDefault(x => x.IdTypeExtraHours == AppIdentifiers.idTypeExtraHoursNight);
            var ExtraHourUntilLimit = typeExtraHoursList.FirstOrDefault(x => x.IdTypeExtraHours == AppIdentifiers.idTypeExtraHoursUntilLimit);
            var ExtraHourAfterLimit = typeExtraHoursList.FirstOrDefault(x => x.IdTypeExtraHours == AppIdentifiers.idTypeExtraHoursAfterLimit);
            var ExtraHourOnDayOff = typeExtraHoursList.FirstOrDefault(x => x.IdTypeExtraHours == AppIdentifiers.idTypeExtraHoursOnDayOff);
            var ExtraHourFirstNight = typeExtraHoursList.FirstOrDefault(x => x.IdTypeExtraHours == AppIdentifiers.idTypeExtraHoursFirstExtraHourNight);
            var ExtraHourSecondNight = typeExtraHoursList.FirstOrDefault(x => x.IdTypeExtraHours == AppIdentifiers.idTypeExtraHoursSecondExtraHourNight);
            var ExtraHourOnDayOffNight = typeExtraHoursList.FirstOrDefault(x => x.IdTypeExtraHours == AppIdentifiers.idTypeExtraHoursOnDayOffNight);
            // Types flagged IsByPeriod are handled by the time-window section. They are matched by
            // their StartTime/EndTime windows, not by identifier.
            var listTypeExtraHourWithPeriod = typeExtraHoursList.Where(x => x.IsByPeriod).ToList();

            #region CheckDayOff

            // This branch is taken only when the day-off type exists, the employee has a schedule,
            // the TimeBeforeOrAfterScheduleAsDayOff setting is on, and there is at least one
            // movement. If it is taken, the else branch below is skipped even when this branch
            // books nothing.
            if (ExtraHourOnDayOff != null &&
                schedule.EmployeeHasSchedule &&
                _logic.Parameters.ParametersDto.TimeBeforeOrAfterScheduleAsDayOff &&
                todayTimeMovementsList.Count > 0)
            {
                // The first and last movements are taken by list position, so this code relies on
                // the list being in chronological order.
                var firstMoveDate = todayTimeMovementsList[0].Date;
                var lastMoveDate = todayTimeMovementsList[todayTimeMovementsList.Count - 1].Date;

                // Handles work that starts on the previous calendar day, before the schedule's
                // StartEntryHourDate, when GetScheduleFromDate reports no schedule for that
                // previous day.
                if (firstMoveDate < date.Date && firstMoveDate < schedule.StartEntryHourDate &&
                    !GetScheduleFromDate(idEmployees, date.AddDays(-1)).EmployeeHasSchedule)
                {
                    for (int i = 0; i < todayTimeMovementsList.Count; i++)
                    {
                        MovementDto movement = todayTimeMovementsList[i];
                        DateTime movementDate = movement.Date;
                        // Every entry movement before StartEntryHourDate opens a pair with the
                        // movement that follows it. Several early entries can each book a portion.
                        if (movementDate < schedule.StartEntryHourDate &&
                            (DomainLogicHelper.IsEntryMovement(movement.MovimentType, false)))
                        {
                            // An entry that is the last movement has no partner, so it books
                            // nothing.
                            if (i + 1 <= todayTimeMovementsList.Count - 1)
                            {
                                DateTime movementDateOther =
                                    todayTimeMovementsList[i + 1].Date;
                                // The pair's end is capped at date, so only time before date
                                // counts. With date at midnight, an entry at 22:00 and a next
                                // movement at 01:00 give 2.00 hours.
                                if (movementDateOther > date)
                                    movementDateOther = date;
                                var horasTrabalhadas = movementDateOther - movementDate;
                                // TotalHours is rounded to two decimals; for example, 1h20m
                                // becomes 1.33.
                                var extraHoursMovement =
                                    Math.Round(Convert.ToDecimal(horasTrabalhadas.TotalHours), 2);
                                if (extraHoursMovement > 0)
                                {
                                    // The portion is capped at the remainder so the running total
                                    // cannot go below zero here. For example, with 1.5 hours left
                                    // a 2.00-hour pair books 1.5.
                                    if (extraHoursMovement > extraHoursDecimal)
                                        extraHoursMovement = extraHoursDecimal;
                                    // This is booked against schedule.Date as the first date
                                    // argument, with date as the second.
                                    AddExtraHoursDto(idEmployees, schedule.Date, date, extraHoursMovement,
                                        ExtraHourOnDayOff.IdTypeExtraHours,
                                        ExtraHourOnDayOff.IdTypeExtraHoursByCountry);
                                    extraHoursDecimal -= extraHoursMovement;
                                    if (extraHoursDecimal <= 0)
                                        return;
                                }
                            }
                        }
                    }
                }

                // Handles work that runs past 23:59:59 of the date and past StopExitHourDate, when
                // the next day has no schedule.
                if (lastMoveDate > date.Date.AddDays(1).AddSeconds(-1) &&
                    lastMoveDate > schedule.StopExitHourDate)
                {
                    var nextDay = date.AddDays(1);
                    var scheduleNextDay = GetScheduleFromDate(idEmployees, nextDay);
                    if (!scheduleNextDay.EmployeeHasSchedule)
                    {
                        // Walks backwards so the latest exits are booked first. Each exit after
                        // StopExitHourDate pairs with the movement just before it.
                        for (int i = todayTimeMovementsList.Count - 1; i >= 0; i--)
                        {
                            MovementDto movement = todayTimeMovementsList[i];
                            var movementDate = movement.Date;
                            if (movementDate > schedule.StopExitHourDate &&
                                DomainLogicHelper.IsExitMovement(movement.MovimentType, false))
                            {
                                if (i - 1 >= 0)
                                {
                                    var movementDateOther = todayTimeMovementsList[i - 1].Date;

                                    // The pair's start is raised to nextDay, so only the part on
                                    // the following day counts. With nextDay at midnight, an entry
                                    // at 21:00 and an exit at 02:30 give 2.50 hours.
                                    if (movementDateOther < nextDay)
                                        movementDateOther = nextDay;
                                    var horasTrabalhadas = movementDate - movementDateOther;
                                    var extraHoursMovement =
                                        Math.Round(Convert.ToDecimal(horasTrabalhadas.TotalHours), 2);
                                    if (extraHoursMovement > 0)
                                    {
                                        if (extraHoursMovement > extraHoursDecimal)
                                            extraHoursMovement = extraHoursDecimal;
                                        // This portion is booked against nextDay as the first date
                                        // argument and date as the second. Whatever is left of the
                                        // remainder falls through to the holiday checks.
                                        AddExtraHoursDto(idEmployees, nextDay, date, extraHoursMovement,
                                            ExtraHourOnDayOff.IdTypeExtraHours,
                                            ExtraHourOnDayOff.IdTypeExtraHoursByCountry);
                                        extraHoursDecimal -= extraHoursMovement;
                                        if (extraHoursDecimal <= 0)
                                            return;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else if (ExtraHourOnDayOff != null || ExtraHourOnDayOffNight != null)
            {
                // This branch is reached when the day-off rule above was not taken but a day-off
                // type or a day-off night type exists. It acts only when the employee has no
                // schedule for the date.
                if (!schedule.EmployeeHasSchedule)
                {
                    // Night hours go to the day-off night type when it exists. Zeroing night
                    // afterwards keeps them out of the day-off total.
                    if (ExtraHourOnDayOffNight != null && night > 0)
                    {
                        AddExtraHoursDto(idEmployees, date, date, night,
                            ExtraHourOnDayOffNight.IdTypeExtraHours,
                            ExtraHourOnDayOffNight.IdTypeExtraHoursByCountry);
                        night = 0;
                    }

                    // The remainder is rebuilt from the split. For example, day 3 and night 2 with
                    // both types present books 2 as day-off night and then 3 as day-off; without
                    // the night type, all 5 go to the day-off type.
                    extraHoursDecimal = day + night;

                    if (ExtraHourOnDayOff != null && extraHoursDecimal > 0)
                    {
                        AddExtraHoursDto(idEmployees, date, date, extraHoursDecimal,
                            ExtraHourOnDayOff.IdTypeExtraHours,
                            ExtraHourOnDayOff.IdTypeExtraHoursByCountry);
                    }

                    // Returns even when nothing was booked. An unscheduled day never reaches the
                    // later sections once either day-off type exists.
                    return;
                }
            }

            #endregion

            #region CheckDayOffHolidays

            // Mirrors the day-off section for neighbouring holidays. The conditions are the same,
            // except the holiday type must exist.
            if (ExtraHourOnHolidays != null &&
                schedule.EmployeeHasSchedule &&
                _logic.Parameters.ParametersDto.TimeBeforeOrAfterScheduleAsDayOff &&
                todayTimeMovementsList.Count > 0)
            {
                // VerifyHolidays is called with the employee id as a string for the previous and
                // next days. Each side below is examined only when its call returns true.
                bool someThingToCheckYesterday =
                    VerifyHolidays(date.AddDays(-1), idEmployees.ToString());
                bool someThingToCheckTomorrow =
                    VerifyHolidays(date.AddDays(1), idEmployees.ToString());

                MovementDto firstMove = todayTimeMovementsList[0];
                MovementDto lastMove =
                    todayTimeMovementsList[todayTimeMovementsList.Count - 1];

                DateTime firstMoveDate = firstMove.Date;
                DateTime lastMoveDate = lastMove.Date;

                // Time before the schedule is counted only when the first movement is on the
                // previous calendar day and before StartEntryHourDate. The previous day must also
                // have no schedule, as checked next.
                if (someThingToCheckYesterday && firstMoveDate < date.Date &&
                    firstMoveDate < schedule.StartEntryHourDate)
                {
                    if (!GetScheduleFromDate(idEmployees, date.AddDays(-1)).EmployeeHasSchedule)
                    {
                        for (int i = 0; i < todayTimeMovementsList.Count; i++)
                        {
                            MovementDto movement = todayTimeMovementsList[i];
                            DateTime movementDate = movement.Date;
                            if (movementDate < schedule.StartEntryHourDate &&
                                (DomainLogicHelper.IsEntryMovement(movement.MovimentType, false)))
                            {
                                // The pairing, capping at date and rounding match the day-off
                                // section. The difference is that these portions go to the
                                // holidays type and are booked against date for both date
                                // arguments.
                                if (i + 1 <= todayTimeMovementsList.Count - 1)
                                {
                                    DateTime movementDateOther =
                                        todayTimeMovementsList[i + 1].Date;
                                    if (movementDateOther > date)
                                        movementDateOther = date;
                                    var horasTrabalhadas =
                                        movementDateOther - movementDate;
                                    var extraHoursMovement =
                                        Math.Round(Convert.ToDecimal(horasTrabalhadas.TotalHours), 2);
                                    if (extraHoursMovement > 0)
                                    {
                                        if (extraHoursMovement > extraHoursDecimal)
                                            extraHoursMovement = extraHoursDecimal;
                                        AddExtraHoursDto(idEmployees, date, date, extraHoursMovement,
                                            ExtraHourOnHolidays.IdTypeExtraHours,
                                            ExtraHourOnHolidays.IdTypeExtraHoursByCountry);
                                        extraHoursDecimal -= extraHoursMovement;
                                        if (extraHoursDecimal <= 0)
                                            return;
                                    }
                                }
                            }
                        }
                    }
                }

                // Time after the schedule is counted only when the next day passes VerifyHolidays,
                // the last movement is after 23:59:59 of the date and after StopExitHourDate, and
                // the next day has no schedule.
                if (someThingToCheckTomorrow &&
                    lastMoveDate > date.Date.AddDays(1).AddSeconds(-1) &&
                    lastMoveDate > schedule.StopExitHourDate)
                {
                    var nextDay = date.AddDays(1);

                    var scheduleNextDay = GetScheduleFromDate(idEmployees, nextDay);
                    if (!scheduleNextDay.EmployeeHasSchedule)
                    {
                        for (int i = todayTimeMovementsList.Count - 1; i >= 0; i--)
                        {
                            MovementDto movement = todayTimeMovementsList[i];
                            var movementDate = movement.Date;
                            if (movementDate > schedule.StopExitHourDate &&
                                DomainLogicHelper.IsExitMovement(movement.MovimentType, false))
                            {
                                if (i - 1 >= 0)
                                {
                                    var movementDateOther = todayTimeMovementsList[i - 1].Date;

                                    if (movementDateOther < nextDay)
                                        movementDateOther = nextDay;
                                    var horasTrabalhadas = movementDate - movementDateOther;
                                    var extraHoursMovement =
                                        Math.Round(Convert.ToDecimal(horasTrabalhadas.TotalHours), 2);
                                    if (extraHoursMovement > 0)
                                    {
                                        if (extraHoursMovement > extraHoursDecimal)
                                            extraHoursMovement = extraHoursDecimal;
                                        // This is booked against date, not nextDay, unlike the
                                        // matching day-off step. Any remainder falls through to
                                        // the holiday/weekend section.
                                        AddExtraHoursDto(idEmployees, date, date, extraHoursMovement,
                                            ExtraHourOnHolidays.IdTypeExtraHours,
                                            ExtraHourOnHolidays.IdTypeExtraHoursByCountry);
                                        extraHoursDecimal -= extraHoursMovement;
                                        if (extraHoursDecimal <= 0)
                                            return;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            #endregion

            #region Holidays or Saturday/Sundays

            // The caller's isHoliday takes precedence over the weekday. On a holiday that falls on
            // a Sunday, only the holiday rule is tried; if it does not apply, the Sunday type is
            // never considered.
            if (isHoliday)
            {
                // The condition reduces to "ExtraHoursOnHolidaysGoesNormal is off, or there is no
                // schedule". When the setting is on and the employee is scheduled, the hours
                // continue to the normal sections below.
                if (ExtraHourOnHolidays != null &&
                    (!_logic.Parameters.ParametersDto.ExtraHoursOnHolidaysGoesNormal ||
                     _logic.Parameters.ParametersDto.ExtraHoursOnHolidaysGoesNormal &&
                     !schedule.EmployeeHasSchedule))
                {
                    if (extraHoursDecimal > 0)
                    {
                        AddExtraHoursDto(idEmployees, date, date, extraHoursDecimal,
                            ExtraHourOnHolidays.IdTypeExtraHours,
                            ExtraHourOnHolidays.IdTypeExtraHoursByCountry);
                    }

                    return;
                }
            }
            else
            {
                // Saturday and Sunday use the same rule as holidays, each with its own GoesNormal
                // setting and type. Other weekdays go straight on.
                switch (date.DayOfWeek)
                {
                    case DayOfWeek.Sunday:
                        if (ExtraHourOnSundays != null &&
                            (!_logic.Parameters.ParametersDto.ExtraHoursOnSundayGoesNormal ||
                             _logic.Parameters.ParametersDto.ExtraHoursOnSundayGoesNormal &&
                             !schedule.EmployeeHasSchedule))
                        {
                            if (extraHoursDecimal > 0)
                            {
                                AddExtraHoursDto(idEmployees, date, date, extraHoursDecimal,
                                    ExtraHourOnSundays.IdTypeExtraHours,
                                    ExtraHourOnSundays.IdTypeExtraHoursByCountry);
                            }

                            // Returns once the weekend type applies, even with nothing left to
                            // book. The remaining sections are skipped entirely.
                            return;
                        }

                        break;
                    case DayOfWeek.Saturday:
                        if (ExtraHourOnSaturdays != null &&
                            (!_logic.Parameters.ParametersDto.ExtraHoursOnSaturdayGoesNormal ||
                             _logic.Parameters.ParametersDto.ExtraHoursOnSaturdayGoesNormal &&
                             !schedule.EmployeeHasSchedule))
                        {
                            if (extraHoursDecimal > 0)
                            {
                                AddExtraHoursDto(idEmployees, date, date, extraHoursDecimal,
                                    ExtraHourOnSaturdays.IdTypeExtraHours,
                                    ExtraHourOnSaturdays.IdTypeExtraHoursByCountry);
                            }

                            return;
                        }

                        break;
                }
            }

            #endregion

            #region ExtraHours Period

            // The time-window section needs at least one IsByPeriod type, hours left, movements,
            // and a schedule. Without a schedule there are no boundaries to measure against.
            if (listTypeExtraHourWithPeriod != null &&
                listTypeExtraHourWithPeriod.Count > 0 &&
                extraHoursDecimal > 0 &&
                todayTimeMovementsList != null &&
                todayTimeMovementsList.Count > 0 &&
                schedule.EmployeeHasSchedule)
            {
                // Windows are tried in ascending StartTime order, so when windows overlap, the
                // earlier-starting type gets the hours first.
                var typesExtraHoursPeriod =
                    listTypeExtraHourWithPeriod.OrderBy(x => x.StartTime).ToList();

                // The boundaries default to the schedule's entry and exit hours. Only time before
                // the start boundary or after the stop boundary counts here.
                DateTime extraHourStartStartTime = schedule.EntryHourDate;
                DateTime extraHourStoptStartTime = schedule.ExitHourDate;

                if (extraHourStoptStartTime == DateTime.MinValue ||
                    extraHourStoptStartTime < date.Date)
                {
                    extraHourStoptStartTime = schedule.ExitHourDate;
                }

                // When RemoveToleranceTimeFromExtraHours is on and the schedule is not Isento, the
                // boundaries widen to StartEntryHourDate and StopExitHourDate. Time inside the
                // tolerance then does not count.
                if (_logic.Parameters.ParametersDto.RemoveToleranceTimeFromExtraHours &&
                    !schedule.Isento)
                {
                    extraHourStartStartTime = schedule.StartEntryHourDate;
                    extraHourStoptStartTime = schedule.StopExitHourDate;
                }

                // The loop stops one movement before the end because each entry needs a following
                // movement to close its pair. Movements flagged IgnoreMove are skipped.
                for (int i = 0; i < todayTimeMovementsList.Count - 1; i++)
                {
                    if (extraHoursDecimal <= 0) break;

                    MovementDto movement = todayTimeMovementsList[i];
                    if (movement.IgnoreMove) continue;

                    // The movement time is first adjusted by GetCorrectMovementDate, using the
                    // ignore-seconds setting, and then by CheckMovementParameters against the
                    // schedule. The adjusted time is used for every comparison below.
                    var movementDate = CheckMovementParameters(
                        DomainLogicHelper.GetCorrectMovementDate(
                            _logic.Parameters.ParametersDto.IgnoreSecondsOfMovements, movement),
                        schedule);

                    // With ExtraHoursDiscountTolerancePeriod on, an entry that falls strictly
                    // between StartEntryHourDate and EntryHourDate is moved to EntryHourDate.
                    // Early time inside the tolerance is then dropped.
                    if (_logic.Parameters.ParametersDto.ExtraHoursDiscountTolerancePeriod &&
                        !schedule.Isento && movementDate > schedule.StartEntryHourDate &&
                        movementDate < schedule.EntryHourDate)
                    {
                        movementDate = schedule.EntryHourDate;
                    }

                    // Only an entry before the start boundary can open a pair here, and the pair
                    // counts only if the next movement is an exit.
                    if (movementDate < extraHourStartStartTime &&
                        DomainLogicHelper.IsEntryMovement(movement.MovimentType, false) &&
                        (i + 1 <= todayTimeMovementsList.Count - 1))
                    {
                        MovementDto nextMovement = todayTimeMovementsList[i + 1];
                        var nextMovementDate = CheckMovementParameters(
                            DomainLogicHelper.GetCorrectMovementDate(
                                _logic.Parameters.ParametersDto.IgnoreSecondsOfMovements, nextMovement),
                            schedule);

                        if (DomainLogicHelper.IsExitMovement(nextMovement.MovimentType, false))
                        {
                            // The exit is clipped to the start boundary so that only pre-schedule
                            // time counts. For example, an entry at 06:00, an exit at 09:00 and a
                            // boundary at 08:00 give the span 06:00–08:00.
                            if (nextMovementDate > extraHourStartStartTime)
                                nextMovementDate = extraHourStartStartTime;
                            decimal totalExtraHourFromPeriod =
                                GetExtraHoursForPeriod(nextMovementDate - movementDate);

                            if (totalExtraHourFromPeriod > 0)
                            {
                                // The amount to spread is the smaller of the pair's hours and the
                                // remainder. For example, if the span yields 2 and only 1.5 hours
                                // remain, 1.5 is spread.
                                decimal totalExtraHourToMove =
                                    (totalExtraHourFromPeriod < extraHoursDecimal)
                                        ? totalExtraHourFromPeriod
                                        : extraHoursDecimal;

                                foreach (var t in typesExtraHoursPeriod)
                                {
                                    if (totalExtraHourToMove <= 0) break;

                                    // Each window is anchored on the calendar day of date, using
                                    // only the time of day of StartTime and EndTime.
                                    DateTime typeStartTime = date.Date.Add(t.StartTime.TimeOfDay);
                                    DateTime typeEndTime = date.Date.Add(t.EndTime.TimeOfDay);
                                    // A window whose end is not after its start wraps past
                                    // midnight. A 22:00–06:00 type covers 22:00 of the date
                                    // through 06:00 of the next day.
                                    if (typeEndTime <= typeStartTime)
                                        typeEndTime = typeEndTime.AddDays(1);

                                    // The booked span is the overlap of the pair with the window.
                                    // A pair entirely outside the window gives periodStart >=
                                    // periodEnd and books nothing for that type.
                                    DateTime periodStart = (movementDate > typeStartTime)
                                        ? movementDate
                                        : typeStartTime;
                                    DateTime periodEnd = (nextMovementDate < typeEndTime)
                                        ? nextMovementDate
                                        : typeEndTime;
                                    if (periodStart < periodEnd)
                                    {
                                        decimal totalExtraHourInPeriod =
                                            GetExtraHoursForPeriod(periodEnd - periodStart);
                                        if (totalExtraHourInPeriod > 0)
                                        {
                                            decimal totalExtraHourInPeriodToMove =
                                                (totalExtraHourInPeriod < totalExtraHourToMove)
                                                    ? totalExtraHourInPeriod
                                                    : totalExtraHourToMove;
                                            if (totalExtraHourInPeriodToMove > 0)
                                            {
                                                AddExtraHoursDto(idEmployees, date, date,
                                                    totalExtraHourInPeriodToMove, t.IdTypeExtraHours,
                                                    t.IdTypeExtraHoursByCountry);
                                                totalExtraHourToMove -= totalExtraHourInPeriodToMove;
                                                // Both the pair's share and the overall remainder
                                                // shrink by the booked amount. This means a later
                                                // window cannot book the same hours again.
                                                extraHoursDecimal -= totalExtraHourInPeriodToMove;

                                                // Once the remainder is used up, it is pinned at
                                                // zero and the method ends.
                                                if (extraHoursDecimal <= 0)
                                                {
                                                    extraHoursDecimal = 0;
                                                    return;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Mirrors the loop above for time after the schedule. It walks from the last
                // movement backwards, pairing each late exit with the movement before it.
                for (int i = todayTimeMovementsList.Count - 1; i >= 0; i--)
                {
                    if (extraHoursDecimal <= 0) break;

                    MovementDto movement = todayTimeMovementsList[i];
                    if (movement.IgnoreMove) continue;

                    var movementDate = CheckMovementParameters(
                        DomainLogicHelper.GetCorrectMovementDate(
                            _logic.Parameters.ParametersDto.IgnoreSecondsOfMovements, movement),
                        schedule);

                    // With ExtraHoursDiscountTolerancePeriod on, an exit that falls strictly
                    // between ExitHourDate and StopExitHourDate is moved back to ExitHourDate.
                    // Late time inside the tolerance is then dropped.
                    if (_logic.Parameters.ParametersDto.ExtraHoursDiscountTolerancePeriod &&
                        !schedule.Isento && movementDate > schedule.ExitHourDate &&
                        movementDate < schedule.StopExitHourDate)
                    {
                        movementDate = schedule.ExitHourDate;
                    }

                    // Only an exit after the stop boundary that has a preceding movement can close
                    // a pair. The pair counts only if that preceding movement is an entry.
                    if (movementDate > extraHourStoptStartTime &&
                        DomainLogicHelper.IsExitMovement(movement.MovimentType, false) &&
                        (i - 1 >= 0))
                    {
                        MovementDto previousMovement = todayTimeMovementsList[i - 1];
                        var previousMovementDate = CheckMovementParameters(
                            DomainLogicHelper.GetCorrectMovementDate(
                                _logic.Parameters.ParametersDto.IgnoreSecondsOfMovements, previousMovement),
                            schedule);

                        if (DomainLogicHelper.IsEntryMovement(previousMovement.MovimentType, false))
                        {
                            // The entry is raised to the stop boundary so that only post-schedule
                            // time counts. For example, an entry at 16:00, an exit at 19:30 and a
                            // boundary at 18:00 give the span 18:00–19:30.
                            if (previousMovementDate < extraHourStoptStartTime)
                                previousMovementDate = extraHourStoptStartTime;
                            decimal totalExtraHourFromPeriod =
                                GetExtraHoursForPeriod(movementDate - previousMovementDate);

                            if (totalExtraHourFromPeriod > 0)
                            {
                                decimal totalExtraHourToMove =
                                    (totalExtraHourFromPeriod < extraHoursDecimal)
                                        ? totalExtraHourFromPeriod
                                        : extraHoursDecimal;

                                // The same window split as the forward loop applies, so a late
                                // pair can spread across several period types in StartTime order.
                                foreach (var t in typesExtraHoursPeriod)
                                {
                                    if (totalExtraHourToMove <= 0) break;

                                    DateTime typeStartTime = date.Date.Add(t.StartTime.TimeOfDay);
                                    DateTime typeEndTime = date.Date.Add(t.EndTime.TimeOfDay);
                                    if (typeEndTime <= typeStartTime)
                                        typeEndTime = typeEndTime.AddDays(1);

                                    DateTime periodStart = (previousMovementDate > typeStartTime)
                                        ? previousMovementDate
                                        : typeStartTime;
                                    DateTime periodEnd = (movementDate < typeEndTime)
                                        ? movementDate
                                        : typeEndTime;
                                    if (periodStart < periodEnd)
                                    {
                                        decimal totalExtraHourInPeriod =
                                            GetExtraHoursForPeriod(periodEnd - periodStart);
                                        if (totalExtraHourInPeriod > 0)
                                        {
                                            decimal totalExtraHourInPeriodToMove =
                                                (totalExtraHourInPeriod < totalExtraHourToMove)
                                                    ? totalExtraHourInPeriod
                                                    : totalExtraHourToMove;
                                            if (totalExtraHourInPeriodToMove > 0)
                                            {
                                                AddExtraHoursDto(idEmployees, date, date,
                                                    totalExtraHourInPeriodToMove, t.IdTypeExtraHours,
                                                    t.IdTypeExtraHoursByCountry);
                                                totalExtraHourToMove -= totalExtraHourInPeriodToMove;
                                                extraHoursDecimal -= totalExtraHourInPeriodToMove;

                                                if (extraHoursDecimal <= 0)
                                                {
                                                    extraHoursDecimal = 0;
                                                    return;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Hours that fall in no window, or in no pair, stay in the remainder and continue
                // to the limit sections.
                if (extraHoursDecimal <= 0)
                {
                    return;
                }
            }

            #endregion

            #region ExtraHours Until/After limit

            // The until-limit type caps the hours it receives over a counting window at its
            // NumberHours. A NumberHours of zero or less disables it.
            if (ExtraHourUntilLimit != null)
            {
                var numHours = ExtraHourUntilLimit.NumberHours;
                if (numHours > 0)
                {
                    decimal numHoursAlreadyMove = 0;
                    // The counting window runs from the date returned by GetBeginLimitDate, based
                    // on the configured first processing day, up to date.
                    var firstDateOfExtraHoursProcess = GetBeginLimitDate(date,
                        _logic.Parameters.ParametersDto
                            .FirstDayOfProcessingExtraHoursUntilAndAfterLimit);

                    // Sums the Quantity of this employee's stored until-limit records in that
                    // window, rounded to two decimals. An empty result counts as zero.
                    var extraHoursUntilLimit = _logic.CrudService
                        .GetByFilters<ExtraHourDto>(new CrudFilter[]
                        {
                            CrudFilter.In(nameof(ExtraHourDto.IdEmployees),
                                new List<Guid> {idEmployees}),
                            CrudFilter.Between(nameof(ExtraHourDto.Date),
                                firstDateOfExtraHoursProcess, date),
                            CrudFilter.Equal(nameof(ExtraHourDto.IdTypeExtraHours),
                                AppIdentifiers.idTypeExtraHoursUntilLimit),
                        }, CrudOrderBy.Ascending(nameof(ExtraHourDto.Date)));

                    if (extraHoursUntilLimit != null && extraHoursUntilLimit.Count > 0)
                    {
                        foreach (var item in extraHoursUntilLimit)
                        {
                            numHoursAlreadyMove += item.Quantity;
                        }
                        numHoursAlreadyMove = Math.Round(numHoursAlreadyMove, 2);
                    }

                    if (numHoursAlreadyMove < numHours)
                    {
                        // The remainder would overshoot the cap, so only the gap is booked and the
                        // rest continues. For example, with a cap of 10, 8 already booked and 3
                        // remaining, 2 are booked here and 1 moves on.
                        if (numHoursAlreadyMove + extraHoursDecimal > numHours)
                        {
                            var numHoursToMove = numHours - numHoursAlreadyMove;
                            if (numHoursToMove > 0)
                            {
                                AddExtraHoursDto(idEmployees, date, date, numHoursToMove,
                                    ExtraHourUntilLimit.IdTypeExtraHours,
                                    ExtraHourUntilLimit.IdTypeExtraHoursByCountry);
                            }

                            extraHoursDecimal -= numHoursToMove;
                        }
                        else
                        {
                            // The remainder fits under the cap, so all of it goes to the
                            // until-limit type and the method ends. For example, with 8 booked and
                            // 1.5 remaining, all 1.5 are booked.
                            if (extraHoursDecimal > 0)
                            {
                                AddExtraHoursDto(idEmployees, date, date, extraHoursDecimal,
                                    ExtraHourUntilLimit.IdTypeExtraHours,
                                    ExtraHourUntilLimit.IdTypeExtraHoursByCountry);
                            }

                            return;
                        }
                    }
                }
            }

            // The after-limit type reads the same until-limit records. It takes the whole
            // remainder only once their total reaches the after-limit type's own NumberHours;
            // otherwise the hours fall through to the night and sequential tiers.
            if (ExtraHourAfterLimit != null)
            {
                var numHours = ExtraHourAfterLimit.NumberHours;
                if (numHours > 0)
                {
                    decimal numHoursAlreadyMove = 0;
                    var firstDateOfExtraHoursProcess = GetBeginLimitDate(date,
                        _logic.Parameters.ParametersDto
                            .FirstDayOfProcessingExtraHoursUntilAndAfterLimit);

                    var extraHoursUntilLimit = _logic.CrudService
                        .GetByFilters<ExtraHourDto>(new CrudFilter[]
                        {
                            CrudFilter.In(nameof(ExtraHourDto.IdEmployees),
                                new List<Guid> {idEmployees}),
                            CrudFilter.Between(nameof(ExtraHourDto.Date),
                                firstDateOfExtraHoursProcess, date),
                            CrudFilter.Equal(nameof(ExtraHourDto.IdTypeExtraHours),
                                AppIdentifiers.idTypeExtraHoursUntilLimit),
                        }, CrudOrderBy.Ascending(nameof(ExtraHourDto.Date)));

                    if (extraHoursUntilLimit != null && extraHoursUntilLimit.Count > 0)
                    {
                        foreach (var item in extraHoursUntilLimit)
                        {
                            numHoursAlreadyMove += item.Quantity;
                        }
                        numHoursAlreadyMove = Math.Round(numHoursAlreadyMove, 2);
                    }

                    // When the stored until-limit total is still below NumberHours, this section
                    // books nothing.
                    if (numHoursAlreadyMove >= numHours)
                    {
                        if (extraHoursDecimal > 0)
                        {
                            AddExtraHoursDto(idEmployees, date, date, extraHoursDecimal,
                                ExtraHourAfterLimit.IdTypeExtraHours,
                                ExtraHourAfterLimit.IdTypeExtraHoursByCountry);
                        }

                        return;
                    }
                }
            }

            #endregion

            #region Night and sequential ExtraHours

            // the hours booked above are no longer day or night hours to book
            night = Math.Min(night, extraHoursDecimal);
            // Day hours are whatever remains after night is capped. For example, with 3 hours left
            // and a night part of 4, night becomes 3 and day becomes 0.
            day = extraHoursDecimal - night;

            // Night tiers apply only when at least one night type exists. Otherwise the night
            // hours stay in the remainder and are handled by the sequential tiers below.
            if (night > 0)
            {
                if (ExtraHourNight != null || ExtraHourFirstNight != null ||
                    ExtraHourSecondNight != null)
                {
                    // With no day hours, the first night hour goes to the first-night type and
                    // everything above it goes to the second-night type. For example, night 2.5
                    // books 1.5 as second-night and 1 as first-night.
                    if (day == 0)
                    {
                        if (night > 1)
                        {
                            if (ExtraHourSecondNight != null)
                            {
                                // This subtraction leaves exactly one night hour for the
                                // first-night type or the plain night type.
                                var totalSecondNight = night - 1;
                                if (totalSecondNight > 0)
                                {
                                    AddExtraHoursDto(idEmployees, date, date, totalSecondNight,
                                        ExtraHourSecondNight.IdTypeExtraHours,
                                        ExtraHourSecondNight.IdTypeExtraHoursByCountry);
                                }

                                night -= totalSecondNight;
                            }
                        }

                        if (night > 0 && ExtraHourFirstNight != null)
                        {
                            AddExtraHoursDto(idEmployees, date, date, night,
                                ExtraHourFirstNight.IdTypeExtraHours,
                                ExtraHourFirstNight.IdTypeExtraHoursByCountry);
                            night = 0;
                        }
                    }
                    else
                    {
                        // With day hours present, the day hours count toward the first hour. Night
                        // hours beyond that first hour go to the second-night type.
                        if (night + day > 1)
                        {
                            if (ExtraHourSecondNight != null)
                            {
                                // For example, day 0.5 and night 2 give min(2, 1.5) = 1.5 as
                                // second-night. Day 2 and night 1 give min(1, 2) = 1, so all the
                                // night goes to second-night.
                                var totalSecondNight = Math.Min(night, night + day - 1);
                                if (totalSecondNight > 0)
                                {
                                    AddExtraHoursDto(idEmployees, date, date, totalSecondNight,
                                        ExtraHourSecondNight.IdTypeExtraHours,
                                        ExtraHourSecondNight.IdTypeExtraHoursByCountry);
                                }

                                night -= totalSecondNight;
                            }
                        }

                        if (night > 0 && ExtraHourFirstNight != null &&
                            day < 1.0M)
                        {
                            // The first-night type fills only the part of the first hour that the
                            // day hours leave open. For example, day 0.5 leaves room for 0.5 night
                            // hours.
                            decimal totalNightAddedToDiurno = Math.Min(night, 1.0M - day);
                            AddExtraHoursDto(idEmployees, date, date, totalNightAddedToDiurno,
                                ExtraHourFirstNight.IdTypeExtraHours,
                                ExtraHourFirstNight.IdTypeExtraHoursByCountry);
                            night -= totalNightAddedToDiurno;
                        }
                    }

                    // Any night left over, for example when a first-night or second-night type is
                    // missing, goes to the plain night type when it exists.
                    if (night > 0 && ExtraHourNight != null)
                    {
                        AddExtraHoursDto(idEmployees, date, date, night,
                            ExtraHourNight.IdTypeExtraHours,
                            ExtraHourNight.IdTypeExtraHoursByCountry);
                        night = 0;
                    }
                }
            }

            // The remainder is now the day hours plus any night hours no night type took.
            extraHoursDecimal = day + night;

            // The sequential tiers work from the top down. Hours above 2 go to the third type and
            // hours above 1 go to the second type, leaving at most 1 hour. For example, 3.5 books
            // 1.5, then 1, and leaves 1.
            if (extraHoursDecimal > 2 && ExtraHourFind3 != null)
            {
                decimal last = extraHoursDecimal - 2;

                if (last > 0)
                {
                    AddExtraHoursDto(idEmployees, date, date, last, ExtraHourFind3.IdTypeExtraHours,
                        ExtraHourFind3.IdTypeExtraHoursByCountry);
                }

                extraHoursDecimal -= last;
            }

            if (extraHoursDecimal > 1 && ExtraHourFind2 != null)
            {
                decimal last = extraHoursDecimal - 1;
                if (last > 0)
                {
                    AddExtraHoursDto(idEmployees, date, date, last, ExtraHourFind2.IdTypeExtraHours,
                        ExtraHourFind2.IdTypeExtraHoursByCountry);
                }

                extraHoursDecimal -= last;
            }

            // The day type takes the remainder only for time that ends before the employee's night
            // shift hour.
            if (ExtraHourDay != null)
            {
                try
                {
                    // With no movements, the method returns here, and the first-extra-hour and
                    // default types never receive the remainder.
                    if (todayTimeMovementsList == null || todayTimeMovementsList.Count == 0)
                        return;

                    var lastDayMovement = todayTimeMovementsList[todayTimeMovementsList.Count - 1];

                    DateTime lastDayMovementDate =
                        DomainLogicHelper.GetCorrectMovementDate(
                            _logic.Parameters.ParametersDto.IgnoreSecondsOfMovements,
                            lastDayMovement);
                    // Builds the night-shift start on the calendar day of date from the time of
                    // day of ExtraHourNightShift.
                    DateTime nightShiftHour = new DateTime(date.Year, date.Month, date.Day) +
                                              employeeParameters.ExtraHourNightShift.TimeOfDay;

                    // If the last movement is at or before the night-shift start, all remaining
                    // hours are day hours and the method ends.
                    if (lastDayMovementDate <= nightShiftHour)
                    {
                        if (extraHoursDecimal > 0)
                        {
                            AddExtraHoursDto(idEmployees, date, date, extraHoursDecimal,
                                ExtraHourDay.IdTypeExtraHours,
                                ExtraHourDay.IdTypeExtraHoursByCountry);
                        }

                        return;
                    }

                    var horasTrabalhadas = lastDayMovementDate - nightShiftHour;
                    // Hours worked after the night-shift start are removed from the day share. For
                    // example, with 1 hour left, a night shift at 22:00 and a last movement at
                    // 22:30, 0.5 is booked as day; a last movement at 23:00 books nothing here.
                    var extraHoursDay = extraHoursDecimal -
                                        Math.Round(Convert.ToDecimal(horasTrabalhadas.TotalHours), 2);
                    if (extraHoursDay > 0)
                    {
                        AddExtraHoursDto(idEmployees, date, date, extraHoursDay,
                            ExtraHourDay.IdTypeExtraHours,
                            ExtraHourDay.IdTypeExtraHoursByCountry);
                        extraHoursDecimal -= extraHoursDay;
                    }
                }
                catch (Exception e)
                {
                    // Any exception in this block is logged with an empty message and swallowed.
                    // Whatever was still left of the remainder then continues to the
                    // first-extra-hour and default types.
                    AppLog.Log.Error("", e);
                }
            }

            #endregion

            // The first-extra-hour type takes whatever is left. Its presence ends the method even
            // when the remainder is zero.
            if (ExtraHourFind != null)
            {
                if (extraHoursDecimal > 0)
                {
                    AddExtraHoursDto(idEmployees, date, date, extraHoursDecimal,
                        ExtraHourFind.IdTypeExtraHours,
                        ExtraHourFind.IdTypeExtraHoursByCountry);
                }

                return;
            }

            // The default type is the last bucket that can take the remainder.
            if (auxExtraHourFind != null)
            {
                if (extraHoursDecimal > 0)
                {
                    AddExtraHoursDto(idEmployees, date, date, extraHoursDecimal,
                        auxExtraHourFind.IdTypeExtraHours,
                        auxExtraHourFind.IdTypeExtraHoursByCountry);
                }

                return;
            }

            // Hours that no bucket took are only logged at debug level, prefixed with the client
            // id when running in cloud mode.
            AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") +
                             "There are " + extraHoursDecimal +
                             " extraHours that not be contabelized for employee " + idEmployees +
                             " on day " + date.ToString("yyyy-MM-dd"));
        }
    }
}
