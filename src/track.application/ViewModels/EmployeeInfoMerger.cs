/*
 * Copies employee number, name, photo and department name from employee aggregates into any view
 * models that implement IHasEmployeeDisplayInfo, matching on employee id.
 */
using System.Collections.Generic;
using System.Linq;
using track.application.Dtos.Aggregates;
using track.application.Interfaces;

namespace track.application.ViewModels
{
    public static class EmployeeInfoMerger
    {
        public static void MergeEmployeeDisplayInfo<T>(IEnumerable<T> targets, IEnumerable<EmployeeAggregateDto> aggregates)
            where T : IHasEmployeeDisplayInfo
        {
            if (targets == null || aggregates == null) return;

            // ToDictionary throws ArgumentException if two aggregates share an employee id.
            var idToEmployee = aggregates.ToDictionary(a => a.Employee.IdEmployees);

            foreach (var target in targets)
            {
                // Targets with no matching aggregate are left unchanged. A missing Department
                // gives an empty department name.
                if (idToEmployee.TryGetValue(target.IdEmployee, out var emp))
                {
                    target.Number = emp.Employee.Number;
                    target.Name = emp.Employee.Name;
                    target.PhotoUrl = emp.Employee.PhotoUrl;
                    target.DepartmentName = emp.Department?.Name ?? string.Empty;
                }
            }
        }
    }
}
