/*
 * Extends Version with three read-only boolean flags, each parsed from a string once during
 * construction. A flag becomes true only when its string converts to true; a null or false string
 * leaves it false, and any conversion error is logged and also leaves it false. The three loaders
 * run independently, so one bad value does not affect the others.
 */
using System;
using track.infrastructure.logging;

namespace track.application.Logic
{
    public class AppPermitions : Version
    {
        #region Properties

        private bool _reportGO;
        public bool IsReportGO
        {
            get { return _reportGO; }
        }

        private bool _allRolesAccess;
        public bool HasAllRolesAccess
        {
            get { return _allRolesAccess; }
        }

        private bool _elroro;
        public bool IsElroro
        {
            get { return _elroro; }
        }

        #endregion

        /// <summary>
        /// The base constructor receives the version name, limits and app name first, then each
        /// flag string is parsed by its own loader.
        /// </summary>
        public AppPermitions(string versionName, string elroro, string reportGO, string allRolesAccess, int devicesLimit, int usersLimit, string appName)
            : base(versionName, devicesLimit, usersLimit, appName)
        {
            LoadElroroPermitions(elroro);
            LoadReportGOPermitions(reportGO);
            LoadAllRolesAccessPermitions(allRolesAccess);
        }

        private void LoadElroroPermitions(string elroro)
        {
            try
            {
                // Convert.ToBoolean on a string accepts "True" or "False" in any case with
                // surrounding whitespace, returns false for null, and throws FormatException for
                // other text, which the general handler below logs.
                if (Convert.ToBoolean(elroro))
                {
                    _elroro = true;
                }
            }
            catch (System.InvalidCastException e)
            {
                // Assigning false keeps the flag at its default whatever was parsed before the
                // failure.
                _elroro = false;
                AppLog.Log.Error("LoadElroroPermitions InvalidCast", e);
            }
            catch (Exception ex)
            {
                _elroro = false;
                AppLog.Log.Error("LoadElroroPermitions", ex);
            }
        }

        /// <summary>
        /// Same parsing and logging rules as the first loader, applied to the report flag.
        /// </summary>
        private void LoadReportGOPermitions(string reportGO)
        {
            try
            {
                if (Convert.ToBoolean(reportGO))
                {
                    _reportGO = true;
                }
            }
            catch (System.InvalidCastException e)
            {
                _reportGO = false;
                AppLog.Log.Error("LoadReportGOPermitions InvalidCast", e);
            }
            catch (Exception ex)
            {
                _reportGO = false;
                AppLog.Log.Error("LoadReportGOPermitions", ex);
            }
        }

        /// <summary>
        /// The parameter named reportAllRoles feeds the all-roles access flag; parsing and logging
        /// follow the same rules as the other loaders.
        /// </summary>
        private void LoadAllRolesAccessPermitions(string reportAllRoles)
        {
            try
            {
                if (Convert.ToBoolean(reportAllRoles))
                {
                    _allRolesAccess = true;
                }
            }
            catch (System.InvalidCastException e)
            {
                _allRolesAccess = false;
                AppLog.Log.Error("LoadAllRolesAccessPermitions InvalidCast", e);
            }
            catch (Exception ex)
            {
                _allRolesAccess = false;
                AppLog.Log.Error("LoadAllRolesAccessPermitions", ex);
            }
        }
    }
}
