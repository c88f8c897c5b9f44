/*
 * Pairs one reason id with one contingent id.
 */
using System;
using System.Collections.Generic;

namespace track.domain.Entities
{
    public class ReasonContingentDto
    {
        public Guid IdContingent { get; set; }
        public Guid IdReasons { get; set; }
    }
}
