using System;
using System.Collections.Generic;
using track.application.Dtos.Aggregates;
using track.application.ViewModels;
using track.domain.Entities;

namespace track.application.Interfaces
{
	/// <summary>
	/// Alert Repository Interface
	/// </summary>
	public interface IAlertRepository
	{
		/// <summary>
		/// Get EmployeeAlertWithAlertDto list
		/// </summary>
		/// <param name="idEmployee"></param>
		/// <param name="idAlertType"></param>
		/// <returns></returns>
		List<EmployeeAlertWithAlertDto> GetEmployeeAlertWithAlertListDto(Guid idEmployee, Guid idAlertType);
		/// <summary>
		/// Get AlertEmailViewModel list
		/// </summary>
		/// <param name="idEmployeesList"></param>
		/// <param name="startDate"></param>
		/// <param name="endDate"></param>
		/// <returns></returns>
		List<AlertEmailViewModel> GetAlertEmailViewModelList(List<Guid> idEmployeesList, DateTime startDate, DateTime endDate);
		/// <summary>
		/// Obter a lista de AlertsEmailDto agendados para envio
		/// </summary>
		/// <param name="emailsToSend"></param>
		/// <param name="subjecToSend"></param>
		/// <param name="bodyToSend"></param>
		/// <returns></returns>
		List<AlertsEmailDto> GetAlertsEmailListDtoBySendOnDate(string emailsToSend, string subjecToSend, string bodyToSend);
		/// <summary>
		/// Obter avisos de um colaborador
		/// </summary>
		/// <param name="idEmployee"></param>
		/// <returns></returns>
		List<WarningDto> GetWarningListDtoByEmployee(Guid idEmployee);
	}
}
