/*
 * The employee record, keyed by IdEmployees, with IdEmployee as an alias for the same value.
 * Besides name, numbers and department, it holds personal, company, emergency, identity and
 * passport fields whose names end in Decrypt. It also holds device, access, cost center, approval
 * and lunch-hour settings. Value-type fields, such as the Guid city and country ids and the
 * DateTime dates, cannot be null, so unset ones read Guid.Empty or DateTime.MinValue. The nullable
 * fields are the ones that can be missing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace track.domain.Entities
{
    public class EmployeeDto
    {
        /// <summary>
        /// IdEmployees is the primary key. Because IdEmployee is marked JsonIgnore, IdEmployees is
        /// the only one of the two ids written to or read from JSON.
        /// </summary>
        [Key]
        public Guid IdEmployees { get; set; }
        /// <summary>
        /// The same id, under the name some reports read.
        /// </summary>
        [JsonIgnore]
        public Guid IdEmployee { get => IdEmployees; set => IdEmployees = value; }
        public DateTime? A1 { get; set; }
        public string ActiveDirName { get; set; }
        public string AddressDecrypt { get; set; }
        public int AllowAllZones { get; set; }
        public string BloodTypeDecrypt { get; set; }
        public Guid City { get; set; }
        public string CompanyEmailDecrypt { get; set; }
        public string CompanyMobilePhoneDecrypt { get; set; }
        public string CompanyNameDecrypt { get; set; }
        public string CompanyNumber { get; set; }
        public string CompanyPhoneDecrypt { get; set; }
        public Guid Country { get; set; }
        public DateTime DateBirthDecrypt { get; set; }
        /// <summary>
        /// Deficiency is an int?, so null stays distinct from 0.
        /// </summary>
        public int? Deficiency { get; set; }
        public bool Deleted { get; set; }
        public int DependenceNumberDecrypt { get; set; }
        public string DeviceName { get; set; }
        public int DevicePrivilege { get; set; }
        public string DifferentPackageHoursConfigurations { get; set; }
        public string DifferentParameters { get; set; }
        public bool DifferentTypeExtraHours { get; set; }
        public bool Dislocated { get; set; }
        public string EmergencyName1Decrypt { get; set; }
        public string EmergencyName2Decrypt { get; set; }
        public string EmergencyPhone1Decrypt { get; set; }
        public string EmergencyPhone2Decrypt { get; set; }
        public bool Enable { get; set; }
        /// <summary>
        /// ExitDateDecrypt is a non-nullable DateTime, so an employee with no exit date still
        /// carries a value, which is DateTime.MinValue if it was never set.
        /// </summary>
        public DateTime ExitDateDecrypt { get; set; }
        public string FiscalNumberDecrypt { get; set; }
        public bool FixedCostCenter { get; set; }
        public int Gender { get; set; }
        public bool HasAccess { get; set; }
        public int HoursPackage { get; set; }
        public Guid IdAcademicDegree { get; set; }
        /// <summary>
        /// IdCostCenter is nullable, unlike IdDepartment and IdProfile, so an employee may have no
        /// cost center.
        /// </summary>
        public Guid? IdCostCenter { get; set; }
        public Guid IdDepartment { get; set; }
        public Guid IdProfile { get; set; }
        public Guid IdentityTicketCity { get; set; }
        public DateTime IdentityTicketDateDecrypt { get; set; }
        public string IdentityTicketDecrypt { get; set; }
        /// <summary>
        /// IgnoreExtraHours and IgnoreHolidays are bool?, so null is neither true nor false, and
        /// code that reads them must pick its own default.
        /// </summary>
        public bool? IgnoreExtraHours { get; set; }
        public bool? IgnoreHolidays { get; set; }
        public string Initials { get; set; }
        public DateTime InsuranceEndDateDecrypt { get; set; }
        public DateTime InsuranceStartDateDecrypt { get; set; }
        public DateTime JoinDateDecrypt { get; set; }
        public int MaritalStatus { get; set; }
        public string Name { get; set; }
        public Guid Nationality { get; set; }
        public string Nib2Decrypt { get; set; }
        public string Nib3Decrypt { get; set; }
        public string Nib4Decrypt { get; set; }
        public string NibDecrypt { get; set; }
        public string NotesDecrypt { get; set; }
        /// <summary>
        /// Number is an int, while RhEmployeeNumber and CompanyNumber are strings, so the three are
        /// not interchangeable.
        /// </summary>
        public int Number { get; set; }
        public bool OldEmployee { get; set; }
        public Guid PassportCountry { get; set; }
        public string PassportNumberDecrypt { get; set; }
        public string Password { get; set; }
        public string PersonalEmailDecrypt { get; set; }
        public string PersonalHousePhoneDecrypt { get; set; }
        public string PersonalMobilePhoneDecrypt { get; set; }
        public string Photo { get; set; }
        public string PhotoUrl { get; set; }
        public string PostalCodeDecrypt { get; set; }
        public string Profession { get; set; }
        public DateTime PublicFunctionJoinDateDecrypt { get; set; }
        /// <summary>
        /// RemoveLunchHour and RemoveLunchHourWithoutMoviments are int?, so null stays distinct
        /// from 0.
        /// </summary>
        public int? RemoveLunchHour { get; set; }
        public int? RemoveLunchHourWithoutMoviments { get; set; }
        public string RhEmployeeNumber { get; set; }
        public string SocialSecurityDecrypt { get; set; }
        public int TypeOfApproval { get; set; }
        public DateTime UpdatedAt { get; set; }
        public int VigilantNumber { get; set; }
        public Guid WorkCity { get; set; }
        public string WorkType { get; set; }
    }
}
