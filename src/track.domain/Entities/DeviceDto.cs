/*
 * A device keyed by IdDevices. It has a code, name, type id, enabled flag, time and access flags,
 * and two cost center ids.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.domain.Entities
{
    public class DeviceDto
    {
        [Key]
        public Guid IdDevices { get; set; }
        public bool AllMovsTimeAndAccess { get; set; }
        public string Code { get; set; }
        public bool Enable { get; set; }
        public Guid IdCostCenter { get; set; }
        public Guid IdCostCenterAffectation { get; set; }
        public bool IsAccessDevice { get; set; }
        public bool IsTimeDevice { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Number is nullable, so a device may have no number at all, which is distinct from 0.
        /// </summary>
        public int? Number { get; set; }
        public Guid Type { get; set; }
    }
}
