/*
 * One schedule assignment for an employee on a date, keyed by Id, with creation and update times
 * and an IsManual flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.domain.Entities
{
    public class AiScheduleDto
    {
        [Key]
        public Guid Id { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime Date { get; set; }
        public Guid IdEmployee { get; set; }
        public Guid IdSchedule { get; set; }
        public bool IsManual { get; set; }
        public DateTime UpdatedAt { get; set; }
    }
}
