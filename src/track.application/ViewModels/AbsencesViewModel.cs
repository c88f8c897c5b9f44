/*
 * Presents one absence with its reason as flat properties. Most of them forward to the Absence and
 * Reason parts of AbsenceWithReason, so reads and writes go straight to the wrapped DTO. Number,
 * Name, PhotoUrl and DepartmentName are held locally, and EmployeeInfoMerger fills them by
 * matching IdEmployee.
 */
using System;
using track.application.Dtos.Aggregates;
using track.application.Interfaces;

namespace track.application.ViewModels
{
    public class AbsencesViewModel : IHasEmployeeDisplayInfo
    {
        /// <summary>
        /// Replacing this object changes what every forwarding property below reports. The new()
        /// default means a fresh view model starts with a default-constructed aggregate rather than
        /// null.
        /// </summary>
        public AbsenceWithReasonDto AbsenceWithReason { get; set; } = new();

        public Guid IdAbsences
        {
            get => AbsenceWithReason.Absence.IdAbsences;
            set => AbsenceWithReason.Absence.IdAbsences = value;
        }

        /// <summary>
        /// Maps to Absence.IdEmployees. This is the key EmployeeInfoMerger uses to find the
        /// employee.
        /// </summary>
        public Guid IdEmployee
        {
            get => AbsenceWithReason.Absence.IdEmployees;
            set => AbsenceWithReason.Absence.IdEmployees = value;
        }

        public int Number { get; set; }

        public bool Approved
        {
            get => AbsenceWithReason.Absence.Approved;
            set => AbsenceWithReason.Absence.Approved = value;
        }

        public bool ApprovedBySuperior
        {
            get => AbsenceWithReason.Absence.ApprovedBySuperior;
            set => AbsenceWithReason.Absence.ApprovedBySuperior = value;
        }

        public DateTime StartDate
        {
            get => AbsenceWithReason.Absence.StartDate;
            set => AbsenceWithReason.Absence.StartDate = value;
        }

        public DateTime EndDate
        {
            get => AbsenceWithReason.Absence.EndDate;
            set => AbsenceWithReason.Absence.EndDate = value;
        }

        public string ReasonName
        {
            get => AbsenceWithReason.Reason.Name;
            set => AbsenceWithReason.Reason.Name = value;
        }

        public string Comments
        {
            get => AbsenceWithReason.Absence.Comments;
            set => AbsenceWithReason.Absence.Comments = value;
        }

        // Información del empleado (requerida por IHasEmployeeDisplayInfo)
        public string Name { get; set; } = string.Empty;
        public string PhotoUrl { get; set; } = string.Empty;
        public string DepartmentName { get; set; } = string.Empty;
        /// <summary>
        /// EmployeeInfoMerger does not touch WhoApproved, so callers fill it themselves.
        /// </summary>
        public string WhoApproved { get; set; } = string.Empty;
    }
}
