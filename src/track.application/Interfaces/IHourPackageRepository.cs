using System;
using System.Collections.Generic;
using track.domain.Entities;

namespace track.application.Interfaces
{
	/// <summary>
	/// Hour Package Repository Interface
	/// </summary>
	public interface IHourPackageRepository
	{
		/// <summary>
		/// Obter lista de HourPackageResumeDto
		/// </summary>
		/// <param name="idEmployeesList"></param>
		/// <param name="startDate"></param>
		/// <param name="endDate"></param>
		/// <returns></returns>
		List<HourPackageResumeDto> GetHourPackageResumeListDto(List<Guid> idEmployeesList, DateTime startDate, DateTime endDate);
		/// <summary>
		/// Obter HourPackageResumeDto para aprovar
		/// </summary>
		/// <param name="idEmployeesList"></param>
		/// <param name="deleted"></param>
		/// <returns></returns>
		List<HourPackageResumeDto> GetHourPackageResumeListDtoToApproveByEmployees(List<Guid> idEmployeesList, bool deleted);
		/// <summary>
		/// Obter lista de HourPackageManualAdjustmentDto
		/// </summary>
		/// <param name="idEmployeesList"></param>
		/// <param name="startDate"></param>
		/// <param name="endDate"></param>
		/// <returns></returns>
		List<HourPackageManualAdjustmentDto> GetHourPackageManualAdjustmentListDto(List<Guid> idEmployeesList, DateTime startDate, DateTime endDate);
		/// <summary>
		/// Insere um ou mais ajustes manuais de pacote de horas. Se opcaoneg = 0, cria positivo; se = 1, cria negativo. Exclusão lógica (deleted=1) aplicada para os períodos informados.
		/// </summary>
		/// <param name="idEmployees">Identificador do colaborador</param>
		/// <param name="entries">Lista chave/valor: chave = "yyyy-MM-dd@Tipo", valor = horas inteiras (ex.: "8"). opcaoneg = 0 positivo, 1 negativo.</param>
		/// <returns>True se inseriu com sucesso</returns>
		bool UpsertEmployeePackageHours(Guid idEmployees, IList<KeyValuePair<string, string>> entries);
		/// <summary>
		/// Obter o total de horas do pacote we work resume para um colaborador e data
		/// </summary>
		/// <param name="idEmployee"></param>
		/// <param name="startDate"></param>
		/// <param name="endDate"></param>
		/// <param name="option">0-Normal | 1-Expected</param>
		/// <param name="includeManual"></param>
		/// <returns></returns>
		int GetTotalHoursPackageFromEmployeeAndDate(Guid idEmployee, DateTime startDate, DateTime endDate, int option, bool includeManual);
	}
}
