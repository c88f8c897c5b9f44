/*
 * Exposes user, role, permission and per-user scoping queries by passing each call straight
 * through to IUserRepository. GetByCredentials is the only method that changes its input: it
 * hashes the plain password before the repository sees it. All other methods return the repository
 * result unchanged, null or empty included.
 */
using track.application.Dtos.Aggregates;
using track.application.Interfaces;
using track.domain.Entities;
using track.domain.Helpers;
using System;
using System.Collections.Generic;

namespace track.application.Services
{
    public class UserService : IUserService
    {
        private readonly IUserRepository _userRepository;

        public UserService(IUserRepository userRepository)
        {
            _userRepository = userRepository;
        }

        /// <summary>
        /// The password is passed through Conversions.GetMd5Hash before the lookup, so the
        /// repository receives only the hashed text and must compare it against stored values in
        /// that same form.
        /// </summary>
        public UserDto GetByCredentials(string username, string password)
        {
            string hashedPassword = Conversions.GetMd5Hash(password);
            return _userRepository.GetByCredentials(username, hashedPassword);
        }

        public UserDto GetByUsername(string username)
        {
            return _userRepository.GetByUsername(username);
        }

        public UserDto GetByEmployeeId(Guid employeeId)
        {
            return _userRepository.GetByEmployeeId(employeeId);
        }

        public UserDto GetByVisitorId(Guid visitorId)
        {
            return _userRepository.GetByVisitorId(visitorId);
        }

        public RoleDto GetRoleByUserDto(Guid idUsers)
        {
            return _userRepository.GetRoleByUserDto(idUsers);
        }

        public List<FunctionDto> GetFunctionListDto(Guid idRoles)
        {
            return _userRepository.GetFunctionListDto(idRoles);
        }

        /// <summary>
        /// The isAdmin flag is forwarded untouched; how it widens the department or cost-center
        /// lists is decided by the repository.
        /// </summary>
        public List<DepartmentDto> GetDepartmentListDtoByUser(Guid idUsers, bool isAdmin)
        {
            return _userRepository.GetDepartmentListDtoByUser(idUsers, isAdmin);
        }

        public List<CostCenterDto> GetCostCenterListDtoByUser(Guid idUsers, bool isAdmin)
        {
            return _userRepository.GetCostCenterListDtoByUser(idUsers, isAdmin);
        }

        public List<SectorDto> GetSectorListDtoByUser(Guid idUsers)
        {
            return _userRepository.GetSectorListDtoByUser(idUsers);
        }

        /// <summary>
        /// All four arguments, including onlyIsData and idEmployees, go to the repository
        /// unchanged.
        /// </summary>
        public List<EmployeeAggregateDto> GetEmployeeListDtoByUser(Guid idUsers, bool isAdmin, bool onlyIsData, Guid idEmployees)
        {
            return _userRepository.GetEmployeeListDtoByUser(idUsers, isAdmin, onlyIsData, idEmployees);
        }

        public List<TaskManagementDto> GetTaskManagementListDtoByUser(Guid idUsers, bool isAdmin)
        {
            return _userRepository.GetTaskManagementListDtoByUser(idUsers, isAdmin);
        }

        public List<UserWithRoleDto> GetUserWithRoleListDto()
        {
            return _userRepository.GetUserWithRoleListDto();
        }

        /// <summary>
        /// Returns the repository's count as is, with no filtering applied here.
        /// </summary>
        public int GetUsersCount()
        {
            return _userRepository.GetUsersCount();
        }
    }
}
