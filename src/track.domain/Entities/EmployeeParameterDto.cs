using System;
using System.Collections.Generic;

namespace track.domain.Entities
{
    public class EmployeeParameterDto
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
