/*
 * Collects small domain rules shared across the application. It forwards cloud-service scheduling
 * to Conversions.GetNextRunDate and handles date arithmetic. It also classifies extra-hour types,
 * movement types, reasons and movement sources by comparing them with fixed identifiers or sets.
 * The Guid checks have string overloads that parse first and return false for text that is not a
 * valid Guid. It also builds quoted Guid lists for SQL and the day key used for workday records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using track.domain;
using track.domain.Constants;
using track.domain.Entities;
using track.domain.Enums;
using track.domain.Helpers;

namespace track.application.Helpers
{
  public static class DomainLogicHelper
  {
    #region Clouds services

    /// <summary>
    /// Unpacks the DTO into the parameter overload's form; Repeat is an int and only the value 1
    /// means repeating.
    /// </summary>
    public static DateTime GetNextRunDate(CloudServiceDto serviceDto)
    {
      return Conversions.GetNextRunDate(serviceDto.Repeat == 1, serviceDto.Date, serviceDto.DaysToRepeat, serviceDto.Time, serviceDto.RepeatTime,
        serviceDto.TimeToRepeat, serviceDto.RepeatDuration, serviceDto.OneTimePerMonth, serviceDto.DayOfMonth);
    }

    public static DateTime GetNextRunDate(bool repeat, DateTime date, string daysToRepeat, string time,
      bool repeatTime, string timeToRepeat, string repeatDuration,
      bool oneTimePerMonth, int dayOfMonth)
    {
      return Conversions.GetNextRunDate(repeat, date, daysToRepeat, time, repeatTime,
        timeToRepeat, repeatDuration, oneTimePerMonth, dayOfMonth);
    }

    #endregion

    #region Dates

    /// <summary>
    /// Method to calculate the years between two dates.
    /// </summary>
    /// <param name="date">start date.</param>
    /// <param name="date2">end date.</param>
    /// <returns>the number of the years.</returns>
    public static int CalculateYearsToDate(DateTime date, DateTime date2)
    {
      // A future end date is capped at the current time, so the result is the count as of now.
      if (date2 > DateTime.Now)
      {
        date2 = DateTime.Now;
      }

      // The year difference is reduced by one when the anniversary has not been reached, e.g. born
      // June 15 and measured on June 14 twenty years later gives 20 - 1 = 19.
      int age = date2.Year - date.Year;

      if (date2.Month < date.Month || (date2.Month == date.Month && date2.Day < date.Day))
        age--;

      return age;
    }

    /// <summary>
    /// Puts the time of day of date onto the calendar day of startOfDay, then shifts it by a day to
    /// land in the window. Example: a window from day D 22:00 to D+1 06:00 and a time of 02:00
    /// gives D 02:00. That is before the start, so it becomes D+1 02:00.
    /// </summary>
    public static DateTime CorrectDate(DateTime date, DateTime startOfDay, DateTime endOfDay)
    {
      date = new DateTime(startOfDay.Year, startOfDay.Month, startOfDay.Day,
                                     date.Hour, date.Minute, date.Second);

      if (date < startOfDay)
      {
        date = date.AddDays(1);
      }

      // This check runs after the forward shift, so a time pushed past endOfDay is moved back one
      // day.
      if (date > endOfDay)
      {
        date = date.AddDays(-1);
      }

      return date;
    }

    #endregion

    #region TypeExtraHours
    /// <summary>
    /// True only for the nocturnal, holiday, Saturday and Sunday extra-hour types; any other Guid
    /// returns false.
    /// </summary>
    public static bool IsTypeExtraHoursToIgnoreApproved(Guid idTypeExtraHours)
    {
      if (idTypeExtraHours == AppIdentifiers.idTypeExtraHoursNocturnal || idTypeExtraHours == AppIdentifiers.idTypeExtraHoursWorkOnHolidays ||
         idTypeExtraHours == AppIdentifiers.idTypeExtraHoursWorkOnSaturdays || idTypeExtraHours == AppIdentifiers.idTypeExtraHoursWorkOnSundays)
      {
        return true;
      }

      return false;
    }

    public static bool IsTypeExtraHoursToIgnoreApproved(string idTypeExtraHours)
    {
      if (Guid.TryParse(idTypeExtraHours, out Guid parsedIdTypeExtraHours))
      {
        return IsTypeExtraHoursToIgnoreApproved(parsedIdTypeExtraHours);
      }

      return false;
    }

    #endregion

    #region Movements

    /// <summary>
    /// Work, after-break and extra-hours entries always count. Task start and exit to exterior work
    /// count only when includeTasks is true.
    /// </summary>
    public static bool IsEntryMovement(this Guid idMovimentsType, bool includeTasks = false)
    {
      if (idMovimentsType == AppIdentifiers.idMovimentsTypeEntryWork ||
          idMovimentsType == AppIdentifiers.idMovimentsTypeEntryAfterBreak ||
          idMovimentsType == AppIdentifiers.idMovimentsTypeEntryExtraHours)
      {
        return true;
      }
      
      if (idMovimentsType == AppIdentifiers.idMovimentsTypeTaskStart ||
        idMovimentsType == AppIdentifiers.idMovimentsTypeExitToExteriorWork)
      {
        return includeTasks;
      }

      return false;
    }

    public static bool IsEntryMovement(string idMovimentsType, bool includeTasks = false)
    {
      if (Guid.TryParse(idMovimentsType, out Guid parsedIdMovimentsType))
      {
        return IsEntryMovement(parsedIdMovimentsType, includeTasks);
      }

      return false;
    }

    /// <summary>
    /// Mirrors IsEntryMovement: task stop and entry after exterior work count as exits only when
    /// includeTasks is true.
    /// </summary>
    public static bool IsExitMovement(Guid idMovimentsType, bool includeTasks = false)
    {
      if (idMovimentsType == AppIdentifiers.idMovimentsTypeExitWork ||
          idMovimentsType == AppIdentifiers.idMovimentsTypeExitForBreak ||
          idMovimentsType == AppIdentifiers.idMovimentsTypeExitExtraHours)
      {
        return true;
      }

      if (idMovimentsType == AppIdentifiers.idMovimentsTypeTaskStop ||
        idMovimentsType == AppIdentifiers.idMovimentsTypeEntryAfterExteriorWork)
      {
        return includeTasks;
      }

      return false;
    }

    public static bool IsExitMovement(string idMovimentsType, bool includeTasks = false)
    {
      if (Guid.TryParse(idMovimentsType, out Guid parsedIdMovimentsType))
      {
        return IsExitMovement(parsedIdMovimentsType, includeTasks);
      }

      return false;
    }

    /// <summary>
    /// True for exactly the four task and exterior-work types that the entry and exit checks gate
    /// behind includeTasks.
    /// </summary>
    public static bool IsTaskMovement(Guid idMovimentsType)
    {
      if (idMovimentsType == AppIdentifiers.idMovimentsTypeTaskStart ||
          idMovimentsType == AppIdentifiers.idMovimentsTypeTaskStop ||
          idMovimentsType == AppIdentifiers.idMovimentsTypeExitToExteriorWork ||
          idMovimentsType == AppIdentifiers.idMovimentsTypeEntryAfterExteriorWork)
      {
        return true;
      }

      return false;
    }

    public static bool IsTaskMovement(string idMovimentsType)
    {
      if (Guid.TryParse(idMovimentsType, out Guid parsedIdMovimentsType))
      {
        return IsTaskMovement(parsedIdMovimentsType);
      }

      return false;
    }

    #endregion

    #region Reasons

    /// <summary>
    /// Early exit, fault, fixed-schedule fault, late and month absence are always system faults;
    /// the hours-balance reason counts only with includePackageHours.
    /// </summary>
    public static bool IsSystemFault(this Guid idReasons, bool includePackageHours = false)
    {
      if (idReasons == AppIdentifiers.idReasonsEarlyExit ||
          idReasons == AppIdentifiers.idReasonsFault ||
          idReasons == AppIdentifiers.idReasonsFaultFixedSchedule ||
          idReasons == AppIdentifiers.idReasonsLate ||
          idReasons == AppIdentifiers.idReasonsMonthAbsence)
      {
        return true;
      }

      if (idReasons == AppIdentifiers.idReasonsHoursBalance)
      {
        return includePackageHours;
      }

      return false;
    }

    public static bool IsSystemFault(string idReasons, bool includePackageHours = false)
    {
      if (Guid.TryParse(idReasons, out Guid parsedIdReasons))
      {
        return IsSystemFault(parsedIdReasons, includePackageHours);
      }

      return false;
    }

    public static String GetQuerySystemFault()
    {
      return AppConstants.GetQuerySystemFault();
    }

    /// <summary>
    /// True only for a non-empty code that is not exactly one of "-1" through "10". The match is an
    /// exact string comparison, so "11", "A" and "05" are true while "5" is false.
    /// </summary>
    public static bool IsWorkCodeMovement(string workCode)
    {
      if (String.IsNullOrEmpty(workCode))
      {
        return false;
      }

      return !new HashSet<String> { "0", "1", "-1", "2", "3", "4", "5", "6", "7", "8", "9", "10", String.Empty}.Contains(workCode);
    }

    #endregion

    /// <summary>
    /// Membership is checked against a set built on each call; any source not listed returns false.
    /// </summary>
    public static bool IsOfflineMovement(MovementSource movementSource)
    {
      return new HashSet<MovementSource>
      {
        MovementSource.ManualEventManualOffline,
        MovementSource.ManualAccessManualOffline,
        MovementSource.ManualMobileOffline,
        MovementSource.ManualI24Offline,
        MovementSource.ManualTcpIpOffline,
        MovementSource.ManualWiegandOffline,
        MovementSource.ManualRs485Offline,
        MovementSource.ManualSignalOffline,
        MovementSource.ManualSyncOffline
      }
      .Contains(movementSource);
    }

    /// <summary>
    /// Besides the manual online and offline sources, AutomaticCopyManual also counts as manual.
    /// </summary>
    public static bool IsManualMovement(MovementSource movementSource)
    {
      return new HashSet<MovementSource>
      {
        MovementSource.ManualAccessManualOffline,
        MovementSource.ManualAccessManualOnline,
        MovementSource.ManualEventManualOffline,
        MovementSource.ManualEventManualOnline,
        MovementSource.ManualMobileOffline,
        MovementSource.ManualMobileOnline,
        MovementSource.AutomaticCopyManual
      }
      .Contains(movementSource);
    }

    public static bool IsMobileMovement(MovementSource movementSource)
    {
      return new HashSet<MovementSource>
      {
        MovementSource.AutomaticScheduledMobileNewFace,
        MovementSource.AutomaticScheduledMobileNewQrCode,
        MovementSource.AutomaticScheduledMobileOldFace,
        MovementSource.AutomaticScheduledMobileOldQrCode,
        MovementSource.AutomaticScheduledMobileQr,
        MovementSource.AutomaticScheduledMobileSmile,
        MovementSource.AutomaticScheduledMobileSmileFace,
        MovementSource.ManualMobileOffline,
        MovementSource.ManualMobileOnline,
        MovementSource.MobileNewFaceOffline,
        MovementSource.MobileNewFaceOnline,
        MovementSource.MobileNewQrCodeOffline,
        MovementSource.MobileNewQrCodeOnline,
        MovementSource.MobileOldFaceOffline,
        MovementSource.MobileOldFaceOnline,
        MovementSource.MobileOldQrCodeOffline,
        MovementSource.MobileOldQrCodeOnline,
        MovementSource.MobileQrOffline,
        MovementSource.MobileQrOnline,
        MovementSource.MobileSmileFaceOffline,
        MovementSource.MobileSmileFaceOnline,
        MovementSource.MobileSmileOffline,
        MovementSource.MobileSmileOnline
      }
      .Contains(movementSource);
    }

    /// <summary>
    /// Wraps each Guid in single quotes and joins them with commas for an SQL IN list; null or an
    /// empty list returns an empty string.
    /// </summary>
    public static String ListGuidToStringSql(List<Guid> guids)
    {
      if (guids == null || guids.Count == 0)
      {
        return String.Empty;
      }

      return String.Join(",", guids.Select(id =>
      {
        return String.Format("'{0}'", id);
      }));
    }

    /// <summary>
    /// A null movement yields DateTime.MinValue; otherwise ignoreSeconds picks DateWithoutSeconds
    /// over Date.
    /// </summary>
    public static DateTime GetCorrectMovementDate(bool ignoreSeconds, MovementDto movement)
    {
      if (movement == null)
      {
        return default(DateTime);
      }

      return ignoreSeconds ? movement.DateWithoutSeconds : movement.Date;
    }

    /// <summary>
    /// True for the two ZK controller device types.
    /// </summary>
    public static bool IsInbio(Guid type)
    {
      return type == AppIdentifiers.idDevicesTypeZKInbio || type == AppIdentifiers.idDevicesTypeZKC3;
    }

    /// <summary>
    /// Non-holiday days map DayOfWeek Sunday=0 to Saturday=6 onto "1" to "7", so Monday gives "2".
    /// Holidays always give "8" whatever the weekday.
    /// </summary>
    public static string GetDayOhWeek(bool isHoliday, DateTime date)
    {
      // O campo Day é utilizado na PK da backup_workday, como o feriado não é determinístico pelo dia da semana (calculado), porque um dia da semana que corresponde a feriado pode ser parametrizado como dia de trabalho
      // Foi acordado criar um dia extra chamado holiday em que todos os feriados vão ser guardados como tal para evitar sobrepor as marcações dos funcionários nos outros dias da semana

      return isHoliday ? "8" : ((int)date.DayOfWeek + 1).ToString();
    }
  }
}
