/*
 * Flat row for one employee contingent value period. Balance and used amounts are kept both as day
 * and hour floats and as the Balance and BalanceUsed strings.
 */
using System;

namespace track.application.ViewModels
{
    public class EmployeeContingentValueViewModel
    {
        public Guid IdEmployeesContingentValues { get; set; }
        public Guid IdEmployeesContingent { get; set; }
        public Guid IdEmployees { get; set; }
        public Guid IdContingent { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public float BalanceDays { get; set; }
        public float BalanceHours { get; set; }
        public float UsedDays { get; set; }
        public float UsedHours { get; set; }
        public int Manual { get; set; }
        public int DaysOrHours { get; set; }
        /// <summary>
        /// Balance and BalanceUsed have no initializer, so they stay null until set.
        /// </summary>
        public string Balance { get; set; }
        public string BalanceUsed { get; set; }
        public DateTime? CreatedAt { get; set; }
        public DateTime? UpdatedAt { get; set; }
        public DateTime? DeletedAt { get; set; }
    }
}
