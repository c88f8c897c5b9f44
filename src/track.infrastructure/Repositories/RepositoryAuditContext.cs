using System;
using track.application.Interfaces;

namespace track.infrastructure.Repositories
{
    /// <summary>
    /// Who and where the current changes come from; LogicContext holds one and the code reads and sets it.
    /// </summary>
    public class RepositoryAuditContext : IRepositoryAuditContext
    {
        public Guid IdEmployees { get; set; }
        public string IpAddress { get; set; }
        public string App { get; set; }
        public string BrowserInfo { get; set; }
        public string DeviceInfo { get; set; }
        public bool SendToCloud { get; set; }
    }
}
