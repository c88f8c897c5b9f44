/*
 * Holds one movement record as five plain strings, with no parsing, checks or wrapped DTO.
 */
namespace track.application.ViewModels;

public class DrarilinMovementViewModel
{
    public string Device { get; set; }
    public string Card { get; set; }
    public string EntryExit { get; set; }
    public string Date { get; set; }
    public string Time { get; set; }
}
