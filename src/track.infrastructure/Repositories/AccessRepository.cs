/*
 * Every schedule deletion in this class throws NotSupportedException, whatever its arguments, with
 * the method's own name in the message. None of them deletes anything, and none returns a bool. A
 * caller gets the exception rather than false, so code that treats false as "nothing deleted" must
 * not rely on these methods. The logic context passed to the constructor is only stored in _logic.
 */
using System;
using track.application.Interfaces;

namespace track.infrastructure.Repositories
{
    /// <summary>
    /// Access authorisation changes; no code calls them yet.
    /// </summary>
    public class AccessRepository : IAccessRepository
    {
        private readonly ILogicContext _logic;

        public AccessRepository(ILogicContext logic)
        {
            _logic = logic;
        }

        public bool DeleteEmployeeScheduleByTimeZone(Guid employeeId, Guid timeZoneId, DateTime startDate, DateTime endDate)
            => throw new NotSupportedException("DeleteEmployeeScheduleByTimeZone is not used by the program");

        public bool DeleteGroupScheduleByTimeZone(Guid groupId, Guid timeZoneId, DateTime startDate, DateTime endDate)
            => throw new NotSupportedException("DeleteGroupScheduleByTimeZone is not used by the program");

        public bool DeleteVisitorScheduleByTimeZone(Guid visitorId, Guid timeZoneId, DateTime startDate, DateTime endDate)
            => throw new NotSupportedException("DeleteVisitorScheduleByTimeZone is not used by the program");

        public bool DeleteEmployeeScheduleByDevice(Guid employeeId, Guid deviceId, DateTime startDate, DateTime endDate, int doorsInbio)
            => throw new NotSupportedException("DeleteEmployeeScheduleByDevice is not used by the program");

        public bool DeleteGroupScheduleByDevice(Guid groupId, Guid deviceId, DateTime startDate, DateTime endDate, int doorsInbio)
            => throw new NotSupportedException("DeleteGroupScheduleByDevice is not used by the program");

        public bool DeleteVisitorScheduleByDevice(Guid visitorId, Guid deviceId, DateTime startDate, DateTime endDate, int doorsInbio)
            => throw new NotSupportedException("DeleteVisitorScheduleByDevice is not used by the program");

        public bool DeleteGroupAccessSchedule(Guid timeZoneId, DateTime fromDate)
            => throw new NotSupportedException("DeleteGroupAccessSchedule is not used by the program");
    }
}
