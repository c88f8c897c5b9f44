/*
 * Holds one vacation enhancement rule: an active flag, a decimal absence limit and a number of
 * days to add.
 */
using System;
using System.Collections.Generic;

namespace track.domain.Entities
{
    public class VacationEnhancementRuleDto
    {
        public bool IsActive { get; set; }
        public decimal MaxAbsences { get; set; }
        public float NumberDaysToAdd { get; set; }
    }
}
