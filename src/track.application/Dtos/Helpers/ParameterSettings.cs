/*
 * Holds the application's parameter values in one flat, mutable object. Every member is an
 * auto-property with a public getter and setter, and there are no methods, validation or checks
 * between properties. A new instance starts from the initializers shown below. Every property
 * without one takes its type's default, so numbers start at 0, flags at false, and uninitialized
 * strings, the byte array and the image objects start as null. Callers read and write properties
 * directly, no call order is required, and setting one property never changes another.
 */
using System;
using System.Drawing;
namespace track.application.Dtos.Helpers
{
    /// <summary>
    /// Nothing is read-only or set through a constructor, so a partly filled instance compiles and
    /// runs; for example new ParameterSettings() alone gives TimeBetweenMovs 5, VacationsDays 22,
    /// AntiPassback false and CompanyName null.
    /// </summary>
    public class ParameterSettings
    {
        /// <summary>
        /// Like every int setting here, it accepts any int, including zero and negatives; no range
        /// is enforced when it is assigned.
        /// </summary>
        public int SyncDevicesDate { get; set; }
        public int VerifyDataBaseConnection { get; set; }
        public int AuthenticationTryPermited { get; set; }
        public bool WebAccess { get; set; }
        /// <summary>
        /// Has no initializer, so it is null on a new instance; CompanyLogo, the Company* strings
        /// and ManageIRS are the same, while every string property declared after them starts
        /// non-null.
        /// </summary>
        public string DefaultLookAndFeel { get; set; }
        public bool DiscountExtraHoursOnWorkHours { get; set; }
        /// <summary>
        /// CompanyLogo, CompanyLogoBytes, CompanyLogoBitmap and CompanyLogoImage are four
        /// independent properties: a caller that sets only the bytes still reads null from the
        /// Bitmap and Image until it assigns those too.
        /// </summary>
        public string CompanyLogo { get; set; }
        public byte[] CompanyLogoBytes { get; set; }
        /// <summary>
        /// Bitmap derives from Image, so one Bitmap instance may be assigned to both this and
        /// CompanyLogoImage. Setters store the reference without copying, and the class never
        /// disposes these objects, so their lifetime stays with whoever assigns them.
        /// </summary>
        public Bitmap CompanyLogoBitmap { get; set; }
        public Image CompanyLogoImage { get; set; }
        public string CompanyName { get; set; }
        public string CompanyNIF { get; set; }
        public string CompanyAddress { get; set; }
        public string CompanyZipCode { get; set; }
        public string CompanyCity { get; set; }
        public string CompanyPhone { get; set; }
        public string CompanyFax { get; set; }
        public string CompanyCountry { get; set; }
        public string CompanyEmail { get; set; }
        public string ManageIRS { get; set; }
        public bool IgnoreHolidays { get; set; }
        public bool AutomaticAnalyseMovs { get; set; }
        public bool AutomaticOutOnDayEnd { get; set; }
        public bool SundayFaultsFD { get; set; }
        public bool GprsModule { get; set; }
        public bool GenerateExceptionsOnExtraHours { get; set; }
        public bool ScheduleEntryAndExitHourFixed { get; set; }
        public bool HiddeExtraHoursOnDayWithSchedule { get; set; }
        public int VacationsMinConsecutiveDays { get; set; }
        /// <summary>
        /// RoundExtraHours, RoundExtraHoursPeriod and RoundExtraHoursPeriodUp are separate flags;
        /// nothing here makes the last two depend on the first, so any combination, including all
        /// true or all false, can be stored.
        /// </summary>
        public bool RoundExtraHours { get; set; }
        public bool RoundExtraHoursPeriod { get; set; }
        public bool RoundExtraHoursPeriodUp { get; set; }
        public bool RemoveLunchHour { get; set; }
        public bool RemoveLunchHourIsent { get; set; }
        public bool CheckMovsOnInit { get; set; }
        public bool AutomaticRecalcData { get; set; }
        public bool ShowOnlyOneMovDay { get; set; }
        public bool AllVacationsMarked { get; set; }
        public int PreferenceTimeLimit { get; set; }
        public int SwitchTimeLimit { get; set; }
        /// <summary>
        /// DefaultHourPackage and UseHourPackage are stored independently; either can be true while
        /// the other is false.
        /// </summary>
        public bool DefaultHourPackage { get; set; }
        public bool UseHourPackage { get; set; }
        /// <summary>
        /// The HourPackage*Minutes limits are plain ints with no conversion or rounding here; a
        /// value of 90 is stored as 90 and is never checked against the month or year counterparts.
        /// </summary>
        public int HourPackageMaxDayMinutes { get; set; }
        public int HourPackageMaxMonthMinutes { get; set; }
        public int HourPackageMaxMonthPass { get; set; }
        public int HourPackageMaxQuarterPass { get; set; }
        public bool HourPackageUseAutomaticallyAbsences { get; set; }
        public bool HourPackageUseAutomaticallyDelays { get; set; }
        /// <summary>
        /// The four Sunday flags that follow can all be true at once; the class does not make them
        /// exclusive.
        /// </summary>
        public bool HourPackageDifferentValueSunday { get; set; }
        public bool HourPackageFullDaySunday { get; set; }
        public bool HourPackageHalfDaySunday { get; set; }
        public bool HourPackageFixedValueSunday { get; set; }
        /// <summary>
        /// Keeps its value whatever HourPackageFixedValueSunday holds; the flag and the number are
        /// not linked in this class.
        /// </summary>
        public int HourPackageFixedValueSundayMinutes { get; set; }
        public int HourPackageMinDayMinutes { get; set; }
        public bool HourPackageRoundValues { get; set; }
        public int HourPackageRoundValuesBlock { get; set; }
        /// <summary>
        /// HourPackageRoundLower and HourPackageRoundHigher can be both true or both false; nothing
        /// makes them exclusive or ties them to HourPackageRoundValues.
        /// </summary>
        public bool HourPackageRoundLower { get; set; }
        public bool HourPackageRoundHigher { get; set; }
        public bool HourPackagePermitDiscountFullDayOfAbsence { get; set; }
        public bool HourPackageFullDayHoliday { get; set; }
        public bool HourPackageAutoDisapproveExtraHoursOnApprove { get; set; }
        public bool ExtraHoursDiscountTolerancePeriod { get; set; }
        public bool AbsenceInNotFullWork { get; set; }
        public bool IgnoreExtraHours { get; set; }
        public bool FaultInCaseOfLateEntryOrEarlyExit { get; set; }
        public bool FaultInCaseOfLateEntryOrEarlyExitBreaks { get; set; }
        public bool FaultInCaseOfMissingFixedSchedule { get; set; }
        public bool BreakCountToLateTime { get; set; }
        public bool AllDaysInReports { get; set; }
        public bool DiscountOneHourDinnerAfter20h { get; set; }
        public bool DiscountAbsencesFromExpectedHours { get; set; }
        public bool ShowAddMovimentsPage { get; set; }
        public bool DiscountVacationsIfWork { get; set; }
        public bool HoursPackageAutomaticallyApproved { get; set; }
        public bool HoursPackageNegativeValues { get; set; }
        public int MaxLateMonth { get; set; }
        public bool ShowAbsencesColor { get; set; }
        public bool VacationsWithoutSchedule { get; set; }
        public bool NeedApprovedBySuperior { get; set; }
        /// <summary>
        /// The MaxExtraHours limits for work days, other days, week, month and year are stored
        /// separately; nothing checks that, say, the week value is at least the work-day value.
        /// </summary>
        public int MaxExtraHoursWorkDays { get; set; }
        public int MaxExtraHoursNotWorkDays { get; set; }
        public int MaxExtraHoursWeek { get; set; }
        public int MaxExtraHoursMonth { get; set; }
        public int MaxExtraHoursYear { get; set; }
        public int HourPackageMaxYearMinutes { get; set; }
        public int HourPackageMaxYearMinutesNegative { get; set; }
        public int HourPackageYearTransitionMinutes { get; set; }
        public bool ExtraHoursSundayFullTime { get; set; }
        public int TaskManagementIndexType { get; set; }
        public int TaskManagementIndexValue { get; set; }
        public bool PlaySounds { get; set; }
        public bool RoundParamExtraHours { get; set; }
        /// <summary>
        /// Color.FromArgb with three components builds an opaque color (alpha 255); equal red,
        /// green and blue of 227 give a light gray. Without this initializer the struct would start
        /// as Color.Empty.
        /// </summary>
        public Color DefaultBlankColor { get; set; } = Color.FromArgb(227, 227, 227);
        /// <summary>
        /// An int with an initializer starts at that value on a new instance, 5 here, 12 and 22
        /// below. Assigning 0 replaces it, and there is no fallback to the initial value.
        /// </summary>
        public int TimeBetweenMovs { get; set; } = 5;
        public int HoursToGetNextDayMovements { get; set; } = 12;
        public int VacationsDays { get; set; } = 22;
        /// <summary>
        /// Starts as an empty string rather than null, so string members can be called on it on a
        /// new instance; the setter still accepts null.
        /// </summary>
        public string VacationsCode { get; set; } = "";
        public bool AutoLoadUSBfingers { get; set; }
        public bool AlwaysDiscountLateTime { get; set; }
        public int MinTimeForExtraHours { get; set; }
        public int HourPackageFirstToExtraHours { get; set; }
        public int HourPackageFirstToPackageHours { get; set; }
        public int HoursPackagePercent { get; set; }
        /// <summary>
        /// Initial port value; any int can be stored, including values outside the 0 to 65535 range
        /// of TCP and UDP ports, because nothing here checks it.
        /// </summary>
        public int GprsPort { get; set; } = 4368;
        /// <summary>
        /// DateTime is a struct, so without an initializer it would hold default(DateTime); this
        /// sets a fixed date instead, as do the other DateTime properties initialized the same way
        /// below.
        /// </summary>
        public DateTime TimeCheckMovs { get; set; } = new DateTime(2000, 1, 1);
        public DateTime HourToChangeDay { get; set; } = new DateTime(2000, 1, 1);
        public bool ExtraHoursOnSundayGoesNormal { get; set; }
        public bool ExtraHoursOnSaturdayGoesNormal { get; set; }
        public bool ExtraHoursOnHolidaysGoesNormal { get; set; }
        public bool TasksAreExportedAsEmployees { get; set; }
        public int ToleranceForAssigningTasksToEmployees { get; set; }
        public bool UseLocalTime { get; set; }
        public int NrTryConnectionDevices { get; set; } = 3;
        public int ScalesPublishDay { get; set; } = 1;
        public bool AllowTaskMode { get; set; }
        /// <summary>
        /// Initial port value, like GprsPort, stored without any range check.
        /// </summary>
        public int ServerPort { get; set; } = 8217;
        public string HourPackageDayToUse { get; set; } = "";
        public string HourPackageDayToUseNegative { get; set; } = "";
        public int HourPackageMaxDayMinutesNegative { get; set; }
        public int HourPackageMaxMonthMinutesNegative { get; set; }
        public bool AllowMultiSelect { get; set; }
        /// <summary>
        /// One of the few flags that start true; a new instance has it enabled, while flags without
        /// an initializer start false.
        /// </summary>
        public bool HourPackageShowExtraHours { get; set; } = true;
        public bool CompensatoryBreakCalculatedThroughRestHoursBetweenShifts { get; set; }
        public int ValueToDiscountFromExtraHours { get; set; }
        public string BalanceType { get; set; } = "";
        public bool IgnoreCoordinates { get; set; }
        public bool RequiredApprovalMovementsOutsideSchedule { get; set; }
        public bool RejectedMovementsOutsideScheduleCreateMovementOnSchedule { get; set; }
        public int HourPackageNumberOfMinutesToAccumulateForEachExtraHours { get; set; }
        public bool HourPackageOnlyUnroundedTimeOfExtraHoursCounts { get; set; }
        /// <summary>
        /// The percentage settings are plain ints: nothing limits them to 0 through 100, so a value
        /// such as 150 or -10 is stored unchanged.
        /// </summary>
        public int HourPackageFirstHourPercentage { get; set; }
        public int HourPackageSecondHourPercentage { get; set; }
        public int HourPackageThirdHourPercentage { get; set; }
        public int HourPackageSaturdayPercentage { get; set; }
        public int HourPackageSundayPercentage { get; set; }
        public int HourPackageHolidayPercentage { get; set; }
        public bool AllWorkingTimeOutsideTheSchedulePeriodIsConsideredExtraHours { get; set; }
        public bool HourPackageNeedEmployeeJustification { get; set; }
        public int ToleranceNightWork { get; set; }
        /// <summary>
        /// Starts true, unlike most flags here; ToleranceCountToEarlyExit below also starts true,
        /// and the two are set independently.
        /// </summary>
        public bool ToleranceCountToLateEntry { get; set; } = true;
        public string NightWorkCode { get; set; } = "";
        public int TimeToRemoveOnDayWithoutSchedule { get; set; }
        public int MinWorkTimeOnDayWithoutScheduleToRemoveTime { get; set; }
        public bool MachinesSelectedInSectorsMovements { get; set; }
        public int HourPackageHolidayFixedValue { get; set; }
        public int HourPackageHolidayMinTimeToUseFixedValue { get; set; }
        public bool RoundExtraHoursUp { get; set; }
        public bool HolidayAsNormalDayIfEmployeeHasSchedule { get; set; }
        public bool OnlyShowToRolesOnlyIsDataDaysWithErrors { get; set; }
        public bool NeedTaskManagementSectorsMovementsApproval { get; set; }
        public bool NeedMobileTaskManagementMovementsApproval { get; set; }
        public int AutomaticallyApproveTaskManagementMovementsAfterXDays { get; set; }
        public bool TimeBeforeOrAfterScheduleAsDayOff { get; set; }
        public bool RequiredObservationOnMobile { get; set; }
        public bool AllowCanteenMode { get; set; }
        public bool AddAbsenceIfNoBreakMovements { get; set; }
        public bool AutomaticMovements { get; set; }
        public bool AutomaticTaskMovements { get; set; }
        public bool AutomaticMovementsInBackGround { get; set; }
        public int MinimumDistanceCheckAutomaticMovements { get; set; }
        public int MinimumTimeCheckAutomaticMovements { get; set; }
        /// <summary>
        /// Same fixed DateTime initializer as TimeCheckMovs, so ExtraHourNightShift and
        /// ExtraHourNightShiftEnd start equal; nothing here requires the end to differ from or
        /// follow the start.
        /// </summary>
        public DateTime DoNotCountExtraHoursBefore { get; set; } = new DateTime(2000, 1, 1);
        public DateTime ExtraHourNightShift { get; set; } = new DateTime(2000, 1, 1);
        public DateTime ExtraHourNightShiftEnd { get; set; } = new DateTime(2000, 1, 1);
        public int MinimumWokTimeToCountMeal { get; set; }
        public int MinimumWokTimeOnDayOffToCountMeal { get; set; }
        public bool AddAbsenceIfBreakLongerThanDuration { get; set; }
        /// <summary>
        /// ApprovalByLevels and its Vacations, Absences and Moviments variants, plus
        /// ApprovalByLevelsExtraHours further down, are independent flags; a variant can be true
        /// while ApprovalByLevels is false.
        /// </summary>
        public bool ApprovalByLevels { get; set; }
        public bool ApprovalByLevelsVacations { get; set; }
        public bool ApprovalByLevelsAbsences { get; set; }
        public bool ApprovalByLevelsMoviments { get; set; }
        public int NumberDaysRaiseApprovalLevel { get; set; }
        /// <summary>
        /// RequiredNumberOfApprovals is a flag and NumberOfApprovals a separate count; the count is
        /// kept even when the flag is false, and it can be 0 or negative.
        /// </summary>
        public bool RequiredNumberOfApprovals { get; set; }
        public int NumberOfApprovals { get; set; }
        public bool ApprovalVacationsRequired { get; set; }
        public bool ApprovalAbsencesRequired { get; set; }
        public bool ApprovalMovimentsRequired { get; set; }
        public bool ApprovalExtraHoursRequired { get; set; }
        public bool ApprovalNewEmployeesRequired { get; set; }
        public bool ApprovalEditEmployeesRequired { get; set; }
        public bool ApprovalDeleteEmployeesRequired { get; set; }
        public int TimeBetweenAccessMovs { get; set; }
        public bool AutomaticApproveSystemFaults { get; set; }
        public bool WorkHoursOnlyInScheduleTime { get; set; }
        public bool ApprovalLevelUp { get; set; }
        public bool AbsenceInNotApprove { get; set; }
        public bool AccessTimeMovimentWithWorkCode { get; set; }
        public int TimeIgnoreTaskMovs { get; set; }
        public bool AutomaticCloseTask { get; set; }
        public bool AutomaticStartAssiduity { get; set; }
        public bool HourPackagePermitDiscountEffectiveWorkLessThanExpectedWork { get; set; }
        public bool FullEffectiveHours { get; set; }
        public bool IgnoreMovimentsDateGreaterThanToday { get; set; }
        public bool NeedToBeInZoneForMovimentsBeAccepted { get; set; }
        public bool IgnoreSecondsOfMovements { get; set; }
        public bool LoginAD { get; set; }
        public bool SendToCloud { get; set; }
        public bool UseMonitor { get; set; }
        public bool HourPackageNotCountNightWork { get; set; }
        public int MinExtraHoursWorkDays { get; set; }
        public int MaxAbsencesWorkDays { get; set; }
        public bool TypologyExtraHoursOnlyOnDaysWithoutSchedule { get; set; }
        public bool AddMonthlyAbsence { get; set; }
        public bool DoNotRegenerateSystemAbsencesAfterManualDeletion { get; set; }
        public bool MovimentsDashboardShowOnlyLastMov { get; set; }
        public int MovimentsDashBoardNumberDays { get; set; }
        /// <summary>
        /// Starts as the IPv4 loopback address, so a new instance refers to the local machine until
        /// assigned; the text is never parsed or validated as an address.
        /// </summary>
        public string IpServer { get; set; } = "127.0.0.1";
        /// <summary>
        /// Starts at 10 on a new instance; like the other ints it can be set to 0 or a negative
        /// value without error.
        /// </summary>
        public int TimeToCheckOnStart { get; set; } = 10;
        public string PathBackupDB { get; set; } = "";
        public string DBName { get; set; } = "";
        public int StartDayOfPeriod { get; set; }
        public int NumberOfDaysToChangePeriod { get; set; }
        /// <summary>
        /// Starts as a Windows time zone identifier; it is stored only as text and is never
        /// resolved or checked against the zones on the system.
        /// </summary>
        public string GmtTime { get; set; } = "GMT Standard Time";
        public bool AllowEmployeesChangeBackVacations { get; set; }
        public bool SmtpSsl { get; set; }
        public bool SmtpUseCredentials { get; set; }
        public int SmtpTimeout { get; set; }
        public bool Need2FA { get; set; }
        public int NumberMinutes2FA { get; set; }
        public bool Send2FAByEmail { get; set; }
        public bool Send2FABySMS { get; set; }
        public bool SmtpRelay { get; set; }
        public bool SendEmailsInHtml { get; set; }
        public bool PortalUseDemo { get; set; }
        public bool PortalHideExtraHours { get; set; }
        public bool PortalHalfDayVacations { get; set; }
        public bool PortalUnmarkVacations { get; set; }
        public bool PortalShowBirthdays { get; set; }
        public bool PortalShow3NamesBirthday { get; set; }
        public bool PortalOnlyViewPersonalData { get; set; }
        public bool PortalDateBirthAutomaticApprove { get; set; }
        public bool PortalGenderAutomaticApprove { get; set; }
        public bool PortalMaritalStatusAutomaticApprove { get; set; }
        public bool PortalIdentityTicketAutomaticApprove { get; set; }
        public bool PortalIdentityTicketDateAutomaticApprove { get; set; }
        public bool PortalIdentityTicketCityAutomaticApprove { get; set; }
        public bool PortalFiscalNumberAutomaticApprove { get; set; }
        public bool PortalSocialSecurityAutomaticApprove { get; set; }
        public bool PortalPassportNumberAutomaticApprove { get; set; }
        public bool PortalDependenceNumberAutomaticApprove { get; set; }
        public bool PortalNumberOfChildsAutomaticApprove { get; set; }
        public bool PortalNationalityAutomaticApprove { get; set; }
        public bool PortalAcademicDegreeAutomaticApprove { get; set; }
        public bool PortalNibAutomaticApprove { get; set; }
        public bool PortalAddressAutomaticApprove { get; set; }
        public bool PortalPostalCodeAutomaticApprove { get; set; }
        public bool PortalCityAutomaticApprove { get; set; }
        public bool PortalPersonalHousePhoneAutomaticApprove { get; set; }
        public bool PortalPersonalMobilePhoneAutomaticApprove { get; set; }
        public bool PortalPersonalEmailAutomaticApprove { get; set; }
        public bool PortalEmergencyName1AutomaticApprove { get; set; }
        public bool PortalEmergencyPhone1AutomaticApprove { get; set; }
        public bool PortalEmergencyName2AutomaticApprove { get; set; }
        public bool PortalEmergencyPhone2AutomaticApprove { get; set; }
        public bool PortalShowInfoHumanResources { get; set; }
        public bool PortalShowWidgetAlerts { get; set; }
        public bool PortalShowWidgetNews { get; set; }
        public bool PortalShowWidgetMoviments { get; set; }
        public bool PortalShowWidgetOccupation { get; set; }
        public bool PortalShowWidgetContingents { get; set; }
        public bool PortalShowWidgetDevices { get; set; }
        public bool PortalShowWidgetMail { get; set; }
        public bool PortalShowWidgetAudit { get; set; }
        public bool PortalShowWidgetComms { get; set; }
        public bool PortalShowWidgetOccupationDevice { get; set; }

        public bool PortalShowWidgetExceptions { get; set; }
        public bool PortalShowWidgetOccupationZones { get; set; }
        public bool PortalShowWidgetMonthResume { get; set; }
        public bool PortalShowWidgetVacations { get; set; }
        public bool PortalShowWidgetWeekSchedule { get; set; }
        public bool PortalShowWidgetPerformance { get; set; }
        public bool PortalShowWidgetBirthdays { get; set; }
        public int LimitDepartmentVacations { get; set; }
        /// <summary>
        /// Port 25 is the standard SMTP port; like the other port settings it is not range-checked.
        /// </summary>
        public int SmtpPort { get; set; } = 25;
        public string SmtpServer { get; set; } = "";
        public string SmtpLogin { get; set; } = "";
        public string SmtpPassword { get; set; } = "";
        public string SmtpEmail { get; set; } = "";
        public string SmtpName { get; set; } = "";
        public string PortalPasswordRegex { get; set; } = "";
        public bool TimeMovementsClassifiedWithWorkCode { get; set; }
        public bool ApprovalOlderVacationsRequired { get; set; }
        public bool VacationsDifferentColorsWhenMovements { get; set; }
        public bool VacationsAlertsWhenMovements { get; set; }
        public bool DontAllowCancelApprovedVacations { get; set; }
        public bool ApprovalByLevelsExtraHours { get; set; }
        public bool MovementsInToleranceCountToWork { get; set; }
        public bool ShowExpectedHoursInAllReportDays { get; set; }
        /// <summary>
        /// Starts at a DateTime far in the future, unlike the shared fixed date used by the other
        /// DateTime properties; System.DateTime names the same type that those properties use.
        /// </summary>
        public System.DateTime DateOfNextProofOfLife { get; set; } = new System.DateTime(2999, 1, 1);
        public bool MovementsInBreakToleranceCountToWork { get; set; }
        public bool AllowSelectAllEmployeesInMobileMultipleMovements { get; set; }
        public string CustomReportHeaderText { get; set; } = "";
        public string DefaultDomainName { get; set; } = "";
        /// <summary>
        /// Starts true, as do DefaultShowPopupsVacations, ShowEmployeeNameOnWarningsOfDashboard and
        /// ShowBlankSpacesInOddMovements below; a caller must assign false to turn them off.
        /// </summary>
        public bool ShowBirthdayInformation { get; set; } = true;
        public bool AddAbsencesAndExtraHoursInExemptSchedules { get; set; }
        public int NumberOfMonthsToKeepInEticadataTasksIntegration { get; set; }
        public bool DefaultShowPopupsVacations { get; set; } = true;
        public int IgnoreAllMovimentsBetweenSeconds { get; set; }
        public bool ShowDetailedInformationInOutMobileMovements { get; set; }
        public bool UseScheduleTimeIfMovementsInTolerancePeriod { get; set; }
        public bool RemoveToleranceTimeFromExtraHours { get; set; }
        /// <summary>
        /// RoundEffectiveWork, RoundEffectiveWorkUp and RoundEffectiveWorkTime are independent, as
        /// are the RoundTaskWork trio; the time value is kept even when its rounding flag is false,
        /// and 0 is accepted.
        /// </summary>
        public bool RoundEffectiveWork { get; set; }
        public bool RoundEffectiveWorkUp { get; set; }
        public int RoundEffectiveWorkTime { get; set; }
        public bool RoundTaskWork { get; set; }
        public bool RoundTaskWorkUp { get; set; }
        public int RoundTaskWorkTime { get; set; }
        public bool ShowActiveDirectoryLoginPage { get; set; }
        public bool ShowRhNumberInsteadNumberOnReports { get; set; }
        public bool AllowToSendWarningsToAll { get; set; }
        /// <summary>
        /// Starts at 1 on a new instance; nothing limits it to a day-of-month range.
        /// </summary>
        public int FirstDayOfProcessingExtraHoursUntilAndAfterLimit { get; set; } = 1;
        public bool EmployeesOnlyEditWarningsCreatedByThem { get; set; }
        public bool ToleranceCountToEarlyExit { get; set; } = true;
        public bool OnlyAppearWarningsCreatedAndSentToEmployee { get; set; }
        public bool ShowEmployeeNameOnWarningsOfDashboard { get; set; } = true;
        public bool ToleranceTimeDoesNotCountToEffectiveHours { get; set; }
        public bool ShowBlankSpacesInOddMovements { get; set; } = true;
        public bool ShowEmployeesDepartmentInAllReports { get; set; }
        public bool AllowMultipleTasksSimultaneously { get; set; }
        public bool RequiredMaterialRequestOptions { get; set; }
        public int NumberDaysToJustifyAbsences { get; set; }
        public bool AddFullDayAbsenceOnMaxLate { get; set; }
        public bool HourPackageRoundUp { get; set; }
        public bool HoursOnSaturdayCountDouble { get; set; }
        /// <summary>
        /// These Azure AD strings start as string.Empty, which leaves them non-null just as the ""
        /// initializers do. They keep their values whatever AzureAdEnabled holds.
        /// </summary>
        public string AzureAdIdpLoginUrl { get; set; } = string.Empty;
        public string AzureAdIdpEntityId { get; set; } = string.Empty;
        public string AzureAdIdpLogoutUrl { get; set; } = string.Empty;
        public string AzureAdSpEntityId { get; set; } = string.Empty;
        public string AzureAdCertificateFile { get; set; } = string.Empty;
        public bool ValidateEmployeeEnable { get; set; }
        public bool ValidateEmployeeIdentityTicketDate { get; set; }
        public bool ValidateEmployeeAptitudeExams { get; set; }
        public bool ValidateEmployeeA1 { get; set; }
        public bool AzureAdEnabled { get; set; }
        public bool AntiPassbackEmployees { get; set; }
        public bool AntiPassback { get; set; }
        public bool AntiPassbackReset { get; set; }
        public int NumberOfDaysToCalcCapacity { get; set; } = 1;
        /// <summary>
        /// MinIntervalVisitors and MaxIntervalVisitors both start at 1, so min equals max on a new
        /// instance; nothing stops min from exceeding max after assignment.
        /// </summary>
        public int MinIntervalVisitors { get; set; } = 1;
        public int MaxIntervalVisitors { get; set; } = 1;
        public DateTime AntiPassbackTime { get; set; } = new DateTime(2000, 1, 1);
        /// <summary>
        /// The three AllowAccessOn flags start true, so a new instance allows all three until a
        /// caller sets them false.
        /// </summary>
        public bool AllowAccessOnAbsences { get; set; } = true;
        public bool AllowAccessOnHolidays { get; set; } = true;
        public bool AllowAccessOnVacations { get; set; } = true;
        /// <summary>
        /// The color settings from here on are strings, unlike DefaultBlankColor, which is a Color;
        /// they start non-null and are never parsed into colors in this class.
        /// </summary>
        public string VacationsTextColor { get; set; } = "";
        public string VacationsBackColor { get; set; } = "";
        public string DescriptionToAppearInDaysWithoutSchedule { get; set; } = "";
        public string WeekendsBackColor { get; set; } = "";
        public string WeekendsTextColor { get; set; } = "";
        public string HolidaysBackColor { get; set; } = "";
        public string HolidaysTextColor { get; set; } = "";
        public string ExceptionsBackColor { get; set; } = "";
        public string ExceptionsTextColor { get; set; } = "";
        public string ApprovalsBackColor { get; set; } = "";
        public string ApprovalsTextColor { get; set; } = "";
        /// <summary>
        /// ToleranceEntry and ToleranceOut start at the same fixed DateTime as the other DateTime
        /// settings and are assigned independently.
        /// </summary>
        public DateTime ToleranceEntry { get; set; } = new DateTime(2000, 1, 1);
        public DateTime ToleranceOut { get; set; } = new DateTime(2000, 1, 1);
        public bool OpenButtonsVisible { get; set; }
        public string VacationsTextColorWhenMovements { get; set; } = "";
        public string VacationsBackColorWhenMovements { get; set; } = "";
        public string DefaultSchedule { get; set; } = "";
        public string HourPackageDaysToUseNumberOfMinutesToAccumulateForEachExtraHours { get; set; } = "";
        public bool ShowNameInDashboardEmployees { get; set; }
        public bool DoNotDiscountInSameSchedule { get; set; }
        public int TimeCheckBefore { get; set; }
        public string DefaultVisitorGroups { get; set; } = string.Empty;
        public int TimeToAllowVisitorAccessMovements { get; set; } = 1;
        /// <summary>
        /// Starts at 1; like every int setting here it accepts 0 or a negative value without error.
        /// </summary>
        public int TimeInSecondsToRefreshCountPeopleDashboard { get; set; } = 1;
    }
}
