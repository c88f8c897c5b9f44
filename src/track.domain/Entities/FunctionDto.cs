/*
 * A named function row keyed by IdFunctions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.domain.Entities
{
    public class FunctionDto
    {
        [Key]
        public Guid IdFunctions { get; set; }
        public string Name { get; set; }
    }
}
