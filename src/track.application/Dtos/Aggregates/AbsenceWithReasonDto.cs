using System;
using track.application.Interfaces;
using track.domain.Entities;

namespace track.application.Dtos.Aggregates;

/// <summary>
/// Typed aggregate combining an <see cref="AbsenceDto"/> with its resolved reason information.
/// </summary>
public class AbsenceWithReasonDto : IHasEmployeeDisplayInfo
{
    /// <summary>Full absence record.</summary>
    public AbsenceDto Absence { get; set; }

    /// <summary>Resolved reason for this absence.</summary>
    public ReasonDto Reason { get; set; }

    /// <summary>Number of justifications attached to this absence.</summary>
    public int JustificationsCount { get; set; }

    // ----- Convenience delegating properties -----

    /// <summary>Employee primary key.</summary>
    public Guid IdEmployee { get => Absence.IdEmployees; set => Absence.IdEmployees = value; }

    /// <summary>Absence primary key.</summary>
    public Guid IdAbsences { get => Absence.IdAbsences; set => Absence.IdAbsences = value; }

    /// <summary>Absence start date.</summary>
    public DateTime StartDate { get => Absence.StartDate; set => Absence.StartDate = value; }

    /// <summary>Absence end date.</summary>
    public DateTime EndDate { get => Absence.EndDate; set => Absence.EndDate = value; }

    /// <summary>Hours of the absence.</summary>
    public int Hours { get => Absence.Hours; set => Absence.Hours = value; }

    /// <summary>Minutes of the absence.</summary>
    public int Minutes { get => Absence.Minutes; set => Absence.Minutes = value; }

    /// <summary>Justification text.</summary>
    public string Justify { get => Absence.Justify; set => Absence.Justify = value; }

    /// <summary>Link to the reason.</summary>
    public Guid IdReasons { get => Reason.IdReasons; set => Reason.IdReasons = value; }

    /// <summary>Name of the absence reason.</summary>
    public string ReasonName { get => Reason.Name; set => Reason.Name = value; }

    /// <summary>Code of the absence reason.</summary>
    public string ReasonCode { get => Reason.Code; set => Reason.Code = value; }

    /// <summary>Abbreviation of the absence reason.</summary>
    public string Abbreviation { get => Reason.Abbreviation; set => Reason.Abbreviation = value; }
    /// <summary>Employee number.</summary>
    public int Number { get; set; }

    /// <summary>Employee name.</summary>
    public string Name { get; set; } = string.Empty;

    /// <summary>Employee photo URL.</summary>
    public string PhotoUrl { get; set; } = string.Empty;

    /// <summary>Department name of the employee.</summary>
    public string DepartmentName { get; set; } = string.Empty;
}
