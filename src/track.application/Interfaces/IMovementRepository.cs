using System;
using System.Collections.Generic;
using track.application.Dtos.Aggregates;
using track.application.Models;
using track.domain.Entities;

namespace track.application.Interfaces
{
	/// <summary>
	/// Movement Repository Interface
	/// </summary>
	public interface IMovementRepository
	{
		/// <summary>
		/// Get MovementDto list
		/// </summary>
		/// <param name="employeeIds"></param>
		/// <param name="startDate"></param>
		/// <param name="endDate"></param>
		/// <param name="onlyTimeMovements"></param>
		/// <param name="onlyAccessMovements"></param>
		/// <param name="approvedFilter"></param>
		/// <param name="onlyDrive"></param>
		/// <returns></returns>
		List<MovementDto> GetList(List<Guid> employeeIds = null, DateTime? startDate = null, DateTime? endDate = null, bool onlyTimeMovements = true, bool onlyAccessMovements = false, int approvedFilter = 1, bool onlyDrive = false);
		/// <summary>
		/// Get MovementDto list by ParsedWorkCode list
		/// </summary>
		/// <param name="workCodes"></param>
		/// <param name="startDate"></param>
		/// <param name="endDate"></param>
		/// <returns></returns>
		List<MovementDto> GetListByWorkCodes(List<string> workCodes, DateTime startDate, DateTime endDate);
		/// <summary>
		/// Get MovementDto list not approved
		/// </summary>
		/// <param name="employeeIds"></param>
		/// <param name="startDate"></param>
		/// <param name="endDate"></param>
		/// <returns></returns>
		List<MovementDto> GetListNotApproved(List<Guid> employeeIds, DateTime startDate, DateTime endDate);
		/// <summary>
		/// Get MovementDto last record by employee and date
		/// </summary>
		/// <param name="employeeId"></param>
		/// <param name="date"></param>
		/// <param name="onlyApproved"></param>
		/// <returns></returns>
		MovementDto GetByEmployeeAndDate(Guid employeeId, DateTime date, bool onlyApproved = false);
		/// <summary>
		/// MovementAggregateDto list with filters
		/// </summary>
		/// <param name="filter"></param>
		/// <returns></returns>
		List<MovementAggregateDto> GetAggregateList(MovementAggregateFilter filter);
		/// <summary>
		/// Add MovimentFromDevice With Identity On
		/// </summary>
		/// <param name="dto"></param>
		/// <returns></returns>
		int AddMovimentFromDeviceDtoWithIf(MovimentFromDeviceDto dto);
	}
}
