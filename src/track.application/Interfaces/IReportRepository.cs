/*
 * Declares the report queries as one contract. Every method is a Get call that takes filter
 * arguments and returns typed rows for one report, except GetStatisticListDtoByDate, which returns
 * a single StatisticDto. Many queries share the same shape: a list of Guid ids (employees,
 * visitors, devices or access zones) plus a startDate/endDate range. Others filter only by a date,
 * a year, an int option or a few flags. Nothing here fixes how ranges, empty lists or unmatched
 * ids are handled; the implementing class decides that.
 */
using track.application.Dtos.Aggregates;
using track.application.Dtos.Helpers;
using track.application.Dtos.Reports;
using track.application.ReportViewModel;
using track.application.ViewModels;
using track.domain.Entities;
using System;
using System.Collections.Generic;

namespace track.application.Interfaces
{
    public interface IReportRepository
    {
        List<ReportAccessMovementsDto> GetReportAccessMovementsListDto(List<System.Guid> idEmployeesList, DateTime startDate, DateTime endDate);
        /// <summary>
        /// This overload has no device filter. The one declared below adds idDeviceList and returns
        /// the same row type, so a caller picks between them only by argument count.
        /// </summary>
        List<ReportAccessEmployeeMovementsDto> GetReportAccessEmployeeMovementsListDto(List<System.Guid> idEmployeesList, DateTime startDate, DateTime endDate);
        List<ReportAccessVisitorsMovementsDto> GetReportAccessVisitorsMovementsListDto(List<System.Guid> idVisitorsList, DateTime startDate, DateTime endDate);
        List<ReportAccessDeviceMovementsDto> GetReportAccessDeviceMovementsListDto(List<System.Guid> idDeviceList, DateTime startDate, DateTime endDate);
        /// <summary>
        /// filterOption is a plain int rather than an enum, so the compiler does not limit which
        /// values may be passed.
        /// </summary>
        List<ReportAccessDeviceHourDto> GetReportAccessDeviceHourListDto(List<System.Guid> idDeviceList, DateTime startDate, DateTime endDate, int filterOption);
        List<ReportAccessEmployeeMovementsDto> GetReportAccessEmployeeMovementsListDto(List<System.Guid> idEmployeesList, DateTime startDate, DateTime endDate, List<System.Guid> idDeviceList);
        /// <summary>
        /// includeVisitors defaults to false. C# takes an optional parameter's default from the
        /// declaration the caller binds to, so code holding this interface gets false even if an
        /// implementation declares a different default.
        /// </summary>
        List<ReportAccessEvacuationDto> GetReportAccessEvacuationListDto(List<System.Guid> idEmployeesList, DateTime startDate, DateTime endDate, List<System.Guid> idDeviceList, bool includeVisitors = false);
        /// <summary>
        /// Unlike the other queries, the device filter here is a single nullable Guid rather than a
        /// list. A caller can therefore pass null for it, while access zones still arrive as a
        /// list.
        /// </summary>
        List<DashboardCountPeopleDto> GetDashboardCountPeopleListDto(DateTime startDate, DateTime endDate, Guid? idDevices, List<System.Guid> idAccessZones);
        List<ReportAccessZonesCapacityDto> GetReportAccessZonesCapacityListDto(List<System.Guid> idAccessZones,DateTime startDate, DateTime endDate);
        /// <summary>
        /// type is a bare int. The by-day variant below takes the same four parameters and returns
        /// the same ReportCountPeopleDto row type.
        /// </summary>
        List<ReportCountPeopleDto> GetReportCountPeopleListDto(List<Guid> listIdDevices, DateTime startDate,
            DateTime endDate, int type);
        List<ReportCountPeopleDto> GetReportCountPeopleByDayListDto(List<Guid> listIdDevices, DateTime startDate,
            DateTime endDate, int type);
        /// <summary>
        /// This query takes one reference date instead of a start/end range, as does the contracts
        /// query on the next line.
        /// </summary>
        List<EmployeeSalaryReportViewModel> GetEmployeeSalaryReportViewModelList(List<System.Guid> idEmployeesList, DateTime date);
        List<EmployeesContractsReportViewModel> GetEmployeesContractsReportViewModelList(List<System.Guid> idEmployeesList, DateTime date);
        List<EmployeesCustomExportReportViewModel> GetEmployeesCustomExport(List<Guid> idEmployeesList);
        List<EmployeesDataChangedHistoricReportViewModel> GetEmployeesDataChanged(bool approved, bool deleted, string order);
        List<EmployeesSuperiorReportViewModel> GetEmployeesSuperiorReportViewModelList(List<System.Guid> idEmployeesList, bool hasSuperior);
        List<EmployeesSubordinateReportViewModel> GetEmployeesSubordinateReportViewModelList(List<System.Guid> idEmployeesList);
        List<RegisterEmployeesReportViewModel> GetRegisterEmployeesReport(List<System.Guid> idEmployeesList);
        /// <summary>
        /// Filters by calendar year as an int rather than by a date range.
        /// </summary>
        List<TrainingReportViewModel> GetTrainingAccumulatedByYear(List<System.Guid> idEmployeesList, int year);
        List<ScaleReportViewModel> GetScaleReportViewModelList(List<System.Guid> idEmployeesList, DateTime startDate, DateTime endDate);
        List<ScheduleChangesReportViewModel> GetScheduleChangesReportViewModelList(List<System.Guid> idEmployeesList, DateTime startDate, DateTime endDate);
        List<TaskManagementMovementReportViewModel> GetTaskManagementMovementReportViewModelList(List<System.Guid> idEmployeesList, DateTime startDate, DateTime endDate);
        List<AccessScheduleConsultDto> GetAccessScheduleConsultListDto(int option);

        /// <summary>
        /// Returns one StatisticDto for a single date, not a list.
        /// </summary>
        StatisticDto GetStatisticListDtoByDate(DateTime date);

        /// <summary>
        /// The only filter is the date range; no employee, device or zone list narrows it, and the
        /// same holds for the by-devices query below.
        /// </summary>
        List<TotalDistinctEntriesByZonesViewModel> GetTotalDistinctEntriesByZones(DateTime startDate, DateTime endDate);

        List<TotalDistinctEntriesByDevicesViewModel> GetTotalDistinctEntriesByDevices(DateTime startDate, DateTime endDate);
        /// <summary>
        /// Returns EmployeeChangeHistory objects directly, not a separate Dto type, even though the
        /// method name ends in Dto.
        /// </summary>
        List<EmployeeChangeHistory> GetEmployeeChangeHistoryDto(List<System.Guid> idEmployeesList, DateTime startDate, DateTime endDate);
        List<WarningDocumentEmployeeReportViewModel> GetWarningsDocumentsEmployeesByWarnings(List<Guid> idWarningsList, List<Guid> idEmployeesList, DateTime startDate, DateTime endDate);
        List<TrackingRequestConsultViewModel> GetTrackingRequestConsultViewModelList(List<Guid> idEmployeesList, DateTime startDate, DateTime endDate, bool searchByOccurenceDate);
    }
}
