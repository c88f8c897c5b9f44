/*
 * A message from an employee to a superior, with its occurrence date and a type held as text.
 */
using System;
using System.Collections.Generic;

namespace track.domain.Entities
{
    public class MailBoxDto
    {
        public Guid IdEmployees { get; set; }
        public Guid IdEmployeesSuperior { get; set; }
        public string Message { get; set; }
        public DateTime OccurrenceDate { get; set; }
        public string TypeMailBox { get; set; }
    }
}
