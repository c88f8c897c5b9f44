/*
 * A statistics row for one Date: connected devices and employee groups such as in, late, on break,
 * on vacation and absent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.domain.Entities
{
    public class StatisticDto
    {
        // The row's key: addStatisticsToDB updates the day's row it reads back
        [Key]
        public Guid IdStatistics { get; set; }
        /// <summary>
        /// Every field after Date is a string, so whatever counts or lists are kept here are text
        /// that readers must parse.
        /// </summary>
        public string ConnectedDevices { get; set; }
        public DateTime Date { get; set; }
        public string EmployeesAbsences { get; set; }
        public string EmployeesExtraHours { get; set; }
        public string EmployeesFault { get; set; }
        public string EmployeesIn { get; set; }
        public string EmployeesLate { get; set; }
        public string EmployeesLateOut { get; set; }
        public string EmployeesOnBreak { get; set; }
        public string EmployeesOthers { get; set; }
        public string EmployeesVacation { get; set; }
    }
}
