using System.Collections;
using System.Globalization;
using System.Text;
using track.application.Logic;

// Callers reach this class through "using track.application.Helpers;" (or from inside that namespace),
// most of them without importing track.domain.Helpers, so it is declared in that namespace.
namespace track.application.Helpers
{
    /// <summary>
    /// Text helpers for statistics, exports, imports and the audit report.
    /// </summary>
    public static class StringHelper
    {
        /// <summary>
        /// The employee ids of the list joined with commas ("id1,id2"), empty entries skipped; empty for no list.
        /// </summary>
        public static string PutIdEmployeesOnString(IEnumerable idEmployees)
        {
            if (idEmployees == null)
                return string.Empty;

            var ids = new List<string>();

            foreach (object item in idEmployees)
            {
                // Null items are skipped, and so are items that are blank once trimmed.
                string id = item?.ToString().Trim();
                if (!string.IsNullOrEmpty(id))
                    ids.Add(id);
            }

            return string.Join(",", ids);
        }

        /// <summary>
        /// A quantity as decimal hours with two decimals ("8.50"): "HH:mm" durations are turned into hours,
        /// numbers accept '.' or ','; anything unreadable gives "0.00".
        /// </summary>
        public static string FormatQuantity(string quantity)
        {
            double hours = 0;
            string text = (quantity ?? string.Empty).Trim();

            if (text.Contains(':'))
            {
                bool negative = text.StartsWith("-");
                // The sign is read only from the start, so "-1:30" gives -1.50 and "1:45" gives
                // 1.75. Only the first two parts are used, so seconds are ignored.
                string[] parts = text.TrimStart('-').Split(':');

                // NumberStyles.None rejects signs and spaces inside the parts, so "- 1:30" or "8:"
                // leaves hours at 0.
                if (int.TryParse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture, out int h) &&
                    int.TryParse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture, out int m))
                {
                    hours = h + m / 60.0;
                    if (negative)
                        hours = -hours;
                }
            }
            else if (text.Length > 0)
            {
                // A failed parse leaves hours at 0. The comma becomes the decimal point ("8,5"
                // gives 8.50), so a thousands separator makes "1,234.5" unreadable.
                double.TryParse(text.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out hours);
            }

            // AwayFromZero sends exact halves up in magnitude rather than to the even neighbour.
            return Math.Round(hours, 2, MidpointRounding.AwayFromZero).ToString("0.00", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads a bool from text ("true"/"false", "1"/"0", "sim"/"não"...); anything else gives the default.
        /// </summary>
        public static bool GetBoolFromString(string value, bool defaultValue)
        {
            return track.domain.Helpers.Conversions.GetBool(value, defaultValue);
        }

        /// <summary>
        /// Only the digits of the text ("T-0042%" gives "0042"); empty for no text.
        /// </summary>
        public static string GetNumbers(string value)
        {
            if (string.IsNullOrEmpty(value))
                return string.Empty;

            var builder = new StringBuilder(value.Length);

            foreach (char c in value)
            {
                // Only the ASCII digits are kept. char.IsDigit would also accept other Unicode
                // digits.
                if (c >= '0' && c <= '9')
                    builder.Append(c);
            }

            return builder.ToString();
        }

        /// <summary>
        /// The localized text for a name (audit action, table or field) from the resources; the name itself when there is none.
        /// </summary>
        public static string GetTranslatedName(string name)
        {
            // Null gives empty. Whitespace-only text is returned unchanged without a resource
            // lookup.
            if (string.IsNullOrWhiteSpace(name))
                return name ?? string.Empty;

            string translated = Shared.Rm_GetString(name);

            // An empty result or the name echoed back counts as no translation. The lookup is then
            // retried with the first letter upper-cased, so "employee" can use an "Employee"
            // entry.
            if (string.IsNullOrEmpty(translated) || translated == name)
            {
                string capitalized = char.ToUpperInvariant(name[0]) + name.Substring(1);
                // Skipped when capitalizing changes nothing, since the second lookup would just
                // repeat the first.
                if (capitalized != name)
                {
                    string other = Shared.Rm_GetString(capitalized);
                    if (!string.IsNullOrEmpty(other) && other != capitalized)
                        return other;
                }

                return name;
            }

            return translated;
        }
    }
}
