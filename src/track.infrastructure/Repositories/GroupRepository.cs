/*
 * Satisfies IGroupRepository with four queries (groups of a list of employees, of one employee or
 * of one visitor, and the employees of a group) that each throw NotSupportedException on any call,
 * so none of them reads data.
 */
using System;
using System.Collections.Generic;
using track.application.Interfaces;
using track.domain.Entities;

namespace track.infrastructure.Repositories
{
    /// <summary>
    /// Group queries; no code calls them yet.
    /// </summary>
    public class GroupRepository : IGroupRepository
    {
        private readonly ILogicContext _logic;

        /// <summary>
        /// The logic context is kept as given; nothing checks it for null.
        /// </summary>
        public GroupRepository(ILogicContext logic)
        {
            _logic = logic;
        }

        public List<GroupDto> GetGroupListDto(List<Guid> idEmployeesList)
            => throw new NotSupportedException("GetGroupListDto is not used by the program");

        public List<GroupDto> GetGroupListDtoByEmployee(Guid idEmployee)
            => throw new NotSupportedException("GetGroupListDtoByEmployee is not used by the program");

        public List<GroupDto> GetGroupListDtoByVisitor(Guid idVisitor)
            => throw new NotSupportedException("GetGroupListDtoByVisitor is not used by the program");

        public List<EmployeeDto> GetEmployeeDtoByGroup(Guid idGroup)
            => throw new NotSupportedException("GetEmployeeDtoByGroup is not used by the program");
    }
}
