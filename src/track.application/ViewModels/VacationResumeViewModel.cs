/*
 * Wraps a yearly vacation resume and exposes its fields as flat bound properties. Those properties
 * read and write through to the wrapped object, while the employee display fields are stored only
 * on the view model.
 */
using System;
using track.application.Interfaces;
using track.domain.Entities;

namespace track.application.ViewModels
{
    /// <summary>
    /// ViewModel para férias com informações resolvidas de funcionários.
    /// </summary>
    public class VacationResumeViewModel : IHasEmployeeDisplayInfo
    {
        /// <summary>
        /// The wrapped object is created eagerly, so the pass-through properties work on a fresh
        /// instance. Assigning null here makes them throw.
        /// </summary>
        public VacationResumeDto VacationResume { get; set; } = new VacationResumeDto();

        public Guid IdVacationsResume
        {
            get { return VacationResume.IdVacationsResume; }
            set { VacationResume.IdVacationsResume = value; }
        }

        public Guid IdEmployee
        {
            get { return VacationResume.IdEmployee; }
            set { VacationResume.IdEmployee = value; }
        }

        public int Year
        {
            get { return VacationResume.Year; }
            set { VacationResume.Year = value; }
        }

        /// <summary>
        /// Older is a float passed through unchanged, and OlderApproved is a separate flag that
        /// nothing here ties to it.
        /// </summary>
        public float Older
        {
            get { return VacationResume.Older; }
            set { VacationResume.Older = value; }
        }

        public bool OlderApproved
        {
            get { return VacationResume.OlderApproved; }
            set { VacationResume.OlderApproved = value; }
        }

        // ViewModel specific properties

        public int Number { get; set; }

        public string Name { get; set; } = string.Empty;

        public string DepartmentName { get; set; } = string.Empty;
        
        public string PhotoUrl { get; set; } = string.Empty;

    }
}
