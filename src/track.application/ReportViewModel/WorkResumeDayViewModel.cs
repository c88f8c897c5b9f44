/*
 * Holds one employee's work summary for one date as a flat report row. It has identity and date
 * fields, five entry and exit movement pairs, hours kept both as floats and as strings, breakdowns
 * of extra hours and hours packages, colours and flags. Every string property starts empty, while
 * numeric, bool, DateTime and Guid properties keep their type defaults. The class computes and
 * checks nothing, so whoever fills it must keep related fields consistent.
 */
namespace track.application.ReportViewModel
{
    public class WorkResumeDayViewModel
    {
        public Guid IdWorkResume { get; set; }
        public Guid IdEmployee { get; set; }
        public int Number { get; set; }
        public DateTime Date { get; set; }
        public int WeekCalc { get; set; }
        public bool HasErrors { get; set; }
        public string Name { get; set; } = string.Empty;
        public string Department { get; set; } = string.Empty;
        public string DateStr { get; set; } = string.Empty;
        public string WeekDayName { get; set; } = string.Empty;
        /// <summary>
        /// Movements come as five numbered Entry and Exit string pairs. A day with fewer movements
        /// leaves the unused pairs empty.
        /// </summary>
        public string MovEntry1 { get; set; } = string.Empty;
        public string MovExit1 { get; set; } = string.Empty;
        public string MovEntry2 { get; set; } = string.Empty;
        public string MovExit2 { get; set; } = string.Empty;
        public string MovEntry3 { get; set; } = string.Empty;
        public string MovExit3 { get; set; } = string.Empty;
        public string MovEntry4 { get; set; } = string.Empty;
        public string MovExit4 { get; set; } = string.Empty;
        public string MovEntry5 { get; set; } = string.Empty;
        public string MovExit5 { get; set; } = string.Empty;
        /// <summary>
        /// These float hour fields sit beside string fields with similar names, such as
        /// ExpectedHours and ExtraHours. Nothing here derives one from the other, so both have to
        /// be set for them to agree.
        /// </summary>
        public float HoursExpectedWork { get; set; }
        public float HoursEfectiveWork { get; set; }
        public float HoursLateTime { get; set; }
        public string ExpectedHours { get; set; } = string.Empty;
        public string EfectiveHoursOriginal { get; set; } = string.Empty;
        public string ExtraHours { get; set; } = string.Empty;
        public float HoursExtra { get; set; }
        public string Late { get; set; } = string.Empty;
        public string ExtraInfo { get; set; } = string.Empty;
        public string AbsenceInfo { get; set; } = string.Empty;
        public string TextColor { get; set; } = string.Empty;
        public string BackColor { get; set; } = string.Empty;
        public DateTime M1 { get; set; }
        public DateTime M2 { get; set; }
        public DateTime M3 { get; set; }
        public DateTime M4 { get; set; }
        public DateTime M5 { get; set; }
        public DateTime M6 { get; set; }
        public DateTime M7 { get; set; }
        public DateTime M8 { get; set; }
        public DateTime M9 { get; set; }
        public DateTime M10 { get; set; }
        public string RhEmployeeNumber { get; set; } = string.Empty;
        /// <summary>
        /// StartOfDay and EndOfDay have no initializer, so an unset row holds DateTime.MinValue in
        /// both rather than a null.
        /// </summary>
        public DateTime StartOfDay { get; set; }
        public DateTime EndOfDay { get; set; }
        public string ScheduleInfo { get; set; } = string.Empty;
        /// <summary>
        /// The hours package balances are display strings only. Nothing links them to
        /// IdHoursPackageResume further down.
        /// </summary>
        public string PackageHoursMonthBefore { get; set; } = string.Empty;
        public string PackageHoursBalanceDay { get; set; } = string.Empty;
        public string PackageHoursBalanceMonth { get; set; } = string.Empty;
        public string PackageHoursBalanceMonthAccumulated { get; set; } = string.Empty;
        /// <summary>
        /// Closed and ClosedToEmployees are independent flags, so setting one does not change the
        /// other.
        /// </summary>
        public bool Closed { get; set; }
        public string NightWork { get; set; } = string.Empty;
        public bool Exists { get; set; }
        public bool Faults { get; set; }
        /// <summary>
        /// EfectiveWorkHoursManual is a flag, and its value lives separately in
        /// EfectiveWorkHoursManualValue. The Original and Manual string pairs below are likewise
        /// both kept, and the class chooses neither.
        /// </summary>
        public bool EfectiveWorkHoursManual { get; set; }
        public string ExtraHoursOriginalValue { get; set; } = string.Empty;
        public string ExtraHoursManualValue { get; set; } = string.Empty;
        public string PackageHoursBalanceDayManual { get; set; } = string.Empty;
        public string PackageHoursBalanceDayOriginal { get; set; } = string.Empty;
        public string MovementsDetails { get; set; } = string.Empty;
        /// <summary>
        /// This run of ExtraHours strings breaks extra hours into separate categories. Each
        /// category is an independent string that starts empty, and no total is kept here.
        /// </summary>
        public string ExtraHoursDefault { get; set; } = string.Empty;
        public string ExtraHoursFirstExtraHour { get; set; } = string.Empty;
        public string ExtraHoursSecondExtraHour { get; set; } = string.Empty;
        public string ExtraHoursThirdExtraHour { get; set; } = string.Empty;
        public string ExtraHoursSaturdays { get; set; } = string.Empty;
        public string ExtraHoursSundays { get; set; } = string.Empty;
        public string ExtraHoursHolidays { get; set; } = string.Empty;
        public string ExtraHoursDay { get; set; } = string.Empty;
        public string ExtraHoursNight { get; set; } = string.Empty;
        public string ExtraHoursNocturnal { get; set; } = string.Empty;
        public string ExtraHoursUntilLimit { get; set; } = string.Empty;
        public string ExtraHoursAfterLimit { get; set; } = string.Empty;
        public string ExtraHoursOnDayOff { get; set; } = string.Empty;
        public string ExtraHoursWorkOnHolidays { get; set; } = string.Empty;
        public string ExtraHoursWorkOnSundays { get; set; } = string.Empty;
        public string ExtraHoursWorkOnSaturdays { get; set; } = string.Empty;
        public string ExtraHoursFirstExtraHourNight { get; set; } = string.Empty;
        public string ExtraHoursSecondExtraHourNight { get; set; } = string.Empty;
        public string ExtraHoursOnDayOffNight { get; set; } = string.Empty;
        public string Zones { get; set; } = string.Empty;
        /// <summary>
        /// The explicit Guid.Empty equals the type default, so an unset package id and a new
        /// instance both hold Guid.Empty.
        /// </summary>
        public Guid IdHoursPackageResume { get; set; } = Guid.Empty;
        public string EfectiveWorkHoursManualValue { get; set; } = string.Empty;
        public string EfectiveHours { get; set; } = string.Empty;
        public string FullEfectiveWorkHours { get; set; } = string.Empty;
        public bool ClosedToEmployees { get; set; }
        public string Observations { get; set; } = string.Empty;
        public string DiurnalWork { get; set; } = string.Empty;
        /// <summary>
        /// HasVacations, HasAbsences and IsDayOff are strings, unlike the bool flags above, so an
        /// unset value is the empty string rather than false.
        /// </summary>
        public string HasVacations { get; set; } = string.Empty;
        public string HasAbsences { get; set; } = string.Empty;
        public string IsDayOff { get; set; } = string.Empty;
    }
}
