using track.application.Interfaces;

namespace track.infrastructure.Repositories
{
    /// <summary>
    /// Canteen repository; the interface has no members yet.
    /// </summary>
    public class CanteenRepository : ICanteenRepository
    {
        private readonly ILogicContext _logic;

        public CanteenRepository(ILogicContext logic)
        {
            _logic = logic;
        }
    }
}
