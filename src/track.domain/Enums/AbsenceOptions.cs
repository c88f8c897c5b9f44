namespace track.domain
{
    /// <summary>
    /// Which absences a search counts.
    /// </summary>
    public enum AbsenceOptions
    {
        OnlyApproved = 1
    }
}
