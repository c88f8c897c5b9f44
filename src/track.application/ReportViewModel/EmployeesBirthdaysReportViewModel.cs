/*
 * Holds one row of the birthdays report; note that the class is named BirthdaysReportViewModel.
 */
using System;

namespace track.application.ReportViewModel
{
    public class BirthdaysReportViewModel
    {
        public System.Guid IdEmployee { get; set; }
        public int Number { get; set; }
        public String Name { get; set; } = String.Empty;
        public String DepName { get; set; } = String.Empty;
        public String RhEmployeeNumber { get; set; } = String.Empty;
        /// <summary>
        /// A real DateTime with no initializer, so an unset value is default(DateTime).
        /// </summary>
        public DateTime DateBirth { get; set; }

        public BirthdaysReportViewModel()
        {
        }
    }
}
