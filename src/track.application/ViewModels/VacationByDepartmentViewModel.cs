/*
 * Groups employee rows under a Month value, and Employees starts as an empty list rather than
 * null.
 */
using System.Collections.Generic;

namespace track.application.ViewModels
{
    public class VacationByDepartmentViewModel
    {
        public int Month { get; set; }

        public List<VacationByDepartmentRowViewModel> Employees { get; set; } = new List<VacationByDepartmentRowViewModel>();
    }
}
