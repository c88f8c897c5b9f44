using System;
using System.Collections.Generic;
using track.application.Dtos.Aggregates;
using track.application.Dtos.Helpers;
using track.application.ViewModels;
using track.domain.Entities;

namespace track.application.Interfaces
{
	/// <summary>
	/// Employee Repository Interface
	/// </summary>
	public interface IEmployeeRepository
	{
		/// <summary>
		/// Remover registos de avarias
		/// </summary>
		/// <param name="employeeIds"></param>
		/// <param name="startDate"></param>
		/// <param name="endDate"></param>
		/// <returns></returns>
		bool DeleteSystemFaults(List<Guid> employeeIds, DateTime startDate, DateTime endDate);
		/// <summary>
		/// Remover registos de horas extra
		/// </summary>
		/// <param name="employeeIds"></param>
		/// <param name="startDate"></param>
		/// <param name="endDate"></param>
		/// <returns></returns>
		bool DeleteExtraHours(List<Guid> employeeIds, DateTime startDate, DateTime endDate);
		/// <summary>
		/// Remover registos de excepções
		/// </summary>
		/// <param name="employeeIds"></param>
		/// <param name="startDate"></param>
		/// <param name="endDate"></param>
		/// <returns></returns>
		bool DeleteExceptions(List<Guid> employeeIds, DateTime startDate, DateTime endDate);
		/// <summary>
		/// Get EmployeeDetailsDto
		/// </summary>
		/// <param name="idEmployees"></param>
		/// <returns></returns>
		EmployeeDetailsDto GetEmployeeDetailsDto(Guid idEmployees);
		/// <summary>
		/// Get EmployeeContractDto list
		/// </summary>
		/// <param name="idEmployeesList"></param>
		/// <returns></returns>
		List<EmployeeContractDto> GetEmployeeContractListDto(List<Guid> idEmployeesList);
		/// <summary>
		/// Get EmployeeContingentDto list
		/// </summary>
		/// <param name="idEmployeesList"></param>
		/// <returns></returns>
		List<EmployeeContingentDto> GetEmployeeContingentListDto(List<Guid> idEmployeesList);
		/// <summary>
		/// Get EmployeeContingentValueDto list
		/// </summary>
		/// <param name="idEmployeesContingent"></param>
		/// <returns></returns>
		List<EmployeeContingentValueDto> GetEmployeeContingentDtoByEmployeesContingent(Guid idEmployeesContingent);
		/// <summary>
		/// Get EmployeeContingentValueDto list
		/// </summary>
		/// <param name="idEmployeesList"></param>
		/// <returns></returns>
		List<EmployeeContingentValueDto> GetEmployeeContingentValueListDto(List<Guid> idEmployeesList);
		/// <summary>
		/// Get EmployeeContingentValueDto list
		/// </summary>
		/// <param name="idEmployeesContingent"></param>
		/// <returns></returns>
		List<EmployeeContingentValueDto> GetEmployeeContingentValueListDto(Guid idEmployeesContingent);
		/// <summary>
		/// Get EmployeeContingentValueViewModel list
		/// </summary>
		/// <param name="idEmployees"></param>
		/// <param name="date"></param>
		/// <returns></returns>
		List<EmployeeContingentValueViewModel> GetEmployeeContingentValuesByDate(Guid idEmployees, DateTime date);
		/// <summary>
		/// Get EmployeeCostCenterDto list
		/// </summary>
		/// <param name="idEmployeesList"></param>
		/// <returns></returns>
		List<EmployeeCostCenterDto> GetEmployeeCostCenterListDto(List<Guid> idEmployeesList);
		/// <summary>
		/// Get EmployeeAutomaticInOutDto to process list
		/// </summary>
		/// <param name="idEmployeesList"></param>
		/// <returns></returns>
		List<EmployeeAutomaticInOutDto> GetEmployeeAutomaticInOutListDtoToProcess(List<Guid> idEmployeesList);
		/// <summary>
		/// Get EmployeeWorkCityDto list
		/// </summary>
		/// <param name="idEmployeesList"></param>
		/// <returns></returns>
		List<EmployeeWorkCityDto> GetEmployeeWorkCityListDto(List<Guid> idEmployeesList);
		/// <summary>
		/// Get EmployeeSuperiorDto list
		/// </summary>
		/// <param name="idEmployeesList"></param>
		/// <returns></returns>
		List<EmployeeSuperiorDto> GetEmployeeSuperiorListDto(List<Guid> idEmployeesList);
		/// <summary>
		/// Get EmployeeDocumentTypeDto
		/// </summary>
		/// <param name="idEmployeesList"></param>
		/// <returns></returns>
		List<EmployeeDocumentTypeDto> GetEmployeeDocumentTypeListDto(List<Guid> idEmployeesList);
		/// <summary>
		/// Get EmployeeSalaryDto list
		/// </summary>
		/// <param name="idEmployeesList"></param>
		/// <returns></returns>
		List<EmployeeSalaryDto> GetEmployeeSalaryListDto(List<Guid> idEmployeesList);
		/// <summary>
		/// Get DocumentDto list
		/// </summary>
		/// <param name="idEmployeesList"></param>
		/// <param name="allDocuments"></param>
		/// <param name="idEmployee"></param>
		/// <returns></returns>
		List<DocumentDto> GetDocumentListDto(List<Guid> idEmployeesList, bool allDocuments, Guid idEmployee);
		/// <summary>
		/// Get AptitudeExamEmployeeDto list
		/// </summary>
		/// <param name="idEmployeesList"></param>
		/// <returns></returns>
		List<AptitudeExamEmployeeDto> GetAptitudeExamEmployeeListDto(List<Guid> idEmployeesList);
		/// <summary>
		/// Get EmployeeCareerFunctionDto list
		/// </summary>
		/// <param name="idEmployeesList"></param>
		/// <returns></returns>
		List<EmployeeCareerFunctionDto> GetEmployeeCareerFunctionListDto(List<Guid> idEmployeesList);
		/// <summary>
		/// Get EmployeeOperationalSkillDto list
		/// </summary>
		/// <param name="idEmployeesList"></param>
		/// <returns></returns>
		List<EmployeeOperationalSkillDto> GetEmployeeOperationalSkillListDto(List<Guid> idEmployeesList);
		/// <summary>
		/// Get EmployeeSkillDto list
		/// </summary>
		/// <param name="idEmployeesList"></param>
		/// <returns></returns>
		List<EmployeeSkillDto> GetEmployeeSkillListDto(List<Guid> idEmployeesList);
		/// <summary>
		/// Get EmployeeTypeExtraHourDto list
		/// </summary>
		/// <param name="idEmployeesList"></param>
		/// <returns></returns>
		List<EmployeeTypeExtraHourDto> GetEmployeeTypeExtraHourListDto(List<Guid> idEmployeesList);
		/// <summary>
		/// Get Employees total count
		/// </summary>
		/// <returns></returns>
		int GetEmployeesCount();
		/// <summary>
		/// Get Employees max employee number
		/// </summary>
		/// <returns></returns>
		int GetMaxEmployeeNumber();
		/// <summary>
		/// Get EmployeeAggregateDto list
		/// </summary>
		/// <param name="idDepartmentList"></param>
		/// <returns></returns>
		List<EmployeeAggregateDto> GetEmployeeAggregateDtoByDepartments(List<Guid> idDepartmentList);
		/// <summary>
		/// Get EmployeeFromDepartmentDtoList by department from employee
		/// </summary>
		/// <param name="idDepartment"></param>
		/// <returns></returns>
		List<EmployeeFromDepartmentDto> GetEmployeesFromSameDepartmentDto(Guid idDepartment);
		/// <summary>
		/// Get EmployeeDto filter by any number
		/// </summary>
		/// <param name="number"></param>
		/// <param name="onlyEnable"></param>
		/// <returns></returns>
		EmployeeDto GetEmployeeByAnyNumber(int number, bool onlyEnable);
		/// <summary>
		/// Get EmployeeDto list to be approved
		/// </summary>
		/// <param name="idEmployeesList"></param>
		/// <returns></returns>
		List<EmployeeDto> GetEmployeeToApproveListDto(List<Guid> idEmployeesList = null);
		/// <summary>
		/// Get EmployeeContractAggregateDto list
		/// </summary>
		/// <param name="idEmployees"></param>
		/// <returns></returns>
		List<EmployeeContractAggregateDto> GetEmployeeContractAggregateListDto(Guid idEmployees);
		/// <summary>
		/// Obter da EmployeeSuperiorDto list filtrado por Tipo Nivelamento
		/// </summary>
		/// <param name="idEmployees"></param>
		/// <param name="typeOfLevel"></param>
		/// <returns></returns>
		List<EmployeeSuperiorDto> GetEmployeeSuperiorListDtoByEmployeeAndType(Guid idEmployees, string typeOfLevel);
		/// <summary>
		/// Get EmployeeDataChangedDto list
		/// </summary>
		/// <param name="approved"></param>
		/// <param name="deleted"></param>
		/// <param name="order">ASC/DESC</param>
		/// <returns></returns>
		List<EmployeeDataChangedDto> GetEmployeeDataChangedListDto(bool approved, bool deleted, string order);
		/// <summary>
		/// returns the max number of employee leveling
		/// </summary>
		/// <returns></returns>
		int GetMaxEmployeeSuperior();
		/// <summary>
		/// Get EmployeeDto available by department
		/// </summary>
		/// <param name="listDepartments"></param>
		/// <param name="idEmployees"></param>
		/// <returns></returns>
		List<EmployeeDto> GetEmployeesBySectorAvailable(List<Guid> listDepartments, Guid idEmployees);
		/// <summary>
		/// Permanently delete employee
		/// </summary>
		/// <param name="idEmployees"></param>
		/// <returns></returns>
		bool PermanentlyDeleteEmployee(Guid idEmployees);
		/// <summary>
		/// Returns an EmployeeDto list for the descendants of the given employee. This declaration
		/// does not say whether that employee is in the list, how many levels are followed, or in
		/// what order results come, so callers should not rely on any of these.
		/// </summary>
		List<EmployeeDto> GetEmployeeDescendants(Guid idEmployees);
		/// <summary>
		/// Get employee by cardnumber
		/// </summary>
		/// <param name="cardNumber"></param>
		/// <returns></returns>
		EmployeeDto GetEmployeeByCardNumberWithoutUser(string cardNumber);
	}
}
