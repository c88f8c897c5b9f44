/*
 * A profile keyed by IdProfile with code, name, description, work type and flags for enabled state
 * and availability to all departments.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.domain.Entities
{
    public class ProfileDto
    {
        [Key]
        public Guid IdProfile { get; set; }
        public bool AvailableToAllDepartments { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public bool Enabled { get; set; }
        public string Name { get; set; }
        public string WorkType { get; set; }
    }
}
