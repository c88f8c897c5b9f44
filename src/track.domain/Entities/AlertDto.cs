/*
 * An alert definition of a given alert type. It says which recipients get the alert by email or
 * SMS (employees, the superior, or specific addresses and numbers), holds separate subject and
 * body templates for employees and for superiors, and sets whether emails are merged into one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.domain.Entities
{
    public class AlertDto
    {
        [Key]
        public Guid IdAlerts { get; set; }
        public Guid IdAlertsType { get; set; }
        public string EmployeesBodyTemplate { get; set; }
        public string EmployeesSubjectTemplate { get; set; }
        public bool MergeEmailsIntoOne { get; set; }
        public bool SendToEmployees { get; set; }
        public bool SendToEmployeesSMS { get; set; }
        public string SendToSpecificEmail { get; set; }
        public string SendToSpecificSMS { get; set; }
        public bool SendToSuperior { get; set; }
        public bool SendToSuperiorSMS { get; set; }
        public string SuperiorBodyTemplate { get; set; }
        public string SuperiorSubjectTemplate { get; set; }
    }
}
