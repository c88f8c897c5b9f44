/*
 * Flat row for approving the drive-hour flag of one employee on one date, with display fields
 * filled through IdEmployee by EmployeeInfoMerger.
 */
using System;
using track.application.Interfaces;

namespace track.application.ViewModels
{
    public class ApproveDriveHourViewModel : IHasEmployeeDisplayInfo
    {
        public Guid IdEmployee { get; set; }
        public int Number { get; set; }
        /// <summary>
        /// Held as a string here, not as a Guid.
        /// </summary>
        public string IdWorkResume { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string PhotoUrl { get; set; } = string.Empty;
        public string DepartmentName { get; set; } = string.Empty;
        public DateTime Date { get; set; }
        public bool DriveHour { get; set; }
    }
}
