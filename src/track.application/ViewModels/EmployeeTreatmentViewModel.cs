/*
 * Turns a WorkResumeDto and an optional HourPackageResumeDto into string properties for display
 * and editing, and writes edits back. Getters render DateTime values through DateTimeHelper and
 * package minutes through Conversions. The hour setters parse text into a TimeSpan added to
 * AppConstants.GetMinimunDate(), and some of them also set the matching manual flag. Employee
 * display fields live on the view model itself for EmployeeInfoMerger.
 */
using System;
using track.application.Helpers;
using track.application.Interfaces;
using track.domain.Constants;
using track.domain.Entities;
using track.domain.Helpers;

namespace track.application.ViewModels
{
    public class EmployeeTreatmentViewModel : IHasEmployeeDisplayInfo
    {
        /// <summary>
        /// Must be set before use, because nearly every member dereferences WorkResume without a
        /// null check. HourPackageResume may stay null.
        /// </summary>
        public WorkResumeDto WorkResume { get; set; }
        public HourPackageResumeDto HourPackageResume { get; set; }

        // Campos específicos del ViewModel
        public string MovEntry1 { get => WorkResume.M1.Year > 2007 ? DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(WorkResume.M1, false) : string.Empty; set { } }
        public string MovExit1 { get => WorkResume.M2.Year > 2007 ? DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(WorkResume.M2, false) : string.Empty; set { } }
        public string MovEntry2 { get => WorkResume.M3.Year > 2007 ? DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(WorkResume.M3, false) : string.Empty; set { } }
        public string MovExit2 { get => WorkResume.M4.Year > 2007 ? DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(WorkResume.M4, false) : string.Empty; set { } }
        public string MovEntry3 { get => WorkResume.M5.Year > 2007 ? DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(WorkResume.M5, false) : string.Empty; set { } }
        public string MovExit3 { get => WorkResume.M6.Year > 2007 ? DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(WorkResume.M6, false) : string.Empty; set { } }
        public string MovEntry4 { get => WorkResume.M7.Year > 2007 ? DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(WorkResume.M7, false) : string.Empty; set { } }
        public string MovExit4 { get => WorkResume.M8.Year > 2007 ? DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(WorkResume.M8, false) : string.Empty; set { } }
        public string MovEntry5 { get => WorkResume.M9.Year > 2007 ? DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(WorkResume.M9, false) : string.Empty; set { } }
        public string MovExit5 { get => WorkResume.M10.Year > 2007 ? DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(WorkResume.M10, false) : string.Empty; set { } }
        /// <summary>
        /// These read-only strings are empty while WorkResume.IsNew is true. Otherwise the stored
        /// DateTime goes through the same DateTimeHelper formatting as the movement columns.
        /// </summary>
        public string ExpectedHours => !WorkResume.IsNew ? DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(WorkResume.MinWorkHours, false) : string.Empty;
        public string EfectiveWorkHours => !WorkResume.IsNew ? DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(WorkResume.EfectiveWorkHours, false) : string.Empty;
        public string FullEfectiveWorkHours => !WorkResume.IsNew ? DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(WorkResume.FullEfectiveWorkHours, false) : string.Empty;
        public bool EfectiveWorkHoursManual { get => WorkResume.EfectiveWorkHoursManual; set => WorkResume.EfectiveWorkHoursManual = value; }
        public string EfectiveWorkHoursManualValue
        {
            get => !WorkResume.IsNew ? DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(WorkResume.EfectiveWorkHoursManualValue, false) : string.Empty;
            // Blank or "00:00" stores the AppConstants minimum date itself. Any other text is
            // parsed to a TimeSpan and added to that date, so the value is held as an offset from
            // it. EfectiveWorkHoursManual is not changed here; it is set through its own property.
            set
            {
                if (string.IsNullOrEmpty(value) || value == "00:00")
                    WorkResume.EfectiveWorkHoursManualValue = AppConstants.GetMinimunDate();
                else
                    WorkResume.EfectiveWorkHoursManualValue = AppConstants.GetMinimunDate().Add(Conversions.GetTimeSpanFromString(value));
            }
        }
        public string LateTime => !WorkResume.IsNew ? DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(WorkResume.LateTime, false) : string.Empty;
        public string ExtraHoursOriginalValue => !WorkResume.IsNew ? DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(WorkResume.ExtraHoursOriginalValue, false) : string.Empty;
        public string ExtraHoursManualValue
        {
            get => !WorkResume.IsNew ? DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(WorkResume.ExtraHoursManualValue, false) : string.Empty;
            // Uses the same parsing as the effective-hours setter, but also keeps ExtraHoursManual
            // in step: the flag is cleared and the value reset on blank or "00:00", and set
            // otherwise.
            set
            {
                if (string.IsNullOrEmpty(value) || value == "00:00")
                {
                    WorkResume.ExtraHoursManual = false;
                    WorkResume.ExtraHoursManualValue = AppConstants.GetMinimunDate();
                }
                else
                {
                    WorkResume.ExtraHoursManual = true;
                    WorkResume.ExtraHoursManualValue = AppConstants.GetMinimunDate().Add(Conversions.GetTimeSpanFromString(value));
                }
            }
        }

        /// <summary>
        /// Package totals are minutes held as floats. The int cast drops any fraction, and a
        /// missing HourPackageResume shows as zero minutes.
        /// </summary>
        public string PackageHoursBalanceDayOriginal => Conversions.MinutesToHourFormat((int)(HourPackageResume?.Total ?? 0f));
        public string PackageHoursBalanceDayManual
        {
            get => Conversions.MinutesToHourFormat((int)(HourPackageResume?.TotalManual ?? 0f));
            // Writes are ignored when there is no HourPackageResume. Blank, "00:00" or "-00:00"
            // clears Manual and Locked and zeroes TotalManual. Otherwise the text is split on ':',
            // minus signs are stripped from both parts, and hours times 60 plus minutes gives the
            // total; a minus anywhere negates it. For example, "-01:30" gives 1*60+30 = 90, stored
            // as -90 with Manual and Locked set. Text without ':' or with non-numeric parts
            // throws.
            set
            {
                if (HourPackageResume is null) return;
                if (string.IsNullOrEmpty(value) || value == "00:00" || value == "-00:00")
                {
                    HourPackageResume.Manual = false;
                    HourPackageResume.TotalManual = 0f;
                    HourPackageResume.Locked = false;
                }
                else
                {
                    var parts = value.Split(new[] { ':' });
                    int time = Convert.ToInt32(parts[0].Replace("-", "")) * 60 + Convert.ToInt32(parts[1].Replace("-", ""));
                    if (value.Contains("-")) time *= -1;
                    HourPackageResume.Manual = true;
                    HourPackageResume.TotalManual = time;
                    HourPackageResume.Locked = true;
                }
            }
        }

        public string AbsenceInfo => !WorkResume.IsNew ? WorkResume.AbsenceDescription : string.Empty;
        public string Observations
        {
            get => !WorkResume.IsNew ? WorkResume.Observations : string.Empty;
            // The setter stores text even while IsNew hides it in the getter. Null becomes an
            // empty string.
            set => WorkResume.Observations = value ?? string.Empty;
        }

        // Propiedades expuestas desde WorkResume
        public string ExtraHoursToDisplay { get => WorkResume.ExtraHoursToDisplay; set => WorkResume.ExtraHoursToDisplay = value; }
        public bool SystemAbsencesDeleted { get => WorkResume.SystemAbsencesDeleted; set => WorkResume.SystemAbsencesDeleted = value; }
        public bool Closed { get => WorkResume.Closed; set => WorkResume.Closed = value; }
        public bool ClosedToEmployees { get => WorkResume.ClosedToEmployees; set => WorkResume.ClosedToEmployees = value; }
        public bool ExtraHoursAproved { get => WorkResume.ExtraHoursAproved; set => WorkResume.ExtraHoursAproved = value; }

        // Propiedades de HourPackageResume
        public bool HourPackageApproved { get => HourPackageResume?.Approved ?? false; set { if (HourPackageResume != null) HourPackageResume.Approved = value; } }
        public bool JustificationByEmployee { get => HourPackageResume?.JustificationByEmployee ?? false; set { if (HourPackageResume != null) HourPackageResume.JustificationByEmployee = value; } }

        // Información del empleado (requerida por IHasEmployeeDisplayInfo)
        public int Number { get; set; }
        public string Name { get; set; } = string.Empty;
        public string PhotoUrl { get; set; } = string.Empty;
        public string DepartmentName { get; set; } = string.Empty;
        public Guid IdWorkResume
        {
            get => WorkResume.IdWorkResume;
            set => WorkResume.IdWorkResume = value;
        }
        public Guid IdEmployee
        {
            get => WorkResume.IdEmployee;
            set => WorkResume.IdEmployee = value;
        }
        public Guid? IdHoursPackageResume
        {
            get => HourPackageResume?.IdHoursPackageResume;
            // Reads null when there is no HourPackageResume. Writing null stores Guid.Empty, and
            // writes are dropped when the resume is missing.
            set { if (HourPackageResume is not null) HourPackageResume.IdHoursPackageResume = value ?? Guid.Empty; }
        }
        public DateTime Date
        {
            get => WorkResume.Date;
            set => WorkResume.Date = value;
        }
    }
}
