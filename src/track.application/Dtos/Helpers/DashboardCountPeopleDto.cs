/*
 * Carries one people-count record: zone, device, time and entry, exit and combined counts.
 */
using System;

namespace track.application.Dtos.Helpers
{
    public class DashboardCountPeopleDto
    {
        public string Zone { get; set; }
        public string Device { get; set; }
        /// <summary>
        /// Each of the three Guid ids starts as a fresh random Guid per instance, so an id left
        /// unassigned is not Guid.Empty.
        /// </summary>
        public Guid IdCountPeople { get; set; } = System.Guid.NewGuid();
        public Guid IdDevices { get; set; } = System.Guid.NewGuid();
        public Guid IdAccessZones { get; set; } = System.Guid.NewGuid();
        public DateTime RegisterDate { get; set; }
        public int EntryValue { get; set; }
        public int ExitValue { get; set; }
        public int NumberEntryExit { get; set; }
        public int MovimentTypeImg { get; set; }
    }
}
