/*
 * Pairs a reason id with a number of minutes.
 */
using System;
using System.Collections.Generic;

namespace track.domain.Entities
{
    public class HourPackageReasonConfigurationDto
    {
        public Guid IdReasons { get; set; }
        public int NumberMinutes { get; set; }
    }
}
