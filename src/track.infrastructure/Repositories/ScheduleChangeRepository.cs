using System;
using System.Collections.Generic;
using System.Linq;
using track.application.Interfaces;
using track.application.Models;
using track.application.ViewModels;
using track.domain.Entities;

namespace track.infrastructure.Repositories
{
    /// <summary>
    /// Schedule changes of one employee and schedule swaps between two employees.
    /// </summary>
    public class ScheduleChangeRepository : IScheduleChangeRepository
    {
        private readonly ILogicContext _logic;

        public ScheduleChangeRepository(ILogicContext logic)
        {
            _logic = logic;
        }

        private ICrudService Crud => _logic.CrudService;

        /// <summary>
        /// Swaps in the period in which any of the employees takes part (as first or second employee), by date.
        /// </summary>
        public List<ScheduleChangeRequestDto> GetScheduleChangeRequestListDto(List<Guid> idEmployeesList, DateTime startDate, DateTime endDate)
        {
            var ids = idEmployeesList.ToHashSet();
            return Crud.GetByFilter<ScheduleChangeRequestDto>(CrudFilter.Between("Date", startDate, endDate), CrudOrderBy.Ascending("Date"))
                .Where(x => ids.Contains(x.IdEmployeesTarget1) || ids.Contains(x.IdEmployeesTarget2))
                .ToList();
        }

        /// <summary>
        /// Schedule changes (any status) of the employees in the period, with the schedules before and after
        /// and the employee's number, name, photo and department; by employee and date.
        /// </summary>
        public List<ScheduleChangeViewModel> GetScheduleChangeViewModel(List<Guid> idEmployeesList, DateTime startDate, DateTime endDate)
        {
            var changes = Crud.GetByFilters<ScheduleChangeDto>(new[]
                {
                    CrudFilter.In("IdEmployee", idEmployeesList),
                    CrudFilter.Between("Date", startDate, endDate)
                },
                CrudOrderBy.Ascending("IdEmployee"), CrudOrderBy.Ascending("Date"));

            var schedules = Crud.GetAll<ScheduleDto>().ToDictionary(x => x.IdSchedules);
            var employees = Crud.GetByFilter<EmployeeDto>(CrudFilter.In("IdEmployees", idEmployeesList))
                .GroupBy(x => x.IdEmployees).ToDictionary(g => g.Key, g => g.First());
            var departments = Crud.GetAll<DepartmentDto>().ToDictionary(x => x.IdDepartment);

            var result = new List<ScheduleChangeViewModel>();
            foreach (var change in changes)
            {
                var model = new ScheduleChangeViewModel
                {
                    ScheduleChange = change,
                    ScheduleBefore = schedules.GetValueOrDefault(change.IdScheduleBefore),
                    ScheduleAfter = schedules.GetValueOrDefault(change.IdScheduleAfter)
                };
                if (employees.TryGetValue(change.IdEmployee, out var employee))
                {
                    model.Number = employee.Number;
                    model.Name = employee.Name ?? string.Empty;
                    model.PhotoUrl = employee.PhotoUrl ?? string.Empty;
                    model.DepartmentName = departments.GetValueOrDefault(employee.IdDepartment)?.Name ?? string.Empty;
                }
                result.Add(model);
            }
            return result;
        }
    }
}
