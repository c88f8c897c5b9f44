using System;
using System.Collections.Generic;
using System.Linq;
using track.application.Dtos.Aggregates;
using track.application.Interfaces;
using track.application.Models;
using track.domain;
using track.domain.Entities;

namespace track.infrastructure.Repositories
{
    /// <summary>
    /// Users, their role and functions, and what a user may see: an admin sees everything, any other user
    /// the department of the user's employee with the departments under it (and what hangs from them).
    /// </summary>
    public class UserRepository : IUserRepository
    {
        private readonly ILogicContext _logic;

        public UserRepository(ILogicContext logic)
        {
            _logic = logic;
        }

        private ICrudService Crud => _logic.CrudService;

        /// <summary>
        /// The user with this username whose stored password is the MD5 hash given (hex, any case); null if none.
        /// Inactive users are returned too: the caller refuses them with its own message.
        /// </summary>
        public UserDto GetByCredentials(string username, string passwordHash) =>
            Crud.GetAll<UserDto>().FirstOrDefault(x =>
                string.Equals(x.Username, username, StringComparison.OrdinalIgnoreCase)
                && string.Equals(x.Password, passwordHash, StringComparison.OrdinalIgnoreCase));

        public UserDto GetByUsername(string username) =>
            Crud.GetAll<UserDto>().FirstOrDefault(x => string.Equals(x.Username, username, StringComparison.OrdinalIgnoreCase));

        public UserDto GetByEmployeeId(Guid employeeId) =>
            Crud.GetByColumn<UserDto>(employeeId, "IdEmployees").FirstOrDefault();

        public UserDto GetByVisitorId(Guid visitorId) =>
            Crud.GetByColumn<UserDto>(visitorId, "IdVisitors").FirstOrDefault();

        /// <summary>
        /// The role of the user (UserRole row); the admin role is always marked IsAdmin.
        /// </summary>
        public RoleDto GetRoleByUserDto(Guid idUsers)
        {
            var userRole = Crud.GetByColumn<UserRoleDto>(idUsers, "IdUsers").FirstOrDefault();
            var role = userRole == null ? null : Crud.Get<RoleDto>(userRole.IdRoles);
            if (role != null && role.IdRoles == AppIdentifiers.idRolesAdmin)
            {
                role.IsAdmin = true;
            }
            return role;
        }

        public List<FunctionDto> GetFunctionListDto(Guid idRoles)
        {
            var ids = Crud.GetByColumn<FunctionRoleDto>(idRoles, "IdRoles").Select(x => x.IdFunctions).ToHashSet();
            return Crud.GetAll<FunctionDto>().Where(x => ids.Contains(x.IdFunctions)).OrderBy(x => x.Name).ToList();
        }

        /// <summary>
        /// Admin: every department. Otherwise the department of the user's employee and all below it (IdFather).
        /// </summary>
        public List<DepartmentDto> GetDepartmentListDtoByUser(Guid idUsers, bool isAdmin)
        {
            var departments = Crud.GetAll<DepartmentDto>().OrderBy(x => x.Name).ToList();
            if (isAdmin)
            {
                return departments;
            }

            var employee = UserEmployee(idUsers);
            if (employee == null)
            {
                return new List<DepartmentDto>();
            }

            var ids = Subtree(new[] { employee.IdDepartment }, departments, x => x.IdDepartment, x => x.IdFather);
            return departments.Where(x => ids.Contains(x.IdDepartment)).ToList();
        }

        /// <summary>
        /// Admin: every cost center. Otherwise the cost centers of the employees the user sees
        /// (the employee's own and its allocations) and all below them (IdParent).
        /// </summary>
        public List<CostCenterDto> GetCostCenterListDtoByUser(Guid idUsers, bool isAdmin)
        {
            var costCenters = Crud.GetAll<CostCenterDto>().OrderBy(x => x.Name).ToList();
            if (isAdmin)
            {
                return costCenters;
            }

            var employees = ScopeEmployees(idUsers);
            var roots = employees.Where(x => x.IdCostCenter.HasValue).Select(x => x.IdCostCenter.Value)
                .Concat(Crud.GetByFilter<EmployeeCostCenterDto>(CrudFilter.In("IdEmployees", employees.Select(x => x.IdEmployees))).Select(x => x.IdCostCenter))
                .Distinct();

            var ids = Subtree(roots, costCenters, x => x.IdCostCenter, x => x.IdParent);
            return costCenters.Where(x => ids.Contains(x.IdCostCenter)).ToList();
        }

        /// <summary>
        /// Every sector for an admin or a user with AllSectorsAvailable; no other link of users to sectors exists.
        /// </summary>
        public List<SectorDto> GetSectorListDtoByUser(Guid idUsers)
        {
            var user = Crud.Get<UserDto>(idUsers);
            if (user == null)
            {
                return new List<SectorDto>();
            }

            var role = GetRoleByUserDto(idUsers);
            return (role != null && role.IsAdmin) || user.AllSectorsAvailable
                ? Crud.GetAll<SectorDto>().ToList()
                : new List<SectorDto>();
        }

        /// <summary>
        /// Employees (not deleted) the user sees, with their department, city, profile, user and role:
        /// admin every one; a role limited to its own data only idEmployees; otherwise the user's departments.
        /// </summary>
        public List<EmployeeAggregateDto> GetEmployeeListDtoByUser(Guid idUsers, bool isAdmin, bool onlyIsData, Guid idEmployees)
        {
            List<EmployeeDto> employees;
            if (isAdmin)
            {
                employees = Crud.GetAll<EmployeeDto>().Where(x => !x.Deleted).ToList();
            }
            else if (onlyIsData)
            {
                employees = Crud.GetByColumn<EmployeeDto>(idEmployees, "IdEmployees").Where(x => !x.Deleted).ToList();
            }
            else
            {
                employees = ScopeEmployees(idUsers);
            }

            var departments = Crud.GetAll<DepartmentDto>().ToDictionary(x => x.IdDepartment);
            var cities = Crud.GetAll<CityDto>().ToDictionary(x => x.IdCity);
            var profiles = Crud.GetAll<ProfileDto>().ToDictionary(x => x.IdProfile);
            var roles = Crud.GetAll<RoleDto>().ToDictionary(x => x.IdRoles);
            var userRoles = Crud.GetAll<UserRoleDto>().GroupBy(x => x.IdUsers).ToDictionary(g => g.Key, g => g.First().IdRoles);
            var users = Crud.GetAll<UserDto>().GroupBy(x => x.IdEmployees).ToDictionary(g => g.Key, g => g.First());

            var result = new List<EmployeeAggregateDto>();
            foreach (var employee in employees.GroupBy(x => x.IdEmployees).Select(g => g.First()).OrderBy(x => x.Number))
            {
                users.TryGetValue(employee.IdEmployees, out var user);
                RoleDto role = null;
                if (user != null && userRoles.TryGetValue(user.IdUsers, out var idRoles))
                {
                    roles.TryGetValue(idRoles, out role);
                }

                result.Add(new EmployeeAggregateDto
                {
                    Employee = employee,
                    Department = departments.GetValueOrDefault(employee.IdDepartment),
                    City = cities.GetValueOrDefault(employee.City),
                    Profile = profiles.GetValueOrDefault(employee.IdProfile),
                    User = user,
                    Role = role,
                    EmployeeMine = employee.IdEmployees == idEmployees
                });
            }
            return result;
        }

        /// <summary>
        /// Admin or a user with ShowAllTasks: every task. Otherwise the tasks of the user's cost centers.
        /// </summary>
        public List<TaskManagementDto> GetTaskManagementListDtoByUser(Guid idUsers, bool isAdmin)
        {
            var tasks = Crud.GetAll<TaskManagementDto>().OrderBy(x => x.Code).ToList();
            if (isAdmin || (Crud.Get<UserDto>(idUsers)?.ShowAllTasks ?? false))
            {
                return tasks;
            }

            var costCenters = GetCostCenterListDtoByUser(idUsers, false).Select(x => x.IdCostCenter).ToHashSet();
            return tasks.Where(x => costCenters.Contains(x.IdCostCenter)).ToList();
        }

        public List<UserWithRoleDto> GetUserWithRoleListDto()
        {
            var roles = Crud.GetAll<RoleDto>().ToDictionary(x => x.IdRoles);
            var userRoles = Crud.GetAll<UserRoleDto>().GroupBy(x => x.IdUsers).ToDictionary(g => g.Key, g => g.First().IdRoles);

            return Crud.GetAll<UserDto>()
                .OrderBy(x => x.Username)
                .Select(x => new UserWithRoleDto
                {
                    User = x,
                    Role = userRoles.TryGetValue(x.IdUsers, out var idRoles) ? roles.GetValueOrDefault(idRoles) : null
                })
                .ToList();
        }

        public int GetUsersCount() => Crud.GetAll<UserDto>().Count();

        // The employee (not deleted) of the user
        private EmployeeDto UserEmployee(Guid idUsers)
        {
            var user = Crud.Get<UserDto>(idUsers);
            return user == null ? null : Crud.GetByColumn<EmployeeDto>(user.IdEmployees, "IdEmployees").FirstOrDefault(x => !x.Deleted);
        }

        // Employees (not deleted) of the user's departments, the user's own employee included
        private List<EmployeeDto> ScopeEmployees(Guid idUsers)
        {
            var own = UserEmployee(idUsers);
            if (own == null)
            {
                return new List<EmployeeDto>();
            }

            var departments = GetDepartmentListDtoByUser(idUsers, false).Select(x => x.IdDepartment).ToHashSet();
            return Crud.GetAll<EmployeeDto>()
                .Where(x => !x.Deleted && (departments.Contains(x.IdDepartment) || x.IdEmployees == own.IdEmployees))
                .ToList();
        }

        // The roots and every row below them, following the father key
        private static HashSet<Guid> Subtree<T>(IEnumerable<Guid> roots, List<T> rows, Func<T, Guid> id, Func<T, Guid> father)
        {
            var children = rows.GroupBy(father).ToDictionary(g => g.Key, g => g.Select(id).ToList());
            var result = new HashSet<Guid>();
            var queue = new Queue<Guid>(roots);
            while (queue.Count > 0)
            {
                var current = queue.Dequeue();
                if (!result.Add(current))
                {
                    continue;
                }
                if (children.TryGetValue(current, out var list))
                {
                    foreach (var child in list)
                    {
                        queue.Enqueue(child);
                    }
                }
            }
            return result;
        }
    }
}
