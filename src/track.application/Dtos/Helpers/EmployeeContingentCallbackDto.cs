/*
 * Plain data holder pairing a contingent Guid with a start and an end DateTime; it has no logic or
 * checks.
 */
using System;

namespace track.application.Dtos.Helpers
{
    public class EmployeeContingentCallbackDto
    {
        public Guid ContingentId { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }
    }
}
