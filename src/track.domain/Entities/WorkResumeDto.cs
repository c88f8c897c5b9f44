/*
 * Holds one employee's summary of a single day, keyed by IdWorkResume. It records the date and its
 * day, month and year, the schedule and work information used, and ten DateTime slots M1 to M10.
 * It also holds the worked, late, break, extra, night, holiday and weekly-break amounts, plus
 * flags for absences, vacations, approvals and closing. The TimeSpan views carry JsonIgnore, so
 * Newtonsoft writes only their DateTime. The float views are get-only, so they are written but
 * never read back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using track.domain.Constants;

namespace track.domain.Entities
{
    // The times of a day are kept as DateTime on 2000-01-01 (AppConstants.MinimunDate); each ...TimeSpan is the
    // same value as a duration, and the Hours... floats are the database's computed columns: the minutes of it.
    public class WorkResumeDto
    {
        [Key]
        public Guid IdWorkResume { get; set; }
        public string AbsenceDescription { get; set; }
        public string AbsenceDescriptionCode { get; set; }
        public string AbsenceDescriptionDetails { get; set; }
        public string AbsenceDescriptionOnlyName { get; set; }
        public int AbsenceHours { get; set; }
        public int AbsenceMinutes { get; set; }
        public string BackColor { get; set; }
        /// <summary>
        /// BreakHours holds the break as a clock time; BreakHoursTimeSpan below reads and writes
        /// it.
        /// </summary>
        public DateTime BreakHours { get; set; }
        [JsonIgnore]
        public TimeSpan BreakHoursTimeSpan { get => BreakHours - AppConstants.MinimunDate; set => BreakHours = AppConstants.MinimunDate.Add(value); }
        /// <summary>
        /// A plain TimeSpan with no DateTime twin and no JsonIgnore, so unlike the views around it
        /// this value itself is serialized.
        /// </summary>
        public TimeSpan BreakHoursToRemoveTimeSpan { get; set; }
        public bool ChangedSchedule { get; set; }
        public bool Closed { get; set; }
        public bool ClosedToEmployees { get; set; }
        public string Comments { get; set; }
        public DateTime CompensatoryBreak { get; set; }
        /// <summary>
        /// Nothing in this class keeps this seconds count in step with CompensatoryBreak.
        /// </summary>
        public int CompensatoryBreakSeconds { get; set; }
        /// <summary>
        /// Day, Month and Year are separate ints; nothing here derives them from Date.
        /// </summary>
        public DateTime Date { get; set; }
        public int Day { get; set; }
        public bool DriveHour { get; set; }
        public DateTime EfectiveWorkHours { get; set; }
        public bool EfectiveWorkHoursManual { get; set; }
        /// <summary>
        /// EfectiveWorkHoursManual only flags the manual entry; this class does not choose between
        /// EfectiveWorkHours and this value.
        /// </summary>
        public DateTime EfectiveWorkHoursManualValue { get; set; }
        [JsonIgnore]
        public TimeSpan EfectiveWorkHoursTimeSpan { get => EfectiveWorkHours - AppConstants.MinimunDate; set => EfectiveWorkHours = AppConstants.MinimunDate.Add(value); }
        public DateTime EndOfDay { get; set; }
        public DateTime ExpectedBreakHours { get; set; }
        [JsonIgnore]
        public TimeSpan ExpectedBreakHoursTimeSpan { get => ExpectedBreakHours - AppConstants.MinimunDate; set => ExpectedBreakHours = AppConstants.MinimunDate.Add(value); }
        /// <summary>
        /// ExtraDiurnal, ExtraNight, ExtraHours and ExtraHoursManualValue have TimeSpan views,
        /// while ExtraStart, ExtraEnd, ExtraNightStart, ExtraNightEnd and ExtraHoursOriginalValue
        /// do not.
        /// </summary>
        public DateTime ExtraDiurnal { get; set; }
        [JsonIgnore]
        public TimeSpan ExtraDiurnalTimeSpan { get => ExtraDiurnal - AppConstants.MinimunDate; set => ExtraDiurnal = AppConstants.MinimunDate.Add(value); }
        public DateTime ExtraEnd { get; set; }
        public DateTime ExtraHours { get; set; }
        public bool ExtraHoursAproved { get; set; }
        public bool ExtraHoursManual { get; set; }
        public DateTime ExtraHoursManualValue { get; set; }
        [JsonIgnore]
        public TimeSpan ExtraHoursManualValueTimeSpan { get => ExtraHoursManualValue - AppConstants.MinimunDate; set => ExtraHoursManualValue = AppConstants.MinimunDate.Add(value); }
        public DateTime ExtraHoursOriginalValue { get; set; }
        [JsonIgnore]
        public TimeSpan ExtraHoursTimeSpan { get => ExtraHours - AppConstants.MinimunDate; set => ExtraHours = AppConstants.MinimunDate.Add(value); }
        public string ExtraHoursToDisplay { get; set; }
        /// <summary>
        /// TryParse uses the current culture. "01:30" gives 1:30:00 and a bare "3" parses as three
        /// days. Null, empty or unparseable text gives TimeSpan.Zero instead of throwing. The
        /// property has no setter, so only ExtraHoursToDisplay changes it.
        /// </summary>
        public TimeSpan ExtraHoursToDisplayTimeSpan => TimeSpan.TryParse(ExtraHoursToDisplay, out var time) ? time : TimeSpan.Zero;
        public DateTime ExtraNight { get; set; }
        public DateTime ExtraNightEnd { get; set; }
        public DateTime ExtraNightStart { get; set; }
        [JsonIgnore]
        public TimeSpan ExtraNightTimeSpan { get => ExtraNight - AppConstants.MinimunDate; set => ExtraNight = AppConstants.MinimunDate.Add(value); }
        public DateTime ExtraStart { get; set; }
        public bool Fault { get; set; }
        public DateTime FullEfectiveWorkHours { get; set; }
        [JsonIgnore]
        public TimeSpan FullEfectiveWorkHoursTimeSpan { get => FullEfectiveWorkHours - AppConstants.MinimunDate; set => FullEfectiveWorkHours = AppConstants.MinimunDate.Add(value); }
        /// <summary>
        /// TimeOfDay drops the date, so only the clock part counts: a value of MinimunDate plus
        /// 08:30 gives 510 minutes.
        /// </summary>
        public float FullEfectiveWorkHoursValue => (float)FullEfectiveWorkHours.TimeOfDay.TotalMinutes;
        public bool HasAbsencesToApprove { get; set; }
        public int HasExceptions { get; set; }
        public bool HasHoursPackageToApprove { get; set; }
        public bool HasMovementsToApprove { get; set; }
        public bool HasVacationsToApprove { get; set; }
        public DateTime HolidayAfter8h { get; set; }
        [JsonIgnore]
        public TimeSpan HolidayAfter8hTimeSpan { get => HolidayAfter8h - AppConstants.MinimunDate; set => HolidayAfter8h = AppConstants.MinimunDate.Add(value); }
        public DateTime HolidayUntil8h { get; set; }
        [JsonIgnore]
        public TimeSpan HolidayUntil8hTimeSpan { get => HolidayUntil8h - AppConstants.MinimunDate; set => HolidayUntil8h = AppConstants.MinimunDate.Add(value); }
        /// <summary>
        /// Same conversion for the worked, manual, expected, extra and late amounts; each is
        /// get-only, so setting the DateTime it reads is the only way to change it.
        /// </summary>
        public float HoursEfectiveWork => (float)EfectiveWorkHours.TimeOfDay.TotalMinutes;
        public float HoursEfectiveWorkManualValue => (float)EfectiveWorkHoursManualValue.TimeOfDay.TotalMinutes;
        public float HoursExpectedWork => (float)MinWorkHours.TimeOfDay.TotalMinutes;
        public float HoursExtra => (float)ExtraHours.TimeOfDay.TotalMinutes;
        public float HoursLateTime => (float)LateTime.TimeOfDay.TotalMinutes;
        public Guid IdEmployee { get; set; }
        public Guid IdSchedule { get; set; }
        public Guid IdWorkInformation { get; set; }
        public bool IsHoliday { get; set; }
        // Not a column: a row made by the calculation and not yet added
        [JsonIgnore]
        public bool IsNew { get; set; }
        public bool IsOnAbsences { get; set; }
        public bool IsOnVacancies { get; set; }
        public int IsPackageHoursDay { get; set; }
        public bool IsTeleworkDay { get; set; }
        public bool Isento { get; set; }
        public bool Late { get; set; }
        public DateTime LateTime { get; set; }
        [JsonIgnore]
        public TimeSpan LateTimeTimeSpan { get => LateTime - AppConstants.MinimunDate; set => LateTime = AppConstants.MinimunDate.Add(value); }
        /// <summary>
        /// Ten separate DateTime properties rather than an array, so code that walks them must name
        /// each of M1 to M10.
        /// </summary>
        public DateTime M1 { get; set; }
        public DateTime M10 { get; set; }
        public DateTime M2 { get; set; }
        public DateTime M3 { get; set; }
        public DateTime M4 { get; set; }
        public DateTime M5 { get; set; }
        public DateTime M6 { get; set; }
        public DateTime M7 { get; set; }
        public DateTime M8 { get; set; }
        public DateTime M9 { get; set; }
        public int Meal { get; set; }
        /// <summary>
        /// HoursExpectedWork derives its minutes from this value.
        /// </summary>
        public DateTime MinWorkHours { get; set; }
        [JsonIgnore]
        public TimeSpan MinWorkHoursTimeSpan { get => MinWorkHours - AppConstants.MinimunDate; set => MinWorkHours = AppConstants.MinimunDate.Add(value); }
        public int Month { get; set; }
        public DateTime NightWork { get; set; }
        [JsonIgnore]
        public TimeSpan NightWorkTimeSpan { get => NightWork - AppConstants.MinimunDate; set => NightWork = AppConstants.MinimunDate.Add(value); }
        public bool NotTratedExceptions { get; set; }
        public string Observations { get; set; }
        public bool RemoveBreakHour { get; set; }
        public DateTime StartOfDay { get; set; }
        public bool SystemAbsencesDeleted { get; set; }
        public string TextColor { get; set; }
        public DateTime WeeklyComplementaryBreakAfter8h { get; set; }
        [JsonIgnore]
        public TimeSpan WeeklyComplementaryBreakAfter8hTimeSpan { get => WeeklyComplementaryBreakAfter8h - AppConstants.MinimunDate; set => WeeklyComplementaryBreakAfter8h = AppConstants.MinimunDate.Add(value); }
        public DateTime WeeklyComplementaryBreakUntil8h { get; set; }
        [JsonIgnore]
        public TimeSpan WeeklyComplementaryBreakUntil8hTimeSpan { get => WeeklyComplementaryBreakUntil8h - AppConstants.MinimunDate; set => WeeklyComplementaryBreakUntil8h = AppConstants.MinimunDate.Add(value); }
        /// <summary>
        /// The required weekly-break amounts have no TimeSpan views, unlike the complementary ones
        /// above.
        /// </summary>
        public DateTime WeeklyRequiredBreakAfter8h { get; set; }
        public DateTime WeeklyRequiredBreakUntil8h { get; set; }
        public int Year { get; set; }
    }
}
