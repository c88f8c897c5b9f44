/*
 * A career function lookup entry keyed by IdCareerFunction, with a name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.domain.Entities
{
    public class CareerFunctionDto
    {
        [Key]
        public Guid IdCareerFunction { get; set; }
        public string Name { get; set; }
    }
}
