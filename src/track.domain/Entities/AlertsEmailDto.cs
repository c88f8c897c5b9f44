using System;
using System.Collections.Generic;

namespace track.domain.Entities
{
    public class AlertsEmailDto
    {
        public string AttachPath { get; set; }
        public string BodyToSend { get; set; }
        public DateTime? CreatedAt { get; set; }
        public DateTime? DateSend { get; set; }
        public string EmailsToSend { get; set; }
        public Guid IdEmployeesAlerts { get; set; }
        public string SubjecToSend { get; set; }
    }
}
