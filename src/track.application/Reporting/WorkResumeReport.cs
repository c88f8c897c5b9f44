/*
 * Builds the report by passing the given logic context unchanged to ReportBase.
 */
using track.application.Interfaces;

namespace track.application.Reporting
{
    public partial class WorkResumeReport : ReportBase
    {
        public WorkResumeReport(ILogicContext logic)
            : base(logic)
        {
        }
    }
}
