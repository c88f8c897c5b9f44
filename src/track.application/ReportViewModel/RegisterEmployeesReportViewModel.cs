/*
 * Holds one row of the registration report, with one bool flag per enrollment column for the
 * employee.
 */
using System;

namespace track.application.ReportViewModel
{
    public class RegisterEmployeesReportViewModel
    {
        public System.Guid IdEmployee { get; set; }
        public int Number { get; set; }
        public String Name { get; set; } = String.Empty;
        public String NameDepartment { get; set; } = String.Empty;
        public String RhEmployeeNumber { get; set; } = String.Empty;
        /// <summary>
        /// Every flag defaults to false, so a column is shown as unset unless it is explicitly set
        /// to true.
        /// </summary>
        public bool Password { get; set; }
        public bool Card { get; set; }
        public bool FingerPrint { get; set; }
        public bool Face { get; set; }
        public bool FaceVisibleLight { get; set; }
        public bool BioPhoto { get; set; }
        public bool Palm { get; set; }

        public RegisterEmployeesReportViewModel()
        {
        }
    }
}
