/*
 * Wraps an ExpenseDto with employee display fields for a list row.
 */
using System;
using track.application.Interfaces;
using track.domain.Entities;

namespace track.application.ViewModels
{
    public class ExpenseViewModel : IHasEmployeeDisplayInfo
    {
        /// <summary>
        /// Starts null, and IdEmployee forwards to it, so it must be set before EmployeeInfoMerger
        /// reads IdEmployee.
        /// </summary>
        public ExpenseDto Expense { get; set; }
        public Guid IdEmployee
        {
            get => Expense.IdEmployees;
            set => Expense.IdEmployees = value;
        }
        public int Number { get; set; }
        public string Name { get; set; } = string.Empty;
        public string PhotoUrl { get; set; } = string.Empty;
        public string DepartmentName { get; set; } = string.Empty;
    }
}
