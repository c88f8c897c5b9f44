/*
 * Holds one row of the full employee detail report: company contact data, personal data, identity
 * documents, enrollment data and emergency contacts. Dates are DateTime values defaulting to
 * MinValue, and the other fields are plain strings or ints, so nothing is decrypted here.
 */
using System;

namespace track.application.ReportViewModel
{
    public class EmployeesDetailReportViewModel
    {
        public System.Guid IdEmployee { get; set; }
        public int Number { get; set; }
        public String Name { get; set; } = String.Empty;
        public String Department { get; set; } = String.Empty;
        public String RhEmployeeNumber { get; set; } = String.Empty;
        /// <summary>
        /// Defaults to DateTime.MinValue, so an employee without a join date shows that value and
        /// not null.
        /// </summary>
        public DateTime JoinDate { get; set; } = DateTime.MinValue;
        /// <summary>
        /// Stored as given rather than computed from JoinDate; Age is likewise set separately from
        /// DateBirth.
        /// </summary>
        public int CompanyWorkYears { get; set; }
        public String CompanyEmail { get; set; } = String.Empty;
        public String CompanyPhone { get; set; } = String.Empty;
        public String CompanyMobilePhone { get; set; } = String.Empty;
        /// <summary>
        /// Only the account's enabled state is kept here as a bool.
        /// </summary>
        public bool Enable { get; set; }
        public String Gender { get; set; } = String.Empty;
        public DateTime DateBirth { get; set; } = DateTime.MinValue;
        public int Age { get; set; }
        public String NationalityName { get; set; } = String.Empty;
        public String Address { get; set; } = String.Empty;
        public String PostalCode { get; set; } = String.Empty;
        public String CityName { get; set; } = String.Empty;
        public String CountryName { get; set; } = String.Empty;
        public String PersonalHousePhone { get; set; } = String.Empty;
        public String PersonalMobilePhone { get; set; } = String.Empty;
        public String PersonalEmail { get; set; } = String.Empty;
        public String FiscalNumber { get; set; } = String.Empty;
        public String IdentityTicket { get; set; } = String.Empty;
        public DateTime IdentityTicketDate { get; set; } = DateTime.MinValue;
        public String IdentityTicketCityName { get; set; } = String.Empty;
        public String PassportNumber { get; set; } = String.Empty;
        public String PassportCountryName { get; set; } = String.Empty;
        /// <summary>
        /// Password, RfidCard and FingerPrint are strings here, whereas the registration report
        /// uses bools of the same names to flag presence.
        /// </summary>
        public String Password { get; set; } = String.Empty;
        public String RfidCard { get; set; } = String.Empty;
        public String FingerPrint { get; set; } = String.Empty;
        public String BloodType { get; set; } = String.Empty;
        /// <summary>
        /// Two fixed name/phone pairs; a third emergency contact has no slot.
        /// </summary>
        public String EmergencyName1 { get; set; } = String.Empty;
        public String EmergencyPhone1 { get; set; } = String.Empty;
        public String EmergencyName2 { get; set; } = String.Empty;
        public String EmergencyPhone2 { get; set; } = String.Empty;
        public String Notes { get; set; } = String.Empty;

        public EmployeesDetailReportViewModel()
        {
        }
    }
}
