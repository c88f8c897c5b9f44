/*
 * Holds one chat message with its sender, an optional receiver, content, type and read flag. Each
 * new instance gets a fresh GUID string Id and a UTC Timestamp.
 */
using track.domain.Enums;

namespace track.application.Models
{
    public class ChatMessage
    {
        public string Id { get; set; } = Guid.NewGuid().ToString();

        public string SenderId { get; set; }

        public string SenderName { get; set; }

        public string? ReceiverId { get; set; }

        public string? ReceiverName { get; set; }

        public string Content { get; set; }

        public DateTime Timestamp { get; set; } = DateTime.UtcNow;

        public MessageType Type { get; set; }

        public bool IsRead { get; set; }
    }
}
