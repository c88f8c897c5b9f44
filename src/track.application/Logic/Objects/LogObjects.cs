/*
 * Holds two value-only enums. ListMenus gives each named entry a fixed integer; its entries are
 * laid out in groups marked by regions and indentation, and explicit values open many of those
 * groups. SortDirection is a two-member Asc/Desc enum. Neither type carries behavior, so any
 * meaning of these numbers lies in the code that casts or compares them.
 */
namespace track.application.Logic.Objects
{
    #region ListMenus
    /// <summary>
    /// Each integer from 0 through 216 belongs to exactly one member, with no gaps and no
    /// duplicates. Every explicit value here equals what implicit numbering would already give, so
    /// the pinned values act as checkpoints. If a member is inserted inside an implicit run, later
    /// members shift up until the next pinned value, and two members can then end up with the same
    /// number.
    /// </summary>
    public enum ListMenus
    {
        #region Home
        /// <summary>
        /// Home is 0, which makes it default(ListMenus) for any unassigned field of this type.
        /// </summary>
        Home = 0,
        #endregion

        #region Monitor
        Monitor = 1,
        Statistics,
        MovimentsDashboard,
        #endregion Monitor

        #region Employees
        /// <summary>
        /// The explicit 4 follows MovimentsDashboard at 3. EmployeesCreate through EmployeeSuperior
        /// then count up from 5 to 20; the deeper indentation is visual only and does not affect
        /// values.
        /// </summary>
        Employees = 4,
            EmployeesCreate,
            EmployeesUpdate,
            EmployeesApprovals,
            HistoricDataChanged,
            EmployeesAbsences,
            EmployeesAbsencesApprovals,
            EmployeesVacations,
            EmployeesVacationsApprovals,
            EmployeesVacationsNotAllowed,
            MarksEmployees,
            EmployeesSchedule,
            EmployeeMoviments,
            MovementsApprovals,
            EmployeesWorkResume,
            EmployeesWorkResumeExtraHours,
            EmployeeSuperior,
        #endregion Employees

        #region Reports
        /// <summary>
        /// 21 follows EmployeeSuperior at 20, and this group ends with ReportEmpRegister at 28.
        /// </summary>
        ReportAllEmployee = 21,
            ReportOneEmployee,
            ReportBirthdays,
            ValidityOfContracts,
            ReportCareerFunction,
            ReportTraining,
            ReportSalary,
            ReportEmpRegister,
            #endregion Reports

            #region PackageHours
            /// <summary>
            /// 29 follows ReportEmpRegister at 28, and the run ends with
            /// PackageHoursReportDetailsPeriod at 35.
            /// </summary>
            PackageHours = 29,
            PackageHoursAvailable,
            PackageHoursApprovals,
            PackageHoursManuals,

            PackageHoursReportDayResume,
            PackageHoursReportTotalsPeriod,
            PackageHoursReportDetailsPeriod,
            #endregion PackageHours

            #region Schedules
            /// <summary>
            /// Schedules at 36 starts the longest unpinned run: 106 members, through
            /// ReportSystemAudit at 141, before Parameters is pinned at 142. Adding one member
            /// anywhere in this run moves ReportSystemAudit to 142, the same value as Parameters.
            /// C# accepts duplicate enum values without an error.
            /// </summary>
            Schedules = 36,
                SchedulesCreate,
                SchedulesUpdate,
                SchedulesDelete,
                ConsultSchedule,

                Profiles,
                    ProfilesConsult,
                    SequencialWorkPlane,
                    ApplySequentialWorkPlane,

                ServiceScales,
                    ServiceScalesCreate,
                    ServiceScalesUpdate,
                    ConsultScales,
                    Services,

                SchoolSchedules,
                    SchoolSchedulesCreate,
                    SchoolSchedulesUpdate,
                    SchoolSchedulesScales,
                    SchoolSchedulesReport,

                Exceptions,
                    ExceptionsTreatment,

                ChangeSchedules,
                    ChangeSchedulesPeriod,

                Holidays,

            ReportScales,

            ReportChanges,
            ReportWeekSchedule,
            ReportMonthSchedule,
            ReportYearSchedule,
            
            /// <summary>
            /// Devices (65) and Alerts (70) still sit inside the Schedules region. Regions only
            /// fold text in the editor and play no part in numbering.
            /// </summary>
            Devices,
                AddDevices,
                SearchAndEditDevices,
                DevicesEmployees,
                DevicesMovements,

            Alerts,
                AlertsCreate,
                AlertsUpdate,
                AlertsDelete,
            #endregion Schedules

            #region Construction
            Constructions,
                ConstructionsCreate,
                ConstructionsUpdate,
                ConstructionsDelete,
                ConstructionsDevices,
                ReportConstructionsCostCenter,
                ReportConstructionsEmployees,
            #endregion

            #region Buzzer
            Buzzer,
                BuzzerCreate,
                BuzzerUpdate,
                BuzzerDelete,
            #endregion

            #region Service
            Service,
                ServiceCreate,
                ServiceUpdate,
                ServiceDelete,
            #endregion

            #region TaskManagement
            /// <summary>
            /// Worked from Schedules at 36, TaskManagementProduction lands at 89, and this group
            /// ends with TaskManagementReportResume at 111.
            /// </summary>
            TaskManagementProduction,
            TaskManagementDashboard,
            TaskManagement,
                TaskManagementCreate,
                TaskManagementUpdate,
                TaskManagementDelete,
            TaskManagementMachines,
                TaskManagementMachinesCreate,
                TaskManagementMachinesUpdate,
                TaskManagementMachinesDelete,
            TaskManagementProfile,
            TaskManagementDevices,
            TaskManagementExceptions,
            TaskManagementUnit,
            TaskManagementScheduling,
            TaskManagementMovements,
            TaskManagementReportEmployees,
            TaskManagementReportTask,
            TaskManagementReportCode,
            TaskManagementReportTaskDetails,
            TaskManagementReportProduction,
            TaskManagementReportPackageHours,
            TaskManagementReportResume,
            #endregion TaskManagement

            #region Payroll
            /// <summary>
            /// OrdainedSheet is 112 and IRS is 115.
            /// </summary>
            OrdainedSheet,
            Payroll,
            SocialSecurity,
            IRS,
            #endregion Payroll

            #region ReportsProcess
            /// <summary>
            /// ReportWorkDays is 116, and this run ends with ReportSystemAudit at 141.
            /// </summary>
            ReportWorkDays,
            ReportWorkHours,
            ReportMonthResume,
            ReportMealAllowance,
            ReportExtraHours,
            ReportExtraHoursTyped,
            ReportNightShift,
            ReportExtraHoursSpecial,
            ReportExtraHoursDetails,
            ReportBalances,
            ReportTotalDetails,
            ReportVacations,
            ReportEmployeeFaults,
            ReportAbsencesTypes,
            ReportAllAbsences,
            ReportAbsenteeism,
            ReportAllMovs,
            ReportAccessMoviment,
            ReportWorkResume,
            ReportEfectiveWork,
            ReportSimple,
            ReportWeekWork,
            ReportAbsencesExceptions,
            ReportMovimentsFromDevice,
            ReportAccumulatedPerWeek,
            ReportSystemAudit,
            #endregion ReportsProcess

            #region Parameters
            /// <summary>
            /// Pinned at 142, exactly one past ReportSystemAudit, so the long run above currently
            /// has no collision.
            /// </summary>
            Parameters = 142,
            PackageHoursConfigurations,
            VacationsConfigurations,
            #endregion Parameters

            #region ImportExport
            ImportExport = 145,
            #endregion ImportExport

            #region Settings
            /// <summary>
            /// Users through TypesAbsences each carry an explicit value, 146 to 161, so reordering
            /// these lines does not change their numbers.
            /// </summary>
            Users = 146,
            Roles = 147,
            Nationalities = 148,
            Cities = 149,
            Countries = 150,
	        Departments = 151,
            CostCenter = 152,
            AcademicDegree = 153,
            AptitudeExams = 154,
            Contracts = 155,
            Skills = 156,
            CareerFunctions = 157,
            OperationalRequirements = 158,
            Contingents = 159,
            BreaksTypes = 160,
            TypesAbsences = 161,
                /// <summary>
                /// These three continue from 161 as 162, 163 and 164, which is why TypeExtraHours
                /// can be pinned at 165 without a clash.
                /// </summary>
                TypesAbsencesCreate,
                TypesAbsencesUpdate,
                TypesAbsencesSend,

            TypeExtraHours = 165,
            #endregion Settings

            #region Reports
            /// <summary>
            /// Reports is 166, and the members below run to ReportEmployeeDayResumeFilterByDevices
            /// at 181.
            /// </summary>
            Reports = 166,
                AccumulatedPerDevice,
                ReportDeviceCommunications,
                TemperatureDashboard,
                TemperatureReport,
                EmployeesTreatment,
                EmployeesDataAssignment,
                ReportAccumulatedPerZone,
                ReportEmployeeDayResumeWithoutSchedule,
                EmployeesOlderVacationsApprovals,
                ReportVacationsOverall,
                ReportMovimentsDescription,
                MovimentsReasons,
                ShowEmployeeWorkResumeExtraHoursDetails,
                ReportSchedulesMonthWithTotals,
                ReportEmployeeDayResumeFilterByDevices,
            #endregion Reports

            #region Rounds
            /// <summary>
            /// PatrolPoints is 182 and PatrolReportMovements is 190, leaving 191 free for the
            /// pinned ReportAccumulatedPackageHours.
            /// </summary>
            PatrolPoints = 182,
            PatrolEvents,
            PatrolRoute,
            PatrolRouteCreate,
            PatrolRouteUpdate,
            PatrolRouteDelete,
            PatrolSendToDevices,
            PatrolMovements,
            PatrolReportMovements,
            #endregion Rounds

            ReportAccumulatedPackageHours = 191,

            #region Sectors
            /// <summary>
            /// Sectors is 192 and ReportSectorTime is 199, right before the pinned 200.
            /// </summary>
            Sectors = 192,
            SectorsCreate,
            SectorsUpdate,
            SectorsDelete,
            ReportTaskSector,
            ReportEmployeesSector,
            ReportMachinesSector,
            ReportSectorTime,
            #endregion

            /// <summary>
            /// From 200 the numbering is implicit to the end, finishing with
            /// ReportMonthResumeWithExtraHours at 216. A member appended after it gets 217 without
            /// moving any existing value.
            /// </summary>
            ReportEmployeesByDevice = 200,
            PackageHoursToJustificationByEmployee,
            AddMovementUsb,
            ProofOfLifeDashboard,
            ProofOfLifeReportStatistics,
            ProofOfLifeReport,
            ProofOfLifeReportEmployees,
            ReportEmpRegisterProofOfLife,
             Timesheet,
             ReportTaskEmployee,
             TotalsPerEmployee,
             ReportMonthlyTimeSheet,
             EmployeesCostCenterAllocation,
             ReportSGACustomExcel,
             ReportAuditLog,
             EmployeeChangeHistory,
             ReportMonthResumeWithExtraHours
    }
    #endregion ListMenus

    #region SortDirection
    /// <summary>
    /// Asc is 0 and Desc is 1, so default(SortDirection) is Asc.
    /// </summary>
    public enum SortDirection
    {
        Asc, Desc
    }
    #endregion
}
