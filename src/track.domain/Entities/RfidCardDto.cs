/*
 * An RFID card keyed by IdRfidCards, with its number as text, a custom int id and an active flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.domain.Entities
{
    public class RfidCardDto
    {
        [Key]
        public Guid IdRfidCards { get; set; }
        public bool Active { get; set; }
        public int CustomID { get; set; }
        public string Number { get; set; }
    }
}
