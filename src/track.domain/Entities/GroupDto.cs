/*
 * A group with a code and a name, keyed by IdGroups.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.domain.Entities
{
    public class GroupDto
    {
        [Key]
        public Guid IdGroups { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
    }
}
