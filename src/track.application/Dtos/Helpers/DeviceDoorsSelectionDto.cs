/*
 * Pairs a device id, empty by default, with a door number.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace track.application.Dtos.Helpers
{
    public sealed class DeviceDoorsSelectionDto
    {
        public Guid IdDevices { get; set; } = Guid.Empty;
        public int DoorsInbio { get; set; }
    }
}
