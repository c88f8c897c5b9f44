using System;
using System.Collections.Generic;
using System.Linq;
using track.application.Dtos.Aggregates;
using track.application.Interfaces;
using track.application.Models;
using track.domain.Entities;

namespace track.infrastructure.Repositories
{
    /// <summary>
    /// Profiles (scales): an employee follows a profile over a period (EmployeeProfile), a profile has one
    /// month schedule per year and month (ProfileMonthSchedule) that names the schedule of each day (MonthSchedule).
    /// </summary>
    public class ProfileRepository : IProfileRepository
    {
        private readonly ILogicContext _logic;

        public ProfileRepository(ILogicContext logic)
        {
            _logic = logic;
        }

        private ICrudService Crud => _logic.CrudService;

        /// <summary>
        /// For each employee, the schedule of each day of the period from the profile the employee follows that day;
        /// Guid.Empty on days without a profile or without a month schedule (a scale may fill them).
        /// </summary>
        public List<EmployeeProfileSchedulesDto> GetEmployeeProfileSchedulesListDto(List<Guid> idEmployeesList, DateTime startDate, DateTime endDate)
        {
            var employees = Crud.GetByFilter<EmployeeDto>(CrudFilter.In("IdEmployees", idEmployeesList), CrudOrderBy.Ascending("Number"))
                .GroupBy(x => x.IdEmployees).Select(g => g.First()).ToList();
            var employeeProfiles = Crud.GetByFilters<EmployeeProfileDto>(
                CrudFilter.In("IdEmployee", idEmployeesList),
                CrudFilter.LessThanOrEqual("DataInit", endDate),
                CrudFilter.GreaterThanOrEqual("DataEnd", startDate.Date));

            var profileIds = employeeProfiles.Select(x => x.IdProfile).Distinct().ToList();
            var profileMonths = Crud.GetByFilter<ProfileMonthScheduleDto>(CrudFilter.In("IdProfile", profileIds));
            var monthSchedules = Crud.GetByFilter<MonthScheduleDto>(CrudFilter.In("IdMonthSchedules", profileMonths.Select(x => x.IdMonthSchedules).Distinct()))
                .ToDictionary(x => x.IdMonthSchedules);

            var result = new List<EmployeeProfileSchedulesDto>();
            foreach (var employee in employees)
            {
                var periods = employeeProfiles.Where(x => x.IdEmployee == employee.IdEmployees).OrderByDescending(x => x.DataInit).ToList();
                var item = new EmployeeProfileSchedulesDto { IdEmployees = employee.IdEmployees, Number = employee.Number, Name = employee.Name };

                for (var day = startDate.Date; day <= endDate.Date; day = day.AddDays(1))
                {
                    var idSchedule = Guid.Empty;
                    var period = periods.FirstOrDefault(x => x.DataInit.Date <= day && day <= x.DataEnd.Date);
                    if (period != null)
                    {
                        var profileMonth = profileMonths.FirstOrDefault(x => x.IdProfile == period.IdProfile && x.Year == day.Year && x.Month == day.Month);
                        if (profileMonth != null && monthSchedules.TryGetValue(profileMonth.IdMonthSchedules, out var monthSchedule))
                        {
                            idSchedule = DayOf(monthSchedule, day.Day);
                        }
                    }
                    item.Schedule[day] = idSchedule;
                }
                result.Add(item);
            }
            return result;
        }

        public List<EmployeeProfileDto> GetEmployeeProfileListDto(List<Guid> idEmployeesList, DateTime startDate, DateTime endDate) =>
            throw new NotSupportedException("GetEmployeeProfileListDto is not used by the program");

        /// <summary>
        /// The profile periods of the employees, by employee and start.
        /// </summary>
        public List<EmployeeProfileDto> GetEmployeeProfileListDto(List<Guid> idEmployeesList) =>
            Crud.GetByFilter<EmployeeProfileDto>(CrudFilter.In("IdEmployee", idEmployeesList), CrudOrderBy.Ascending("IdEmployee"), CrudOrderBy.Ascending("DataInit"));

        public List<ProfileDto> GetProfileListDtos(List<Guid> idDepartmentList) =>
            throw new NotSupportedException("GetProfileListDtos is not used by the program");

        /// <summary>
        /// Enabled employees (not deleted) who follow the profile on the date.
        /// </summary>
        public List<Guid> GetEmployeeIdsByProfile(Guid idProfile, DateTime date)
        {
            var ids = Crud.GetByColumn<EmployeeProfileDto>(idProfile, "IdProfile")
                .Where(x => x.DataInit.Date <= date.Date && date.Date <= x.DataEnd.Date)
                .Select(x => x.IdEmployee)
                .ToHashSet();

            return Crud.GetByFilter<EmployeeDto>(CrudFilter.In("IdEmployees", ids), CrudOrderBy.Ascending("Number"))
                .Where(x => x.Enable && !x.Deleted)
                .Select(x => x.IdEmployees)
                .Distinct()
                .ToList();
        }

        public List<string> GetEmployeeIdsByProfileWithUserFilter(Guid idProfile, DateTime date, bool isAdmin, List<Guid> idDepartmentList, Guid idUserEmployee) =>
            throw new NotSupportedException("GetEmployeeIdsByProfileWithUserFilter is not used by the program");

        // The schedule of day 1..31 of a month schedule row
        internal static Guid DayOf(MonthScheduleDto monthSchedule, int day) =>
            (Guid)typeof(MonthScheduleDto).GetProperty("Day" + day).GetValue(monthSchedule);
    }
}
