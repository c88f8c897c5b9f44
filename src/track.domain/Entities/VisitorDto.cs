using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.domain.Entities
{
    public class VisitorDto
    {
        [Key]
        public Guid IdVisitors { get; set; }
        public char CellphoneDecrypt { get; set; }
        public char EmailDecrypt { get; set; }
        public string Name { get; set; }
        public string Number { get; set; }
        public char PhoneDecrypt { get; set; }
    }
}
