/*
 * Authenticates a user for a named application and assembles the result of that login. Both public
 * entry points trim the username and strip apostrophes, then fetch the user, by name and password
 * or by name alone. Both then hand the user to ValidateAndBuildResult. That method runs its checks
 * in a fixed order and stops at the first failure, returning a distinct code: user active,
 * employee record present, employee enabled, role assigned, permissions present. On success the
 * method mutates the passed UserDto, setting AdminApprovalBool and blanking Password, before
 * wrapping it in AuthResult.Succeeded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using track.application.Dtos.Aggregates;
using track.application.Interfaces;
using track.domain;
using track.domain.Entities;
using track.infrastructure.logging;

namespace track.application.Services
{
    /// <summary>
    /// Application-layer authentication service.
    /// Orchestrates user lookup, employee validation, and role assembly
    /// to return a fully populated AuthResult for the desktop client.
    /// </summary>
    public class AuthenticationService : IAuthenticationService
    {
        /// <summary>
        /// The user service supplies users, roles and function lists. The employee repository
        /// supplies the employee and department aggregate.
        /// </summary>
        private readonly IUserService _userService;
        private readonly IEmployeeRepository _employeeRepository;

        public AuthenticationService(
            IUserService userService,
            IEmployeeRepository employeeRepository)
        {
            _userService = userService;
            _employeeRepository = employeeRepository;
        }

        /// <summary>
        /// Null, empty or whitespace-only input fails with INVALID_INPUT before any lookup. appName
        /// is used only in the success log line. callerApp narrows the permissions returned.
        /// </summary>
        public AuthResult Authenticate(string username, string password, string appName, string callerApp = null)
        {
            if (string.IsNullOrWhiteSpace(username) || string.IsNullOrWhiteSpace(password))
            {
                return AuthResult.Failed("INVALID_INPUT", "Username and password are required.");
            }

            // Sanitize username
            username = username.Replace("'", "").Trim();

            // Get user
            var user = _userService.GetByCredentials(username, password);
            // A null result means no user matched the name and password together. The result does
            // not say which of the two was wrong.
            if (user == null)
            {
                AppLog.Log.Info($"Login failed (invalid credentials): {username}");
                return AuthResult.Failed("INVALID_CREDENTIALS", "Invalid username or password.");
            }

            return ValidateAndBuildResult(user, appName, callerApp);
        }

        /// <summary>
        /// Same flow as Authenticate but with no password comparison: any existing user name
        /// proceeds straight to the account checks.
        /// </summary>
        public AuthResult AuthenticateByUsername(string username, string appName, string callerApp = null)
        {
            if (string.IsNullOrWhiteSpace(username))
            {
                return AuthResult.Failed("INVALID_INPUT", "Username is required.");
            }

            // Sanitize username
            username = username.Replace("'", "").Trim();

            // Get user
            var user = _userService.GetByUsername(username);
            // Unlike Authenticate, this path can report USER_NOT_FOUND, because only the name was
            // looked up.
            if (user == null)
            {
                AppLog.Log.Info($"Login failed (user not found): {username}");
                return AuthResult.Failed("USER_NOT_FOUND", "User not found.");
            }

            return ValidateAndBuildResult(user, appName, callerApp);
        }

        /// <summary>
        /// The shared validation tail. Each early return logs the reason and leaves the UserDto
        /// unmodified; only the success path changes it.
        /// </summary>
        private AuthResult ValidateAndBuildResult(UserDto user, string appName, string callerApp)
        {
            if (!user.Active)
            {
                AppLog.Log.Info($"Login failed (user inactive): {user.Username}");
                return AuthResult.Failed("USER_INACTIVE", "User account is not active.");
            }

            // Get employee aggregate
            var empDetails = _employeeRepository.GetEmployeeDetailsDto(user.IdEmployees);
            // A missing aggregate and an aggregate without an Employee are both treated as an
            // absent employee.
            if (empDetails == null || empDetails.Employee == null)
            {
                AppLog.Log.Info($"Login failed (employee not found): {user.Username}");
                return AuthResult.Failed("EMPLOYEE_NOT_FOUND", "Associated employee record not found.");
            }

            // A disabled employee is rejected unless its id equals AppIdentifiers.idEmployee; that
            // one employee may log in even when disabled.
            if (!empDetails.Employee.Enable && empDetails.Employee.IdEmployees != AppIdentifiers.idEmployee)
            {
                AppLog.Log.Info($"Login failed (employee disabled): {user.Username}");
                return AuthResult.Failed("EMPLOYEE_DISABLED", "Associated employee is disabled.");
            }

            // Get role
            var role = _userService.GetRoleByUserDto(user.IdUsers);
            if (role == null)
            {
                AppLog.Log.Info($"Login failed (no role assigned): {user.Username}");
                return AuthResult.Failed("NO_ROLE", "No role assigned to user.");
            }

            // Get functions (permissions)
            List<FunctionDto> functions;
            // Admin roles skip the permission lookup and get an empty list. An empty list is not a
            // failure here, while the same empty list for any other role would be rejected below.
            if (role.IsAdmin)
            {
                functions = new List<FunctionDto>();
            }
            else
            {
                functions = _userService.GetFunctionListDto(role.IdRoles);
                // This emptiness check runs before the callerApp filter. A role whose functions
                // all fail the filter therefore still logs in, just with an empty list.
                if (functions == null || functions.Count == 0)
                {
                    AppLog.Log.Info($"Login failed (no functions assigned): {user.Username}");
                    return AuthResult.Failed("NO_FUNCTIONS", "User role has no permissions assigned.");
                }

                if (!string.IsNullOrWhiteSpace(callerApp))
                {
                    // The filter keeps names that begin with callerApp, ignoring case. For
                    // example, callerApp "Rep" keeps "RepExport" and "repView" but drops
                    // "Admin.Rep" and functions with a null name.
                    functions = functions
                        .Where(f => f.Name != null && f.Name.StartsWith(callerApp, StringComparison.OrdinalIgnoreCase))
                        .ToList();
                }
            }

            // Handle AdminApproval
            if (user.AdminApproval == -1)
            {
                // An AdminApproval of -1 defers to the role: approval becomes true only when the
                // role id equals AppIdentifiers.idRolesAdmin.
                user.AdminApprovalBool = (role.IdRoles == AppIdentifiers.idRolesAdmin);
            }
            else
            {
                // Any other AdminApproval value is converted directly to a bool by
                // Conversions.GetBool.
                user.AdminApprovalBool = track.domain.Helpers.Conversions.GetBool(user.AdminApproval, true);
            }

            // Clear password for security
            user.Password = string.Empty;

            // Only successful logins include the application name in the log.
            AppLog.Log.Info($"Login success ({appName}): {user.Username}");

            // Passes the same UserDto instance that was just changed, so the result carries the
            // blanked password and the computed approval flag.
            return AuthResult.Succeeded(user, empDetails.Employee, empDetails.Department, role, functions);
        }
    }
}
