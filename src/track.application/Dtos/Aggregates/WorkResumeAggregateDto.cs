using System.Collections.Generic;
using track.domain.Entities;

namespace track.application.Dtos.Aggregates
{
	/// <summary>
	/// Work resume aggregate dto
	/// </summary>
	public class WorkResumeAggregateDto
	{
		/// <summary>
		/// Work resume
		/// </summary>
		public WorkResumeDto WorkResume { get; set; } = new WorkResumeDto();

		/// <summary>
		/// Work information
		/// </summary>
		public WorkInformationDto WorkInformation { get; set; } = new WorkInformationDto();

		/// <summary>
		/// Employee
		/// </summary>
		public EmployeeDto Employee { get; set; } = new EmployeeDto();

		/// <summary>
		/// Department
		/// </summary>
		public DepartmentDto Department { get; set; } = new DepartmentDto();

		/// <summary>
		/// Shedule
		/// </summary>
		public ScheduleDto Schedule { get; set; } = new ScheduleDto();

		/// <summary>
		/// Hours packege resume
		/// </summary>
		public HourPackageResumeDto HoursPackageResume { get; set; } = new HourPackageResumeDto();

		/// <summary>
		/// List of moviments
		/// </summary>
		public List<MovementDto> Moviments { get; set; } = new List<MovementDto>();

		/// <summary>
		/// List of absences dates
		/// </summary>
		public List<AbsenceWithReasonDto> Absences { get; set; } = new List<AbsenceWithReasonDto>();

		/// <summary>
		/// List of vacation dates
		/// </summary>
		public List<VacationDto> Vacations { get; set; } = new List<VacationDto>();

		/// <summary>
		/// List of work resume extra hours
		/// </summary>
		public List<WorkResumeExtraHourDto> WorkResumeExtraHours { get; set; } = new List<WorkResumeExtraHourDto>();
	}
}
