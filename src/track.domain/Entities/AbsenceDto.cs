/*
 * One absence record for an employee: a reason id, a date span, a day count with hour and minute
 * parts, approval flags, comments and justification text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.domain.Entities
{
    public class AbsenceDto
    {
        /// <summary>
        /// IdAbsences is the primary key of the absence row.
        /// </summary>
        [Key]
        public Guid IdAbsences { get; set; }
        public bool Approved { get; set; }
        public bool ApprovedBySuperior { get; set; }
        public string Comments { get; set; }
        public DateTime DateOfProccess { get; set; }
        /// <summary>
        /// StartDate and EndDate are non-nullable DateTime values, so every absence carries both
        /// ends, and an unassigned end reads DateTime.MinValue.
        /// </summary>
        public DateTime EndDate { get; set; }
        public int Hours { get; set; }
        public Guid IdEmployees { get; set; }
        [Newtonsoft.Json.JsonIgnore] // not a column: set only on rows made in memory
        public bool IsNew { get; set; }
        public string Justify { get; set; }
        public int Minutes { get; set; }
        public int NumberDays { get; set; }
        public Guid Reason { get; set; }
        public bool SetBySoftware { get; set; }
        public DateTime StartDate { get; set; }
    }
}
