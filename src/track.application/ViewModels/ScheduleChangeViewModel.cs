/*
 * Wraps a schedule change together with the schedules before and after it. Its flat properties
 * read and write straight through to one of those three wrapped objects, so an edit made through
 * them changes that object directly. The employee display fields are kept only on the view model.
 */
using System;
using track.application.Interfaces;
using track.domain.Entities;

namespace track.application.ViewModels
{
    /// <summary>
    /// ViewModel para ScheduleChange
    /// </summary>
    public class ScheduleChangeViewModel : IHasEmployeeDisplayInfo
    {
        /// <summary>
        /// None of the three wrapped objects is initialized. Assign each one before using its
        /// pass-through properties, or those properties throw NullReferenceException.
        /// </summary>
        public ScheduleChangeDto ScheduleChange { get; set; }

        public ScheduleDto ScheduleBefore { get; set; }

        public ScheduleDto ScheduleAfter { get; set; }

        // Propriedades derivadas de ScheduleChange para binding direto
        public int Status
        {
            get { return ScheduleChange.Status; }
            set { ScheduleChange.Status = value; }
        }

        public string ScheduleBeforeName
        {
            get { return ScheduleBefore.Name; }
            set { ScheduleBefore.Name = value; }
        }

        public string ScheduleAfterName
        {
            get { return ScheduleAfter.Name; }
            set { ScheduleAfter.Name = value; }
        }

        public DateTime Date
        {
            get { return ScheduleChange.Date; }
            set { ScheduleChange.Date = value; }
        }

        public DateTime? CreatedAt
        {
            get { return ScheduleChange.CreatedAt; }
            set { ScheduleChange.CreatedAt = value; }
        }

        public Guid IdEmployee
        {
            get { return ScheduleChange.IdEmployee; }
            set { ScheduleChange.IdEmployee = value; }
        }

        public Guid IdSchedulesChange
        {
            get { return ScheduleChange.IdSchedulesChange; }
            set { ScheduleChange.IdSchedulesChange = value; }
        }

        // ViewModel specific properties
        public int Number { get; set; }

        /// <summary>
        /// Display strings start empty rather than null.
        /// </summary>
        public string Name { get; set; } = string.Empty;

        public string PhotoUrl { get; set; } = string.Empty;

        public string DepartmentName { get; set; } = string.Empty;
    }
}
