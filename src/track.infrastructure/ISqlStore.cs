using System.Collections.Generic;
using track.application.Interfaces;

namespace track.infrastructure
{
    /// <summary>
    /// The data store LogicContext runs on: the CRUD service, plus the raw SQL the code sends
    /// through ILogicContext.ExecuteCustom / QueryCustom, and saving what changed.
    /// </summary>
    public interface ISqlStore : ICrudService
    {
        int Execute(string sql);
        IEnumerable<T> Query<T>(string sql, object parameters = null) where T : class;
        void Save();
    }
}
