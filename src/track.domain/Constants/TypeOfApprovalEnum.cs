namespace track.domain
{
    /// <summary>
    /// Values of the employee's int column <c>TypeOfApproval</c> (how the employee's movements are checked),
    /// as constants so they compare with the column directly; the same values as
    /// <see cref="track.domain.Enums.TypeOfApproval"/>.
    /// </summary>
    public static class TypeOfApprovalEnum
    {
        /// <summary>Free: no verification.</summary>
        public const int Free = 0;

        /// <summary>Alert on each movement.</summary>
        public const int Alert = 1;

        /// <summary>Alert on each movement, without photo.</summary>
        public const int AlertWithoutPhoto = 2;

        /// <summary>Checked n times a month.</summary>
        public const int NTimesMonth = 3;

        /// <summary>Checked n times a week.</summary>
        public const int NTimesWeek = 4;
    }
}
