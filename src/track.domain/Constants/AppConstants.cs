using System;
using System.Linq;

namespace track.domain.Constants
{
    /// <summary>
    /// Fixed values and small date helpers shared by the calculations and the reports.
    /// </summary>
    public static class AppConstants
    {
        /// <summary>
        /// Base date of the time-of-day and duration values kept as DateTime (schedule hours, worked hours,
        /// extra hours, empty movement slots M1..M10): 2000-01-01 00:00. A duration of n minutes is
        /// <c>GetMinimunDate().AddMinutes(n)</c>; a real movement is always after it.
        /// </summary>
        public static readonly DateTime MinimunDate = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Unspecified);

        /// <summary>The base date <see cref="MinimunDate"/> (2000-01-01 00:00).</summary>
        public static DateTime GetMinimunDate()
        {
            return MinimunDate;
        }

        /// <summary>Last second of the given day (yyyy-MM-dd 23:59:59), the upper bound of a day's searches.</summary>
        public static DateTime GetEndDay(this DateTime date)
        {
            return date.Date.AddDays(1).AddSeconds(-1);
        }

        /// <summary>
        /// The reasons the calculations write themselves and count as system faults (fault, fault on a fixed
        /// schedule, late entry, early exit, month absence), as a quoted SQL list for an <c>IN (…)</c> clause:
        /// <c>'id1','id2',…</c>. The hours-balance reason is not one of them.
        /// </summary>
        public static string GetQuerySystemFault()
        {
            Guid[] reasons =
            {
                AppIdentifiers.idReasonsFault,
                AppIdentifiers.idReasonsFaultFixedSchedule,
                AppIdentifiers.idReasonsLate,
                AppIdentifiers.idReasonsEarlyExit,
                AppIdentifiers.idReasonsMonthAbsence
            };

            return string.Join(",", reasons.Select(x => "'" + x.ToString() + "'"));
        }
    }
}
