using System.Drawing;

// Callers reach this class through "using track.application.Helpers;" (or "Helpers.MathHelper" from
// track.application.Logic), none of them through track.domain.Helpers, so it is declared in that namespace.
namespace track.application.Helpers
{
    /// <summary>
    /// Small calculations: ages, geographic distances and zones, random offsets.
    /// </summary>
    public static class MathHelper
    {
        /// <summary>
        /// Mean Earth radius, so every distance from GetDistance is in kilometres.
        /// </summary>
        private const double EarthRadiusKm = 6371.0;

        /// <summary>
        /// Whole years from date to date2 (an age or years of service); a date2 in the future counts as now.
        /// </summary>
        public static int CalculateYearsToDate(DateTime date, DateTime date2)
        {
            if (date2 > DateTime.Now)
            {
                date2 = DateTime.Now;
            }

            int years = date2.Year - date.Year;

            // One year less while date2 has not yet reached the month and day of date. For
            // example, 2000-06-15 to 2024-06-14 gives 24 - 1 = 23.
            if (date2.Month < date.Month || (date2.Month == date.Month && date2.Day < date.Day))
                years--;

            return years;
        }

        /// <summary>
        /// Great-circle (haversine) distance in kilometres between two latitude/longitude points in degrees.
        /// </summary>
        public static double GetDistance(double latitude1, double longitude1, double latitude2, double longitude2)
        {
            double dLat = ToRadians(latitude2 - latitude1);
            double dLon = ToRadians(longitude2 - longitude1);

            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                       Math.Cos(ToRadians(latitude1)) * Math.Cos(ToRadians(latitude2)) *
                       Math.Sin(dLon / 2) * Math.Sin(dLon / 2);

            // The Atan2 form stays accurate for very close points and for nearly opposite points.
            double c = 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
            return EarthRadiusKm * c;
        }

        /// <summary>
        /// Whether the point lies inside the polygon (even-odd ray casting); points are (latitude, longitude).
        /// </summary>
        public static bool IsCurrentLocationInPolygon(PointF[] polygon, PointF point)
        {
            if (polygon == null || polygon.Length < 3)
                return false;

            bool inside = false;

            // j trails i, so each pass tests the edge (j, i). The first pass closes the polygon
            // from the last vertex back to the first.
            for (int i = 0, j = polygon.Length - 1; i < polygon.Length; j = i++)
            {
                PointF pi = polygon[i];
                PointF pj = polygon[j];

                // An edge counts only when it straddles the point's Y. This also skips horizontal
                // edges, so the divisor pj.Y - pi.Y is never zero.
                if ((pi.Y > point.Y) != (pj.Y > point.Y) &&
                    point.X < (double)(pj.X - pi.X) * (point.Y - pi.Y) / (pj.Y - pi.Y) + pi.X)
                {
                    inside = !inside;
                }
            }

            return inside;
        }

        /// <summary>
        /// A random integer from min (inclusive) to max (exclusive); min when the range is empty.
        /// </summary>
        public static int RandomInt(int min, int max)
        {
            // Random.Next throws when min > max, so an empty or inverted range returns min
            // instead.
            return max <= min ? min : Random.Shared.Next(min, max);
        }

        // Degrees to radians.
        private static double ToRadians(double degrees)
        {
            return degrees * Math.PI / 180.0;
        }
    }
}
