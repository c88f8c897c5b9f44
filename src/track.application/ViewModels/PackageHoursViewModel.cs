/*
 * Wraps an HourPackageResumeDto and passes its fields through to the DTO. It renders both the
 * computed and the manual totals as signed hh:mm text.
 */
using track.application.Interfaces;
using track.domain.Entities;

namespace track.application.ViewModels;

public class PackageHoursViewModel : IHasEmployeeDisplayInfo
{
    /// <summary>
    /// Must be set before any pass-through or formatted property is read.
    /// </summary>
    public HourPackageResumeDto HourPackageResume { get; set; }
    public Guid IdEmployee { get => HourPackageResume.IdEmployee; set => HourPackageResume.IdEmployee = value; }
    public Guid IdHoursPackageResume { get => HourPackageResume.IdHoursPackageResume; set => HourPackageResume.IdHoursPackageResume = value; }
    public Guid IdTypeHourPackageReal { get => HourPackageResume.IdTypeHourPackageReal; set => HourPackageResume.IdTypeHourPackageReal = value; }
    public float Total { get => HourPackageResume.Total; set => HourPackageResume.Total = value; }
    public float TotalManual { get => HourPackageResume.TotalManual; set => HourPackageResume.TotalManual = value; }
    /// <summary>
    /// Treats Total as a count of minutes; the manual total below goes through the same steps
    /// separately, so each keeps its own sign.
    /// </summary>
    public string TotalFormatted
    {
        get
        {
            // The cast drops the fraction toward zero, so 59.9 becomes 59 and shows "00:59".
            int totalMinutes = (int)Total;
            bool negative = totalMinutes < 0;
            int abs = Math.Abs(totalMinutes); // Math.Abs(-410) is 410; Math.Abs(410) is 410;
            int hours = abs / 60; // 6
            int minutes = abs % 60; // 50
            // The sign goes in front of both padded parts, so -410 shows "-06:50"; hours above 99
            // simply print with more digits.
            return (negative ? "-" : "") + $"{hours:D2}:{minutes:D2}";
        }
    }

    public string TotalManualFormatted
    {
        get
        {
            int totalMinutes = (int)TotalManual;
            bool negative = totalMinutes < 0;
            int abs = Math.Abs(totalMinutes); // Math.Abs(-410) is 410; Math.Abs(410) is 410;
            int hours = abs / 60; // 6
            int minutes = abs % 60; // 50
            return (negative ? "-" : "") + $"{hours:D2}:{minutes:D2}";
        }
    }

    public DateTime Date { get => HourPackageResume.Date; set => HourPackageResume.Date = value; }
    public bool Approved { get => HourPackageResume.Approved; set => HourPackageResume.Approved = value; }
    public string? NotesByEmployee { get => HourPackageResume.NotesByEmployee; set => HourPackageResume.NotesByEmployee = value; }

    /// <summary>
    /// Employee display fields are stored here, not on the DTO, and start empty.
    /// </summary>
    public int Number { get; set; }
    public string Name { get; set; } = string.Empty;
    public string PhotoUrl { get; set; } = string.Empty;
    public string DepartmentName { get; set; } = string.Empty;
}
