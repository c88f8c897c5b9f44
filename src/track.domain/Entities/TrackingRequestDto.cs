/*
 * A tracking request keyed by IdTrackingRequests, with requester, the employee who made it, a
 * general id, a type, and approval and deletion details.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.domain.Entities
{
    public class TrackingRequestDto
    {
        [Key]
        public Guid IdTrackingRequests { get; set; }
        public string ApprovedRejected { get; set; }
        /// <summary>
        /// These dates are not nullable, so unset they hold DateTime.MinValue; the matching
        /// employee ids are strings, not Guids.
        /// </summary>
        public DateTime DateApprovedRejected { get; set; }
        public DateTime DateDeleted { get; set; }
        public DateTime DateRequest { get; set; }
        public string Deleted { get; set; }
        public string IdEmployeesApprovedRejected { get; set; }
        public string IdEmployeesDeleted { get; set; }
        public Guid IdEmployeesRequest { get; set; }
        public Guid IdEmployeesWhoMadeTheRequest { get; set; }
        public Guid IdGeneral { get; set; }
        public string TypeOfTracking { get; set; }
    }
}
