namespace track.application.Enums
{
    /// <summary>
    /// Approval filter of the movement searches (the repositories' int approvedFilter: 1 approved / valid).
    /// </summary>
    public enum SituationMovements
    {
        /// <summary>
        /// Passed as the repositories' int approvedFilter, so the value 1 must stay fixed.
        /// </summary>
        Valid = 1
    }
}
