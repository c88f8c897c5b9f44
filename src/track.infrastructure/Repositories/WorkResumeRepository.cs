using System;
using System.Collections.Generic;
using System.Linq;
using track.application.Dtos.Aggregates;
using track.application.Interfaces;
using track.application.Models;
using track.application.ViewModels;
using track.domain.Constants;
using track.domain.Entities;

namespace track.infrastructure.Repositories
{
    /// <summary>
    /// Work resumes (one row per employee and day) with what belongs to them, read over the CRUD service.
    /// </summary>
    public class WorkResumeRepository : IWorkResumeRepository
    {
        private readonly ILogicContext _logic;

        public WorkResumeRepository(ILogicContext logic)
        {
            _logic = logic;
        }

        /// <summary>
        /// Work resumes of the employees dated from startDate to endDate, by employee and date (date descending
        /// with orderDesc), with their employee, department, schedule and work information; resumes whose employee
        /// is not found are left out. onlyWithErrors: days with exceptions; errorsAndNotApproved: days with exceptions
        /// or with something waiting for approval; onlyValidated: closed days.
        /// loadAditionalData adds the day's extra hours details and hour package resume, and the employee's
        /// approved movements, absences and vacations of the whole period (the same lists on each of the employee's days).
        /// </summary>
        public List<WorkResumeAggregateDto> GetWorkResumeAggregate(List<Guid> idEmployeesList, DateTime startDate,
            DateTime endDate, bool onlyWithErrors = false, bool orderDesc = false, bool onlyExtraHoursApproved = false, bool onlyExtraHoursGreaterThan0 = false, bool errorsAndNotApproved = false, bool onlyValidated = false, bool loadAditionalData = true)
        {
            var result = new List<WorkResumeAggregateDto>();
            if (idEmployeesList != null && idEmployeesList.Count == 0) return result;

            var filters = new List<CrudFilter> { CrudFilter.Between("Date", startDate, endDate) };
            if (idEmployeesList != null) filters.Add(CrudFilter.In("IdEmployee", idEmployeesList));

            var rows = _logic.CrudService.GetByFilters<WorkResumeDto>(filters)
                .Where(w => (!onlyWithErrors || HasErrors(w))
                    && (!onlyExtraHoursApproved || w.ExtraHoursAproved)
                    && (!onlyExtraHoursGreaterThan0 || w.ExtraHoursTimeSpan > TimeSpan.Zero)
                    && (!errorsAndNotApproved || HasErrors(w) || w.HasMovementsToApprove || w.HasAbsencesToApprove || w.HasVacationsToApprove || w.HasHoursPackageToApprove)
                    && (!onlyValidated || w.Closed))
                .OrderBy(w => w.IdEmployee);
            var workResumes = (orderDesc ? rows.ThenByDescending(w => w.Date) : rows.ThenBy(w => w.Date)).ToList();

            var employees = Load<EmployeeDto>("IdEmployees", workResumes.Select(w => w.IdEmployee), e => e.IdEmployees);
            var departments = Load<DepartmentDto>("IdDepartment", employees.Values.Select(e => e.IdDepartment), d => d.IdDepartment);
            var schedules = Load<ScheduleDto>("IdSchedules", workResumes.Select(w => w.IdSchedule), s => s.IdSchedules);
            var workInformations = Load<WorkInformationDto>("IdWorkInformation", workResumes.Select(w => w.IdWorkInformation), i => i.IdWorkInformation);

            foreach (var workResume in workResumes)
            {
                if (!employees.TryGetValue(workResume.IdEmployee, out var employee)) continue;

                result.Add(new WorkResumeAggregateDto
                {
                    WorkResume = workResume,
                    Employee = employee,
                    Department = departments.GetValueOrDefault(employee.IdDepartment) ?? new DepartmentDto(),
                    Schedule = schedules.GetValueOrDefault(workResume.IdSchedule) ?? new ScheduleDto(),
                    WorkInformation = workInformations.GetValueOrDefault(workResume.IdWorkInformation) ?? new WorkInformationDto()
                });
            }

            if (loadAditionalData && result.Count > 0) LoadAditionalData(result, startDate, endDate);
            return result;
        }

        /// <summary>
        /// The work resumes of the employees in the period as treatment rows: the day, its hour package resume
        /// (null when there is none) and the employee's number, name, photo and department.
        /// </summary>
        public List<EmployeeTreatmentViewModel> GetWorkResumeEmployeeTreatmentViewModel(List<Guid> idEmployeesList, DateTime startDate, DateTime endDate)
        {
            var aggregates = GetWorkResumeAggregate(idEmployeesList, startDate, endDate, loadAditionalData: false);
            var hourPackages = HourPackageResumes(aggregates.Select(a => a.WorkResume.IdEmployee), startDate, endDate);

            return aggregates.Select(a => new EmployeeTreatmentViewModel
            {
                WorkResume = a.WorkResume,
                HourPackageResume = hourPackages.GetValueOrDefault((a.WorkResume.IdEmployee, a.WorkResume.Date.Date)),
                Number = a.Employee.Number,
                Name = a.Employee.Name ?? string.Empty,
                PhotoUrl = a.Employee.PhotoUrl ?? string.Empty,
                DepartmentName = a.Department.Name ?? string.Empty
            }).ToList();
        }

        /// <summary>
        /// Extra hours details (not deleted) of the work resumes, by start.
        /// </summary>
        public List<WorkResumeExtraHourDto> GetWorkResumeExtraHoursListDto(List<Guid> idWorkResumeList)
        {
            if (idWorkResumeList == null || idWorkResumeList.Count == 0) return new List<WorkResumeExtraHourDto>();

            return _logic.CrudService.GetByFilter<WorkResumeExtraHourDto>(CrudFilter.In("IdWorkResume", idWorkResumeList))
                .Where(x => !x.DeletedAt.HasValue)
                .OrderBy(x => x.ExtraStart)
                .ToList();
        }

        public int GetTotalCompensatoryBreakFromEmployeeAndDate(Guid idEmployee, DateTime startDate, DateTime endDate, int option, bool includeManual, bool onlyManual)
        {
            throw new NotSupportedException("GetTotalCompensatoryBreakFromEmployeeAndDate is not used by the program");
        }

        private void LoadAditionalData(List<WorkResumeAggregateDto> result, DateTime startDate, DateTime endDate)
        {
            var idEmployees = result.Select(a => a.WorkResume.IdEmployee).Distinct().ToList();
            DateTime from = startDate.Date, to = AppConstants.GetEndDay(endDate);

            var movements = _logic.MovementRepository.GetList(idEmployees, from, to);
            var absences = _logic.AbsenceRepository.GetAbsencesWithReasonListDto(idEmployees, from, to);
            var vacations = _logic.VacationRepository.GetVacationListDto(idEmployees, from, to, 1);
            var extraHours = GetWorkResumeExtraHoursListDto(result.Select(a => a.WorkResume.IdWorkResume).ToList());
            var hourPackages = HourPackageResumes(idEmployees, startDate, endDate);

            foreach (var group in result.GroupBy(a => a.WorkResume.IdEmployee))
            {
                var employeeMovements = movements.Where(m => m.IdEmployee == group.Key).ToList();
                var employeeAbsences = absences.Where(a => a.Absence.IdEmployees == group.Key).ToList();
                var employeeVacations = vacations.Where(v => v.IdEmployees == group.Key).ToList();
                foreach (var aggregate in group)
                {
                    aggregate.Moviments = employeeMovements;
                    aggregate.Absences = employeeAbsences;
                    aggregate.Vacations = employeeVacations;
                    aggregate.WorkResumeExtraHours = extraHours.Where(x => x.IdWorkResume == aggregate.WorkResume.IdWorkResume).ToList();
                    aggregate.HoursPackageResume = hourPackages.GetValueOrDefault((group.Key, aggregate.WorkResume.Date.Date));
                }
            }
        }

        // Hour package resumes of the employees in the period, one per employee and day.
        private Dictionary<(Guid, DateTime), HourPackageResumeDto> HourPackageResumes(IEnumerable<Guid> idEmployees, DateTime startDate, DateTime endDate)
        {
            var ids = idEmployees.Distinct().ToList();
            if (ids.Count == 0) return new Dictionary<(Guid, DateTime), HourPackageResumeDto>();

            return _logic.CrudService.GetByFilters<HourPackageResumeDto>(
                    CrudFilter.In("IdEmployee", ids),
                    CrudFilter.Between("Date", startDate.Date, AppConstants.GetEndDay(endDate)))
                .GroupBy(h => (h.IdEmployee, h.Date.Date))
                .ToDictionary(g => g.Key, g => g.First());
        }

        private static bool HasErrors(WorkResumeDto workResume)
        {
            return workResume.HasExceptions > 0 || workResume.NotTratedExceptions;
        }

        // Rows of T whose column is one of the ids, by key.
        private Dictionary<Guid, T> Load<T>(string column, IEnumerable<Guid> ids, Func<T, Guid> key) where T : class
        {
            var list = ids.Distinct().ToList();
            if (list.Count == 0) return new Dictionary<Guid, T>();

            return _logic.CrudService.GetByFilter<T>(CrudFilter.In(column, list))
                .GroupBy(key)
                .ToDictionary(g => g.Key, g => g.First());
        }
    }
}
