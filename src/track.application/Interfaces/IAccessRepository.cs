using System;

namespace track.application.Interfaces
{
	/// <summary>
	/// Access Repository Interface
	/// </summary>
	public interface IAccessRepository
	{
		/// <summary>
		/// Remover por timeZone
		/// </summary>
		/// <param name="employeeId"></param>
		/// <param name="timeZoneId"></param>
		/// <param name="startDate"></param>
		/// <param name="endDate"></param>
		/// <returns></returns>
		bool DeleteEmployeeScheduleByTimeZone(Guid employeeId, Guid timeZoneId, DateTime startDate, DateTime endDate);
		/// <summary>
		/// Remover por timeZone
		/// </summary>
		/// <param name="groupId"></param>
		/// <param name="timeZoneId"></param>
		/// <param name="startDate"></param>
		/// <param name="endDate"></param>
		/// <returns></returns>
		bool DeleteGroupScheduleByTimeZone(Guid groupId, Guid timeZoneId, DateTime startDate, DateTime endDate);
		/// <summary>
		/// Remover por timeZone
		/// </summary>
		/// <param name="visitorId"></param>
		/// <param name="timeZoneId"></param>
		/// <param name="startDate"></param>
		/// <param name="endDate"></param>
		/// <returns></returns>
		bool DeleteVisitorScheduleByTimeZone(Guid visitorId, Guid timeZoneId, DateTime startDate, DateTime endDate);
		/// <summary>
		/// Remover por device
		/// </summary>
		/// <param name="employeeId"></param>
		/// <param name="deviceId"></param>
		/// <param name="startDate"></param>
		/// <param name="endDate"></param>
		/// <param name="doorsInbio"></param>
		/// <returns></returns>
		bool DeleteEmployeeScheduleByDevice(Guid employeeId, Guid deviceId, DateTime startDate, DateTime endDate, int doorsInbio);
		/// <summary>
		/// Remover por device
		/// </summary>
		/// <param name="groupId"></param>
		/// <param name="deviceId"></param>
		/// <param name="startDate"></param>
		/// <param name="endDate"></param>
		/// <param name="doorsInbio"></param>
		/// <returns></returns>
		bool DeleteGroupScheduleByDevice(Guid groupId, Guid deviceId, DateTime startDate, DateTime endDate, int doorsInbio);
		/// <summary>
		/// Remover por device
		/// </summary>
		/// <param name="visitorId"></param>
		/// <param name="deviceId"></param>
		/// <param name="startDate"></param>
		/// <param name="endDate"></param>
		/// <param name="doorsInbio"></param>
		/// <returns></returns>
		bool DeleteVisitorScheduleByDevice(Guid visitorId, Guid deviceId, DateTime startDate, DateTime endDate, int doorsInbio);
		/// <summary>
		/// Remover por device
		/// </summary>
		/// <param name="timeZoneId"></param>
		/// <param name="fromDate"></param>
		/// <returns></returns>
		bool DeleteGroupAccessSchedule(Guid timeZoneId, DateTime fromDate);
	}
}
