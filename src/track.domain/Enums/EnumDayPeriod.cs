namespace track.domain.Constants
{
    /// <summary>
    /// Part of the day an absence search covers (the absence repository's int <c>countAbsenteeismOption</c>;
    /// 0, both, is its default).
    /// </summary>
    public enum EnumDayPeriod
    {
        Both = 0,
        Morning = 1,
        Afternoon = 2
    }
}
