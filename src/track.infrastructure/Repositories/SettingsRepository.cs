/*
 * Writes per-employee settings as EmployeeParameter rows through the CRUD service of the shared
 * ILogicContext. The two default-setting methods throw NotSupportedException.
 * UpsertEmployeeParameters loads the employee's rows once, then adds or updates a row for each
 * entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using track.application.Interfaces;
using track.application.Models;
using track.domain.Entities;

namespace track.infrastructure.Repositories
{
    /// <summary>
    /// Settings stored per employee.
    /// </summary>
    public class SettingsRepository : ISettingsRepository
    {
        private readonly ILogicContext _logic;

        public SettingsRepository(ILogicContext logic)
        {
            _logic = logic;
        }

        public bool SetDefaultParameters()
            => throw new NotSupportedException("SetDefaultParameters is not used by the program");

        public bool SetDefaultDepartmentToEmployees(Guid idDepartment)
            => throw new NotSupportedException("SetDefaultDepartmentToEmployees is not used by the program");

        /// <summary>
        /// Writes each name/value into the employee's EmployeeParameter rows: changes the rows of that name
        /// (names compare as SQL Server does, ignoring case), adds a row for a name not there yet.
        /// </summary>
        public bool UpsertEmployeeParameters(Guid idEmployees, IList<KeyValuePair<string, string>> entries)
        {
            // Nothing to write counts as success, and no rows are read.
            if (entries == null || entries.Count == 0)
                return true;

            var rows = _logic.CrudService.GetByFilter<EmployeeParameterDto>(CrudFilter.Equal("IdEmployees", idEmployees));
            bool ok = true;
            foreach (var entry in entries)
            {
                var existing = rows.Where(x => string.Equals(x.Name, entry.Key, StringComparison.OrdinalIgnoreCase)).ToList();
                if (existing.Count == 0)
                {
                    var row = new EmployeeParameterDto { IdEmployees = idEmployees, Name = entry.Key, Value = entry.Value };
                    ok &= _logic.CrudService.Add(row);
                    // The new row joins the local list, so a later entry with the same name in
                    // another case updates this row instead of adding a second one.
                    rows.Add(row);
                    continue;
                }
                // Every row with that name gets the value; rows that already hold it (compared
                // case-sensitively) are not written.
                foreach (var row in existing.Where(x => x.Value != entry.Value))
                {
                    row.Value = entry.Value;
                    ok &= _logic.CrudService.Update(row);
                }
            }
            // &= does not short-circuit, so a failed write does not stop later ones; the result is
            // false if any Add or Update returned false.
            return ok;
        }
    }
}
