/*
 * One day's hour-package summary for an employee, keyed by IdHoursPackageResume, with calculated
 * and manual totals and approval, lock and employee-justification flags.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace track.domain.Entities
{
    public class HourPackageResumeDto
    {
        [Key]
        public Guid IdHoursPackageResume { get; set; }
        public bool Approved { get; set; }
        public DateTime Date { get; set; }
        public int Day { get; set; }
        public Guid IdEmployee { get; set; }
        public Guid IdTypeHourPackageReal { get; set; }
        // Not a column: a row made by the calculation and not yet added
        [JsonIgnore]
        public bool IsNew { get; set; }
        public bool JustificationByEmployee { get; set; }
        public bool Locked { get; set; }
        public bool Manual { get; set; }
        public int Month { get; set; }
        public string NotesByEmployee { get; set; }
        /// <summary>
        /// Total and TotalManual are separate floats and Manual is its own bool; nothing here ties
        /// the flag to which total applies.
        /// </summary>
        public float Total { get; set; }
        public float TotalManual { get; set; }
        public int Year { get; set; }
    }
}
