using System;
using System.Collections.Generic;
using track.application.Dtos.Aggregates;
using track.domain.Entities;

namespace track.application.Interfaces
{
	/// <summary>
	/// Interface de repositório para a entidade Expenses
	/// </summary>
	public interface IExpenseRepository
	{
		/// <summary>
		/// Get ExpenseWithApprovalsDto list
		/// </summary>
		/// <param name="idEmployeesList"></param>
		/// <param name="startDate"></param>
		/// <param name="endDate"></param>
		/// <param name="option"></param>
		/// <returns></returns>
		List<ExpenseWithApprovalsDto> GetExpenseListDto(List<Guid> idEmployeesList, DateTime startDate, DateTime endDate, int option);
		/// <summary>
		/// Get MaterialRequestDto list
		/// </summary>
		/// <param name="idEmployeesList"></param>
		/// <param name="startDate"></param>
		/// <param name="endDate"></param>
		/// <param name="option"></param>
		/// <returns></returns>
		List<MaterialRequestDto> GetMaterialRequestListDtoByEmployees(List<Guid> idEmployeesList, DateTime startDate, DateTime endDate, int option);
	}
}
