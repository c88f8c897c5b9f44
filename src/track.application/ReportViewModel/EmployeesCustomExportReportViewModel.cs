/*
 * Holds one row of the custom employee export, where the personal fields are stored encrypted. For
 * each encrypted field, a matching read-only ...Decrypt property runs CryptorEngine.Decrypt on it.
 * For dates, it then converts the decrypted text through Conversions.GetDateTime. Fields without a
 * Decrypt partner, such as ContractName, ContractDate, Category and Training, are read as stored.
 */
using System;
using track.domain.Helpers;

namespace track.application.ReportViewModel
{
    public class EmployeesCustomExportReportViewModel
    {
        public System.Guid IdEmployee { get; set; }
        public int Number { get; set; }
        public String Name { get; set; } = String.Empty;
        public String Gender { get; set; } = String.Empty;
        public String MaritalStatus { get; set; } = String.Empty;
        /// <summary>
        /// Stores the encrypted form. Read DateBirthDecrypt to get a usable date.
        /// </summary>
        public String DateBirth { get; set; } = String.Empty;
        /// <summary>
        /// Expression-bodied, so the decryption and conversion run again on every read. Nothing is
        /// cached, which matters when a large export reads it repeatedly.
        /// </summary>
        public DateTime DateBirthDecrypt => Conversions.GetDateTime(CryptorEngine.Decrypt(DateBirth), false);
        /// <summary>
        /// Age and YearsService are set independently. They are not derived from the decrypted
        /// birth or join dates.
        /// </summary>
        public int Age { get; set; }
        public String JoinDate { get; set; } = String.Empty;
        public String RhEmployeeNumber { get; set; } = String.Empty;
        public String Department { get; set; } = String.Empty;
        public DateTime JoinDateDecrypt => Conversions.GetDateTime(CryptorEngine.Decrypt(JoinDate), false);
        public int YearsService { get; set; }
        public String IdentityTicket { get; set; } = String.Empty;
        /// <summary>
        /// Returns decrypted text with no date conversion, like the other non-date partners.
        /// </summary>
        public String IdentityTicketDecrypt => CryptorEngine.Decrypt(IdentityTicket);
        public String IdentityTicketDate { get; set; } = String.Empty;
        public DateTime IdentityTicketDateDecrypt => Conversions.GetDateTime(CryptorEngine.Decrypt(IdentityTicketDate), false);
        public String FiscalNumber { get; set; } = String.Empty;
        public String FiscalNumberDecrypt => CryptorEngine.Decrypt(FiscalNumber);
        public String SocialSecurity { get; set; } = String.Empty;
        public String SocialSecurityDecrypt => CryptorEngine.Decrypt(SocialSecurity);
        public String AcademicDegreeName { get; set; } = String.Empty;
        public String NationalityName { get; set; } = String.Empty;
        public String Address { get; set; } = String.Empty;
        public String AddressDecrypt => CryptorEngine.Decrypt(Address);
        public String PostalCode { get; set; } = String.Empty;
        public String PostalCodeDecrypt => CryptorEngine.Decrypt(PostalCode);
        public String CityName { get; set; } = String.Empty;
        public String CompanyMobilePhone { get; set; } = String.Empty;
        public String CompanyMobilePhoneDecrypt => CryptorEngine.Decrypt(CompanyMobilePhone);
        public String CompanyEmail { get; set; } = String.Empty;
        public String CompanyEmailDecrypt => CryptorEngine.Decrypt(CompanyEmail);
        public String Training { get; set; } = String.Empty;
        /// <summary>
        /// Vacations, HoursPackage and Salary are plain doubles and are not encrypted.
        /// </summary>
        public double Vacations { get; set; }
        public double HoursPackage { get; set; }
        public double Salary { get; set; }
        public String ContractName { get; set; } = String.Empty;    
        public String ContractDate { get; set; } = String.Empty;
        public String Category { get; set; } = String.Empty;
        public String ExitDate { get; set; } = String.Empty;  
        /// <summary>
        /// ExitDate gets the same decrypt-then-convert treatment as the other date fields.
        /// </summary>
        public DateTime ExitDateDecrypt => Conversions.GetDateTime(CryptorEngine.Decrypt(ExitDate), false);
        public EmployeesCustomExportReportViewModel()
        {
        }
    }
}
