/*
 * Wraps a MaterialRequestDto so request data can be shown next to employee display details. The
 * request properties read and write straight through to the wrapped DTO. The employee number,
 * name, photo and department are kept on the view model itself.
 */
using track.application.Interfaces;
using track.domain.Entities;

namespace track.application.ViewModels;

public class MaterialRequestViewModel : IHasEmployeeDisplayInfo
{
    /// <summary>
    /// Must be assigned before any pass-through property is touched, because every getter and
    /// setter below dereferences it.
    /// </summary>
    public MaterialRequestDto MaterialRequest { get; set; }
    public Guid IdEmployee { get => MaterialRequest.IdEmployees; set => MaterialRequest.IdEmployees = value; }
    public Guid IdMaterialRequest { get => MaterialRequest.IdMaterialRequest; set => MaterialRequest.IdMaterialRequest = value; }
    public Guid? IdMaterialRequestOptions { get => MaterialRequest.IdMaterialRequestOptions; set => MaterialRequest.IdMaterialRequestOptions = value; }
    public int Status { get => MaterialRequest.Status; set => MaterialRequest.Status = value; }
    public string Description { get => MaterialRequest.Description; set => MaterialRequest.Description = value; }
    public string Size { get => MaterialRequest.Size; set => MaterialRequest.Size = value; }
    public string Quantity { get => MaterialRequest.Quantity; set => MaterialRequest.Quantity = value; }
    public DateTime? CreatedAt { get => MaterialRequest.CreatedAt; set => MaterialRequest.CreatedAt = value; }

    /// <summary>
    /// Stored here rather than on the DTO; the strings start empty and nothing in this class fills
    /// them.
    /// </summary>
    public int Number { get; set; }
    public string Name { get; set; } = string.Empty;
    public string PhotoUrl { get; set; } = string.Empty;
    public string DepartmentName { get; set; } = string.Empty;
}
