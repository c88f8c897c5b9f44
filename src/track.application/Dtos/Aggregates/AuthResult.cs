/*
 * Carries the outcome of a sign-in: the two factory methods produce either a failure with only an
 * error code and message set, or a success holding the user, employee, department, role and
 * function list.
 */
using System.Collections.Generic;
using track.domain.Entities;

namespace track.application.Dtos.Aggregates;

public class AuthResult
{
    public bool Success { get; set; }
    public string ErrorCode { get; set; }
    public string ErrorMessage { get; set; }
    
    public UserDto User { get; set; }
    public EmployeeDto Employee { get; set; }
    public DepartmentDto Department { get; set; }
    public RoleDto Role { get; set; }
    public List<FunctionDto> Functions { get; set; }
    public bool ChangePasswordRequired { get; set; }

    public static AuthResult Failed(string errorCode, string errorMessage)
    {
        return new AuthResult
        {
            Success = false,
            ErrorCode = errorCode,
            ErrorMessage = errorMessage
        };
    }

    public static AuthResult Succeeded(
        UserDto user,
        EmployeeDto employee,
        DepartmentDto department,
        RoleDto role,
        List<FunctionDto> functions)
    {
        // A null user yields false instead of throwing, so the flag is true only when the user's
        // ChangePasswordNextLogin is true.
        return new AuthResult
        {
            Success = true,
            User = user,
            Employee = employee,
            Department = department,
            Role = role,
            Functions = functions,
            ChangePasswordRequired = user?.ChangePasswordNextLogin ?? false
        };
    }
}
