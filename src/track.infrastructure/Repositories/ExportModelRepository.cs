using System;
using System.Collections.Generic;
using System.Linq;
using track.application.Interfaces;
using track.application.Models;
using track.domain.Entities;

namespace track.infrastructure.Repositories
{
    /// <summary>
    /// Export models of the dynamic export.
    /// </summary>
    public class ExportModelRepository : IExportModelRepository
    {
        private readonly ILogicContext _logic;

        public ExportModelRepository(ILogicContext logic)
        {
            _logic = logic;
        }

        public ExportModelDto GetExportModelDto(Guid idExportModelGroup, string entityType, string outputFormat)
            => throw new NotSupportedException("GetExportModelDto is not used by the program");

        /// <summary>
        /// The fields of the model (only the active ones on request), in field order. Each field row holds its
        /// own copy of the catalogue values (header, format, width...), so nothing else is read.
        /// </summary>
        public List<ExportModelFieldDto> GetExportModelFieldWithCatalogDtoByModel(Guid idExportModel, bool onlyActive = true)
        {
            return _logic.CrudService.GetByFilter<ExportModelFieldDto>(CrudFilter.Equal("ExportModelId", idExportModel))
                .Where(x => !onlyActive || x.IsActive)
                .OrderBy(x => x.FieldOrder).ToList();
        }
    }
}
