/*
 * Links one connection id to an employee, with an optional client id. A new instance starts
 * online, stamped with the current UTC time.
 */
namespace track.application.Models
{
    public class UserConnection
    {
        public Guid IdEmployee { get; set; }

        public string ConnectionId { get; set; }

        public string? ClientId { get; set; }

        public DateTime ConnectedAt { get; set; } = DateTime.UtcNow;

        public bool IsOnline { get; set; } = true;
    }
}
