using track.application.Interfaces;

namespace track.infrastructure.Repositories
{
    /// <summary>
    /// Space repository; the interface has no members yet.
    /// </summary>
    public class SpaceRepository : ISpaceRepository
    {
        private readonly ILogicContext _logic;

        /// <summary>
        /// The logic context is handed in by the caller; this class neither creates nor disposes
        /// it.
        /// </summary>
        public SpaceRepository(ILogicContext logic)
        {
            _logic = logic;
        }
    }
}
