/*
 * Builds the per-session context the application layer runs on. It holds one ISqlStore and the
 * repositories, user service, Parameters and Core, each constructed over this same object, plus
 * cached auxiliary tables and the signed-in user's details. LoadParameters fills Parameters from
 * the stored rows. LoadEmployeeDetails then copies Parameters.ParametersDto into the user's
 * details and calls LoadDetails, which fills AuxiliarTables by reflection and builds the lists the
 * user may see. IsHoliday and FunctionExists read those caches, raw SQL passes straight to the
 * store, and four members throw NotSupportedException instead of returning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using track.application.Dtos.Aggregates;
using track.application.Dtos.Helpers;
using track.application.Interfaces;
using track.application.Logic;
using track.application.Services;
using track.domain.Entities;
using track.infrastructure.logging;
using track.infrastructure.Repositories;

namespace track.infrastructure
{
    /// <summary>
    /// The logic context the program runs on: the data store, the repositories over it, the parameters,
    /// the engine (Core), the auxiliary tables and the details of the signed-in user.
    /// </summary>
    public class LogicContext : ILogicContext
    {
        /// <summary>
        /// The sole data store; CrudService, ExecuteCustom and QueryCustom all reach it.
        /// </summary>
        private readonly ISqlStore _store;
        /// <summary>
        /// Used only to build UserService; unlike the other repositories it has no public property.
        /// </summary>
        private readonly UserRepository _userRepository;

        public LogicContext(ISqlStore store, string connectionString = "", string rootPath = "")
        {
            // Each repository, Parameters and Core receives this context rather than the store and
            // reaches data through CrudService and the other members here. _store is assigned
            // first, so CrudService already returns it while they are being built.
            _store = store;
            ConnectionString = connectionString;
            RootPath = rootPath;
            // Created before the repositories, so it is already set if any of them reads it while
            // being constructed.
            RepositoryAuditContext = new RepositoryAuditContext();
            CrudServiceCloud = new CrudServiceCloud(this);
            _userRepository = new UserRepository(this);
            UserService = new UserService(_userRepository);
            EmployeeRepository = new EmployeeRepository(this);
            DeviceRepository = new DeviceRepository(this);
            BiometricRepository = new BiometricRepository(this);
            AccessRepository = new AccessRepository(this);
            ScheduleRepository = new ScheduleRepository(this);
            MovementRepository = new MovementRepository(this);
            AbsenceRepository = new AbsenceRepository(this);
            ScheduleSequenceRepository = new ScheduleSequenceRepository(this);
            ScheduleChangeRepository = new ScheduleChangeRepository(this);
            HourPackageRepository = new HourPackageRepository(this);
            WorkResumeRepository = new WorkResumeRepository(this);
            SettingsRepository = new SettingsRepository(this);
            ScaleRepository = new ScaleRepository(this);
            TaskManagementRepository = new TaskManagementRepository(this);
            ZoneRepository = new ZoneRepository(this);
            VacationRepository = new VacationRepository(this);
            VisitorRepository = new VisitorRepository(this);
            SportRepository = new SportRepository(this);
            SpaceRepository = new SpaceRepository(this);
            ProfileRepository = new ProfileRepository(this);
            ChatRepository = new ChatRepository(this);
            AlertRepository = new AlertRepository(this);
            GroupRepository = new GroupRepository(this);
            ExportModelRepository = new ExportModelRepository(this);
            AuditRepository = new AuditRepository(this);
            ExpenseRepository = new ExpenseRepository(this);
            CanteenRepository = new CanteenRepository(this);
            ReportRepository = new ReportRepository(this);
            // Parameters and Core come after all repositories, so every repository property is set
            // by the time they receive this context.
            Parameters = new Parameters(this);
            Core = new Core(this);
            // These start as objects rather than null, so IsHoliday and FunctionExists have
            // something to read before anything is loaded; their inner members are guarded with ??
            // and ?..
            AuxiliarTables = new AuxiliarTablesDto();
            EmployeeDetails = new EmployeeDetailsDto();
        }

        public ICrudService CrudService => _store;
        public ICrudServiceCloud CrudServiceCloud { get; }
        public IUserService UserService { get; }
        public IEmployeeRepository EmployeeRepository { get; }
        public IDeviceRepository DeviceRepository { get; }
        public IBiometricRepository BiometricRepository { get; }
        public IAccessRepository AccessRepository { get; }
        public IScheduleRepository ScheduleRepository { get; }
        public IMovementRepository MovementRepository { get; }
        public IAbsenceRepository AbsenceRepository { get; }
        public IScheduleSequenceRepository ScheduleSequenceRepository { get; }
        public IScheduleChangeRepository ScheduleChangeRepository { get; }
        public IHourPackageRepository HourPackageRepository { get; }
        public IWorkResumeRepository WorkResumeRepository { get; }
        public ISettingsRepository SettingsRepository { get; }
        public IScaleRepository ScaleRepository { get; }
        public ITaskManagementRepository TaskManagementRepository { get; }
        public IZoneRepository ZoneRepository { get; }
        public IVacationRepository VacationRepository { get; }
        public IVisitorRepository VisitorRepository { get; }
        public ISportRepository SportRepository { get; }
        public ISpaceRepository SpaceRepository { get; }
        public IProfileRepository ProfileRepository { get; }
        public IChatRepository ChatRepository { get; }
        public IAlertRepository AlertRepository { get; }
        public IGroupRepository GroupRepository { get; }
        public IExportModelRepository ExportModelRepository { get; }
        public IAuditRepository AuditRepository { get; }
        public IExpenseRepository ExpenseRepository { get; }
        public ICanteenRepository CanteenRepository { get; }
        public IReportRepository ReportRepository { get; }
        public IRepositoryAuditContext RepositoryAuditContext { get; }
        public Parameters Parameters { get; set; }
        public Core Core { get; set; }
        public AuxiliarTablesDto AuxiliarTables { get; set; }
        public EmployeeDetailsDto EmployeeDetails { get; set; }
        public string ConnectionString { get; }
        /// <summary>
        /// Always empty in this context, whatever UseCloud holds.
        /// </summary>
        public string CloudConnectionString => string.Empty;
        /// <summary>
        /// Empty by default, so LogExceptions writes no client prefix until it is set.
        /// </summary>
        public string ClientId { get; set; } = string.Empty;
        public bool UseCloud { get; set; }
        public string RootPath { get; set; }
        /// <summary>
        /// Every read returns the shared static AppLog.Log.
        /// </summary>
        public IStaticLog Log => AppLog.Log;

        /// <summary>
        /// A holiday of the general calendar on that day (holidays repeat every year, as Core reads them).
        /// </summary>
        public bool IsHoliday(int day, int month, int year)
        {
            // Uses the cached Holidays list once it is filled. Until then, each call reads every
            // HolidayDto row through CrudService and keeps nothing.
            var holidays = AuxiliarTables.Holidays ?? CrudService.GetAll<HolidayDto>().ToList();
            // Only day, month and the city id are compared, so a holiday stored with day 25 and
            // month 12 matches IsHoliday(25, 12, y) for every y.
            return holidays.Any(h => h.Date.Day == day && h.Date.Month == month && h.HolidayCity == track.domain.AppIdentifiers.idCity);
        }

        /// <summary>
        /// A string that is not a Guid gives false before the role is checked, so even an admin
        /// gets false for "abc".
        /// </summary>
        public bool FunctionExists(string id) => Guid.TryParse(id, out Guid idFunction) && FunctionExists(idFunction);

        /// <summary>
        /// The signed-in user may use the function: an admin role may use all of them.
        /// </summary>
        public bool FunctionExists(Guid id) =>
            EmployeeDetails.Role?.IsAdmin == true || (EmployeeDetails.FunctionList?.Any(f => f.IdFunctions == id) ?? false);

        /// <summary>
        /// The message reads "ClientId MethodName: errorMessage", or "MethodName: errorMessage"
        /// while ClientId is empty. The exception is passed to the logger alongside it.
        /// </summary>
        public void LogExceptions(string errorMessage, Exception ex, string methodName) =>
            AppLog.Log.Error($"{(ClientId != "" ? ClientId + " " : "")}{methodName}: {errorMessage}", ex);

        /// <summary>
        /// Pass-throughs to the store: ExecuteCustom returns whatever count its Execute gives, and
        /// QueryCustom forwards the optional parameters object unchanged.
        /// </summary>
        public int ExecuteCustom(string sql) => _store.Execute(sql);

        public IEnumerable<T> QueryCustom<T>(string sql, object parameters = null) where T : class => _store.Query<T>(sql, parameters);

        /// <summary>
        /// Fills the parameters from the Parameters rows, then the period, logo and auxiliary lists.
        /// </summary>
        public void LoadParameters(string picturesLocation, bool loadCompanyLogoFromDatabase = true)
        {
            // LoadParameters is called with the current instance and all ParameterDto rows, and
            // its result replaces the property, so the next two calls run on the object it
            // returns.
            Parameters = Parameters.LoadParameters(Parameters, CrudService.GetAll<ParameterDto>().ToList());
            // The period, logo and auxiliary lists load only after the stored rows are applied;
            // loadCompanyLogoFromDatabase is passed on unchanged.
            Parameters.LoadConfigurationParametro(picturesLocation, loadCompanyLogoFromDatabase);
            Parameters.LoadAuxiliarParameters();
        }

        /// <summary>
        /// Loads the signed-in user: the employee, role, functions and parameters, then the tables and lists the user sees.
        /// </summary>
        public void LoadEmployeeDetails(string appName, UserDto userDto = null, Guid? idUsers = null, bool portal = false)
        {
            // A given userDto wins over idUsers. With neither, or when Get returns null, a warning
            // is logged and the previous EmployeeDetails and AuxiliarTables stay as they were.
            var user = userDto ?? (idUsers.HasValue ? CrudService.Get<UserDto>(idUsers.Value) : null);
            if (user == null)
            {
                AppLog.Log.Warn($"{appName}: no user to load");
                return;
            }

            // Replaces the previous details whole. When GetEmployeeDetailsDto returns null, an
            // empty EmployeeDetailsDto is used so the assignments below have an object.
            EmployeeDetails = EmployeeRepository.GetEmployeeDetailsDto(user.IdEmployees) ?? new EmployeeDetailsDto();
            EmployeeDetails.User = user;
            EmployeeDetails.Role = UserService.GetRoleByUserDto(user.IdUsers);
            // No role gives an empty function list, an admin role gets every FunctionDto row, and
            // any other role gets its own list. FunctionExists also lets admins through without
            // consulting this list.
            EmployeeDetails.FunctionList = EmployeeDetails.Role == null ? new List<FunctionDto>()
                : EmployeeDetails.Role.IsAdmin ? CrudService.GetAll<FunctionDto>().ToList() : UserService.GetFunctionListDto(EmployeeDetails.Role.IdRoles);
            // Copies Parameters.ParametersDto as it stands now, so LoadParameters must have run
            // first for the details to carry loaded values.
            EmployeeDetails.Parameters = Parameters.ParametersDto;
            // Runs after User and Role are set, since LoadDetails reads both to build the user's
            // lists.
            LoadDetails(portal);
            if (EmployeeDetails.Employee != null)
            {
                // Only when the details carry an Employee; otherwise EmployeeParameters is left as
                // the details already had it.
                EmployeeDetails.EmployeeParameters = Core.GetEmployeeParametersDto(EmployeeDetails.Employee);
            }
        }

        /// <summary>
        /// Loads every auxiliary table, and the departments, cost centers, sectors, employees and tasks the user sees.
        /// </summary>
        public void LoadDetails(bool portal = false, Dictionary<string, bool> moduleDictionary = null)
        {
            // Finds the parameterless GetAll<T> of ICrudService by reflection; First throws
            // InvalidOperationException if no such overload exists.
            var getAll = typeof(ICrudService).GetMethods().First(m => m.Name == nameof(ICrudService.GetAll) && m.GetParameters().Length == 0);
            // Every writable property is treated as a list type whose first generic argument is
            // the row type, so a property of type List<X> is filled from GetAll<X>(). A writable
            // property of any other shape fails here.
            foreach (var property in typeof(AuxiliarTablesDto).GetProperties().Where(p => p.CanWrite))
            {
                // The cast to IEnumerable<object> relies on covariance, which holds for reference
                // row types only.
                var rows = (IEnumerable<object>)getAll.MakeGenericMethod(property.PropertyType.GetGenericArguments()[0]).Invoke(CrudService, null);
                // Creates a fresh instance of the property's own type, so that type needs a
                // parameterless constructor and must implement IList; the old list is replaced,
                // not cleared.
                var list = (System.Collections.IList)Activator.CreateInstance(property.PropertyType);
                foreach (var row in rows)
                {
                    list.Add(row);
                }
                property.SetValue(AuxiliarTables, list);
            }

            var user = EmployeeDetails.User;
            // The tables are loaded even with no signed-in user; the user's own lists are filled
            // only when User is set.
            if (user == null)
            {
                return;
            }

            // A missing role counts as not admin.
            bool isAdmin = EmployeeDetails.Role?.IsAdmin ?? false;
            EmployeeDetails.DepartmentList = UserService.GetDepartmentListDtoByUser(user.IdUsers, isAdmin);
            EmployeeDetails.CostCenterList = UserService.GetCostCenterListDtoByUser(user.IdUsers, isAdmin);
            EmployeeDetails.SectorList = UserService.GetSectorListDtoByUser(user.IdUsers);
            // Also passes the role's OnlyIsDataBool (false without a role) and the user's own
            // employee id.
            EmployeeDetails.EmployeeList = UserService.GetEmployeeListDtoByUser(user.IdUsers, isAdmin, EmployeeDetails.Role?.OnlyIsDataBool ?? false, user.IdEmployees);
            EmployeeDetails.TaskManagementList = UserService.GetTaskManagementListDtoByUser(user.IdUsers, isAdmin);
            // ToList gives ProfileList a new list built from Profiles; the other three lists below
            // are assigned directly.
            EmployeeDetails.ProfileList = AuxiliarTables.Profiles.ToList();
            EmployeeDetails.ScheduleList = AuxiliarTables.Schedules;
            EmployeeDetails.ReasonList = AuxiliarTables.Reasons;
            EmployeeDetails.DeviceList = AuxiliarTables.Devices;
        }

        /// <summary>
        /// This and the next three members throw NotSupportedException on every call, so callers
        /// through ILogicContext get an exception rather than a result.
        /// </summary>
        public EmployeeAggregateDto GetEmployeeAggregateDto(Guid idEmployees) =>
            throw new NotSupportedException("GetEmployeeAggregateDto is not used by the program");

        public void GenerateMenuFromXml(bool isAdmin, List<FunctionDto> functionList, Dictionary<string, bool> moduleDictionary) =>
            throw new NotSupportedException("The menu belongs to the desktop client, which is not part of this program");

        public List<object> GetTranslatedAlertsTypeComboSource(List<AlertsTypeDto> list) =>
            throw new NotSupportedException("Combo sources belong to the desktop client, which is not part of this program");

        public List<DeviceWithInbioDto> GetDeviceWithInbioDtos() =>
            throw new NotSupportedException("GetDeviceWithInbioDtos is not used by the program");
    }
}
