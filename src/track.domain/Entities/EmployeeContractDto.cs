/*
 * An employee's contract starting at StartDate; this record has no end date field.
 */
using System;
using System.Collections.Generic;

namespace track.domain.Entities
{
    public class EmployeeContractDto
    {
        public Guid IdContract { get; set; }
        public Guid IdEmployee { get; set; }
        public DateTime StartDate { get; set; }
    }
}
