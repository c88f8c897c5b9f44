/*
 * Drives the console start end to end and checks the services it wires up. Each test copies a
 * fresh data file with TestStart.DataFile, so what one test saves never reaches another. Run puts
 * the data option in front of the given arguments and returns Program.Main's exit code. The codes
 * pinned here are 0 when a job ran, 1 when sign-in fails, and 2 when the job's type or method is
 * unknown, the arguments do not fit it, or no job is named. The other tests call LoadParameters
 * and AuthenticationService directly on a context built by TestStart.Open.
 */
using track.application.Services;
using track.domain;
using track.domain.Entities;
using Xunit;

namespace track.tests
{
    // Jobs A1 and A2: the start opens the data file, loads the parameters, signs in and runs a job by name.
    public class StartTests
    {
        /// <summary>
        /// The data option always comes first, so callers pass only the sign-in options, the job
        /// name and its arguments.
        /// </summary>
        private static int Run(string file, params string[] args) =>
            track.console.Program.Main(new[] { "--data", file }.Concat(args).ToArray());

        [Fact]
        public void Start_RunsAJobAndSavesWhatItChanged()
        {
            var file = TestStart.DataFile();

            // Each job argument carries literal double quotes inside the string; the date text
            // must become 09:05 on the movement that is checked below.
            var code = Run(file, "--user", "admin", "--password", "admin", "Core.CheckMovementToAdd",
                $"\"{TestStart.Ana}\"", "\"ManualEventManualOnline\"", "\"2026-12-07T09:05:00\"");

            Assert.Equal(0, code);
            // A new context is opened on the same file, so the check only passes if the start
            // wrote the movement to disk; the query window covers the whole of the 7th.
            var movements = TestStart.Open(file).MovementRepository.GetList(new List<Guid> { TestStart.Ana }, new DateTime(2026, 12, 7), new DateTime(2026, 12, 8));
            Assert.Equal(new DateTime(2026, 12, 7, 9, 5, 0), Assert.Single(movements).Date);
        }

        [Fact]
        public void Start_RefusesWrongPasswordUnknownTargetsAndArgumentsThatDoNotFit()
        {
            var file = TestStart.DataFile();

            // Code 1 is a wrong password; code 2 covers an unknown type, an unknown method, an
            // extra argument GetUsersCount does not take, and a call that names no job at all.
            Assert.Equal(1, Run(file, "--user", "admin", "--password", "wrong", "UserService.GetUsersCount"));
            Assert.Equal(2, Run(file, "--user", "admin", "--password", "admin", "Nothing.GetUsersCount"));
            Assert.Equal(2, Run(file, "--user", "admin", "--password", "admin", "UserService.Nothing"));
            Assert.Equal(2, Run(file, "--user", "admin", "--password", "admin", "UserService.GetUsersCount", "1"));
            Assert.Equal(2, Run(file));
        }

        [Fact]
        public void LoadParameters_ReadsTheParametersRows()
        {
            var file = TestStart.DataFile();
            var logic = TestStart.Open(file);
            // TimeBetweenMovs is set to 7 both on the returned row and through a raw SQL UPDATE,
            // and a new endHourNightShift row is added, so the values read back below can only
            // come from LoadParameters reading the Parameters rows again.
            var row = logic.CrudService.GetByColumn<ParameterDto>("TimeBetweenMovs", "name").Single();
            row.Value = "7";
            logic.CrudService.Add(new ParameterDto { Name = "endHourNightShift", Value = "2000-01-01 06:30:00" });
            logic.ExecuteCustom("UPDATE [Parameters] SET value = '7' WHERE name = 'TimeBetweenMovs'");

            logic.LoadParameters(logic.RootPath);

            Assert.Equal(7, logic.Parameters.ParametersDto.TimeBetweenMovs);
            // The stored text of endHourNightShift is parsed into the ExtraHourNightShiftEnd
            // value, date part included.
            Assert.Equal(new DateTime(2000, 1, 1, 6, 30, 0), logic.Parameters.ParametersDto.ExtraHourNightShiftEnd);
        }

        [Fact]
        public void Authenticate_RefusesEachCaseItChecksAndLoadsTheSignedInUser()
        {
            var logic = TestStart.Open(TestStart.DataFile());
            var auth = new AuthenticationService(logic.UserService, logic.EmployeeRepository);
            var role = new RoleDto { IdRoles = Guid.NewGuid() };
            logic.CrudService.Add(role);
            // Passwords are stored as MD5 hashes, so this user signs in with the plain text pw.
            logic.CrudService.Add(new UserDto { IdUsers = Guid.NewGuid(), Username = "off", Password = track.domain.Helpers.Conversions.GetMd5Hash("pw"), Active = false, IdEmployees = TestStart.Ana });
            var rui = new UserDto { IdUsers = Guid.NewGuid(), Username = "rui", Password = track.domain.Helpers.Conversions.GetMd5Hash("pw"), Active = true, IdEmployees = TestStart.Rui };
            logic.CrudService.Add(rui);

            // The refusals are tried in turn: a blank password gives INVALID_INPUT, a wrong one
            // INVALID_CREDENTIALS, an inactive user USER_INACTIVE, and an active user without a
            // role NO_ROLE.
            Assert.Equal("INVALID_INPUT", auth.Authenticate("admin", " ", "t").ErrorCode);
            Assert.Equal("INVALID_CREDENTIALS", auth.Authenticate("admin", "nope", "t").ErrorCode);
            Assert.Equal("USER_INACTIVE", auth.Authenticate("off", "pw", "t").ErrorCode);
            Assert.Equal("NO_ROLE", auth.Authenticate("rui", "pw", "t").ErrorCode);
            // The role linked here has no functions, which turns the same sign-in into
            // NO_FUNCTIONS.
            logic.CrudService.Add(new UserRoleDto { IdUsers = rui.IdUsers, IdRoles = role.IdRoles });
            Assert.Equal("NO_FUNCTIONS", auth.Authenticate("rui", "pw", "t").ErrorCode);
            Assert.Equal("USER_NOT_FOUND", auth.AuthenticateByUsername("ghost", "t").ErrorCode);

            var ok = auth.Authenticate("admin", "admin", "t");
            Assert.True(ok.Success);
            Assert.Equal(AppIdentifiers.idRolesAdmin, ok.Role.IdRoles);
            // A successful result clears the password on the returned user; the EmployeeDetails
            // checked next were loaded by the admin sign-in inside TestStart.Open.
            Assert.Equal(string.Empty, ok.User.Password);
            Assert.Equal(AppIdentifiers.idEmployee, logic.EmployeeDetails.Employee.IdEmployees);
            Assert.Contains(logic.EmployeeDetails.EmployeeList, e => e.Employee.IdEmployees == TestStart.Ana);
        }
    }
}
