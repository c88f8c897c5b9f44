namespace track.domain.Enums
{
    /// <summary>
    /// Meaning of the int <c>CoreOperations.OperationType</c> in the day's statistics: a schedule is finished once
    /// its everyone-exit time has passed, and has not begun while its possible-entry time is still ahead
    /// (same values as <see cref="track.domain.OperationsEnumeration"/>).
    /// </summary>
    public enum EnumOperationType
    {
        /// <summary>The schedule is finished (OperationsEnumeration.EveryoneExit passed).</summary>
        CAPS_ON = 3,
        /// <summary>The schedule has not begun (OperationsEnumeration.PossibilityEntry still ahead).</summary>
        CAPS_OFF = 1
    }
}
