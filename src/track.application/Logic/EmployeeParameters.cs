/*
 * Builds the effective settings for one employee by layering values. InitialiseClassVariables
 * fills EmployeeParametersDto with fixed defaults and with copies of the global parameters held by
 * the logic context. GetEmployeeParameters then overlays flags from the EmployeeDto and name/value
 * rows read through the CRUD service. That single mutable EmployeeParametersDto is the state the
 * loaders, LoadPackageHourDay and the save path share: LoadParameters can swap in an object built
 * elsewhere, and LoadPackageHourDay derives a per-date flag from whichever object is current.
 * SaveEmployeeParameters goes the other way, turning the current settings back into string
 * name/value lists under the same key spellings the loaders match, while GetUserRolesAndParameters
 * stands apart from that state and returns the mobile functions a user's role allows.
 */
using track.application.Dtos.Helpers;
using track.application.Helpers;
using track.application.Interfaces;
using track.domain;
using track.domain.Entities;
using track.domain.Helpers;
using static track.infrastructure.logging.AppLog;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace track.application.Logic
{
    /// <summary>
    ///     Class to obtain all employee parameters
    /// </summary>
    public class EmployeeParameters
    {
        /// <summary>
        /// Source of the global parameters that seed the defaults, of the CRUD service used for
        /// every read, and of the settings and hour-package repositories that
        /// SaveEmployeeParameters writes through.
        /// </summary>
        private readonly ILogicContext _logic;

        /// <summary>
        /// Current effective settings. It is a reference type, since its properties are assigned
        /// through this property, so every method here mutates the same object in place and any
        /// caller holding that reference sees the changes. Within this class only LoadParameters
        /// replaces it, though the setter is public.
        /// </summary>
        public EmployeeParameterSettings EmployeeParametersDto { get; set; }

        public EmployeeParameters(ILogicContext logic)
        {
            _logic = logic;
            // Starts with a fresh settings object, but none of the global-derived defaults are
            // applied until InitialiseClassVariables or GetEmployeeParameters runs. Until then it
            // holds only what EmployeeParameterSettings sets up itself.
            EmployeeParametersDto = new EmployeeParameterSettings();
        }

        /// <summary>
        ///     Initialize all class variables
        /// </summary>
        public void InitialiseClassVariables()
        {
            // Resets fields on the existing object rather than creating a new one, so an object
            // handed in earlier through LoadParameters is overwritten as well. The per-employee
            // flags start from fixed literals here; the global parameters are not consulted for
            // them.
            EmployeeParametersDto.MandatoryToMake2Movements = false;
            EmployeeParametersDto.MandatoryToMake4Movements = false;
            EmployeeParametersDto.DifferentTypeExtraHours = false;
            EmployeeParametersDto.DifferentParameters = false;
            EmployeeParametersDto.DifferentPackageHoursConfigurations = false;
            // The night-shift bounds start as the global values. GetEmployeeParameters replaces
            // them only when the employee has DifferentParameters set.
            EmployeeParametersDto.ExtraHourNightShift = _logic.Parameters.ParametersDto.ExtraHourNightShift;
            EmployeeParametersDto.ExtraHourNightShiftEnd = _logic.Parameters.ParametersDto.ExtraHourNightShiftEnd;
            EmployeeParametersDto.MinExtraHoursToExport = 0;
            // The allow-style movement flags start true and the obligation flags below start
            // false. An employee parameter row can override each of them without any
            // DifferentParameters check.
            EmployeeParametersDto.AllowMobileMovement = true;
            EmployeeParametersDto.AllowPortalMovement = true;
            EmployeeParametersDto.AllowTeleworkMovement = true;
            EmployeeParametersDto.AllowDrag = true;
            EmployeeParametersDto.NotAllowRemoveSendPosition = true;
            EmployeeParametersDto.NeedToSendDetails = false;
            // Fixed default zone string, used until an employee gmtTime row replaces it. Unlike
            // most settings here, it is not taken from the global parameters.
            EmployeeParametersDto.GmtTime = "GMT Standard Time";
            EmployeeParametersDto.RequiredApprovalMovementsOutsideSchedule = false;
            // Copied from the globals because, like the night-shift bounds, the employee override
            // for this key is honoured only when DifferentParameters is set.
            EmployeeParametersDto.RejectedMovementsOutsideScheduleCreateMovementOnSchedule = _logic.Parameters.ParametersDto.RejectedMovementsOutsideScheduleCreateMovementOnSchedule;
            EmployeeParametersDto.AllowOfflineMovements = true;
            EmployeeParametersDto.SendDriveStatus = false;
            EmployeeParametersDto.MandatoryChooseTask = false;
            EmployeeParametersDto.OneMoveADay = false;
            EmployeeParametersDto.TwoMovesADay = false;
            EmployeeParametersDto.FourMovesADay = false;
            EmployeeParametersDto.NotShowMap = false;
            // HoursPackage starts off. Within this method's counterpart GetEmployeeParameters, it
            // is switched on only when the global UseHourPackage is set and the employee record
            // has the package.
            EmployeeParametersDto.HoursPackage = false;
            // Every hour-package setting from here down starts as a copy of the global value. An
            // employee without per-employee package configuration therefore ends up with exactly
            // the global package rules.
            EmployeeParametersDto.HoursPackageAutomaticallyApproved = _logic.Parameters.ParametersDto.HoursPackageAutomaticallyApproved;
            EmployeeParametersDto.HoursPackageNegativeValues = _logic.Parameters.ParametersDto.HoursPackageNegativeValues;
            EmployeeParametersDto.HourPackageDayToUse = _logic.Parameters.ParametersDto.HourPackageDayToUse;
            EmployeeParametersDto.HourPackageDayToUseNegative = _logic.Parameters.ParametersDto.HourPackageDayToUseNegative;
            EmployeeParametersDto.HourPackagePermitDiscountEffectiveWorkLessThanExpectedWork = _logic.Parameters.ParametersDto.HourPackagePermitDiscountEffectiveWorkLessThanExpectedWork;
            EmployeeParametersDto.HourPackageUseAutomaticallyAbsences = _logic.Parameters.ParametersDto.HourPackageUseAutomaticallyAbsences;
            EmployeeParametersDto.HourPackageUseAutomaticallyDelays = _logic.Parameters.ParametersDto.HourPackageUseAutomaticallyDelays;
            EmployeeParametersDto.HourPackagePermitDiscountFullDayOfAbsence = _logic.Parameters.ParametersDto.HourPackagePermitDiscountFullDayOfAbsence;
            EmployeeParametersDto.HourPackageMaxDayMinutes = _logic.Parameters.ParametersDto.HourPackageMaxDayMinutes;
            EmployeeParametersDto.HourPackageMaxMonthMinutes = _logic.Parameters.ParametersDto.HourPackageMaxMonthMinutes;
            EmployeeParametersDto.HourPackageMaxMonthPass = _logic.Parameters.ParametersDto.HourPackageMaxMonthPass;
            EmployeeParametersDto.HourPackageMaxYearMinutes = _logic.Parameters.ParametersDto.HourPackageMaxYearMinutes;
            EmployeeParametersDto.HourPackageMaxYearMinutesNegative = _logic.Parameters.ParametersDto.HourPackageMaxYearMinutesNegative;
            EmployeeParametersDto.HourPackageYearTransitionMinutes = _logic.Parameters.ParametersDto.HourPackageYearTransitionMinutes;
            EmployeeParametersDto.HourPackageMinDayMinutes = _logic.Parameters.ParametersDto.HourPackageMinDayMinutes;
            EmployeeParametersDto.HourPackageFullDayHoliday = _logic.Parameters.ParametersDto.HourPackageFullDayHoliday;
            EmployeeParametersDto.HourPackageNotCountNightWork = _logic.Parameters.ParametersDto.HourPackageNotCountNightWork;
            EmployeeParametersDto.HourPackageFirstToExtraHours = _logic.Parameters.ParametersDto.HourPackageFirstToExtraHours;
            EmployeeParametersDto.HourPackageFirstToPackageHours = _logic.Parameters.ParametersDto.HourPackageFirstToPackageHours;
            EmployeeParametersDto.HoursPackagePercent = _logic.Parameters.ParametersDto.HoursPackagePercent;
            EmployeeParametersDto.HourPackageMaxQuarterPass = _logic.Parameters.ParametersDto.HourPackageMaxQuarterPass;
            EmployeeParametersDto.HourPackageMaxDayMinutesNegative = _logic.Parameters.ParametersDto.HourPackageMaxDayMinutesNegative;
            EmployeeParametersDto.HourPackageMaxMonthMinutesNegative = _logic.Parameters.ParametersDto.HourPackageMaxMonthMinutesNegative;
            EmployeeParametersDto.HourPackageNumberOfMinutesToAccumulateForEachExtraHours = _logic.Parameters.ParametersDto.HourPackageNumberOfMinutesToAccumulateForEachExtraHours;
            EmployeeParametersDto.HourPackageDaysToUseNumberOfMinutesToAccumulateForEachExtraHours = _logic.Parameters.ParametersDto.HourPackageDaysToUseNumberOfMinutesToAccumulateForEachExtraHours;
            EmployeeParametersDto.HourPackageOnlyUnroundedTimeOfExtraHoursCounts = _logic.Parameters.ParametersDto.HourPackageOnlyUnroundedTimeOfExtraHoursCounts;
            EmployeeParametersDto.HourPackageFirstHourPercentage = _logic.Parameters.ParametersDto.HourPackageFirstHourPercentage;
            EmployeeParametersDto.HourPackageSecondHourPercentage = _logic.Parameters.ParametersDto.HourPackageSecondHourPercentage;
            EmployeeParametersDto.HourPackageThirdHourPercentage = _logic.Parameters.ParametersDto.HourPackageThirdHourPercentage;
            EmployeeParametersDto.HourPackageSaturdayPercentage = _logic.Parameters.ParametersDto.HourPackageSaturdayPercentage;
            EmployeeParametersDto.HourPackageSundayPercentage = _logic.Parameters.ParametersDto.HourPackageSundayPercentage;
            EmployeeParametersDto.HourPackageHolidayPercentage = _logic.Parameters.ParametersDto.HourPackageHolidayPercentage;
            EmployeeParametersDto.HourPackageNeedEmployeeJustification = _logic.Parameters.ParametersDto.HourPackageNeedEmployeeJustification;
            EmployeeParametersDto.HourPackageHolidayFixedValue = _logic.Parameters.ParametersDto.HourPackageHolidayFixedValue;
            EmployeeParametersDto.HourPackageHolidayMinTimeToUseFixedValue = _logic.Parameters.ParametersDto.HourPackageHolidayMinTimeToUseFixedValue;
            // PackageHourDay is a per-date result: it is reset here and recomputed by
            // LoadPackageHourDay for whichever date the caller evaluates.
            EmployeeParametersDto.PackageHourDay = false;
            // Taken from the globals and overridden per employee only under DifferentParameters.
            EmployeeParametersDto.NeedToBeInZoneForMovimentsBeAccepted = _logic.Parameters.ParametersDto.NeedToBeInZoneForMovimentsBeAccepted;
        }

        /// <summary>
        ///     Load parameters
        /// </summary>
        public void LoadParameters(EmployeeParameterSettings employeeParametersDto)
        {
            // Adopts the caller's object by reference instead of copying it, so later calls such
            // as LoadPackageHourDay or InitialiseClassVariables write into that same object.
            // Passing null makes those later calls throw NullReferenceException.
            EmployeeParametersDto = employeeParametersDto;
        }

        /// <summary>
        ///     Load Package hour day from day to use
        /// </summary>
        public void LoadPackageHourDay(bool isHoliday, DateTime date)
        {
            // Sets PackageHourDay when the day key that DomainLogicHelper returns for this date,
            // with isHoliday taken into account, occurs inside the HourPackageDayToUse text. This
            // is a plain Contains test on the stored string, so the stored list and the helper's
            // key must share one format. Call it only after the settings are loaded, since it
            // reads the current HourPackageDayToUse.
            EmployeeParametersDto.PackageHourDay = EmployeeParametersDto.HourPackageDayToUse.Contains(DomainLogicHelper.GetDayOhWeek(isHoliday, date));
        }

        /// <summary>
        /// Rebuilds the effective settings for one employee in a fixed order: globals first, then
        /// the flags on the employee record, then parameter rows, then hour-package rows. The order
        /// matters because later steps read flags that earlier steps set.
        /// </summary>
        public void GetEmployeeParameters(EmployeeDto employee)
        {
            // Resets before reading, so values from a previously loaded employee cannot leak into
            // this one.
            InitialiseClassVariables();

            // With a null employee the method stops here and leaves only the defaults in place.
            if (employee != null)
            {
                // Copied directly. The two flags below go through Conversions.GetBool with false
                // passed as the second argument.
                EmployeeParametersDto.DifferentTypeExtraHours = employee.DifferentTypeExtraHours;
                // DifferentParameters must be set before the row loop, because several cases below
                // consult it to decide whether their row is honoured.
                EmployeeParametersDto.DifferentParameters = Conversions.GetBool(employee.DifferentParameters, false);
                EmployeeParametersDto.DifferentPackageHoursConfigurations = Conversions.GetBool(employee.DifferentPackageHoursConfigurations, false);

                // Reads every stored name/value row for this employee. The switch matches names
                // case-sensitively and silently ignores unknown names, and when a name appears
                // more than once the last row read wins.
                var employeeParameters = _logic.CrudService.GetByColumn<EmployeeParameterDto>(employee.IdEmployees, "idEmployees").ToList();
                // An employee with no rows keeps the defaults, apart from the three flags just
                // copied from the record.
                if (employeeParameters != null && employeeParameters.Count > 0)
                {
                    foreach (var employeeParameter in employeeParameters)
                    {
                        switch (employeeParameter.Name)
                        {
                            // Gated keys: with DifferentParameters off, the row is skipped and the
                            // global value set during initialisation stays. For example, an
                            // initHourNightShift row is ignored for such an employee, whereas an
                            // allowDrag row further down is still applied, because the non-gated
                            // cases have no such check.
                            case "initHourNightShift":
                                if (!EmployeeParametersDto.DifferentParameters)
                                    break;
                                // The global night-shift start is passed to the converter
                                // alongside the row value. This is the same value initialisation
                                // already put in place.
                                EmployeeParametersDto.ExtraHourNightShift = Conversions.GetDateTime(employeeParameter.Value, _logic.Parameters.ParametersDto.ExtraHourNightShift, false);
                                break;
                            case "endHourNightShift":
                                if (!EmployeeParametersDto.DifferentParameters)
                                    break;
                                EmployeeParametersDto.ExtraHourNightShiftEnd = Conversions.GetDateTime(employeeParameter.Value, _logic.Parameters.ParametersDto.ExtraHourNightShiftEnd, false);
                                break;
                            case "minExtraHoursToExport":
                                // Integer threshold, with 0 passed as the second argument,
                                // matching its initial value.
                                EmployeeParametersDto.MinExtraHoursToExport = Conversions.GetInt(employeeParameter.Value, 0);
                                break;
                            case "allowMobileMovement":
                                // The bool conversions in this loop all pass true as the second
                                // argument. That includes flags which initialisation sets to
                                // false, such as needToSendDetails, sendDriveStatus and
                                // mandatoryChooseTask.
                                EmployeeParametersDto.AllowMobileMovement = Conversions.GetBool(employeeParameter.Value, true);
                                break;
                            case "allowPortalMovement":
                                EmployeeParametersDto.AllowPortalMovement = Conversions.GetBool(employeeParameter.Value, true);
                                break;
                            case "allowTeleworkMovement":
                                EmployeeParametersDto.AllowTeleworkMovement = Conversions.GetBool(employeeParameter.Value, true);
                                break;
                            case "allowDrag":
                                EmployeeParametersDto.AllowDrag = Conversions.GetBool(employeeParameter.Value, true);
                                break;
                            case "notAllowRemoveSendPosition":
                                EmployeeParametersDto.NotAllowRemoveSendPosition = Conversions.GetBool(employeeParameter.Value, true);
                                break;
                            case "needToSendDetails":
                                EmployeeParametersDto.NeedToSendDetails = Conversions.GetBool(employeeParameter.Value, true);
                                break;
                            case "gmtTime":
                                // Copied as text via ToString, so whatever the row holds becomes
                                // the zone string.
                                EmployeeParametersDto.GmtTime = employeeParameter.Value.ToString();
                                break;
                            case "requiredApprovalMovementsOutsideSchedule":
                                if (!EmployeeParametersDto.DifferentParameters)
                                    break;
                                // Gated the same way as the night-shift keys.
                                EmployeeParametersDto.RequiredApprovalMovementsOutsideSchedule = Conversions.GetBool(employeeParameter.Value, true);
                                break;
                            case "rejectedMovementsOutsideScheduleCreateMovementOnSchedule":
                                if (!EmployeeParametersDto.DifferentParameters)
                                    break;
                                EmployeeParametersDto.RejectedMovementsOutsideScheduleCreateMovementOnSchedule = Conversions.GetBool(employeeParameter.Value, true);
                                break;
                            case "allowOfflineMovements":
                                EmployeeParametersDto.AllowOfflineMovements = Conversions.GetBool(employeeParameter.Value, true);
                                break;
                            case "mandatoryToMake2Movements":
                                // The movement-count flags are independent booleans. Nothing here
                                // stops several of them, such as oneMoveADay and fourMovesADay,
                                // from being true at the same time.
                                EmployeeParametersDto.MandatoryToMake2Movements = Conversions.GetBool(employeeParameter.Value, true);
                                break;
                            case "mandatoryToMake4Movements":
                                EmployeeParametersDto.MandatoryToMake4Movements = Conversions.GetBool(employeeParameter.Value, true);
                                break;
                            case "sendDriveStatus":
                                EmployeeParametersDto.SendDriveStatus = Conversions.GetBool(employeeParameter.Value, true);
                                break;
                            case "mandatoryChooseTask":
                                EmployeeParametersDto.MandatoryChooseTask = Conversions.GetBool(employeeParameter.Value, true);
                                break;
                            case "oneMoveADay":
                                EmployeeParametersDto.OneMoveADay = Conversions.GetBool(employeeParameter.Value, true);
                                break;
                            case "twoMovesADay":
                                EmployeeParametersDto.TwoMovesADay = Conversions.GetBool(employeeParameter.Value, true);
                                break;
                            case "fourMovesADay":
                                EmployeeParametersDto.FourMovesADay = Conversions.GetBool(employeeParameter.Value, true);
                                break;
                            case "notShowMap":
                                EmployeeParametersDto.NotShowMap = Conversions.GetBool(employeeParameter.Value, true);
                                break;
                            case "needToBeInZoneForMovimentsBeAccepted":
                                // Same DifferentParameters gate as the night-shift and
                                // outside-schedule keys, written as a guarded assignment instead
                                // of an early break.
                                if (EmployeeParametersDto.DifferentParameters)
                                    EmployeeParametersDto.NeedToBeInZoneForMovimentsBeAccepted = Conversions.GetBool(employeeParameter.Value, true);
                                break;
                        }
                    }
                }

                // Hour-package overrides need three conditions: the global UseHourPackage switch,
                // the employee's HoursPackage flag and its DifferentPackageHoursConfigurations
                // flag. With the global switch off, HoursPackage keeps the false set by
                // initialisation even if the employee record has it.
                if (_logic.Parameters.ParametersDto.UseHourPackage)
                {
                    // Read from the employee record with false as the second argument. Apart from
                    // an object supplied through LoadParameters, this is the only assignment that
                    // can turn HoursPackage on.
                    EmployeeParametersDto.HoursPackage = Conversions.GetBool(employee.HoursPackage, false);

                    // An employee with the package but without its own configuration keeps the
                    // global package rules copied during initialisation.
                    if (EmployeeParametersDto.HoursPackage && EmployeeParametersDto.DifferentPackageHoursConfigurations)
                    {
                        // Package rows come from a separate DTO type, looked up by the same
                        // idEmployees column as the parameter rows.
                        var employeeHourPackages = _logic.CrudService.GetByColumn<EmployeePackageHourDto>(employee.IdEmployees, "idEmployees").ToList();
                        // With no package rows, every package setting remains its global copy.
                        if (employeeHourPackages != null && employeeHourPackages.Count > 0)
                        {
                            foreach (var employeeHourPackage in employeeHourPackages)
                            {
                                // Key casing is not uniform. HourPackageMaxDayMinutes,
                                // HourPackageMaxMonthMinutes, HourPackageMaxYearMinutes,
                                // HourPackageMaxYearMinutesNegative,
                                // HourPackageYearTransitionMinutes and HourPackageMaxMonthPass
                                // start with a capital H, and because matching is exact, stored
                                // rows must use these spellings. BuildPackageHoursUpsert writes
                                // the same ones.
                                switch (employeeHourPackage.Name)
                                {
                                    case "hoursPackageAutomaticallyApproved":
                                        // Each typed conversion in this switch passes the matching
                                        // global value as the second argument, keeping the global
                                        // settings as the reference point for package rows.
                                        EmployeeParametersDto.HoursPackageAutomaticallyApproved = Conversions.GetBool(employeeHourPackage.Value, _logic.Parameters.ParametersDto.HoursPackageAutomaticallyApproved);
                                        break;
                                    case "hoursPackageNegativeValues":
                                        EmployeeParametersDto.HoursPackageNegativeValues = Conversions.GetBool(employeeHourPackage.Value, _logic.Parameters.ParametersDto.HoursPackageNegativeValues);
                                        break;
                                    case "hourPackageDayToUse":
                                        // Day lists are kept as raw text. LoadPackageHourDay later
                                        // searches HourPackageDayToUse with a substring test.
                                        EmployeeParametersDto.HourPackageDayToUse = employeeHourPackage.Value.ToString();
                                        break;
                                    case "hourPackageDayToUseNegative":
                                        EmployeeParametersDto.HourPackageDayToUseNegative = employeeHourPackage.Value.ToString();
                                        break;
                                    case "hourPackagePermitDiscountEffectiveWorkLessThanExpectedWork":
                                        EmployeeParametersDto.HourPackagePermitDiscountEffectiveWorkLessThanExpectedWork = Conversions.GetBool(employeeHourPackage.Value, _logic.Parameters.ParametersDto.HourPackagePermitDiscountEffectiveWorkLessThanExpectedWork);
                                        break;
                                    case "hourPackageUseAutomaticallyAbsences":
                                        EmployeeParametersDto.HourPackageUseAutomaticallyAbsences = Conversions.GetBool(employeeHourPackage.Value, _logic.Parameters.ParametersDto.HourPackageUseAutomaticallyAbsences);
                                        break;
                                    case "hourPackageUseAutomaticallyDelays":
                                        EmployeeParametersDto.HourPackageUseAutomaticallyDelays = Conversions.GetBool(employeeHourPackage.Value, _logic.Parameters.ParametersDto.HourPackageUseAutomaticallyDelays);
                                        break;
                                    case "hourPackagePermitDiscountFullDayOfAbsence":
                                        EmployeeParametersDto.HourPackagePermitDiscountFullDayOfAbsence = Conversions.GetBool(employeeHourPackage.Value, _logic.Parameters.ParametersDto.HourPackagePermitDiscountFullDayOfAbsence);
                                        break;
                                    case "HourPackageMaxDayMinutes":
                                        EmployeeParametersDto.HourPackageMaxDayMinutes = Conversions.GetInt(employeeHourPackage.Value, _logic.Parameters.ParametersDto.HourPackageMaxDayMinutes);
                                        break;
                                    case "HourPackageMaxMonthMinutes":
                                        EmployeeParametersDto.HourPackageMaxMonthMinutes = Conversions.GetInt(employeeHourPackage.Value, _logic.Parameters.ParametersDto.HourPackageMaxMonthMinutes);
                                        break;
                                    case "HourPackageMaxYearMinutes":
                                        EmployeeParametersDto.HourPackageMaxYearMinutes = Conversions.GetInt(employeeHourPackage.Value, _logic.Parameters.ParametersDto.HourPackageMaxYearMinutes);
                                        break;
                                    case "HourPackageMaxYearMinutesNegative":
                                        EmployeeParametersDto.HourPackageMaxYearMinutesNegative = Conversions.GetInt(employeeHourPackage.Value, _logic.Parameters.ParametersDto.HourPackageMaxYearMinutesNegative);
                                        break;
                                    case "HourPackageYearTransitionMinutes":
                                        EmployeeParametersDto.HourPackageYearTransitionMinutes = Conversions.GetInt(employeeHourPackage.Value, _logic.Parameters.ParametersDto.HourPackageYearTransitionMinutes);
                                        break;
                                    case "HourPackageMaxMonthPass":
                                        EmployeeParametersDto.HourPackageMaxMonthPass = Conversions.GetInt(employeeHourPackage.Value, _logic.Parameters.ParametersDto.HourPackageMaxMonthPass);
                                        break;
                                    case "hourPackageMinDayMinutes":
                                        EmployeeParametersDto.HourPackageMinDayMinutes = Conversions.GetInt(employeeHourPackage.Value, _logic.Parameters.ParametersDto.HourPackageMinDayMinutes);
                                        break;
                                    case "hourPackageFullDayHoliday":
                                        EmployeeParametersDto.HourPackageFullDayHoliday = Conversions.GetBool(employeeHourPackage.Value, _logic.Parameters.ParametersDto.HourPackageFullDayHoliday);
                                        break;
                                    case "hourPackageNotCountNightWork":
                                        EmployeeParametersDto.HourPackageNotCountNightWork = Conversions.GetBool(employeeHourPackage.Value, _logic.Parameters.ParametersDto.HourPackageNotCountNightWork);
                                        break;
                                    case "hourPackageFirstToExtraHours":
                                        EmployeeParametersDto.HourPackageFirstToExtraHours = Conversions.GetInt(employeeHourPackage.Value, _logic.Parameters.ParametersDto.HourPackageFirstToExtraHours);
                                        break;
                                    case "hourPackageFirstToPackageHours":
                                        EmployeeParametersDto.HourPackageFirstToPackageHours = Conversions.GetInt(employeeHourPackage.Value, _logic.Parameters.ParametersDto.HourPackageFirstToPackageHours);
                                        break;
                                    case "hoursPackagePercent":
                                        EmployeeParametersDto.HoursPackagePercent = Conversions.GetInt(employeeHourPackage.Value, _logic.Parameters.ParametersDto.HoursPackagePercent);
                                        break;
                                    case "hourPackageMaxQuarterPass":
                                        EmployeeParametersDto.HourPackageMaxQuarterPass = Conversions.GetInt(employeeHourPackage.Value, _logic.Parameters.ParametersDto.HourPackageMaxQuarterPass);
                                        break;
                                    case "hourPackageMaxDayMinutesNegative":
                                        EmployeeParametersDto.HourPackageMaxDayMinutesNegative = Conversions.GetInt(employeeHourPackage.Value, _logic.Parameters.ParametersDto.HourPackageMaxDayMinutesNegative);
                                        break;
                                    case "hourPackageMaxMonthMinutesNegative":
                                        EmployeeParametersDto.HourPackageMaxMonthMinutesNegative = Conversions.GetInt(employeeHourPackage.Value, _logic.Parameters.ParametersDto.HourPackageMaxMonthMinutesNegative);
                                        break;
                                    case "hourPackageNumberOfMinutesToAccumulateForEachExtraHours":
                                        EmployeeParametersDto.HourPackageNumberOfMinutesToAccumulateForEachExtraHours = Conversions.GetInt(employeeHourPackage.Value, _logic.Parameters.ParametersDto.HourPackageNumberOfMinutesToAccumulateForEachExtraHours);
                                        break;
                                    case "hourPackageDaysToUseNumberOfMinutesToAccumulateForEachExtraHours":
                                        // Also kept as raw text, like the other day lists.
                                        EmployeeParametersDto.HourPackageDaysToUseNumberOfMinutesToAccumulateForEachExtraHours = employeeHourPackage.Value.ToString();
                                        break;
                                    case "hourPackageOnlyUnroundedTimeOfExtraHoursCounts":
                                        EmployeeParametersDto.HourPackageOnlyUnroundedTimeOfExtraHoursCounts = Conversions.GetBool(employeeHourPackage.Value, _logic.Parameters.ParametersDto.HourPackageOnlyUnroundedTimeOfExtraHoursCounts);
                                        break;
                                    case "hourPackageFirstHourPercentage":
                                        EmployeeParametersDto.HourPackageFirstHourPercentage = Conversions.GetInt(employeeHourPackage.Value, _logic.Parameters.ParametersDto.HourPackageFirstHourPercentage);
                                        break;
                                    case "hourPackageSecondHourPercentage":
                                        EmployeeParametersDto.HourPackageSecondHourPercentage = Conversions.GetInt(employeeHourPackage.Value, _logic.Parameters.ParametersDto.HourPackageSecondHourPercentage);
                                        break;
                                    case "hourPackageThirdHourPercentage":
                                        EmployeeParametersDto.HourPackageThirdHourPercentage = Conversions.GetInt(employeeHourPackage.Value, _logic.Parameters.ParametersDto.HourPackageThirdHourPercentage);
                                        break;
                                    case "hourPackageSaturdayPercentage":
                                        EmployeeParametersDto.HourPackageSaturdayPercentage = Conversions.GetInt(employeeHourPackage.Value, _logic.Parameters.ParametersDto.HourPackageSaturdayPercentage);
                                        break;
                                    case "hourPackageSundayPercentage":
                                        EmployeeParametersDto.HourPackageSundayPercentage = Conversions.GetInt(employeeHourPackage.Value, _logic.Parameters.ParametersDto.HourPackageSundayPercentage);
                                        break;
                                    case "hourPackageHolidayPercentage":
                                        EmployeeParametersDto.HourPackageHolidayPercentage = Conversions.GetInt(employeeHourPackage.Value, _logic.Parameters.ParametersDto.HourPackageHolidayPercentage);
                                        break;
                                    case "hourPackageNeedEmployeeJustification":
                                        EmployeeParametersDto.HourPackageNeedEmployeeJustification = Conversions.GetBool(employeeHourPackage.Value, _logic.Parameters.ParametersDto.HourPackageNeedEmployeeJustification);
                                        break;
                                    case "hourPackageHolidayFixedValue":
                                        EmployeeParametersDto.HourPackageHolidayFixedValue = Conversions.GetInt(employeeHourPackage.Value, _logic.Parameters.ParametersDto.HourPackageHolidayFixedValue);
                                        break;
                                    case "hourPackageHolidayMinTimeToUseFixedValue":
                                        EmployeeParametersDto.HourPackageHolidayMinTimeToUseFixedValue = Conversions.GetInt(employeeHourPackage.Value, _logic.Parameters.ParametersDto.HourPackageHolidayMinTimeToUseFixedValue);
                                        break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the mobile functions available to a user. It gives an empty list when no role
        /// row exists, every function whose name contains Mobile for the admin role, and otherwise
        /// only those functions also linked to the role. Any failure, including an idUser that is
        /// null or not a GUID, is logged and yields null rather than an empty list, so callers must
        /// handle both results.
        /// </summary>
        public List<FunctionDto> GetUserRolesAndParameters(string idUser)
        {
            try
            {
                // Only the first role row found is used. A user linked to several roles gets the
                // functions of whichever row comes first.
                var user = _logic.CrudService.GetByColumn<UserRoleDto>(Guid.Parse(idUser), "IdUsers").FirstOrDefault();
                if (user == null)
                    return new List<FunctionDto>();

                // Admins skip the role-function lookup entirely and receive every mobile function.
                if (user.IdRoles == AppIdentifiers.idRolesAdmin)
                    return _logic.CrudService.GetAll<FunctionDto>().Where(f => f.Name != null && f.Name.Contains("Mobile")).ToList();

                // Distinct collapses duplicate role-function links, so each function id is tested
                // once in the filter below.
                var roleFunctionIds = _logic.CrudService.GetByColumn<FunctionRoleDto>(user.IdRoles, "IdRoles")
                    .Select(fr => fr.IdFunctions).Distinct().ToList();

                // The Mobile filter uses string.Contains, which is ordinal and case-sensitive, so
                // a name containing only a lowercase mobile is excluded; null names are dropped
                // before the test. Example: if the role links functions A and B but only A has
                // Mobile in its name, only A is returned.
                return _logic.CrudService.GetAll<FunctionDto>()
                    .Where(f => f.Name != null && f.Name.Contains("Mobile")).ToList()
                    .Where(f => roleFunctionIds.Contains(f.IdFunctions)).ToList();
            }
            catch (Exception e)
            {
                // Logs the exception with an empty message text before returning null.
                Log.Error("", e);
                return null;
            }
        }

        /// <summary>
        /// Persists whatever EmployeeParametersDto currently holds for the given employee; a null
        /// employee writes nothing. Nothing is reloaded first, so call this after
        /// GetEmployeeParameters or LoadParameters plus any edits.
        /// </summary>
        public void SaveEmployeeParameters(EmployeeDto employee)
        {
            if (employee == null) return;
            // The two builders return fixed lists of 22 and 35 pairs, so both upserts run on every
            // call. Package rows are written even for an employee without an hour package.
            var paramsUpsert = BuildParametersUpsert(EmployeeParametersDto, employee);
            if (paramsUpsert.Count > 0)
                _logic.SettingsRepository.UpsertEmployeeParameters(employee.IdEmployees, paramsUpsert);

            var packageUpsert = BuildPackageHoursUpsert(EmployeeParametersDto, employee);
            if (packageUpsert.Count > 0)
                _logic.HourPackageRepository.UpsertEmployeePackageHours(employee.IdEmployees, packageUpsert);
        }

        /// <summary>
        /// Serialises the general settings under the exact key spellings GetEmployeeParameters
        /// matches, so a save followed by a load routes each value back to the same field. Gated
        /// keys such as the night-shift bounds are written too; after a load with
        /// DifferentParameters off, they hold the global values.
        /// </summary>
        private static List<KeyValuePair<string, string>> BuildParametersUpsert(EmployeeParameterSettings s, EmployeeDto employee)
        {
            return new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("initHourNightShift", ToStringDateTime(s.ExtraHourNightShift)),
                new KeyValuePair<string, string>("endHourNightShift", ToStringDateTime(s.ExtraHourNightShiftEnd)),
                new KeyValuePair<string, string>("requiredApprovalMovementsOutsideSchedule", ToStringBool(s.RequiredApprovalMovementsOutsideSchedule)),
                new KeyValuePair<string, string>("rejectedMovementsOutsideScheduleCreateMovementOnSchedule", ToStringBool(s.RejectedMovementsOutsideScheduleCreateMovementOnSchedule)),
                new KeyValuePair<string, string>("needToBeInZoneForMovimentsBeAccepted", ToStringBool(s.NeedToBeInZoneForMovimentsBeAccepted)),
                new KeyValuePair<string, string>("minExtraHoursToExport", ToStringInt(s.MinExtraHoursToExport)),
                new KeyValuePair<string, string>("allowMobileMovement", ToStringBool(s.AllowMobileMovement)),
                new KeyValuePair<string, string>("allowPortalMovement", ToStringBool(s.AllowPortalMovement)),
                new KeyValuePair<string, string>("allowTeleworkMovement", ToStringBool(s.AllowTeleworkMovement)),
                new KeyValuePair<string, string>("allowDrag", ToStringBool(s.AllowDrag)),
                new KeyValuePair<string, string>("notAllowRemoveSendPosition", ToStringBool(s.NotAllowRemoveSendPosition)),
                new KeyValuePair<string, string>("needToSendDetails", ToStringBool(s.NeedToSendDetails)),
                new KeyValuePair<string, string>("gmtTime", s.GmtTime ?? string.Empty),
                new KeyValuePair<string, string>("allowOfflineMovements", ToStringBool(s.AllowOfflineMovements)),
                new KeyValuePair<string, string>("mandatoryToMake2Movements", ToStringBool(s.MandatoryToMake2Movements)),
                new KeyValuePair<string, string>("mandatoryToMake4Movements", ToStringBool(s.MandatoryToMake4Movements)),
                new KeyValuePair<string, string>("sendDriveStatus", ToStringBool(s.SendDriveStatus)),
                new KeyValuePair<string, string>("mandatoryChooseTask", ToStringBool(s.MandatoryChooseTask)),
                new KeyValuePair<string, string>("oneMoveADay", ToStringBool(s.OneMoveADay)),
                new KeyValuePair<string, string>("twoMovesADay", ToStringBool(s.TwoMovesADay)),
                new KeyValuePair<string, string>("fourMovesADay", ToStringBool(s.FourMovesADay)),
                new KeyValuePair<string, string>("notShowMap", ToStringBool(s.NotShowMap))
            };
        }

        /// <summary>
        /// Serialises every hour-package setting under the same mixed-case keys the package switch
        /// in GetEmployeeParameters reads. Null day-list strings are written as empty strings
        /// rather than skipped.
        /// </summary>
        private static List<KeyValuePair<string, string>> BuildPackageHoursUpsert(EmployeeParameterSettings s, EmployeeDto employee)
        {
            return new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("hoursPackageAutomaticallyApproved", ToStringBool(s.HoursPackageAutomaticallyApproved)),
                new KeyValuePair<string, string>("hoursPackageNegativeValues", ToStringBool(s.HoursPackageNegativeValues)),
                new KeyValuePair<string, string>("hourPackageDayToUse", s.HourPackageDayToUse ?? string.Empty),
                new KeyValuePair<string, string>("hourPackageDayToUseNegative", s.HourPackageDayToUseNegative ?? string.Empty),
                new KeyValuePair<string, string>("hourPackagePermitDiscountEffectiveWorkLessThanExpectedWork", ToStringBool(s.HourPackagePermitDiscountEffectiveWorkLessThanExpectedWork)),
                new KeyValuePair<string, string>("hourPackageUseAutomaticallyAbsences", ToStringBool(s.HourPackageUseAutomaticallyAbsences)),
                new KeyValuePair<string, string>("hourPackageUseAutomaticallyDelays", ToStringBool(s.HourPackageUseAutomaticallyDelays)),
                new KeyValuePair<string, string>("hourPackagePermitDiscountFullDayOfAbsence", ToStringBool(s.HourPackagePermitDiscountFullDayOfAbsence)),
                new KeyValuePair<string, string>("HourPackageMaxDayMinutes", ToStringInt(s.HourPackageMaxDayMinutes)),
                new KeyValuePair<string, string>("HourPackageMaxMonthMinutes", ToStringInt(s.HourPackageMaxMonthMinutes)),
                new KeyValuePair<string, string>("HourPackageMaxMonthPass", ToStringInt(s.HourPackageMaxMonthPass)),
                new KeyValuePair<string, string>("HourPackageMaxYearMinutes", ToStringInt(s.HourPackageMaxYearMinutes)),
                new KeyValuePair<string, string>("HourPackageMaxYearMinutesNegative", ToStringInt(s.HourPackageMaxYearMinutesNegative)),
                new KeyValuePair<string, string>("HourPackageYearTransitionMinutes", ToStringInt(s.HourPackageYearTransitionMinutes)),
                new KeyValuePair<string, string>("hourPackageMinDayMinutes", ToStringInt(s.HourPackageMinDayMinutes)),
                new KeyValuePair<string, string>("hourPackageFullDayHoliday", ToStringBool(s.HourPackageFullDayHoliday)),
                new KeyValuePair<string, string>("hourPackageNotCountNightWork", ToStringBool(s.HourPackageNotCountNightWork)),
                new KeyValuePair<string, string>("hourPackageFirstToExtraHours", ToStringInt(s.HourPackageFirstToExtraHours)),
                new KeyValuePair<string, string>("hourPackageFirstToPackageHours", ToStringInt(s.HourPackageFirstToPackageHours)),
                new KeyValuePair<string, string>("hoursPackagePercent", ToStringInt(s.HoursPackagePercent)),
                new KeyValuePair<string, string>("hourPackageMaxQuarterPass", ToStringInt(s.HourPackageMaxQuarterPass)),
                new KeyValuePair<string, string>("hourPackageMaxDayMinutesNegative", ToStringInt(s.HourPackageMaxDayMinutesNegative)),
                new KeyValuePair<string, string>("hourPackageMaxMonthMinutesNegative", ToStringInt(s.HourPackageMaxMonthMinutesNegative)),
                new KeyValuePair<string, string>("hourPackageNumberOfMinutesToAccumulateForEachExtraHours", ToStringInt(s.HourPackageNumberOfMinutesToAccumulateForEachExtraHours)),
                new KeyValuePair<string, string>("hourPackageDaysToUseNumberOfMinutesToAccumulateForEachExtraHours", s.HourPackageDaysToUseNumberOfMinutesToAccumulateForEachExtraHours ?? string.Empty),
                new KeyValuePair<string, string>("hourPackageOnlyUnroundedTimeOfExtraHoursCounts", ToStringBool(s.HourPackageOnlyUnroundedTimeOfExtraHoursCounts)),
                new KeyValuePair<string, string>("hourPackageFirstHourPercentage", ToStringInt(s.HourPackageFirstHourPercentage)),
                new KeyValuePair<string, string>("hourPackageSecondHourPercentage", ToStringInt(s.HourPackageSecondHourPercentage)),
                new KeyValuePair<string, string>("hourPackageThirdHourPercentage", ToStringInt(s.HourPackageThirdHourPercentage)),
                new KeyValuePair<string, string>("hourPackageSaturdayPercentage", ToStringInt(s.HourPackageSaturdayPercentage)),
                new KeyValuePair<string, string>("hourPackageSundayPercentage", ToStringInt(s.HourPackageSundayPercentage)),
                new KeyValuePair<string, string>("hourPackageHolidayPercentage", ToStringInt(s.HourPackageHolidayPercentage)),
                new KeyValuePair<string, string>("hourPackageNeedEmployeeJustification", ToStringBool(s.HourPackageNeedEmployeeJustification)),
                new KeyValuePair<string, string>("hourPackageHolidayFixedValue", ToStringInt(s.HourPackageHolidayFixedValue)),
                new KeyValuePair<string, string>("hourPackageHolidayMinTimeToUseFixedValue", ToStringInt(s.HourPackageHolidayMinTimeToUseFixedValue))
            };
        }

        /// <summary>
        /// Writes lowercase true and false literals rather than the capitalised output of
        /// bool.ToString.
        /// </summary>
        private static string ToStringBool(bool v) => v ? "true" : "false";
        /// <summary>
        /// Invariant culture keeps digits and the minus sign free of locale formatting; for
        /// example, -30 is always written as -30.
        /// </summary>
        private static string ToStringInt(int v) => v.ToString(System.Globalization.CultureInfo.InvariantCulture);
        /// <summary>
        /// Fixed 24-hour invariant layout, so a 10 pm value is written with hour 22 and the text
        /// does not depend on the server culture.
        /// </summary>
        private static string ToStringDateTime(DateTime v) => v.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
    }
}
