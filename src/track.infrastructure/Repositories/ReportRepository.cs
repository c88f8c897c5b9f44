/*
 * Builds report rows from the CRUD service. The custom employee export loads each related table
 * once for the whole id list. It keys lookup tables by id through ById, then picks per employee in
 * memory the latest dated salary, contract, hour package and current career function, turning
 * lookups and dates into strings with Name and EncryptDate. The data change history filters the
 * change rows by approval and deletion and sorts them by creation time. The remaining report
 * queries throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using track.application.Dtos.Aggregates;
using track.application.Dtos.Helpers;
using track.application.Dtos.Reports;
using track.application.Helpers;
using track.application.Interfaces;
using track.application.Models;
using track.application.ReportViewModel;
using track.application.ViewModels;
using track.domain.Entities;
using track.domain.Helpers;
using track.resources.Resources.Localization;

namespace track.infrastructure.Repositories
{
    /// <summary>
    /// Queries behind the reports.
    /// </summary>
    public class ReportRepository : IReportRepository
    {
        private readonly ILogicContext _logic;

        public ReportRepository(ILogicContext logic)
        {
            _logic = logic;
        }

        /// <summary>
        /// One row per employee of the list, by number: personal data (the fields the view model decrypts are
        /// stored encrypted, dates as yyyy-MM-dd), department, academic degree, nationality, city, trainings,
        /// vacation days left this year, the last hour package balance in hours, the current salary, contract
        /// and career function (as category).
        /// </summary>
        public List<EmployeesCustomExportReportViewModel> GetEmployeesCustomExport(List<Guid> idEmployeesList)
        {
            var result = new List<EmployeesCustomExportReportViewModel>();
            // A null or empty list returns an empty result before any query runs.
            if (idEmployeesList == null || idEmployeesList.Count == 0)
                return result;

            var crud = _logic.CrudService;
            // The clock is read once, so every "up to now" test and the vacation year use the same
            // instant even if the export runs across midnight at year end.
            DateTime now = DateTime.Now;
            // Duplicate ids are removed, so each employee yields one row and the per-employee
            // queries repeat no id.
            var ids = idEmployeesList.Distinct().ToList();
            // Employees are sorted by Number, which fixes the row order; ids with no employee row
            // produce no row, and if none are found the result is empty.
            var employees = crud.GetByFilter<EmployeeDto>(CrudFilter.In("IdEmployees", ids)).OrderBy(x => x.Number).ToList();
            if (employees.Count == 0)
                return result;

            // Each lookup table is queried once with the distinct ids the employees use and keyed
            // by ById, which keeps the first row per id.
            var departments = ById(crud.GetByFilter<DepartmentDto>(CrudFilter.In("IdDepartment", employees.Select(x => x.IdDepartment).Distinct().ToList())), x => x.IdDepartment);
            var degrees = ById(crud.GetByFilter<AcademicDegreeDto>(CrudFilter.In("IdAcademicDegree", employees.Select(x => x.IdAcademicDegree).Distinct().ToList())), x => x.IdAcademicDegree);
            var nationalities = ById(crud.GetByFilter<NationalityDto>(CrudFilter.In("IdNationality", employees.Select(x => x.Nationality).Distinct().ToList())), x => x.IdNationality);
            var cities = ById(crud.GetByFilter<CityDto>(CrudFilter.In("IdCity", employees.Select(x => x.City).Distinct().ToList())), x => x.IdCity);

            var trainings = crud.GetByFilter<TrainingDto>(CrudFilter.In("IdEmployee", ids));
            // Only the current year's vacation resume counts.
            var vacationResumes = crud.GetByFilters<VacationResumeDto>(CrudFilter.In("IdEmployee", ids), CrudFilter.Equal("Year", now.Year));
            // Hour packages and salaries dated after now are left out; the latest remaining one
            // per employee is picked in the loop.
            var hourPackages = crud.GetByFilter<HourPackageDto>(CrudFilter.In("IdEmployee", ids)).Where(x => x.Date <= now).ToList();
            var salaries = crud.GetByFilter<EmployeeSalaryDto>(CrudFilter.In("IdEmployee", ids)).Where(x => x.Date <= now).ToList();
            // Contracts not yet started are left out, and the contract catalogue is queried only
            // when some remain, otherwise an empty dictionary stands in.
            var employeeContracts = crud.GetByFilter<EmployeeContractDto>(CrudFilter.In("IdEmployee", ids)).Where(x => x.StartDate <= now).ToList();
            var contracts = employeeContracts.Count == 0 ? new Dictionary<Guid, ContractDto>()
                : ById(crud.GetByFilter<ContractDto>(CrudFilter.In("IdContract", employeeContracts.Select(x => x.IdContract).Distinct().ToList())), x => x.IdContract);
            // A career function is current when it has started and either has no end (EndDate is
            // DateTime.MinValue) or ends now or later.
            var careerFunctions = crud.GetByFilter<EmployeeCareerFunctionDto>(CrudFilter.In("IdEmployee", ids))
                .Where(x => x.StartDate <= now && (x.EndDate == DateTime.MinValue || x.EndDate >= now)).ToList();
            var careerFunctionNames = careerFunctions.Count == 0 ? new Dictionary<Guid, CareerFunctionDto>()
                : ById(crud.GetByFilter<CareerFunctionDto>(CrudFilter.In("IdCareerFunction", careerFunctions.Select(x => x.IdCareerFunction).Distinct().ToList())), x => x.IdCareerFunction);

            foreach (var e in employees)
            {
                // With several resumes for the year, the first in the CRUD service's order is
                // used.
                var vacation = vacationResumes.FirstOrDefault(x => x.IdEmployee == e.IdEmployees);
                // Each pick sorts that employee's rows newest first and takes the top one, or null
                // when there are none.
                var hourPackage = hourPackages.Where(x => x.IdEmployee == e.IdEmployees).OrderByDescending(x => x.Date).FirstOrDefault();
                var salary = salaries.Where(x => x.IdEmployee == e.IdEmployees).OrderByDescending(x => x.Date).FirstOrDefault();
                var contract = employeeContracts.Where(x => x.IdEmployee == e.IdEmployees).OrderByDescending(x => x.StartDate).FirstOrDefault();
                var career = careerFunctions.Where(x => x.IdEmployee == e.IdEmployees).OrderByDescending(x => x.StartDate).FirstOrDefault();

                // Gender 0 reads as male and any other value as female. Vacations is Total plus
                // Older only when OlderApproved, minus Used: Total 22, Older 3 approved, Used 10
                // gives 15, or 12 when not approved. HoursPackage divides the balance by 60 and
                // rounds to two decimals: 135 gives 2.25, 100 gives 1.67. Missing lookups give
                // empty strings and a missing salary gives 0. Personal fields are read from their
                // decrypted properties and encrypted again with CryptorEngine.
                result.Add(new EmployeesCustomExportReportViewModel
                {
                    IdEmployee = e.IdEmployees,
                    Number = e.Number,
                    Name = e.Name ?? string.Empty,
                    Gender = e.Gender == 0 ? Resx.Male : Resx.Female,
                    MaritalStatus = e.MaritalStatus.ToString(),
                    DateBirth = EncryptDate(e.DateBirthDecrypt),
                    JoinDate = EncryptDate(e.JoinDateDecrypt),
                    ExitDate = EncryptDate(e.ExitDateDecrypt),
                    RhEmployeeNumber = e.RhEmployeeNumber ?? string.Empty,
                    Department = Name(departments, e.IdDepartment, x => x.Name),
                    IdentityTicket = CryptorEngine.Encrypt(e.IdentityTicketDecrypt),
                    IdentityTicketDate = EncryptDate(e.IdentityTicketDateDecrypt),
                    FiscalNumber = CryptorEngine.Encrypt(e.FiscalNumberDecrypt),
                    SocialSecurity = CryptorEngine.Encrypt(e.SocialSecurityDecrypt),
                    AcademicDegreeName = Name(degrees, e.IdAcademicDegree, x => x.Name),
                    NationalityName = Name(nationalities, e.Nationality, x => x.Name),
                    Address = CryptorEngine.Encrypt(e.AddressDecrypt),
                    PostalCode = CryptorEngine.Encrypt(e.PostalCodeDecrypt),
                    CityName = Name(cities, e.City, x => x.Name),
                    CompanyMobilePhone = CryptorEngine.Encrypt(e.CompanyMobilePhoneDecrypt),
                    CompanyEmail = CryptorEngine.Encrypt(e.CompanyEmailDecrypt),
                    Training = string.Join(", ", trainings.Where(x => x.IdEmployee == e.IdEmployees && !string.IsNullOrEmpty(x.Name)).Select(x => x.Name)),
                    Vacations = vacation == null ? 0 : vacation.Total + (vacation.OlderApproved ? vacation.Older : 0) - vacation.Used,
                    HoursPackage = hourPackage == null ? 0 : Math.Round(hourPackage.Balance / 60.0, 2),
                    Salary = salary?.Total ?? 0,
                    ContractName = contract == null ? string.Empty : Name(contracts, contract.IdContract, x => x.Name),
                    ContractDate = contract == null ? string.Empty : DateTimeHelper.DateTimeToStringOnlyDate(contract.StartDate),
                    Category = career == null ? string.Empty : Name(careerFunctionNames, career.IdCareerFunction, x => x.Name),
                });
            }
            // Rows come back in employee Number order.
            return result;
        }

        /// <summary>
        /// The employee data changes asked for: approved ones when approved is set, else the pending ones;
        /// deleted (rejected) ones are added when deleted is set and left out otherwise. By date, "DESC" newest first.
        /// </summary>
        public List<EmployeesDataChangedHistoricReportViewModel> GetEmployeesDataChanged(bool approved, bool deleted, string order)
        {
            // The whole table is read and filtered in memory. Rows without DeletedAt are kept when
            // Approved equals approved; deleted rows are all kept when deleted is true, whatever
            // their Approved, and all dropped otherwise. So approved false with deleted true gives
            // the pending rows plus every deleted one.
            var rows = _logic.CrudService.GetAll<EmployeeDataChangedDto>()
                .Where(x => x.DeletedAt == null ? x.Approved == approved : deleted);
            // Any order other than "DESC" in any case sorts oldest first by CreatedAt.
            rows = string.Equals(order, "DESC", StringComparison.OrdinalIgnoreCase)
                ? rows.OrderByDescending(x => x.CreatedAt)
                : rows.OrderBy(x => x.CreatedAt);

            // Each row carries only the employee id, field name, old value and new value.
            return rows.Select(x => new EmployeesDataChangedHistoricReportViewModel
            {
                IdEmployee = x.IdEmployees,
                NameField = x.Name,
                OldValue = x.OldValue,
                Value = x.Value
            }).ToList();
        }

        /// <summary>
        /// Rows sharing an id keep the first, so duplicates cannot make ToDictionary throw.
        /// </summary>
        private static Dictionary<Guid, T> ById<T>(IEnumerable<T> rows, Func<T, Guid> key)
            => rows.GroupBy(key).ToDictionary(g => g.Key, g => g.First());

        /// <summary>
        /// An unknown id or a null name gives an empty string.
        /// </summary>
        private static string Name<T>(Dictionary<Guid, T> rows, Guid id, Func<T, string> name)
            => rows.TryGetValue(id, out var row) ? name(row) ?? string.Empty : string.Empty;

        /// <summary>
        /// DateTime.MinValue stands for no date and gives an empty string; any other date is
        /// written as yyyy-MM-dd in the invariant culture and then encrypted.
        /// </summary>
        private static string EncryptDate(DateTime date)
            => date == DateTime.MinValue ? string.Empty : CryptorEngine.Encrypt(date.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture));

        /// <summary>
        /// This method and every public method after it throw NotSupportedException on any call;
        /// only the two methods above return data.
        /// </summary>
        public List<ReportAccessMovementsDto> GetReportAccessMovementsListDto(List<Guid> idEmployeesList, DateTime startDate, DateTime endDate)
            => throw new NotSupportedException("GetReportAccessMovementsListDto is not used by the program");

        public List<ReportAccessEmployeeMovementsDto> GetReportAccessEmployeeMovementsListDto(List<Guid> idEmployeesList, DateTime startDate, DateTime endDate)
            => throw new NotSupportedException("GetReportAccessEmployeeMovementsListDto is not used by the program");

        public List<ReportAccessVisitorsMovementsDto> GetReportAccessVisitorsMovementsListDto(List<Guid> idVisitorsList, DateTime startDate, DateTime endDate)
            => throw new NotSupportedException("GetReportAccessVisitorsMovementsListDto is not used by the program");

        public List<ReportAccessDeviceMovementsDto> GetReportAccessDeviceMovementsListDto(List<Guid> idDeviceList, DateTime startDate, DateTime endDate)
            => throw new NotSupportedException("GetReportAccessDeviceMovementsListDto is not used by the program");

        public List<ReportAccessDeviceHourDto> GetReportAccessDeviceHourListDto(List<Guid> idDeviceList, DateTime startDate, DateTime endDate, int filterOption)
            => throw new NotSupportedException("GetReportAccessDeviceHourListDto is not used by the program");

        public List<ReportAccessEmployeeMovementsDto> GetReportAccessEmployeeMovementsListDto(List<Guid> idEmployeesList, DateTime startDate, DateTime endDate, List<Guid> idDeviceList)
            => throw new NotSupportedException("GetReportAccessEmployeeMovementsListDto is not used by the program");

        public List<ReportAccessEvacuationDto> GetReportAccessEvacuationListDto(List<Guid> idEmployeesList, DateTime startDate, DateTime endDate, List<Guid> idDeviceList, bool includeVisitors = false)
            => throw new NotSupportedException("GetReportAccessEvacuationListDto is not used by the program");

        public List<DashboardCountPeopleDto> GetDashboardCountPeopleListDto(DateTime startDate, DateTime endDate, Guid? idDevices, List<Guid> idAccessZones)
            => throw new NotSupportedException("GetDashboardCountPeopleListDto is not used by the program");

        public List<ReportAccessZonesCapacityDto> GetReportAccessZonesCapacityListDto(List<Guid> idAccessZones, DateTime startDate, DateTime endDate)
            => throw new NotSupportedException("GetReportAccessZonesCapacityListDto is not used by the program");

        public List<ReportCountPeopleDto> GetReportCountPeopleListDto(List<Guid> listIdDevices, DateTime startDate, DateTime endDate, int type)
            => throw new NotSupportedException("GetReportCountPeopleListDto is not used by the program");

        public List<ReportCountPeopleDto> GetReportCountPeopleByDayListDto(List<Guid> listIdDevices, DateTime startDate, DateTime endDate, int type)
            => throw new NotSupportedException("GetReportCountPeopleByDayListDto is not used by the program");

        public List<EmployeeSalaryReportViewModel> GetEmployeeSalaryReportViewModelList(List<Guid> idEmployeesList, DateTime date)
            => throw new NotSupportedException("GetEmployeeSalaryReportViewModelList is not used by the program");

        public List<EmployeesContractsReportViewModel> GetEmployeesContractsReportViewModelList(List<Guid> idEmployeesList, DateTime date)
            => throw new NotSupportedException("GetEmployeesContractsReportViewModelList is not used by the program");

        public List<EmployeesSuperiorReportViewModel> GetEmployeesSuperiorReportViewModelList(List<Guid> idEmployeesList, bool hasSuperior)
            => throw new NotSupportedException("GetEmployeesSuperiorReportViewModelList is not used by the program");

        public List<EmployeesSubordinateReportViewModel> GetEmployeesSubordinateReportViewModelList(List<Guid> idEmployeesList)
            => throw new NotSupportedException("GetEmployeesSubordinateReportViewModelList is not used by the program");

        public List<RegisterEmployeesReportViewModel> GetRegisterEmployeesReport(List<Guid> idEmployeesList)
            => throw new NotSupportedException("GetRegisterEmployeesReport is not used by the program");

        public List<TrainingReportViewModel> GetTrainingAccumulatedByYear(List<Guid> idEmployeesList, int year)
            => throw new NotSupportedException("GetTrainingAccumulatedByYear is not used by the program");

        public List<ScaleReportViewModel> GetScaleReportViewModelList(List<Guid> idEmployeesList, DateTime startDate, DateTime endDate)
            => throw new NotSupportedException("GetScaleReportViewModelList is not used by the program");

        public List<ScheduleChangesReportViewModel> GetScheduleChangesReportViewModelList(List<Guid> idEmployeesList, DateTime startDate, DateTime endDate)
            => throw new NotSupportedException("GetScheduleChangesReportViewModelList is not used by the program");

        public List<TaskManagementMovementReportViewModel> GetTaskManagementMovementReportViewModelList(List<Guid> idEmployeesList, DateTime startDate, DateTime endDate)
            => throw new NotSupportedException("GetTaskManagementMovementReportViewModelList is not used by the program");

        public List<AccessScheduleConsultDto> GetAccessScheduleConsultListDto(int option)
            => throw new NotSupportedException("GetAccessScheduleConsultListDto is not used by the program");

        public StatisticDto GetStatisticListDtoByDate(DateTime date)
            => throw new NotSupportedException("GetStatisticListDtoByDate is not used by the program");

        public List<TotalDistinctEntriesByZonesViewModel> GetTotalDistinctEntriesByZones(DateTime startDate, DateTime endDate)
            => throw new NotSupportedException("GetTotalDistinctEntriesByZones is not used by the program");

        public List<TotalDistinctEntriesByDevicesViewModel> GetTotalDistinctEntriesByDevices(DateTime startDate, DateTime endDate)
            => throw new NotSupportedException("GetTotalDistinctEntriesByDevices is not used by the program");

        public List<EmployeeChangeHistory> GetEmployeeChangeHistoryDto(List<Guid> idEmployeesList, DateTime startDate, DateTime endDate)
            => throw new NotSupportedException("GetEmployeeChangeHistoryDto is not used by the program");

        public List<WarningDocumentEmployeeReportViewModel> GetWarningsDocumentsEmployeesByWarnings(List<Guid> idWarningsList, List<Guid> idEmployeesList, DateTime startDate, DateTime endDate)
            => throw new NotSupportedException("GetWarningsDocumentsEmployeesByWarnings is not used by the program");

        public List<TrackingRequestConsultViewModel> GetTrackingRequestConsultViewModelList(List<Guid> idEmployeesList, DateTime startDate, DateTime endDate, bool searchByOccurenceDate)
            => throw new NotSupportedException("GetTrackingRequestConsultViewModelList is not used by the program");
    }
}
