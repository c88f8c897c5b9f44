/*
 * Wraps an AiScheduleDto for a list row, forwarding its identifiers, date and manual flag, and
 * adds local employee display fields for EmployeeInfoMerger.
 */
using System;
using track.application.Interfaces;
using track.domain.Entities;

namespace track.application.ViewModels
{
    public class AiScheduleListViewModel : IHasEmployeeDisplayInfo
    {
        /// <summary>
        /// Starts null, so it must be assigned before any forwarding property such as IdEmployee is
        /// read or written, including by EmployeeInfoMerger.
        /// </summary>
        public AiScheduleDto AiSchedule { get; set; }
        public Guid Id
        {
            get { return AiSchedule.Id; }
            set { AiSchedule.Id = value; }
        }
        public Guid IdEmployee
        {
            get { return AiSchedule.IdEmployee; }
            set { AiSchedule.IdEmployee = value; }
        }
        public Guid IdSchedule
        {
            get { return AiSchedule.IdSchedule; }
            set { AiSchedule.IdSchedule = value; }
        }
        public DateTime Date
        {
            get { return AiSchedule.Date; }
            set { AiSchedule.Date = value; }
        }
        public bool IsManual
        {
            get { return AiSchedule.IsManual; }
            set { AiSchedule.IsManual = value; }
        }
        /// <summary>
        /// Number is stored here, not in the DTO.
        /// </summary>
        public int Number { get; set; }
        public string Name { get; set; } = string.Empty;
        public string PhotoUrl { get; set; } = string.Empty;
        public string DepartmentName { get; set; } = string.Empty;
    }
}
