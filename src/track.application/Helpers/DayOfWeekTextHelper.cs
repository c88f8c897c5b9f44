/*
 * Maps a DayOfWeek to its localized text from the Resx resources. It returns the full name when
 * all is true and the "3" resource variant otherwise.
 */
using System;

namespace track.application.Helpers
{
  using resources = track.resources.Resources.Localization.Resx;

  public static class DayOfWeekTextHelper
  {
    /// <summary>
    /// Get the localized text for each day of the week
    /// </summary>
    /// <param name="dayOfWeek"></param>
    /// <returns></returns>
    public static string GetDayOfWeekText(DayOfWeek dayOfWeek, bool all = false)
    {
      // A value outside the seven defined days, such as an int cast to DayOfWeek, returns an empty
      // string.
      switch (dayOfWeek)
      {
        case DayOfWeek.Monday:
          return all ? resources.Monday : resources.Monday3;
        case DayOfWeek.Tuesday:
          return all ? resources.Tuesday : resources.Tuesday3;
        case DayOfWeek.Wednesday:
          return all ? resources.Wednesday : resources.Wednesday3;
        case DayOfWeek.Thursday:
          return all ? resources.Thursday : resources.Thursday3;
        case DayOfWeek.Friday:
          return all ? resources.Friday : resources.Friday3;
        case DayOfWeek.Saturday:
          return all ? resources.Saturday : resources.Saturday3;
        case DayOfWeek.Sunday:
          return all ? resources.Sunday : resources.Sunday3;
        default:
          return String.Empty;
      }
    }
  }
}
