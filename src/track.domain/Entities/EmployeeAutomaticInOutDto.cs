/*
 * Per-employee settings valid from BeginDate to EndDate for adding movements: the movement type,
 * whether to add entry/exit and break movements, and whether to add them only when movements
 * already exist. It also holds the repeat days and time, a random time, an int AccordingToSchedule
 * and the LastRun time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.domain.Entities
{
    public class EmployeeAutomaticInOutDto
    {
        [Key]
        public Guid IdEmployeesAutomaticInOut { get; set; }
        public int AccordingToSchedule { get; set; }
        public bool AddBreakMovements { get; set; }
        public bool AddEntryExitMovements { get; set; }
        public DateTime BeginDate { get; set; }
        public string DaysToRepeat { get; set; }
        public DateTime EndDate { get; set; }
        public Guid IdEmployee { get; set; }
        public DateTime LastRun { get; set; }
        public Guid MovimentType { get; set; }
        public bool OnlyAddIfHaveMovements { get; set; }
        public DateTime RandomTime { get; set; }
        public string Time { get; set; }
    }
}
