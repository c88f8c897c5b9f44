using track.application.Interfaces;

namespace track.infrastructure.Repositories
{
    /// <summary>
    /// Sport repository; the interface has no members yet.
    /// </summary>
    public class SportRepository : ISportRepository
    {
        private readonly ILogicContext _logic;

        /// <summary>
        /// The logic context is handed in by the caller; this class neither creates nor disposes
        /// it.
        /// </summary>
        public SportRepository(ILogicContext logic)
        {
            _logic = logic;
        }
    }
}
