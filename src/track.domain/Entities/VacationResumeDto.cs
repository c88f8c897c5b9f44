using System;
using System.Collections.Generic;

namespace track.domain.Entities
{
    public class VacationResumeDto
    {
        public Guid IdEmployee { get; set; }
        public Guid IdVacationsResume { get; set; }
        public bool IsNew { get; set; }
        public bool ManualyClassified { get; set; }
        public string Notes { get; set; }
        public float Older { get; set; }
        public bool OlderApproved { get; set; }
        public double Total { get; set; }
        public double Used { get; set; }
        public int Year { get; set; }
    }
}
