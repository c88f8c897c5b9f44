using System;
using System.Collections.Generic;

namespace track.domain.Entities
{
    public class ApprovalDto
    {
        public bool Approved { get; set; }
        public string IdEmployeesWhoApproved { get; set; }
        public Guid IdGeneral { get; set; }
        public int LevelOfApproval { get; set; }
        public int NumberOfApprovals { get; set; }
        public string TypeOfApproval { get; set; }
    }
}
