using System;
using System.Collections.Generic;
using System.Linq;
using track.application.Interfaces;
using track.application.Models;
using track.domain.Constants;
using track.domain.Entities;

namespace track.infrastructure.Repositories
{
    /// <summary>
    /// Vacation days, read and written over the CRUD service.
    /// </summary>
    public class VacationRepository : IVacationRepository
    {
        private readonly ILogicContext _logic;

        public VacationRepository(ILogicContext logic)
        {
            _logic = logic;
        }

        /// <summary>
        /// Vacations of the employees (null: all) on the days from startDate to endDate, by start.
        /// A vacation is a (half) day's record, so the search takes whole days: a vacation counts when its
        /// [StartDate, EndDate] meets [startDate's day, endDate's day end].
        /// approvedFilter: 0 any, 1 approved, 2 waiting for approval.
        /// </summary>
        public List<VacationDto> GetVacationListDto(List<Guid> idEmployeesList, DateTime? startDate = default, DateTime? endDate = default, int approvedFilter = 1)
        {
            if (idEmployeesList != null && idEmployeesList.Count == 0) return new List<VacationDto>();

            var filters = new List<CrudFilter>();
            if (idEmployeesList != null) filters.Add(CrudFilter.In("IdEmployees", idEmployeesList));
            if (endDate.HasValue) filters.Add(CrudFilter.LessThanOrEqual("StartDate", AppConstants.GetEndDay(endDate.Value)));
            if (startDate.HasValue) filters.Add(CrudFilter.GreaterThanOrEqual("EndDate", startDate.Value.Date));

            return (filters.Count > 0 ? _logic.CrudService.GetByFilters<VacationDto>(filters) : _logic.CrudService.GetAll<VacationDto>())
                .Where(v => approvedFilter == 1 ? v.Approved : approvedFilter == 2 ? !v.Approved : true)
                .OrderBy(v => v.StartDate)
                .ToList();
        }

        /// <summary>
        /// Adds a vacation; returns its id, or "-1" when it could not be added.
        /// </summary>
        public string AddVacation(Guid idEmployees, DateTime startDate, DateTime endDate, double numberDays, string observations, bool approved, Guid typeVacation, bool approvedBySuperior)
        {
            var vacation = new VacationDto
            {
                IdVacations = Guid.NewGuid(),
                IdEmployees = idEmployees,
                DateOfProccess = startDate.Date,
                StartDate = startDate,
                EndDate = endDate,
                NumberDays = (float)numberDays,
                Observations = observations,
                Approved = approved,
                ApprovedBySuperior = approvedBySuperior,
                TypeVacation = typeVacation,
                IdVacationsType = typeVacation
            };
            if (!_logic.CrudService.Add(vacation)) return "-1";

            AddEmployeeVacationsJunction(idEmployees, vacation.IdVacations);
            return vacation.IdVacations.ToString();
        }

        /// <summary>
        /// Links the vacation to the employee. The link is the vacation's own IdEmployees column
        /// (there is no separate junction table here), so this sets it where it differs.
        /// </summary>
        public void AddEmployeeVacationsJunction(Guid idEmployees, Guid idVacations)
        {
            var vacation = _logic.CrudService.Get<VacationDto>(idVacations);
            if (vacation != null && vacation.IdEmployees != idEmployees)
            {
                vacation.IdEmployees = idEmployees;
                _logic.CrudService.Update(vacation);
            }
        }

        /// <summary>
        /// Deletes the employee's vacation; false when it is not found or not the employee's.
        /// </summary>
        public bool DeleteVacation(Guid idEmployees, Guid idVacations)
        {
            var vacation = _logic.CrudService.Get<VacationDto>(idVacations);
            if (vacation == null || vacation.IdEmployees != idEmployees) return false;

            return _logic.CrudService.Delete<VacationDto>(idVacations);
        }

        public bool DeleteVacationWithJustification(Guid idEmployees, Guid idVacations, string justification)
        {
            throw new NotSupportedException("DeleteVacationWithJustification is not used by the program");
        }
    }
}
