using System;
using System.Collections.Generic;
using track.application.Dtos.Aggregates;
using track.domain.Entities;


namespace track.application.Interfaces
{
    public interface IUserRepository
    {
        /// <summary>
        /// Gets user by username and password
        /// </summary>
        /// <returns>User | Null</returns>
        UserDto GetByCredentials(string username, string passwordHash);
        /// <summary>
        /// Gets user by username
        /// </summary>
        /// <returns>User | Null</returns>
        UserDto GetByUsername(string username);

        /// <summary>
        /// Gets user by employeeId
        /// </summary>
        /// <returns>User | Null</returns>
        UserDto GetByEmployeeId(Guid employeeId);

        /// <summary>
        /// Gets user by visitorId
        /// </summary>
        /// <returns>User | Null</returns>
        UserDto GetByVisitorId(Guid visitorId);
        RoleDto GetRoleByUserDto(Guid idUsers);
        List<FunctionDto> GetFunctionListDto(Guid idRoles);
        /// <summary>
        /// Department and cost-center lookups take isAdmin, but GetSectorListDtoByUser does not.
        /// </summary>
        List<DepartmentDto> GetDepartmentListDtoByUser(Guid idUsers, bool isAdmin);
        List<CostCenterDto> GetCostCenterListDtoByUser(Guid idUsers, bool isAdmin);
        List<SectorDto> GetSectorListDtoByUser(Guid idUsers);
        /// <summary>
        /// idEmployees is a non-nullable Guid, so callers must pass a value even when they do not
        /// filter by employee.
        /// </summary>
        List<EmployeeAggregateDto> GetEmployeeListDtoByUser(Guid idUsers, bool isAdmin, bool onlyIsData, Guid idEmployees);
        List<TaskManagementDto> GetTaskManagementListDtoByUser(Guid idUsers, bool isAdmin);
        List<UserWithRoleDto> GetUserWithRoleListDto();
        int GetUsersCount();
    }
}
