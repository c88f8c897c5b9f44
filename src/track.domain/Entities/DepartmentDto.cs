/*
 * A department keyed by IdDepartment, with a code and name. IdFather is a non-nullable Guid, so an
 * unset parent reads Guid.Empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.domain.Entities
{
    public class DepartmentDto
    {
        [Key]
        public Guid IdDepartment { get; set; }
        public string Code { get; set; }
        public Guid IdFather { get; set; }
        public string Name { get; set; }
    }
}
