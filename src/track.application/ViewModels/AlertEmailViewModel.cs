/*
 * Flat holder for one alert email to an employee: recipients, subject, body, attachment path and
 * send date, alongside the related alert identifiers.
 */
using System;
using track.application.Interfaces;

namespace track.application.ViewModels
{
    public class AlertEmailViewModel : IHasEmployeeDisplayInfo
    {
        /// <summary>
        /// EmployeeInfoMerger matches on IdEmployee to fill Number, Name, PhotoUrl and
        /// DepartmentName. The other fields keep whatever the caller sets.
        /// </summary>
        public Guid IdEmployee { get; set; }
        public int Number { get; set; }
        public Guid IdAlertsEmail { get; set; }
        public Guid IdEmployeesAlerts { get; set; }
        public Guid IdAlerts { get; set; }
        public DateTime DateSend { get; set; }
        public string Name { get; set; } = string.Empty;
        public string PhotoUrl { get; set; } = string.Empty;
        public string DepartmentName { get; set; } = string.Empty;
        public string EmailsToSend { get; set; } = string.Empty;
        public string SubjecToSend { get; set; } = string.Empty;
        public string BodyToSend { get; set; } = string.Empty;
        public string AttachPath { get; set; } = string.Empty;
    }
}
