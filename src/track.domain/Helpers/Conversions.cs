using System.Globalization;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace track.domain.Helpers
{
    /// <summary>
    /// Tolerant value conversions (database cells, parameter strings) and the hour/date text formats the reports show.
    /// </summary>
    public static class Conversions
    {
        private static readonly string[] _dateFormats =
        {
            "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm:ss.fff", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-ddTHH:mm:ss.fff",
            "yyyy-MM-dd HH:mm", "yyyy-MM-dd", "yyyyMMdd", "yyyyMMddHHmmss"
        };

        /// <summary>
        /// Replace stops collections filled by a constructor from getting the copied items appended
        /// twice; Auto writes $type only where the runtime type differs from the declared one, so
        /// derived objects come back as themselves.
        /// </summary>
        private static readonly JsonSerializerSettings _cloneSettings = new()
        {
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            TypeNameHandling = TypeNameHandling.Auto
        };

        #region Values

        /// <summary>
        /// Reads a bool from a bool, a number (non-zero is true) or text ("true", "1", "sim"...); anything else gives the default.
        /// </summary>
        public static bool GetBool(object value, bool defaultValue)
        {
            if (IsEmpty(value))
                return defaultValue;

            switch (value)
            {
                case bool b:
                    return b;
                case string s:
                    return ParseBool(s, defaultValue);
                // Any non-zero number is true, including fractions: 0.5 gives true.
                case IConvertible c when IsNumeric(value):
                    return c.ToDouble(CultureInfo.InvariantCulture) != 0;
                default:
                    return ParseBool(value.ToString(), defaultValue);
            }
        }

        /// <summary>
        /// Reads an int from a number, a bool or text (a decimal text is rounded); anything else gives the default.
        /// </summary>
        public static int GetInt(object value, int defaultValue = 0)
        {
            if (IsEmpty(value))
                return defaultValue;

            try
            {
                switch (value)
                {
                    case int i:
                        return i;
                    case bool b:
                        return b ? 1 : 0;
                    // Rounds half away from zero, so 2.5 gives 3 and -2.5 gives -3; values outside
                    // the int range (or NaN) throw OverflowException and give the default.
                    case IConvertible c when IsNumeric(value):
                        return Convert.ToInt32(Math.Round(c.ToDouble(CultureInfo.InvariantCulture), MidpointRounding.AwayFromZero));
                }
            }
            catch (OverflowException)
            {
                return defaultValue;
            }

            // Text and every other type are read through their text form.
            string text = value.ToString().Trim();
            if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int result))
                return result;

            // The range check comes before the cast because casting an out-of-range double to int
            // gives no usable value; "2,5" gives 3, "1e10" gives the default.
            if (TryParseDouble(text, out double d) && d >= int.MinValue && d <= int.MaxValue)
                return (int)Math.Round(d, MidpointRounding.AwayFromZero);

            return defaultValue;
        }

        /// <summary>
        /// Reads a double from a number or text ("38.72", "1,5", "1.234,5"); anything else gives the default.
        /// </summary>
        public static double GetDouble(object value, double defaultValue = 0)
        {
            if (IsEmpty(value))
                return defaultValue;

            if (value is bool b)
                return b ? 1 : 0;

            if (value is IConvertible c && IsNumeric(value))
                return c.ToDouble(CultureInfo.InvariantCulture);

            return TryParseDouble(value.ToString(), out double result) ? result : defaultValue;
        }

        /// <summary>
        /// Reads a Guid from a Guid, its text or its 16 bytes; anything else gives the default.
        /// </summary>
        public static Guid GetGuid(object value, Guid defaultValue = default)
        {
            if (IsEmpty(value))
                return defaultValue;

            switch (value)
            {
                case Guid g:
                    return g;
                // Uses the Guid byte layout, in which the first three groups are little-endian, so
                // the text is not the bytes in order. Arrays of any other length fall through to
                // text and give the default.
                case byte[] bytes when bytes.Length == 16:
                    return new Guid(bytes);
            }

            // Surrounding single quotes are removed, so a quoted SQL literal still parses.
            string text = value.ToString().Trim().Trim('\'');
            return Guid.TryParse(text, out Guid result) ? result : defaultValue;
        }

        /// <summary>
        /// Reads a date from a DateTime or its text; unreadable values give DateTime.MinValue. Seconds are dropped on request.
        /// </summary>
        public static DateTime GetDateTime(object value, bool ignoreSeconds = false)
        {
            return GetDateTime(value, DateTime.MinValue, ignoreSeconds);
        }

        /// <summary>
        /// Reads a date from a DateTime or its text; unreadable values give the default. Seconds are dropped on request.
        /// </summary>
        public static DateTime GetDateTime(object value, DateTime defaultValue, bool ignoreSeconds = false)
        {
            DateTime result = defaultValue;

            if (!IsEmpty(value))
            {
                if (value is DateTime dt)
                    result = dt;
                else if (value is DateTimeOffset dto)
                    result = dto.DateTime;
                else if (TryParseDate(value.ToString(), out DateTime parsed))
                    result = parsed;
            }

            return ignoreSeconds ? IgnoreSeconds(result) : result;
        }

        /// <summary>
        /// A movement date as the calculations use it: unchanged, or without its seconds.
        /// </summary>
        public static DateTime GetDateTime(this DateTime value, bool ignoreSeconds)
        {
            return ignoreSeconds ? IgnoreSeconds(value) : value;
        }

        /// <summary>
        /// The same date with seconds and fractions of a second set to zero.
        /// </summary>
        public static DateTime IgnoreSeconds(DateTime date)
        {
            // Keeps Kind; ticks below the minute are dropped too, so 08:15:59.9 gives 08:15:00.
            return new DateTime(date.Year, date.Month, date.Day, date.Hour, date.Minute, 0, date.Kind);
        }

        #endregion

        #region Dates and hours as text

        /// <summary>
        /// The date written with the given format (invariant culture).
        /// </summary>
        public static string DateTimeToString(DateTime date, string format)
        {
            return date.ToString(string.IsNullOrEmpty(format) ? "yyyy-MM-dd HH:mm:ss" : format, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The current local (or UTC) time written with the given format.
        /// </summary>
        public static string DateTimeNowToString(string format, bool utc)
        {
            return DateTimeToString(utc ? DateTime.UtcNow : DateTime.Now, format);
        }

        /// <summary>
        /// The date part as "yyyy-MM-dd".
        /// </summary>
        public static string DateTimeToStringOnlyDate(DateTime date)
        {
            return DateTimeToString(date, "yyyy-MM-dd");
        }

        /// <summary>
        /// The time part as "HH:mm:ss".
        /// </summary>
        public static string DateTimeToStringOnlyHour(DateTime date)
        {
            return DateTimeToString(date, "HH:mm:ss");
        }

        /// <summary>
        /// The time part as "HH:mm".
        /// </summary>
        public static string DateTimeToStringOnlyHourAbbreviated(this DateTime date)
        {
            return DateTimeToString(date, "HH:mm");
        }

        /// <summary>
        /// A duration as "HH:mm" counting all hours (e.g. "27:05", "-01:30"); seconds are cut off.
        /// </summary>
        public static string TimeSpanToHourFormat(this TimeSpan timeSpan)
        {
            // The cast truncates toward zero: 90.9 minutes gives "01:30", and -0.5 minutes gives
            // "00:00", losing the sign.
            return FormatMinutes((long)timeSpan.TotalMinutes);
        }

        /// <summary>
        /// A number of minutes as "HH:mm" ("-00:30" for -30).
        /// </summary>
        public static string MinutesToHourFormat(int minutes)
        {
            return FormatMinutes(minutes);
        }

        /// <summary>
        /// Decimal hours as "HH:mm" (1.5 gives "01:30"), rounded to the minute.
        /// </summary>
        public static string HoursToHourFormat(double hours)
        {
            if (double.IsNaN(hours) || double.IsInfinity(hours))
                return FormatMinutes(0);

            return FormatMinutes((long)Math.Round(hours * 60, MidpointRounding.AwayFromZero));
        }

        /// <summary>
        /// Reads "HH:mm" or "HH:mm:ss" (hours may pass 24, a leading '-' makes it negative); unreadable text gives zero.
        /// </summary>
        public static TimeSpan GetTimeSpanFromString(string value)
        {
            return TryParseHours(value, out TimeSpan result) ? result : TimeSpan.Zero;
        }

        /// <summary>
        /// Rounds a duration to blocks of minTime minutes inside each hour, seconds dropped: with roundUp a remainder of
        /// at least half a block goes up and less goes down, without it the remainder is cut (as the extra-hours rule does).
        /// </summary>
        public static TimeSpan RoundTimeSpan(TimeSpan timeSpan, int minTime, bool roundUp)
        {
            bool negative = timeSpan < TimeSpan.Zero;
            // Rounding works on the absolute value, so -1:53 rounds like 1:53 and is negated
            // again.
            long totalMinutes = (long)Math.Abs(timeSpan.TotalMinutes);

            // With minTime outside 1..60 only the seconds are dropped.
            if (minTime > 0 && minTime <= 60)
            {
                long hours = totalMinutes / 60;
                long minutes = totalMinutes % 60;
                long remainder = minutes % minTime;

                if (remainder != 0)
                {
                    minutes -= remainder;
                    // Example, minTime 15: 1:53 leaves remainder 8 and becomes 1:45, then 8*2 >=
                    // 15 lifts it to 2:00. The Min keeps a block from passing the next hour when
                    // minTime does not divide 60 (35: 0:59 gives 1:00, not 1:10).
                    if (roundUp && remainder * 2 >= minTime)
                        minutes = Math.Min(minutes + minTime, 60);
                }

                totalMinutes = hours * 60 + minutes;
            }

            TimeSpan result = TimeSpan.FromMinutes(totalMinutes);
            return negative ? result.Negate() : result;
        }

        #endregion

        #region Scheduling

        /// <summary>
        /// The next moment a scheduled (cloud) service runs after now. A one-off service runs once at date + time.
        /// A repeating one runs at time on the days in daysToRepeat ("1" Sunday .. "7" Saturday, empty for every day)
        /// or, with oneTimePerMonth, on dayOfMonth (the last day in shorter months); with repeatTime it runs again every
        /// timeToRepeat during repeatDuration (the rest of the day when empty). Never earlier than date + time.
        /// </summary>
        public static DateTime GetNextRunDate(bool repeat, DateTime date, string daysToRepeat, string time,
            bool repeatTime, string timeToRepeat, string repeatDuration,
            bool oneTimePerMonth, int dayOfMonth)
        {
            DateTime now = DateTime.Now;
            // An unreadable time falls back to the time of day already in date.
            TimeSpan runTime = TryParseTimeOfDay(time, out TimeSpan t) ? t : date.TimeOfDay;
            DateTime start = date.Date.Add(runTime);

            if (!repeat)
                return start;

            // A zero interval means a single run on each matching day.
            TimeSpan interval = repeatTime && TryParseTimeOfDay(timeToRepeat, out TimeSpan i) && i > TimeSpan.Zero ? i : TimeSpan.Zero;
            // The default window is the rest of the day minus one tick, so runs never cross
            // midnight: from 22:00 every hour, only 22:00 and 23:00 fall in it.
            TimeSpan window = TryParseTimeOfDay(repeatDuration, out TimeSpan w) && w > TimeSpan.Zero ? w : TimeSpan.FromDays(1) - runTime - TimeSpan.FromTicks(1);
            // Only the digits 1..7 are kept; if none remain the service runs every day.
            string days = new string((daysToRepeat ?? string.Empty).Where(c => c >= '1' && c <= '7').ToArray());

            // Starts a day early so that yesterday's window, when it runs past midnight, can still
            // give a run today.
            DateTime firstDay = (start.Date > now.Date ? start.Date : now.Date).AddDays(-1);
            // Scans just over a year, enough for a monthly day or a single weekday to come round
            // again.
            for (DateTime day = firstDay; day <= firstDay.AddYears(1).AddDays(2); day = day.AddDays(1))
            {
                if (!RunsOnDay(day, days, oneTimePerMonth, dayOfMonth))
                    continue;

                DateTime first = day.Add(runTime);
                for (DateTime run = first; run - first <= window; run = run.Add(interval))
                {
                    // Both conditions are needed: never before the first date, and strictly after
                    // now.
                    if (run >= start && run > now)
                        return run;

                    // Without this break a zero interval would never advance run.
                    if (interval == TimeSpan.Zero)
                        break;
                }
            }

            // Reached only when no day in the scan matches; start can then lie in the past.
            return start;
        }

        #endregion

        #region Objects

        /// <summary>
        /// A full copy of an object graph (through JSON), so the copy can be changed without touching the original.
        /// </summary>
        public static T DeepClone<T>(this T source)
        {
            if (source == null)
                return default;

            // Serialised with the declared type and read back as the runtime type, so derived
            // properties survive. References that loop back are skipped and come back null, and an
            // object reached twice becomes two copies.
            string json = JsonConvert.SerializeObject(source, typeof(T), _cloneSettings);
            return (T)JsonConvert.DeserializeObject(json, source.GetType(), _cloneSettings);
        }

        /// <summary>
        /// Names of the public readable properties whose values differ between the two objects (arrays and lists by content).
        /// </summary>
        public static List<string> GetModifiedProperties<T>(T oldObject, T newObject)
        {
            var result = new List<string>();

            // Only the properties of T are compared, not those added by a derived runtime type.
            foreach (PropertyInfo property in typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                // Indexers are skipped because GetValue without index arguments throws for them.
                if (!property.CanRead || property.GetIndexParameters().Length > 0)
                    continue;

                // A null object compares as null in every property; two null objects give an empty
                // list.
                object oldValue = oldObject == null ? null : property.GetValue(oldObject);
                object newValue = newObject == null ? null : property.GetValue(newObject);

                if (!ValuesEqual(oldValue, newValue))
                    result.Add(property.Name);
            }

            return result;
        }

        /// <summary>
        /// Hex MD5 of the text (UTF-8, lower case, 32 characters), the form passwords are stored in.
        /// </summary>
        public static string GetMd5Hash(string input)
        {
            // Null hashes the same as empty text.
            byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(input ?? string.Empty));
            var builder = new StringBuilder(hash.Length * 2);

            foreach (byte b in hash)
                builder.Append(b.ToString("x2"));

            return builder.ToString();
        }

        #endregion

        #region Private

        // Null, DBNull and blank text count as no value.
        private static bool IsEmpty(object value)
        {
            return value == null || value is DBNull || (value is string s && string.IsNullOrWhiteSpace(s));
        }

        // True for the numeric primitive types and decimal.
        private static bool IsNumeric(object value)
        {
            return value is byte || value is sbyte || value is short || value is ushort || value is int || value is uint ||
                   value is long || value is ulong || value is float || value is double || value is decimal;
        }

        // Text to bool, accepting the forms the database and the parameters use.
        private static bool ParseBool(string text, bool defaultValue)
        {
            switch ((text ?? string.Empty).Trim().ToLowerInvariant())
            {
                case "true":
                case "1":
                // "-1" counts as true, as does any other non-zero number handled by the fallback
                // below.
                case "-1":
                case "yes":
                case "y":
                case "sim":
                case "s":
                case "on":
                    return true;
                case "false":
                case "0":
                case "no":
                case "n":
                case "não":
                case "nao":
                case "off":
                    return false;
                default:
                    return TryParseDouble(text, out double d) ? d != 0 : defaultValue;
            }
        }

        // Text to double: '.' or ',' as decimal mark; when both appear the last one is the decimal mark.
        private static bool TryParseDouble(string text, out double result)
        {
            result = 0;
            if (string.IsNullOrWhiteSpace(text))
                return false;

            // Spaces are removed, so "1 234,5" reads as 1234.5.
            string s = text.Trim().Replace(" ", string.Empty);
            int lastDot = s.LastIndexOf('.');
            int lastComma = s.LastIndexOf(',');

            // "1.234,5" gives 1234.5 and "1,234.5" gives 1234.5, but a lone comma is always the
            // decimal mark, so "1,234" gives 1.234.
            if (lastDot >= 0 && lastComma >= 0)
                s = lastComma > lastDot ? s.Replace(".", string.Empty).Replace(',', '.') : s.Replace(",", string.Empty);
            else if (lastComma >= 0)
                s = s.Replace(',', '.');

            return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out result);
        }

        // Text to date: ISO forms first, then the current and the invariant culture.
        private static bool TryParseDate(string text, out DateTime result)
        {
            result = DateTime.MinValue;
            if (string.IsNullOrWhiteSpace(text))
                return false;

            string s = text.Trim();
            // The exact formats come first so that ISO text is never read in the current culture's
            // day/month order.
            return DateTime.TryParseExact(s, _dateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out result) ||
                   DateTime.TryParse(s, CultureInfo.CurrentCulture, DateTimeStyles.None, out result) ||
                   DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out result);
        }

        // "[-]H:mm[:ss]" (hours may pass 24) to a duration.
        private static bool TryParseHours(string text, out TimeSpan result)
        {
            result = TimeSpan.Zero;
            if (string.IsNullOrWhiteSpace(text))
                return false;

            string s = text.Trim();
            bool negative = s.StartsWith("-");
            string[] parts = s.TrimStart('-', '+').Split(':');

            if (parts.Length < 2 || parts.Length > 3)
                return false;

            // NumberStyles.None rejects signs and spaces inside the parts, so the only sign
            // allowed is the leading one.
            if (!int.TryParse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture, out int hours) ||
                !int.TryParse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture, out int minutes))
                return false;

            int seconds = 0;
            if (parts.Length == 3 && !int.TryParse(parts[2], NumberStyles.None, CultureInfo.InvariantCulture, out seconds))
                return false;

            // Minutes and seconds above 59 carry over: "1:90" gives 2:30.
            result = new TimeSpan(hours, minutes, seconds);
            if (negative)
                result = result.Negate();

            return true;
        }

        // A time of day or duration: "HH:mm[:ss]", a date-time text (its time part) or a whole number of minutes.
        private static bool TryParseTimeOfDay(string text, out TimeSpan result)
        {
            result = TimeSpan.Zero;
            if (string.IsNullOrWhiteSpace(text))
                return false;

            // Negative text is rejected here and not tried as minutes or as a date.
            if (TryParseHours(text, out result))
                return result >= TimeSpan.Zero;

            // A bare whole number is minutes: "90" gives 1:30.
            if (int.TryParse(text.Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out int minutes))
            {
                result = TimeSpan.FromMinutes(minutes);
                return true;
            }

            if (TryParseDate(text, out DateTime date))
            {
                result = date.TimeOfDay;
                return true;
            }

            return false;
        }

        // Whether a repeating service runs on the given day.
        private static bool RunsOnDay(DateTime day, string days, bool oneTimePerMonth, int dayOfMonth)
        {
            if (oneTimePerMonth)
            {
                int lastDay = DateTime.DaysInMonth(day.Year, day.Month);
                // dayOfMonth is clamped to 1..last day: 31 runs on the 30th in a 30-day month and
                // on the 28th or 29th in February, and 0 runs on the 1st.
                return day.Day == Math.Min(Math.Max(dayOfMonth, 1), lastDay);
            }

            if (days.Length == 0)
                return true;

            // DayOfWeek has Sunday as 0, so Sunday maps to '1' and Saturday to '7'.
            char code = (char)('1' + (int)day.DayOfWeek);
            return days.IndexOf(code) >= 0;
        }

        // Minutes as "[-]HH:mm", hours not limited to 24.
        private static string FormatMinutes(long totalMinutes)
        {
            string sign = totalMinutes < 0 ? "-" : string.Empty;
            long abs = Math.Abs(totalMinutes);
            // Hours get at least two digits and more when needed: 1625 gives "27:05", -90 gives
            // "-01:30".
            return string.Format(CultureInfo.InvariantCulture, "{0}{1:00}:{2:00}", sign, abs / 60, abs % 60);
        }

        // Equality for GetModifiedProperties: Equals, and element by element for arrays and lists.
        private static bool ValuesEqual(object a, object b)
        {
            if (ReferenceEquals(a, b))
                return true;
            if (a == null || b == null)
                return false;
            // Strings are compared before the IEnumerable case because a string is itself a
            // sequence of chars.
            if (a is string || b is string)
                return Equals(a, b);

            if (a is System.Collections.IEnumerable ea && b is System.Collections.IEnumerable eb)
            {
                var la = ea.Cast<object>().ToList();
                var lb = eb.Cast<object>().ToList();
                // Order matters and elements are compared recursively; the count check comes first
                // because Zip stops at the shorter list.
                return la.Count == lb.Count && la.Zip(lb, ValuesEqual).All(x => x);
            }

            return Equals(a, b);
        }

        #endregion
    }
}
