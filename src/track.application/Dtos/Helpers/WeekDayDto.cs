/*
 * Provides weekday lists and joined display strings with names read from the localized resources
 * at call time, numbering Sunday 1 through Saturday 7, with an optional Holiday entry as 8.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using track.resources.Resources.Localization;

namespace track.application.Dtos.Helpers;

public class WeekDayDto
{
    [Key]
    public int Id { get; set; } = 1;
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// Each id equals (int)DayOfWeek plus one: DayOfWeek.Wednesday is 3, so Wednesday has Id 4. A
    /// new list is built on every call.
    /// </summary>
    public static List<WeekDayDto> GetData()
    {
        return new List<WeekDayDto>() { 
            new WeekDayDto() { Id = 1, Name = Resx.Sunday },
            new WeekDayDto() { Id = 2, Name = Resx.Monday },
            new WeekDayDto() { Id = 3, Name = Resx.Tuesday },
            new WeekDayDto() { Id = 4, Name = Resx.Wednesday },
            new WeekDayDto() { Id = 5, Name = Resx.Thursday },
            new WeekDayDto() { Id = 6, Name = Resx.Friday },
            new WeekDayDto() { Id = 7, Name = Resx.Saturday }
        };
    }

    public static List<WeekDayDto> GetDataWithHoliday()
    {
        var temp = GetData();
        temp.Add(new WeekDayDto() { Id = 8, Name = Resx.Holiday });

        return temp;
    }

    public static string GetDataString()
    {
        return Resx.Sunday + "; " + Resx.Monday + "; " + Resx.Tuesday + "; " + Resx.Wednesday + "; " + Resx.Thursday + "; " + Resx.Friday + "; " + Resx.Saturday;
    }

    /// <summary>
    /// Uses the same order as GetDataWithHoliday and joins with "; ", so the positions in the
    /// string line up with ids 1 to 8.
    /// </summary>
    public static string GetDataStringWithHoliday()
    {
        return Resx.Sunday + "; " + Resx.Monday + "; " + Resx.Tuesday + "; " + Resx.Wednesday + "; " + Resx.Thursday + "; " + Resx.Friday + "; " + Resx.Saturday + "; " + Resx.Holiday;
    }
}
