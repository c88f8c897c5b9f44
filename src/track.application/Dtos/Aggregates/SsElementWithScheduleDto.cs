/*
 * Wraps an SsElement record and a schedule record and exposes chosen fields of each as flat
 * properties. Each wrapper property reads and writes straight through to the wrapped object. A
 * change made through the wrapper is therefore a change to SsElement or Schedule itself. Both
 * objects must be set before any wrapper property is used, or it throws NullReferenceException.
 */
using System;
using track.domain.Entities;

namespace track.application.Dtos.Aggregates
{
    public class SsElementWithScheduleDto
    {
        public SsElementDto SsElement { get; set; }

        public ScheduleDto Schedule { get; set; }

        /// <summary>
        /// The Id and Number setters write into SsElement. For example, setting Number to 3 leaves
        /// SsElement.Number equal to 3.
        /// </summary>
        public Guid IdSsElement
        {
            get { return SsElement.IdSsElement; }
            set { SsElement.IdSsElement = value; }
        }

        public Guid IdScheduleSequence
        {
            get { return SsElement.IdScheduleSequence; }
            set { SsElement.IdScheduleSequence = value; }
        }

        public Guid IdSchedule
        {
            get { return SsElement.IdSchedule; }
            set { SsElement.IdSchedule = value; }
        }

        public int Number
        {
            get { return SsElement.Number; }
            set { SsElement.Number = value; }
        }

        /// <summary>
        /// ScheduleName and the three hour properties write into Schedule. The DateTime values are
        /// stored as given, with no conversion.
        /// </summary>
        public string ScheduleName
        {
            get { return Schedule.Name; }
            set { Schedule.Name = value; }
        }

        public DateTime MinWorkHours
        {
            get { return Schedule.MinWorkHours; }
            set { Schedule.MinWorkHours = value; }
        }

        public DateTime ExitHour
        {
            get { return Schedule.ExitHour; }
            set { Schedule.ExitHour = value; }
        }

        public DateTime EntryHour
        {
            get { return Schedule.EntryHour; }
            set { Schedule.EntryHour = value; }
        }
    }

}
