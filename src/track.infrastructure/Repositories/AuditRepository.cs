using System;
using System.Collections.Generic;
using System.Linq;
using track.application.Interfaces;
using track.application.Models;
using track.domain.Constants;
using track.domain.Entities;

namespace track.infrastructure.Repositories
{
    /// <summary>
    /// Audit log queries.
    /// </summary>
    public class AuditRepository : IAuditRepository
    {
        private readonly ILogicContext _logic;

        public AuditRepository(ILogicContext logic)
        {
            _logic = logic;
        }

        /// <summary>
        /// The audit log rows in the period (an end date without time counts the whole day) and of the action
        /// when one is given (ignoring case), newest first.
        /// </summary>
        public List<AuditLogDto> GetAuditLogDto(DateTime? startDate = null, DateTime? endDate = null, string actionFilter = null)
        {
            var filters = new List<CrudFilter>();
            if (startDate.HasValue)
                filters.Add(CrudFilter.GreaterThanOrEqual("ActionDate", startDate.Value));
            if (endDate.HasValue)
                filters.Add(CrudFilter.LessThanOrEqual("ActionDate", endDate.Value.TimeOfDay == TimeSpan.Zero ? endDate.Value.GetEndDay() : endDate.Value));

            var rows = filters.Count > 0 ? _logic.CrudService.GetByFilters<AuditLogDto>(filters) : _logic.CrudService.GetAll<AuditLogDto>().ToList();
            return rows.Where(x => string.IsNullOrEmpty(actionFilter) || string.Equals(x.Action, actionFilter, StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(x => x.ActionDate).ToList();
        }

        public List<SystemAuditDto> GetSystemAuditListDtoByEmployees(List<Guid> idEmployeeList, DateTime startDate, DateTime endDate)
            => throw new NotSupportedException("GetSystemAuditListDtoByEmployees is not used by the program");
    }
}
