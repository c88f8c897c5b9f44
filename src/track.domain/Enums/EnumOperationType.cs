namespace track.domain.Enums
{
    /// <summary>
    /// Meaning of the int <c>CoreOperations.OperationType</c> for the day's capture of a schedule:
    /// capture opens when entries become possible and closes when everyone has left
    /// (same values as <see cref="track.domain.OperationsEnumeration"/>).
    /// </summary>
    public enum EnumOperationType
    {
        /// <summary>Capture on: the schedule's entry window opened (OperationsEnumeration.PossibilityEntry).</summary>
        CAPS_ON = 1,
        /// <summary>Capture off: the schedule's exit window closed (OperationsEnumeration.EveryoneExit).</summary>
        CAPS_OFF = 3
    }
}
