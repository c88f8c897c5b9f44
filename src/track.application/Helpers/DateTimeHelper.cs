using System;
using track.domain.Constants;
using track.domain.Enums;
using track.domain.Helpers;
using track.resources.Resources.Localization;

namespace track.application.Helpers
{
  public static class DateTimeHelper
  {
    /// <summary>
    /// Method to get back a date time in string.
    /// </summary>
    /// <param name="date">the date to convert.</param>
    /// <returns>the date in string.</returns>
    public static string DateTimeToString(DateTime date)
    {
      // Fixed layout used to build DataTable filter literals, such as in
      // AbsenceHelper.GetAbsenceFullDay.
      return Conversions.DateTimeToString(date, "yyyy-MM-dd HH:mm:ss");
    }

    /// <summary>
    /// Method to get back a date time in string.
    /// </summary>
    /// <param name="date">the date to convert.</param>
    /// <returns>the date in string.</returns>
    public static string DateTimeToStringOnlyDate(DateTime date)
    {
      return Conversions.DateTimeToStringOnlyDate(date);
    }

    public static string DateTimeNowToString()
    {
      return Conversions.DateTimeNowToString("yyyy-MM-dd HH:mm:ss", false);
    }

    /// <summary>
    /// Method to get back a date time in string.
    /// </summary>
    /// <param name="date">the date to convert.</param>
    /// <returns>the date in string.</returns>
    public static string DateTimeToStringToShowToUser(this DateTime date)
    {
      return date.ToString("yyyy-MM-dd");
    }

    /// <summary>
    /// Method to get back the only hour based on the date time.
    /// </summary>
    /// <param name="date">date to ge the hour.</param>
    /// <returns>the hour from the date.</returns>
    public static string DateTimeToStringOnlyHour(DateTime date)
    {
      return Conversions.DateTimeToStringOnlyHour(date);
    }

    /// <summary>
    /// Method to get back the only hour based on the date time.
    /// </summary>
    /// <param name="date">date to ge the hour.</param>
    /// <param name="addDaysAsHours">add days as hours</param>
    /// <returns>the hour from the date.</returns>
    public static string DateTimeToStringOnlyHourAbbreviated(DateTime date, bool addDaysAsHours = false)
    {
      if (addDaysAsHours)
      {
        // Day of year is turned into hours so a duration held in a date can pass 24 h; day 2 at
        // 03:15 gives "27:15". This holds only while the duration fits in one year.
        int hours = ((date.DayOfYear - 1) * 24) + date.Hour;

        return $"{hours:D2}:{date.Minute:00}";
      }

      return Conversions.DateTimeToStringOnlyHourAbbreviated(date);
    }

    /// <summary>
    /// Method to get back the date with day month text
    /// </summary>
    /// <param name="date">date to ge the hour.</param>
    /// <returns>the hour from the date.</returns>
    public static string DateTimeToStringDayMonthText(DateTime date)
    {
      switch (date.Month)
      {
        case 1:
          return date.Day.ToString() + " " + Resx.January3;
        case 2:
          return date.Day.ToString() + " " + Resx.February3;
        case 3:
          return date.Day.ToString() + " " + Resx.March3;
        case 4:
          return date.Day.ToString() + " " + Resx.April3;
        case 5:
          return date.Day.ToString() + " " + Resx.May3;
        case 6:
          return date.Day.ToString() + " " + Resx.June3;
        case 7:
          return date.Day.ToString() + " " + Resx.July3;
        case 8:
          return date.Day.ToString() + " " + Resx.August3;
        case 9:
          return date.Day.ToString() + " " + Resx.September3;
        case 10:
          return date.Day.ToString() + " " + Resx.October3;
        case 11:
          return date.Day.ToString() + " " + Resx.November3;
        case 12:
          return date.Day.ToString() + " " + Resx.December3;
        default:
          return date.ToString("yyyy-MM-dd");
      }
    }

    /// <summary>
    /// Method to set the date with the end of the day.
    /// </summary>
    /// <param name="date">date to be formated.</param>
    /// <returns>date formated.</returns>
    public static DateTime FormatDateTo2359(DateTime date)
    {
      return AppConstants.GetEndDay(date);
    }

    /// <summary>
    /// Returns the time part of a date-time.
    /// </summary>
    /// <param name="date"></param>
    /// <returns></returns>
    public static DateTime GetHourFromDateTime(DateTime date)
    {
      // The date part is fixed at year 1, day 1 so only times compare; milliseconds are dropped.
      return new DateTime(1, 1, 1, date.Hour, date.Minute, date.Second);
    }

    /// <summary>
    /// Method to convert a timespan to a hour format
    /// </summary>
    /// <param name="timeSpan">the time to convert.</param>
    /// <returns>the time in a hour format.</returns>
    public static string TimeSpanToHourFormat(TimeSpan timeSpan)
    {
      return Conversions.TimeSpanToHourFormat(timeSpan);
    }

    public static string GetMinutes(TimeSpan time)
    {
      // Returns the minute remainder of the total hours, rounded; zero or negative spans give "0".
      // For 2 h 30 min, 2.5 h leaves 0.5, giving "30".
      string minutes = "0";

      var totalHours = time.TotalHours;
      if (totalHours > 0)
      {
        // Math.Round rounds halves to even, so a 30.5-minute remainder gives "30".
        minutes = Math.Round((totalHours % 1) * 60, 0).ToString();
      }

      return minutes;
    }
  }
}
