/*
 * Holds one row of the employee movements report: who, which movement type, when, why and on which
 * device.
 */
using System;

namespace track.application.ReportViewModel
{
    public class EmployeeMovimentsReportViewModel
    {
        public System.Guid IdEmployee { get; set; }
        public int Number { get; set; }
        public String Name { get; set; } = String.Empty;
        public String DepName { get; set; } = String.Empty;
        public String RhEmployeeNumber { get; set; } = String.Empty;
        /// <summary>
        /// MtName holds a name string shown alongside the movement date.
        /// </summary>
        public String MtName { get; set; } = String.Empty;
        /// <summary>
        /// Has no initializer, so an unset row carries default(DateTime).
        /// </summary>
        public DateTime Date { get; set; }
        public String Justification { get; set; } = String.Empty;
        public String DeviceName { get; set; } = String.Empty;

        public EmployeeMovimentsReportViewModel()
        {
        }
    }
}
