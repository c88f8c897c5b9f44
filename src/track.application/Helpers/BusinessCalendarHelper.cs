using System;
using System.Globalization;
using track.domain.Constants;
using track.domain.Enums;

namespace track.application.Helpers
{
  /// <summary>
  /// Business-day counts, week numbers and localized or fixed month and weekday names.
  /// </summary>
  public static class BusinessCalendarHelper
  {
    /// <summary>
    /// Calculates the number of business days between two dates,
    /// excluding specified holidays.
    /// </summary>
    /// <param name="firstDay">First day in the interval, inclusive</param>
    /// <param name="lastDay">Last day in the interval, inclusive</param>
    /// <param name="bankHolidays">List of holidays to be treated as non-working days</param>
    /// <returns>Number of business days during the specified period</returns>
    public static int BusinessDaysUntil(DateTime firstDay, DateTime lastDay, DateTime[] bankHolidays)
    {
      // Time parts are dropped so both ends count as whole days.
      firstDay = firstDay.Date;
      lastDay = lastDay.Date;

      // lastDay before firstDay throws; equal dates form a one-day range.
      if (firstDay > lastDay)
        throw new ArgumentException("Incorrect last day " + lastDay.ToString());

      TimeSpan span = lastDay - firstDay;
      // Inclusive count: Monday to Friday of one week gives 4 + 1 = 5 days.
      int businessDays = span.Days + 1;

      // Each full week holds exactly two weekend days, removed further down.
      int fullWeekCount = businessDays / 7;

      if (businessDays > fullWeekCount * 7)
      {
        int firstDayOfWeek;
        // Maps DayOfWeek to Monday = 1 through Sunday = 7, so the weekend sits at 6 and 7.
        firstDayOfWeek = (int)firstDay.DayOfWeek == 0 ? 7 : (int)firstDay.DayOfWeek;

        int lastDayOfWeek;
        lastDayOfWeek = (int)lastDay.DayOfWeek == 0 ? 7 : (int)lastDay.DayOfWeek;

        // When the leftover days wrap into the next week, the end is moved past the start, e.g.
        // Friday 5 to Monday 8.
        if (lastDayOfWeek < firstDayOfWeek)
          lastDayOfWeek += 7;

        // Removes weekend days from the leftover part: two when it reaches Sunday, one when it
        // ends on Saturday, one when it starts on Sunday.
        if (firstDayOfWeek <= 6)
        {
          if (lastDayOfWeek >= 7)
            businessDays -= 2;
          else if (lastDayOfWeek >= 6)
            businessDays -= 1;
        }
        else if (firstDayOfWeek <= 7 && lastDayOfWeek >= 7)
          businessDays -= 1;
      }

      // Example: Monday to Wednesday of the following week is 10 days, one full week with no
      // weekend in the leftover, so 10 - 2 = 8.
      businessDays -= fullWeekCount + fullWeekCount;

      // Holidays reduce the count only when inside the range and on a weekday; a date listed twice
      // is subtracted twice, and a null array throws.
      foreach (DateTime bankHoliday in bankHolidays)
      {
        DateTime bh = bankHoliday.Date;
        if (firstDay <= bh && bh <= lastDay && !IsWeekend(bh))
          --businessDays;
      }

      return businessDays;
    }

    /// <summary>
    /// Method to check if a date is a weekend.
    /// </summary>
    /// <param name="date">date that we wnat to check</param>
    /// <returns>true if the date is on a weekend and false if not.</returns>
    public static bool IsWeekend(DateTime date)
    {
      return
        (date.DayOfWeek == DayOfWeek.Saturday) ||
        (date.DayOfWeek == DayOfWeek.Sunday);
    }

    /// <summary>
    /// Method to get week of the year.
    /// </summary>
    /// <param name="dt">the date to search.</param>
    /// <returns>week of the year.</returns>
    public static int GetWeekCalc(this DateTime dt)
    {
      // Weeks start on Monday and week 1 is the first with at least four days in the year; the
      // result uses the current culture's calendar.
      var calendar = CultureInfo.CurrentCulture.Calendar;
      int weekNumber = calendar.GetWeekOfYear(dt, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
      return weekNumber;
    }

    /// <summary>
    /// Method to return the month text of a month int.
    /// </summary>
    /// <param name="month">month in int.</param>
    /// <returns>return month name.</returns>
    public static string GetMonthText(int month)
    {
      // Values outside 1 to 12 return an empty string.
      switch (month)
      {
        case 1:
          return resources.Resources.Localization.Resx.January;
        case 2:
          return resources.Resources.Localization.Resx.February;
        case 3:
          return resources.Resources.Localization.Resx.March;
        case 4:
          return resources.Resources.Localization.Resx.April;
        case 5:
          return resources.Resources.Localization.Resx.May;
        case 6:
          return resources.Resources.Localization.Resx.June;
        case 7:
          return resources.Resources.Localization.Resx.July;
        case 8:
          return resources.Resources.Localization.Resx.August;
        case 9:
          return resources.Resources.Localization.Resx.September;
        case 10:
          return resources.Resources.Localization.Resx.October;
        case 11:
          return resources.Resources.Localization.Resx.November;
        case 12:
          return resources.Resources.Localization.Resx.December;
        default:
          return String.Empty;
      }
    }


    /// <summary>
    /// Method to get the day of the week.
    /// </summary>
    /// <param name="date">the date to search.</param>
    /// <param name="option">option to return name </param>
    /// <returns></returns>
    public static string GetWeekDayName(DateTime date, int option)
    {
      // option 1 selects the ...2 resource and option 0 the ...3 resource; any other option
      // returns an empty string.
      switch (date.DayOfWeek)
      {
        case DayOfWeek.Monday:
          switch (option)
          {
            case 1:
              return resources.Resources.Localization.Resx.Monday2;
            case 0:
              return resources.Resources.Localization.Resx.Monday3;
          }
          return "";
        case DayOfWeek.Tuesday:
          switch (option)
          {
            case 1:
              return resources.Resources.Localization.Resx.Tuesday2;
            case 0:
              return resources.Resources.Localization.Resx.Tuesday3;
          }
          return "";
        case DayOfWeek.Wednesday:
          switch (option)
          {
            case 1:
              return resources.Resources.Localization.Resx.Wednesday2;
            case 0:
              return resources.Resources.Localization.Resx.Wednesday3;
          }
          return "";
        case DayOfWeek.Thursday:
          switch (option)
          {
            case 1:
              return resources.Resources.Localization.Resx.Thursday2;
            case 0:
              return resources.Resources.Localization.Resx.Thursday3;
          }
          return "";
        case DayOfWeek.Friday:
          switch (option)
          {
            case 1:
              return resources.Resources.Localization.Resx.Friday2;
            case 0:
              return resources.Resources.Localization.Resx.Friday3;
          }
          return "";
        case DayOfWeek.Saturday:
          switch (option)
          {
            case 1:
              return resources.Resources.Localization.Resx.Saturday2;
            case 0:
              return resources.Resources.Localization.Resx.Saturday3;
          }
          return "";
        case DayOfWeek.Sunday:
          switch (option)
          {
            case 1:
              return resources.Resources.Localization.Resx.Sunday2;
            case 0:
              return resources.Resources.Localization.Resx.Sunday3;
          }
          return "";
        default:
          return String.Empty;
      }
    }

    /// <summary>
    /// Method to get the day of the week.
    /// </summary>
    /// <param name="date">the date to search.</param>
    /// <returns></returns>
    public static string GetWeekDayName(DateTime date)
    {
      // Fixed Portuguese abbreviations, not taken from the localized resources.
      switch (date.DayOfWeek)
      {
        case DayOfWeek.Friday:
          return "Sex";
        case DayOfWeek.Monday:
          return "Seg";
        case DayOfWeek.Saturday:
          return "Sab";
        case DayOfWeek.Sunday:
          return "Dom";
        case DayOfWeek.Thursday:
          return "Qui";
        case DayOfWeek.Tuesday:
          return "Ter";
        case DayOfWeek.Wednesday:
          return "Qua";
        default:
          return String.Empty;
      }
    }

    /// <summary>
    /// Fixed lowercase Portuguese month names; values outside 1 to 12 return an empty string.
    /// </summary>
    public static string GetMonthFromInt(int month)
    {
      switch (month)
      {
        case 1:
          return "janeiro";
        case 2:
          return "fevereiro";
        case 3:
          return "março";
        case 4:
          return "abril";
        case 5:
          return "maio";
        case 6:
          return "junho";
        case 7:
          return "julho";
        case 8:
          return "agosto";
        case 9:
          return "setembro";
        case 10:
          return "outubro";
        case 11:
          return "novembro";
        case 12:
          return "dezembro";
        default:
          return "";
      }
    }
  }
}
