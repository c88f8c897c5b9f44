/*
 * Carries one visitor, keyed by IdVisitors: name, number, and the cellphone, email and phone as
 * strings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.domain.Entities
{
    public class VisitorDto
    {
        [Key]
        public Guid IdVisitors { get; set; }
        public string CellphoneDecrypt { get; set; }
        public string EmailDecrypt { get; set; }
        public string Name { get; set; }
        public string Number { get; set; }
        public string PhoneDecrypt { get; set; }
    }
}
