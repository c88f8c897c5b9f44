/*
 * Mirrors IUserRepository member for member, with the same names, parameter types and return
 * types, so a service can sit in front of the repository without callers seeing a different shape.
 * The only signature difference is GetByCredentials: its second parameter is named password here
 * but passwordHash on the repository. What form that string must take is therefore settled by the
 * implementing code, not by these declarations.
 */
using System;
using System.Collections.Generic;
using track.domain.Entities;
using track.application.Dtos.Aggregates;

namespace track.application.Interfaces
{
    public interface IUserService
    {
        UserDto GetByCredentials(string username, string password);
        UserDto GetByUsername(string username);
        UserDto GetByEmployeeId(Guid employeeId);
        UserDto GetByVisitorId(Guid visitorId);
        RoleDto GetRoleByUserDto(Guid idUsers);

        List<FunctionDto> GetFunctionListDto(Guid idRoles);
        List<DepartmentDto> GetDepartmentListDtoByUser(Guid idUsers, bool isAdmin);
        List<CostCenterDto> GetCostCenterListDtoByUser(Guid idUsers, bool isAdmin);
        List<SectorDto> GetSectorListDtoByUser(Guid idUsers);
        List<EmployeeAggregateDto> GetEmployeeListDtoByUser(Guid idUsers, bool isAdmin, bool onlyIsData, Guid idEmployees);
        List<TaskManagementDto> GetTaskManagementListDtoByUser(Guid idUsers, bool isAdmin);
        List<UserWithRoleDto> GetUserWithRoleListDto();
        int GetUsersCount();
    }
}
