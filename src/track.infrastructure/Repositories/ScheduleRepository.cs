/*
 * Answers schedule queries through the CRUD service of the shared ILogicContext. Four of the five
 * queries throw NotSupportedException naming themselves. GetDateIdSchedules reads the profile
 * month rows for a date's year and month and loads their month schedules in one query. It then
 * passes each month schedule, with the date's day, to ProfileRepository.DayOf to get one schedule
 * id per profile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using track.application.Dtos.Helpers;
using track.application.Interfaces;
using track.application.Models;
using track.application.ViewModels;
using track.domain.Entities;

namespace track.infrastructure.Repositories
{
    /// <summary>
    /// Schedule queries over the CRUD service.
    /// </summary>
    public class ScheduleRepository : IScheduleRepository
    {
        private readonly ILogicContext _logic;

        public ScheduleRepository(ILogicContext logic)
        {
            _logic = logic;
        }

        private ICrudService Crud => _logic.CrudService;

        public List<ScheduleDto> GetScheduleListDtos(List<Guid> idDepartmentList) =>
            throw new NotSupportedException("GetScheduleListDtos is not used by the program");

        public List<DepartmentDto> GetDepartmentListDtoBySchedule(Guid idSchedules) =>
            throw new NotSupportedException("GetDepartmentListDtoBySchedule is not used by the program");

        public List<BreakDto> GetBreakListDtoBySchedule(Guid idSchedules) =>
            throw new NotSupportedException("GetBreakListDtoBySchedule is not used by the program");

        public List<EmployeViewModel> GetEmployeesOnScheduleOnDate(DateTime date, Guid idSchedule) =>
            throw new NotSupportedException("GetEmployeesOnScheduleOnDate is not used by the program");

        /// <summary>
        /// For each profile with a month schedule for the date's month, the schedule of that day.
        /// </summary>
        public List<ProfileScheduleForDateDto> GetDateIdSchedules(DateTime date)
        {
            // Year and Month are matched separately, so a date with month 3 and day 15 selects
            // that year's month-3 rows, and 15 later goes to DayOf.
            var profileMonths = Crud.GetByFilters<ProfileMonthScheduleDto>(CrudFilter.Equal("Year", date.Year), CrudFilter.Equal("Month", date.Month));
            var monthSchedules = Crud.GetByFilter<MonthScheduleDto>(CrudFilter.In("IdMonthSchedules", profileMonths.Select(x => x.IdMonthSchedules).Distinct()))
                .ToDictionary(x => x.IdMonthSchedules);

            var result = new List<ProfileScheduleForDateDto>();
            // One row per profile. If a profile has several month rows, the first one the query
            // returns wins, and the query sets no order.
            foreach (var profileMonth in profileMonths.GroupBy(x => x.IdProfile).Select(g => g.First()))
            {
                // A profile whose month schedule is not found is left out of the result.
                if (monthSchedules.TryGetValue(profileMonth.IdMonthSchedules, out var monthSchedule))
                {
                    result.Add(new ProfileScheduleForDateDto { IdProfile = profileMonth.IdProfile, IdSchedule = ProfileRepository.DayOf(monthSchedule, date.Day) });
                }
            }
            return result;
        }
    }
}
