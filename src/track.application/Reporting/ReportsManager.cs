/*
 * Builds one object for each of five report types over a single logic context and exposes them as
 * get-only properties, so callers reach every report through one manager.
 */
using track.application.Interfaces;

namespace track.application.Reporting
{
    public class ReportsManager
    {
        private readonly ILogicContext _logic;
        public AbsenceReport Absence { get; }
        public EmployeeReport Employee { get; }
        public ScheduleReport Schedule { get; }
        public TaskManagementReport TaskManagement { get; }       
        public WorkResumeReport WorkResume { get; }
        /// <summary>
        /// All five reports are created here and share the context object passed in.
        /// </summary>
        public ReportsManager(ILogicContext logic)
        {
            _logic = logic;
            Absence = new AbsenceReport(_logic);
            Employee = new EmployeeReport(_logic);
            Schedule = new ScheduleReport(_logic);
            TaskManagement = new TaskManagementReport(_logic);
            WorkResume= new WorkResumeReport(_logic);
        }

    }
}
