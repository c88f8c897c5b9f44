/*
 * Carries one vacation of an employee: its start and end dates, a day count, two type ids,
 * observations, a processing date and two approval flags, keyed by IdVacations.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.domain.Entities
{
    public class VacationDto
    {
        [Key]
        public Guid IdVacations { get; set; }
        public bool Approved { get; set; }
        public bool ApprovedBySuperior { get; set; }
        public DateTime DateOfProccess { get; set; }
        public DateTime EndDate { get; set; }
        public Guid IdEmployees { get; set; }
        public Guid IdVacationsType { get; set; }
        [Newtonsoft.Json.JsonIgnore] // not a column: set only on rows made in memory
        public bool IsNew { get; set; }
        /// <summary>
        /// A float, so fractional counts such as 0.5 fit.
        /// </summary>
        public float NumberDays { get; set; }
        public string Observations { get; set; }
        public DateTime StartDate { get; set; }
        public Guid TypeVacation { get; set; }
    }
}
