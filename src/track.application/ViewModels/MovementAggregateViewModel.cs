/*
 * Flattens one movement aggregate (the movement plus its employee, device, user, type and zone)
 * into properties for display. Most properties read and write through Movement.Movement, so the
 * aggregate and its inner movement must both be set first. DeviceName, Coordinates and ZoneName
 * are worked out again on each read.
 */
using track.application.Dtos.Aggregates;
using track.application.Interfaces;
using track.domain;
using track.resources.Resources.Localization;

namespace track.application.ViewModels;

public class MovementAggregateViewModel : IHasEmployeeDisplayInfo
{
    public MovementAggregateDto Movement { get; set; }
    public Guid IdEmployee { get => Movement.Employee.IdEmployees; set => Movement.Employee.IdEmployees = value; }
    public int Number { get; set; }
    public DateTime Date { get => Movement.Movement.Date; set => Movement.Movement.Date = value; }
    public Guid Device { get => Movement.Movement.Device; set => Movement.Movement.Device = value; }
    public Guid IdUser { get => Movement.Movement.IdUser; set => Movement.Movement.IdUser = value; }
    public Guid MovimentType { get => Movement.Movement.MovimentType; set => Movement.Movement.MovimentType = value; }
    public Guid IdMovimentsDirection { get => Movement.Movement.IdMovimentsDirection; set => Movement.Movement.IdMovimentsDirection = value; }
    public string? Justification { get => Movement.Movement.Justification; set => Movement.Movement.Justification = value; }
    public string? StreetName { get => Movement.Movement.StreetName; set => Movement.Movement.StreetName = value; }
    public Guid IdMoviments { get => Movement.Movement.IdMoviments; set => Movement.Movement.IdMoviments = value; }
    public double? Latitude { get => Movement.Movement.Latitude; set => Movement.Movement.Latitude = value; }
    public double? Longitude { get => Movement.Movement.Longitude; set => Movement.Movement.Longitude = value; }
    public bool Approved { get => Movement.Movement.Approved; set => Movement.Movement.Approved = value; }
    public bool ApprovedBySuperior { get => Movement.Movement.ApprovedBySuperior; set => Movement.Movement.ApprovedBySuperior = value; }
    public bool Ignored { get => Movement.Movement.Ignored; set => Movement.Movement.Ignored = value; }
    public bool IsTelework { get => Movement.Movement.IsTelework; set => Movement.Movement.IsTelework = value; }

    /// <summary>
    /// Any device other than AppIdentifiers.idDevices shows that device's name. The idDevices value
    /// gives a label prefixed "(M)" instead. That label uses the localized administrator text for
    /// either of the two built-in user ids. Otherwise it uses the user's Name, or Username when
    /// Name is null or blank, so Name " " with Username "jdoe" gives "(M) jdoe".
    /// </summary>
    public string DeviceName
    {
        get => Movement.Movement.Device != AppIdentifiers.idDevices
            ? Movement.Device.Name
            : Movement.Movement.IdUser == AppIdentifiers.idUsers || Movement.Movement.IdUser == AppIdentifiers.idUsersLP
                ? $"(M) {Resx.Administrator}"
                : string.IsNullOrWhiteSpace(Movement.User.Name)
                ? $"(M) {Movement.User.Username}"
                : $"(M) {Movement.User.Name}";
    }

    public string MovementTypeName { get => Movement.MovimentType.Name; set => Movement.MovimentType.Name = value; }
    /// <summary>
    /// Each value is turned to text with the current culture, so commas are swapped for dots to
    /// keep the separating comma unambiguous. A missing value becomes "0", so a latitude printed as
    /// "38,7" with no longitude gives "38.7,0".
    /// </summary>
    public string Coordinates => $"{(Movement.Movement.Latitude?.ToString()?.Replace(",", ".") ?? "0")},{(Movement.Movement.Longitude?.ToString()?.Replace(",", ".") ?? "0")}";
    /// <summary>
    /// Zone is optional on the aggregate, so a missing zone yields an empty string instead of
    /// throwing.
    /// </summary>
    public string ZoneName => Movement.Zone?.Name ?? string.Empty;

    // Propriedades adicionais que podem vir de outros joins
    public string Name { get; set; } = string.Empty;
    public string PhotoUrl { get; set; } = string.Empty;
    public string DepartmentName { get; set; } = string.Empty;
}
