using System;
using System.Collections.Generic;
using track.application.Dtos.Aggregates;
using track.domain.Entities;

namespace track.application.Interfaces
{
	/// <summary>
	/// Device Repository Interface
	/// </summary>
	public interface IDeviceRepository
	{
		/// <summary>
		/// Get dispositivos aos quais o utilizador está associado
		/// </summary>
		/// <param name="idUsers"></param>
		/// <returns></returns>
		List<DeviceDto> GetDeviceListDtoByUser(Guid idUsers);
		/// <summary>
		/// Get dispositivos aos quais o utilizador está associado
		/// </summary>
		/// <param name="idUsers"></param>
		/// <param name="isAdmin"></param>
		/// <returns></returns>
		List<DeviceDto> GetDeviceListDtoByUser(Guid idUsers, bool isAdmin);
		/// <summary>
		/// Obter capturas de equipamentos
		/// </summary>
		/// <param name="idDeviceList"></param>
		/// <param name="startDate"></param>
		/// <param name="endDate"></param>
		/// <returns></returns>
		List<CommandsDeviceDto> GetCommandsDeviceListDtoByDevice(List<Guid> idDeviceList, DateTime startDate, DateTime endDate);
		/// <summary>
		/// Obter capturas de equipamentos
		/// </summary>
		/// <param name="idDevice"></param>
		/// <param name="all"></param>
		/// <returns></returns>
		List<CommandsDeviceDto> GetCommandsDeviceDtoByDevice(Guid idDevice, bool all);
	}
}
