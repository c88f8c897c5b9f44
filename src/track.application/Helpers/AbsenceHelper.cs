/*
 * Turns absence records into display text and decides whether a single absence covers a whole
 * workday. The two BuildAbsenceInfo overloads walk either DataTable rows or reason/absence DTOs.
 * They join one entry per absence with " | " and hand the HH:mm part to the matching private
 * GetAbsenceTimeString. BuildTotalAbsenceTime folds days into hours before formatting a total.
 * GetAbsenceFullDay compares an absence with the expected hours found in a work-summary table for
 * that employee and moment.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using track.application.Dtos.Aggregates;
using track.domain.Entities;
using track.infrastructure.logging;

namespace track.application.Helpers
{
  public static class AbsenceHelper
  {
    /// <summary>
    /// Method to build a string that describe the absence info
    /// </summary>
    /// <param name="absenceInfoAux">row with absence info.</param>
    /// <param name="showDetails">show details</param>
    /// <param name="showCode"> mostrar o código da falta </param>
    /// <returns>a string with info</returns>
    public static string BuildAbsenceInfo(DataTable absenceInfoAux, bool showDetails = false, bool showCode = false, bool onlyName = false)
    {
      StringBuilder sbAbsenceInfoAux = new StringBuilder();

      if (absenceInfoAux != null)
      {
        foreach (DataRow dr in absenceInfoAux.Rows)
        {
          // The separator is appended only once the builder already holds text, so the first entry
          // has no leading " | ".
          if (sbAbsenceInfoAux.ToString() != string.Empty)
          {
            sbAbsenceInfoAux.Append(" | ");
          }

          // Flag precedence is showCode, then showDetails, then onlyName; with all three false
          // each entry is name plus time, e.g. "Reason - 02:30".
          if (showCode)
          {
            sbAbsenceInfoAux.Append(dr["codereason"].ToString() + " - " + dr["reasonName"].ToString());
          }
          else
          {
            if (showDetails)
            {
              // dr["comments"] is concatenated as an object, so a DBNull value renders as nothing
              // inside the parentheses.
              sbAbsenceInfoAux.Append(dr["reasonName"].ToString() + " - " + GetAbsenceTimeString(dr) + " (" + dr["comments"] + ")");
            }
            else
            {
              if (onlyName)
              {
                sbAbsenceInfoAux.Append(dr["reasonName"].ToString());
              }
              else
              {
                sbAbsenceInfoAux.Append(dr["reasonName"].ToString() + " - " + GetAbsenceTimeString(dr));
              }
            }
          }
        }
      }

      // A null or row-less table yields a single space instead of an empty string.
      return sbAbsenceInfoAux.ToString().Length == 0 ? " " : sbAbsenceInfoAux.ToString();
    }

    /// <summary>
    /// Method to build a string that describe the absence info
    /// </summary>
    /// <param name="absencesList">list with absence info.</param>
    /// <param name="showDetails">show details</param>
    /// <param name="showCode"> mostrar o código da falta </param>
    /// <returns>a string with info</returns>
    public static string BuildAbsenceInfo(List<AbsenceWithReasonDto> absencesList, bool showDetails = false, bool showCode = false, bool onlyName = false)
    {
      StringBuilder sbAbsenceInfoAux = new StringBuilder();

      if (absencesList != null)
      {
        foreach (var aDto in absencesList)
        {
          if (sbAbsenceInfoAux.ToString() != string.Empty)
          {
            sbAbsenceInfoAux.Append(" | ");
          }

          if (showCode)
          {
            // Same flag precedence as the DataTable overload, with code and name read from Reason
            // and time and comments from Absence.
            sbAbsenceInfoAux.Append(aDto.Reason.Code + " - " + aDto.Reason.Name);
          }
          else
          {
            if (showDetails)
            {
              sbAbsenceInfoAux.Append(aDto.Reason.Name + " - " + GetAbsenceTimeString(aDto.Absence) + " (" + aDto.Absence.Comments + ")");
            }
            else
            {
              if (onlyName)
              {
                sbAbsenceInfoAux.Append(aDto.Reason.Name);
              }
              else
              {
                sbAbsenceInfoAux.Append(aDto.Reason.Name + " - " + GetAbsenceTimeString(aDto.Absence));
              }
            }
          }
        }
      }

      return sbAbsenceInfoAux.ToString().Length == 0 ? " " : sbAbsenceInfoAux.ToString();
    }


    /// <summary>
    /// Formats the hours and minutes columns as HH:mm. Hours are left-padded to two digits and a
    /// one-digit minute gets a leading zero, e.g. hours 7, minutes 5 gives "07:05". Longer hours
    /// such as 120 are kept whole.
    /// </summary>
    private static string GetAbsenceTimeString(DataRow dr)
    {
      StringBuilder sbAbsenceTime = new StringBuilder();
      sbAbsenceTime.Append(dr["hours"].ToString().PadLeft(2, '0'));
      sbAbsenceTime.Append(":");
      if (dr["minutes"].ToString().Length == 1)
      {
        sbAbsenceTime.Append("0");
      }

      sbAbsenceTime.Append(dr["minutes"].ToString());

      return sbAbsenceTime.ToString();
    }

    /// <summary>
    /// Same HH:mm formatting as the DataRow overload, reading the Hours and Minutes properties.
    /// </summary>
    private static string GetAbsenceTimeString(AbsenceDto absence)
    {
      StringBuilder sbAbsenceTime = new StringBuilder();

      sbAbsenceTime.Append(absence.Hours.ToString().PadLeft(2, '0'));
      sbAbsenceTime.Append(":");
      if (absence.Minutes.ToString().Length == 1)
      {
        sbAbsenceTime.Append("0");
      }

      sbAbsenceTime.Append(absence.Minutes.ToString());

      return sbAbsenceTime.ToString();
    }

    /// <summary>
    /// Method to build a string that describe the absence time
    /// </summary>
    /// <param name="days">days of the absence.</param>
    /// <param name="hours">hours of the absence.</param>
    /// <param name="minutes">minutes of the absence.</param>
    /// <param name="hoursMin">flag to hour or min of the absence.</param>
    /// <returns>a string with time</returns>
    public static string BuildTotalAbsenceTime(int days, int hours, int minutes, bool hoursMin = true)
    {
      StringBuilder sbAbsenceHournsMinAux = new StringBuilder();

      // Days become hours so the output never shows a day unit; 1 day, 3 h, 5 min gives hours 27.
      if (days > 0)
      {
        hours = hours + (days * 24);
      }

      // With hoursMin true the result is "27h 5min"; with false it is zero-padded, e.g. 27:05, or
      // 0 days 4 h 7 min gives "04:07".
      if (hoursMin)
      {
        sbAbsenceHournsMinAux.Append(hours);
        sbAbsenceHournsMinAux.Append("h ");
        sbAbsenceHournsMinAux.Append(minutes);
        sbAbsenceHournsMinAux.Append("min");
      }
      else
      {
        if (hours < 10)
        {
          sbAbsenceHournsMinAux.Append("0");
        }

        sbAbsenceHournsMinAux.Append(hours);
        sbAbsenceHournsMinAux.Append(":");
        if (minutes < 10)
        {
          sbAbsenceHournsMinAux.Append("0");
        }

        sbAbsenceHournsMinAux.Append(minutes);
      }

      return sbAbsenceHournsMinAux.ToString();
    }

    /// <summary>
    /// Returns 1 when the absence counts as a full day, otherwise 0. It finds the work-summary row
    /// whose startOfDay to endOfDay range contains the absence start for the same employee, and
    /// uses that row's minWorkHours time of day as the expected hours.
    /// </summary>
    public static int GetAbsenceFullDay(DataRow absenceRow, DataTable workResumeTable)
    {
      int fullDay = 0;

      try
      {
        DateTime tempStart = Convert.ToDateTime(absenceRow["startDate"]);

        // Both bounds are compared against the absence start, formatted through
        // DateTimeHelper.DateTimeToString for the Select filter expression.
        DataRow[] dataRows = workResumeTable.Select(string.Format("startOfDay <= '{0}' AND endOfDay >= '{1}' AND idEmployee = '{2}'", DateTimeHelper.DateTimeToString(tempStart), DateTimeHelper.DateTimeToString(tempStart), absenceRow["idEmployee"]));

        if (dataRows != null && dataRows.Length > 0)
        {
          DateTime minWorkHours = Convert.ToDateTime(dataRows[0]["minWorkHours"]);

          TimeSpan expectedHours = new TimeSpan(minWorkHours.Hour, minWorkHours.Minute, minWorkHours.Second);

          // If the absence is discounted from expected hours, only a day with zero expected time
          // counts as full. Otherwise the absence's own time must reach the expected time, e.g.
          // 8:00 against 08:00 gives 1 and 7:59 gives 0.
          if (StringHelper.GetBoolFromString(absenceRow["discountFromExpectedHours"].ToString(), false))
          {
            if (expectedHours.TotalMinutes == 0) { fullDay = 1; }
          }
          else
          {
            TimeSpan absenceTime = new TimeSpan(Convert.ToInt32(absenceRow["hours"]), Convert.ToInt32(absenceRow["minutes"]), 0);

            if (absenceTime.TotalMinutes >= expectedHours.TotalMinutes)
            {
              fullDay = 1;
            }
          }
        }
        else
        {
          // With no matching work-summary row the absence is treated as a full day.
          fullDay = 1;
        }
      }
      catch (Exception ex)
      {
        // Any conversion or lookup error is logged and the result stays 0.
        AppLog.Log.Error(ex.Message, ex);
      }

      return fullDay;
    }
  }
}
