/*
 * An employee's exam date and its expiration date, both required DateTime values.
 */
using System;
using System.Collections.Generic;

namespace track.domain.Entities
{
    public class AptitudeExamEmployeeDto
    {
        public DateTime ExameDate { get; set; }
        public DateTime ExpirationDate { get; set; }
        public Guid IdEmployees { get; set; }
    }
}
