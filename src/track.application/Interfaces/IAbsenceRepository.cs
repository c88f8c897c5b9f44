using System;
using System.Collections.Generic;
using track.application.Dtos.Aggregates;
using track.domain.Entities;

namespace track.application.Interfaces
{
	/// <summary>
	/// Absence Repository Interface
	/// </summary>
	public interface IAbsenceRepository
	{
		/// <summary>
		/// Get AbsenceWithReasonDto list
		/// </summary>
		/// <param name="idEmployeesList"></param>
		/// <param name="startDate"></param>
		/// <param name="endDate"></param>
		/// <param name="reasonList"></param>
		/// <param name="countAbsenteeismOption"></param>
		/// <param name="approvedFilter"></param>
		/// <param name="onlyToExport"></param>
		/// <returns></returns>
		List<AbsenceWithReasonDto> GetAbsencesWithReasonListDto(List<Guid> idEmployeesList, DateTime? startDate = null, DateTime? endDate = null, List<Guid> reasonList = null, int countAbsenteeismOption = 0, int approvedFilter = 1, bool onlyToExport = false);
		/// <summary>
		/// Obter a lista de reasons que estão associadas à utilização
		/// </summary>
		/// <param name="idUsers"></param>
		/// <returns></returns>
		List<ReasonDto> GetReasonListDtoByUser(Guid idUsers);
		/// <summary>
		/// Adicionar AbsenceEmployee
		/// </summary>
		/// <param name="idEmployees"></param>
		/// <param name="idAbsences"></param>
		void AddEmployeeAbsencesJunction(Guid idEmployees, Guid idAbsences);
		/// <summary>
		/// Remover Absence with Reason
		/// </summary>
		/// <param name="idEmployees"></param>
		/// <param name="idAbsences"></param>
		/// <param name="justification"></param>
		/// <returns></returns>
		bool DeleteAbsenceWithJustification(Guid idEmployees, Guid idAbsences, string justification);
	}
}
