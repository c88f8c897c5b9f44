namespace track.domain
{
    /// <summary>
    /// Sort order of the searches, passed (as short) where the absence and vacation searches take their filter.
    /// </summary>
    public enum SortOrderOptions
    {
        Default = 0,
        ASC = 1
    }
}
