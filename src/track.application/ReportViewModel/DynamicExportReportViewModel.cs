/*
 * Holds one flat record for the dynamic export, able to describe several kinds of exported entity,
 * such as absences, vacations, device records, tasks and movements, plus the employee and company
 * columns of each. EntityType and EntityTypeText say which kind the row is. Fields that do not
 * apply to that kind keep their empty-string, MinValue or null defaults.
 */
using System;
using track.application.Interfaces;

namespace track.application.ReportViewModel
{
    /// <summary>
    /// Implements IHasEmployeeDisplayInfo, so code written against that interface can read the
    /// employee display columns from these rows.
    /// </summary>
    public class DynamicExportReportViewModel : IHasEmployeeDisplayInfo
    {
        public System.Guid IdEmployee { get; set; }
        public int Number { get; set; }
        public String Name { get; set; } = String.Empty;
        /// <summary>
        /// Dates default to DateTime.MinValue instead of null, so an unset date reads as that value
        /// and not as missing.
        /// </summary>
        public DateTime Date { get; set; } = DateTime.MinValue;
        /// <summary>
        /// Nullable, so "no quantity" stays distinct from a zero duration.
        /// </summary>
        public TimeSpan? Quantity { get; set; }
        public String PhotoUrl { get; set; } = String.Empty;
        public String DepartmentName { get; set; } = String.Empty;
        public bool ExportedInDays { get; set; }
        public String EmployeeNumber { get; set; } = String.Empty;
        public String EmployeeName { get; set; } = String.Empty;
        public String EmployeeDepartmentName { get; set; } = String.Empty;
        public String EmployeeDepartmentCode { get; set; } = String.Empty;
        public String EmployeeCompanyNumber { get; set; } = String.Empty;
        public String EmployeeCompanyName { get; set; } = String.Empty;
        public String EntityType { get; set; } = String.Empty;
        public String EntityTypeText { get; set; } = String.Empty;
        public DateTime StartDate { get; set; } = DateTime.MinValue;
        public DateTime EndDate { get; set; } = DateTime.MinValue;
        public String Code { get; set; } = String.Empty;
        public String Abbreviation { get; set; } = String.Empty;
        public String AbsenceName { get; set; } = String.Empty;
        public String Description { get; set; } = String.Empty;
        public String AbsenceMealAllowance { get; set; } = String.Empty;
        public String VacationMealAllowance { get; set; } = String.Empty;
        public String VacationPeriod { get; set; } = String.Empty;
        public String EmployeeSuperior { get; set; } = String.Empty;
        public int AbsenceNumberDays { get; set; }
        public String DeviceCode { get; set; } = String.Empty;
        public String DeviceNumber { get; set; } = String.Empty;
        public String TaskName { get; set; } = String.Empty;
        public String TaskNumber { get; set; } = String.Empty;

        public int ProcessedYear { get; set; }

        /// <summary>
        /// The movement type is identified by a Guid. The following strings carry its alternative
        /// codes for export formats.
        /// </summary>
        public Guid MovementType { get; set; }
        public String MovementTypeSap { get; set; } = String.Empty;
        public String MovementWorkCode { get; set; } = String.Empty;
        public String MovementTypeNumeric { get; set; } = String.Empty;

        /// <summary>
        /// Entry and exit are separately nullable, with their movement ids, so a row can hold only
        /// one side of a pair.
        /// </summary>
        public DateTime? EntryDateTime { get; set; }
        public DateTime? ExitDateTime { get; set; }
        public Guid? EntryMovementId { get; set; }
        public Guid? ExitMovementId { get; set; }

        public DynamicExportReportViewModel()
        {
        }
    }
}
