namespace track.domain.Enums
{
    /// <summary>
    /// Kind of content of a chat message (<c>ChatMessage.Type</c>).
    /// </summary>
    public enum MessageType
    {
        Text = 0,
        Image = 1,
        File = 2,
        /// <summary>Notice written by the system, not by a person.</summary>
        System = 3
    }
}
