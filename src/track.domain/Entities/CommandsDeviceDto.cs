/*
 * One command for a device, with a description, a command-type id and the id of the linked user.
 */
using System;
using System.Collections.Generic;

namespace track.domain.Entities
{
    public class CommandsDeviceDto
    {
        public string Command { get; set; }
        public string Description { get; set; }
        public Guid IdCommandsDevicesType { get; set; }
        public Guid IdDevices { get; set; }
        public Guid IdUsers { get; set; }
    }
}
