/*
 * Names one work-information entry, keyed by IdWorkInformation; WorkResumeDto refers to it through
 * its own IdWorkInformation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.domain.Entities
{
    public class WorkInformationDto
    {
        [Key]
        public Guid IdWorkInformation { get; set; }
        public string Name { get; set; }
    }
}
