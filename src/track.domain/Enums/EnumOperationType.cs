namespace track.domain.Enums
{
    /// <summary>
    /// Meaning of the int <c>CoreOperations.OperationType</c> in the day's statistics: a schedule has begun once
    /// its everyone-entry time has passed, and has not begun while its possible-entry time is still ahead
    /// (same values as <see cref="track.domain.OperationsEnumeration"/>).
    /// </summary>
    public enum EnumOperationType
    {
        /// <summary>The schedule has begun (OperationsEnumeration.EveryoneEntry passed).</summary>
        CAPS_ON = 2,
        /// <summary>The schedule has not begun (OperationsEnumeration.PossibilityEntry still ahead).</summary>
        CAPS_OFF = 1
    }
}
