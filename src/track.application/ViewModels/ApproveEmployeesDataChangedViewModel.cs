/*
 * Wraps one EmployeeDataChangedDto for an approval list, showing the changed field's name together
 * with its old and new value.
 */
using System;
using track.application.Interfaces;
using track.domain.Entities;

namespace track.application.ViewModels
{
    public class ApproveEmployeesDataChangedViewModel : IHasEmployeeDisplayInfo
    {
        // DTO subyacente
        public EmployeeDataChangedDto EmployeeDataChanged { get; set; } = new();

        // IHasEmployeeDisplayInfo
        public Guid IdEmployee
        {
            // Reads and writes EmployeeDataChanged.IdEmployees, so EmployeeInfoMerger matches on
            // the DTO's employee id.
            get => EmployeeDataChanged.IdEmployees;
            set => EmployeeDataChanged.IdEmployees = value;
        }
        public int Number { get; set; }
        public string Name { get; set; } = string.Empty;
        public string PhotoUrl { get; set; } = string.Empty;
        public string DepartmentName { get; set; } = string.Empty;

        // Props específicas (solo lectura)
        public Guid IdEmployeesDataChanged => EmployeeDataChanged.IdEmployeesDataChanged;
        /// <summary>
        /// These expose the DTO without setters. NameType is the DTO's Name, not the employee Name
        /// above.
        /// </summary>
        public string NameType => EmployeeDataChanged.Name;
        public string OldValue => EmployeeDataChanged.OldValue;
        public string Value => EmployeeDataChanged.Value;
    }
}
