using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.domain.Entities
{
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
        public DateTime BreakHours { get; set; }
        public TimeSpan BreakHoursTimeSpan { get; set; }
        public TimeSpan BreakHoursToRemoveTimeSpan { get; set; }
        public bool ChangedSchedule { get; set; }
        public bool Closed { get; set; }
        public bool ClosedToEmployees { get; set; }
        public string Comments { get; set; }
        public DateTime CompensatoryBreak { get; set; }
        public int CompensatoryBreakSeconds { get; set; }
        public DateTime Date { get; set; }
        public int Day { get; set; }
        public bool DriveHour { get; set; }
        public DateTime EfectiveWorkHours { get; set; }
        public bool EfectiveWorkHoursManual { get; set; }
        public DateTime EfectiveWorkHoursManualValue { get; set; }
        public TimeSpan EfectiveWorkHoursTimeSpan { get; set; }
        public DateTime EndOfDay { get; set; }
        public DateTime ExpectedBreakHours { get; set; }
        public TimeSpan ExpectedBreakHoursTimeSpan { get; set; }
        public DateTime ExtraDiurnal { get; set; }
        public TimeSpan ExtraDiurnalTimeSpan { get; set; }
        public DateTime ExtraEnd { get; set; }
        public DateTime ExtraHours { get; set; }
        public bool ExtraHoursAproved { get; set; }
        public bool ExtraHoursManual { get; set; }
        public DateTime ExtraHoursManualValue { get; set; }
        public TimeSpan ExtraHoursManualValueTimeSpan { get; set; }
        public DateTime ExtraHoursOriginalValue { get; set; }
        public TimeSpan ExtraHoursTimeSpan { get; set; }
        public string ExtraHoursToDisplay { get; set; }
        public TimeSpan ExtraHoursToDisplayTimeSpan { get; set; }
        public DateTime ExtraNight { get; set; }
        public DateTime ExtraNightEnd { get; set; }
        public DateTime ExtraNightStart { get; set; }
        public TimeSpan ExtraNightTimeSpan { get; set; }
        public DateTime ExtraStart { get; set; }
        public bool Fault { get; set; }
        public DateTime FullEfectiveWorkHours { get; set; }
        public TimeSpan FullEfectiveWorkHoursTimeSpan { get; set; }
        public float FullEfectiveWorkHoursValue { get; set; }
        public bool HasAbsencesToApprove { get; set; }
        public int HasExceptions { get; set; }
        public bool HasHoursPackageToApprove { get; set; }
        public bool HasMovementsToApprove { get; set; }
        public bool HasVacationsToApprove { get; set; }
        public DateTime HolidayAfter8h { get; set; }
        public TimeSpan HolidayAfter8hTimeSpan { get; set; }
        public DateTime HolidayUntil8h { get; set; }
        public TimeSpan HolidayUntil8hTimeSpan { get; set; }
        public float HoursEfectiveWork { get; set; }
        public float HoursEfectiveWorkManualValue { get; set; }
        public float HoursExpectedWork { get; set; }
        public float HoursExtra { get; set; }
        public float HoursLateTime { get; set; }
        public Guid IdEmployee { get; set; }
        public Guid IdSchedule { get; set; }
        public Guid IdWorkInformation { get; set; }
        public bool IsHoliday { get; set; }
        [Newtonsoft.Json.JsonIgnore] // not a column: set only on rows made in memory
        public bool IsNew { get; set; }
        public bool IsOnAbsences { get; set; }
        public bool IsOnVacancies { get; set; }
        public int IsPackageHoursDay { get; set; }
        public bool IsTeleworkDay { get; set; }
        public bool Isento { get; set; }
        public bool Late { get; set; }
        public DateTime LateTime { get; set; }
        public TimeSpan LateTimeTimeSpan { get; set; }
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
        public DateTime MinWorkHours { get; set; }
        public TimeSpan MinWorkHoursTimeSpan { get; set; }
        public int Month { get; set; }
        public DateTime NightWork { get; set; }
        public TimeSpan NightWorkTimeSpan { get; set; }
        public bool NotTratedExceptions { get; set; }
        public string Observations { get; set; }
        public bool RemoveBreakHour { get; set; }
        public DateTime StartOfDay { get; set; }
        public bool SystemAbsencesDeleted { get; set; }
        public string TextColor { get; set; }
        public DateTime WeeklyComplementaryBreakAfter8h { get; set; }
        public TimeSpan WeeklyComplementaryBreakAfter8hTimeSpan { get; set; }
        public DateTime WeeklyComplementaryBreakUntil8h { get; set; }
        public TimeSpan WeeklyComplementaryBreakUntil8hTimeSpan { get; set; }
        public DateTime WeeklyRequiredBreakAfter8h { get; set; }
        public DateTime WeeklyRequiredBreakUntil8h { get; set; }
        public int Year { get; set; }
    }
}
