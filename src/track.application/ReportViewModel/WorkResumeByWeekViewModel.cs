/*
 * Shapes a weekly work report as display strings. WorkResumeByWeekViewModel pairs a single header
 * row with a list of per-employee data rows. The header holds seven day values, Monday through
 * Sunday. Each data row carries employee identity fields, seven grid columns with their colours,
 * and WeekWork, Observations and Difference strings. The classes only hold data and compute
 * nothing.
 */
namespace track.application.ReportViewModel
{
    public class WorkResumeByWeekViewModel
    {
        /// <summary>
        /// Neither the header nor the data list has an initializer, unlike the string properties
        /// below. Both stay null until they are assigned, so a caller reading them must set or
        /// check them first.
        /// </summary>
        public WorkResumeByWeekHeaderViewModel WorkResumeByWeekHeader { get; set; }
        public List<WorkResumeByWeekDataViewModel> WorkResumeByWeekData { get; set; }
    }

    public class WorkResumeByWeekHeaderViewModel
    {
        /// <summary>
        /// Each day value starts as an empty string, so an unset day reads as empty rather than
        /// null.
        /// </summary>
        public string MondayValue { get; set; } = string.Empty;
        public string TuesdayValue { get; set; } = string.Empty;
        public string WednesdayValue { get; set; } = string.Empty;
        public string ThursdayValue { get; set; } = string.Empty;
        public string FridayValue { get; set; } = string.Empty;
        public string SaturdayValue { get; set; } = string.Empty;
        public string SundayValue { get; set; } = string.Empty;
    }

    public class WorkResumeByWeekDataViewModel
    {
        /// <summary>
        /// IdEmployee and Number are the only non-string fields in a row. If they are never set
        /// they keep Guid.Empty and 0.
        /// </summary>
        public Guid IdEmployee { get; set; }
        public int Number { get; set; }
        public string Name { get; set; } = string.Empty;
        public string Department { get; set; } = string.Empty;
        public string RhEmployeeNumber { get; set; } = string.Empty;
        /// <summary>
        /// Each grid column is a set of three strings sharing one prefix: the value, TextColor and
        /// BackColor. Adding or renaming a column means changing all three together.
        /// </summary>
        public string GridColumnEmployeeWeekSeg { get; set; } = string.Empty;
        public string GridColumnEmployeeWeekSegTextColor { get; set; } = string.Empty;
        public string GridColumnEmployeeWeekSegBackColor { get; set; } = string.Empty;
        public string GridColumnEmployeeWeekTer { get; set; } = string.Empty;
        public string GridColumnEmployeeWeekTerTextColor { get; set; } = string.Empty;
        public string GridColumnEmployeeWeekTerBackColor { get; set; } = string.Empty;
        public string GridColumnEmployeeWeekQua { get; set; } = string.Empty;
        public string GridColumnEmployeeWeekQuaTextColor { get; set; } = string.Empty;
        public string GridColumnEmployeeWeekQuaBackColor { get; set; } = string.Empty;
        public string GridColumnEmployeeWeekQui { get; set; } = string.Empty;
        public string GridColumnEmployeeWeekQuiTextColor { get; set; } = string.Empty;
        public string GridColumnEmployeeWeekQuiBackColor { get; set; } = string.Empty;
        public string GridColumnEmployeeWeekSex { get; set; } = string.Empty;
        public string GridColumnEmployeeWeekSexTextColor { get; set; } = string.Empty;
        public string GridColumnEmployeeWeekSexBackColor { get; set; } = string.Empty;
        public string GridColumnEmployeeWeekSab { get; set; } = string.Empty;
        public string GridColumnEmployeeWeekSabTextColor { get; set; } = string.Empty;
        public string GridColumnEmployeeWeekSabBackColor { get; set; } = string.Empty;
        public string GridColumnEmployeeWeekDom { get; set; } = string.Empty;
        public string GridColumnEmployeeWeekDomTextColor { get; set; } = string.Empty;
        public string GridColumnEmployeeWeekDomBackColor { get; set; } = string.Empty;
        /// <summary>
        /// These three trailing strings start empty like the rest, so a row built with only
        /// identity fields set still has no null string.
        /// </summary>
        public string WeekWork { get; set; } = string.Empty;
        public string Observations { get; set; } = string.Empty;
        public string Difference { get; set; } = string.Empty;
    }
}
