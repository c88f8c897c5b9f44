/*
 * One email tied to an employee alert: the recipients in one string, a subject, a body and an
 * attachment path. CreatedAt and DateSend are nullable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.domain.Entities
{
    public class AlertsEmailDto
    {
        [Key]
        public Guid IdAlertsEmail { get; set; }
        public string AttachPath { get; set; }
        public string BodyToSend { get; set; }
        public DateTime? CreatedAt { get; set; }
        public DateTime? DateSend { get; set; }
        public string EmailsToSend { get; set; }
        public Guid IdEmployeesAlerts { get; set; }
        public string SubjecToSend { get; set; }
    }
}
