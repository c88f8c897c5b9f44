namespace track.domain
{
    /// <summary>
    /// Status of a schedule change (int column <c>Status</c> of ScheduleChange; 1 = approved, as the
    /// reports filter it).
    /// </summary>
    public enum SchedulesChangeStatusEnum
    {
        Pending = 0,
        Approved = 1,
        Rejected = 2
    }
}
