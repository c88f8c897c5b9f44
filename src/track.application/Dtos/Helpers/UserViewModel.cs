/*
 * Minimal user pair of a string id and a display name.
 */
namespace track.application.Dtos.Helpers;

public class UserViewModel
{
    public string Id { get; set; }
    public string Name { get; set; }
}
