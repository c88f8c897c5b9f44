using System;
using System.Collections.Generic;
using track.application.Dtos.Aggregates;
using track.domain.Entities;

namespace track.application.Interfaces
{
	/// <summary>
	/// Profile Repository Interface
	/// </summary>
	public interface IProfileRepository
	{
		/// <summary>
		/// Get EmployeeProfileSchedulesDto list
		/// </summary>
		/// <param name="idEmployeesList"></param>
		/// <param name="startDate"></param>
		/// <param name="endDate"></param>
		/// <returns></returns>
		List<EmployeeProfileSchedulesDto> GetEmployeeProfileSchedulesListDto(List<Guid> idEmployeesList, DateTime startDate, DateTime endDate);
		/// <summary>
		/// Get EmployeeProfileDto list
		/// </summary>
		/// <param name="idEmployeesList"></param>
		/// <param name="startDate"></param>
		/// <param name="endDate"></param>
		/// <returns></returns>
		List<EmployeeProfileDto> GetEmployeeProfileListDto(List<Guid> idEmployeesList, DateTime startDate, DateTime endDate);
		/// <summary>
		/// Get EmployeeProfileDto list
		/// </summary>
		/// <param name="idEmployeesList"></param>
		/// <returns></returns>
		List<EmployeeProfileDto> GetEmployeeProfileListDto(List<Guid> idEmployeesList);
		/// <summary>
		/// Get ProfileDto list
		/// </summary>
		/// <param name="idDepartmentList"></param>
		/// <returns></returns>
		List<ProfileDto> GetProfileListDtos(List<Guid> idDepartmentList);
		/// <summary>
		/// Obter lista de Ids dos colaboradores associados a um perfil numa data
		/// </summary>
		/// <param name="idProfile"></param>
		/// <param name="date"></param>
		/// <returns></returns>
		List<Guid> GetEmployeeIdsByProfile(Guid idProfile, DateTime date);
		/// <summary>
		/// Obter lista de Ids dos colaboradores associados a um perfil numa data com filtro por users
		/// </summary>
		/// <param name="idProfile"></param>
		/// <param name="date"></param>
		/// <param name="isAdmin"></param>
		/// <param name="idDepartmentList"></param>
		/// <param name="idUserEmployee"></param>
		/// <returns></returns>
		List<string> GetEmployeeIdsByProfileWithUserFilter(Guid idProfile, DateTime date, bool isAdmin, List<Guid> idDepartmentList, Guid idUserEmployee);
	}
}
