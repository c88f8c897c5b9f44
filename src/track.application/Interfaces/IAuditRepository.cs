using System;
using System.Collections.Generic;
using track.domain.Entities;

namespace track.application.Interfaces
{
	/// <summary>
	/// Audit Repository Interface
	/// </summary>
	public interface IAuditRepository
	{
		/// <summary>
		/// Get Audit Log
		/// </summary>
		/// <param name="startDate"></param>
		/// <param name="endDate"></param>
		/// <param name="actionFilter"></param>
		/// <returns></returns>
		List<AuditLogDto> GetAuditLogDto(DateTime? startDate = null, DateTime? endDate = null, string actionFilter = null);
		/// <summary>
		/// Get System Audit
		/// </summary>
		/// <param name="idEmployeeList"></param>
		/// <param name="startDate"></param>
		/// <param name="endDate"></param>
		/// <returns></returns>
		List<SystemAuditDto> GetSystemAuditListDtoByEmployees(List<Guid> idEmployeeList, DateTime startDate, DateTime endDate);
	}
}
