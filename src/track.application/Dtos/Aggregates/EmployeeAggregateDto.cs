/*
 * Gathers one employee's record, the related department, city, profile, user and role, some lookup
 * lists and many per-employee child collections into a single object. The single related records
 * and the lookup lists start as null and must be filled in by the caller. Every child collection
 * starts as an empty BindingList. The read-only properties at the end pass values through from
 * Employee, Department, City and Profile. Only IdEmployees handles a missing Employee; the others
 * throw NullReferenceException when their source object has not been set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using track.application.Dtos.Helpers;
using track.domain.Entities;

namespace track.application.Dtos.Aggregates
{
	/// <summary>
	/// Employee aggregate with all related entities
	/// </summary>
	public class EmployeeAggregateDto
	{
		/// <summary>
		/// Starts as a fresh instance, so reading its members never fails on a new aggregate unless
		/// a caller assigns null.
		/// </summary>
		public EmployeeParameterSettings EmployeeParameters { get; set; } = new EmployeeParameterSettings();
		public bool EmployeeMine { get; set; }
		public bool IsNew { get; set; }

		/// <summary>
		/// These related records have no initializer and are null until assigned. The pass-through
		/// properties below depend on Employee, Department, City and Profile being set first.
		/// </summary>
		public EmployeeDto? Employee { get; set; }
		public DepartmentDto? Department { get; set; }
		public CityDto? City { get; set; }
		public ProfileDto? Profile { get; set; }
		public UserDto? User { get; set; }
		public RoleDto? Role { get; set; }

		/// <summary>
		/// Unlike the BindingLists below, these lists are not initialized. Callers must check them
		/// for null before enumerating.
		/// </summary>
		public List<DepartmentDto>? UserDepartmentList { get; set; }
		public List<ReasonDto>? UserReasonList { get; set; }
		public List<SectorDto>? UserSectorList { get; set; }
		public List<ScaleServiceDto>? UserScaleServiceList { get; set; }
		public List<DeviceDto>? UserDeviceList { get; set; }

		/// <summary>
		/// Each collection starts empty, so items can be added without a null check. BindingList
		/// raises ListChanged on add, remove and reset, so anything bound to it sees the changes.
		/// Replacing a list through its setter does not raise that event on the old list.
		/// </summary>
		public BindingList<EmployeeContractDto> EmployeeContractList { get; set; } = new BindingList<EmployeeContractDto>();
		public BindingList<EmployeeContingentDto> EmployeeContingentList { get; set; } = new BindingList<EmployeeContingentDto>();
		public BindingList<EmployeeContingentValueDto> EmployeeContingentValueList { get; set; } = new BindingList<EmployeeContingentValueDto>();
		public BindingList<EmployeeTypeExtraHourDto> EmployeeTypeExtraHourList { get; set; } = new BindingList<EmployeeTypeExtraHourDto>();
		public BindingList<EmployeeWorkCityDto> EmployeeWorkCityList { get; set; } = new BindingList<EmployeeWorkCityDto>();
		public BindingList<EmployeeSuperiorDto> EmployeeSuperiorList { get; set; } = new BindingList<EmployeeSuperiorDto>();
		public BindingList<VacationResumeDto> VacationResumeList { get; set; } = new BindingList<VacationResumeDto>();
		public BindingList<EmployeeNotAllowVacationDto> EmployeeNotAllowVacationList { get; set; } = new BindingList<EmployeeNotAllowVacationDto>();
		public BindingList<EmployeeProfileDto> EmployeeProfileList { get; set; } = new BindingList<EmployeeProfileDto>();
		public BindingList<EmployeeScaleServiceDto> EmployeeScaleServiceList { get; set; } = new BindingList<EmployeeScaleServiceDto>();

		public BindingList<HourPackageDto> HourPackageList { get; set; } = new BindingList<HourPackageDto>();
		public BindingList<HourPackageManualAdjustmentDto> HourPackageManualAdjustmentList { get; set; } = new BindingList<HourPackageManualAdjustmentDto>();
		public BindingList<EmployeeAutomaticInOutDto> EmployeeAutomaticInOutList { get; set; } = new BindingList<EmployeeAutomaticInOutDto>();
		public BindingList<EmployeeWorkRegimeDto> EmployeeWorkRegimeList { get; set; } = new BindingList<EmployeeWorkRegimeDto>();
		public BindingList<EmployeeZoneDto> EmployeeZoneList { get; set; } = new BindingList<EmployeeZoneDto>();
		public BindingList<EmployeeTaskManagementDto> EmployeeTaskManagementList { get; set; } = new BindingList<EmployeeTaskManagementDto>();
		public BindingList<EmployeeDocumentTypeDto> EmployeeDocumentTypeList { get; set; } = new BindingList<EmployeeDocumentTypeDto>();
		public BindingList<EmployeeSalaryDto> EmployeeSalaryList { get; set; } = new BindingList<EmployeeSalaryDto>();
		public BindingList<DocumentDto> DocumentList { get; set; } = new BindingList<DocumentDto>();

		public BindingList<AptitudeExamEmployeeDto> AptitudeExamEmployeeList { get; set; } = new BindingList<AptitudeExamEmployeeDto>();
		public BindingList<EmployeeCareerFunctionDto> EmployeeCareerFunctionList { get; set; } = new BindingList<EmployeeCareerFunctionDto>();
		public BindingList<EmployeeOperationalSkillDto> EmployeeOperationalSkillList { get; set; } = new BindingList<EmployeeOperationalSkillDto>();
		public BindingList<EmployeeSkillDto> EmployeeSkillList { get; set; } = new BindingList<EmployeeSkillDto>();
		public BindingList<TrainingDto> TrainingList { get; set; } = new BindingList<TrainingDto>();

		public BindingList<RfidCardDto> RfidCardList { get; set; } = new BindingList<RfidCardDto>();
		public BindingList<EmployeeQRCodeDto> EmployeeQRCodeList { get; set; } = new BindingList<EmployeeQRCodeDto>();
		public BindingList<PlateDto> PlateList { get; set; } = new BindingList<PlateDto>();
		public BindingList<TagDto> TagList { get; set; } = new BindingList<TagDto>();
		public BindingList<GroupDto> GroupList { get; set; } = new BindingList<GroupDto>();

		public BindingList<AiEmployeeAllowedScheduleDto> AiEmployeeAllowedScheduleList { get; set; } = new BindingList<AiEmployeeAllowedScheduleDto>();
		public BindingList<AiEmployeeParameterDto> AiEmployeeParameterList { get; set; } = new BindingList<AiEmployeeParameterDto>();

		/// <summary>
		/// Falls back to Guid.Empty when Employee is null. A freshly constructed aggregate
		/// therefore returns Guid.Empty here instead of throwing, which lets callers test for a
		/// missing employee.
		/// </summary>
		public Guid IdEmployees => Employee?.IdEmployees ?? Guid.Empty;

		/// <summary>
		/// The ! operators only silence compiler warnings and perform no runtime check. With
		/// Employee null this throws NullReferenceException, and the string properties can still
		/// return null if the underlying value is null.
		/// </summary>
		public int Number => Employee!.Number!;
		public string Name => Employee!.Name!;
		public string Initials => Employee!.Initials!;
		public string RhEmployeeNumber => Employee!.RhEmployeeNumber!;
		public string CompanyMobilePhoneDecrypt => Employee!.CompanyMobilePhoneDecrypt!;
		public string CompanyPhoneDecrypt => Employee!.CompanyPhoneDecrypt!;
		public string CompanyEmailDecrypt => Employee!.CompanyEmailDecrypt!;
		public string PhotoUrl => Employee!.PhotoUrl!;

		/// <summary>
		/// Same pattern for Department, City and Profile: each throws NullReferenceException if its
		/// object is unset, for example on a new aggregate before loading.
		/// </summary>
		public string DepartmentName => Department!.Name;
		public string CityName => City!.Name;
		public string ProfileName => Profile!.Name;
	}
}
