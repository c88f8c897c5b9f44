/*
 * A name and string value pair mapped by [Table] to the Parameters table.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace track.domain.Entities
{
    [Table("Parameters")]
    public class ParameterDto
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
