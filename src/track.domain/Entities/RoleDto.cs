/*
 * A role keyed by IdRoles with two bool flags, one of them IsAdmin.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.domain.Entities
{
    public class RoleDto
    {
        [Key]
        public Guid IdRoles { get; set; }
        public bool IsAdmin { get; set; }
        public bool OnlyIsDataBool { get; set; }
    }
}
