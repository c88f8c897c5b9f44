namespace track.domain.Enums
{
    /// <summary>
    /// Category of a movement; passed where an approval filter / approval level is expected, so
    /// <see cref="Avulso"/> has the default value 1 of those parameters.
    /// </summary>
    public enum MovementCategory
    {
        /// <summary>Part of a schedule's sequence.</summary>
        Normal = 0,
        /// <summary>Standalone movement (avulso).</summary>
        Avulso = 1
    }
}
