namespace track.application.Enums
{
    /// <summary>
    /// Status of a schedule change (int column <c>Status</c>, as <see cref="track.domain.SchedulesChangeStatusEnum"/>).
    /// </summary>
    public enum ScheduleChangeStatus
    {
        /// <summary>
        /// Value 1 must match the stored Status int; it is the only member defined.
        /// </summary>
        Authorized = 1
    }
}
