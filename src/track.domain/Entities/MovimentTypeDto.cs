using System;
using System.Collections.Generic;

namespace track.domain.Entities
{
    public class MovimentTypeDto
    {
        public Guid IdMovimentsType { get; set; }
        public string Name { get; set; }
    }
}
