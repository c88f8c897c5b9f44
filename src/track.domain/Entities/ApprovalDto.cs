using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.domain.Entities
{
    public class ApprovalDto
    {
        public bool Approved { get; set; }
        public string IdEmployeesWhoApproved { get; set; }
        [Key] // one approval row per request (absence, vacation...): Core reads it with Get(idGeneral)
        public Guid IdGeneral { get; set; }
        public int LevelOfApproval { get; set; }
        public int NumberOfApprovals { get; set; }
        public string TypeOfApproval { get; set; }
    }
}
