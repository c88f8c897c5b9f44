using System;
using System.Collections.Generic;
using track.domain.Entities;

namespace track.application.Interfaces
{
	/// <summary>
	/// Export Model Repository Interface
	/// </summary>
	public interface IExportModelRepository
	{
		/// <summary>
		/// Apanha o modelo composto a partir do grupo, tipo de entidade e formato de saída
		/// </summary>
		/// <param name="idExportModelGroup"></param>
		/// <param name="entityType"></param>
		/// <param name="outputFormat"></param>
		/// <returns></returns>
		ExportModelDto GetExportModelDto(Guid idExportModelGroup, string entityType, string outputFormat);
		/// <summary>
		/// Obter a lista de ExportModelFieldDto de um modelo com snapshot do catálogo
		/// </summary>
		/// <param name="idExportModel"></param>
		/// <param name="onlyActive"></param>
		/// <returns></returns>
		List<ExportModelFieldDto> GetExportModelFieldWithCatalogDtoByModel(Guid idExportModel, bool onlyActive = true);
	}
}
