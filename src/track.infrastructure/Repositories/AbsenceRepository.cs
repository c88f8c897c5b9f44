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
    /// Absences with their reasons, read over the CRUD service.
    /// </summary>
    public class AbsenceRepository : IAbsenceRepository
    {
        private readonly ILogicContext _logic;

        public AbsenceRepository(ILogicContext logic)
        {
            _logic = logic;
        }

        /// <summary>
        /// Absences of the employees (null: all) whose time [StartDate, EndDate] meets [startDate, endDate], by start,
        /// with their reason; absences whose reason is not found are left out.
        /// reasonList: only these reasons (null or empty: all). countAbsenteeismOption: 0 all, 1 reasons that count
        /// for absenteeism, 2 reasons that do not. approvedFilter: 0 any, 1 approved, 2 waiting for approval.
        /// onlyToExport: only reasons with an export code.
        /// </summary>
        public List<AbsenceWithReasonDto> GetAbsencesWithReasonListDto(List<Guid> idEmployeesList, DateTime? startDate = null, DateTime? endDate = null, List<Guid> reasonList = null, int countAbsenteeismOption = 0, int approvedFilter = 1, bool onlyToExport = false)
        {
            var result = new List<AbsenceWithReasonDto>();
            if (idEmployeesList != null && idEmployeesList.Count == 0) return result;

            var filters = new List<CrudFilter>();
            if (idEmployeesList != null) filters.Add(CrudFilter.In("IdEmployees", idEmployeesList));
            if (endDate.HasValue) filters.Add(CrudFilter.LessThanOrEqual("StartDate", endDate.Value));
            if (startDate.HasValue) filters.Add(CrudFilter.GreaterThanOrEqual("EndDate", startDate.Value));
            if (reasonList != null && reasonList.Count > 0) filters.Add(CrudFilter.In("Reason", reasonList));

            var absences = (filters.Count > 0 ? _logic.CrudService.GetByFilters<AbsenceDto>(filters) : _logic.CrudService.GetAll<AbsenceDto>())
                .Where(a => approvedFilter == 1 ? a.Approved : approvedFilter == 2 ? !a.Approved : true)
                .OrderBy(a => a.StartDate)
                .ToList();
            if (absences.Count == 0) return result;

            var reasons = Load<ReasonDto>("IdReasons", absences.Select(a => a.Reason), r => r.IdReasons);
            var employees = Load<EmployeeDto>("IdEmployees", absences.Select(a => a.IdEmployees), e => e.IdEmployees);
            var departments = Load<DepartmentDto>("IdDepartment", employees.Values.Select(e => e.IdDepartment), d => d.IdDepartment);
            var justifications = _logic.CrudService.GetByFilter<AbsencesJustificationDto>(CrudFilter.In("IdAbsences", absences.Select(a => a.IdAbsences).ToList()))
                .GroupBy(j => j.IdAbsences)
                .ToDictionary(g => g.Key, g => g.Count());

            foreach (var absence in absences)
            {
                if (!reasons.TryGetValue(absence.Reason, out var reason)) continue;
                if (countAbsenteeismOption == 1 && reason.CountAbsenteeism != 1) continue;
                if (countAbsenteeismOption == 2 && reason.CountAbsenteeism == 1) continue;
                if (onlyToExport && string.IsNullOrWhiteSpace(reason.Code)) continue;

                var item = new AbsenceWithReasonDto
                {
                    Absence = absence,
                    Reason = reason,
                    JustificationsCount = justifications.GetValueOrDefault(absence.IdAbsences)
                };
                if (employees.TryGetValue(absence.IdEmployees, out var employee))
                {
                    item.Number = employee.Number;
                    item.Name = employee.Name ?? string.Empty;
                    item.PhotoUrl = employee.PhotoUrl ?? string.Empty;
                    item.DepartmentName = departments.GetValueOrDefault(employee.IdDepartment)?.Name ?? string.Empty;
                }
                result.Add(item);
            }
            return result;
        }

        public List<ReasonDto> GetReasonListDtoByUser(Guid idUsers)
        {
            throw new NotSupportedException("GetReasonListDtoByUser is not used by the program");
        }

        /// <summary>
        /// Links the absence to the employee. The link is the absence's own IdEmployees column
        /// (there is no separate junction table here), so this sets it where it differs.
        /// </summary>
        public void AddEmployeeAbsencesJunction(Guid idEmployees, Guid idAbsences)
        {
            var absence = _logic.CrudService.Get<AbsenceDto>(idAbsences);
            if (absence != null && absence.IdEmployees != idEmployees)
            {
                absence.IdEmployees = idEmployees;
                _logic.CrudService.Update(absence);
            }
        }

        public bool DeleteAbsenceWithJustification(Guid idEmployees, Guid idAbsences, string justification)
        {
            throw new NotSupportedException("DeleteAbsenceWithJustification is not used by the program");
        }

        // Rows of T whose column is one of the ids, by key.
        private Dictionary<Guid, T> Load<T>(string column, IEnumerable<Guid> ids, Func<T, Guid> key) where T : class
        {
            var list = ids.Distinct().ToList();
            if (list.Count == 0) return new Dictionary<Guid, T>();

            return _logic.CrudService.GetByFilter<T>(CrudFilter.In(column, list))
                .GroupBy(key)
                .ToDictionary(g => g.Key, g => g.First());
        }
    }
}
