/*
 * Turns a version name and optional device and user limits into an edition type, a display name
 * and three limits. The constructor does all the work through LoadVersion, so the read-only
 * properties hold their final values once construction ends. A limit of -1 means the edition's
 * built-in default is used, and any other value passed in is kept, except for TIME_BLOCK, which
 * forces both limits to zero.
 */
using System;
using track.infrastructure.logging;

namespace track.application.Logic
{
    public class Version
    {
        /// <summary>
        /// The numbers are set explicitly and are not consecutive, so casting between int and
        /// VersionType relies on these exact values.
        /// </summary>
        public enum VersionType
        {
            EXPRESS = 1,
            PROFESSIONAL = 2,
            ENTERPRISE = 3,
            CORPORATE = 4,
            BLOCK=25,
            PARTNER=31,
            DEMO=33,
            LITE=34
        }

        private string _version;
        private int _quantDevicesLimit, _quantUsersLimit;
        private VersionType _versionType;
        /// <summary>
        /// The movement limit starts at 10000 for every edition; only TIME_DEMO lowers it, to 10,
        /// and the catch path leaves it unchanged.
        /// </summary>
        private int _quantMovsLimit = 10000;

        public VersionType AppVersionType { get { return _versionType; } }

        public string AppVersionName { get { return _version; } }

        public int QuantUsersLimit { get { return _quantUsersLimit; } }

        public int QuantDevicesLimit { get { return _quantDevicesLimit; } }

        public int QuantMovsLimit { get { return _quantMovsLimit; } }

        public Version(string versionName, int devicesLimit, int usersLimit, string appName)
        {
            LoadVersion(versionName, devicesLimit, usersLimit, appName);
        }

        private void LoadVersion(string versionName, int devicesLimit, int usersLimit, string appName)
        {
            try
            {
                // The caller's limits are stored first so each branch can replace only the -1
                // values; for example, TIME_PROFESSIONAL with devices -1 and users 40 ends with 5
                // devices and 40 users.
                _quantDevicesLimit = devicesLimit;
                _quantUsersLimit = usersLimit;
                _versionType = VersionType.DEMO;

                AppLog.Log.Debug("LoadVersion: " + versionName);

                // Matching is exact and case-sensitive; a null or unrecognised name falls through
                // to the default branch.
                switch (versionName)
                {
                    case "TIME_EXPRESS":
                        _version = appName + " Express";
                        _versionType = VersionType.EXPRESS;
                        if (_quantDevicesLimit == -1)
                            _quantDevicesLimit = 1;
                        if (_quantUsersLimit == -1)
                            _quantUsersLimit = 15;
                        break;
                    // The demo edition also cuts the movement limit to 10 and, unless told
                    // otherwise, allows no devices.
                    case "TIME_DEMO":
                        _version = appName + " Demo";
                        _versionType = VersionType.DEMO;
                        if (_quantDevicesLimit == -1)
                            _quantDevicesLimit = 0;
                        if (_quantUsersLimit == -1)
                            _quantUsersLimit = 5;
                        _quantMovsLimit = 10;
                        break;
                    case "TIME_LITE":
                        _version = appName + " Lite";
                        _versionType = VersionType.LITE;
                        if (_quantDevicesLimit == -1)
                            _quantDevicesLimit = 2;
                        if (_quantUsersLimit == -1)
                            _quantUsersLimit = 20;
                        break;
                    case "TIME_PROFESSIONAL":
                        _version = appName + " Professional";
                        _versionType = VersionType.PROFESSIONAL;
                        if (_quantDevicesLimit == -1)
                            _quantDevicesLimit = 5;
                        if (_quantUsersLimit == -1)
                            _quantUsersLimit = 150;
                        break;
                    case "TIME_ENTERPRISE":
                        _version = appName + " Enterprise";
                        _versionType = VersionType.ENTERPRISE;
                        if (_quantDevicesLimit == -1)
                            _quantDevicesLimit = 20;
                        if (_quantUsersLimit == -1)
                            _quantUsersLimit = 500;
                        break;
                    case "TIME_CORPORATE":
                        _version = appName + " Corporate";
                        _versionType = VersionType.CORPORATE;
                        // Unset limits become int.MaxValue, the largest value an int can hold, so
                        // no int count can exceed them.
                        if (_quantDevicesLimit == -1)
                            _quantDevicesLimit = int.MaxValue;
                        if (_quantUsersLimit == -1)
                            _quantUsersLimit = int.MaxValue;
                        break;
                    case "TIME_BLOCK":
                        _version = appName + " BLOCK";
                        _versionType = VersionType.BLOCK;
                        // This edition ignores the limits passed in and always allows zero devices
                        // and zero users.
                        _quantDevicesLimit = 0;
                        _quantUsersLimit = 0;
                        break;
                    case "TIME_PARTNER":
                        _version = appName + " Partner";
                        _versionType = VersionType.PARTNER;
                        if (_quantDevicesLimit == -1)
                            _quantDevicesLimit = int.MaxValue;
                        if (_quantUsersLimit == -1)
                            _quantUsersLimit = int.MaxValue;
                        break;
                    // An unrecognised name is labelled Demo with the DEMO type, but unlike
                    // TIME_DEMO it defaults to 1 device and 15 users and keeps the 10000 movement
                    // limit.
                    default:
                        _version = appName + " Demo";
                        _versionType = VersionType.DEMO;
                        if (_quantDevicesLimit == -1)
                            _quantDevicesLimit = 1;
                        if (_quantUsersLimit == -1)
                            _quantUsersLimit = 15;
                        break;
                }
            }
            catch (Exception exc)
            {
                // On any exception the result falls back to Demo with fixed limits of 1 device and
                // 15 users, overriding even limits the caller gave explicitly.
                AppLog.Log.Error("", exc);
                _version = appName + " Demo";
                _versionType = VersionType.DEMO;
                _quantDevicesLimit = 1;
                _quantUsersLimit = 15;
            }


        }
    }
}
