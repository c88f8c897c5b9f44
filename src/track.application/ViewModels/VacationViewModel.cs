/*
 * Wraps one vacation record and exposes its fields as flat properties for binding. Each property
 * reads and writes through to the wrapped object, so edits change it directly. Number, Name,
 * PhotoUrl, DepartmentName and WhoApproved are held only on the view model and never reach the
 * wrapped record.
 */
using System;
using track.application.Interfaces;
using track.domain.Entities;

namespace track.application.ViewModels
{
    /// <summary>
    /// ViewModel para férias com informações resolvidas de funcionários.
    /// </summary>
    public class VacationViewModel : IHasEmployeeDisplayInfo
    {
        /// <summary>
        /// Unlike the resume view model, this class does not initialize Vacation. Assign it before
        /// any pass-through property is read or set.
        /// </summary>
        public VacationDto Vacation { get; set; }
        
        public Guid IdVacations
        {
            get { return Vacation.IdVacations; }
            set { Vacation.IdVacations = value; }
        }
        
        public Guid IdEmployee
        {
            // Maps the singular IdEmployee onto the DTO's IdEmployees field.
            get { return Vacation.IdEmployees; }
            set { Vacation.IdEmployees = value; }
        }

        public Guid TypeVacation
        {
            get { return Vacation.TypeVacation; }
            set { Vacation.TypeVacation = value; }
        }

        public DateTime DateOfProccess
        {
            get { return Vacation.DateOfProccess; }
            set { Vacation.DateOfProccess = value; }
        }

        public DateTime StartDate
        {
            get { return Vacation.StartDate; }
            set { Vacation.StartDate = value; }
        }

        public DateTime EndDate
        {
            get { return Vacation.EndDate; }
            set { Vacation.EndDate = value; }
        }

        /// <summary>
        /// NumberDays is stored separately from StartDate and EndDate, and no setter here
        /// recomputes it or checks it against that range.
        /// </summary>
        public float NumberDays
        {
            get { return Vacation.NumberDays; }
            set { Vacation.NumberDays = value; }
        }

        public string Observations
        {
            get { return Vacation.Observations; }
            set { Vacation.Observations = value; }
        }

        public bool Approved
        {
            get { return Vacation.Approved; }
            set { Vacation.Approved = value; }
        }

        public bool ApprovedBySuperior
        {
            get { return Vacation.ApprovedBySuperior; }
            set { Vacation.ApprovedBySuperior = value; }
        }

        // ViewModel specific properties

        public int Number { get; set; } 

        public string Name { get; set; } = string.Empty;

        public string PhotoUrl { get; set; } = string.Empty;

        public string DepartmentName { get; set; } = string.Empty;

        /// <summary>
        /// Approver display text, empty by default.
        /// </summary>
        public string WhoApproved { get; set; } = string.Empty;
    }
}
