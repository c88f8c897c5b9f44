/*
 * Describes one zone, keyed by IdZones: its name and a StartHour and EndHour held as DateTime
 * values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.domain.Entities
{
    public class ZoneDto
    {
        [Key]
        public Guid IdZones { get; set; }
        public DateTime EndHour { get; set; }
        public string Name { get; set; }
        public DateTime StartHour { get; set; }
    }
}
