/*
 * An element keyed by IdSsElement tying a schedule to a schedule sequence, with an int Number.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.domain.Entities
{
    public class SsElementDto
    {
        [Key]
        public Guid IdSsElement { get; set; }
        public Guid IdSchedule { get; set; }
        public Guid IdScheduleSequence { get; set; }
        public int Number { get; set; }
    }
}
