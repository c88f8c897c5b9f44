/*
 * Computes per-day work-summary values for one employee on the partial Core class: it places the
 * employee in a geofenced zone and fills a WorkResumeDto with meal, compensatory break,
 * weekly-break, holiday and extra-hour splits, night work, approval flags, display colors and
 * extra-hours text. Most methods change the passed workResume in place and read their thresholds
 * from _logic.Parameters.ParametersDto. DetermineColors reads the Has...ToApprove flags that
 * GetApprovalStatus sets, so it must run after it. CalculateCompensatoryBreakMinutes reads
 * ExtraDiurnalTimeSpan, which CalculateDateTimes writes. HandleNightWork takes the type list built
 * by GetExtraHoursType and records entries through AddExtraHoursDto.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using track.application.Dtos.Aggregates;
using track.application.Dtos.Helpers;
using track.application.Helpers;
using track.application.Interfaces;
using track.application.Models;
using track.domain;
using track.domain.Constants;
using track.domain.Entities;
using track.domain.Helpers;
using track.infrastructure.logging;

namespace track.application.Logic
{
    public partial class Core
    {
        /// <summary>
        /// Returns the Id of the Zone where the employee is located
        /// </summary>
        /// <param name="idEmployee"></param>
        /// <param name="latitude"></param>
        /// <param name="longitude"></param>
        /// <param name="checkHour"></param>
        /// <returns></returns>
        public string CheckActualEmployeeZone(string idEmployee, string latitude, string longitude, bool checkHour = true)
        {
            // pol gets one entry per distinct geofence IdPolygons across all candidate zones.
            // idZone stays "" unless a shape contains the point.
            List<Objects.Polygons> pol = new List<Objects.Polygons>();
            string idZone = "";

            AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "Check actual employee zone: " + latitude + " " + longitude);
            try
            {
                List<ZoneDto> zones = new List<ZoneDto>();
                EmployeeDto employee = null;
                // With an employee id, the candidate zones are those assigned to the employee when
                // AllowAllZones is 0, and all zones otherwise. An unknown employee returns "" at
                // once. Without an id, every zone is checked and no hour window is applied later.
                if (!string.IsNullOrEmpty(idEmployee))
                {
                    // A malformed id makes Guid.Parse throw. The catch below logs it and "" is
                    // returned.
                    employee = _logic.CrudService.Get<EmployeeDto>(Guid.Parse(idEmployee));
                    if (employee == null)
                        return idZone;
                    
                    if (employee.AllowAllZones == 0)
                        zones = _logic.ZoneRepository.GetZoneListDtoByEmployee(Guid.Parse(idEmployee));
                    else
                        zones = _logic.CrudService.GetAll<ZoneDto>().ToList();                    
                }
                else
                    zones = _logic.CrudService.GetAll<ZoneDto>().ToList();

                //Don't check zones if no gps signal!
                if (string.IsNullOrEmpty(latitude) || string.IsNullOrEmpty(longitude) || latitude == "0" || longitude == "0")
                    return "";

                // Geofence rows that share an IdPolygons become the vertices of one shape, in the
                // order they are returned. Type and radius come only from the first row seen for
                // that polygon.
                foreach (ZoneDto item in zones)
                {
                    List<ZoneGeofenceDto> geofences = _logic.CrudService.GetByColumn<ZoneGeofenceDto>(item.IdZones, "IdZones");
                    foreach (ZoneGeofenceDto geofence in geofences)
                    {
                        if (!pol.Where(x => x.idPolygons == geofence.IdPolygons).Any())
                        {
                            pol.Add(new Objects.Polygons
                            {
                                idPolygons = geofence.IdPolygons,
                                idZones = geofence.IdZones,
                                type = geofence.Type,
                                coordinates = new List<Objects.Coordinates>(),
                                radius = geofence.Radius.ToString()
                            });
                            pol.Last().coordinates.Add(new Objects.Coordinates { coordinates = geofence.Coordinates });
                        }
                        else if (pol.Where(x => x.idPolygons == geofence.IdPolygons).Any())
                            pol.Where(x => x.idPolygons == geofence.IdPolygons).FirstOrDefault().coordinates.Add(new Objects.Coordinates { coordinates = geofence.Coordinates });
                    }
                }

                // Shapes are tested in insertion order and the first match breaks out of the loop.
                // Overlapping zones therefore resolve to the zone whose geofence was loaded first.
                if (pol.Count > 0)
                {
                    foreach (Objects.Polygons item in pol)
                    {
                        // The comparison is case-sensitive. Any type other than exactly "circle"
                        // is handled as a polygon.
                        if (item.type.Equals("circle"))
                        {
                            // A circle uses only its first coordinate row, read as "lat,lng". A
                            // row that splits into fewer than two parts skips the shape.
                            string[] coordinates = item.coordinates[0].coordinates.Split(',');
                            if (coordinates.Length >= 2)
                            {
                                // Unparseable numbers fall back to 0.0 instead of throwing.
                                double lat = Conversions.GetDouble(coordinates[0].Trim(), 0.0);
                                double lng = Conversions.GetDouble(coordinates[1].Trim(), 0.0);
                                double radius = Conversions.GetDouble(item.radius.Trim(), 0.0);

                                double lat2 = Conversions.GetDouble(latitude, 0.0);
                                double lng2 = Conversions.GetDouble(longitude, 0.0);

                                // The distance is multiplied by 1000 before the comparison, so
                                // radius must be in units 1000 times smaller than GetDistance's
                                // result. For example, a distance of 0.15 becomes 150 and matches
                                // a radius of 200. The comparison is strict, so a point exactly on
                                // the edge does not match.
                                if (Helpers.MathHelper.GetDistance(lat2, lng2, lat, lng) * 1000 < radius)
                                {
                                    idZone = item.idZones.ToString();
                                    AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "idZones: " + idZone);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // One PointF per coordinate row. Rows that fail the split keep the
                            // default (0,0) point and still take part in the polygon.
                            PointF[] pos = new PointF[item.coordinates.Count];
                            pos.Initialize();

                            foreach (Objects.Coordinates coord in item.coordinates)
                            {
                                string[] coordinates = coord.coordinates.Split(',');
                                if (coordinates.Length >= 2)
                                {
                                    double lat = Conversions.GetDouble(coordinates[0].Trim(), 0.0);
                                    double lng = Conversions.GetDouble(coordinates[1].Trim(), 0.0);
                                    // Latitude goes in X and longitude in Y, narrowed to float.
                                    // The tested point below is built the same way, so the axes
                                    // line up.
                                    pos[item.coordinates.IndexOf(coord)] = new PointF(Convert.ToSingle(lat), Convert.ToSingle(lng));
                                }
                            }

                            double lat2 = Conversions.GetDouble(latitude, 0.0);
                            double lng2 = Conversions.GetDouble(longitude, 0.0);

                            if (Helpers.MathHelper.IsCurrentLocationInPolygon(pos, new PointF(Convert.ToSingle(lat2), Convert.ToSingle(lng2))))
                            {
                                idZone = item.idZones.ToString();
                                AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "idZones: " + idZone);
                                break;
                            }
                        }
                    }
                }

                // The hour window is checked only when an employee was given, a zone matched and
                // checkHour is true.
                if (!string.IsNullOrEmpty(idZone) && employee != null && zones != null && zones.Count > 0 && checkHour)
                {
                    ZoneDto zon = zones.FirstOrDefault(x => x.IdZones.ToString() == idZone);
                    if (zon != null)
                    {
                        DateTime startHour = zon.StartHour;
                        DateTime endHour = zon.EndHour;
                        // Only the time of day of StartHour and EndHour is used, placed on today's
                        // date.
                        startHour = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, startHour.Hour, startHour.Minute, startHour.Second);
                        endHour = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, endHour.Hour, endHour.Minute, endHour.Second);
                        // An end before the start means the window crosses midnight. Example:
                        // window 22:00–06:00. At 03:00, now <= end, so start moves to yesterday
                        // 22:00 and 03:00 falls inside. At 23:00, end moves to tomorrow 06:00.
                        if (endHour < startHour)
                        {
                            if (DateTime.Now <= endHour)
                                startHour = startHour.AddDays(-1);
                            else
                                endHour = endHour.AddDays(1);
                        }
                        
                        // Both ends are inclusive. "-1" means inside a zone but outside its hours,
                        // which differs from "" for no zone at all.
                        if(DateTime.Now >= startHour && DateTime.Now <= endHour)
                            return idZone;
                        else
                            return "-1";
                    }
                }
            }
            catch (Exception e)
            {
                // The exception is logged and swallowed. The method then returns whatever idZone
                // held when the failure happened.
                _logic.LogExceptions("", e, MethodBase.GetCurrentMethod().Name);
            }

            return idZone;
        }

        /// <summary>
        /// Only the first branch whose guard holds decides the meal. A scheduled day with a
        /// positive MinimumWokTimeToCountMeal never falls back to the half-day rule, even when its
        /// threshold is not reached. In the fallback, a MinWorkHours of 8h means more than 240
        /// effective minutes earn the meal. Meal is only ever set to 1 and never cleared here.
        /// </summary>
        public void CalculateMeal(WorkResumeDto workResume, ScheduleDto schedule)
        {
            if (_logic.Parameters.ParametersDto.MinimumWokTimeToCountMeal > 0 && schedule.EmployeeHasSchedule)
            {
                if (workResume.FullEfectiveWorkHoursTimeSpan.TotalMinutes > _logic.Parameters.ParametersDto.MinimumWokTimeToCountMeal)
                {
                    workResume.Meal = 1;
                }
            }
            else if (_logic.Parameters.ParametersDto.MinimumWokTimeOnDayOffToCountMeal > 0 && !schedule.EmployeeHasSchedule)
            {
                if (workResume.FullEfectiveWorkHoursTimeSpan.TotalMinutes > _logic.Parameters.ParametersDto.MinimumWokTimeOnDayOffToCountMeal)
                {
                    workResume.Meal = 1;
                }
            }
            else if (workResume.MinWorkHoursTimeSpan.TotalMinutes / 2 < workResume.FullEfectiveWorkHoursTimeSpan.TotalMinutes)
            {
                workResume.Meal = 1;
            }
        }

        public void CalculateCompensatoryBreak(EmployeeParameterSettings employeeParameters, ScheduleDto schedule, WorkResumeDto workResume, double compensatoryBreakMinutes, TimeSpan discountFromCompensatoryBreakTime)
        {
            // Uses the precomputed minutes when the employee is not on a daily hour package, on
            // complementary-break days, or when the break comes from rest between shifts.
            // CompensatoryBreak adds to its existing value, while CompensatoryBreakSeconds is
            // overwritten.
            if (!employeeParameters.PackageHourDay || schedule.WeeklyComplementaryBreak || _logic.Parameters.ParametersDto.CompensatoryBreakCalculatedThroughRestHoursBetweenShifts)
            {
                workResume.CompensatoryBreak = workResume.CompensatoryBreak.AddMinutes(compensatoryBreakMinutes);
                workResume.CompensatoryBreakSeconds = (int)(compensatoryBreakMinutes * 60);
            }
            else if (employeeParameters.HourPackageNotCountNightWork)
            {
                // On an hour package that excludes night work, the break is recomputed as 25% of
                // extra night time. For example, 120 night minutes give 30.
                compensatoryBreakMinutes = workResume.ExtraNightTimeSpan.TotalMinutes * 0.25;

                workResume.CompensatoryBreak = workResume.CompensatoryBreak.AddMinutes(compensatoryBreakMinutes);
                workResume.CompensatoryBreakSeconds = (int)(compensatoryBreakMinutes * 60);
            }
            // The discount comes off the seconds in every case, including when neither branch ran.
            // It is not applied to CompensatoryBreak, and the seconds have no lower bound at zero.
            workResume.CompensatoryBreakSeconds -= (int)discountFromCompensatoryBreakTime.TotalSeconds;
        }

        public double CalculateCompensatoryBreakMinutes(WorkResumeDto workResume, ScheduleDto schedule, DateTime date, EmployeesWorkResumeInformation employeesWorkResumeInformation)
        {
            double compensatoryBreakMinutes = 0;

            // Rest-between-shifts mode requires 11 hours between today's scheduled exit and the
            // next day's scheduled entry. The shortfall, in minutes, is the break.
            if (_logic.Parameters.ParametersDto.CompensatoryBreakCalculatedThroughRestHoursBetweenShifts && schedule.EmployeeHasSchedule)
            {
                // SchedulesDictionary must contain an entry for the day after date.
                var tomorrow = employeesWorkResumeInformation.SchedulesDictionary[date.Date.AddDays(1)];

                if (tomorrow.EmployeeHasSchedule)
                {
                    var restEnd = schedule.ExitHourDate.AddHours(11);

                    if (restEnd > tomorrow.EntryHourDate)
                    {
                        // Example: exit 22:00 gives a rest end of 09:00. With the next entry at
                        // 07:00, the result is 120 minutes. An entry at or after 09:00 leaves it
                        // at 0.
                        compensatoryBreakMinutes = (restEnd - tomorrow.EntryHourDate).TotalMinutes;
                    }
                }
            }
            else
            {
                // Otherwise the break is 25% of all extra, complementary-break and holiday
                // minutes. For example, 60 diurnal plus 60 night minutes give 30.
                compensatoryBreakMinutes =
                    (workResume.ExtraDiurnalTimeSpan.TotalMinutes + workResume.ExtraNightTimeSpan.TotalMinutes +
                     workResume.WeeklyComplementaryBreakUntil8hTimeSpan.TotalMinutes + workResume.WeeklyComplementaryBreakAfter8hTimeSpan.TotalMinutes +
                     workResume.HolidayUntil8hTimeSpan.TotalMinutes + workResume.HolidayAfter8hTimeSpan.TotalMinutes) * 0.25;
            }

            return compensatoryBreakMinutes;
        }

        /// <summary>
        /// Only the first matching case applies, in this order: weekly required break, weekly
        /// complementary break, holiday, then plain overtime. The first three split effective time
        /// at 480 minutes. For example, 10h gives until8h = 8h and after8h = 2h, while 6h gives
        /// until8h = 6h and leaves after8h untouched. Values are stored as offsets from
        /// AppConstants.GetMinimunDate().
        /// </summary>
        public void CalculateDateTimes(WorkResumeDto workResume, ScheduleDto schedule, DateTime date, EmployeeParameterSettings employeeParameters, DateTime lastMove)
        {
            if (schedule.WeeklyRequiredBreak)
            {
                if (workResume.FullEfectiveWorkHoursTimeSpan.TotalMinutes > 480)
                {
                    workResume.WeeklyRequiredBreakUntil8h = AppConstants.GetMinimunDate().AddHours(8);
                    workResume.WeeklyRequiredBreakAfter8h = AppConstants.GetMinimunDate()
                        .Add(workResume.FullEfectiveWorkHoursTimeSpan.Subtract(TimeSpan.FromHours(8)));
                }
                else
                {
                    workResume.WeeklyRequiredBreakUntil8h = AppConstants.GetMinimunDate()
                        .Add(workResume.FullEfectiveWorkHoursTimeSpan);
                }
            }
            else if (schedule.WeeklyComplementaryBreak)
            {
                if (workResume.FullEfectiveWorkHoursTimeSpan.TotalMinutes > 480)
                {
                    
                    workResume.WeeklyComplementaryBreakUntil8h = AppConstants.GetMinimunDate().AddHours(8);
                    workResume.WeeklyComplementaryBreakAfter8h = AppConstants.GetMinimunDate()
                        .Add(workResume.FullEfectiveWorkHoursTimeSpan.Subtract(TimeSpan.FromHours(8)));
                }
                else
                {
                    workResume.WeeklyComplementaryBreakUntil8h = AppConstants.GetMinimunDate()
                        .Add(workResume.FullEfectiveWorkHoursTimeSpan);
                }
            }
            else if (workResume.IsHoliday)
            {
                if (workResume.FullEfectiveWorkHoursTimeSpan.TotalMinutes > 480)
                {
                    workResume.HolidayUntil8h = AppConstants.GetMinimunDate().AddHours(8);
                    workResume.HolidayAfter8h = AppConstants.GetMinimunDate()
                        .Add(workResume.FullEfectiveWorkHoursTimeSpan.Subtract(TimeSpan.FromHours(8)));
                }
                else
                {
                    workResume.HolidayUntil8h = AppConstants.GetMinimunDate()
                        .Add(workResume.FullEfectiveWorkHoursTimeSpan);
                }
            }
            else if (workResume.FullEfectiveWorkHoursTimeSpan.TotalMinutes >
                        workResume.MinWorkHoursTimeSpan.TotalMinutes)
            {
                // Overtime is effective time minus the minimum. It is assumed to be one block that
                // ends at lastMove.
                var workResumeExtraTimeSpan = workResume.FullEfectiveWorkHoursTimeSpan - 
                                              workResume.MinWorkHoursTimeSpan;

                // Night starts at the time of day of ExtraHourNightShift on date. If that is not
                // after StartOfDay, it moves to the next day. For example, 02:00 with a 06:00
                // start of day becomes 02:00 tomorrow.
                DateTime nightWorkStart = date.Date.Add(employeeParameters.ExtraHourNightShift.TimeOfDay);

                if (nightWorkStart <= schedule.StartOfDay)
                {
                    nightWorkStart = nightWorkStart.AddDays(1);
                }

                // The part of the overtime block after the night start counts as night. Example:
                // 3h extra, night from 22:00, last move 23:30. Then ts = 1.5h, so night is
                // 22:00–23:30 and diurnal is 1.5h at 20:30–22:00.
                if (lastMove > nightWorkStart)
                {
                    var ts = lastMove - nightWorkStart;

                    // When the block lies wholly after night start, all of it is night. Example:
                    // last move 02:00 gives ts = 4h, which exceeds 3h, so night is 23:00–02:00. If
                    // ts exactly equals the extra time, the else branch runs with zero diurnal
                    // time.
                    if (ts.TotalMinutes > workResumeExtraTimeSpan.TotalMinutes)
                    {
                        workResume.ExtraNight = AppConstants.GetMinimunDate().Add(workResumeExtraTimeSpan);
                        workResume.ExtraNightEnd = lastMove;
                        workResume.ExtraNightStart = lastMove.Add(-workResumeExtraTimeSpan);
                    }
                    else
                    {
                        workResume.ExtraNight = AppConstants.GetMinimunDate().Add(ts);
                        workResume.ExtraNightStart = nightWorkStart;
                        workResume.ExtraNightEnd = lastMove;
                        workResumeExtraTimeSpan = workResumeExtraTimeSpan.Subtract(ts);

                        workResume.ExtraDiurnalTimeSpan = workResumeExtraTimeSpan;
                        workResume.ExtraEnd = nightWorkStart;
                        workResume.ExtraStart = nightWorkStart.Add(-workResumeExtraTimeSpan);
                    }
                }
                else
                {
                    // The last move is not after night start, so all overtime is diurnal and ends
                    // at lastMove.
                    workResume.ExtraDiurnalTimeSpan = workResumeExtraTimeSpan;
                    workResume.ExtraEnd = lastMove;
                    workResume.ExtraStart = workResume.ExtraEnd.Add(-workResumeExtraTimeSpan);
                }
            }
        }

        public void GetApprovalStatus(Guid idEmployees, WorkResumeDto workResume, DateTime date)
        {
            List<Guid> employees = new List<Guid> { idEmployees };
            // Movements, absences and vacations are looked up over the resume's own
            // StartOfDay–EndOfDay window.
            List<MovementDto> listMovementsNotApprovedOfDay = _logic.MovementRepository.GetListNotApproved(employees, workResume.StartOfDay, workResume.EndOfDay);

            List<AbsenceWithReasonDto> listAbsencesOfDay =
                _logic.AbsenceRepository.GetAbsencesWithReasonListDto(employees,
                    workResume.StartOfDay, workResume.EndOfDay, null, 0, 2);

            List<VacationDto> listVacationsOfDay =
                _logic.VacationRepository.GetVacationListDto(employees,
                    workResume.StartOfDay, workResume.EndOfDay, 2);

            // Hour packages are looked up over the calendar day of date instead. Only unapproved
            // ones justified by the employee count.
            List<HourPackageResumeDto> listHourPackageOfDay = _logic.CrudService.GetByFilters<HourPackageResumeDto>(
            new CrudFilter[] { CrudFilter.In("IdEmployee", employees),
                                CrudFilter.Between("Date", date.Date, AppConstants.GetEndDay(date)),
                                CrudFilter.Equal("Approved", 0),
                                CrudFilter.Equal("JustificationByEmployee", 1)},
            new CrudOrderBy[] { CrudOrderBy.Ascending("Date") });

            // A null list and an empty list both give false.
            workResume.HasMovementsToApprove = (listMovementsNotApprovedOfDay != null && listMovementsNotApprovedOfDay.Count > 0) ? true : false;
            workResume.HasAbsencesToApprove = (listAbsencesOfDay != null && listAbsencesOfDay.Count > 0) ? true : false;
            workResume.HasVacationsToApprove = (listVacationsOfDay != null && listVacationsOfDay.Count > 0) ? true : false;
            workResume.HasHoursPackageToApprove = (listHourPackageOfDay != null && listHourPackageOfDay.Count > 0) ? true : false;
        }

        public void DetermineColors(List<AbsenceWithReasonDto> listAbsencesOfDay, WorkResumeDto workResume, DateTime date, List<MovementDto> todayTimeMovementsList)
        {
            try
            {
                // Colors are chosen by priority and the first matching case wins: pending
                // approvals, then absence, vacation and untreated exceptions. Last come holiday
                // and weekend, which apply only when no hour package is pending. A pending hour
                // package sets no color of its own. When no case applies, the existing colors stay
                // as they are.
                if (workResume.HasMovementsToApprove || workResume.HasAbsencesToApprove ||
                    workResume.HasVacationsToApprove)
                {
                    workResume.BackColor = _logic.Parameters.ParametersDto.ApprovalsBackColor;
                    workResume.TextColor = _logic.Parameters.ParametersDto.ApprovalsTextColor;
                }
                else if (_logic.Parameters.ParametersDto.ShowAbsencesColor && listAbsencesOfDay != null &&
                         listAbsencesOfDay.Count > 0 )
                {
                    bool hasDifferentMovementsColors = false;
                    
                    if (todayTimeMovementsList.Count > 0 )
                    {
                        foreach (var absence in listAbsencesOfDay)
                        {
                            // The flag is overwritten on each pass. The first absence whose reason
                            // enables movement colors wins, and its colors are used.
                            hasDifferentMovementsColors = absence.Reason.DifferentColorsWhenMovements == 1;

                            if (hasDifferentMovementsColors)
                            {
                                workResume.BackColor = absence.Reason.BackColorWhenMovements;
                                workResume.TextColor = absence.Reason.TextColorWhenMovements;
                                break;
                            }
                        }
                    }

                    // With no movements, or no reason that enables movement colors, the first
                    // absence's normal colors apply.
                    if (!hasDifferentMovementsColors)
                    {
                        workResume.BackColor = listAbsencesOfDay[0].Reason.BackColor;
                        workResume.TextColor = listAbsencesOfDay[0].Reason.TextColor;
                    }
                }
                else if (_logic.Parameters.ParametersDto.ShowAbsencesColor && workResume.IsOnVacancies)
                {
                    // The vacation colors for days with movements are used only when the day has
                    // movements and that option is enabled.
                    if (todayTimeMovementsList.Count > 0 &&
                        _logic.Parameters.ParametersDto.VacationsDifferentColorsWhenMovements)
                    {
                        workResume.BackColor = _logic.Parameters.ParametersDto.VacationsBackColorWhenMovements;
                        workResume.TextColor = _logic.Parameters.ParametersDto.VacationsTextColorWhenMovements;
                    }
                    else
                    {
                        workResume.BackColor = _logic.Parameters.ParametersDto.VacationsBackColor;
                        workResume.TextColor = _logic.Parameters.ParametersDto.VacationsTextColor;
                    }
                }
                else if (workResume.NotTratedExceptions)
                {
                    workResume.BackColor = _logic.Parameters.ParametersDto.ExceptionsBackColor;
                    workResume.TextColor = _logic.Parameters.ParametersDto.ExceptionsTextColor;
                }
                else if (!workResume.HasHoursPackageToApprove)
                {
                    if (workResume.IsHoliday)
                    {
                        workResume.BackColor = _logic.Parameters.ParametersDto.HolidaysBackColor;
                        workResume.TextColor = _logic.Parameters.ParametersDto.HolidaysTextColor;
                    }
                    else if (BusinessCalendarHelper.IsWeekend(date))
                    {
                        workResume.BackColor = _logic.Parameters.ParametersDto.WeekendsBackColor;
                        workResume.TextColor = _logic.Parameters.ParametersDto.WeekendsTextColor;
                    }
                }
            }
            catch
            {
                // Any exception inside the selection clears both colors to "".
                workResume.BackColor = "";
                workResume.TextColor = "";
            }
        }

        public void DetermineExtraHoursToDisplay(WorkResumeDto workResume, bool ignoreExtraHours, EmployeeParameterSettings employeeParameters)
        {
            // A manual value always wins and is never rounded or replaced.
            if (workResume.ExtraHoursManual)
            {
                workResume.ExtraHoursToDisplay = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(workResume.ExtraHoursManualValue);
            }
            else
            {
                // Extra hours are shown unless ignoreExtraHours is set, or the employee is on a
                // daily hour package and HourPackageShowExtraHours is off. With RoundExtraHours,
                // the span is rounded using MinTimeForExtraHours and the up/down choice from
                // RoundExtraHoursUp. When hidden, the text is "00:00".
                workResume.ExtraHoursToDisplay =
                    !ignoreExtraHours && (_logic.Parameters.ParametersDto.HourPackageShowExtraHours ||
                                          !employeeParameters.PackageHourDay)
                        ? DateTimeHelper.TimeSpanToHourFormat(_logic.Parameters.ParametersDto.RoundExtraHours
                        ? Conversions.RoundTimeSpan(workResume.ExtraHoursTimeSpan,
                            _logic.Parameters.ParametersDto.MinTimeForExtraHours,
                            _logic.Parameters.ParametersDto.RoundExtraHoursUp)
                        : workResume.ExtraHoursTimeSpan)
                        : "00:00";

                // This depends on TimeSpanToHourFormat producing exactly "00:00" for zero. When
                // nothing is shown, an extra-hours work information falls back to the default.
                if (workResume.ExtraHoursToDisplay == "00:00" &&
                    workResume.IdWorkInformation == AppIdentifiers.idWorkInformationExtraHours)
                {
                    workResume.IdWorkInformation = AppIdentifiers.idWorkInformationDefault;
                }
            }
        }
        
        public void HandleNightWork(DateTime date, EmployeeParameterSettings employeeParameters, 
            ScheduleDto schedule, Guid idEmployees, List<TypeExtraHourDto> typeExtraHoursList,
            List<MovementDto> todayTimeMovementsList, WorkResumeDto workResume)
        {
            // Night work is skipped for one-move-a-day employees and for days without movements.
            // NightWork is then left unchanged.
            if (employeeParameters.OneMoveADay)
            {
                return;
            }

            if ((todayTimeMovementsList == null || todayTimeMovementsList.Count == 0))
            {
                return;
            }

            DateTime[] nightWorkPeriods = CalculateNightWorkPeriods(date, employeeParameters, schedule);

            double nocturnalHours;

            // When the schedule counts as night hours, the night value is the lesser of expected
            // and effective hours. For example, 8h expected and 9h worked give 8. Otherwise it is
            // the overlap of the movements with the computed night periods.
            if (schedule.CountAsNightHours)
            {
                nocturnalHours = schedule.TsExpectedWorkHours > workResume.FullEfectiveWorkHoursTimeSpan
                    ? workResume.FullEfectiveWorkHoursTimeSpan.TotalHours
                    : schedule.TsExpectedWorkHours.TotalHours;
            }
            else
            {
                nocturnalHours = CalculateNightHours(todayTimeMovementsList, nightWorkPeriods).TotalHours;
            }

            //If parameter ToleranceNightWork <= 0 , doesn't use tolerance (Value 0 and negative doesn't have meaning)
            if (_logic.Parameters.ParametersDto.ToleranceNightWork > 0 && nocturnalHours > 0)
            {
                // Night time below the tolerance is dropped. For example, a tolerance of 30 with
                // 20 night minutes gives 0.
                if (TimeSpan.FromHours(nocturnalHours).TotalMinutes < _logic.Parameters.ParametersDto.ToleranceNightWork)
                {
                    nocturnalHours = 0;
                }
            }

            // Each configured type can add its own record. Holiday, Sunday and Saturday records
            // use the full effective hours, not just night time, so a Sunday holiday gets both
            // records.
            foreach (var extraHour in typeExtraHoursList)
            {
                if (extraHour.IdTypeExtraHours == AppIdentifiers.idTypeExtraHoursNocturnal &&
                    nocturnalHours > 0)
                {
                    AddExtraHoursDto(idEmployees, date, date,
                        Convert.ToDecimal(nocturnalHours), extraHour.IdTypeExtraHours,
                        extraHour.IdTypeExtraHoursByCountry);
                }

                if (extraHour.IdTypeExtraHours == AppIdentifiers.idTypeExtraHoursWorkOnHolidays &&
                    workResume.IsHoliday)
                {
                    AddExtraHoursDto(idEmployees, date, date,
                        Convert.ToDecimal(workResume.FullEfectiveWorkHoursTimeSpan.TotalHours), 
                        extraHour.IdTypeExtraHours, extraHour.IdTypeExtraHoursByCountry);
                }

                if (extraHour.IdTypeExtraHours == AppIdentifiers.idTypeExtraHoursWorkOnSundays &&
                    date.DayOfWeek == DayOfWeek.Sunday)
                {
                    AddExtraHoursDto(idEmployees, date, date,
                        Convert.ToDecimal(workResume.FullEfectiveWorkHoursTimeSpan.TotalHours),
                        extraHour.IdTypeExtraHours, extraHour.IdTypeExtraHoursByCountry);
                }

                if (extraHour.IdTypeExtraHours == AppIdentifiers.idTypeExtraHoursWorkOnSaturdays &&
                    date.DayOfWeek == DayOfWeek.Saturday)
                {
                    AddExtraHoursDto(idEmployees, date, date,
                        Convert.ToDecimal(workResume.FullEfectiveWorkHoursTimeSpan.TotalHours),
                        extraHour.IdTypeExtraHours, extraHour.IdTypeExtraHoursByCountry);
                }
            }

            // Stored as an offset from the minimum date, even when nocturnalHours is 0.
            workResume.NightWork = AppConstants.GetMinimunDate().AddHours(nocturnalHours);
        }

        public (bool, List<TypeExtraHourDto>) GetExtraHoursType(Guid idEmployees, EmployeeParameterSettings employeeParameters, string idCountry)
        {
            // The flag is true only when a non-empty per-country list is used. Callers can use it
            // to tell whether IdTypeExtraHoursByCountry is filled.
            bool differentCountryExtraHoursType = false;
            List<TypeExtraHourDto> typeExtraHoursList;

            if (employeeParameters.DifferentTypeExtraHours)
            {
                // Employee-specific types take precedence over any country setting.
                // IdTypeExtraHoursByCountry is left at its default here.
                typeExtraHoursList = _logic.CrudService.GetByColumn<EmployeeTypeExtraHourDto>(idEmployees, "IdEmployees")
                                                    .Select(e => new TypeExtraHourDto
                                                    {
                                                        IdTypeExtraHours = e.IdTypeExtraHours,
                                                        Code = e.Code,
                                                        Description = e.Description,
                                                        Factor = e.Factor,
                                                        NumberHours = e.NumberHours
                                                    }).ToList();
            }
            else
            {
                if (idCountry == AppIdentifiers.idCountry.ToString())
                {
                    typeExtraHoursList = _logic.CrudService.GetAll<TypeExtraHourDto>().ToList();

                }
                else
                {
                    // A malformed idCountry makes Guid.Parse throw, and nothing here catches it.
                    List<TypeExtraHourByCountryDto> auxList = _logic.CrudService.GetByColumn<TypeExtraHourByCountryDto>(
                        Guid.Parse(idCountry), "IdCountry");

                    // A country without its own types falls back to the global list.
                    if (auxList == null || !auxList.Any())
                    {
                        typeExtraHoursList = _logic.CrudService.GetAll<TypeExtraHourDto>().ToList();
                    }
                    else
                    {
                        differentCountryExtraHoursType = true;

                        typeExtraHoursList = auxList.Select(c => new TypeExtraHourDto
                        {
                            IdTypeExtraHours = c.IdTypeExtraHours,
                            Code = c.Code,
                            Description = c.Description,
                            Factor = c.Factor,
                            NumberHours = c.NumberHours,
                            IdTypeExtraHoursByCountry = c.IdTypeExtraHoursByCountry
                        }).ToList();
                    }
                }
            }


            // A null list is replaced by an empty one, so callers can iterate it without a null
            // check.
            return (differentCountryExtraHoursType, typeExtraHoursList ?? new List<TypeExtraHourDto>());
        }

        public bool EmployeeHasScheduleAndIsNotHolidaysVacationOrAbsence(DateTime date, string idEmployees,
            ref ScheduleDto schedule)
        {
            // schedule is passed by ref so a schedule loaded here goes back to the caller and is
            // not fetched again.
            if (schedule == null)
            {
                schedule = GetScheduleFromDate(idEmployees, date);
            }

            if (schedule == null || !schedule.EmployeeHasSchedule)
            {
                return false; 
            }
            
            // All three checks run before the result is combined, so each does its lookup even
            // when an earlier one is already true. The vacation day count is not used.
            var holidaysToday = VerifyHolidays(date, idEmployees); 

            var onVacations = IsEmployeeOnVacations(idEmployees, date, out int vacationDays);

            var onAbsence = IsEmployeeOnAbsenceForDate(idEmployees, date, schedule.StartOfDay, schedule.EndOfDay, schedule.Isento);

            return !holidaysToday && !onVacations && !onAbsence;
        }
    }
}
