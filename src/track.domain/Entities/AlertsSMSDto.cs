/*
 * One SMS tied to an employee alert: a number, the message text, and nullable created and sent
 * times.
 */
using System;
using System.Collections.Generic;

namespace track.domain.Entities
{
    public class AlertsSMSDto
    {
        public DateTime? CreatedAt { get; set; }
        public DateTime? DateSend { get; set; }
        public Guid IdEmployeesAlerts { get; set; }
        public string MessageToSend { get; set; }
        public string NumberToSend { get; set; }
    }
}
