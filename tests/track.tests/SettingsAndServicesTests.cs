/*
 * Each test opens its own logic context from the test data file, seeds rows through the CRUD
 * service and checks the results. The checks cover four areas: the user service's scope lists, the
 * AI login service against a local stub server, parameter saving with its audit rows, and loading
 * and saving one employee's parameters. The scope tests build on ScopeData and the employee
 * parameter tests build on EmployeeParameterData. The two fixed GUIDs are the parents that every
 * new department and cost center hangs under.
 */
using Newtonsoft.Json;
using track.application.Dtos.Helpers;
using track.application.Logic;
using track.domain;
using track.domain.Entities;
using track.infrastructure;
using track.stubs;
using Xunit;

namespace track.tests
{
    // Jobs A3 (user scope), A4 (AI login), A6 (save parameters) and A7 (employee parameters).
    public class SettingsAndServicesTests
    {
        /// <summary>
        /// Root department and root cost center of the data file; the admin counts below include
        /// them (4 departments, 5 cost centers).
        /// </summary>
        private static readonly Guid General = Guid.Parse("00000002-0000-4000-8000-000000000002");
        private static readonly Guid GeneralCc = Guid.Parse("00000002-0000-4000-8000-000000000003");

        // Departments Production > Line A and Sales under General; Rui in Production on CC Prod (CC Prod 1 below it),
        // Ana in Line A allocated to CC Line; one task per cost center; user "rui" with a role that is not admin.
        private static (LogicContext logic, UserDto rui) ScopeData()
        {
            var logic = TestStart.Open(TestStart.DataFile());
            var crud = logic.CrudService;
            // Ids that later rows point to are kept in locals; Sales and CC Prod 1 get inline ids
            // because nothing else refers to them.
            Guid production = Guid.NewGuid(), lineA = Guid.NewGuid(), ccProd = Guid.NewGuid(), ccLine = Guid.NewGuid(), ccSales = Guid.NewGuid();
            crud.Add(new DepartmentDto { IdDepartment = production, IdFather = General, Name = "Production" });
            crud.Add(new DepartmentDto { IdDepartment = lineA, IdFather = production, Name = "Line A" });
            crud.Add(new DepartmentDto { IdDepartment = Guid.NewGuid(), IdFather = General, Name = "Sales" });
            crud.Add(new CostCenterDto { IdCostCenter = ccProd, IdParent = GeneralCc, Name = "CC Prod" });
            crud.Add(new CostCenterDto { IdCostCenter = Guid.NewGuid(), IdParent = ccProd, Name = "CC Prod 1" });
            crud.Add(new CostCenterDto { IdCostCenter = ccLine, IdParent = GeneralCc, Name = "CC Line" });
            crud.Add(new CostCenterDto { IdCostCenter = ccSales, IdParent = GeneralCc, Name = "CC Sales" });
            crud.Add(new TaskManagementDto { Code = "T1", IdCostCenter = ccProd });
            crud.Add(new TaskManagementDto { Code = "T2", IdCostCenter = ccSales });
            crud.Add(new TaskManagementDto { Code = "T3", IdCostCenter = ccLine });
            // Two empty sectors with no link to Rui, so a non-admin sees none until
            // AllSectorsAvailable is set.
            crud.Add(new SectorDto());
            crud.Add(new SectorDto());
            // Rui's employee is read, moved and written back; Production as his department is what
            // brings Production and its child Line A into his department scope.
            var ruiEmployee = crud.Get<EmployeeDto>(TestStart.Rui);
            ruiEmployee.IdDepartment = production;
            ruiEmployee.IdCostCenter = ccProd;
            crud.Update(ruiEmployee);
            var ana = crud.Get<EmployeeDto>(TestStart.Ana);
            ana.IdDepartment = lineA;
            crud.Update(ana);
            // The test expects CC Line and task T3 in Rui's scope, and this allocation of Ana (who
            // sits in Line A under Production) is their only link to him.
            crud.Add(new EmployeeCostCenterDto { IdEmployees = TestStart.Ana, IdCostCenter = ccLine });
            // The role carries only an id, so IsAdmin stays false, as the role assertion in the
            // first scope test expects.
            var role = new RoleDto { IdRoles = Guid.NewGuid() };
            crud.Add(role);
            var rui = new UserDto { IdUsers = Guid.NewGuid(), Username = "rui", Active = true, IdEmployees = TestStart.Rui };
            crud.Add(rui);
            crud.Add(new UserRoleDto { IdUsers = rui.IdUsers, IdRoles = role.IdRoles });
            return (logic, rui);
        }

        [Fact]
        public void UserScope_AdminSeesEverythingAUserHisDepartmentsAndWhatHangsFromThem()
        {
            var (logic, rui) = ScopeData();
            var users = logic.UserService;
            var admin = AppIdentifiers.idUsers;

            // Assert.Equal compares sequences in order, so these expected lists, which are in name
            // order, also pin the sorting.
            Assert.Equal(new[] { "Line A", "Production" }, users.GetDepartmentListDtoByUser(rui.IdUsers, false).Select(x => x.Name));
            // CC Prod 1 comes in as a child of CC Prod; CC Sales is outside the scope.
            Assert.Equal(new[] { "CC Line", "CC Prod", "CC Prod 1" }, users.GetCostCenterListDtoByUser(rui.IdUsers, false).Select(x => x.Name));
            Assert.Empty(users.GetSectorListDtoByUser(rui.IdUsers));
            // The last argument is the employee whose row gets EmployeeMine set; the third
            // argument false lists everyone in scope.
            var employees = users.GetEmployeeListDtoByUser(rui.IdUsers, false, false, TestStart.Rui);
            Assert.Equal(new[] { "Ana Silva", "Rui Costa" }, employees.Select(x => x.Name));
            Assert.Equal(new[] { false, true }, employees.Select(x => x.EmployeeMine));
            // Index 1 is Rui's row, and it carries the "rui" user account.
            Assert.Equal("rui", employees[1].User.Username);
            // T2 is missing because its cost center, CC Sales, is outside Rui's scope.
            Assert.Equal(new[] { "T1", "T3" }, users.GetTaskManagementListDtoByUser(rui.IdUsers, false).Select(x => x.Code));

            // 4 = General plus Production, Line A and Sales.
            Assert.Equal(4, users.GetDepartmentListDtoByUser(admin, true).Count);
            // 5 = the root cost center plus the four added in ScopeData.
            Assert.Equal(5, users.GetCostCenterListDtoByUser(admin, true).Count);
            Assert.Equal(2, users.GetSectorListDtoByUser(admin).Count);
            // "Administrator" is the admin's employee from the data file.
            Assert.Equal(new[] { "Administrator", "Ana Silva", "Rui Costa" }, users.GetEmployeeListDtoByUser(admin, true, false, AppIdentifiers.idEmployee).Select(x => x.Name));
            Assert.Equal(3, users.GetTaskManagementListDtoByUser(admin, true).Count);
            var withRoles = users.GetUserWithRoleListDto();
            // Only two users exist: admin from the data file and rui from ScopeData.
            Assert.Equal(new[] { "admin", "rui" }, withRoles.Select(x => x.User.Username));
            Assert.Equal(new[] { true, false }, withRoles.Select(x => x.Role.IsAdmin));
            Assert.Equal(2, users.GetUsersCount());
        }

        [Fact]
        public void UserScope_OwnDataOnlyAllTasksAllSectorsAndAUserWithoutEmployee()
        {
            var (logic, rui) = ScopeData();
            var users = logic.UserService;

            // With the third argument true, only Rui's own employee row is returned.
            Assert.Equal(new[] { "Rui Costa" }, users.GetEmployeeListDtoByUser(rui.IdUsers, false, true, TestStart.Rui).Select(x => x.Name));
            rui.ShowAllTasks = true;
            rui.AllSectorsAvailable = true;
            // The flags are written through Update before querying, because the service is given
            // only the user id.
            logic.CrudService.Update(rui);
            // 3 = T1, T2 and T3, so T2 on CC Sales now appears as well.
            Assert.Equal(3, users.GetTaskManagementListDtoByUser(rui.IdUsers, false).Count);
            Assert.Equal(2, users.GetSectorListDtoByUser(rui.IdUsers).Count);

            // The employee id points to no employee row, and the user has no role, so every scoped
            // list is expected to be empty.
            var loose = new UserDto { IdUsers = Guid.NewGuid(), Username = "loose", IdEmployees = Guid.NewGuid() };
            logic.CrudService.Add(loose);
            Assert.Empty(users.GetDepartmentListDtoByUser(loose.IdUsers, false));
            Assert.Empty(users.GetCostCenterListDtoByUser(loose.IdUsers, false));
            Assert.Empty(users.GetEmployeeListDtoByUser(loose.IdUsers, false, false, loose.IdEmployees));
            Assert.Empty(users.GetTaskManagementListDtoByUser(loose.IdUsers, false));
        }

        [Fact]
        public void AiLogin_SignsInToTheServerWithTheClientAsTenancy()
        {
            // The using declaration stops the stub server at the end of the test.
            using var server = AiLoginStub.Start();
            server.AddUser("acme", "ana", "pw1");

            // "acme" is the tenancy the stub registered the user under.
            var result = AiLoginService.FromConfig(server.BaseUrl).Login("ana", "pw1", "acme");

            Assert.True(result.Success, result.ErrorMessage);
            Assert.False(string.IsNullOrEmpty(result.AccessToken));
            // Token is expected to mirror AccessToken.
            Assert.Equal(result.AccessToken, result.Token);
            Assert.False(string.IsNullOrEmpty(result.RefreshToken));
        }

        [Fact]
        public void AiLogin_RefusesWrongPasswordOtherTenancyNoUrlAndNoServer()
        {
            using var server = AiLoginStub.Start();
            server.AddUser("acme", "ana", "pw1");
            var service = AiLoginService.FromConfig(server.BaseUrl);

            var wrong = service.Login("ana", "nope", "acme");
            Assert.False(wrong.Success);
            // The message text, including the 401 status from the stub, is compared exactly.
            Assert.Equal("AI login API call failed with status code 401.", wrong.ErrorMessage);
            // The same credentials under another tenancy must fail.
            Assert.False(service.Login("ana", "pw1", "other").Success);
            // A URL of a single space counts as not configured.
            Assert.Equal("AI login API URL is not configured.", AiLoginService.FromConfig(" ").Login("ana", "pw1", "acme").ErrorMessage);

            var url = server.BaseUrl;
            // The URL is kept before the server is stopped, so this login reaches a dead endpoint
            // and reports an exception instead of a status code.
            server.Dispose();
            Assert.StartsWith("Exception while calling AI login API", AiLoginService.FromConfig(url).Login("ana", "pw1", "acme").ErrorMessage);
        }

        [Fact]
        public void SaveParameters_ChangedValuesReachTheRowsAndAreAudited()
        {
            var logic = TestStart.Open(TestStart.DataFile());
            var old = logic.Parameters.ParametersDto;
            // The JSON round trip makes a separate copy, so the edits below leave old intact for
            // comparison.
            var changed = JsonConvert.DeserializeObject<ParameterSettings>(JsonConvert.SerializeObject(old));
            changed.TimeBetweenMovs = 7;
            changed.RoundExtraHours = true;
            changed.ExtraHourNightShift = new DateTime(2000, 1, 1, 21, 30, 0);

            // The expected 3 matches the three changed fields here, while the unchanged case in
            // the next test expects 1.
            Assert.Equal(3, logic.Parameters.SaveParameters(old, changed));

            // Reads the one row with this name; Single fails if the row is missing or duplicated.
            string Row(string name) => logic.CrudService.GetByColumn<ParameterDto>(name, "name").Single().Value;
            Assert.Equal("7", Row("TimeBetweenMovs"));
            // RoundExtraHours is stored under the row name "extraHour3030" as the text "True".
            Assert.Equal("True", Row("extraHour3030"));
            // Reloading from storage shows the values were persisted, not only held in memory.
            logic.LoadParameters(logic.RootPath);
            Assert.Equal(7, logic.Parameters.ParametersDto.TimeBetweenMovs);
            Assert.True(logic.Parameters.ParametersDto.RoundExtraHours);
            Assert.Equal(new DateTime(2000, 1, 1, 21, 30, 0), logic.Parameters.ParametersDto.ExtraHourNightShift);

            var audit = logic.CrudService.GetAll<AuditLogDto>().ToList();
            Assert.Equal(3, audit.Count);
            // Every audit row is a Parameters Update attributed to the admin employee.
            Assert.All(audit, a => Assert.Equal(("Parameters", "Update", AppIdentifiers.idEmployee), (a.TableName, a.Action, a.IdEmployees)));
            var minutes = audit.Single(a => a.NewValues.Contains("TimeBetweenMovs"));
            // Each audit row holds a one-key JSON object per parameter; 5 is the value from the
            // data file.
            Assert.Equal(("{\"TimeBetweenMovs\":5}", "{\"TimeBetweenMovs\":7}"), (minutes.OldValues, minutes.NewValues));
        }

        [Fact]
        public void SaveParameters_NothingChangedWritesNothing()
        {
            var logic = TestStart.Open(TestStart.DataFile());
            // An unchanged copy of the current settings.
            var same = JsonConvert.DeserializeObject<ParameterSettings>(JsonConvert.SerializeObject(logic.Parameters.ParametersDto));

            Assert.Equal(1, logic.Parameters.SaveParameters(logic.Parameters.ParametersDto, same));
            // Nothing changed, so no audit rows are written.
            Assert.Empty(logic.CrudService.GetAll<AuditLogDto>());
        }

        // Hour packages in use (days 7 = Saturday, 60 min a day); Ana with her own parameters and package settings.
        private static (LogicContext logic, EmployeeDto ana) EmployeeParameterData(bool different = true)
        {
            var logic = TestStart.Open(TestStart.DataFile());
            // These general settings are changed only in memory; Ana's package rows override the
            // day and minutes.
            logic.Parameters.ParametersDto.UseHourPackage = true;
            logic.Parameters.ParametersDto.HourPackageDayToUse = "7";
            logic.Parameters.ParametersDto.HourPackageMaxDayMinutes = 60;
            var ana = logic.CrudService.Get<EmployeeDto>(TestStart.Ana);
            ana.HoursPackage = 1;
            // The text "1" or "0" decides whether her EmployeeParameter rows are used.
            ana.DifferentParameters = different ? "1" : "0";
            ana.DifferentPackageHoursConfigurations = "1";
            logic.CrudService.Update(ana);
            logic.CrudService.Add(new EmployeeParameterDto { IdEmployees = TestStart.Ana, Name = "initHourNightShift", Value = "2000-01-01 22:00:00" });
            logic.CrudService.Add(new EmployeeParameterDto { IdEmployees = TestStart.Ana, Name = "minExtraHoursToExport", Value = "30" });
            logic.CrudService.Add(new EmployeePackageHourDto { IdEmployees = TestStart.Ana, Name = "hourPackageDayToUse", Value = "23456" });
            logic.CrudService.Add(new EmployeePackageHourDto { IdEmployees = TestStart.Ana, Name = "HourPackageMaxDayMinutes", Value = "120" });
            return (logic, ana);
        }

        [Fact]
        public void EmployeeParameters_LoadsHerOwnValuesThePackageDayAndSavesThem()
        {
            var (logic, ana) = EmployeeParameterData();
            var parameters = new EmployeeParameters(logic);

            parameters.GetEmployeeParameters(ana);
            var mine = parameters.EmployeeParametersDto;
            // 22:00 and 30 come from her parameter rows; "23456" and 120 replace the general "7"
            // and 60.
            Assert.Equal((new DateTime(2000, 1, 1, 22, 0, 0), 30, "23456", 120), (mine.ExtraHourNightShift, mine.MinExtraHoursToExport, mine.HourPackageDayToUse, mine.HourPackageMaxDayMinutes));
            Assert.True(mine.HoursPackage);
            // 2026-12-07 is a Monday, digit 2 in the day scheme where 7 is Saturday, and 2 is in
            // "23456", so PackageHourDay is true.
            parameters.LoadPackageHourDay(false, new DateTime(2026, 12, 7));
            Assert.True(mine.PackageHourDay);
            // 2026-12-12 is a Saturday (7), which is not in "23456", so the result is false.
            parameters.LoadPackageHourDay(false, new DateTime(2026, 12, 12));
            Assert.False(mine.PackageHourDay);
            // 2026-12-08 is a Tuesday (3), which is in the list, yet with the first argument true
            // the result is false.
            parameters.LoadPackageHourDay(true, new DateTime(2026, 12, 8));
            Assert.False(mine.PackageHourDay);

            mine.MinExtraHoursToExport = 45;
            mine.HourPackageDayToUse = "7";
            (mine.HourPackageMaxYearMinutes, mine.HourPackageYearTransitionMinutes) = (600, 90);
            // The edited values are saved through Core and then read back as a new object.
            logic.Core.SaveEmployeeParametersDto(mine, ana);
            var saved = logic.Core.GetEmployeeParametersDto(ana);
            Assert.Equal((600, 90), (saved.HourPackageMaxYearMinutes, saved.HourPackageYearTransitionMinutes));
            // The night shift is untouched, 45 and "7" are the new values, and 120 is kept.
            Assert.Equal((new DateTime(2000, 1, 1, 22, 0, 0), 45, "7", 120), (saved.ExtraHourNightShift, saved.MinExtraHoursToExport, saved.HourPackageDayToUse, saved.HourPackageMaxDayMinutes));
            // The existing row is updated in place; Single also proves no second row was added.
            Assert.Equal("45", logic.CrudService.GetByColumn<EmployeeParameterDto>(TestStart.Ana, "IdEmployees").Single(x => x.Name == "minExtraHoursToExport").Value);
        }

        [Fact]
        public void EmployeeParameters_GeneralValuesWithoutHerOwnOrWithoutPackageAndNoEmployee()
        {
            var (logic, ana) = EmployeeParameterData(different: false);

            // With DifferentParameters "0", her 22:00 row is not used: the test expects midnight,
            // while 30 is still expected.
            var general = logic.Core.GetEmployeeParametersDto(ana);
            Assert.Equal((new DateTime(2000, 1, 1), 30), (general.ExtraHourNightShift, general.MinExtraHoursToExport));

            // Changed only on the object passed in, with no Update; the package values fall back
            // to the general "7" and 60.
            ana.HoursPackage = 0;
            var noPackage = logic.Core.GetEmployeeParametersDto(ana);
            Assert.Equal((false, "7", 60), (noPackage.HoursPackage, noPackage.HourPackageDayToUse, noPackage.HourPackageMaxDayMinutes));

            // With no employee, the defaults come back: 0 minutes, AllowDrag true and the general
            // package day.
            var none = logic.Core.GetEmployeeParametersDto(null);
            Assert.Equal((0, true, "7"), (none.MinExtraHoursToExport, none.AllowDrag, none.HourPackageDayToUse));
            logic.Core.SaveEmployeeParametersDto(none, null);
            // Saving for no employee adds no rows; only the two from setup remain.
            Assert.Equal(2, logic.CrudService.GetAll<EmployeeParameterDto>().Count());
        }
    }
}
