using System;
using System.Collections.Generic;
using System.Linq;
using track.application.Interfaces;
using track.application.Models;
using track.domain;
using track.domain.Entities;

namespace track.infrastructure.Repositories
{
    /// <summary>
    /// Hour package (bank of hours) queries over the CRUD service.
    /// </summary>
    public class HourPackageRepository : IHourPackageRepository
    {
        private readonly ILogicContext _logic;

        public HourPackageRepository(ILogicContext logic)
        {
            _logic = logic;
        }

        private ICrudService Crud => _logic.CrudService;

        /// <summary>
        /// The day resumes of the package of the employees in the period, by employee and date.
        /// </summary>
        public List<HourPackageResumeDto> GetHourPackageResumeListDto(List<Guid> idEmployeesList, DateTime startDate, DateTime endDate) =>
            Crud.GetByFilters<HourPackageResumeDto>(new[]
                {
                    CrudFilter.In("IdEmployee", idEmployeesList),
                    CrudFilter.Between("Date", startDate, endDate)
                },
                CrudOrderBy.Ascending("IdEmployee"), CrudOrderBy.Ascending("Date"));

        public List<HourPackageResumeDto> GetHourPackageResumeListDtoToApproveByEmployees(List<Guid> idEmployeesList, bool deleted) =>
            throw new NotSupportedException("GetHourPackageResumeListDtoToApproveByEmployees is not used by the program");

        public List<HourPackageManualAdjustmentDto> GetHourPackageManualAdjustmentListDto(List<Guid> idEmployeesList, DateTime startDate, DateTime endDate) =>
            Crud.GetByFilters<HourPackageManualAdjustmentDto>(new[]
                {
                    CrudFilter.In("IdEmployee", idEmployeesList),
                    CrudFilter.Between("Date", startDate, endDate)
                },
                CrudOrderBy.Ascending("IdEmployee"), CrudOrderBy.Ascending("Date"));

        /// <summary>
        /// Saves the employee's own package settings (EmployeePackageHour rows, one per name: the entries'
        /// key is the setting name, the value its value), as EmployeeParameters loads them back.
        /// </summary>
        public bool UpsertEmployeePackageHours(Guid idEmployees, IList<KeyValuePair<string, string>> entries)
        {
            foreach (var entry in entries)
            {
                Crud.DeleteByColumns<EmployeePackageHourDto>(new Dictionary<string, object> { { "IdEmployees", idEmployees }, { "Name", entry.Key } });
                if (!Crud.Add(new EmployeePackageHourDto { IdEmployees = idEmployees, Name = entry.Key, Value = entry.Value }))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Minutes of the package counted in the period: approved real package hours justified by the employee
        /// (the manual total when set). option 0 all, 1 the positive days, 2 the negative days;
        /// includeManual adds the manual adjustments of the period.
        /// </summary>
        public int GetTotalHoursPackageFromEmployeeAndDate(Guid idEmployee, DateTime startDate, DateTime endDate, int option, bool includeManual)
        {
            var values = GetHourPackageResumeListDto(new List<Guid> { idEmployee }, startDate, endDate)
                .Where(x => x.Approved && x.JustificationByEmployee && x.IdTypeHourPackageReal == AppIdentifiers.idTypeHoursPackageRealPackageHours)
                .Select(x => x.Manual ? (int)x.TotalManual : (int)x.Total);

            if (option == 1)
            {
                values = values.Where(x => x > 0);
            }
            else if (option == 2)
            {
                values = values.Where(x => x < 0);
            }

            int total = values.Sum();
            if (includeManual)
            {
                total += GetHourPackageManualAdjustmentListDto(new List<Guid> { idEmployee }, startDate, endDate).Sum(x => x.Balance);
            }
            return total;
        }
    }
}
