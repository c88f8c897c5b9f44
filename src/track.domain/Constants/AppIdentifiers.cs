using System;

namespace track.domain
{
    /// <summary>
    /// Fixed keys of the rows the application relies on (system users and roles, movement types, system
    /// reasons, alert types, ...). They are compared to the entities' Guid keys; the rows themselves ship
    /// with the data. Each group has its own first block: 000000GG-0000-4000-8000-0000000000NN.
    /// </summary>
    public static class AppIdentifiers
    {
        // System rows: the built-in users, the administrator's employee and role, and placeholder keys.

        /// <summary>Built-in system user (author of automatic movements when nobody is signed in).</summary>
        public static readonly Guid idUsers = new Guid("00000001-0000-4000-8000-000000000001");

        /// <summary>Built-in support user; its actions are not audited.</summary>
        public static readonly Guid idUsersLP = new Guid("00000001-0000-4000-8000-000000000002");

        /// <summary>Administrator's employee; may sign in even when disabled.</summary>
        public static readonly Guid idEmployee = new Guid("00000001-0000-4000-8000-000000000003");

        /// <summary>Administrator role.</summary>
        public static readonly Guid idRolesAdmin = new Guid("00000001-0000-4000-8000-000000000004");

        /// <summary>Employee key under which the company logo is kept in the pictures table.</summary>
        public static readonly Guid DefaultCompanyPhoto = new Guid("00000001-0000-4000-8000-000000000005");

        /// <summary>Placeholder key for total/summary rows of reports.</summary>
        public static readonly Guid Default1 = new Guid("00000001-0000-4000-8000-000000000006");

        // 'None' rows of the auxiliary tables (no schedule, root department, ...).

        /// <summary>No schedule / day off (the model schedule, ignored by the calculations).</summary>
        public static readonly Guid idSchedules = new Guid("00000002-0000-4000-8000-000000000001");

        /// <summary>Root department (father of every top department).</summary>
        public static readonly Guid idDepartment = new Guid("00000002-0000-4000-8000-000000000002");

        /// <summary>No cost center / root cost center.</summary>
        public static readonly Guid idCostCenter = new Guid("00000002-0000-4000-8000-000000000003");

        /// <summary>No profile.</summary>
        public static readonly Guid idProfile = new Guid("00000002-0000-4000-8000-000000000004");

        /// <summary>No city.</summary>
        public static readonly Guid idCity = new Guid("00000002-0000-4000-8000-000000000005");

        /// <summary>No country.</summary>
        public static readonly Guid idCountry = new Guid("00000002-0000-4000-8000-000000000006");

        /// <summary>No nationality.</summary>
        public static readonly Guid idNationality = new Guid("00000002-0000-4000-8000-000000000007");

        /// <summary>No academic degree.</summary>
        public static readonly Guid idAcademicDegree = new Guid("00000002-0000-4000-8000-000000000008");

        /// <summary>No device: movements inserted by hand (PC, portal, system).</summary>
        public static readonly Guid idDevices = new Guid("00000002-0000-4000-8000-000000000009");

        /// <summary>No door.</summary>
        public static readonly Guid idDoors = new Guid("00000002-0000-4000-8000-00000000000a");

        // Movement types (MovimentsType).

        /// <summary>Entry (start of work).</summary>
        public static readonly Guid idMovimentsTypeEntryWork = new Guid("00000003-0000-4000-8000-000000000001");

        /// <summary>Exit (end of work).</summary>
        public static readonly Guid idMovimentsTypeExitWork = new Guid("00000003-0000-4000-8000-000000000002");

        /// <summary>Exit for a break.</summary>
        public static readonly Guid idMovimentsTypeExitForBreak = new Guid("00000003-0000-4000-8000-000000000003");

        /// <summary>Entry after a break.</summary>
        public static readonly Guid idMovimentsTypeEntryAfterBreak = new Guid("00000003-0000-4000-8000-000000000004");

        /// <summary>Exit to exterior work.</summary>
        public static readonly Guid idMovimentsTypeExitToExteriorWork = new Guid("00000003-0000-4000-8000-000000000005");

        /// <summary>Entry after exterior work.</summary>
        public static readonly Guid idMovimentsTypeEntryAfterExteriorWork = new Guid("00000003-0000-4000-8000-000000000006");

        /// <summary>Entry for extra hours.</summary>
        public static readonly Guid idMovimentsTypeEntryExtraHours = new Guid("00000003-0000-4000-8000-000000000007");

        /// <summary>Exit of extra hours.</summary>
        public static readonly Guid idMovimentsTypeExitExtraHours = new Guid("00000003-0000-4000-8000-000000000008");

        /// <summary>Start of a task.</summary>
        public static readonly Guid idMovimentsTypeTaskStart = new Guid("00000003-0000-4000-8000-000000000009");

        /// <summary>Stop of a task.</summary>
        public static readonly Guid idMovimentsTypeTaskStop = new Guid("00000003-0000-4000-8000-00000000000a");

        /// <summary>Access allowed (access-control event).</summary>
        public static readonly Guid idMovimentsTypeAccessAllowed = new Guid("00000003-0000-4000-8000-00000000000b");

        // Movement directions (MovimentsDirection).

        /// <summary>Entry and exit.</summary>
        public static readonly Guid idMovimentsDirectionEntryExit = new Guid("00000004-0000-4000-8000-000000000001");

        // System reasons (Reasons) written by the calculations.

        /// <summary>Fault (absence of a whole period).</summary>
        public static readonly Guid idReasonsFault = new Guid("00000005-0000-4000-8000-000000000001");

        /// <summary>Fault on a fixed schedule.</summary>
        public static readonly Guid idReasonsFaultFixedSchedule = new Guid("00000005-0000-4000-8000-000000000002");

        /// <summary>Late entry.</summary>
        public static readonly Guid idReasonsLate = new Guid("00000005-0000-4000-8000-000000000003");

        /// <summary>Early exit.</summary>
        public static readonly Guid idReasonsEarlyExit = new Guid("00000005-0000-4000-8000-000000000004");

        /// <summary>Month absence (missing monthly hours).</summary>
        public static readonly Guid idReasonsMonthAbsence = new Guid("00000005-0000-4000-8000-000000000005");

        /// <summary>Hours balance (paid with the hour package).</summary>
        public static readonly Guid idReasonsHoursBalance = new Guid("00000005-0000-4000-8000-000000000006");

        // Alert types (AlertsType).

        /// <summary>Absence to approve.</summary>
        public static readonly Guid idAlertsTypeApproveAbences = new Guid("00000006-0000-4000-8000-000000000001");

        /// <summary>Movement to approve.</summary>
        public static readonly Guid idAlertsTypeApproveMoviments = new Guid("00000006-0000-4000-8000-000000000002");

        /// <summary>Vacation to approve.</summary>
        public static readonly Guid idAlertsTypeApproveVacations = new Guid("00000006-0000-4000-8000-000000000003");

        /// <summary>Absence marked.</summary>
        public static readonly Guid idAlertsTypeMarkAbsences = new Guid("00000006-0000-4000-8000-000000000004");

        /// <summary>Movement marked.</summary>
        public static readonly Guid idAlertsTypeMarkMoviments = new Guid("00000006-0000-4000-8000-000000000005");

        /// <summary>Vacation marked.</summary>
        public static readonly Guid idAlertsTypeMarkVacations = new Guid("00000006-0000-4000-8000-000000000006");

        /// <summary>Vacation unmarked.</summary>
        public static readonly Guid idAlertsTypeUnmarkVacations = new Guid("00000006-0000-4000-8000-000000000007");

        /// <summary>Employees' vacations and faults.</summary>
        public static readonly Guid idAlertsTypeEmployeesVacationsFaults = new Guid("00000006-0000-4000-8000-000000000008");

        /// <summary>Expense request.</summary>
        public static readonly Guid idAlertsTypeExpensesRequest = new Guid("00000006-0000-4000-8000-000000000009");

        /// <summary>Expense approved or rejected.</summary>
        public static readonly Guid idAlertsTypeExpensesApprovedRejected = new Guid("00000006-0000-4000-8000-00000000000a");

        // Device types (DevicesType).

        /// <summary>Default type (the type of idDevices, and of unknown devices).</summary>
        public static readonly Guid idDevicesType = new Guid("00000007-0000-4000-8000-000000000001");

        /// <summary>Mobile app.</summary>
        public static readonly Guid idDevicesTypeMobile = new Guid("00000007-0000-4000-8000-000000000002");

        /// <summary>ZK RFID.</summary>
        public static readonly Guid idDevicesTypeZKRFID = new Guid("00000007-0000-4000-8000-000000000003");

        /// <summary>ZK biometric.</summary>
        public static readonly Guid idDevicesTypeZKBio = new Guid("00000007-0000-4000-8000-000000000004");

        /// <summary>ZK biometric with RFID.</summary>
        public static readonly Guid idDevicesTypeZKBioRFID = new Guid("00000007-0000-4000-8000-000000000005");

        /// <summary>ZK iClock.</summary>
        public static readonly Guid idDevicesTypeZKiClock = new Guid("00000007-0000-4000-8000-000000000006");

        /// <summary>ZK iClock with work codes.</summary>
        public static readonly Guid idDevicesTypeZKiClockWorkCode = new Guid("00000007-0000-4000-8000-000000000007");

        /// <summary>ZK with work codes.</summary>
        public static readonly Guid idDevicesTypeZKWorkCode = new Guid("00000007-0000-4000-8000-000000000008");

        /// <summary>ZK iFace.</summary>
        public static readonly Guid idDevicesTypeZKiFace = new Guid("00000007-0000-4000-8000-000000000009");

        /// <summary>ZK universal.</summary>
        public static readonly Guid idDevicesTypeZkUniversal = new Guid("00000007-0000-4000-8000-00000000000a");

        /// <summary>ZK C3 access panel.</summary>
        public static readonly Guid idDevicesTypeZKC3 = new Guid("00000007-0000-4000-8000-00000000000b");

        /// <summary>ZK InBio access panel.</summary>
        public static readonly Guid idDevicesTypeZKInbio = new Guid("00000007-0000-4000-8000-00000000000c");

        /// <summary>Anviz.</summary>
        public static readonly Guid idDevicesTypeAnviz = new Guid("00000007-0000-4000-8000-00000000000d");

        /// <summary>Anviz T50.</summary>
        public static readonly Guid idDevicesTypeAnvizT50 = new Guid("00000007-0000-4000-8000-00000000000e");

        /// <summary>T53.</summary>
        public static readonly Guid idDevicesTypeT53 = new Guid("00000007-0000-4000-8000-00000000000f");

        /// <summary>T58.</summary>
        public static readonly Guid idDevicesTypeT58 = new Guid("00000007-0000-4000-8000-000000000010");

        /// <summary>TA50.</summary>
        public static readonly Guid idDevicesTypeTA50 = new Guid("00000007-0000-4000-8000-000000000011");

        /// <summary>Virdi.</summary>
        public static readonly Guid idDevicesTypeVirdi = new Guid("00000007-0000-4000-8000-000000000012");

        /// <summary>Suprema (generic, 2nd generation).</summary>
        public static readonly Guid idDevicesTypeSuprema2 = new Guid("00000007-0000-4000-8000-000000000013");

        /// <summary>Suprema BioEntry.</summary>
        public static readonly Guid idDevicesTypeSupremaBioEntry = new Guid("00000007-0000-4000-8000-000000000014");

        /// <summary>Suprema BioEntry W.</summary>
        public static readonly Guid idDevicesTypeSupremaBioEntryW = new Guid("00000007-0000-4000-8000-000000000015");

        /// <summary>Suprema BioLite.</summary>
        public static readonly Guid idDevicesTypeSupremaBiolite = new Guid("00000007-0000-4000-8000-000000000016");

        /// <summary>Suprema BioStation.</summary>
        public static readonly Guid idDevicesTypeSupremaBiostation = new Guid("00000007-0000-4000-8000-000000000017");

        /// <summary>Suprema BioStation 2.</summary>
        public static readonly Guid idDevicesTypeSupremaBiostation2 = new Guid("00000007-0000-4000-8000-000000000018");

        /// <summary>Suprema D-Station.</summary>
        public static readonly Guid idDevicesTypeSupremaDStation = new Guid("00000007-0000-4000-8000-000000000019");

        /// <summary>Suprema FaceStation.</summary>
        public static readonly Guid idDevicesTypeSupremaFacestation = new Guid("00000007-0000-4000-8000-00000000001a");

        /// <summary>Suprema XPass.</summary>
        public static readonly Guid idDevicesTypeSupremaXPass = new Guid("00000007-0000-4000-8000-00000000001b");

        /// <summary>Suprema XPass Slim.</summary>
        public static readonly Guid idDevicesTypeSupremaXPassSlim = new Guid("00000007-0000-4000-8000-00000000001c");

        /// <summary>Suprema X-Station.</summary>
        public static readonly Guid idDevicesTypeSupremaXStation = new Guid("00000007-0000-4000-8000-00000000001d");

        // Extra-hour types (TypeExtraHours).

        /// <summary>Default.</summary>
        public static readonly Guid idTypeExtraHoursDefault = new Guid("00000008-0000-4000-8000-000000000001");

        /// <summary>First extra hour.</summary>
        public static readonly Guid idTypeExtraHoursFirstExtraHour = new Guid("00000008-0000-4000-8000-000000000002");

        /// <summary>Second extra hour.</summary>
        public static readonly Guid idTypeExtraHoursSecondExtraHour = new Guid("00000008-0000-4000-8000-000000000003");

        /// <summary>Third extra hour.</summary>
        public static readonly Guid idTypeExtraHoursThirdExtraHour = new Guid("00000008-0000-4000-8000-000000000004");

        /// <summary>First extra hour at night.</summary>
        public static readonly Guid idTypeExtraHoursFirstExtraHourNight = new Guid("00000008-0000-4000-8000-000000000005");

        /// <summary>Second extra hour at night.</summary>
        public static readonly Guid idTypeExtraHoursSecondExtraHourNight = new Guid("00000008-0000-4000-8000-000000000006");

        /// <summary>Until the limit.</summary>
        public static readonly Guid idTypeExtraHoursUntilLimit = new Guid("00000008-0000-4000-8000-000000000007");

        /// <summary>After the limit.</summary>
        public static readonly Guid idTypeExtraHoursAfterLimit = new Guid("00000008-0000-4000-8000-000000000008");

        /// <summary>Day.</summary>
        public static readonly Guid idTypeExtraHoursDay = new Guid("00000008-0000-4000-8000-000000000009");

        /// <summary>Night.</summary>
        public static readonly Guid idTypeExtraHoursNight = new Guid("00000008-0000-4000-8000-00000000000a");

        /// <summary>Nocturnal.</summary>
        public static readonly Guid idTypeExtraHoursNocturnal = new Guid("00000008-0000-4000-8000-00000000000b");

        /// <summary>Saturdays.</summary>
        public static readonly Guid idTypeExtraHoursSaturdays = new Guid("00000008-0000-4000-8000-00000000000c");

        /// <summary>Sundays.</summary>
        public static readonly Guid idTypeExtraHoursSundays = new Guid("00000008-0000-4000-8000-00000000000d");

        /// <summary>Holidays.</summary>
        public static readonly Guid idTypeExtraHoursHolidays = new Guid("00000008-0000-4000-8000-00000000000e");

        /// <summary>On a day off.</summary>
        public static readonly Guid idTypeExtraHoursOnDayOff = new Guid("00000008-0000-4000-8000-00000000000f");

        /// <summary>On a day off, at night.</summary>
        public static readonly Guid idTypeExtraHoursOnDayOffNight = new Guid("00000008-0000-4000-8000-000000000010");

        /// <summary>Work on Saturdays.</summary>
        public static readonly Guid idTypeExtraHoursWorkOnSaturdays = new Guid("00000008-0000-4000-8000-000000000011");

        /// <summary>Work on Sundays.</summary>
        public static readonly Guid idTypeExtraHoursWorkOnSundays = new Guid("00000008-0000-4000-8000-000000000012");

        /// <summary>Work on holidays.</summary>
        public static readonly Guid idTypeExtraHoursWorkOnHolidays = new Guid("00000008-0000-4000-8000-000000000013");

        // Work information of a work resume day (WorkInformation).

        /// <summary>Default (not calculated yet).</summary>
        public static readonly Guid idWorkInformationDefault = new Guid("00000009-0000-4000-8000-000000000001");

        /// <summary>Normal day.</summary>
        public static readonly Guid idWorkInformationNormal = new Guid("00000009-0000-4000-8000-000000000002");

        /// <summary>Incomplete day.</summary>
        public static readonly Guid idWorkInformationIncomplet = new Guid("00000009-0000-4000-8000-000000000003");

        /// <summary>Day with extra hours.</summary>
        public static readonly Guid idWorkInformationExtraHours = new Guid("00000009-0000-4000-8000-000000000004");

        // Vacation types (VacationsType).

        /// <summary>Whole day.</summary>
        public static readonly Guid idVacationsDay = new Guid("0000000a-0000-4000-8000-000000000001");

        /// <summary>Morning.</summary>
        public static readonly Guid idVacationsMorning = new Guid("0000000a-0000-4000-8000-000000000002");

        /// <summary>Afternoon.</summary>
        public static readonly Guid idVacationsAfternoon = new Guid("0000000a-0000-4000-8000-000000000003");

        // System audit types (SystemAuditType).

        /// <summary>Action.</summary>
        public static readonly Guid idSystemAuditTypeAction = new Guid("0000000b-0000-4000-8000-000000000001");

        /// <summary>Application start.</summary>
        public static readonly Guid idSystemAuditTypeAppStart = new Guid("0000000b-0000-4000-8000-000000000002");

        /// <summary>Application close.</summary>
        public static readonly Guid idSystemAuditTypeAppClose = new Guid("0000000b-0000-4000-8000-000000000003");

        /// <summary>User login.</summary>
        public static readonly Guid idSystemAuditTypeUserLogin = new Guid("0000000b-0000-4000-8000-000000000004");

        /// <summary>User logout.</summary>
        public static readonly Guid idSystemAuditTypeUserLogout = new Guid("0000000b-0000-4000-8000-000000000005");

        /// <summary>User login error.</summary>
        public static readonly Guid idSystemAuditTypeUserLoginError = new Guid("0000000b-0000-4000-8000-000000000006");

        /// <summary>Create.</summary>
        public static readonly Guid idSystemAuditTypeCreate = new Guid("0000000b-0000-4000-8000-000000000007");

        /// <summary>Read.</summary>
        public static readonly Guid idSystemAuditTypeRead = new Guid("0000000b-0000-4000-8000-000000000008");

        /// <summary>Update.</summary>
        public static readonly Guid idSystemAuditTypeUpdate = new Guid("0000000b-0000-4000-8000-000000000009");

        /// <summary>Delete.</summary>
        public static readonly Guid idSystemAuditTypeDelete = new Guid("0000000b-0000-4000-8000-00000000000a");

        // Other system rows.

        /// <summary>Hour package type: real package hours.</summary>
        public static readonly Guid idTypeHoursPackageRealPackageHours = new Guid("0000000c-0000-4000-8000-000000000001");

        /// <summary>Break type: lunch.</summary>
        public static readonly Guid idBreakTypeLunch = new Guid("0000000c-0000-4000-8000-000000000002");

        /// <summary>Task management profile: task.</summary>
        public static readonly Guid idTaskManagementProfileTask = new Guid("0000000c-0000-4000-8000-000000000003");

        /// <summary>Exception type: odd number of movements.</summary>
        public static readonly Guid idExceptionTypeOddMoviments = new Guid("0000000c-0000-4000-8000-000000000004");

        /// <summary>Device command type: send user to the terminal.</summary>
        public static readonly Guid idCommandsSendUser = new Guid("0000000c-0000-4000-8000-000000000005");

        /// <summary>Export model group: Artsoft.</summary>
        public static readonly Guid idExportModelGroupArtsoft = new Guid("0000000c-0000-4000-8000-000000000006");
    }
}
