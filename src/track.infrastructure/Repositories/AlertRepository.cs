/*
 * Reads an employee's alert links and finds alert e-mails that were already produced, using the
 * logic context's CRUD service for each query. The link lookup fetches the employee's
 * EmployeeAlert rows first, then only the alerts those rows point to that have the requested type,
 * and joins the two in memory. The e-mail lookup matches recipients, subject and body exactly in
 * the store, and keeps only today's rows in memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using track.application.Dtos.Aggregates;
using track.application.Interfaces;
using track.application.Models;
using track.application.ViewModels;
using track.domain.Entities;

namespace track.infrastructure.Repositories
{
    /// <summary>
    /// Alerts of employees and the e-mails they produce.
    /// </summary>
    public class AlertRepository : IAlertRepository
    {
        private readonly ILogicContext _logic;

        public AlertRepository(ILogicContext logic)
        {
            _logic = logic;
        }

        /// <summary>
        /// The employee's alert links (EmployeeAlert rows) whose alert is of the given type, each with its alert.
        /// </summary>
        public List<EmployeeAlertWithAlertDto> GetEmployeeAlertWithAlertListDto(Guid idEmployee, Guid idAlertType)
        {
            var links = _logic.CrudService.GetByFilter<EmployeeAlertDto>(CrudFilter.Equal("IdEmployees", idEmployee));
            // An employee without links returns here, so the alert query below never runs with an
            // empty id list.
            if (links.Count == 0)
                return new List<EmployeeAlertWithAlertDto>();

            // Both filters apply together, so alerts of other types never enter the dictionary;
            // ToDictionary would throw if the store returned the same IdAlerts twice.
            var alerts = _logic.CrudService.GetByFilters<AlertDto>(
                    CrudFilter.In("IdAlerts", links.Select(x => x.IdAlerts).Distinct().ToList()),
                    CrudFilter.Equal("IdAlertsType", idAlertType))
                .ToDictionary(x => x.IdAlerts);

            // Links whose alert was left out by the type filter are dropped, and the output keeps
            // the order of the links; e.g. links to A, B, A where only A has the type give two
            // items, both with alert A.
            return links.Where(x => alerts.ContainsKey(x.IdAlerts))
                .Select(x => new EmployeeAlertWithAlertDto { EmployeeAlert = x, Alert = alerts[x.IdAlerts] })
                .ToList();
        }

        /// <summary>
        /// The e-mails with the same recipients, subject and body that were created or sent today (duplicate check).
        /// </summary>
        public List<AlertsEmailDto> GetAlertsEmailListDtoBySendOnDate(string emailsToSend, string subjecToSend, string bodyToSend)
        {
            // Today is read once, so every row is compared with the same local date even if the
            // query runs across midnight.
            DateTime today = DateTime.Today;
            // A row matches when its creation date or its send date falls today, so rows with both
            // dates null never match; the result is sorted by creation time, and rows with a null
            // CreatedAt sort first.
            return _logic.CrudService.GetByFilters<AlertsEmailDto>(
                    CrudFilter.Equal("EmailsToSend", emailsToSend),
                    CrudFilter.Equal("SubjecToSend", subjecToSend),
                    CrudFilter.Equal("BodyToSend", bodyToSend))
                .Where(x => x.CreatedAt?.Date == today || x.DateSend?.Date == today)
                .OrderBy(x => x.CreatedAt).ToList();
        }

        public List<AlertEmailViewModel> GetAlertEmailViewModelList(List<Guid> idEmployeesList, DateTime startDate, DateTime endDate)
            => throw new NotSupportedException("GetAlertEmailViewModelList is not used by the program");

        public List<WarningDto> GetWarningListDtoByEmployee(Guid idEmployee)
            => throw new NotSupportedException("GetWarningListDtoByEmployee is not used by the program");
    }
}
