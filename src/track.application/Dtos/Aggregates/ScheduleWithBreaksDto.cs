/*
 * Pairs a schedule with a list of breaks; ListBreaks is null until assigned.
 */
using System.Collections.Generic;
using track.domain.Entities;

namespace track.application.Dtos.Aggregates
{
    public class ScheduleWithBreaksDto
    {
        public ScheduleDto Schedule { get; set; }

        public List<BreakDto> ListBreaks { get; set; }

    }
}
