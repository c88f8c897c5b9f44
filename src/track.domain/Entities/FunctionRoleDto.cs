/*
 * Pairs one function id with one role id.
 */
using System;
using System.Collections.Generic;

namespace track.domain.Entities
{
    public class FunctionRoleDto
    {
        public Guid IdFunctions { get; set; }
        public Guid IdRoles { get; set; }
    }
}
