/*
 * Reads task rows through the CRUD service of the shared ILogicContext. It returns the open
 * movement tasks of several employees and the production rows of one employee, each limited to a
 * StartDate period and sorted by StartDate in memory after the query. The per-employee task list
 * method throws NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using track.application.Interfaces;
using track.application.Models;
using track.domain.Entities;

namespace track.infrastructure.Repositories
{
    /// <summary>
    /// Task management queries.
    /// </summary>
    public class TaskManagementRepository : ITaskManagementRepository
    {
        private readonly ILogicContext _logic;

        public TaskManagementRepository(ILogicContext logic)
        {
            _logic = logic;
        }

        public List<EmployeeTaskManagementDto> GetEmployeeTaskManagementListDto(List<Guid> idEmployeesList)
            => throw new NotSupportedException("GetEmployeeTaskManagementListDto is not used by the program");

        /// <summary>
        /// The tasks of the employees started in the period and not done yet, oldest first.
        /// </summary>
        public List<TaskManagementEmployeeOrMachineMovementDto> GetTaskManagementEmployeeOrMachineMovementListDtoToClose(List<Guid> idEmployeesList, DateTime startDate, DateTime endDate)
        {
            // A null or empty list returns a new empty list without querying.
            if (idEmployeesList == null || idEmployeesList.Count == 0)
                return new List<TaskManagementEmployeeOrMachineMovementDto>();

            // All three filters must hold: the employee is in the list, Done is false, and
            // StartDate falls in the period.
            return _logic.CrudService.GetByFilters<TaskManagementEmployeeOrMachineMovementDto>(
                    CrudFilter.In("IdEmployees", idEmployeesList),
                    CrudFilter.Equal("Done", false),
                    CrudFilter.Between("StartDate", startDate, endDate))
                .OrderBy(x => x.StartDate).ToList();
        }

        /// <summary>
        /// The employee's production rows that start in the period (not deleted), oldest first.
        /// </summary>
        public List<TaskManagementProductionDto> GetTaskManagementProductionByDateAndEmployee(Guid idEmployees, DateTime startDate, DateTime endDate)
        {
            // Rows with a DeletedAt value are dropped in memory after the query and before
            // sorting.
            return _logic.CrudService.GetByFilters<TaskManagementProductionDto>(
                    CrudFilter.Equal("IdEmployees", idEmployees),
                    CrudFilter.Between("StartDate", startDate, endDate))
                .Where(x => x.DeletedAt == null)
                .OrderBy(x => x.StartDate).ToList();
        }
    }
}
