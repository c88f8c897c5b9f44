namespace track.domain.Constants
{
    /// <summary>
    /// Approval filter of the searches (the repositories' int <c>approvedFilter</c>: 0 any, 1 approved,
    /// 2 waiting for approval).
    /// </summary>
    public enum EnumApprovalStatus
    {
        Any = 0,
        Approved = 1,
        NotApproved = 2
    }
}
