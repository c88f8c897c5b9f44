/*
 * Gathers one employee's records, the lookup lists and the page settings into one object, and
 * works out filtered views of those lists each time they are read. The computed properties build a
 * new list from the stored collections on every read. They therefore show the current contents,
 * but they need their source collections, Employee and Department to be set first, because a null
 * source throws. GetDepartmentAndChildrenIds walks DepartmentList breadth-first from Department to
 * collect a department subtree. EmployeeReportList turns Employee and Department into a single
 * report row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using track.application.Dtos.Helpers;
using track.domain;
using track.domain.Entities;

namespace track.application.Dtos.Aggregates
{
    public class EmployeeDetailsDto
    {
        public EmployeeDto? Employee { get; set; }

        public EmployeePictureDto? EmployeePicture { get; set; }

        /// <summary>
        /// Reads Employee with no null check, so reading this before Employee is set throws a
        /// NullReferenceException.
        /// </summary>
        public Guid IdEmployee => Employee!.IdEmployees;

        /// <summary>
        /// Puts the single employee id in a one-element list, for callers that expect a list of
        /// ids; a new list is built on each read.
        /// </summary>
        public List<Guid> IdEmployeeList
        {
            get
            {
                return new List<Guid>
                {
                    Employee!.IdEmployees
                };
            }
        }

        public List<EmployeeReportDto> EmployeeReportList
        {
            get
            {
                // Builds a one-row report that takes fields from both Employee and Department, so
                // both must be set. IdDepartment is not assigned and keeps its default value.
                return (new List<EmployeeReportDto>
                {
                    new EmployeeReportDto
                    {
                        IdEmployees = Employee!.IdEmployees,
                        Name = Employee.Name!,
                        DepartmentName = Department!.Name,
                        Number = Employee.Number!,
                        RhEmployeeNumber = Employee.RhEmployeeNumber!
                    }
                });
            }
        }

        public DepartmentDto? Department { get; set; }

        public UserDto? User { get; set; }

        public EmployeeParameterSettings? EmployeeParameters { get; set; }

        public ParameterSettings? Parameters { get; set; }

        public RoleDto? Role { get; set; }

        public List<FunctionDto>? FunctionList { get; set; }

        public List<ReasonDto>? ReasonList { get; set; }

        public List<SectorDto>? SectorList { get; set; }

        public List<ScaleServiceDto>? ScaleServiceList { get; set; }

        public List<CostCenterDto>? CostCenterList { get; set; }

        public List<DepartmentDto>? DepartmentList { get; set; }

        public List<DeviceDto>? DeviceList { get; set; }

        public List<DeviceDto> DeviceToProcessList
        {
            get
            {
                // Keeps the devices that are enabled and whose Type appears in
                // ValidDeviceTypes.ValidTypes; a disabled device of a valid type is left out.
                return DeviceList.Where(x => x.Enable && ValidDeviceTypes.ValidTypes.Contains(x.Type!)).ToList()!;
            }
        }

        public List<DeviceDto> DeviceEnabledList
        {
            get
            {
                return DeviceList.Where(x => x.Enable).ToList();
            }
        }

        public List<DeviceDto> DeviceEnabledWithoutSystemList
        {
            get
            {
                // Same as DeviceEnabledList, except that it leaves out the one device whose id
                // equals AppIdentifiers.idDevices.
                return DeviceList.Where(x => x.Enable && x.IdDevices != AppIdentifiers.idDevices).ToList();
            }
        }

        public List<EmployeeAggregateDto>? EmployeeList { get; set; }

        public List<EmployeeAggregateDto> EmployeeEnabledList
        {
            get
            {
                // Keeps the enabled employees whose approval type is Free, Alert or
                // AlertWithoutPhoto. An enabled employee with any other approval type shows up
                // neither here nor in EmployeeDisabledList.
                return EmployeeList!.Where(x => x.Employee!.Enable && (x.Employee.TypeOfApproval == TypeOfApprovalEnum.Free
                                                                    || x.Employee.TypeOfApproval == TypeOfApprovalEnum.Alert
                                                                    || x.Employee.TypeOfApproval == TypeOfApprovalEnum.AlertWithoutPhoto)).ToList();
            }
        }

        public List<EmployeeAggregateDto> EmployeeDisabledList
        {
            get
            {
                // Mirrors EmployeeEnabledList with Enable negated, so the two lists split the same
                // three approval types by their enabled flag.
                return EmployeeList!.Where(x => !x.Employee!.Enable && (x.Employee.TypeOfApproval == TypeOfApprovalEnum.Free
                                                                    || x.Employee.TypeOfApproval == TypeOfApprovalEnum.Alert
                                                                    || x.Employee.TypeOfApproval == TypeOfApprovalEnum.AlertWithoutPhoto)).ToList();
            }
        }

        public List<EmployeeSuperiorDto>? EmployeeSuperiorList { get; set; }

        public List<EmployeeSuperiorDto>? EmployeeSubordinatesList { get; set; }

        /// <summary>
        /// The default! initializer leaves this null at runtime even though the type is
        /// non-nullable, so the Profile* properties below throw until it is assigned.
        /// </summary>
        public List<ProfileDto> ProfileList { get; set; } = default!;

        public List<ProfileDto> ProfileEnabledList
        {
            get
            {
                return ProfileList.Where(x => x.Enabled).ToList();
            }
        }

        public List<ProfileDto> ProfileEnabledWithoutSystemList
        {
            get
            {
                // Enabled profiles minus the one whose id equals AppIdentifiers.idProfile;
                // ProfileWithoutSystemList applies the same exclusion without the Enabled filter.
                return ProfileList.Where(x => x.Enabled && x.IdProfile != AppIdentifiers.idProfile).ToList();
            }
        }

        public List<ProfileDto> ProfileWithoutSystemList
        {
            get
            {
                return ProfileList.Where(x => x.IdProfile != AppIdentifiers.idProfile).ToList();
            }
        }

        /// <summary>
        /// Like ProfileList, this starts out null and must be assigned before either Schedule*
        /// property is read.
        /// </summary>
        public List<ScheduleDto> ScheduleList { get; set; } = default!;

        public List<ScheduleDto> ScheduleEnabledList
        {
            get
            {
                return ScheduleList.Where(x => x.Enabled).ToList();
            }
        }

        public List<ScheduleDto> ScheduleEnabledWithoutSystemList
        {
            get
            {
                return ScheduleList.Where(x => x.Enabled && x.IdSchedules != AppIdentifiers.idSchedules).ToList();
            }
        }

        public List<TaskManagementDto>? TaskManagementList { get; set; }

        public List<TaskManagementDto>? TaskManagementEnabledList
        {
            get
            {
                // Only an Active value of exactly 1 counts as enabled; every other value is
                // filtered out.
                return TaskManagementList!.Where(x => x.Active == 1).ToList();
            }
        }

        public List<MenuItem>? MenuItems { get; set; }

        public List<MenuItem>? MenuItemsAccess { get; set; }

        public string? HeaderName { get; set; }

        public string? HomeUrl { get; set; }

        public string? HomeUrlAccess { get; set; }

        public string? CompanyCSS { get; set; }

        public DateTime StartDateFilters { get; set; } // start date for date filters

        public DateTime EndDateFilters { get; set; } // end date for date filters

        /// <summary>
        /// Wraps each department id in single quotes and joins them with ", ". For example, two
        /// departments with ids a and b give 'a', 'b'.
        /// </summary>
        public string DepartmentIds => string.Join(", ", DepartmentList.Select(d => $"'{d.IdDepartment}'"));

        public List<TreeDto>? TreeDepartmentsList { get; set; } = default!;

        public List<TreeDto>? TreeDepartmentsEmployeesList { get; set; } = default!;

        public List<TreeDto>? TreeCostCenterList { get; set; } = default!;

        public List<TreeDto>? TreeCostCenterTasksList { get; set; } = default!;

        public List<TreeDto>? TreeCanteenPlatesTypeList { get; set; } = default!;

        public List<TreeDto>? TreeEmployeesSectorsAddMovementsList { get; set; } = default!;

        public List<TreeDto>? TreeEmployeesSelectedList { get; set; } = default!;

        public List<TreeDto>? TreeDepartmentsEmployeesAllList { get; set; } = default!;

        public List<TreeDto>? TreeDepartmentsEmployeesOfTheDepartmentList { get; set; } = default!;

        public List<TreeDto>? TreeSectorsMovementsList { get; set; } = default!;

        public List<TreeDto>? TreeCanteenPlatesList { get; set; } = default!;

        public List<ColorDto>? ColorsList { get; set; } = default!;

        /// <summary>
        /// Retorna os IDs do departamento principal e dos subdepartamentos diretos e indiretos.
        /// </summary>
        public List<Guid> GetDepartmentAndChildrenIds()
        {
            // Maps each IdFather to the ids of its direct children, so that each level of the walk
            // below is a single lookup.
            var departmentDictionary = this.DepartmentList
                .GroupBy(x => x.IdFather)
                .ToDictionary(
                    g => g.Key,
                    g => g.Select(d => d.IdDepartment).ToList()
                );

            // The result starts with Department's own id, even when that department is not in
            // DepartmentList.
            var result = new List<Guid>();
            var queue = new Queue<Guid>();

            // Começa com o departamento principal
            queue.Enqueue(this.Department!.IdDepartment);

            // Breadth-first walk: each id that is dequeued is added to the result, then its
            // children are queued. If root A has children B and C, and B has child D, the result
            // is A, B, C, D.
            while (queue.Count > 0)
            {
                var current = queue.Dequeue();
                result.Add(current);

                // A department with no children has no key in the dictionary, so the lookup fails
                // and it is treated as a leaf.
                if (departmentDictionary.TryGetValue(current, out var children))
                {
                    foreach (var childId in children)
                    {
                        queue.Enqueue(childId);
                    }
                }
            }

            return result;
        }
    }

}
