/*
 * Turns employee lists and date ranges into flat row lists, one per report, by reading lookups,
 * repositories and the generic CRUD service through the inherited pLogic context. Most methods
 * share the same opening: the start date is cut to midnight, the end date goes through
 * AppConstants.GetEndDay, and a null or empty employee list returns an empty result before any
 * query runs. Each method then batch-loads its data once for all employees and joins it in memory
 * through dictionaries or grouping. The methods share no state with each other, so they can be
 * called in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using track.application.Dtos.Aggregates;
using track.application.Helpers;
using track.application.Interfaces;
using track.application.ReportViewModel;
using track.domain;
using track.domain.Constants;
using track.domain.Entities;
using track.resources.Resources.Localization;
using ClosedXML.Excel;
using track.infrastructure.logging;
using track.application.Models;

namespace track.application.Reporting
{
    /// <summary>
    /// Report builder for employee data; each public method returns view-model rows ready for
    /// rendering or export and writes nothing back to storage.
    /// </summary>
    public class EmployeeReport : ReportBase
    {
        /// <summary>
        /// The context is handed to ReportBase, and every method here reaches repositories, lookup
        /// tables and parameters through the inherited pLogic.
        /// </summary>
        public EmployeeReport(ILogicContext logic) : base(logic) { }

        /// <summary>
        /// Builds one row per distinct schedule per employee, with its hour range, total expected
        /// break, expected work time and how many entries in the range use it.
        /// </summary>
        public List<EmployeesSchedulesReportViewModel> GetEmployeesSchedulesReport(List<EmployeeReportDto> employeeReportList, DateTime startDate, DateTime endDate)
        {
            // Normalising both bounds first means every batch query below uses the same range as
            // GetSchedulesDictionary.
            startDate = startDate.Date;
            endDate = AppConstants.GetEndDay(endDate);

            List<EmployeesSchedulesReportViewModel> reportSchedules = new List<EmployeesSchedulesReportViewModel>();
            // Returning before the batch loads avoids an In filter over an empty id list.
            if (employeeReportList == null || employeeReportList.Count == 0) return reportSchedules;

            // This one id list drives every batch query, so each table is read once for all
            // employees rather than once per employee.
            var employeeIds = employeeReportList.Select(x => x.IdEmployees).ToList();

            // Batch load all data needed upfront to avoid N+1 queries
            var employeeProfileSchedulesListDto = pLogic.ProfileRepository.GetEmployeeProfileSchedulesListDto(employeeIds, startDate, endDate);

            // Only approved schedule changes are loaded, so pending or rejected ones never shape
            // the report.
            var scheduleChangeDtoList = pLogic.CrudService.GetByFilters<ScheduleChangeDto>(
                new[]
                {
                    CrudFilter.In<Guid>("IdEmployee", employeeIds),
                    CrudFilter.Between("Date", startDate, endDate),
                    CrudFilter.Equal("Status", (int)SchedulesChangeStatusEnum.Approved)
                },
                new[] { CrudOrderBy.Ascending("IdEmployee"), CrudOrderBy.Ascending("Date") });

            // Change requests come from a dedicated repository call rather than the CRUD service,
            // but they cover the same ids and range.
            var scheduleChangeRequestDtoList = pLogic.ScheduleChangeRepository.GetScheduleChangeRequestListDto(employeeIds, startDate, endDate);

            var scaleDtoList = pLogic.CrudService.GetByFilters<ScaleDto>(
                new[]
                {
                    CrudFilter.In<Guid>("IdEmployees", employeeIds),
                    CrudFilter.Between("Date", startDate, endDate)
                },
                new[] { CrudOrderBy.Ascending("IdEmployees"), CrudOrderBy.Ascending("Date") });

            // Unlike the other loads, these records are filtered only by employee and not by date,
            // so the whole history for these ids is handed to GetSchedulesDictionary.
            var aiScheduleDtoList = pLogic.CrudService.GetByFilter<AiScheduleDto>(
                CrudFilter.In<Guid>("IdEmployee", employeeIds),
                new[] { CrudOrderBy.Ascending("IdEmployee"), CrudOrderBy.Ascending("Date") });

            // Process each employee using pre-loaded data
            foreach (var item in employeeReportList)
            {
                // The same pre-loaded lists are passed for every employee, and the null arguments
                // leave those sources unused. Entries with no value are dropped, and the rest are
                // grouped by schedule id, so each group is one output row.
                var schedulesDictionary = pLogic.Core.GetSchedulesDictionary(
                    item.IdEmployees, startDate, endDate, false,
                    employeeProfileSchedulesListDto,
                    null,
                    null,
                    scheduleChangeDtoList,
                    scaleDtoList,
                    null,
                    null,
                    scheduleChangeRequestDtoList,
                    null,
                    null,
                    aiScheduleDtoList
                ).Where(entry => entry.Value != null).Select(entry => entry.Value).GroupBy(schedule => schedule.IdSchedules);

                foreach (var this_schedule in schedulesDictionary)
                {
                    // The first entry stands in for the whole group, because all its entries share
                    // one schedule id and so are taken to share hours and breaks.
                    var ss = this_schedule.First();
                    // Formats entry and exit as "start-end"; when the employee has no schedule,
                    // the hours, expected work and name fall back to empty text or the localized
                    // WithoutSchedule label.
                    var schedule = ss.EmployeeHasSchedule ? (DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(ss.EntryHour, false) + "-" + DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(ss.ExitHour, false)) : string.Empty;
                    // Break time stays an empty string unless the schedule lists at least one
                    // break.
                    var breakExpected = string.Empty;
                    var workedExpected = ss.EmployeeHasSchedule ? DateTimeHelper.TimeSpanToHourFormat(ss.TsExpectedWorkHours) : string.Empty;
                    // Effective days is the group size: a schedule found on 5 entries and another
                    // on 2 give two rows, with "5" and "2".
                    var effectiveDays = this_schedule.Count().ToString();

                    if (ss.BreaksList != null && ss.BreaksList.Count > 0)
                    {
                        TimeSpan totalBreakDuration = TimeSpan.Zero;
                        // Durations are summed before formatting, so breaks of 0:30 and 0:15 show
                        // as a single 0:45 total rather than as separate values.
                        foreach (var break_expected in ss.BreaksList)
                        {
                            totalBreakDuration = totalBreakDuration + break_expected.TsDuration;
                        }
                        breakExpected = DateTimeHelper.TimeSpanToHourFormat(totalBreakDuration);
                    }

                    // Identity columns come from the caller's DTO, not from the schedule data, so
                    // the caller's department and number text is shown as given.
                    reportSchedules.Add(new EmployeesSchedulesReportViewModel
                    {
                        IdEmployee = item.IdEmployees,
                        Number = item.Number,
                        Name = item.Name,
                        Department = item.DepartmentName,
                        RhEmployeeNumber = item.RhEmployeeNumber,
                        ScheduleName = (ss.EmployeeHasSchedule) ? ss.Name : Resx.WithoutSchedule,
                        ScheduleHours = schedule,
                        ScheduleBreakHours = breakExpected,
                        ScheduleWorkHours = workedExpected,
                        ScheduleEfectiveDays = effectiveDays
                    });
                }
            }
            return reportSchedules;
        }

        /// <summary>
        /// Lists each movement of the given employees within the range, with type name, date,
        /// justification and device name.
        /// </summary>
        public List<EmployeeMovimentsReportViewModel> GetEmployeeMovimentsReport(List<EmployeeReportDto> employeeReportList, DateTime startDate, DateTime endDate)
        {
            startDate = startDate.Date;
            endDate = AppConstants.GetEndDay(endDate);

            List<EmployeeMovimentsReportViewModel> reportMoviments = new List<EmployeeMovimentsReportViewModel>();
            if (employeeReportList == null || employeeReportList.Count == 0) return reportMoviments;

            // ToDictionary throws if the same IdEmployees appears twice, so the caller's list is
            // expected to hold each employee once.
            var employeeLookup = employeeReportList.ToDictionary(e => e.IdEmployees, e => e);
            // One aggregate query fetches the movements of all requested employees, with their
            // type, device and employee records attached.
            var result = pLogic.MovementRepository.GetAggregateList(new MovementAggregateFilter { EmployeeIds = employeeReportList.Select(x => x.IdEmployees).ToList(), StartDate = startDate, EndDate = endDate });
            foreach (var item in result)
            {
                // Aggregates with no employee, or whose employee is not in the caller's list, are
                // skipped, so only requested employees appear in the output.
                if (item?.Employee != null && employeeLookup.TryGetValue(item.Employee.IdEmployees, out var employeeDto))
                {
                    // A missing movement type or device becomes an empty string rather than an
                    // exception, so rows still render when those links are absent.
                    var movementReport = new EmployeeMovimentsReportViewModel
                    {
                        IdEmployee = employeeDto.IdEmployees,
                        Number = employeeDto.Number,
                        Name = employeeDto.Name,
                        DepName = employeeDto.DepartmentName,
                        RhEmployeeNumber = employeeDto.RhEmployeeNumber,
                        MtName = item.MovimentType != null ? item.MovimentType.Name : string.Empty,
                        Date = item.Movement.Date,
                        Justification = item.Movement != null ? item.Movement.Justification : string.Empty,
                        DeviceName = item.Device != null ? item.Device.Name : string.Empty
                    };
                    reportMoviments.Add(movementReport);
                }
            }
            return reportMoviments;
        }

        /// <summary>
        /// Returns basic identity fields, including the ...Decrypt properties of the employee
        /// record, for the employees whose ids are in the list.
        /// </summary>
        public List<EmployeeReportViewModel> GetEmployeeReport(List<Guid> idEmployeeList)
        {
            if (idEmployeeList == null || idEmployeeList.Count == 0)
                return new List<EmployeeReportViewModel>();

            // The source is the in-memory EmployeeDetails.EmployeeList, so only employees already
            // held in that list can appear; any other id is simply left out.
            return pLogic.EmployeeDetails.EmployeeList
                .Where(x => idEmployeeList.Contains(x.IdEmployees))
                .ToList()
                .Select(x => new EmployeeReportViewModel
                {
                    IdEmployee = x.IdEmployees,
                    Number = x.Number,
                    Name = x.Name,
                    Department = x.DepartmentName,
                    RhEmployeeNumber = x.RhEmployeeNumber,
                    DateBirth = DateTimeHelper.DateTimeToStringOnlyDate(x.Employee.DateBirthDecrypt),
                    IdentityTicket = x.Employee.IdentityTicketDecrypt,
                    FiscalNumber = x.Employee.FiscalNumberDecrypt,
                    SocialSecurity = x.Employee.SocialSecurityDecrypt,
                    PersonalHousePhone = x.Employee.PersonalHousePhoneDecrypt,
                })
                .ToList();
        }

        /// <summary>
        /// Builds the full personal and company profile row for each requested employee, resolving
        /// nationality, country and city ids to names through the auxiliary tables.
        /// </summary>
        public List<EmployeesDetailReportViewModel> GetEmployeesDetailReport(List<Guid> idEmployeeList)
        {
            List<EmployeesDetailReportViewModel> report = new List<EmployeesDetailReportViewModel>();
            if (idEmployeeList == null || idEmployeeList.Count == 0) return report;

            // Filtering and materialising happen before the projection, so the lookups inside
            // Select run once per matched employee.
            return pLogic.EmployeeDetails.EmployeeList
                .Where(x => idEmployeeList.Contains(x.IdEmployees))
                .ToList()
                .Select(x => new EmployeesDetailReportViewModel
                {
                    IdEmployee = x.IdEmployees,
                    Number = x.Number,
                    Name = x.Name,
                    Department = x.DepartmentName,
                    RhEmployeeNumber = x.RhEmployeeNumber,
                    Enable = x.Employee.Enable,
                    Gender = x.Employee.Gender == 0 ? Resx.Male : Resx.Female,
                    DateBirth = x.Employee.DateBirthDecrypt,
                    Age = DomainLogicHelper.CalculateYearsToDate(x.Employee.DateBirthDecrypt, DateTime.Now),
                    NationalityName = pLogic.AuxiliarTables.Nationalities?.FirstOrDefault(y => y.IdNationality == x.Employee.Nationality)?.Name ?? string.Empty,
                    Address = x.Employee.AddressDecrypt,
                    PostalCode = x.Employee.PostalCodeDecrypt,
                    CityName = x.CityName,
                    CountryName = pLogic.AuxiliarTables.Countries?.FirstOrDefault(y => y.IdCountry == x.Employee.Country)?.Name ?? string.Empty,
                    PersonalHousePhone = x.Employee.PersonalHousePhoneDecrypt,
                    PersonalMobilePhone = x.Employee.PersonalMobilePhoneDecrypt,
                    PersonalEmail = x.Employee.PersonalEmailDecrypt,
                    FiscalNumber = x.Employee.FiscalNumberDecrypt,

                    IdentityTicket = x.Employee.IdentityTicketDecrypt,
                    IdentityTicketDate = x.Employee.IdentityTicketDateDecrypt,
                    IdentityTicketCityName = pLogic.AuxiliarTables.Cities?.FirstOrDefault(y => y.IdCity == x.Employee.IdentityTicketCity)?.Name ?? string.Empty,
                    PassportNumber = x.Employee.PassportNumberDecrypt,
                    PassportCountryName = pLogic.AuxiliarTables.Countries?.FirstOrDefault(y => y.IdCountry == x.Employee.PassportCountry)?.Name ?? string.Empty,

                    JoinDate = x.Employee.JoinDateDecrypt,
                    CompanyWorkYears = DomainLogicHelper.CalculateYearsToDate(x.Employee.JoinDateDecrypt, DateTime.Now),
                    CompanyEmail = x.Employee.CompanyEmailDecrypt,
                    CompanyPhone = x.Employee.CompanyPhoneDecrypt,
                    CompanyMobilePhone = x.Employee.CompanyMobilePhoneDecrypt,

                    Password = string.Empty,
                    RfidCard = string.Empty,
                    FingerPrint = string.Empty,

                    BloodType = x.Employee.BloodTypeDecrypt,
                    EmergencyName1 = x.Employee.EmergencyName1Decrypt,
                    EmergencyPhone1 = x.Employee.EmergencyPhone1Decrypt,
                    EmergencyName2 = x.Employee.EmergencyName2Decrypt,
                    EmergencyPhone2 = x.Employee.EmergencyPhone2Decrypt,
                    Notes = x.Employee.NotesDecrypt,
                })
                .ToList();
        }

        /// <summary>
        /// Loads the log of employee data changes and fills in a readable field label plus old and
        /// new value text for each entry.
        /// </summary>
        public List<EmployeesDataChangedHistoricReportViewModel> GetEmployeesDataChangedHistoricReport()
        {
            // The repository returns the full change log, sorted by the "DESC" argument; filtering
            // by user role happens afterwards in memory.
            var result = pLogic.ReportRepository.GetEmployeesDataChanged(true, true, "DESC");
            // Both null and empty results turn into an empty list, so the caller never gets null.
            if (result == null || !result.Any()) return new List<EmployeesDataChangedHistoricReportViewModel>();
            // Filter by employee if user has only data access
            if (pLogic.EmployeeDetails.Role.OnlyIsDataBool)
            {
                var idEmployee = pLogic.EmployeeDetails.Employee.IdEmployees;
                result = result.Where(x => x.IdEmployee == idEmployee).ToList();
            }
            // Batch fetch all lookup tables once instead of per-iteration
            var departments = pLogic.AuxiliarTables.Departments;
            var cities = pLogic.AuxiliarTables.Cities;
            var nationalities = pLogic.AuxiliarTables.Nationalities;
            var academicDegrees = pLogic.AuxiliarTables.AcademicDegrees;
            foreach (var item in result)
            {
                // Raw values are copied first, so any field not handled below, or any value that
                // fails to resolve, still shows its stored text.
                item.ValueText = item.Value;
                item.OldValueText = item.OldValue;
                item.NameType = string.Empty;
                // Field names are matched exactly and case-sensitively; a name not listed here
                // keeps an empty NameType but still appears in the report.
                switch (item.NameField)
                {
                    case "idDepartment":
                        item.NameType = Resx.Department;
                        // Lookup fields store ids as text: a parsable Guid with a matching row
                        // shows that row's name, a Guid with no match keeps the raw value, and
                        // non-Guid text is left unchanged.
                        if (Guid.TryParse(item.Value, out Guid idDepNew))
                            item.ValueText = departments.FirstOrDefault(x => x.IdDepartment == idDepNew)?.Name ?? item.Value;
                        if (Guid.TryParse(item.OldValue, out Guid idDepOld))
                            item.OldValueText = departments.FirstOrDefault(x => x.IdDepartment == idDepOld)?.Name ?? item.OldValue;
                        break;
                    case "dateBirth":
                        item.NameType = Resx.Birthdate;
                        break;
                    case "gender":
                        item.NameType = Resx.Gender;
                        break;
                    case "maritalStatus":
                        item.NameType = Resx.MaritalStatus;
                        break;
                    case "identityTicket":
                        item.NameType = Resx.IdentityTicket;
                        break;
                    case "identityTicketDate":
                        item.NameType = Resx.DateOfIssue;
                        break;
                    // The issuing city and the home city (the "city" case) both resolve against
                    // the same cities table.
                    case "identityTicketCity":
                        item.NameType = Resx.LocalEmission;
                        if (Guid.TryParse(item.Value, out Guid idCityNew))
                            item.ValueText = cities.FirstOrDefault(x => x.IdCity == idCityNew)?.Name ?? item.Value;
                        if (Guid.TryParse(item.OldValue, out Guid idCityOld))
                            item.OldValueText = cities.FirstOrDefault(x => x.IdCity == idCityOld)?.Name ?? item.OldValue;
                        break;
                    case "fiscalNumber":
                        item.NameType = Resx.FiscalNumber;
                        break;
                    case "socialSecurity":
                        item.NameType = Resx.SocialSecurity;
                        break;
                    case "passportNumber":
                        item.NameType = Resx.Passport;
                        break;
                    case "dependenceNumber":
                        item.NameType = Resx.DependenceNumber;
                        break;
                    case "numberOfChilds":
                        item.NameType = Resx.NumberOfChildren;
                        break;
                    case "nationality":
                        item.NameType = Resx.Nationality;
                        if (Guid.TryParse(item.Value, out Guid idNatNew))
                            item.ValueText = nationalities.FirstOrDefault(x => x.IdNationality == idNatNew)?.Name ?? item.Value;
                        if (Guid.TryParse(item.OldValue, out Guid idNatOld))
                            item.OldValueText = nationalities.FirstOrDefault(x => x.IdNationality == idNatOld)?.Name ?? item.OldValue;
                        break;
                    case "idAcademicDegree":
                        item.NameType = Resx.LiteraryAbilities;
                        if (Guid.TryParse(item.Value, out Guid idDegreeNew))
                            item.ValueText = academicDegrees.FirstOrDefault(x => x.IdAcademicDegree == idDegreeNew)?.Name ?? item.Value;
                        if (Guid.TryParse(item.OldValue, out Guid idDegreeOld))
                            item.OldValueText = academicDegrees.FirstOrDefault(x => x.IdAcademicDegree == idDegreeOld)?.Name ?? item.OldValue;
                        break;
                    case "nib":
                        item.NameType = Resx.NIB;
                        break;
                    // The numbered variants reuse one localized label with a suffix, so "nib3"
                    // becomes the NIB text followed by " 3".
                    case "nib2":
                        item.NameType = Resx.NIB + " 2";
                        break;
                    case "nib3":
                        item.NameType = Resx.NIB + " 3";
                        break;
                    case "nib4":
                        item.NameType = Resx.NIB + " 4";
                        break;
                    case "address":
                        item.NameType = Resx.Address;
                        break;
                    case "postalCode":
                        item.NameType = Resx.PostalCode;
                        break;
                    case "city":
                        item.NameType = Resx.City;
                        if (Guid.TryParse(item.Value, out Guid idCityValueNew))
                            item.ValueText = cities.FirstOrDefault(x => x.IdCity == idCityValueNew)?.Name ?? item.Value;
                        if (Guid.TryParse(item.OldValue, out Guid idCityValueOld))
                            item.OldValueText = cities.FirstOrDefault(x => x.IdCity == idCityValueOld)?.Name ?? item.OldValue;
                        break;
                    case "personalHousePhone":
                        item.NameType = Resx.PersonalPhone;
                        break;
                    case "personalMobilePhone":
                        item.NameType = Resx.PersonalMobilePhone;
                        break;
                    case "personalEmail":
                        item.NameType = Resx.PersonalEmail;
                        break;
                    // Emergency contacts follow the same pattern, with a localized label plus a "
                    // 1" or " 2" suffix to tell the two contacts apart.
                    case "emergencyName1":
                        item.NameType = Resx.EmergencyContactName + " 1";
                        break;
                    case "emergencyPhone1":
                        item.NameType = Resx.EmergencyContactNumber + " 1";
                        break;
                    case "emergencyName2":
                        item.NameType = Resx.EmergencyContactName + " 2";
                        break;
                    case "emergencyPhone2":
                        item.NameType = Resx.EmergencyContactNumber + " 2";
                        break;
                }
            }
            // The entries that come back are the same objects the repository returned, now updated
            // in place.
            return result;
        }

        /// <summary>
        /// Lists the work-resume days in the range for the given employees, with each day's closed
        /// flag and the employee's department name.
        /// </summary>
        public List<EmployeesDaysClosedReportViewModel> GetEmployeesDaysClosedReport(List<Guid> idEmployeeList, DateTime startDate, DateTime endDate, bool onlyValidatedDays)
        {
            startDate = startDate.Date;
            endDate = AppConstants.GetEndDay(endDate);

            List<EmployeesDaysClosedReportViewModel> result = new List<EmployeesDaysClosedReportViewModel>();
            if (idEmployeeList == null || idEmployeeList.Count == 0) return result;

            // Only onlyValidatedDays comes from the caller; the other boolean flags are fixed for
            // this report and passed straight to the repository.
            var workResumeAggregateList = pLogic.WorkResumeRepository.GetWorkResumeAggregate(idEmployeeList, startDate, endDate, false, false, false, false, false, onlyValidatedDays, true);
            if (workResumeAggregateList.Count == 0) return result;

            // Department name is read straight from each aggregate's Department, so each row shows
            // the department attached to that aggregate.
            return workResumeAggregateList
                .Select(x => new EmployeesDaysClosedReportViewModel
                {
                    IdEmployee = x.Employee.IdEmployees,
                    Number = x.Employee.Number,
                    Name = x.Employee.Name,
                    Department = x.Department.Name,
                    RhEmployeeNumber = x.Employee.RhEmployeeNumber,
                    Closed = x.WorkResume.Closed,
                    Date = x.WorkResume.Date,
                })
                .ToList();
        }

        /// <summary>
        /// Returns every employee in EmployeeDetails.EmployeeList whose birth month matches the
        /// month of date; the day and year of date play no part.
        /// </summary>
        public List<BirthdaysReportViewModel> GetBirthdaysReport(DateTime date)
        {
            // Each birth date is read once into the anonymous object, so the filter and the
            // projection both use that one value. Example: date in March 2024 matches birth dates
            // of 12 March 1980 and 30 March 1995.
            return pLogic.EmployeeDetails.EmployeeList
                .Select(e => new { EmployeeInfo = e, DateBirth = e.Employee.DateBirthDecrypt })
                .Where(e => e.DateBirth.Month == date.Month)
                .ToList()
                .Select(x => new BirthdaysReportViewModel
                {
                    IdEmployee = x.EmployeeInfo.IdEmployees,
                    Number = x.EmployeeInfo.Number,
                    Name = x.EmployeeInfo.Name,
                    DepName = x.EmployeeInfo.DepartmentName,
                    RhEmployeeNumber = x.EmployeeInfo.RhEmployeeNumber,
                    DateBirth = x.DateBirth,
                })
                .ToList();
        }

        /// <summary>
        /// Lists the career function each requested employee holds on the given date, giving one
        /// row per matching career-function record.
        /// </summary>
        public List<CareerFunctionReportViewModel> GetCareerFunctionReport(List<EmployeeReportDto> employeeReportList, DateTime date)
        {
            List<CareerFunctionReportViewModel> result = new List<CareerFunctionReportViewModel>();
            if (employeeReportList == null || employeeReportList.Count == 0) return result;

            // The interval check is inclusive at both ends, so a function ending on date still
            // counts; an employee with two overlapping functions gets two rows.
            var careerFunctionList = pLogic.EmployeeRepository.GetEmployeeCareerFunctionListDto(employeeReportList.Select(x => x.IdEmployees).ToList()).Where(x => x.StartDate <= date && x.EndDate >= date);

            // Pre-build lookups to avoid N×M linear searches
            var careerFunctionsById = (pLogic.AuxiliarTables.CareerFunctions ?? new List<CareerFunctionDto>())
                .ToDictionary(cf => cf.IdCareerFunction, cf => cf);

            var employeeById = employeeReportList.ToDictionary(e => e.IdEmployees, e => e);

            foreach (var item in careerFunctionList)
            {
                // Records for ids outside the caller's list are skipped.
                if (employeeById.TryGetValue(item.IdEmployee, out var employee))
                {
                    // The TryGetValue result is ignored on purpose: a miss leaves careerFunction
                    // null, and the ?? below turns that into an empty string.
                    careerFunctionsById.TryGetValue(item.IdCareerFunction, out var careerFunction);
                    result.Add(new CareerFunctionReportViewModel
                    {
                        IdEmployee = employee.IdEmployees,
                        Number = employee.Number,
                        Name = employee.Name,
                        DepName = employee.DepartmentName,
                        RhEmployeeNumber = employee.RhEmployeeNumber,
                        CareerFunction = careerFunction?.Name ?? string.Empty,
                        StartDate = item.StartDate,
                        EndDate = item.EndDate,
                    });
                }
            }
            return result;
        }

        /// <summary>
        /// Counts meal credits and discounts per employee from their work resumes, and builds a
        /// detail row for each discounted day.
        /// </summary>
        public MealAllowanceReportViewModel GetMealAllowanceReport(List<Guid> idEmployeeList, DateTime startDate, DateTime endDate)
        {
            startDate = startDate.Date;
            endDate = AppConstants.GetEndDay(endDate);

            // Both lists are created up front, so every early return still hands back empty,
            // non-null collections.
            MealAllowanceReportViewModel result = new MealAllowanceReportViewModel
            {
                Employees = new List<MealAllowanceEmployeesReportViewModel>(),
                Rows = new List<MealAllowanceRowsReportViewModel>()
            };

            if (idEmployeeList == null || idEmployeeList.Count == 0) return result;

            // One query loads all work resumes for the employees in the range, ordered by employee
            // and date.
            var workResumeList = pLogic.CrudService.GetByFilters<WorkResumeDto>(
                new[]
                {
                    CrudFilter.In<Guid>("IdEmployee", idEmployeeList),
                    CrudFilter.Between("Date", startDate, endDate)
                },
                new[] { CrudOrderBy.Ascending("IdEmployee"), CrudOrderBy.Ascending("Date") });

            if (workResumeList == null || workResumeList.Count == 0) return result;

            // Pre-build dictionaries instead of linear searches per iteration
            var employeesById = pLogic.EmployeeDetails.EmployeeList
                .Where(e => idEmployeeList.Contains(e.IdEmployees))
                .ToDictionary(e => e.IdEmployees, e => e);

            // The schedules lookup is only used to print the hour range on discount rows.
            var schedulesById = (pLogic.AuxiliarTables.Schedules ?? new List<ScheduleDto>())
                .ToDictionary(s => s.IdSchedules, s => s);

            // This parameter decides whether extra hours are added to the effective time shown on
            // each discount row.
            bool fullEffectiveHours = pLogic.Parameters.ParametersDto.FullEffectiveHours;

            // Accumulate counters per employee without O(n²) linear searches
            Dictionary<Guid, (int discounts, int credits)> counters = new Dictionary<Guid, (int discounts, int credits)>();
            // Tracks which employees already have a summary row, so each employee gets exactly
            // one, in the order they first appear.
            HashSet<Guid> addedEmployeeIds = new HashSet<Guid>();

            // Ordering again in memory keeps the running discount count in date order for each
            // employee, whatever order the query returned.
            foreach (var item in workResumeList.OrderBy(w => w.IdEmployee).ThenBy(w => w.Date))
            {
                var idEmployee = item.IdEmployee;
                if (!employeesById.TryGetValue(idEmployee, out var itemEmployee)) continue;

                // The summary row starts at zero; its totals are filled in only after the loop,
                // once every resume has been counted.
                if (!addedEmployeeIds.Contains(idEmployee))
                {
                    result.Employees.Add(new MealAllowanceEmployeesReportViewModel
                    {
                        IdEmployee = idEmployee,
                        Number = itemEmployee.Number,
                        Name = itemEmployee.Name,
                        DepName = itemEmployee.DepartmentName,
                        RhEmployeeNumber = itemEmployee.RhEmployeeNumber,
                        TotalDiscounts = 0,
                        TotalCredit = 0,
                    });
                    counters[idEmployee] = (0, 0);
                    addedEmployeeIds.Add(idEmployee);
                }

                var counter = counters[idEmployee];

                // Meal 1 counts as a credit and adds no detail row; any other value counts as a
                // discount and adds a row.
                if (item.Meal == 1) // Credit
                {
                    counter.credits++;
                    // Writing the copy back is what makes the increment persist.
                    counters[idEmployee] = counter;
                }
                else // Discount
                {
                    counter.discounts++;

                    var schedule = string.Empty;
                    // The schedule text stays empty when the schedule id is unknown or equals
                    // AppIdentifiers.idSchedules.
                    if (schedulesById.TryGetValue(item.IdSchedule, out var scheduleDto) &&
                        scheduleDto.IdSchedules != AppIdentifiers.idSchedules)
                    {
                        schedule = "[" + DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(scheduleDto.EntryHour, false) + "-" + DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(scheduleDto.ExitHour, false) + "]";
                    }

                    var efective = item.EfectiveWorkHoursTimeSpan;
                    // Example: effective 7:00 with extra 1:00 shows 8:00 when FullEffectiveHours
                    // is false and 7:00 when it is true.
                    if (!fullEffectiveHours) efective += item.ExtraHoursTimeSpan;
                    var efectiveStr = DateTimeHelper.TimeSpanToHourFormat(efective);

                    // Mark times equal to the minimum date are treated as unset and print as
                    // empty, so only recorded marks show on the row.
                    var minDate = AppConstants.GetMinimunDate();
                    var m1 = item.M1 == minDate ? string.Empty : DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(item.M1, false);
                    var m2 = item.M2 == minDate ? string.Empty : DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(item.M2, false);
                    var m3 = item.M3 == minDate ? string.Empty : DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(item.M3, false);
                    var m4 = item.M4 == minDate ? string.Empty : DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(item.M4, false);

                    // Discounts holds the running count: for one employee with resumes Meal 0, 1,
                    // 0, the rows read "1" and "2", and the summary ends with 2 discounts and 1
                    // credit.
                    result.Rows.Add(new MealAllowanceRowsReportViewModel
                    {
                        IdEmployee = idEmployee,
                        Date = item.Date,
                        M1 = m1,
                        M2 = m2,
                        M3 = m3,
                        M4 = m4,
                        Schedule = schedule,
                        Effective = efectiveStr,
                        Discounts = counter.discounts.ToString()
                    });

                    counters[idEmployee] = counter;
                }
            }

            // Batch update employee row counters using O(1) dictionary lookups
            foreach (var row in result.Employees)
            {
                if (counters.TryGetValue(row.IdEmployee, out var c))
                {
                    row.TotalDiscounts = c.discounts;
                    row.TotalCredit = c.credits;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the repository's custom export rows, adding Age and YearsService computed in
        /// memory.
        /// </summary>
        public List<EmployeesCustomExportReportViewModel> GetEmployeesCustomExportReport(List<Guid> idEmployeeList)
        {
            List<EmployeesCustomExportReportViewModel> report = new List<EmployeesCustomExportReportViewModel>();
            if (idEmployeeList == null || idEmployeeList.Count == 0) return report;
            // Copying into a fresh list means the caller never gets null, even when the input list
            // is empty.
            report.AddRange(pLogic.ReportRepository.GetEmployeesCustomExport(idEmployeeList));
            foreach (var item in report)
            {
                try
                {
                    // Age is computed only when the raw DateBirth text is not blank; otherwise it
                    // keeps the value the repository gave it.
                    if (!string.IsNullOrWhiteSpace(item.DateBirth))
                    {
                        DateTime birthDate = item.DateBirthDecrypt;
                        item.Age = DomainLogicHelper.CalculateYearsToDate(birthDate, DateTime.Now);
                    }
                    if (!string.IsNullOrWhiteSpace(item.JoinDate))
                    {
                        DateTime joinDate = item.JoinDateDecrypt;
                        // Service years run up to the exit date when one is recorded, otherwise up
                        // to now. Example: joined 2010-06-01 and left 2020-05-31 gives the years
                        // counted by CalculateYearsToDate between those two dates.
                        DateTime anchor = !string.IsNullOrWhiteSpace(item.ExitDate) ? item.ExitDateDecrypt : DateTime.Now;
                        item.YearsService = DomainLogicHelper.CalculateYearsToDate(joinDate, anchor);
                    }
                }
                catch
                {
                    // Any exception in either calculation resets both values, so a failed service
                    // calculation also clears an Age that was already set.
                    item.Age = 0;
                    item.YearsService = 0;
                }
            }
            return report;
        }
    }
}
