/*
 * A contract lookup entry keyed by IdContract, with a name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.domain.Entities
{
    public class ContractDto
    {
        [Key]
        public Guid IdContract { get; set; }
        public string Name { get; set; }
    }
}
