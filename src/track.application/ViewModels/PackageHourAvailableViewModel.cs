/*
 * Wraps an HourPackageDto, passing its fields through to the DTO, and adds a text form of the
 * balance for display.
 */
using track.application.Interfaces;
using track.domain.Entities;

namespace track.application.ViewModels;

public class PackageHourAvailableViewModel : IHasEmployeeDisplayInfo
{
    public HourPackageDto HourPackage { get; set; }
    public Guid IdEmployee { get => HourPackage.IdEmployee; set => HourPackage.IdEmployee = value; }
    public Guid IdHoursPackage { get => HourPackage.IdHoursPackage; set => HourPackage.IdHoursPackage = value; }
    public DateTime Date { get => HourPackage.Date; set => HourPackage.Date = value; }
    public float Balance { get => HourPackage.Balance; set => HourPackage.Balance = value; }

    /// <summary>
    /// Reads Balance as minutes and prints signed hours and minutes. The cast truncates toward
    /// zero, so -90.7 becomes -90 and gives "-01:30". The sign is removed before dividing, so -30
    /// gives "-00:30" rather than "00:-30". Hours are not wrapped, so 1500 gives "25:00".
    /// </summary>
    public string BalanceHoursFormat
    {
        get
        {
            int totalMinutes = (int)Balance;
            bool negative = totalMinutes < 0;
            int abs = Math.Abs(totalMinutes);
            int hours = abs / 60;
            int minutes = abs % 60;
            return (negative ? "-" : "") + $"{hours:D2}:{minutes:D2}";
        }
    }
    public int Number { get; set; }
    public string Name { get; set; } = string.Empty;
    public string PhotoUrl { get; set; } = string.Empty;
    public string DepartmentName { get; set; } = string.Empty;
}
