/*
 * An exception row for an employee and a movement, with its type, priority and flags, keyed by
 * IdExceptions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.domain.Entities
{
    public class ExceptionDto
    {
        [Key]
        public Guid IdExceptions { get; set; }
        public string Comments { get; set; }
        public DateTime Date { get; set; }
        /// <summary>
        /// Day, Month and Year are separate ints; nothing here keeps them in step with Date.
        /// </summary>
        public int Day { get; set; }
        public Guid ExceptionType { get; set; }
        public Guid IdEmployee { get; set; }
        public Guid IdMoviment { get; set; }
        public bool Ignored { get; set; }
        public int Month { get; set; }
        public int Priority { get; set; }
        public bool Trated { get; set; }
        public int Year { get; set; }
    }
}
