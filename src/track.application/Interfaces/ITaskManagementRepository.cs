/*
 * Declares task-management queries: task rows for an employee list, employee-or-machine movements
 * for that kind of list within a date range, and production rows for one employee within a range.
 */
using System;
using track.domain.Entities;
using System.Collections.Generic;

namespace track.application.Interfaces
{
    public interface ITaskManagementRepository
    {
        #region EmployeeTaskManagement
        List<EmployeeTaskManagementDto> GetEmployeeTaskManagementListDto(List<Guid> idEmployeesList);
        #endregion

        #region TaskManagementEmployeeOrMachineMovement
        List<TaskManagementEmployeeOrMachineMovementDto> GetTaskManagementEmployeeOrMachineMovementListDtoToClose(List<Guid> idEmployeesList, DateTime startDate, DateTime endDate);
        #endregion

        #region TaskManagementProduction
        /// <summary>
        /// Takes a single employee id, unlike the two list-based queries above.
        /// </summary>
        List<TaskManagementProductionDto> GetTaskManagementProductionByDateAndEmployee(Guid idEmployees, DateTime startDate, DateTime endDate);
        #endregion
    }
}
