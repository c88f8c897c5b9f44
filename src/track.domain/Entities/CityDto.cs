/*
 * A city lookup entry keyed by IdCity, with a name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.domain.Entities
{
    public class CityDto
    {
        [Key]
        public Guid IdCity { get; set; }
        public string Name { get; set; }
    }
}
