/*
 * Declares a single query that returns SsElementWithScheduleDto rows for one schedule sequence id.
 */
using System;
using System.Collections.Generic;
using track.application.Dtos.Aggregates;

namespace track.application.Interfaces
{
    public interface IScheduleSequenceRepository
    {
        List<SsElementWithScheduleDto> GetSsElementWithScheduleDtoByScheduleSequence(Guid idScheduleSequence);
    }
}
