/*
 * Holds one employee's vacation totals alongside employee display fields. The day counts and
 * IsFullyApproved are independent settable values, and nothing here derives one from another, so
 * whatever fills them must keep them consistent.
 */
using System;
using track.application.Interfaces;

namespace track.application.ViewModels
{
    /// <summary>
    /// ViewModel para resumo da aprovação de férias
    /// </summary>
    public class VacationApprovalSummaryViewModel : IHasEmployeeDisplayInfo
    {
        public Guid IdEmployee { get; set; }

        // ViewModel specific properties
        public int Number { get; set; }

        public string Name { get; set; } = string.Empty;

        public string PhotoUrl { get; set; } = string.Empty;

        public string DepartmentName { get; set; } = string.Empty;

        /// <summary>
        /// Float counts allow fractional days.
        /// </summary>
        public float TotalVacationDays { get; set; }

        public float ApprovedVacationDays { get; set; }

        public float PendingVacationDays { get; set; }

        public bool IsFullyApproved { get; set; }
    }
}
