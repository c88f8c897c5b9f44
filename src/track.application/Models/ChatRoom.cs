/*
 * Holds a room's optional name and participant ids. A new room gets a GUID string Id, a UTC
 * CreatedAt, an empty list and is active.
 */
namespace track.application.Models
{
    public class ChatRoom
    {
        public string Id { get; set; } = Guid.NewGuid().ToString();

        public string? Name { get; set; }

        public List<string> ParticipantIds { get; set; } = new();

        public DateTime CreatedAt { get; set; } = DateTime.UtcNow;

        public bool IsActive { get; set; } = true;
    }
}
