/*
 * Resolves an employee's schedule for a date or a movement time, derives half-day vacation windows
 * from that schedule, and maps GPS coordinates to configured zones using circle or polygon
 * geofences, optionally enforcing each zone's allowed hours. GetHalfDayStarEndDate relies on
 * GetScheduleFromDate, which looks up a date-keyed schedule dictionary loaded over the day before
 * through the end of the day after. GetZoneName returns a movement's stored zone name or, when
 * none is stored, resolves the zone through GetZoneDtoByCoordinates and writes the result back to
 * the movement. GetZoneDtoByCoordinates groups geofence rows into shapes, tests the point against
 * them and hands the first match to ValidateZoneSchedule. Zone lists come from the shared
 * _logic.AuxiliarTables.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using track.application.Dtos.Helpers;
using track.application.Helpers;
using track.application.Logic.Objects;
using track.domain;
using track.domain.Constants;
using track.domain.Entities;
using track.domain.Enums;
using track.infrastructure.logging;
using track.resources.Resources.Localization;
using Conversions = track.domain.Helpers.Conversions;

namespace track.application.Logic
{
    public partial class Core
    {
        /// <summary>
        /// The outputs start as day through day plus 23:59:00 and are only narrowed when the
        /// employee has a schedule on that date and the vacation type is morning or afternoon; any
        /// other type keeps the default range. Half of MinWorkHours is measured forward from the
        /// entry hour for a morning and backward from the exit hour for an afternoon. For example,
        /// entry 08:00 with MinWorkHours 09:00 gives a morning window of 08:00 to 12:30.
        /// </summary>
        public void GetHalfDayStarEndDate(out DateTime startDate, out DateTime endDate, string idTypeVac, string idEmployee, DateTime day)
        {
            startDate = day;
            // If day carries a time of day, the default range starts at that time rather than at
            // midnight. The end's seconds are set to zero, so the default end is 23:59:00, not
            // 23:59:59.
            endDate = day.AddHours(23).AddMinutes(59).AddSeconds(0);

            var scheduleByDate = GetScheduleFromDate(idEmployee, day);

            if (scheduleByDate.EmployeeHasSchedule)
            {
                if (idTypeVac == AppIdentifiers.idVacationsMorning.ToString())
                {
                    var timeDayJourney = scheduleByDate.MinWorkHours;
                    var entryHour = scheduleByDate.EntryHourDate;

                    double addHours = 0;
                    double addMinutes = 0;

                    // Hours and minutes are halved separately, and each half can be fractional: 7
                    // hours adds 3.5 hours (3h30) and 30 minutes adds 15 minutes. A zero component
                    // leaves its addition at 0.
                    if (timeDayJourney.Hour > 0)
                    {
                        addHours = timeDayJourney.Hour / 2d;
                    }

                    if (timeDayJourney.Minute > 0)
                    {
                        addMinutes = timeDayJourney.Minute / 2d;
                    }

                    var timeDayHalfJourney = entryHour.AddHours(addHours).AddMinutes(addMinutes);

                    // Only the time of day is taken from the schedule values, and the date always
                    // comes from day. The computed end is truncated to whole minutes.
                    startDate = new DateTime(day.Year, day.Month, day.Day, entryHour.Hour, entryHour.Minute,
                        entryHour.Second);
                    endDate = new DateTime(day.Year, day.Month, day.Day, timeDayHalfJourney.Hour,
                        timeDayHalfJourney.Minute, 0);
                }
                else if (idTypeVac == AppIdentifiers.idVacationsAfternoon.ToString())
                {
                    var timeDayJourney = scheduleByDate.MinWorkHours;
                    var exitHour = scheduleByDate.ExitHourDate;


                    double addHours = 0;
                    double addMinutes = 0;

                    if (timeDayJourney.Hour > 0)
                    {
                        // The halves are negated so that the same AddHours and AddMinutes calls
                        // step backward from the exit hour. For example, exit 18:00 with
                        // MinWorkHours 08:00 gives a start of 14:00.
                        addHours = (timeDayJourney.Hour / 2d) * -1;
                    }

                    if (timeDayJourney.Minute > 0)
                    {
                        addMinutes = (timeDayJourney.Minute / 2d) * -1;
                    }

                    var timeDayHalfJourney = exitHour.AddHours(addHours).AddMinutes(addMinutes);

                    // Only Hour and Minute of the computed value are kept and placed on day, so
                    // the date part of that value is discarded.
                    startDate = new DateTime(day.Year, day.Month, day.Day, timeDayHalfJourney.Hour,
                        timeDayHalfJourney.Minute, 0);
                    endDate = new DateTime(day.Year, day.Month, day.Day, exitHour.Hour, exitHour.Minute,
                        exitHour.Second);
                }
            }
        }

        /// <summary>
        /// Guid.Parse throws on a null or malformed id instead of returning an empty schedule.
        /// </summary>
        public ScheduleDto GetScheduleFromDate(string idEmployees, DateTime date)
        {
            return GetScheduleFromDate(Guid.Parse(idEmployees), date);
        }


        public ScheduleDto GetScheduleFromDate(Guid idEmployees, DateTime date)
        {
            // The time is stripped so that the lookup matches a dictionary key exactly. Only the
            // entry for that date is returned, and a date with no entry gets a new, unpopulated
            // ScheduleDto.
            date = date.Date;

            var schedules = GetSchedulesDictionary(idEmployees, date.AddDays(-1), AppConstants.GetEndDay(date.AddDays(1)));

            if (schedules.ContainsKey(date))
            {
                return schedules[date];
            }
            else
            {
                return new ScheduleDto();
            }
        }

        /// <summary>
        /// The match is made by the movement instant rather than by calendar date. The first
        /// schedule in dictionary order whose StartOfDay to EndOfDay range contains the instant
        /// (bounds inclusive) wins. If a schedule's range extends past midnight, a movement after
        /// midnight can therefore resolve to the previous day's schedule.
        /// </summary>
        public ScheduleDto GetScheduleFromMovementDate(Guid idEmployees, DateTime movementDate)
        {
            var dateMovement = movementDate.Date;
            var schedules = GetSchedulesDictionary(idEmployees, dateMovement.AddDays(-1),
                AppConstants.GetEndDay(movementDate.AddDays(1)));

            foreach (var schedule in schedules)
            {
                if (movementDate >= schedule.Value.StartOfDay && movementDate <= schedule.Value.EndOfDay)
                {
                    return schedule.Value;
                }
            }

            return new ScheduleDto();
        }

        /// <summary>
        /// The name is empty when no zones are loaded, when a coordinate is null or zero, or when
        /// no zone matches. The movement is changed as a side effect: a resolved zone id is saved
        /// through CrudService.Update, and on no match Guid.Empty is saved instead. Because that
        /// value is non-null, later calls take the first branch and do not search again.
        /// </summary>
        public string GetZoneName(MovementDto movementDto, EmployeeDto employeeDto = null)
        {
            string name = string.Empty;

            if (_logic.AuxiliarTables.Zones != null && _logic.AuxiliarTables.Zones.Count > 0)
            {
                if (movementDto.IdZones != null)
                {
                    name = _logic.AuxiliarTables.Zones.FirstOrDefault(x => x.IdZones == movementDto.IdZones)?.Name ??
                           string.Empty;
                }
                else
                {
                    if (movementDto.Latitude != null && movementDto.Latitude.Value != 0)
                    {
                        if (movementDto.Longitude != null && movementDto.Longitude.Value != 0)
                        {
                            // checkHour is false here, so a zone's time restrictions never prevent
                            // the movement from being named.
                            ResultDto<ZoneDto> resultDto = GetZoneDtoByCoordinates(employeeDto,
                                movementDto.Latitude.ToString(), movementDto.Longitude.ToString(), false);

                            if (resultDto.Success)
                            {
                                name = resultDto.Data.Name;
                                movementDto.IdZones = resultDto.Data.IdZones;
                                _logic.CrudService.Update(movementDto);
                            }
                            else
                            {
                                movementDto.IdZones = Guid.Empty;
                                _logic.CrudService.Update(movementDto);
                            }
                        }
                    }
                }
            }

            return name;
        }

        /// <summary>
        /// Empty or zero coordinates return NotFound. No candidate zones, no matching shape or any
        /// thrown exception all return the same BusinessException message. A successful match
        /// returns the zone, or the result of the zone's hour check when checkHour is true.
        /// </summary>
        public ResultDto<ZoneDto> GetZoneDtoByCoordinates(EmployeeDto employee, string latitude, string longitude,
            bool checkHour)
        {
            try
            {
                if (string.IsNullOrEmpty(latitude) || string.IsNullOrEmpty(longitude) || latitude == "0" ||
                    longitude == "0")
                {
                    return new ResultDto<ZoneDto>
                    {
                        Success = false,
                        ErrorType = ErrorType.NotFound,
                        ErrorMessage = Resx.CoordinatesNotValid
                    };
                }

                var latitudeIn = Conversions.GetDouble(latitude, 0);
                var longitudeIn = Conversions.GetDouble(longitude, 0);

                // A string such as "0.0" passes the literal "0" check above but yields 0 here, so
                // it is rejected as well.
                if (latitudeIn == 0 || longitudeIn == 0)
                {
                    return new ResultDto<ZoneDto>
                    {
                        Success = false,
                        ErrorType = ErrorType.NotFound,
                        ErrorMessage = Resx.CoordinatesNotValid
                    };
                }

                var tagZone = "";

                if (_logic.UseCloud)
                {
                    // In cloud mode, debug lines are prefixed with the client id so entries from
                    // different clients can be told apart.
                    tagZone = _logic.ClientId + " ";
                }

                AppLog.Log.Debug(tagZone + "Check actual employee zone: " + latitude + " " + longitude);

                List<Polygons> poligonsList = new List<Polygons>();

                List<ZoneDto> zoneDtos;

                if (employee != null)
                {
                    // When AllowAllZones is 1, the employee gets the whole shared zone list;
                    // otherwise only the zones the repository returns for that employee. With no
                    // employee, every loaded zone is a candidate.
                    zoneDtos = employee.AllowAllZones == 1
                        ? _logic.AuxiliarTables.Zones
                        : _logic.ZoneRepository.GetZoneListDtoByEmployee(employee.IdEmployees);
                }
                else
                {
                    zoneDtos = _logic.AuxiliarTables.Zones;
                }

                if (zoneDtos == null || zoneDtos.Count == 0)
                {
                    return new ResultDto<ZoneDto>
                    {
                        Success = false,
                        ErrorType = ErrorType.BusinessException,
                        ErrorMessage = Resx.ItIsNotAllowedToMakeMovementsInThisAreaAtThisTime
                    };
                }

                // Geofence rows are queried once per zone. Rows that share an IdPolygons value are
                // merged into one shape, and each row contributes one "lat,lon" string as a
                // vertex. The shape's type and radius come from the first row seen for that id.
                foreach (var zoneDto in zoneDtos)
                {
                    var polygons =
                        _logic.CrudService.GetByColumn<ZoneGeofenceDto>(zoneDto.IdZones, "idZones").ToList();

                    if (polygons != null)
                    {
                        foreach (var polygon in polygons)
                        {
                            if (polygon != null && !string.IsNullOrWhiteSpace(polygon.Coordinates))
                            {
                                Polygons polygonExists = poligonsList.FirstOrDefault(x =>
                                    x.idPolygons == polygon.IdPolygons);

                                if (polygonExists == null)
                                {
                                    polygonExists = new Polygons
                                    {
                                        idPolygons = polygon.IdPolygons,
                                        idZones = polygon.IdZones,
                                        type = polygon.Type,
                                        radius = polygon.Radius.ToString(),
                                        coordinates = new List<Coordinates>()
                                    };
                                    poligonsList.Add(polygonExists);
                                }

                                Coordinates coordinate = new Coordinates { coordinates = polygon.Coordinates };
                                polygonExists.coordinates.Add(coordinate);
                            }
                        }
                    }
                }

                // Shapes are tested in the order they were built, and the first one containing the
                // point returns, so overlapping zones resolve to the one listed earlier.
                if (poligonsList.Count > 0)
                {
                    foreach (Polygons poligno in poligonsList)
                    {
                        if (poligno.coordinates != null && poligno.coordinates.Count > 0)
                        {
                            // A circle uses only its first coordinate as the centre; any other
                            // rows are ignored.
                            if (string.Equals(poligno.type, "circle", StringComparison.OrdinalIgnoreCase))
                            {
                                var coordinate = poligno.coordinates.FirstOrDefault();
                                if (coordinate == null || string.IsNullOrWhiteSpace(coordinate.coordinates))
                                    continue;

                                var coordinates = coordinate.coordinates.Split(',');
                                if (coordinates.Length < 2)
                                    continue;

                                var lat = Conversions.GetDouble(coordinates[0].Trim(), 0);
                                var lon = Conversions.GetDouble(coordinates[1].Trim(), 0);
                                var radius = Conversions.GetDouble(poligno.radius, 0);

                                // A centre with a zero component or a radius of zero or less skips
                                // the shape instead of failing the whole search.
                                if (lat == 0 || lon == 0 || radius <= 0)
                                    continue;

                                double distance = MathHelper.GetDistance(latitudeIn, longitudeIn, lat, lon);

                                // The distance is scaled by 1000 before being compared with the
                                // radius: a distance of 0.15 against a radius of 200 gives 150 <
                                // 200, which is a match. A point exactly on the edge does not
                                // match.
                                if (distance * 1000 < radius)
                                {
                                    // If the shape's zone is not in the candidate list, the search
                                    // moves on to the next shape.
                                    ZoneDto zone = zoneDtos.FirstOrDefault(x => x.IdZones == poligno.idZones);
                                    if (zone == null)
                                        continue;

                                    AppLog.Log.Debug(tagZone + " Found zone: " + zone.Name);
                                    return ValidateZoneSchedule(zone, checkHour);
                                }
                                continue;
                            }

                            // Default: polygon
                            List<PointF> points = new List<PointF>();

                            // Vertices that are blank, lack a comma or parse to zero are dropped
                            // without error, which can reduce the shape's vertex count.
                            foreach (Coordinates coord in poligno.coordinates)
                            {
                                if (string.IsNullOrWhiteSpace(coord.coordinates))
                                    continue;

                                var coordinates = coord.coordinates.Split(',');
                                if (coordinates.Length < 2)
                                    continue;

                                var lat = Conversions.GetDouble(coordinates[0].Trim(), 0);
                                var lon = Conversions.GetDouble(coordinates[1].Trim(), 0);

                                if (lat == 0 || lon == 0)
                                    continue;

                                // Latitude is stored as X and longitude as Y in single precision.
                                // The test point is built the same way, so the axes stay
                                // consistent.
                                points.Add(new PointF(Convert.ToSingle(lat), Convert.ToSingle(lon)));
                            }

                            // Fewer than three valid vertices cannot enclose an area, so such
                            // shapes are never tested.
                            if (points.Count >= 3 && MathHelper.IsCurrentLocationInPolygon(points.ToArray(),
                                    new PointF(Convert.ToSingle(latitudeIn), Convert.ToSingle(longitudeIn))))
                            {
                                ZoneDto zone = zoneDtos.FirstOrDefault(x => x.IdZones == poligno.idZones);
                                if (zone != null)
                                {
                                    AppLog.Log.Debug(tagZone + " Found zone: " + zone.Name);
                                    return ValidateZoneSchedule(zone, checkHour);
                                }
                            }
                        }
                    }
                }

                return new ResultDto<ZoneDto>
                {
                    Success = false,
                    ErrorType = ErrorType.BusinessException,
                    ErrorMessage = Resx.ItIsNotAllowedToMakeMovementsInThisAreaAtThisTime
                };
            }
            catch (Exception e)
            {
                // The exception is logged with an empty message. Callers receive the same error as
                // when no zone matches, so they cannot tell the two cases apart.
                AppLog.Log.Error("", e);
                return new ResultDto<ZoneDto>
                {
                    Success = false,
                    ErrorType = ErrorType.BusinessException,
                    ErrorMessage = Resx.ItIsNotAllowedToMakeMovementsInThisAreaAtThisTime
                };
            }
        }

        /// <summary>
        /// Validates if the zone is allowed at the current time.
        /// </summary>
        /// <param name="zoneDto">The zone to validate.</param>
        /// <returns>Success result or failure with error message.</returns>
        private ResultDto<ZoneDto> ValidateZoneSchedule(ZoneDto zoneDto, bool checkHour)
        {
            // Without the hour check, the matched zone is returned regardless of the current time.
            if (!checkHour)
            {
                return new ResultDto<ZoneDto>
                {
                    Success = true,
                    Data = zoneDto
                };
            }
            // The zone's start and end times of day are placed on today's date in local time.
            DateTime startTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day,
                zoneDto.StartHour.Hour, zoneDto.StartHour.Minute, zoneDto.StartHour.Second);
            DateTime endTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day,
                zoneDto.EndHour.Hour, zoneDto.EndHour.Minute, zoneDto.EndHour.Second);

            // An end earlier than the start means the window crosses midnight. For 22:00 to 06:00
            // at 02:00, the start moves back to yesterday at 22:00 and the time is allowed. At
            // 23:00 the end moves to tomorrow at 06:00 and the time is allowed. At 12:00 the end
            // also moves forward, but 12:00 is before 22:00, so the time is rejected.
            if (endTime < startTime)
            {
                if (DateTime.Now <= endTime)
                {
                    startTime = startTime.AddDays(-1);
                }
                else
                {
                    endTime = endTime.AddDays(1);
                }
            }

            // Both bounds are inclusive, so a zone whose start equals its end allows only that
            // exact instant.
            if (DateTime.Now < startTime || DateTime.Now > endTime)
            {
                return new ResultDto<ZoneDto>()
                {
                    Success = false,
                    ErrorType = ErrorType.ScheduleZoneNotAllowed,
                    ErrorMessage = Resx.ItIsNotPermittedToMoveInThisAreaAtThisTime
                };
            }


            return new ResultDto<ZoneDto>()
            {
                Success = true,
                Data = zoneDto
            };
        }
    }
}
