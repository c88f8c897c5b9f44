/*
 * Carries an attachment's name, path and extension as three plain strings.
 */
namespace track.application.Dtos.Helpers
{
    public class AttachmentViewModel
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public string Extension { get; set; }
    }
}
