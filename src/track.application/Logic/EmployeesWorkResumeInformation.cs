/*
 * Holds one employee's inputs for building a work summary: parameter settings, schedules by date,
 * absences, vacations, movements, work resumes and contingents, as plain settable properties with
 * no logic.
 */
using System.Collections.Generic;
using track.application.Dtos.Aggregates;
using track.application.Dtos.Helpers;
using track.domain.Entities;

namespace track.application.Logic
{
    public class EmployeesWorkResumeInformation
    {
        public EmployeeDto Employee { get; set; }

        public EmployeeParameterSettings EmployeeParameters { get; set; }

        /// <summary>
        /// Keys are compared as full DateTime values, so a lookup must use the same time part as
        /// the stored key.
        /// </summary>
        public Dictionary<System.DateTime, ScheduleDto> SchedulesDictionary { get; set; }

        public List<AbsenceWithReasonDto> AbsencesList { get; set; }

        public List<VacationDto> VacationsList { get; set; }

        public List<MovementDto> MovementsList { get; set; }

        public List<WorkResumeDto> WorkResumesList { get; set; }

        public List<EmployeeContingentDto> EmployeeContingentList { get; set; }
    }
}
