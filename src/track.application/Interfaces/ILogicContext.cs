using System;
using System.Collections.Generic;
using track.application.Dtos.Aggregates;
using track.application.Dtos.Helpers;
using track.application.Logic;
using track.domain.Entities;
using track.infrastructure.logging;

namespace track.application.Interfaces
{
	/// <summary>
	/// Interface para o contexto de lógica de negócios. 
	/// Define os serviços e repositórios disponíveis para a lógica da aplicação.
	/// </summary>
	public interface ILogicContext
	{
		/// <summary>
		/// Serviço de CRUD genérico para operações diretas na base de dados.
		/// </summary>
		ICrudService CrudService { get; }
		/// <summary>
		/// Serviço de CRUD para operações no cloud (Documents,...).
		/// </summary>
		ICrudServiceCloud CrudServiceCloud { get; }
		/// <summary>
		/// Serviço de utilizadores para operações relacionadas a contas de utilizador e autenticação.
		/// </summary>
		IUserService UserService { get; }
		/// <summary>
		/// Repositório de colaboradores para consultas específicas de colaboradores.
		/// </summary>
		IEmployeeRepository EmployeeRepository { get; }
		/// <summary>
		/// Repositório de aparelhos para consultas específicas sobre equipamentos.
		/// </summary>
		IDeviceRepository DeviceRepository { get; }
		/// <summary>
		/// Repositório de biometria para consultas específicas sobre dados biométricos.
		/// </summary>
		IBiometricRepository BiometricRepository { get; }
		/// <summary>
		/// Repositório de autorizações de acesso para consultas específicas sobre acessos.
		/// </summary>
		IAccessRepository AccessRepository { get; }
		/// <summary>
		/// Repositório de horários para consultas específicas sobre horários.
		/// </summary>
		IScheduleRepository ScheduleRepository { get; }
		/// <summary>
		/// Repositório de movimentos para consultas específicas sobre movimentos.
		/// </summary>
		IMovementRepository MovementRepository { get; }
		/// <summary>
		/// Repositório de faltas para consultas específicas sobre faltas.
		/// </summary>
		IAbsenceRepository AbsenceRepository { get; }
		/// <summary>
		/// Repositório de sequências de horários para consultas específicas sobre sequências de horários.
		/// </summary>
		IScheduleSequenceRepository ScheduleSequenceRepository { get; }
		/// <summary>
		/// Repositório de alterações de horário para consultas específicas sobre alterações de horário.
		/// </summary>
		IScheduleChangeRepository ScheduleChangeRepository { get; }
		/// <summary>
		/// Repositório de pacotes de horas para consultas específicas sobre packges de horas e work resumes.
		/// </summary>
		IHourPackageRepository HourPackageRepository { get; }
		/// <summary>
		/// Work Resume Repository
		/// </summary>
		IWorkResumeRepository WorkResumeRepository { get; }
		/// <summary>
		/// Settings Repository
		/// </summary>
		ISettingsRepository SettingsRepository { get; }
		/// <summary>
		/// Repositório de escalas para consultas específicas sobre escalas.
		/// </summary>
		IScaleRepository ScaleRepository { get; }
		/// <summary>
		/// Task Management Repository
		/// </summary>
		ITaskManagementRepository TaskManagementRepository { get; }
		/// <summary>
		/// Zone Repository
		/// </summary>
		IZoneRepository ZoneRepository { get; }
		/// <summary>
		/// Vacation Repository
		/// </summary>
		IVacationRepository VacationRepository { get; }
		/// <summary>
		/// Visitor Repository
		/// </summary>
		IVisitorRepository VisitorRepository { get; }
		/// <summary>
		/// Sport Repository
		/// </summary>
		ISportRepository SportRepository { get; }
		/// <summary>
		/// Space Repository
		/// </summary>
		ISpaceRepository SpaceRepository { get; }
		/// <summary>
		/// Profile Repository
		/// </summary>
		IProfileRepository ProfileRepository { get; }
		/// <summary>
		/// Chat Repository
		/// </summary>
		IChatRepository ChatRepository { get; }
		/// <summary>
		/// Alert Repository
		/// </summary>
		IAlertRepository AlertRepository { get; }
		/// <summary>
		/// Group Repository
		/// </summary>
		IGroupRepository GroupRepository { get; }
		/// <summary>
		/// Export Model Repository
		/// </summary>
		IExportModelRepository ExportModelRepository { get; }
		/// <summary>
		/// Audit Repository
		/// </summary>
		IAuditRepository AuditRepository { get; }
		/// <summary>
		/// Expense Repository
		/// </summary>
		IExpenseRepository ExpenseRepository { get; }
		/// <summary>
		/// canteen Repository
		/// </summary>
		ICanteenRepository CanteenRepository { get; }
		/// <summary>
		/// Report Repository
		/// </summary>
		IReportRepository ReportRepository { get; }
		/// <summary>
		/// RepositoryAuditContext
		/// </summary>
		IRepositoryAuditContext RepositoryAuditContext { get; }
		/// <summary>
		/// Parâmetros de configuração e status do cálculo de tempos.
		/// </summary>
		Parameters Parameters { get; set; }
		/// <summary>
		/// Núcleo do motor de cálculo e processamento de registos de presença/picagens.
		/// </summary>
		Core Core { get; set; }
		/// <summary>
		/// Dados de dicionário ou tabelas auxiliares (ex: tipos de falta, categorias) para agilizar consultas.
		/// </summary>
		AuxiliarTablesDto AuxiliarTables { get; set; }
		/// <summary>
		/// Informações do colaborador em detalhe.
		/// </summary>
		EmployeeDetailsDto EmployeeDetails { get; set; }
		/// <summary>
		/// Connection String
		/// </summary>
		string ConnectionString { get; }
		/// <summary>
		/// ConnectionString Cloud
		/// </summary>
		string CloudConnectionString { get; }
		/// <summary>
		/// ClientId
		/// </summary>
		string ClientId { get; set; }
		/// <summary>
		/// Use Cloud
		/// </summary>
		bool UseCloud { get; set; }
		/// <summary>
		/// Root Path
		/// </summary>
		string RootPath { get; set; }
		/// <summary>
		/// IStaticLog
		/// </summary>
		IStaticLog Log { get; }
		/// <summary>
		/// Verifica se é feriado
		/// </summary>
		/// <param name="day"></param>
		/// <param name="month"></param>
		/// <param name="year"></param>
		/// <returns></returns>
		bool IsHoliday(int day, int month, int year);
		/// <summary>
		/// Valida se a função existe
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		bool FunctionExists(string id);
		/// <summary>
		/// This overload of FunctionExists takes the function id as a Guid instead of a string.
		/// Both overloads answer the same question, so pick the one that matches the id type
		/// already in hand.
		/// </summary>
		bool FunctionExists(Guid id);
		/// <summary>
		/// Log exceptions
		/// </summary>
		/// <param name="errorMessage"></param>
		/// <param name="ex"></param>
		/// <param name="methodName"></param>
		void LogExceptions(string errorMessage, Exception ex, string methodName);
		/// <summary>
		/// Execute Custom
		/// </summary>
		/// <param name="sql"></param>
		/// <returns></returns>
		int ExecuteCustom(string sql);
		/// <summary>
		/// Query Custom
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="sql"></param>
		/// <param name="parameters"></param>
		/// <returns></returns>
		IEnumerable<T> QueryCustom<T>(string sql, object parameters = null) where T : class;
		/// <summary>
		/// Load parameters
		/// </summary>
		/// <param name="picturesLocation"></param>
		/// <param name="loadCompanyLogoFromDatabase"></param>
		void LoadParameters(string picturesLocation, bool loadCompanyLogoFromDatabase = true);
		/// <summary>
		/// Load EmployeeDetails
		/// </summary>
		/// <param name="appName"></param>
		/// <param name="userDto"></param>
		/// <param name="idUsers"></param>
		/// <param name="portal"></param>
		void LoadEmployeeDetails(string appName, UserDto userDto = null, Guid? idUsers = null, bool portal = false);
		/// <summary>
		/// Load
		/// </summary>
		/// <param name="portal"></param>
		/// <param name="moduleDictionary"></param>
		void LoadDetails(bool portal = false, Dictionary<string, bool> moduleDictionary = null);
		/// <summary>
		/// Get EmployeeAggregateDto
		/// </summary>
		/// <param name="idEmployees"></param>
		/// <returns></returns>
		EmployeeAggregateDto GetEmployeeAggregateDto(Guid idEmployees);
		/// <summary>
		/// Generate Menu from XML
		/// </summary>
		/// <param name="isAdmin"></param>
		/// <param name="functionList"></param>
		/// <param name="moduleDictionary"></param>
		void GenerateMenuFromXml(bool isAdmin, List<FunctionDto> functionList, Dictionary<string, bool> moduleDictionary);
		/// <summary>
		/// Get AlertsType combo source list with translated alert names
		/// </summary>
		/// <param name="list"></param>
		/// <returns></returns>
		List<object> GetTranslatedAlertsTypeComboSource(List<AlertsTypeDto> list);
		/// <summary>
		/// Get DeviceWithInbioDto list
		/// </summary>
		/// <returns></returns>
		List<DeviceWithInbioDto> GetDeviceWithInbioDtos();
	}
}
