using System.Collections.Generic;
using track.application.Interfaces;

namespace track.infrastructure.Repositories
{
    /// <summary>
    /// The cloud document store; no code reads from it, so it only has to exist.
    /// </summary>
    public class CrudServiceCloud : ICrudServiceCloud
    {
        public CrudServiceCloud(ILogicContext logic)
        {
        }

        public IEnumerable<T> GetAll<T>() where T : class
            => throw new NotSupportedException("GetAll is not used by the program");

        public T Get<T>(string id) where T : class
            => throw new NotSupportedException("Get is not used by the program");
    }
}
