/*
 * Builds, for one employee and a date range, a map from each day to its resolved ScheduleDto. It
 * can also let AI schedule data override days and recalculate each day's movements.
 * GetSchedulesDictionary loads any input not passed in through _logic and calls
 * BuildNormalSchedulesDictionary to layer profile, scale, change and swap-request schedules into
 * per-day time windows. It then either picks AI schedules day by day, using GetActiveParameters,
 * GetAllowedScheduleIdsForDate and IsDayAllowed, or copies the stored AI entries over the result.
 * Overlap rules run whenever AI entries exist, and movement recalculation runs last so it sees
 * each day's final schedule.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using track.application.Dtos.Aggregates;
using track.application.Dtos.Helpers;
using track.application.Interfaces;
using track.application.Models;
using track.domain;
using track.domain.Entities;
using track.domain.Helpers;

namespace track.application.Logic
{
    public partial class Core
    {
        /// <summary>
        /// Source of every repository, the CrudService and the global Parameters used here; all
        /// data loading in this class goes through it.
        /// </summary>
        private readonly ILogicContext _logic;
        private int idCoreSchedulesCount;

        public bool IgnoredRecalc { get; set; }

        public Core(ILogicContext logic)
        {
            _logic = logic;
        }

        /// <summary>
        /// Returns one ScheduleDto per day, keyed by date. Each optional list argument means "load
        /// it" when null and "use exactly this" when given, so an empty list suppresses the query
        /// and is treated as no data. The steps run in a fixed order: normal schedules first, then
        /// the AI overrides, then the overlap rules, then movement recalculation. Each later step
        /// reads the dictionary the earlier ones produced.
        /// </summary>
        public Dictionary<DateTime, ScheduleDto> GetSchedulesDictionary(
            Guid idEmployees,
            DateTime startDate,
            DateTime endDate,
            bool recalcMovements = false,
            List<EmployeeProfileSchedulesDto>? employeesProfilesSchedules = null,
            EmployeeParameterSettings? employeeParameters = null,
            List<MovementDto>? movements = null,
            List<ScheduleChangeDto>? scheduleChanges = null,
            List<ScaleDto>? scales = null,
            List<AbsenceWithReasonDto>? employeeAbsences = null,
            List<VacationDto>? employeeVacations = null,
            List<ScheduleChangeRequestDto>? scheduleChangeRequests = null,
            List<AiEmployeeAllowedScheduleDto>? aiEmployeeAllowedSchedule = null,
            List<AiEmployeeParameterDto>? aiEmployeeParameter = null,
            List<AiScheduleDto>? aiScheduleDto = null,
            bool recalcAi = false,
            DateTime? realStartDate = null,
            DateTime? realEndDate = null
        )
        {
            // The repositories and filters take lists of ids, so the single employee is wrapped
            // once and reused by every query below.
            var idEmployeesList = new List<Guid> { idEmployees };

            if (aiScheduleDto == null)
            {
                // AI schedules are filtered by employee only, not by date, so this may hold
                // entries outside startDate..endDate.
                aiScheduleDto = _logic.CrudService.GetByFilter<AiScheduleDto>(
                    CrudFilter.In(nameof(AiScheduleDto.IdEmployee), idEmployeesList),
                    CrudOrderBy.Ascending(nameof(AiScheduleDto.IdEmployee)),
                    CrudOrderBy.Ascending(nameof(AiScheduleDto.Date))
                );
            }

            if (employeesProfilesSchedules == null)
            {
                employeesProfilesSchedules = _logic.ProfileRepository.GetEmployeeProfileSchedulesListDto(
                    idEmployeesList,
                    startDate,
                    endDate
                );
            }

            if (scheduleChanges == null)
            {
                // Only changes whose status is Authorized are loaded, so pending ones never alter
                // the normal schedule.
                scheduleChanges = _logic.CrudService.GetByFilters<ScheduleChangeDto>(new[]
                    {
                        CrudFilter.In(nameof(ScheduleChangeDto.IdEmployee), idEmployeesList),
                        CrudFilter.Between(nameof(ScheduleChangeDto.Date), startDate, endDate),
                        CrudFilter.Equal(nameof(ScheduleChangeDto.Status), (int)Enums.ScheduleChangeStatus.Authorized)
                    },
                    CrudOrderBy.Ascending(nameof(ScheduleChangeDto.IdEmployee)),
                    CrudOrderBy.Ascending(nameof(ScheduleChangeDto.Date))
                );
            }

            if (scheduleChangeRequests == null)
            {
                scheduleChangeRequests = _logic.ScheduleChangeRepository.GetScheduleChangeRequestListDto(
                    idEmployeesList,
                    startDate,
                    endDate
                );
            }

            if (scales == null)
            {
                scales = _logic.CrudService.GetByFilters<ScaleDto>(
                    new[]
                    {
                        CrudFilter.In(nameof(ScaleDto.IdEmployees), idEmployeesList),
                        CrudFilter.Between(nameof(ScaleDto.Date), startDate, endDate)
                    },
                    CrudOrderBy.Ascending(nameof(ScaleDto.IdEmployees)),
                    CrudOrderBy.Ascending(nameof(ScaleDto.Date))
                );
            }

            // Base layer: every later step overwrites entries of this dictionary instead of
            // building a new one.
            var normalSchedulesDictionary = BuildNormalSchedulesDictionary(
                idEmployees, startDate, endDate,
                employeesProfilesSchedules, scheduleChanges,
                scheduleChangeRequests, scales, movements
            );

            // Lazy sequence of the calendar days from startDate to endDate inclusive. Three days
            // apart gives four days. It is re-enumerated each time it is used below.
            var dateRange = Enumerable.Range(0, (endDate.Date - startDate.Date).Days + 1).Select(d => startDate.Date.AddDays(d));
            // Keys are the stored Date values. When several entries share a date, only the first
            // in list order is kept. A lookup by day succeeds only for entries whose Date is
            // exactly that day's midnight.
            var aiScheduleDict = aiScheduleDto.Where(f => f.IdEmployee == idEmployees).GroupBy(x => x.Date).ToDictionary(g => g.Key, g => g.First());

            // AI recalculation mode chooses a schedule for each day from the AI parameters and
            // allowed-schedule lists; otherwise stored AI results are simply copied over.
            if (recalcAi)
            {
                if (movements == null)
                {
                    movements = _logic.MovementRepository.GetList(idEmployeesList, startDate, endDate,
                        approvedFilter: (int)Enums.SituationMovements.Valid);
                }

                if (aiEmployeeAllowedSchedule == null)
                {
                    aiEmployeeAllowedSchedule = _logic.CrudService.GetByFilter<AiEmployeeAllowedScheduleDto>(
                        CrudFilter.In(nameof(AiEmployeeAllowedScheduleDto.IdEmployee), idEmployeesList),
                        CrudOrderBy.Ascending(nameof(AiEmployeeAllowedScheduleDto.StartDate)));
                }

                if (aiEmployeeParameter == null)
                {
                    aiEmployeeParameter = _logic.CrudService.GetByFilter<AiEmployeeParameterDto>(
                        CrudFilter.In(nameof(AiEmployeeParameterDto.IdEmployee), idEmployeesList),
                        CrudOrderBy.Ascending(nameof(AiEmployeeParameterDto.StartDate)));
                }

                // Parameters and allowed schedules are narrowed to this employee because the lists
                // passed in may hold other employees' rows.
                var orderedParams = aiEmployeeParameter.Where(p => p.IdEmployee == idEmployees).OrderBy(p => p.StartDate).ToList();
                var allowed = aiEmployeeAllowedSchedule.Where(a => a.IdEmployee == idEmployees).ToList();
                // A new list, so the removals further down change only this local copy. The later
                // movement recalculation still sees the full movements list.
                var empMovements = movements?.Select(m => m).ToList();

                foreach (var day in dateRange)
                {
                    // A manually set AI entry wins outright: it skips parameters, allowed lists
                    // and day rules and is not saved again.
                    if (aiScheduleDict.TryGetValue(day, out var manual) && manual.IsManual)
                    {
                        normalSchedulesDictionary[day] = BuildScheduleForDay(idEmployees, day, manual.IdSchedule);
                        continue;
                    }

                    // With no parameter period covering the day, or no allowed schedule, or a
                    // disallowed weekday, the day keeps its normal schedule untouched.
                    var activeParams = GetActiveParameters(orderedParams, day);
                    if (activeParams == null) continue;

                    var candidateSchedules = GetAllowedScheduleIdsForDate(allowed, day);

                    if (!candidateSchedules.Any()) continue;

                    if (!IsDayAllowed(activeParams.AllowedDays, day, VerifyHolidays(day, idEmployees))) continue;

                    // Guid.Empty from this call is treated as "no schedule picked" for the day.
                    var scheduleIdToUse = ChooseBestScheduleId(candidateSchedules, day, idEmployees, empMovements);

                    if (scheduleIdToUse == Guid.Empty)
                    {
                        // A short streak is not left alone. With MinConsecutiveWorkDays 3 and a
                        // streak of 1, an empty pick continues yesterday's schedule id, but only
                        // if that id is among today's candidates.
                        var prevStreak = GetStreakSoFar(normalSchedulesDictionary, day);

                        if (prevStreak > 0 && prevStreak < activeParams.MinConsecutiveWorkDays
                            && normalSchedulesDictionary.TryGetValue(day.AddDays(-1), out var previousDay)
                            && previousDay != null && previousDay.EmployeeHasSchedule
                            && candidateSchedules.Contains(previousDay.IdSchedules))
                        {
                            // Continua o schedule anterior para que a sequência nunca fique isolada com 1 dia.
                            scheduleIdToUse = previousDay.IdSchedules;
                        }
                    }

                    // The day is overwritten even when the id is still Guid.Empty, so a failed
                    // pick replaces the normal schedule for that day.
                    var appliedSchedule = BuildScheduleForDay(idEmployees, day, scheduleIdToUse);
                    normalSchedulesDictionary[day] = appliedSchedule;

                    // Once a day is given a schedule, its movements are dropped from the local
                    // copy so later days' calls to ChooseBestScheduleId receive the list without
                    // them.
                    if (scheduleIdToUse != Guid.Empty && empMovements != null)
                    {
                        foreach (var movement in empMovements.Where(m => m.Date.Date == day).ToList())
                            empMovements.Remove(movement);
                    }

                    // Guid.Empty is saved as AppIdentifiers.idSchedules, the same id
                    // BuildNormalSchedulesDictionary treats as "employee has no schedule".
                    SaveConsecutiveDaysChange(aiScheduleDict, day, scheduleIdToUse == Guid.Empty ? AppIdentifiers.idSchedules : scheduleIdToUse, idEmployees);
                }

                // Runs after the day loop, so the consecutive-day rules see the full range,
                // including the entries just saved into aiScheduleDict.
                ApplyConsecutiveDaysRules(
                    normalSchedulesDictionary,
                    dateRange.ToList(),
                    orderedParams,
                    idEmployees,
                    aiScheduleDict,
                    aiAllowedAll: allowed
                );
            }
            else if (aiScheduleDict.Count > 0)
            {
                // Every stored AI entry is applied, and entries dated outside the requested range
                // are added as extra keys.
                foreach (var day in aiScheduleDict)
                    normalSchedulesDictionary[day.Key] = BuildScheduleForDay(idEmployees, day.Key, day.Value.IdSchedule);
            }
            // Applies in both branches whenever any AI entry exists, after all per-day AI choices
            // are in place.
            if (aiScheduleDict.Count > 0)
            {
                ApplyOverlapRulesToAiSchedules(normalSchedulesDictionary, dateRange.ToList());
            }
            // Recalcula marcações
            if (recalcMovements && employeeParameters is not null)
            {
                if (movements == null)
                {
                    movements = _logic.MovementRepository.GetList(idEmployeesList, startDate, endDate,
                        approvedFilter: (int)Enums.SituationMovements.Valid);
                }

                // When realStartDate is absent, both bounds fall back to the requested range. When
                // it is given, realEndDate must be given too.
                if (!realStartDate.HasValue)
                {
                    realStartDate = startDate;
                    realEndDate = endDate;
                }
                // Only days inside the real range are recalculated, even if the schedules were
                // built over a wider range.
                var days = Enumerable.Range(0, (realEndDate.Value.Date - realStartDate.Value.Date).Days + 1).Select(d => realStartDate.Value.Date.AddDays(d));

                foreach (var day in days)
                {
                    if (normalSchedulesDictionary.TryGetValue(day, out var aiSchedule))
                    {
                        // A day's movements are matched by calendar date, not by the schedule's
                        // StartOfDay–EndOfDay window, and are sorted by time before recalculation.
                        var dayMovements = movements.Where(m => m.IdEmployee == idEmployees && m.Date.Date == day).OrderBy(m => m.Date).ToList();
                        if (dayMovements.Count > 0)
                        {
                            RecalcMovements(dayMovements, aiSchedule, day, employeeParameters, employeeAbsences, employeeVacations);
                        }

                        // Está configurado para fechar os pontos
                        if (_logic.Parameters.ParametersDto.AutomaticOutOnDayEnd && (dayMovements.Count % 2 != 0))
                        {
                            AutomaticCloseDaysDto(idEmployees, dayMovements, aiSchedule, driveHour: false);
                        }
                    }
                }
            }

            return normalSchedulesDictionary;
        }
        /// <summary>
        /// Resolves the schedule id for each day with a fixed precedence: the profile is the base,
        /// scales fill only days whose id is Guid.Empty, authorized changes override, and swap
        /// requests override last. It then turns each id into a ScheduleDto with concrete
        /// StartOfDay/EndOfDay and entry/exit windows.
        /// </summary>
        private Dictionary<DateTime, ScheduleDto> BuildNormalSchedulesDictionary(Guid idEmployees,
            DateTime startDate,
            DateTime endDate,
            List<EmployeeProfileSchedulesDto> employeesProfilesSchedules,
            List<ScheduleChangeDto> scheduleChanges,
            List<ScheduleChangeRequestDto> scheduleChangeRequests,
            List<ScaleDto> scales,
            List<MovementDto>? movements)
        {
            // Without a profile row, every day of the range maps to AppIdentifiers.idSchedules, so
            // the whole range starts as "no schedule".
            var employeeProfileSchedulesDto = employeesProfilesSchedules.Where(x => x.IdEmployees == idEmployees).FirstOrDefault();
            if (employeeProfileSchedulesDto == null)
            {
                employeeProfileSchedulesDto = new EmployeeProfileSchedulesDto()
                {
                    IdEmployees = idEmployees,
                    Schedule = Enumerable.Range(0, (endDate - startDate).Days + 1).ToDictionary(day => startDate.AddDays(day), day => AppIdentifiers.idSchedules)
                };
            }

            var scheduleChangesListOfEmployees = scheduleChanges.Where(x => x.IdEmployee == idEmployees).ToList();

            var scheduleChangeRequestsListOfEmployees = scheduleChangeRequests
                .Where(x => x.IdEmployeesTarget1 == idEmployees || x.IdEmployeesTarget2 == idEmployees)
                .ToList();

            // Scales never replace a real profile schedule; they only fill days whose profile id
            // is Guid.Empty.
            var scalesListOfEmployees = scales.Where(x => x.IdEmployees == idEmployees).ToList();

            if (scalesListOfEmployees != null)
            {
                if (scalesListOfEmployees.Count > 0 && employeeProfileSchedulesDto != null)
                {
                    foreach (var scale in scalesListOfEmployees)
                    {
                        // Dates missing from the profile map are ignored by this loop and by the
                        // change and swap loops below; no day is ever added here.
                        if (employeeProfileSchedulesDto.Schedule.ContainsKey(scale.Date.Date))
                        {
                            if (employeeProfileSchedulesDto.Schedule[scale.Date.Date] == Guid.Empty)
                            {
                                employeeProfileSchedulesDto.Schedule[scale.Date.Date] = scale.IdSchedules;
                            }
                        }
                    }
                }
            }

            if (employeeProfileSchedulesDto != null)
            {
                if (scheduleChangesListOfEmployees != null)
                {
                    if (scheduleChangesListOfEmployees.Count > 0)
                    {
                        foreach (var item in scheduleChangesListOfEmployees)
                        {
                            if (employeeProfileSchedulesDto.Schedule.ContainsKey(item.Date.Date))
                            {
                                employeeProfileSchedulesDto.Schedule[item.Date.Date] = item.IdScheduleAfter;
                            }
                        }
                    }
                }
            }

            if (employeeProfileSchedulesDto != null)
            {
                if (scheduleChangeRequestsListOfEmployees.Count > 0)
                {
                    foreach (var item in scheduleChangeRequestsListOfEmployees)
                    {
                        if (employeeProfileSchedulesDto.Schedule.ContainsKey(item.Date.Date))
                        {
                            // A swap gives each employee the other's schedule. As target 1 the
                            // employee gets IdSchedulesEmployee2, as target 2
                            // IdSchedulesEmployee1.
                            if (item.IdEmployeesTarget1 == idEmployees)
                            {
                                employeeProfileSchedulesDto.Schedule[item.Date.Date] = item.IdSchedulesEmployee2;
                            }
                            else if (item.IdEmployeesTarget2 == idEmployees)
                            {
                                employeeProfileSchedulesDto.Schedule[item.Date.Date] = item.IdSchedulesEmployee1;
                            }
                        }
                    }
                }
            }

            //+Add schedules in dictionary.
            var schedules = new Dictionary<DateTime, ScheduleDto>();
            // previous is the entry built in the prior iteration; it is needed to push the current
            // day's start past the previous day's end.
            ScheduleDto? previous = null;
            ScheduleDto? current = null;
            var scheduleList = employeeProfileSchedulesDto.Schedule.ToList();
            for (int index = 0; index < scheduleList.Count; index++)
            {
                var currentDateTime = scheduleList[index].Key;
                var scheduleId = scheduleList[index].Value;
                // Each entry is built on the object from GetSchedule and stored as a deep clone,
                // so the stored entry and previous do not share state.
                current = GetSchedule(scheduleId);
                current.IdEmployees = idEmployees;
                current.Date = currentDateTime;
                // AppIdentifiers.idSchedules marks a day without a schedule, and IsEmpty is always
                // its opposite.
                current.EmployeeHasSchedule = current.IdSchedules != AppIdentifiers.idSchedules;
                current.IsEmpty = !current.EmployeeHasSchedule;
                current.TsExpectedWorkHours = current.MinWorkHours.TimeOfDay;
                current.TsIsentoBreakTime = current.IsentoBreakTime.TimeOfDay;
                // Clock time converted to minutes: a value of 01:30 becomes 90.
                current.NotDiscountBreakIfWorkLessThanMinutes = current.NotDiscountBreakIfWorkLessThan.Hour * 60 + current.NotDiscountBreakIfWorkLessThan.Minute;
                current.ChangedSchedule = scheduleChangesListOfEmployees.Any(x => x.Date == currentDateTime) || scheduleChangeRequestsListOfEmployees.Any(x => x.Date == currentDateTime);
                current.SchoolSchedule = false;
                // The day window opens at HourToChangeDay, one day earlier when StartPreviousDay
                // is set, and lasts 23:59:59. A change hour of 05:00 gives D 05:00:00 to D+1
                // 04:59:59.
                current.StartOfDay = current.Date.Add(current.HourToChangeDay.TimeOfDay).AddDays(current.StartPreviousDay ? -1 : 0);
                current.EndOfDay = current.StartOfDay.Add(new TimeSpan(23, 59, 59));
                // Windows must not overlap. If the previous window ends at D 05:59:59 and this one
                // starts at D 05:00, the start moves to D 06:00:00. This is skipped only when the
                // previous day has no schedule and this one does.
                if (previous != null && current.StartOfDay < previous.EndOfDay)
                {
                    if (previous.EmployeeHasSchedule || !current.EmployeeHasSchedule)
                    {
                        current.StartOfDay = previous.EndOfDay.AddSeconds(1);
                    }
                }
                // After the shift above, the start can pass the end; the window then collapses to
                // a single instant rather than going negative.
                if (current.EndOfDay < current.StartOfDay)
                {
                    current.EndOfDay = current.StartOfDay;
                }
                // Isento schedules get no fixed entry or exit: all entry values are set to the
                // window start and all exit values to its end.
                if (current.Isento == true)
                {
                    current.EntryHourDate = current.StartOfDay;
                    current.StartEntryHourDate = current.StartOfDay;
                    current.StopEntryHourDate = current.StartOfDay;
                    current.ExitHourDate = current.EndOfDay;
                    current.StartExitHourDate = current.EndOfDay;
                    current.StopExitHourDate = current.EndOfDay;
                }
                else
                {
                    current.EntryHourDate = track.application.Helpers.DomainLogicHelper.CorrectDate(current.EntryHour, current.StartOfDay, current.EndOfDay);
                    // Entry tolerance window: with entry 08:00, StartEntryHour 00:30 and
                    // StopEntryHour 00:15, entries count from 07:30 to 08:15. Exit works the same
                    // way.
                    current.StartEntryHourDate = current.EntryHourDate.Add(-current.StartEntryHour.TimeOfDay);
                    current.StopEntryHourDate = current.EntryHourDate.Add(current.StopEntryHour.TimeOfDay);

                    current.ExitHourDate = track.application.Helpers.DomainLogicHelper.CorrectDate(current.ExitHour, current.StartOfDay, current.EndOfDay);
                    current.StartExitHourDate = current.ExitHourDate.Add(-current.StartExitHour.TimeOfDay);
                    current.StopExitHourDate = current.ExitHourDate.Add(current.StopExitHour.TimeOfDay);

                    current.FixedStart1Date = track.application.Helpers.DomainLogicHelper.CorrectDate(current.FixedStart1, current.StartOfDay, current.EndOfDay);
                    current.FixedStop1Date = track.application.Helpers.DomainLogicHelper.CorrectDate(current.FixedStop1, current.StartOfDay, current.EndOfDay);
                    current.FixedStart2Date = track.application.Helpers.DomainLogicHelper.CorrectDate(current.FixedStart2, current.StartOfDay, current.EndOfDay);
                    current.FixedStop2Date = track.application.Helpers.DomainLogicHelper.CorrectDate(current.FixedStop2, current.StartOfDay, current.EndOfDay);
                }

                // A rest day followed by a scheduled day ends one second before the next day's
                // window opens, so the two windows meet without a gap or overlap.
                if ((current.EmployeeHasSchedule == false) && (index < scheduleList.Count - 1))
                {
                    var nextDate = scheduleList[index + 1].Key;
                    var nextScheduleId = scheduleList[index + 1].Value;

                    var nextSchedule = GetSchedule(nextScheduleId);
                    if (nextSchedule != null && nextScheduleId != AppIdentifiers.idSchedules)
                    {
                        current.EndOfDay = (nextDate.Add(nextSchedule.HourToChangeDay.TimeOfDay).AddDays(nextSchedule.StartPreviousDay ? -1 : 0)).AddSeconds(-1);
                        if (previous == null || !previous.EmployeeHasSchedule)
                        {
                            // If that stretches the rest day to 24 hours or more and no working
                            // day precedes it, the start is pulled up to 23:59:59 before the new
                            // end.
                            if ((current.EndOfDay - current.StartOfDay).TotalHours >= 24)
                            {
                                //Update dia fechado para, -23:59 a mais da hora de entrada. >=24
                                current.StartOfDay = current.EndOfDay.Add(-new TimeSpan(23, 59, 59));
                            }
                        }
                    }
                }

                if (current.EmployeeHasSchedule == false)
                {
                    bool hasNextEmployeeSchedule = false;
                    if (index < scheduleList.Count - 1)
                    {
                        var nextScheduleId = scheduleList[index + 1].Value;
                        var nextSchedule = GetSchedule(nextScheduleId);
                        // Read from the object GetSchedule returns for the next entry, not from a
                        // ScheduleDto built by this loop.
                        hasNextEmployeeSchedule = nextSchedule != null && nextSchedule.EmployeeHasSchedule;
                    }

                    //-> Verifica se o próximo dia é de descanso e se
                    //-> haver marcações no final do dia, fecha o dia
                    //-> atual até lá para que não se perca marcações.
                    if (!hasNextEmployeeSchedule)
                    {
                        //-----------------------------------------------------//
                        //Dia fechado para que não se perca marcações.
                        if (movements != null)
                        {
                            if (movements.Count > 0)
                            {
                                var currentScheduleEmployeeMovements = movements.Where(x => x.IdEmployee == idEmployees && x.Date >= current.StartOfDay && x.Date <= current.EndOfDay).ToList();
                                // An odd count of movements inside the window means an entry
                                // without an exit. A last movement at 22:00 with
                                // HoursToGetNextDayMovements 6 searches up to 04:00 next day. The
                                // window is then stretched to one minute past the first such
                                // movement in list order.
                                if (currentScheduleEmployeeMovements.Count % 2 != 0 && currentScheduleEmployeeMovements.Count > 0)
                                {
                                    var lastMovementDate = currentScheduleEmployeeMovements[currentScheduleEmployeeMovements.Count - 1].Date;
                                    var searchEnd = lastMovementDate.AddHours(_logic.Parameters.ParametersDto.HoursToGetNextDayMovements);

                                    var nextMovementException = movements.Where(x => x.IdEmployee == idEmployees && x.Date > current.EndOfDay && x.Date <= searchEnd).FirstOrDefault();
                                    if (nextMovementException != null)
                                    {
                                        current.EndOfDay = nextMovementException.Date.AddMinutes(1);
                                    }
                                }
                            }
                        }
                        //-----------------------------------------------------//
                    }
                }
                // Breaks are computed only after the window's final bounds are set, because the
                // adjustments above can still move them.
                current.BreaksList = GetScheduleBreaks(current);
                schedules[currentDateTime] = current.DeepClone();
                previous = current;
            }
            return schedules;
        }
        /// <summary>
        /// Picks the parameter period covering the day; an EndDate without a value is open-ended.
        /// When periods overlap, the one with the latest StartDate wins. Returns null when no
        /// period covers the day.
        /// </summary>
        private AiEmployeeParameterDto GetActiveParameters(List<AiEmployeeParameterDto> orderedParams, DateTime day)
        {
            return orderedParams
                .Where(x => x.StartDate.Date <= day.Date && (!x.EndDate.HasValue || x.EndDate.Value.Date >= day.Date))
                .OrderByDescending(x => x.StartDate)
                .FirstOrDefault(); // Pegando o que começou mais tardiamente (o atual, respeitando o temporal).
        }

        /// <summary>
        /// Returns the distinct schedule ids whose allowed period covers the day, with the same
        /// open-ended EndDate rule. The result is empty, never null, when none apply.
        /// </summary>
        private List<Guid> GetAllowedScheduleIdsForDate(List<AiEmployeeAllowedScheduleDto> allowed, DateTime day)
        {
            return allowed
                .Where(x => x.StartDate.Date <= day.Date && (!x.EndDate.HasValue || x.EndDate.Value.Date >= day.Date))
                .Select(x => x.IdSchedule)
                .Distinct()
                .ToList();
        }
        /// <summary>
        /// allowedDays is a semicolon-separated list of codes; an empty or blank list allows no
        /// day.
        /// </summary>
        private bool IsDayAllowed(string allowedDays, DateTime day, bool isHoliday)
        {
            if (string.IsNullOrWhiteSpace(allowedDays))
                return false;
            // "1; 2;;3" becomes {"1","2","3"}: empty pieces are dropped and spaces trimmed before
            // matching.
            var allowedSet = new HashSet<string>(
                allowedDays.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                           .Select(s => s.Trim()));
            int dayCode = DayOfWeekToCode(day);
            // On a holiday, the "8" entry alone admits the day. Otherwise a holiday still passes
            // when its weekday code is listed.
            if (isHoliday == true && allowedSet.Contains("8"))
                return true;

            return allowedSet.Contains(dayCode.ToString());
        }
    }
}
