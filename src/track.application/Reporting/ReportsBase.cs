/*
 * Holds the logic context that a derived report receives through its constructor, for its own
 * methods to use.
 */
using track.application.Interfaces;

namespace track.application.Reporting
{
    public abstract class ReportBase
    {
        protected readonly ILogicContext pLogic;
        protected ReportBase(ILogicContext logic)
        {
            pLogic = logic;
        }
    }
}
