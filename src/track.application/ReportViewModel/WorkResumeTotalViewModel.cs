/*
 * Holds one employee's identity (id, number, name, function, department) and a set of total
 * strings for a work resume report. Every string starts empty, and only IdEmployee and Number are
 * non-string.
 */
namespace track.application.ReportViewModel
{
    public class WorkResumeTotalViewModel
    {
        public Guid IdEmployee { get; set; }
        public int Number { get; set; }
        public string Name { get; set; } = string.Empty;
        public string Function { get; set; } = string.Empty;
        public string Department { get; set; } = string.Empty;
        /// <summary>
        /// The totals are kept only as strings with no numeric counterpart. Adding or comparing
        /// them needs them parsed first, and an unset total is the empty string.
        /// </summary>
        public string TotalExtraHours1 { get; set; } = string.Empty;
        public string TotalExtraHours2 { get; set; } = string.Empty;
        public string TotalExtraHoursSunday { get; set; } = string.Empty;
        public string TotalExtraHoursHoliday { get; set; } = string.Empty;
        public string TotalNocturnal { get; set; } = string.Empty;
        public string TotalInjustified { get; set; } = string.Empty;
        public string TotalLate { get; set; } = string.Empty;
        /// <summary>
        /// Expected, Efective and Extra are separate strings. Nothing here checks that they fit
        /// together.
        /// </summary>
        public string Expected { get; set; } = string.Empty;
        public string Efective { get; set; } = string.Empty;
        public string Extra { get; set; } = string.Empty;
    }
}
