namespace track.domain
{
    /// <summary>
    /// Kind of a scheduled operation of the day's capture (<c>CoreOperations.OperationType</c>, an int).
    /// </summary>
    public enum OperationsEnumeration
    {
        /// <summary>A schedule hour (entry or exit time itself).</summary>
        ScheduleEntry = 0,
        /// <summary>Start of the window in which entries are possible.</summary>
        PossibilityEntry = 1,
        /// <summary>End of the entry tolerance: everyone should have entered.</summary>
        EveryoneEntry = 2,
        /// <summary>End of the exit window: everyone should have left.</summary>
        EveryoneExit = 3
    }
}
