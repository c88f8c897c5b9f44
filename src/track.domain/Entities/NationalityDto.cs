/*
 * A nationality name keyed by IdNationality.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.domain.Entities
{
    public class NationalityDto
    {
        [Key]
        public Guid IdNationality { get; set; }
        public string Name { get; set; }
    }
}
