namespace track.domain.Constants
{
    /// <summary>
    /// Approval filter of the vacation and absence searches (the repositories' int <c>approvedFilter</c>:
    /// 0 any, 1 approved, 2 waiting for approval).
    /// </summary>
    public enum SituationVacations
    {
        Any = 0,
        Approved = 1,
        NotApproved = 2
    }
}
