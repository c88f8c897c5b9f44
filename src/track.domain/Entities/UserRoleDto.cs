/*
 * Pairs a user with a role by their two ids; it carries no Key attribute.
 */
using System;
using System.Collections.Generic;

namespace track.domain.Entities
{
    public class UserRoleDto
    {
        public Guid IdRoles { get; set; }
        public Guid IdUsers { get; set; }
    }
}
