/*
 * Declares three settings writes, each reporting its outcome as a bool.
 */
using System;
using System.Collections.Generic;

namespace track.application.Interfaces
{
    public interface ISettingsRepository
    {
        bool SetDefaultParameters();

        bool SetDefaultDepartmentToEmployees(Guid idDepartment);

        /// <summary>
        /// entries is a list of pairs, and unlike a dictionary it does not prevent the same key
        /// from appearing twice.
        /// </summary>
        bool UpsertEmployeeParameters(Guid idEmployees, IList<KeyValuePair<string, string>> entries);
    }
}
