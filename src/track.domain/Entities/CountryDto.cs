/*
 * A country lookup entry keyed by IdCountry, with a name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.domain.Entities
{
    public class CountryDto
    {
        [Key]
        public Guid IdCountry { get; set; }
        public string Name { get; set; }
    }
}
