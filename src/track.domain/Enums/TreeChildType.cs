namespace track.domain.Enums
{
    /// <summary>
    /// Kind of node of the organisation trees (<c>TreeDto.Type</c>).
    /// </summary>
    public enum TreeChildType
    {
        Department = 0,
        CostCenter = 1,
        Employee = 2,
        TaskManagement = 3
    }
}
