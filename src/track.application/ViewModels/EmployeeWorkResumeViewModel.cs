/*
 * Flat per-employee summary row whose hour values are already formatted strings, with the two
 * closed flags as booleans. EmployeeInfoMerger fills the display fields.
 */
using System;
using track.application.Interfaces;

namespace track.application.ViewModels
{
    public class EmployeeWorkResumeViewModel : IHasEmployeeDisplayInfo
    {
        public Guid IdEmployee { get; set; }
        public int Number { get; set; }
        public string Name { get; set; } = string.Empty;
        public string PhotoUrl { get; set; } = string.Empty;
        public string DepartmentName { get; set; } = string.Empty;
        /// <summary>
        /// Callers format the hour text before assigning it; nothing here parses or checks it.
        /// </summary>
        public string MinWorkHours { get; set; } = string.Empty;
        public string EfectiveWorkHours { get; set; } = string.Empty;
        public string ExtraHours { get; set; } = string.Empty;
        public string BalanceHours { get; set; } = string.Empty;
        public bool Closed { get; set; }
        public bool ClosedToEmployees { get; set; }
    }
}
