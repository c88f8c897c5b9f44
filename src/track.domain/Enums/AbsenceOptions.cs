namespace track.domain
{
    /// <summary>
    /// Which absences a search counts. The reports pass it where the absence search takes countAbsenteeismOption
    /// (0: every reason), with the approval filter (SortOrderOptions.ASC: approved) as the next argument; the
    /// vacation reports read reasons that discount vacations, which do not count for absenteeism.
    /// </summary>
    public enum AbsenceOptions
    {
        OnlyApproved = 0
    }
}
