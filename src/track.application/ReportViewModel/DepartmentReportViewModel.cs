/*
 * Holds a single department name, empty by default, for a report row.
 */
namespace track.application.ReportViewModel
{
    public class DepartmentReportViewModel
    {
        public string DepName { get; set; } = string.Empty;
    }
}
