/*
 * Builds a LogicContext the way the start does. DataFile copies a shipped JSON data file into a
 * new temporary folder, so each caller gets its own writable copy. Open loads the parameters from
 * that folder, signs in, and loads employee details only when sign-in succeeds.
 */
using track.application.Services;
using track.infrastructure;
using track.stubs;

namespace track.tests
{
    // Builds the program as the start does: a copy of a shipped data file, LogicContext, parameters, sign-in.
    public static class TestStart
    {
        public static readonly Guid Ana = Guid.Parse("0000000e-0000-4000-8000-000000000001");
        public static readonly Guid Rui = Guid.Parse("0000000e-0000-4000-8000-000000000002");

        public static string DataFile(string shipped = "example.json")
        {
            var file = Path.Combine(Directory.CreateTempSubdirectory("track").FullName, "data.json");
            File.Copy(Path.Combine(AppContext.BaseDirectory, "data", shipped), file);
            return file;
        }

        public static LogicContext Open(string file, string user = "admin", string password = "admin")
        {
            var logic = new LogicContext(new JsonDatabase(file), file, Path.GetDirectoryName(file));
            logic.LoadParameters(logic.RootPath);
            var auth = new AuthenticationService(logic.UserService, logic.EmployeeRepository).Authenticate(user, password, "time.track");
            // After a failed sign-in the context is still returned, just without employee details.
            if (auth.Success)
                logic.LoadEmployeeDetails("time.track", auth.User);
            return logic;
        }
    }
}
