/*
 * Serves employee details, contingent balances, automatic in/out records and the removal of
 * calculated results. Every query goes through the logic context's CRUD service, and joins and
 * most filters run in memory on the returned lists. The three delete methods share one pattern:
 * fetch the period's rows, build the set of closed (employee, day) pairs from WorkResume, and
 * delete only rows whose day is not in that set. None of the three depends on another's result.
 * Several lookups go through the private Employees list, which loads every employee and drops the
 * deleted ones on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using track.application.Dtos.Aggregates;
using track.application.Dtos.Helpers;
using track.application.Helpers;
using track.application.Interfaces;
using track.application.Models;
using track.application.ViewModels;
using track.domain.Entities;

namespace track.infrastructure.Repositories
{
    /// <summary>
    /// Employee queries over the CRUD service; joins and filters are done in memory.
    /// </summary>
    public class EmployeeRepository : IEmployeeRepository
    {
        private readonly ILogicContext _logic;

        public EmployeeRepository(ILogicContext logic)
        {
            _logic = logic;
        }

        /// <summary>
        /// Shorthand for the context's CRUD service. It is read again on every use instead of being
        /// kept from construction.
        /// </summary>
        private ICrudService Crud => _logic.CrudService;

        // Employees that are not deleted
        private List<EmployeeDto> Employees() => Crud.GetAll<EmployeeDto>().Where(x => !x.Deleted).ToList();

        // The closed days of the period (employee, day): a recalculation leaves them as they are
        private HashSet<(Guid, DateTime)> ClosedDays(List<Guid> employeeIds, DateTime startDate, DateTime endDate) =>
            Crud.GetByFilters<WorkResumeDto>(CrudFilter.In("IdEmployee", employeeIds), CrudFilter.Between("Date", startDate.Date, endDate))
                .Where(x => x.Closed).Select(x => (x.IdEmployee, x.Date.Date)).ToHashSet();

        /// <summary>
        /// Removes the faults the calculation wrote (system reasons) whose day is in the period and not closed.
        /// </summary>
        public bool DeleteSystemFaults(List<Guid> employeeIds, DateTime startDate, DateTime endDate)
        {
            // The bounds go to a Between filter on StartDate exactly as given, so a fault belongs
            // to the day it starts on. ClosedDays below truncates the start to midnight, but this
            // query keeps the time of startDate.
            var absences = Crud.GetByFilters<AbsenceDto>(
                CrudFilter.In("IdEmployees", employeeIds),
                CrudFilter.Between("StartDate", startDate, endDate));

            // A fault is kept when its employee and start day form a closed pair; e.g. a fault of
            // employee E starting at 10:30 on a closed day D matches (E, D), because both sides
            // use only the date part.
            var closed = ClosedDays(employeeIds, startDate, endDate);
            // Only absences whose reason IsSystemFault reports as true are candidates; every other
            // absence stays, whatever its day.
            foreach (var absence in absences.Where(x => x.Reason.IsSystemFault() && !closed.Contains((x.IdEmployees, x.StartDate.Date))))
            {
                // Each fault is deleted by its own key, with one service call per row.
                Crud.Delete<AbsenceDto>(absence.IdAbsences);
            }
            // Returns true once the loop ends, also when nothing was deleted; an exception from
            // the service propagates instead of turning into false.
            return true;
        }

        /// <summary>
        /// Removes the extra hours of the period but closed days (the table has no key: rows go by employee and date).
        /// </summary>
        public bool DeleteExtraHours(List<Guid> employeeIds, DateTime startDate, DateTime endDate)
        {
            var rows = Crud.GetByFilters<ExtraHourDto>(
                CrudFilter.In("IdEmployees", employeeIds),
                CrudFilter.Between("Date", startDate, endDate));

            var closed = ClosedDays(employeeIds, startDate, endDate);
            // Rows are reduced to distinct (employee, date) pairs because a delete by these
            // columns removes every row that has them; e.g. three rows of employee E at the same
            // timestamp lead to a single delete call. The closed check uses only the date part,
            // but the pair keeps the full timestamp.
            foreach (var row in rows.Where(x => !closed.Contains((x.IdEmployees, x.Date.Date))).Select(x => new { x.IdEmployees, x.Date }).Distinct())
            {
                // Date is passed with the time part as it was read, so rows of the same day with
                // another time need their own pair.
                Crud.DeleteByColumns<ExtraHourDto>(new Dictionary<string, object> { { "IdEmployees", row.IdEmployees }, { "Date", row.Date } });
            }
            return true;
        }

        /// <summary>
        /// Removes the exceptions of the period but closed days (the table has no key: rows go by employee and date).
        /// </summary>
        public bool DeleteExceptions(List<Guid> employeeIds, DateTime startDate, DateTime endDate)
        {
            // This table's employee column is IdEmployee (singular), unlike IdEmployees on extra
            // hours; each filter and delete must use its own table's column name.
            var rows = Crud.GetByFilters<ExceptionDto>(
                CrudFilter.In("IdEmployee", employeeIds),
                CrudFilter.Between("Date", startDate, endDate));

            var closed = ClosedDays(employeeIds, startDate, endDate);
            // As with extra hours, distinct (employee, timestamp) pairs mean one delete call
            // covers every duplicate row of that pair.
            foreach (var row in rows.Where(x => !closed.Contains((x.IdEmployee, x.Date.Date))).Select(x => new { x.IdEmployee, x.Date }).Distinct())
            {
                Crud.DeleteByColumns<ExceptionDto>(new Dictionary<string, object> { { "IdEmployee", row.IdEmployee }, { "Date", row.Date } });
            }
            return true;
        }

        /// <summary>
        /// The employee with its department, user and role; Employee is null when the employee does not exist or is deleted.
        /// </summary>
        public EmployeeDetailsDto GetEmployeeDetailsDto(Guid idEmployees)
        {
            // Starts with an empty details object, so a missing or deleted employee still gives a
            // non-null result; callers test its Employee property for null.
            var details = new EmployeeDetailsDto();
            // A lookup by column can return several rows; the first row not marked deleted is
            // taken, so an employee with only deleted rows counts as absent.
            var employee = Crud.GetByColumn<EmployeeDto>(idEmployees, "IdEmployees").FirstOrDefault(x => !x.Deleted);
            if (employee == null)
            {
                return details;
            }

            details.Employee = employee;
            // The department is fetched by key and stored as the service returns it.
            details.Department = Crud.Get<DepartmentDto>(employee.IdDepartment);
            // Only the first user linked to the employee is used, and Role is left unset when the
            // employee has no user.
            details.User = Crud.GetByColumn<UserDto>(idEmployees, "IdEmployees").FirstOrDefault();
            if (details.User != null)
            {
                var userRole = Crud.GetByColumn<UserRoleDto>(details.User.IdUsers, "IdUsers").FirstOrDefault();
                // A user without a role link gets a null Role; a user with several role links gets
                // the first one's role.
                details.Role = userRole == null ? null : Crud.Get<RoleDto>(userRole.IdRoles);
            }
            return details;
        }

        public List<EmployeeContractDto> GetEmployeeContractListDto(List<Guid> idEmployeesList) =>
            throw new NotSupportedException("GetEmployeeContractListDto is not used by the program");

        /// <summary>
        /// Sorted by employee and then by start date, so each employee's contingents are contiguous
        /// and in time order.
        /// </summary>
        public List<EmployeeContingentDto> GetEmployeeContingentListDto(List<Guid> idEmployeesList) =>
            Crud.GetByFilter<EmployeeContingentDto>(CrudFilter.In("IdEmployees", idEmployeesList), CrudOrderBy.Ascending("IdEmployees"), CrudOrderBy.Ascending("StartDate"));

        /// <summary>
        /// The values of one contingent, earliest start first.
        /// </summary>
        public List<EmployeeContingentValueDto> GetEmployeeContingentDtoByEmployeesContingent(Guid idEmployeesContingent) =>
            Crud.GetByColumn<EmployeeContingentValueDto>(idEmployeesContingent, "IdEmployeesContingent", CrudOrderBy.Ascending("StartDate"));

        public List<EmployeeContingentValueDto> GetEmployeeContingentValueListDto(List<Guid> idEmployeesList) =>
            throw new NotSupportedException("GetEmployeeContingentValueListDto is not used by the program");

        public List<EmployeeContingentValueDto> GetEmployeeContingentValueListDto(Guid idEmployeesContingent) =>
            throw new NotSupportedException("GetEmployeeContingentValueListDto is not used by the program");

        /// <summary>
        /// The contingent values of the employee whose period holds the date, with the kind (days or hours) of their contingent.
        /// </summary>
        public List<EmployeeContingentValueViewModel> GetEmployeeContingentValuesByDate(Guid idEmployees, DateTime date)
        {
            // Keyed by IdEmployeesContingent for the join below; ToDictionary would throw if two
            // rows shared that key.
            var contingents = Crud.GetByColumn<EmployeeContingentDto>(idEmployees, "IdEmployees").ToDictionary(x => x.IdEmployeesContingent);
            // Values are read for the employee in start order, and the result keeps that order.
            var values = Crud.GetByColumn<EmployeeContingentValueDto>(idEmployees, "IdEmployees", CrudOrderBy.Ascending("StartDate"));

            var result = new List<EmployeeContingentValueViewModel>();
            // Both ends compare only the date part and are inclusive; e.g. a value running from
            // day 1 to day 10 holds any hour of day 10.
            foreach (var value in values.Where(x => x.StartDate.Date <= date.Date && date.Date <= x.EndDate.Date))
            {
                // A value whose contingent row is missing has no kind, so it is left out.
                if (!contingents.TryGetValue(value.IdEmployeesContingent, out var contingent))
                {
                    continue;
                }

                // DaysOrHours equal to 1 selects the day figures; any other value selects the hour
                // figures.
                bool days = contingent.DaysOrHours == 1;
                // Balance and BalanceUsed hold the chosen figures as text, while the raw day and
                // hour figures are copied too, so both views stay available.
                result.Add(new EmployeeContingentValueViewModel
                {
                    IdEmployeesContingentValues = value.IdEmployeesContingentValues,
                    IdEmployeesContingent = value.IdEmployeesContingent,
                    IdEmployees = value.IdEmployees,
                    IdContingent = value.IdContingent,
                    StartDate = value.StartDate,
                    EndDate = value.EndDate,
                    BalanceDays = value.BalanceDays,
                    BalanceHours = value.BalanceHours,
                    UsedDays = value.UsedDays,
                    UsedHours = value.UsedHours,
                    DaysOrHours = contingent.DaysOrHours,
                    Balance = (days ? value.BalanceDays : value.BalanceHours).ToString(),
                    BalanceUsed = (days ? value.UsedDays : value.UsedHours).ToString()
                });
            }
            return result;
        }

        /// <summary>
        /// A plain In filter with no ordering, so rows come in the order the store returns them.
        /// </summary>
        public List<EmployeeCostCenterDto> GetEmployeeCostCenterListDto(List<Guid> idEmployeesList) =>
            Crud.GetByFilter<EmployeeCostCenterDto>(CrudFilter.In("IdEmployees", idEmployeesList));

        /// <summary>
        /// Automatic ins and outs with days still to run (last run before today and before the end date)
        /// of enabled employees; an empty list means every employee.
        /// </summary>
        public List<EmployeeAutomaticInOutDto> GetEmployeeAutomaticInOutListDtoToProcess(List<Guid> idEmployeesList)
        {
            // A null or empty list loads every record; otherwise records are filtered by their
            // IdEmployee column.
            var records = idEmployeesList == null || idEmployeesList.Count == 0
                ? Crud.GetAll<EmployeeAutomaticInOutDto>().ToList()
                : Crud.GetByFilter<EmployeeAutomaticInOutDto>(CrudFilter.In("IdEmployee", idEmployeesList));

            // Only employees that are enabled and not deleted qualify, so records of unknown
            // employees drop out too.
            var enabled = Employees().Where(x => x.Enable).Select(x => x.IdEmployees).ToHashSet();
            // A record is due when it has begun, has not run today, and its last run is before its
            // end day; e.g. a LastRun on day 5 with an EndDate on day 5 excludes it, while a
            // LastRun on day 4 keeps it. DateTime.Now is read again for each row.
            return records
                .Where(x => enabled.Contains(x.IdEmployee)
                            && x.BeginDate <= DateTime.Now
                            && x.LastRun.Date < DateTime.Now.Date
                            && x.LastRun.Date < x.EndDate.Date)
                .OrderBy(x => x.IdEmployee)
                .ToList();
        }

        public List<EmployeeWorkCityDto> GetEmployeeWorkCityListDto(List<Guid> idEmployeesList) =>
            throw new NotSupportedException("GetEmployeeWorkCityListDto is not used by the program");

        public List<EmployeeSuperiorDto> GetEmployeeSuperiorListDto(List<Guid> idEmployeesList) =>
            throw new NotSupportedException("GetEmployeeSuperiorListDto is not used by the program");

        public List<EmployeeDocumentTypeDto> GetEmployeeDocumentTypeListDto(List<Guid> idEmployeesList) =>
            throw new NotSupportedException("GetEmployeeDocumentTypeListDto is not used by the program");

        public List<EmployeeSalaryDto> GetEmployeeSalaryListDto(List<Guid> idEmployeesList) =>
            throw new NotSupportedException("GetEmployeeSalaryListDto is not used by the program");

        public List<DocumentDto> GetDocumentListDto(List<Guid> idEmployeesList, bool allDocuments, Guid idEmployee) =>
            throw new NotSupportedException("GetDocumentListDto is not used by the program");

        /// <summary>
        /// Sorted by exam date across all employees, not grouped per employee.
        /// </summary>
        public List<AptitudeExamEmployeeDto> GetAptitudeExamEmployeeListDto(List<Guid> idEmployeesList) =>
            Crud.GetByFilter<AptitudeExamEmployeeDto>(CrudFilter.In("IdEmployees", idEmployeesList), CrudOrderBy.Ascending("ExameDate"));

        /// <summary>
        /// Sorted by employee and then by start date, so each employee's functions are contiguous
        /// and in time order.
        /// </summary>
        public List<EmployeeCareerFunctionDto> GetEmployeeCareerFunctionListDto(List<Guid> idEmployeesList) =>
            Crud.GetByFilter<EmployeeCareerFunctionDto>(CrudFilter.In("IdEmployee", idEmployeesList), CrudOrderBy.Ascending("IdEmployee"), CrudOrderBy.Ascending("StartDate"));

        public List<EmployeeOperationalSkillDto> GetEmployeeOperationalSkillListDto(List<Guid> idEmployeesList) =>
            throw new NotSupportedException("GetEmployeeOperationalSkillListDto is not used by the program");

        public List<EmployeeSkillDto> GetEmployeeSkillListDto(List<Guid> idEmployeesList) =>
            throw new NotSupportedException("GetEmployeeSkillListDto is not used by the program");

        public List<EmployeeTypeExtraHourDto> GetEmployeeTypeExtraHourListDto(List<Guid> idEmployeesList) =>
            throw new NotSupportedException("GetEmployeeTypeExtraHourListDto is not used by the program");

        public int GetEmployeesCount() =>
            throw new NotSupportedException("GetEmployeesCount is not used by the program");

        /// <summary>
        /// The highest employee number in use (deleted employees included, their numbers stay taken); 0 when there is none.
        /// </summary>
        public int GetMaxEmployeeNumber() =>
            Crud.GetAll<EmployeeDto>().Select(x => x.Number).DefaultIfEmpty(0).Max();

        public List<EmployeeAggregateDto> GetEmployeeAggregateDtoByDepartments(List<Guid> idDepartmentList) =>
            throw new NotSupportedException("GetEmployeeAggregateDtoByDepartments is not used by the program");

        public List<EmployeeFromDepartmentDto> GetEmployeesFromSameDepartmentDto(Guid idDepartment) =>
            throw new NotSupportedException("GetEmployeesFromSameDepartmentDto is not used by the program");

        /// <summary>
        /// The employee whose number, else whose vigilant number, is the one given (as a device sends it).
        /// </summary>
        public EmployeeDto GetEmployeeByAnyNumber(int number, bool onlyEnable)
        {
            // Loads every non-deleted employee, then keeps only enabled ones when onlyEnable is
            // set.
            var employees = Employees().Where(x => !onlyEnable || x.Enable).ToList();
            // The main number is tried over all candidates before any vigilant number, so an
            // employee numbered 7 wins over another whose vigilant number is 7. A vigilant number
            // of 0 never matches, so number 0 can only match a main number.
            return employees.FirstOrDefault(x => x.Number == number)
                   ?? employees.FirstOrDefault(x => x.VigilantNumber != 0 && x.VigilantNumber == number);
        }

        public List<EmployeeDto> GetEmployeeToApproveListDto(List<Guid> idEmployeesList = null) =>
            throw new NotSupportedException("GetEmployeeToApproveListDto is not used by the program");

        public List<EmployeeContractAggregateDto> GetEmployeeContractAggregateListDto(Guid idEmployees) =>
            throw new NotSupportedException("GetEmployeeContractAggregateListDto is not used by the program");

        public List<EmployeeSuperiorDto> GetEmployeeSuperiorListDtoByEmployeeAndType(Guid idEmployees, string typeOfLevel) =>
            throw new NotSupportedException("GetEmployeeSuperiorListDtoByEmployeeAndType is not used by the program");

        public List<EmployeeDataChangedDto> GetEmployeeDataChangedListDto(bool approved, bool deleted, string order) =>
            throw new NotSupportedException("GetEmployeeDataChangedListDto is not used by the program");

        public int GetMaxEmployeeSuperior() =>
            throw new NotSupportedException("GetMaxEmployeeSuperior is not used by the program");

        /// <summary>
        /// Enabled employees of the departments, without the employee given (Guid.Empty leaves none out).
        /// </summary>
        public List<EmployeeDto> GetEmployeesBySectorAvailable(List<Guid> listDepartments, Guid idEmployees) =>
            Employees()
                .Where(x => x.Enable && listDepartments.Contains(x.IdDepartment) && x.IdEmployees != idEmployees)
                .OrderBy(x => x.Number)
                .ToList();

        public bool PermanentlyDeleteEmployee(Guid idEmployees) =>
            throw new NotSupportedException("PermanentlyDeleteEmployee is not used by the program");

        public List<EmployeeDto> GetEmployeeDescendants(Guid idEmployees) =>
            throw new NotSupportedException("GetEmployeeDescendants is not used by the program");

        /// <summary>
        /// The employee who holds the RFID card with this number, whether or not the employee has a user.
        /// </summary>
        public EmployeeDto GetEmployeeByCardNumberWithoutUser(string cardNumber)
        {
            // A null or blank card number returns null without any query.
            if (string.IsNullOrWhiteSpace(cardNumber))
            {
                return null;
            }

            // The trimmed number is looked up in the Number column, and several cards may share
            // it.
            var cards = Crud.GetByColumn<RfidCardDto>(cardNumber.Trim(), "Number").Select(x => x.IdRfidCards).ToList();
            if (cards.Count == 0)
            {
                return null;
            }

            // Collects the holders of any of those cards, each employee once.
            var holders = Crud.GetByFilter<EmployeeRfidCardDto>(CrudFilter.In("IdRfidCards", cards)).Select(x => x.IdEmployees).ToHashSet();
            // Returns the first non-deleted holder in the order the store lists employees, enabled
            // or not; null when no holder is linked or every holder is deleted.
            return Employees().FirstOrDefault(x => holders.Contains(x.IdEmployees));
        }
    }
}
