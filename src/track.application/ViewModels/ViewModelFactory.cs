/*
 * Builds view models from DTOs through Create overloads, one per DTO type; each stores the given
 * DTO, or for users its parts, in a new view model. CreateMany turns a sequence into a List by
 * calling the matching Create on each element. No display field such as employee number, name,
 * photo or department is set here, so those keep their defaults. The view models shown wrap the
 * DTO rather than copying its values, so writes through their pass-through setters land in the DTO
 * that was passed in.
 */
using track.domain.Entities;

namespace track.application.ViewModels;

public static class ViewModelFactory
{
    /// <summary>
    /// A null dto is not rejected here; the new view model simply holds null.
    /// </summary>
    public static ExpenseViewModel Create(ExpenseDto dto)
    {
        return new ExpenseViewModel
        {
            Expense = dto,
        };
    }

    public static List<ExpenseViewModel> CreateMany(IEnumerable<ExpenseDto> dtos)
    {
        // Select(Create) binds to the overload whose parameter matches the element type. ToList
        // runs the query at once, so the source is enumerated a single time during the call. An
        // empty source gives an empty list, and a null source makes Select throw
        // ArgumentNullException.
        return dtos.Select(Create).ToList();
    }

    public static ApproveEmployeesViewModel Create(EmployeeDto dto)
    {
        return new ApproveEmployeesViewModel
        {
            Employee = dto,
        };
    }

    public static List<ApproveEmployeesViewModel> CreateMany(IEnumerable<EmployeeDto> dtos)
    {
        return dtos.Select(Create).ToList();
    }

    public static ApproveEmployeesDataChangedViewModel Create(EmployeeDataChangedDto dto)
    {
        return new ApproveEmployeesDataChangedViewModel
        {
            EmployeeDataChanged = dto
        };
    }

    public static List<ApproveEmployeesDataChangedViewModel> CreateMany(IEnumerable<EmployeeDataChangedDto> dtos)
    {
        return dtos.Select(Create).ToList();
    }

    public static MaterialRequestViewModel Create(MaterialRequestDto dto)
    {
        return new MaterialRequestViewModel
        {
            MaterialRequest = dto,
        };
    }

    public static List<MaterialRequestViewModel> CreateMany(IEnumerable<MaterialRequestDto> dtos)
    {
        return dtos.Select(Create).ToList();
    }

    public static PackageHoursViewModel Create(HourPackageResumeDto dto)
    {
        return new PackageHoursViewModel
        {
            HourPackageResume = dto
        };
    }

    public static List<PackageHoursViewModel> CreateMany(IEnumerable<HourPackageResumeDto> dtos)
    {
        return dtos.Select(Create).ToList();
    }

    /// <summary>
    /// Unlike the other overloads, this reads dto.User and dto.Role straight away, so a null dto
    /// throws here. The view model keeps those two parts, not the aggregate.
    /// </summary>
    public static UserListViewModel Create(Dtos.Aggregates.UserWithRoleDto dto)
    {
        return new UserListViewModel
        {
            User = dto.User,
            Role = dto.Role,
        };
    }

    public static List<UserListViewModel> CreateMany(IEnumerable<Dtos.Aggregates.UserWithRoleDto> dtos)
    {
        return dtos.Select(Create).ToList();
    }

    public static MovementsViewModel Create(MovementDto dto)
    {
        return new MovementsViewModel
        {
            Movement = dto
        };
    }

    public static List<MovementsViewModel> CreateMany(IEnumerable<MovementDto> dtos)
    {
        return dtos.Select(Create).ToList();
    }

    public static AiScheduleListViewModel Create(AiScheduleDto dto)
    {
        return new AiScheduleListViewModel
        {
            AiSchedule = dto
        };
    }

    public static List<AiScheduleListViewModel> CreateMany(IEnumerable<AiScheduleDto> dtos)
    {
        return dtos.Select(Create).ToList();
    }

    public static PackageHourAvailableViewModel Create(HourPackageDto dto)
    {
        return new PackageHourAvailableViewModel
        {
            HourPackage = dto,
        };
    }

    public static List<PackageHourAvailableViewModel> CreateMany(IEnumerable<HourPackageDto> dtos)
    {
        return dtos.Select(Create).ToList();
    }

    public static VacationViewModel Create(VacationDto dto)
    {
        return new VacationViewModel
        {
            Vacation = dto,
        };
    }

    public static List<VacationViewModel> CreateMany(IEnumerable<VacationDto> dtos)
    {
        return dtos.Select(Create).ToList();
    }

    public static AbsencesViewModel Create(Dtos.Aggregates.AbsenceWithReasonDto dto)
    {
        return new AbsencesViewModel
        {
            AbsenceWithReason = dto
        };
    }

    public static List<AbsencesViewModel> CreateMany(IEnumerable<Dtos.Aggregates.AbsenceWithReasonDto> dtos)
    {
        return dtos.Select(Create).ToList();
    }

    public static VacationResumeViewModel Create(VacationResumeDto dto)
    {
        return new VacationResumeViewModel
        {
            VacationResume = dto
        };
    }

    public static List<VacationResumeViewModel> CreateMany(IEnumerable<VacationResumeDto> dtos)
    {
        return dtos.Select(Create).ToList();
    }

    /// <summary>
    /// Takes the aggregate rather than a plain MovementDto. Its nested movement, employee and
    /// movement type must be present for the resulting view model's properties to work.
    /// </summary>
    public static MovementAggregateViewModel Create(Dtos.Aggregates.MovementAggregateDto dto)
    {
        return new MovementAggregateViewModel
        {
            Movement = dto
        };
    }

    public static List<MovementAggregateViewModel> CreateMany(IEnumerable<Dtos.Aggregates.MovementAggregateDto> dtos)
    {
        return dtos.Select(Create).ToList();
    }
}
