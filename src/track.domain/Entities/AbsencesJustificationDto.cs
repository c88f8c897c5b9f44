/*
 * Attaches a justification file to an absence and an employee by their ids, storing the file as
 * raw bytes plus its name.
 */
using System;
using System.Collections.Generic;

namespace track.domain.Entities
{
    public class AbsencesJustificationDto
    {
        public Guid IdAbsences { get; set; }
        public Guid IdEmployees { get; set; }
        public byte[] JustificationBytes { get; set; }
        public string JustificationName { get; set; }
    }
}
