/*
 * Pairs a color value string with its display name.
 */
namespace track.application.Dtos.Helpers
{
    public class ColorDto
    {
        public string Value { get; set; }
        public string Name { get; set; }
    }
}
