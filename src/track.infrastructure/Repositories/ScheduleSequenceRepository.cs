/*
 * Implements IScheduleSequenceRepository with its single query throwing NotSupportedException, so
 * any call fails at once with the method name in the message. The constructor only stores the
 * ILogicContext given to it.
 */
using System;
using System.Collections.Generic;
using track.application.Dtos.Aggregates;
using track.application.Interfaces;

namespace track.infrastructure.Repositories
{
    /// <summary>
    /// Schedule sequence queries; no code calls them yet.
    /// </summary>
    public class ScheduleSequenceRepository : IScheduleSequenceRepository
    {
        private readonly ILogicContext _logic;

        public ScheduleSequenceRepository(ILogicContext logic)
        {
            _logic = logic;
        }

        public List<SsElementWithScheduleDto> GetSsElementWithScheduleDtoByScheduleSequence(Guid idScheduleSequence)
            => throw new NotSupportedException("GetSsElementWithScheduleDtoByScheduleSequence is not used by the program");
    }
}
