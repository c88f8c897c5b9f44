/*
 * Computes one employee's hour-package minutes for a single day and stores them in that day's
 * HourPackageResumeDto record. Depending on the result, the record is created, updated or left
 * alone. The day's record and the month and year records come from HourPackageRepository. The
 * amount starts from the work resume's extra hours and is reduced by absences and by time worked
 * below the expected amount. It is then adjusted by holiday and reason settings, percentages,
 * rounding and day, month and year limits. Month-exempt and weekly schedules go to
 * ResumePackageHoursMonth and ResumePackageHoursWeek instead, and UpdateHoursPackageTable runs
 * after the day is stored.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using track.application;
using track.application.Dtos;
using track.application.Dtos.Aggregates;
using track.application.Dtos.Helpers;
using track.application.Helpers;
using track.application.Logic;
using track.domain;
using track.domain.Constants;
using track.domain.Enums;
using track.domain.Entities;
using track.infrastructure.logging;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;

namespace track.application.Logic
{
    public partial class Core
    {
        /// <summary>
        /// Returns true in several cases: the feature is off, an input is missing, the day's record
        /// is locked, the day is stored, or an exception is caught and logged. On month-exempt or
        /// weekly schedules it returns whatever the delegated method returns. The workResume
        /// argument can be changed and saved here, and absences in listAbsencesOfDay can be moved
        /// to the hours-balance reason.
        /// </summary>
        public bool ResumePackageHours(DateTime date, EmployeeDto employee, ScheduleDto schedule, WorkResumeDto workResume, EmployeeParameterSettings employeeParameters, List<AbsenceWithReasonDto> listAbsencesOfDay)
        {
            // Nothing is computed unless all of these hold: the global UseHourPackage parameter is
            // on, the employee's HoursPackage setting is on, and employee, schedule and workResume
            // are all supplied. Otherwise the method falls through to the final return true.
            if (_logic.Parameters.ParametersDto.UseHourPackage && employeeParameters != null && employeeParameters.HoursPackage && employee != null && schedule != null && workResume != null)
            {
                try
                {
                    // The time part is dropped so comparisons against stored record dates, and the
                    // x.Date != date filters further down, work on whole days.
                    date = date.Date;
                    DateTime firstDayMonth = new DateTime(date.Year, date.Month, 1);
                    // The month range runs from the first of the month at midnight to the last
                    // second of its last day. For example, the 15th of a 30-day month gives the
                    // 1st 00:00:00 to the 30th 23:59:59.
                    DateTime lastDayMonth = firstDayMonth.AddMonths(1).AddSeconds(-1);
                    DateTime firstDayYear = new DateTime(date.Year, 1, 1);
                    // The year range starts on the first of January and ends at the same last
                    // second as the month range. The year sum therefore only covers months up to
                    // and including the date's month.
                    DateTime lastDayYear = lastDayMonth;

                    // Both lists are fetched once and reused. The month list serves three
                    // purposes: picking the day's record, feeding GetTotalHourPackage, and the
                    // month sum. The year list feeds only the year sum.
                    List<HourPackageResumeDto> listPackageHoursResumeMonth = _logic.HourPackageRepository.GetHourPackageResumeListDto(new List<Guid> { employee.IdEmployees }, firstDayMonth, lastDayMonth);
                    List<HourPackageResumeDto> listPackageHoursResumeYear = _logic.HourPackageRepository.GetHourPackageResumeListDto(new List<Guid> { employee.IdEmployees }, firstDayYear, lastDayYear);

                    // Keeps only the month records dated on the processed day, from midnight up to
                    // AppConstants.GetEndDay(date).
                    List<HourPackageResumeDto> listPackageHoursResume = listPackageHoursResumeMonth.Where(x => date <= x.Date && x.Date <= AppConstants.GetEndDay(date)).ToList();

                    HourPackageResumeDto hourPackageResume;
                    if (listPackageHoursResume.Count > 0)
                    {
                        // When several records exist for the day, the first is kept as the one to
                        // work on and the rest are deleted. At most one record per employee and
                        // day remains afterwards.
                        hourPackageResume = listPackageHoursResume.FirstOrDefault();

                        if (listPackageHoursResume.Count > 1)
                        {
                            foreach (var item in listPackageHoursResume.Skip(1))
                            {
                                _logic.CrudService.Delete<HourPackageResumeDto>(item.IdHoursPackageResume);
                            }
                        }
                    }
                    else
                    {
                        // IsNew marks a record that is saved later with Add, and only when the
                        // computed value is non-zero.
                        hourPackageResume = new HourPackageResumeDto { IsNew = true };
                    }

                    if (hourPackageResume != null)
                    {
                        // A locked record is never recalculated: the method returns before any
                        // value, work resume or absence is touched.
                        if(hourPackageResume.Locked == true)
                            return true;

                        // tsEffective can grow later when an absence reason has
                        // AddToEffectiveHours. That lowers the shortfall discount and raises the
                        // worked time checked by the holiday fixed value. tsExpected stays at the
                        // work resume's minimum work time.
                        TimeSpan tsEffective = workResume.FullEfectiveWorkHoursTimeSpan;
                        TimeSpan tsExpected = workResume.MinWorkHoursTimeSpan;

                        // A holiday counts as a normal day when
                        // HolidayAsNormalDayIfEmployeeHasSchedule is set and the employee has a
                        // schedule; otherwise the work resume's IsHoliday flag decides. This flag
                        // feeds the day code, the full-day holiday credit, the fixed holiday
                        // value, the reason configurations and the holiday percentage.
                        bool holiday = ((_logic.Parameters.ParametersDto.HolidayAsNormalDayIfEmployeeHasSchedule && schedule.EmployeeHasSchedule) ? false : (workResume != null ? workResume.IsHoliday : VerifyHolidays(date, employee.IdEmployees.ToString())));

                        int maxDiscountDay = employeeParameters.HourPackageMaxDayMinutesNegative;
                        int maxDiscountMonth = employeeParameters.HourPackageMaxMonthMinutesNegative;
                        int maxDiscountYear = employeeParameters.HourPackageMaxYearMinutesNegative;

                        // The negative limits are forced to zero or below so they compare directly
                        // against a negative valueToUpdate. A setting of 90 becomes -90. A setting
                        // of 0 stays 0, which the later checks treat as no limit.
                        if (maxDiscountDay > 0)
                            maxDiscountDay *= -1;
                        if (maxDiscountMonth > 0)
                            maxDiscountMonth *= -1;
                        if (maxDiscountYear > 0)
                            maxDiscountYear *= -1;

                        // Month-exempt and weekly schedules are resolved by their own methods.
                        // Those return immediately, skipping the daily calculation and the storage
                        // below.
                        if (schedule.EmployeeHasSchedule)
                        {
                            if (schedule.MonthIsento)
                            {
                                return ResumePackageHoursMonth(employee, date, schedule, employeeParameters);
                            }
                            else if (schedule.WeekSchedule)
                            {
                                return ResumePackageHoursWeek(employee, date, schedule, employeeParameters);
                            }
                        }
                        else
                        {
                            // On a weekend day without a schedule, the Friday before is looked up:
                            // one day back from Saturday, two from Sunday. If that Friday had a
                            // month-exempt or weekly schedule, the weekend day is delegated using
                            // the current schedule's own MonthIsento or WeekSchedule flags. If
                            // neither of those is set, the daily calculation continues.
                            if(date.DayOfWeek == DayOfWeek.Saturday || date.DayOfWeek == DayOfWeek.Sunday)
                            {
                                DateTime dtCheck = date.DayOfWeek == DayOfWeek.Saturday ? date.AddDays(-1) : date.AddDays(-2);

                                Dictionary<DateTime, ScheduleDto> dicSchedules = GetSchedulesDictionary(employee.IdEmployees, dtCheck.Date, AppConstants.GetEndDay(dtCheck), false);

                                if (dicSchedules.ContainsKey(dtCheck.Date) && dicSchedules[dtCheck.Date].EmployeeHasSchedule)
                                {
                                    if (dicSchedules[dtCheck.Date].MonthIsento || dicSchedules[dtCheck.Date].WeekSchedule)
                                    {
                                        if (schedule.MonthIsento)
                                        {
                                            return ResumePackageHoursMonth(employee, date, schedule, employeeParameters);
                                        }
                                        else if (schedule.WeekSchedule)
                                        {
                                            return ResumePackageHoursWeek(employee, date, schedule, employeeParameters);
                                        }
                                    }
                                }
                            }
                        }

                        AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "Calc package hours for employee: " + employee.Name + ", date: " + date.ToString("yyyy-MM-dd") + ", ID: " + employee.IdEmployees.ToString());
                        // Running total for the day in minutes: positive credits from extra hours
                        // and holiday rules, minus absence and shortfall discounts.
                        int valueToUpdate = 0;
                        // The day code is checked against the positive and negative day lists and
                        // is compared later with "1" (Sunday settings) and "7" (Saturday
                        // settings). The holiday flag is passed in so it can affect the code.
                        string dayOfWeek = DomainLogicHelper.GetDayOhWeek(holiday, date);
                        bool allowAddPositive = employeeParameters.HourPackageDayToUse.Contains(dayOfWeek);
                        bool allowAddNegative = employeeParameters.HourPackageDayToUseNegative.Contains(dayOfWeek);

                        // If the day code is in neither list, the whole calculation is skipped and
                        // valueToUpdate stays 0. An existing record with a non-zero total is then
                        // set to 0 further down.
                        if (allowAddPositive || allowAddNegative)
                        {
                            TimeSpan tsExtraHours = workResume.ExtraHoursTimeSpan;
                            TimeSpan tsExtraNight = workResume.ExtraNightTimeSpan;
                            // With HourPackageNotCountNightWork, night extra time is removed from
                            // the extra hours, never going below zero. For example, 3h extra with
                            // 1h night leaves 2h, and 1h extra with 2h night leaves 0.
                            if (employeeParameters.HourPackageNotCountNightWork == true)
                            {
                                if (tsExtraNight >= tsExtraHours)
                                    tsExtraHours = new TimeSpan();
                                else
                                    tsExtraHours = tsExtraHours.Subtract(tsExtraNight);
                            }

                            if (allowAddPositive)
                            {
                                AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "Employee work on this day. Total extra hours to process: " + tsExtraHours.ToString("hh\\:mm\\:ss"));
                                // On a holiday with HourPackageFullDayHoliday, all effective
                                // minutes of the day are credited, whatever the extra hours are:
                                // 7h30 worked gives 450.
                                if (employeeParameters.HourPackageFullDayHoliday == true && holiday == true)
                                {
                                    AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "It's holiday, and option hourPackageFullDayHoliday is active!");
                                    var ts = workResume.FullEfectiveWorkHoursTimeSpan;
                                    valueToUpdate = (int)ts.TotalMinutes;
                                }
                                else
                                {
                                    // Every positive rule below needs some extra time; with none,
                                    // the positive side leaves valueToUpdate at 0.
                                    if (tsExtraHours.TotalMinutes > 0)
                                    {
                                        AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "Employees made extra hours! Going to Package hours!");

                                        // Sunday (code "1") with HourPackageDifferentValueSunday
                                        // uses one of three options, in this order: the full
                                        // expected day, half of it, or a fixed minute count. If
                                        // none of them is set, the credit stays 0.
                                        if (dayOfWeek.Equals("1") && _logic.Parameters.ParametersDto.HourPackageDifferentValueSunday == true)
                                        {
                                            AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "Day of week sunday and have different value to Sunday!");

                                            if (_logic.Parameters.ParametersDto.HourPackageFullDaySunday)
                                            {
                                                AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "Add full day of work!");
                                                var ts = workResume.MinWorkHoursTimeSpan;
                                                valueToUpdate = (int)ts.TotalMinutes;
                                            }
                                            else if (_logic.Parameters.ParametersDto.HourPackageHalfDaySunday)
                                            {
                                                AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "Add half day of work!");
                                                var ts = workResume.MinWorkHoursTimeSpan;
                                                // The cast happens before the division, so the half
                                                // uses integer division: 485 expected minutes give
                                                // 242.
                                                valueToUpdate = (int)ts.TotalMinutes / 2;
                                            }
                                            else if (_logic.Parameters.ParametersDto.HourPackageFixedValueSunday)
                                            {
                                                AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "Add fixed value of work!");
                                                valueToUpdate = _logic.Parameters.ParametersDto.HourPackageFixedValueSundayMinutes;
                                            }
                                        }
                                        else
                                        {
                                            int minutes = (int)tsExtraHours.TotalMinutes;
                                            AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "Normal package hours, value to process: " + minutes.ToString());

                                            // The distribution options are exclusive and tried in
                                            // this order: first N minutes to extra hours, first N
                                            // minutes to the package, a percentage, minutes per
                                            // extra hour on selected days, the unrounded remainder
                                            // only, and otherwise everything.
                                            if (employeeParameters.HourPackageFirstToExtraHours > 0)
                                            {
                                                // The first N minutes stay as extra hours and the
                                                // rest goes to the package. With 150 extra minutes
                                                // and N = 60, 90 are credited and the work resume's
                                                // extra hours are cut to 01:00 and saved. At 60
                                                // minutes or fewer, nothing is credited and the work
                                                // resume is left as it was.
                                                minutes = minutes - employeeParameters.HourPackageFirstToExtraHours;
                                                AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "First " + employeeParameters.HourPackageFirstToExtraHours.ToString() + " minutes are for extra hours, remaining: " + minutes.ToString());

                                                if (minutes > 0)
                                                {
                                                    valueToUpdate = minutes;
                                                    TimeSpan ts = TimeSpan.FromMinutes(employeeParameters.HourPackageFirstToExtraHours);
                                                    workResume.ExtraHoursTimeSpan = ts;
                                                    workResume.ExtraHoursToDisplay = ts.ToString("hh\\:mm");
                                                    _logic.CrudService.Update<WorkResumeDto>(workResume);
                                                }
                                                else
                                                {
                                                    AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "Does not remaining any value to package hours!");
                                                    valueToUpdate = 0;
                                                }
                                            }
                                            else if (employeeParameters.HourPackageFirstToPackageHours > 0)
                                            {
                                                // The first N minutes go to the package and the
                                                // remainder stays as extra hours. With 150 minutes
                                                // and N = 60, 60 are credited and 01:30 of extra
                                                // hours remain. With only 40 minutes, minutes
                                                // becomes -20, so all 40 are credited and the saved
                                                // extra hours become zero.
                                                minutes = minutes - employeeParameters.HourPackageFirstToPackageHours;
                                                AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "First " + employeeParameters.HourPackageFirstToPackageHours.ToString() + " minutes are for package hours, remaining: " + minutes.ToString());

                                                if (minutes > 0)
                                                {
                                                    valueToUpdate = employeeParameters.HourPackageFirstToPackageHours;
                                                    TimeSpan ts = TimeSpan.FromMinutes(minutes);
                                                    workResume.ExtraHoursTimeSpan = ts;
                                                    workResume.ExtraHoursToDisplay = ts.ToString("hh\\:mm");
                                                    _logic.CrudService.Update<WorkResumeDto>(workResume);
                                                }
                                                else
                                                {
                                                    valueToUpdate = minutes + employeeParameters.HourPackageFirstToPackageHours;
                                                    AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "Does not remaining any value to extra hours!");

                                                    workResume.ExtraHoursTimeSpan = TimeSpan.Zero;
                                                    workResume.ExtraHoursToDisplay = "00:00";
                                                    _logic.CrudService.Update<WorkResumeDto>(workResume);
                                                }
                                            }
                                            else if (employeeParameters.HoursPackagePercent > 0)
                                            {
                                                AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "First " + employeeParameters.HoursPackagePercent + " percent are for package hours!");
                                                // The package share is truncated to whole minutes
                                                // and the extra hours keep the rest. For example,
                                                // 150 minutes at 25 percent is 37.5, so 37 are
                                                // credited and 113 are saved back to the work resume
                                                // as extra hours.
                                                valueToUpdate = (int)((employeeParameters.HoursPackagePercent / (double)100) * minutes);
                                                minutes = minutes - valueToUpdate;
                                                AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "Value of packageHours: " + employeeParameters.HoursPackagePercent + ", value of extra hours: " + minutes);

                                                TimeSpan ts = TimeSpan.FromMinutes(minutes);
                                                workResume.ExtraHoursTimeSpan = ts;
                                                workResume.ExtraHoursToDisplay = ts.ToString("hh\\:mm");
                                                _logic.CrudService.Update<WorkResumeDto>(workResume);
                                            }
                                            else if (employeeParameters.HourPackageNumberOfMinutesToAccumulateForEachExtraHours > 0 &&
                                                employeeParameters.HourPackageDaysToUseNumberOfMinutesToAccumulateForEachExtraHours.Contains(dayOfWeek))
                                            {
                                                AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "Only count " + employeeParameters.HourPackageNumberOfMinutesToAccumulateForEachExtraHours + " of each extra hours for package hours!");
                                                // Uses only the Hours component of the extra time,
                                                // so partial hours are ignored: 2h40 extra at 15
                                                // minutes per hour credits 30. Unlike the branches
                                                // above, this one leaves the work resume unchanged.
                                                valueToUpdate = employeeParameters.HourPackageNumberOfMinutesToAccumulateForEachExtraHours * tsExtraHours.Hours;
                                            }
                                            else if (employeeParameters.HourPackageOnlyUnroundedTimeOfExtraHoursCounts)
                                            {
                                                AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "Only remain unrounded extra hours counts for package hours!");
                                                // The extra time is laid on a base date so its
                                                // Minute and Second parts can be adjusted like a
                                                // clock value.
                                                var date1 = AppConstants.GetMinimunDate().Add(tsExtraHours);

                                                if (_logic.Parameters.ParametersDto.RoundExtraHours)
                                                {
                                                    var minTimeExtra = _logic.Parameters.ParametersDto.MinTimeForExtraHours;
                                                    var blocks = 60 / minTimeExtra;

                                                    // Each pass covers one block of MinTimeForExtraHours
                                                    // minutes inside the hour. A minute value strictly
                                                    // inside that block is moved down to the block start
                                                    // and its seconds are cleared. With 15-minute
                                                    // blocks, 2h40 becomes 2h30 and 2h07 becomes 2h00,
                                                    // while values exactly on a block start are not
                                                    // changed.
                                                    for (int i = 0; i < blocks; i++)
                                                    {
                                                        if (i == 0)
                                                        {
                                                            if (date1.Minute > 0 && date1.Minute < minTimeExtra)
                                                            {
                                                                date1 = date1.AddMinutes(-date1.Minute);
                                                                date1 = date1.AddSeconds(-date1.Second);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            if (date1.Minute > (minTimeExtra * i) && date1.Minute < (minTimeExtra * (i + 1)))
                                                            {
                                                                var add = date1.Minute;
                                                                date1 = date1.AddMinutes((minTimeExtra * i) - add);
                                                                date1 = date1.AddSeconds(-date1.Second);
                                                            }
                                                        }
                                                    }
                                                }

                                                // The credit is the time the rounding removed from
                                                // the extra hours: 2h40 rounded to 2h30 credits 10
                                                // minutes. A negative difference is raised to zero
                                                // below.
                                                var totalMinutesAdd = tsExtraHours.Subtract(date1.TimeOfDay);
                                                valueToUpdate = (int)totalMinutesAdd.TotalMinutes;

                                                if (valueToUpdate < 0)
                                                    valueToUpdate = 0;
                                            }
                                            else
                                            {
                                                AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "All value to package hours!");
                                                // The default case credits every extra minute,
                                                // truncated to whole minutes.
                                                valueToUpdate = (int)tsExtraHours.TotalMinutes;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "Employee does not have extra hours on this day");
                                    }
                                }
                            }
                            else
                            {
                                AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "Employee does not have option to add positive value on this day");
                            }



                            #region allowAddNegative

                            if (allowAddNegative)
                            {
                                AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "Check absences");
                                // Negative adjustments only apply when the employee has a schedule
                                // for the day, even if the day code is in the negative list.
                                if (schedule.EmployeeHasSchedule)
                                {
                                    // GetTotalHourPackage builds an available balance from the
                                    // month records and the month and year limits. That balance
                                    // decides whether lateness and shorter unjustified absences
                                    // can be taken from the package.
                                    int totalHourPackage = GetTotalHourPackage(employee, date, listPackageHoursResumeMonth, employeeParameters.HourPackageMaxMonthMinutes,
                                        employeeParameters.HourPackageMaxMonthPass, employeeParameters.HourPackageMaxQuarterPass, maxDiscountMonth,
                                        employeeParameters.HourPackageMaxYearMinutes, employeeParameters.HourPackageYearTransitionMinutes, maxDiscountYear);

                                    // Set when any absence is moved to the hour balance. It blocks
                                    // the separate shortfall discount below, so the same missing
                                    // time is not charged twice.
                                    bool workDiscounted = false;

                                    if (listAbsencesOfDay != null && listAbsencesOfDay.Count > 0)
                                    {
                                        #region absences

                                        foreach (var absence in listAbsencesOfDay)
                                        {
                                            if (absence.Reason != null)
                                            {
                                                bool updateAbsence = false;
                                                // The absence length uses only the Hours and Minutes
                                                // parts of the stored time span.
                                                int minutesAbsence = (absence.Absence.Hours * 60) + absence.Absence.Minutes;

                                                // Faults and early exits are moved to the hour
                                                // balance only with
                                                // HourPackageUseAutomaticallyAbsences. An absence at
                                                // least as long as the expected day also needs
                                                // HourPackagePermitDiscountFullDayOfAbsence. A
                                                // shorter one needs either enough balance or
                                                // HoursPackageNegativeValues. In any other case the
                                                // absence stays as it is.
                                                if (absence.Reason.IdReasons == AppIdentifiers.idReasonsFault || absence.Reason.IdReasons == AppIdentifiers.idReasonsEarlyExit)
                                                {
                                                    if (employeeParameters.HourPackageUseAutomaticallyAbsences)
                                                    {
                                                        AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "Discount hours for the absence");

                                                        TimeSpan ts = workResume.MinWorkHoursTimeSpan;

                                                        if (((int)ts.TotalMinutes) <= minutesAbsence)
                                                        {
                                                            if (employeeParameters.HourPackagePermitDiscountFullDayOfAbsence)
                                                            {
                                                                updateAbsence = true;
                                                                workDiscounted = true;
                                                            }
                                                        }
                                                        else if (minutesAbsence > totalHourPackage)
                                                        {
                                                            AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "Not enough package hours to discount! minutesAbsence: " + minutesAbsence + ", totalHoursPackage: " + totalHourPackage);
                                                            if (employeeParameters.HoursPackageNegativeValues == true)
                                                            {
                                                                AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "Is permited to have negative values, continue processing");
                                                                updateAbsence = true;
                                                                workDiscounted = true;
                                                            }
                                                            else
                                                            {
                                                                AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "Is not permited to have negative values, ignore justification");
                                                            }
                                                        }
                                                        else
                                                        {
                                                            updateAbsence = true;
                                                            workDiscounted = true;
                                                            AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "Employee has value to discount on absence");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "Not allow to automatic discount on absences");
                                                    }
                                                }
                                                else if (absence.Reason.IdReasons == AppIdentifiers.idReasonsLate)
                                                {
                                                    // Lateness follows the same balance rule as shorter
                                                    // absences, switched by
                                                    // HourPackageUseAutomaticallyDelays, with no
                                                    // full-day check.
                                                    if (employeeParameters.HourPackageUseAutomaticallyDelays)
                                                    {
                                                        if (minutesAbsence > totalHourPackage)
                                                        {
                                                            AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "Not enough package hours to discount! minutesAbsence: " + minutesAbsence + ", totalHoursPackage: " + totalHourPackage);
                                                            if (employeeParameters.HoursPackageNegativeValues == true)
                                                            {
                                                                AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "Is permited to have negative values, continue processing");
                                                                updateAbsence = true;
                                                                workDiscounted = true;
                                                            }
                                                            else
                                                            {
                                                                AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "Is not permited to have negative values, ignore justification");
                                                            }
                                                        }
                                                        else
                                                        {
                                                            updateAbsence = true;
                                                            workDiscounted = true;
                                                            AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "Employee has value to discount on lates");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "Not allow to automatic discount on lates");
                                                    }
                                                }
                                                else if (absence.Reason.DiscountFromPackageHours == 1)
                                                {
                                                    AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "Employees have package hours absence that discount");
                                                    valueToUpdate = valueToUpdate - ((absence.Absence.Hours * 60) + absence.Absence.Minutes);

                                                    if (absence.Reason.AddToEffectiveHours == 1)
                                                    {
                                                        tsEffective = tsEffective.Add(new TimeSpan(absence.Absence.Hours, absence.Absence.Minutes, 0));
                                                    }
                                                }
                                                else
                                                {
                                                    // Other justified reasons take nothing from the
                                                    // package. With AddToEffectiveHours they count as
                                                    // worked time, which shrinks the shortfall computed
                                                    // below.
                                                    AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "Employees have justified absence that does not discount");

                                                    if (absence.Reason.AddToEffectiveHours == 1)
                                                    {
                                                        tsEffective = tsEffective.Add(new TimeSpan(absence.Absence.Hours, absence.Absence.Minutes, 0));
                                                    }
                                                }

                                                if (updateAbsence)
                                                {
                                                    // The absence is moved to the hours-balance reason
                                                    // both in memory and in storage, and its length is
                                                    // subtracted. UpdateAbsencesInfo then refreshes the
                                                    // work resume from the day's absence list, which now
                                                    // carries the new reason.
                                                    absence.Absence.Reason = AppIdentifiers.idReasonsHoursBalance;
                                                    absence.Reason = _logic.AuxiliarTables.Reasons.FirstOrDefault(x => x.IdReasons == AppIdentifiers.idReasonsHoursBalance);
                                                    _logic.CrudService.Update<AbsenceDto>(absence.Absence);

                                                    AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "Discount hours : " + minutesAbsence.ToString());
                                                    valueToUpdate = valueToUpdate - ((absence.Absence.Hours * 60) + absence.Absence.Minutes);

                                                    UpdateAbsencesInfo(workResume, date, listAbsencesOfDay);
                                                }
                                            }
                                        }
                                        #endregion
                                    }
                                    else
                                    {
                                        AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "Employees does not have absences");
                                    }

                                    // Only when no absence was moved to the hour balance, and
                                    // HourPackagePermitDiscountEffectiveWorkLessThanExpectedWork
                                    // is set, is the gap between expected and effective time
                                    // discounted.
                                    if (employeeParameters.HourPackagePermitDiscountEffectiveWorkLessThanExpectedWork == true && !workDiscounted)
                                    {
                                        AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "Check if employee work less than expected");
                                        var tsExpectedToCheck = tsExpected;
                                        var tsEffectiveToCheck = tsEffective;
                                        AppLog.Log.Debug(string.Format("tsExpected: {0}, tsEffective: {1}", tsExpectedToCheck.ToString("hh\\:mm"), tsEffectiveToCheck.ToString("hh\\:mm")));

                                        if (tsExpectedToCheck > tsEffectiveToCheck)
                                        {
                                            //Discount work have less
                                            AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "Employee work less than expected, discount from package hours");

                                            TimeSpan tsDiscount = tsExpectedToCheck - tsEffectiveToCheck;

                                            bool update = true;

                                            // MaxAbsencesWorkDays acts as a tolerance in minutes:
                                            // a shortfall below it is ignored, and one equal to or
                                            // above it is discounted in full. For example,
                                            // expected 8h and effective 7h30 give 30 minutes,
                                            // ignored with a tolerance of 45 and discounted with
                                            // 15.
                                            if (_logic.Parameters.ParametersDto.MaxAbsencesWorkDays > 0)
                                            {
                                                AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "Employee has tolerance, check if greater");
                                                TimeSpan tsLess = TimeSpan.FromMinutes(_logic.Parameters.ParametersDto.MaxAbsencesWorkDays);
                                                if (tsDiscount < tsLess)
                                                {
                                                    update = false;
                                                    AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "Tolerance is greater, do not discount");
                                                }
                                            }

                                            if (update)
                                            {
                                                AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "Value to discount: " + ((int)tsDiscount.TotalMinutes));
                                                valueToUpdate = valueToUpdate - ((int)tsDiscount.TotalMinutes);
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "Employee does not have option to add negative value on this day");
                            }
                            #endregion
                            #region Holiday
                            if (holiday)
                            {
                                // On a holiday, working at least
                                // HourPackageHolidayMinTimeToUseFixedValue minutes lifts the value
                                // to HourPackageHolidayFixedValue when it is lower; a higher value
                                // is kept. With a fixed value of 240 and a minimum of 60, 3h
                                // worked and 30 credited gives 240.
                                if (employeeParameters.HourPackageHolidayFixedValue > 0)
                                {
                                    var tsHolidayWorked = tsEffective;
                                    if(tsHolidayWorked.TotalMinutes >= employeeParameters.HourPackageHolidayMinTimeToUseFixedValue && valueToUpdate < employeeParameters.HourPackageHolidayFixedValue)
                                    {
                                        valueToUpdate = employeeParameters.HourPackageHolidayFixedValue;
                                    }
                                }
                            }
                            #endregion
                            #region special atribute
                            // On holidays, the first absence whose reason has a configuration adds
                            // that configuration's minutes and the loop stops, so at most one
                            // reason configuration counts.
                            if(holiday && _logic.AuxiliarTables.HourPackageReasonConfigurations != null && _logic.AuxiliarTables.HourPackageReasonConfigurations.Count> 0)
                            {
                                if(listAbsencesOfDay != null && listAbsencesOfDay.Count > 0)
                                {
                                    foreach (var absence in listAbsencesOfDay)
                                    {
                                        if(absence.Reason != null)
                                        {
                                            var absenceConfig = _logic.AuxiliarTables.HourPackageReasonConfigurations.FirstOrDefault(x => x.IdReasons == absence.Reason.IdReasons);
                                            if(absenceConfig != null)
                                            {
                                                valueToUpdate += absenceConfig.NumberMinutes;
                                                break;
                                            }
                                        }
                                    }
                                }

                                // The configuration whose IdReasons is Guid.Empty adds its minutes
                                // when the work resume has IsOnVacancies set. This comes on top of
                                // any reason match above.
                                var defaultConfigValue = _logic.AuxiliarTables.HourPackageReasonConfigurations.FirstOrDefault(x => x.IdReasons == Guid.Empty);
                                if(defaultConfigValue != null && workResume.IsOnVacancies)
                                {
                                    valueToUpdate += defaultConfigValue.NumberMinutes;
                                }
                            }
                            #endregion
                            // Percentages apply only to positive values, and at most one rule is
                            // used, in this order: holiday, Sunday, Saturday (each of these two
                            // needs the day in the positive list), then the per-hour tiers.
                            // Integer division truncates: 90 minutes at 150 percent gives 135, and
                            // 25 at 50 percent gives 12.
                            if (valueToUpdate > 0)
                            {
                                #region percent

                                if (holiday && employeeParameters.HourPackageHolidayPercentage > 0)
                                {
                                    valueToUpdate = (valueToUpdate * employeeParameters.HourPackageHolidayPercentage) / 100;
                                }
                                else if(dayOfWeek == "1" && employeeParameters.HourPackageDayToUse.Contains(dayOfWeek) && employeeParameters.HourPackageSundayPercentage > 0)
                                {
                                    valueToUpdate = (valueToUpdate * employeeParameters.HourPackageSundayPercentage) / 100;
                                }
                                else if (dayOfWeek == "7" && employeeParameters.HourPackageDayToUse.Contains(dayOfWeek) && employeeParameters.HourPackageSaturdayPercentage > 0)
                                {
                                    valueToUpdate = (valueToUpdate * employeeParameters.HourPackageSaturdayPercentage) / 100;
                                }
                                else if(employeeParameters.HourPackageFirstHourPercentage > 0 || employeeParameters.HourPackageSecondHourPercentage > 0 || employeeParameters.HourPackageThirdHourPercentage > 0)
                                {
                                    // The tiers split the value into the first hour, the second
                                    // hour and everything beyond 120 minutes, each at its own
                                    // percentage. For example, 150 minutes at 100/150/200 percent
                                    // gives 60 + 90 + 60 = 210. A tier with percentage 0 does not
                                    // split, so its minutes stay in the tier below. If the
                                    // first-hour percentage is 0, minutes left there count as 0.
                                    int firstHourPercentage = 0;
                                    int secondHourPercentage = 0;
                                    int thirdHourPercentage = 0;

                                    if (valueToUpdate > 120 && employeeParameters.HourPackageThirdHourPercentage > 0)
                                    {
                                        thirdHourPercentage = valueToUpdate - 120;
                                        valueToUpdate = 120;
                                        thirdHourPercentage = (thirdHourPercentage * employeeParameters.HourPackageThirdHourPercentage) / 100;
                                    }

                                    if(valueToUpdate > 60 && employeeParameters.HourPackageSecondHourPercentage > 0)
                                    {
                                        secondHourPercentage = valueToUpdate - 60;
                                        valueToUpdate = 60;
                                        secondHourPercentage = (secondHourPercentage * employeeParameters.HourPackageSecondHourPercentage) / 100;
                                    }

                                    if(valueToUpdate > 0 && employeeParameters.HourPackageFirstHourPercentage > 0)
                                    {
                                        firstHourPercentage = valueToUpdate;
                                        firstHourPercentage = (firstHourPercentage * employeeParameters.HourPackageFirstHourPercentage) / 100;
                                    }    

                                    valueToUpdate = (firstHourPercentage + secondHourPercentage + thirdHourPercentage);
                                }
                                #endregion
                            }

                            // The month and year sums of other days include only approved,
                            // employee-justified entries of the package type, using TotalManual
                            // for manual entries. The processed day is excluded because its new
                            // value is added to these sums in the limit checks.
                            int monthValue = listPackageHoursResumeMonth.Where(x =>
                                x.Approved == true &&
                                x.IdTypeHourPackageReal == AppIdentifiers.idTypeHoursPackageRealPackageHours &&
                                x.JustificationByEmployee == true &&
                                x.Date != date).Sum(x => x.Manual ? (int)x.TotalManual : (int)x.Total);

                            int yearValue = listPackageHoursResumeYear.Where(x =>
                                x.Approved == true &&
                                x.IdTypeHourPackageReal == AppIdentifiers.idTypeHoursPackageRealPackageHours &&
                                x.JustificationByEmployee == true &&
                                x.Date != date).Sum(x => x.Manual ? (int)x.TotalManual : (int)x.Total);

                            AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "value To Update before conditions: " + valueToUpdate.ToString());

                            // Negative values are limited in turn by the day, month and year
                            // discount limits, each skipped when 0. With a day limit of -60, -90
                            // becomes -60. If -100 is already counted this month and the month
                            // limit is -120, it then becomes -20.
                            if (valueToUpdate < 0)
                            {
                                AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "Negative value, has to discount");

                                if (valueToUpdate < maxDiscountDay && maxDiscountDay < 0)
                                {
                                    AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "Minutes to discount greater than the defined for the day!:   " + valueToUpdate + "  <  " + maxDiscountDay);
                                    valueToUpdate = maxDiscountDay;
                                }

                                if (valueToUpdate + monthValue < maxDiscountMonth && maxDiscountMonth < 0)
                                {
                                    valueToUpdate = maxDiscountMonth - monthValue;
                                }

                                if (valueToUpdate + yearValue < maxDiscountYear && maxDiscountYear < 0)
                                {
                                    valueToUpdate = maxDiscountYear - yearValue;
                                }
                            }
                            else if (valueToUpdate >= employeeParameters.HourPackageMinDayMinutes)
                            {
                                if (_logic.Parameters.ParametersDto.HourPackageRoundValues == true)
                                {
                                    int minutesToRound = _logic.Parameters.ParametersDto.HourPackageRoundValuesBlock;
                                    // Rounding works on the remainder against
                                    // HourPackageRoundValuesBlock, and only one mode applies,
                                    // checked in the order lower, higher, nearest. With a
                                    // 15-minute block, 37 becomes 30 with lower and 45 with
                                    // higher. Nearest also gives 30, since 7 * 2 < 15, while 38
                                    // goes to 45.
                                    int roundHour = valueToUpdate % minutesToRound;

                                    if (_logic.Parameters.ParametersDto.HourPackageRoundLower == true)
                                    {
                                        valueToUpdate = valueToUpdate - roundHour;
                                    }
                                    else if (_logic.Parameters.ParametersDto.HourPackageRoundHigher == true)
                                    {
                                        valueToUpdate = valueToUpdate + (roundHour == 0 ? 0 : minutesToRound - roundHour);
                                    }
                                    else if (_logic.Parameters.ParametersDto.HourPackageRoundUp == true)
                                    {
                                        if (roundHour * 2 >= minutesToRound)
                                        {
                                            valueToUpdate = valueToUpdate + (minutesToRound - roundHour);
                                        }
                                        else
                                        {
                                            valueToUpdate = valueToUpdate - roundHour;
                                        }
                                    }
                                }

                                // Caps are applied day, then month, then year, each only when its
                                // limit is above 0. The month and year caps leave room for the
                                // existing sums: a month cap of 600 with 550 already counted turns
                                // 90 into 50.
                                if (valueToUpdate > employeeParameters.HourPackageMaxDayMinutes && employeeParameters.HourPackageMaxDayMinutes > 0)
                                {
                                    valueToUpdate = employeeParameters.HourPackageMaxDayMinutes;
                                }

                                if (valueToUpdate + monthValue > employeeParameters.HourPackageMaxMonthMinutes && employeeParameters.HourPackageMaxMonthMinutes > 0)
                                {
                                    valueToUpdate = employeeParameters.HourPackageMaxMonthMinutes - monthValue;
                                }

                                if (valueToUpdate + yearValue > employeeParameters.HourPackageMaxYearMinutes && employeeParameters.HourPackageMaxYearMinutes > 0)
                                {
                                    valueToUpdate = employeeParameters.HourPackageMaxYearMinutes - yearValue;
                                }
                            }
                            else
                            {
                                valueToUpdate = 0;
                            }
                        }

                        // A new record is stored only when the value is non-zero. Its approval
                        // comes from HoursPackageAutomaticallyApproved, and it counts as
                        // employee-justified when HourPackageNeedEmployeeJustification is off; the
                        // month and year sums above depend on both fields.
                        if (hourPackageResume.IsNew)
                        {
                            if (valueToUpdate != 0)
                            {
                                hourPackageResume.IdEmployee = employee.IdEmployees;
                                hourPackageResume.Total = valueToUpdate;
                                hourPackageResume.Date = date;
                                hourPackageResume.Day = date.Day;
                                hourPackageResume.Month = date.Month;
                                hourPackageResume.Year = date.Year;
                                hourPackageResume.Approved = employeeParameters.HoursPackageAutomaticallyApproved;
                                hourPackageResume.IdTypeHourPackageReal = AppIdentifiers.idTypeHoursPackageRealPackageHours;
                                hourPackageResume.JustificationByEmployee = !employeeParameters.HourPackageNeedEmployeeJustification;

                                _logic.CrudService.Add<HourPackageResumeDto>(hourPackageResume);
                            }
                        }
                        else
                        {
                            // An existing record is written only when its total changes, and a
                            // zero total is saved rather than deleted.
                            if (hourPackageResume.Total != valueToUpdate)
                            {
                                hourPackageResume.Total = valueToUpdate;

                                _logic.CrudService.Update<HourPackageResumeDto>(hourPackageResume);
                            }
                        }

                        // Runs after the day's record is handled, whether or not it changed; only
                        // the early returns above skip it.
                        UpdateHoursPackageTable(employee, date, employeeParameters);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception is logged and not rethrown, so the caller still receives true.
                    AppLog.Log.Error("", ex);
                }
            }

            return true;
        }
    }
}
