/*
 * Links a schedule to a scale service, keyed by IdScalesServicesSchedules, with per-day values and
 * counts all held as strings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.domain.Entities
{
    public class ScaleServiceScheduleDto
    {
        [Key]
        public Guid IdScalesServicesSchedules { get; set; }
        public string AFer { get; set; }
        public string Dom { get; set; }
        public string Fer { get; set; }
        public Guid IdSchedules { get; set; }
        /// <summary>
        /// Id_ScalesServices is a string while IdSchedules is a Guid; NumberOfEmpl and
        /// NumberOfHoursCompensation are strings too, so none is held to a number here.
        /// </summary>
        public string Id_ScalesServices { get; set; }
        public string NumberOfEmpl { get; set; }
        public string NumberOfHoursCompensation { get; set; }
        public string Qua { get; set; }
        public string Qui { get; set; }
        public string Sab { get; set; }
        public string Seg { get; set; }
        public string Sex { get; set; }
        public string Ter { get; set; }
        public string VFer { get; set; }
    }
}
