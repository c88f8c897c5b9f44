/*
 * Holds a flat set of switches, limits and percentages as settable properties, with no logic,
 * validation or checks between fields. Every bool starts false and every int starts 0, whether or
 * not it has an initializer. The string members start null and the DateTime members start at
 * DateTime.MinValue until a caller assigns them.
 */
using System;
using track.domain.Entities;

namespace track.application.Dtos.Helpers
{
    public class EmployeeParameterSettings
    {
        /// <summary>
        /// This flag and MandatoryToMake4Movements are independent bools; nothing here stops both
        /// being true, so readers of these settings have to handle that combination.
        /// </summary>
        public bool MandatoryToMake2Movements { get; set; } = false;

        public bool MandatoryToMake4Movements { get; set; } = false;

        /// <summary>
        /// No initializer, so a fresh instance holds DateTime.MinValue here and in
        /// ExtraHourNightShiftEnd, and that cannot be told apart from a value set on purpose
        /// without an explicit check.
        /// </summary>
        public DateTime ExtraHourNightShift { get; set; }


        public DateTime ExtraHourNightShiftEnd { get; set; }

        public bool DifferentTypeExtraHours { get; set; } = false;

        public bool DifferentParameters { get; set; } = false;

        public bool DifferentPackageHoursConfigurations { get; set; } = false;

        public int MinExtraHoursToExport { get; set; } = 0;

        public bool AllowMobileMovement { get; set; } = false;

        public bool AllowPortalMovement { get; set; } = false;

        public bool AllowTeleworkMovement { get; set; } = false;

        public bool AllowDrag { get; set; } = false;

        public bool NotAllowRemoveSendPosition { get; set; } = false;

        public bool NeedToSendDetails { get; set; } = false;

        /// <summary>
        /// No initializer, so this is null until assigned, unlike the string members of the sibling
        /// helper DTOs that start as string.Empty.
        /// </summary>
        public string GmtTime { get; set; }

        public bool RequiredApprovalMovementsOutsideSchedule { get; set; } = false;

        public bool RejectedMovementsOutsideScheduleCreateMovementOnSchedule { get; set; } = false;

        public bool AllowOfflineMovements { get; set; } = false;

        public bool SendDriveStatus { get; set; } = false;

        public bool MandatoryChooseTask { get; set; } = false;

        /// <summary>
        /// OneMoveADay, TwoMovesADay and FourMovesADay are separate bools with no exclusivity
        /// enforced, so more than one may be true at once.
        /// </summary>
        public bool OneMoveADay { get; set; } = false;

        public bool TwoMovesADay { get; set; } = false;

        public bool FourMovesADay { get; set; } = false;

        public bool NotShowMap { get; set; } = false;

        public bool HoursPackage { get; set; } = false;

        public bool HoursPackageAutomaticallyApproved { get; set; } = false;

        public bool HoursPackageNegativeValues { get; set; } = false;

        /// <summary>
        /// This and HourPackageDayToUseNegative are free-form strings that start null; this type
        /// imposes no format on them.
        /// </summary>
        public string HourPackageDayToUse { get; set; }

        public string HourPackageDayToUseNegative { get; set; }

        public bool HourPackagePermitDiscountEffectiveWorkLessThanExpectedWork { get; set; } = false;

        public bool HourPackageUseAutomaticallyAbsences { get; set; } = false;

        public bool HourPackageUseAutomaticallyDelays { get; set; } = false;

        public bool HourPackagePermitDiscountFullDayOfAbsence { get; set; } = false;

        /// <summary>
        /// The minute limits from here on are plain ints defaulting to 0; nothing here checks that
        /// they are non-negative or that a minimum stays below its matching maximum.
        /// </summary>
        public int HourPackageMaxDayMinutes { get; set; } = 0;

        public int HourPackageMaxMonthMinutes { get; set; } = 0;

        public int HourPackageMaxMonthPass { get; set; } = 0;

        public int HourPackageMaxYearMinutes { get; set; } = 0;

        public int HourPackageMaxYearMinutesNegative { get; set; } = 0;

        public int HourPackageYearTransitionMinutes { get; set; } = 0;

        public int HourPackageMinDayMinutes { get; set; } = 0;

        public bool HourPackageFullDayHoliday { get; set; } = false;

        public bool HourPackageNotCountNightWork { get; set; } = false;

        /// <summary>
        /// There is no initializer, but as ints this and HourPackageFirstToPackageHours still start
        /// at 0, the same as the siblings that assign 0 explicitly.
        /// </summary>
        public int HourPackageFirstToExtraHours { get; set; }

        public int HourPackageFirstToPackageHours { get; set; }

        public int HoursPackagePercent { get; set; } = 0;

        public int HourPackageMaxQuarterPass { get; set; }

        public int HourPackageMaxDayMinutesNegative { get; set; } = 0;

        public int HourPackageMaxMonthMinutesNegative { get; set; } = 0;

        public int HourPackageNumberOfMinutesToAccumulateForEachExtraHours { get; set; } = 0;

        /// <summary>
        /// Starts null like the other uninitialized strings in this type.
        /// </summary>
        public string HourPackageDaysToUseNumberOfMinutesToAccumulateForEachExtraHours { get; set; }

        public bool HourPackageOnlyUnroundedTimeOfExtraHoursCounts { get; set; } = false;

        /// <summary>
        /// Percentages are whole ints, so a fractional rate such as 12.5 cannot be stored, and no 0
        /// to 100 range is enforced.
        /// </summary>
        public int HourPackageFirstHourPercentage { get; set; } = 0;

        public int HourPackageSecondHourPercentage { get; set; } = 0;

        public int HourPackageThirdHourPercentage { get; set; } = 0;

        public int HourPackageSaturdayPercentage { get; set; } = 0;

        public int HourPackageSundayPercentage { get; set; } = 0;

        public int HourPackageHolidayPercentage { get; set; } = 0;

        public bool HourPackageNeedEmployeeJustification { get; set; } = false;

        public int HourPackageHolidayFixedValue { get; set; } = 0;

        public int HourPackageHolidayMinTimeToUseFixedValue { get; set; } = 0;

        public bool PackageHourDay { get; set; } = false;
        public bool NeedToBeInZoneForMovimentsBeAccepted { get; set; } = false;



    }
}
