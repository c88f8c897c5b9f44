/*
 * A movement type name keyed by IdMovimentsType.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.domain.Entities
{
    public class MovimentTypeDto
    {
        [Key]
        public Guid IdMovimentsType { get; set; }
        public string Name { get; set; }
    }
}
