/*
 * An academic degree lookup entry keyed by IdAcademicDegree, with a name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.domain.Entities
{
    public class AcademicDegreeDto
    {
        [Key]
        public Guid IdAcademicDegree { get; set; }
        public string Name { get; set; }
    }
}
