/*
 * Production by an employee on a task between StartDate and EndDate, keyed by
 * IdTaskManagementProduction, with minutes, package hours and a package-hours flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.domain.Entities
{
    public class TaskManagementProductionDto
    {
        [Key]
        public Guid IdTaskManagementProduction { get; set; }
        /// <summary>
        /// Average and IndexProduction are nullable floats, so null and 0 stay distinct.
        /// </summary>
        public float? Average { get; set; }
        public bool CountToPackageHours { get; set; }
        public DateTime? DeletedAt { get; set; }
        public DateTime EndDate { get; set; }
        public Guid IdEmployees { get; set; }
        public Guid IdTaskManagement { get; set; }
        public float? IndexProduction { get; set; }
        public int NumberMinutes { get; set; }
        public float PackageHours { get; set; }
        public DateTime StartDate { get; set; }
    }
}
