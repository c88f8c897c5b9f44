/*
 * Summarises one employee's vacation days for one year: Total, Used and Older as floats, whether
 * Older is approved, whether the row was classified by hand, and notes. Rows are keyed by
 * IdVacationsResume and linked to the employee by IdEmployee.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.domain.Entities
{
    public class VacationResumeDto
    {
        [Key]
        public Guid IdVacationsResume { get; set; }
        public Guid IdEmployee { get; set; }
        [Newtonsoft.Json.JsonIgnore] // not a column: set only on rows made in memory
        public bool IsNew { get; set; }
        public bool ManualyClassified { get; set; }
        public string Notes { get; set; }
        public float Older { get; set; }
        public bool OlderApproved { get; set; }
        public float Total { get; set; }
        public float Used { get; set; }
        public int Year { get; set; }
    }
}
