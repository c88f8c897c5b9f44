/*
 * Each device query here, including both overloads of GetDeviceListDtoByUser, throws
 * NotSupportedException naming the method. The arguments make no difference, and no list is
 * returned, not even an empty one. The constructor only stores the logic context in _logic.
 */
using System;
using System.Collections.Generic;
using track.application.Interfaces;
using track.domain.Entities;

namespace track.infrastructure.Repositories
{
    /// <summary>
    /// Device queries; no code calls them yet.
    /// </summary>
    public class DeviceRepository : IDeviceRepository
    {
        private readonly ILogicContext _logic;

        public DeviceRepository(ILogicContext logic)
        {
            _logic = logic;
        }

        public List<DeviceDto> GetDeviceListDtoByUser(Guid idUsers)
            => throw new NotSupportedException("GetDeviceListDtoByUser is not used by the program");

        public List<DeviceDto> GetDeviceListDtoByUser(Guid idUsers, bool isAdmin)
            => throw new NotSupportedException("GetDeviceListDtoByUser is not used by the program");

        public List<CommandsDeviceDto> GetCommandsDeviceListDtoByDevice(List<Guid> idDeviceList, DateTime startDate, DateTime endDate)
            => throw new NotSupportedException("GetCommandsDeviceListDtoByDevice is not used by the program");

        public List<CommandsDeviceDto> GetCommandsDeviceDtoByDevice(Guid idDevice, bool all)
            => throw new NotSupportedException("GetCommandsDeviceDtoByDevice is not used by the program");
    }
}
