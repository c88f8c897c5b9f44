/*
 * A cost center keyed by IdCostCenter, with a code and name. IdParent is a non-nullable Guid, so
 * an unset parent reads Guid.Empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.domain.Entities
{
    public class CostCenterDto
    {
        [Key]
        public Guid IdCostCenter { get; set; }
        public string Code { get; set; }
        public Guid IdParent { get; set; }
        public string Name { get; set; }
    }
}
