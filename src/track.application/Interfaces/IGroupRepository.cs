using System;
using System.Collections.Generic;
using track.domain.Entities;

namespace track.application.Interfaces
{
	/// <summary>
	/// Group Repository Interface
	/// </summary>
	public interface IGroupRepository
	{
		/// <summary>
		/// Get GroupDto list
		/// </summary>
		/// <param name="idEmployeesList"></param>
		/// <returns></returns>
		List<GroupDto> GetGroupListDto(List<Guid> idEmployeesList);
		/// <summary>
		/// Get GroupDto list by employees
		/// </summary>
		/// <param name="idEmployee"></param>
		/// <returns></returns>
		List<GroupDto> GetGroupListDtoByEmployee(Guid idEmployee);
		/// <summary>
		/// Get GroupDto list by visitor
		/// </summary>
		/// <param name="idVisitor"></param>
		/// <returns></returns>
		List<GroupDto> GetGroupListDtoByVisitor(Guid idVisitor);
		/// <summary>
		/// Get EmployeeDto list
		/// </summary>
		/// <param name="idGroup"></param>
		/// <returns></returns>
		List<EmployeeDto> GetEmployeeDtoByGroup(Guid idGroup);
	}
}
