/*
 * Builds one entry per year from startYear to endYear inclusive, which is 41 entries with the
 * defaults 2010 to 2050; if startYear exceeds endYear the list is empty. DisplayName is the year's
 * ToString text.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.application.Dtos.Helpers;

public class YearDto
{
    public int Year { get; set; }
    public string DisplayName { get; set; } = string.Empty;

    public static List<YearDto> GetData(int startYear = 2010, int endYear = 2050)
    {
        var years = new List<YearDto>();
        for (var year = startYear; year <= endYear; year++)
        {
            years.Add(new YearDto
            {
                Year = year,
                DisplayName = year.ToString()
            });
        }
        return years;
    }
}
