/*
 * Wraps an EmployeeDto for approval, forwarding its id, number, name, directory name and approval
 * type.
 */
using System;
using track.application.Interfaces;
using track.domain.Entities;

namespace track.application.ViewModels
{
    public class ApproveEmployeesViewModel : IHasEmployeeDisplayInfo
    {
        // En lugar de duplicar campos, exponemos el DTO subyacente
        public EmployeeDto Employee { get; set; } = new();

        // IHasEmployeeDisplayInfo
        public Guid IdEmployee { get => Employee.IdEmployees; set => Employee.IdEmployees = value; }
        /// <summary>
        /// Number and Name write into Employee itself, so EmployeeInfoMerger overwrites the DTO
        /// values. PhotoUrl and DepartmentName are kept only on this view model.
        /// </summary>
        public int Number { get => Employee.Number; set => Employee.Number = value; }
        public string Name { get => Employee.Name; set => Employee.Name = value; }
        public string PhotoUrl { get; set; } = string.Empty;
        public string DepartmentName { get; set; } = string.Empty;

        public string ActiveDirName { get => Employee.ActiveDirName; set => Employee.ActiveDirName = value; }
        public int TypeOfApproval { get => Employee.TypeOfApproval; set => Employee.TypeOfApproval = value; }
    }
}
