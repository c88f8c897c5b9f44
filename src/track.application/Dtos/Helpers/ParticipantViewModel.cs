/*
 * Carries a participant's string Id, Name and IsAdmin flag, with no logic.
 */
namespace track.application.Dtos.Helpers
{
    public class ParticipantViewModel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public bool IsAdmin { get; set; }
    }
}
