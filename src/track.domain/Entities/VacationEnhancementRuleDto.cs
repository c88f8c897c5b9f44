using System;
using System.Collections.Generic;

namespace track.domain.Entities
{
    public class VacationEnhancementRuleDto
    {
        public bool IsActive { get; set; }
        public string MaxAbsences { get; set; }
    }
}
