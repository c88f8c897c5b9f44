/*
 * Holds one row of the employee personal-data report. Every personal column, birth date included,
 * is held as a string.
 */
using System;

namespace track.application.ReportViewModel
{
   public  class EmployeeReportViewModel
    {
        public System.Guid IdEmployee { get; set; }
        public int Number { get; set; }
        public String Name { get; set; } = String.Empty;
        public String Department { get; set; } = String.Empty;
        public String RhEmployeeNumber { get; set; } = String.Empty; 
        /// <summary>
        /// A string here, unlike the DateTime used by the birthdays report, so it is shown as given
        /// without date parsing.
        /// </summary>
        public String DateBirth { get; set; } = String.Empty;
        public String IdentityTicket { get; set; } = String.Empty;
        public String FiscalNumber { get; set; } = String.Empty;
        public String SocialSecurity { get; set; } = String.Empty;
        public String PersonalHousePhone { get; set; } = String.Empty;

        public EmployeeReportViewModel()
        {
        }
    }
}
