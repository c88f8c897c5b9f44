/*
 * Pairs one employee id with one RFID card id.
 */
using System;
using System.Collections.Generic;

namespace track.domain.Entities
{
    public class EmployeeRfidCardDto
    {
        public Guid IdEmployees { get; set; }
        public Guid IdRfidCards { get; set; }
    }
}
