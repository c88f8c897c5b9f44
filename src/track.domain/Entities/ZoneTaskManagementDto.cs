/*
 * Carries only the id of a task-management entry.
 */
using System;
using System.Collections.Generic;

namespace track.domain.Entities
{
    public class ZoneTaskManagementDto
    {
        public Guid IdTaskManagement { get; set; }
    }
}
