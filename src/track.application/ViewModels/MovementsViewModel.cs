/*
 * Wraps a MovementDto for listing and passes the movement fields straight through to the DTO,
 * which must be set first. AlreadyApproved, AlreadyApprovedByLower, WhoApproved and Zone are
 * separate stored values. Nothing here keeps them in step with the DTO's Approved and
 * ApprovedBySuperior flags.
 */
using track.application.Interfaces;
using track.domain.Entities;

namespace track.application.ViewModels;

public class MovementsViewModel : IHasEmployeeDisplayInfo
{
    public MovementDto Movement { get; set; }

    public Guid IdEmployee { get => Movement.IdEmployee; set => Movement.IdEmployee = value; }
    public DateTime Date { get => Movement.Date; set => Movement.Date = value; }
    public Guid Device { get => Movement.Device; set => Movement.Device = value; }
    public Guid IdUser { get => Movement.IdUser; set => Movement.IdUser = value; }
    public Guid MovimentType { get => Movement.MovimentType; set => Movement.MovimentType = value; }
    public Guid IdMovimentsDirection { get => Movement.IdMovimentsDirection; set => Movement.IdMovimentsDirection = value; }
    public string? Justification { get => Movement.Justification; set => Movement.Justification = value; }

    public int Number { get; set; }
    public Guid IdMoviments { get => Movement.IdMoviments; set => Movement.IdMoviments = value; }
    public bool Approved { get => Movement.Approved; set => Movement.Approved = value; }
    public bool ApprovedBySuperior { get => Movement.ApprovedBySuperior; set => Movement.ApprovedBySuperior = value; }
    public bool Ignored { get => Movement.Ignored; set => Movement.Ignored = value; }

    /// <summary>
    /// Independent of Approved and ApprovedBySuperior above; setting one never changes the other.
    /// </summary>
    public bool AlreadyApproved { get; set; }
    public bool AlreadyApprovedByLower { get; set; }
    /// <summary>
    /// Employee display fields live on the view model, not the DTO, and start empty.
    /// </summary>
    public string Name { get; set; } = string.Empty;
    public string PhotoUrl { get; set; } = string.Empty;
    public string DepartmentName { get; set; } = string.Empty;
    public string WhoApproved { get; set; } = string.Empty;
    public string Zone { get; set; } = string.Empty;
}
