/*
 * Records one extra-hours entry of a day summary, linked to a WorkResumeDto by IdWorkResume. It
 * holds the ExtraStart, ExtraEnd and ExtraHours DateTime values, an approval flag and a nullable
 * deletion time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.domain.Entities
{
    public class WorkResumeExtraHourDto
    {
        [Key]
        public Guid IdWorkResumeExtraHours { get; set; }
        public DateTime? DeletedAt { get; set; }
        public DateTime ExtraEnd { get; set; }
        public DateTime ExtraHours { get; set; }
        public bool ExtraHoursApproved { get; set; }
        public DateTime ExtraStart { get; set; }
        public Guid IdWorkResume { get; set; }
    }
}
