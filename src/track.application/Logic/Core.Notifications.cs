/*
 * Handles side effects of attendance events in this partial Core class. It can add scheduled
 * movements when an out-of-schedule movement is rejected, and it checks whether a day's work
 * summary is closed. It queues SMS and email alerts while holding back duplicates, and it writes
 * in-app mailbox messages about requests. Employees are looked up in the cached
 * _logic.AuxiliarTables.Employees list, and data is saved through _logic.CrudService or the
 * repositories. Each Add method for alerts calls its duplicate check first, and if a duplicate is
 * found it returns true without inserting.
 */
using track.domain.Constants;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using track.application.Interfaces;
using track.domain.Entities;
using track.domain.Enums;
using track.domain;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using ClosedXML.Excel;
using track.infrastructure.logging;

using System.Net.Mail;
using System.Security.Cryptography.X509Certificates;

using track.application.Helpers;
using track.application.Models;
using System.ComponentModel.DataAnnotations;

namespace track.application.Logic
{
    public partial class Core
    {
        /// <summary>
        /// When a movement is rejected for being outside the schedule, this adds the scheduled
        /// movement it stood in for, unless a movement already exists in that schedule window. It
        /// only acts when the employee's parameters enable
        /// RejectedMovementsOutsideScheduleCreateMovementOnSchedule. The rejected movement must be
        /// in the passed list, and a schedule with EmployeeHasSchedule must exist for its date.
        /// </summary>
        public void CheckRejectedMovementsOutsideScheduleCreateMovementOnSchedule(Guid idEmployees, Guid idMoviments,
            List<MovementDto> movements)
        {
            // Any exception is logged and swallowed, so callers get no sign that the movement
            // could not be created.
            try
            {
                // A missing employee stops the method before the employee's parameters are read.
                var employeeDto = _logic.AuxiliarTables.Employees.FirstOrDefault(x => x.IdEmployees == idEmployees);
                if (employeeDto != null && GetEmployeeParametersDto(employeeDto).RejectedMovementsOutsideScheduleCreateMovementOnSchedule)
                {
                    // The movement is looked up only in the caller's list, not in storage, so the
                    // list must still hold the rejected movement.
                    var movementDto = movements.FirstOrDefault(x => x.IdMoviments == idMoviments);
                    if (movementDto != null)
                    {
                        // The schedule is resolved from the movement's own date, so a movement
                        // just past midnight uses the schedule that GetScheduleFromDate returns
                        // for that date.
                        var scheduleDto = GetScheduleFromDate(idEmployees, movementDto.Date);
                        if (scheduleDto != null)
                        {
                            if (scheduleDto.EmployeeHasSchedule)
                            {
                                // A movement earlier than the start of the entry window is treated
                                // as an early entry, and the added movement is an entry-to-work at
                                // the schedule's EntryHourDate.
                                if (movementDto.Date < scheduleDto.StartEntryHourDate)
                                {
                                    // An existing movement anywhere in the entry window, from
                                    // StartEntryHourDate to StopEntryHourDate, blocks creation, so
                                    // repeated rejections add at most one entry.
                                    var newMovementDailyDtos = _logic.MovementRepository.GetList(new List<Guid> { idEmployees }, scheduleDto.StartEntryHourDate,
                                            scheduleDto.StopEntryHourDate, true, false, 1, false);
                                    // A null result from GetList also skips creation, the same as
                                    // a non-empty one.
                                    if (newMovementDailyDtos != null && newMovementDailyDtos.Count == 0)
                                        AddMovementDto(scheduleDto.EntryHourDate, idEmployees, MovementSource.OutSideSchedule, AppIdentifiers.idMovimentsTypeEntryWork, null, "",
                                            false, false, "Movimento criado com a rejeição de um movimento fora do horário",
                                            _logic.EmployeeDetails.User.IdUsers);
                                }
                                else if (movementDto.Date > scheduleDto.StopExitHourDate)
                                {
                                    // For a movement after the exit window closes, the exit window
                                    // is searched instead, and the added movement is an
                                    // exit-from-work at ExitHourDate.
                                    var newMovementDailyDtos = _logic.MovementRepository.GetList(new List<Guid> { idEmployees }, scheduleDto.StartExitHourDate,
                                            scheduleDto.StopExitHourDate, true, false, 1, false);
                                    if (newMovementDailyDtos != null && newMovementDailyDtos.Count == 0)
                                        AddMovementDto(scheduleDto.ExitHourDate, idEmployees, MovementSource.OutSideSchedule, AppIdentifiers.idMovimentsTypeExitWork, null, "",
                                            false, false, "Movimento criado com a rejeição de um movimento fora do horário",
                                            _logic.EmployeeDetails.User.IdUsers);
                                }
                                else if (movementDto.MovimentType == AppIdentifiers.idMovimentsTypeEntryAfterBreak || movementDto.MovimentType == AppIdentifiers.idMovimentsTypeExitForBreak)
                                {
                                    // Movements inside the working span are handled only when they
                                    // are break movements. Each break is tested, and the filters
                                    // below let at most one break match.
                                    foreach (var breakDto in scheduleDto.BreaksList)
                                    {
                                        // An exit-for-break before this break's entry window
                                        // counts only if no other break's entry window starts
                                        // between the movement and this break. For example, with
                                        // breaks starting at 10:00 and 13:00 and a movement at
                                        // 09:00, only the 10:00 break matches.
                                        if (movementDto.MovimentType == AppIdentifiers.idMovimentsTypeExitForBreak && movementDto.Date < breakDto.StartEntryHourDate
                                            && !scheduleDto.BreaksList.Any(x => x.StartEntryHourDate < breakDto.StartEntryHourDate && x.StartEntryHourDate > movementDto.Date))
                                        {
                                            // The added exit-for-break is placed at the break's
                                            // EntryHourDate, which is the start of the break, and
                                            // only if the break's entry window is empty.
                                            var newMovementDailyDtos = _logic.MovementRepository.GetList(new List<Guid> { idEmployees }, breakDto.StartEntryHourDate,
                                                    breakDto.StopEntryHourDate, true, false, 1, false);
                                            if (newMovementDailyDtos != null && newMovementDailyDtos.Count == 0)
                                                AddMovementDto(breakDto.EntryHourDate, idEmployees, MovementSource.OutSideSchedule, AppIdentifiers.idMovimentsTypeExitForBreak, null, "",
                                                    false, false, "Movimento criado com a rejeição de um movimento fora do horário",
                                                    _logic.EmployeeDetails.User.IdUsers);
                                        }
                                        else if (movementDto.MovimentType == AppIdentifiers.idMovimentsTypeEntryAfterBreak && movementDto.Date > breakDto.StopExitHourDate
                                            && !scheduleDto.BreaksList.Any(x => x.StopExitHourDate > breakDto.StopExitHourDate && x.StopExitHourDate < movementDto.Date))
                                        {
                                            // This is the mirror case for entry-after-break: the
                                            // break must be the last one whose exit window closes
                                            // before the movement. The new movement goes at the
                                            // break's ExitHourDate when that exit window is empty.
                                            var newMovementDailyDtos = _logic.MovementRepository.GetList(new List<Guid> { idEmployees }, breakDto.StartExitHourDate,
                                                breakDto.StopExitHourDate, true, false, 1, false);
                                            if (newMovementDailyDtos != null && newMovementDailyDtos.Count == 0)
                                                AddMovementDto(breakDto.ExitHourDate, idEmployees, MovementSource.OutSideSchedule, AppIdentifiers.idMovimentsTypeEntryAfterBreak, null, "",
                                                    false, false, "Movimento criado com a rejeição de um movimento fora do horário",
                                                    _logic.EmployeeDetails.User.IdUsers);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // The log message is empty, so the exception itself is the only context recorded.
                AppLog.Log.Error("", exception);
            }
        }

        /// <summary>
        /// Reports whether the employee's day is locked. If no summary is passed in, one is loaded
        /// for the employee, dated from midnight of date up to AppConstants.GetEndDay(date).
        /// </summary>
        public bool CheckIfDayIsLocked(WorkResumeDto workResumeDto, Guid idEmployee, DateTime date)
        {

            // Only the first matching summary is used. With a single employee in the filter,
            // ordering by IdEmployee then Date picks the earliest one.
            workResumeDto ??= _logic.CrudService.GetByFilters<WorkResumeDto>(
                        CrudFilter.In("IdEmployee", new List<Guid>() { idEmployee }),
                        CrudFilter.Between("Date", date.Date, AppConstants.GetEndDay(date)))
                   .OrderBy(x => x.IdEmployee).ThenBy(x => x.Date).FirstOrDefault();

            if (workResumeDto != null)
            {
                // A Closed day is locked for everyone. A day that is only ClosedToEmployees is
                // locked only when the employee is the signed-in user; if no user employee is set,
                // the comparison is false and the day stays open.
                if (workResumeDto.Closed ||
                    (workResumeDto.ClosedToEmployees && idEmployee == _logic.EmployeeDetails?.Employee?.IdEmployees))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Queues an SMS alert. If CheckDuplicateSMS finds a match, it returns true without adding
        /// a row, so callers cannot tell a skip from a successful insert.
        /// </summary>
        public bool AddAlertsSMSToEmployee(Guid idEmployeesAlerts, string numberToSend, string messageToSend, bool checkSMSSendOnDate)
        {
            // With checkSMSSendOnDate true, any SMS created today counts as a duplicate. Otherwise
            // only unsent SMS or those sent in the last 30 minutes count.
            var duplicated = CheckDuplicateSMS(numberToSend, messageToSend, checkSMSSendOnDate);
            if (duplicated is { Count: > 0 })
            {
                return true;
            }
            // DateSend is left unset, so the new row counts as pending for later duplicate checks.
            return _logic.CrudService.Add(new AlertsSMSDto()
            {
                IdEmployeesAlerts = idEmployeesAlerts,
                NumberToSend = numberToSend,
                MessageToSend = messageToSend
            });
        }
        /// <summary>
        /// Finds earlier SMS rows with the same number and exact message text. All rows are loaded
        /// with GetAll and filtered in memory.
        /// </summary>
        public List<AlertsSMSDto> CheckDuplicateSMS(string numberToSend, string messageToSend, bool checkSMSSendOnDate)
        {
            // The value is negative so that DateTime.Now.AddMinutes gives the moment 30 minutes
            // ago, which is the lower bound below.
            var toleranceToSendSMS = -30; //minutos

            if (checkSMSSendOnDate)
            {
                // Date mode compares the calendar day of CreatedAt with today. This reads
                // CreatedAt.Value, so each row must have CreatedAt set.
                return _logic.CrudService.GetAll<AlertsSMSDto>(CrudOrderBy.Ascending("DateSend")).Where(x => x.NumberToSend == numberToSend &&
                         x.MessageToSend == messageToSend &&
                         x.CreatedAt.Value.Date == DateTime.Now.Date).ToList();
            }
            // The default mode matches rows not yet sent, where DateSend is null, and rows sent
            // after now minus 30 minutes. For example, a copy sent 45 minutes ago no longer blocks
            // a resend.
            return _logic.CrudService.GetAll<AlertsSMSDto>(CrudOrderBy.Ascending("DateSend")).Where(x => x.NumberToSend == numberToSend &&
                         x.MessageToSend == messageToSend &&
                         (x.DateSend > DateTime.Now.AddMinutes(toleranceToSendSMS) || x.DateSend == null))
                 .ToList();
        }


        /// <summary>
        /// Queues an email alert. With mergeEmailsIntoOne, the body is appended to this alert's
        /// pending email instead of adding a new row, and the duplicate check is skipped for that
        /// merge.
        /// </summary>
        public bool AddAlertEmailToEmployee(Guid idEmployeesAlerts, string emailsToSend, string subjecToSend, string bodyToSend,
             string attachPath, bool checkOnlyEmail, bool checkEmailSendOnDate, bool mergeEmailsIntoOne)
        {
            if (mergeEmailsIntoOne)
            {
                // Only an unsent email, where DateSend is null, for the same IdEmployeesAlerts can
                // take the merge. If none exists, the flow falls through to the normal add path.
                var alertsEmailDto = _logic.CrudService.GetByFilters<AlertsEmailDto>(CrudFilter.Equal("IdEmployeesAlerts", idEmployeesAlerts), CrudFilter.IsNull("DateSend")).FirstOrDefault();
                if (alertsEmailDto != null)
                {
                    // Bodies are joined with a single space. The subject, recipients and
                    // attachment of the first queued email are kept.
                    alertsEmailDto.BodyToSend = alertsEmailDto.BodyToSend + " " + bodyToSend;
                    return _logic.CrudService.Update(alertsEmailDto);
                }
            }

            // The flags are passed on unchanged. In CheckDuplicateEmails, checkOnlyEmail takes
            // precedence over checkEmailSendOnDate.
            var duplicated = CheckDuplicateEmails(emailsToSend, subjecToSend, bodyToSend, checkOnlyEmail, checkEmailSendOnDate);
            if (duplicated is { Count: > 0 })
            {
                return true;
            }
            // DateSend is not set, so the new email stays pending and can be the target of a later
            // merge or duplicate match.
            return _logic.CrudService.Add(new AlertsEmailDto()
            {
                IdEmployeesAlerts = idEmployeesAlerts,
                EmailsToSend = emailsToSend,
                SubjecToSend = subjecToSend,
                BodyToSend = bodyToSend,
                AttachPath = attachPath,
            });
        }
        /// <summary>
        /// Returns the earlier emails that make a new one a duplicate. Three modes are checked in
        /// this order: recipients only, the repository's send-on-date query, or an exact match on
        /// recipients, subject and body.
        /// </summary>
        public List<AlertsEmailDto> CheckDuplicateEmails(string emailsToSend, string subjecToSend, string bodyToSend, bool checkOnlyEmail, bool checkEmailSendOnDate)
        {
            // In recipient-only mode, any unsent email to the same EmailsToSend string counts,
            // whatever its subject or body.
            if (checkOnlyEmail)
            {
                return _logic.CrudService.GetByFilters<AlertsEmailDto>(new[] {
                    CrudFilter.Equal("EmailsToSend", emailsToSend),
                    CrudFilter.IsNull("DateSend") }
                    , CrudOrderBy.Ascending("CreatedAt")
                    );
            }
            else if (checkEmailSendOnDate)
            {
                // The matching rule for this mode lies in
                // AlertRepository.GetAlertsEmailListDtoBySendOnDate, which is given all three text
                // fields.
                return _logic.AlertRepository.GetAlertsEmailListDtoBySendOnDate(emailsToSend, subjecToSend, bodyToSend);
            }

            // The default mode needs all three texts to match exactly, and only unsent emails are
            // considered.
            return _logic.CrudService.GetByFilters<AlertsEmailDto>(new[] {
                    CrudFilter.Equal("EmailsToSend", emailsToSend),
                    CrudFilter.Equal("SubjecToSend", subjecToSend),
                    CrudFilter.Equal("BodyToSend", bodyToSend),
                    CrudFilter.IsNull("DateSend") }
                    , CrudOrderBy.Ascending("CreatedAt")
                    );
        }


        /// <summary>
        /// Writes mailbox entries for an alert type. Approval types notify the employee, and
        /// request types notify each superior. Guid.Empty marks a data-change request, and any
        /// other type writes nothing. Errors are logged and swallowed.
        /// </summary>
        public void MailBox(Guid idEmployee, Guid idAlertsType, DateTime occurrenceDate, string strApprovedDeleted)
        {
            try
            {
                // For approval alerts, strApprovedDeleted is put into the sentence as the outcome
                // word, between "foi" and the date.
                if (idAlertsType == AppIdentifiers.idAlertsTypeApproveAbences
                    || idAlertsType == AppIdentifiers.idAlertsTypeApproveMoviments
                    || idAlertsType == AppIdentifiers.idAlertsTypeApproveVacations)
                {
                    // The combined label is the default. Each tested type replaces it, so within
                    // this branch it is always overwritten.
                    var strType = "ausência/movimento/férias";
                    if (idAlertsType == AppIdentifiers.idAlertsTypeApproveAbences)
                    {
                        strType = "ausência";
                    }
                    else if (idAlertsType == AppIdentifiers.idAlertsTypeApproveMoviments)
                    {
                        strType = "movimento";
                    }
                    else if (idAlertsType == AppIdentifiers.idAlertsTypeApproveVacations)
                    {
                        strType = "férias";
                    }

                    // A single entry goes to the requesting employee, with IdEmployeesSuperior set
                    // to that same employee id. The Add result is discarded.
                    _ = _logic.CrudService.Add(new MailBoxDto
                    {
                        IdEmployees = idEmployee,
                        OccurrenceDate = occurrenceDate,
                        TypeMailBox = idAlertsType.ToString(),
                        Message = "O seu pedido de " + strType + " foi " + strApprovedDeleted + " no dia " + DateTimeHelper.DateTimeToStringOnlyDate(occurrenceDate),
                        IdEmployeesSuperior = idEmployee
                    });
                }
                else if (idAlertsType == AppIdentifiers.idAlertsTypeMarkAbsences
                      || idAlertsType == AppIdentifiers.idAlertsTypeMarkMoviments
                      || idAlertsType == AppIdentifiers.idAlertsTypeMarkVacations)
                {
                    // If the employee is not in the cached list, no message is written, because
                    // the text needs the employee's Name and Number.
                    var employeeToShare = _logic.AuxiliarTables.Employees.FirstOrDefault(x => x.IdEmployees == idEmployee);
                    if (employeeToShare != null)
                    {
                        var strType = "ausência/movimento/férias";
                        if (idAlertsType == AppIdentifiers.idAlertsTypeMarkAbsences)
                        {
                            strType = "ausência";
                        }
                        else if (idAlertsType == AppIdentifiers.idAlertsTypeMarkMoviments)
                        {
                            strType = "movimento";
                        }
                        else if (idAlertsType == AppIdentifiers.idAlertsTypeMarkVacations)
                        {
                            strType = "férias";
                        }
                        // Superiors are read from EmployeeSuperiorDto rows whose idEmployees
                        // column equals the employee. With no rows, nothing is written.
                        var employeesSuperior = _logic.CrudService.GetByColumn<EmployeeSuperiorDto>(idEmployee, "idEmployees").ToList();

                        // One mailbox entry is added per superior row, so a superior listed twice
                        // gets two entries.
                        foreach (var employeeSuperior in employeesSuperior)
                        {
                            _ = _logic.CrudService.Add(new MailBoxDto
                            {
                                IdEmployees = idEmployee,
                                OccurrenceDate = occurrenceDate,
                                TypeMailBox = idAlertsType.ToString(),
                                Message = String.Format("O funcionário {0}, com o número {1} submeteu um pedido de {2} na data {3}",
                                    employeeToShare.Name,
                                    employeeToShare.Number,
                                    strType,
                                    DateTimeHelper.DateTimeToStringOnlyDate(occurrenceDate)),
                                IdEmployeesSuperior = employeeSuperior.IdEmployeesSuperior
                            });
                        }
                    }
                }
                else if (idAlertsType == AppIdentifiers.idAlertsTypeUnmarkVacations)
                {
                    // Cancelling vacation follows the same superior fan-out as the request branch,
                    // but its message says a vacation day was unmarked.
                    var employeeToShare = _logic.AuxiliarTables.Employees.FirstOrDefault(x => x.IdEmployees == idEmployee);
                    if (employeeToShare != null)
                    {
                        var strType = "férias";

                        var employeesSuperior = _logic.CrudService.GetByColumn<EmployeeSuperiorDto>(idEmployee, "idEmployees").ToList();

                        foreach (var employeeSuperior in employeesSuperior)
                        {
                            _ = _logic.CrudService.Add(new MailBoxDto
                            {
                                IdEmployees = idEmployee,
                                OccurrenceDate = occurrenceDate,
                                TypeMailBox = idAlertsType.ToString(),
                                Message = String.Format("O funcionário {0}, com o número {1} desmarcou um dia de {2} na data {3}",
                                    employeeToShare.Name,
                                    employeeToShare.Number,
                                    strType,
                                    DateTimeHelper.DateTimeToStringOnlyDate(occurrenceDate)),
                                IdEmployeesSuperior = employeeSuperior.IdEmployeesSuperior
                            });
                        }
                    }
                }
                else if (idAlertsType == Guid.Empty)
                {
                    // For Guid.Empty, strApprovedDeleted carries the description of the data
                    // change, shown in parentheses, instead of an outcome word.
                    var employeeToShare = _logic.AuxiliarTables.Employees.FirstOrDefault(x => x.IdEmployees == idEmployee);
                    if (employeeToShare != null)
                    {
                        // TypeMailBox is stored as the empty Guid's string form, the same way the
                        // other branches store their type id.
                        var employeesSuperior = _logic.CrudService.GetByColumn<EmployeeSuperiorDto>(idEmployee, "idEmployees").ToList();

                        foreach (var employeeSuperior in employeesSuperior)
                        {
                            _ = _logic.CrudService.Add(new MailBoxDto
                            {
                                IdEmployees = idEmployee,
                                OccurrenceDate = occurrenceDate,
                                TypeMailBox = idAlertsType.ToString(),
                                Message = String.Format("O funcionário {0}, com o número {1} submeteu um pedido de alteração de dados ({2}) na data {3}",
                                     employeeToShare.Name,
                                     employeeToShare.Number,
                                     strApprovedDeleted,
                                     DateTimeHelper.DateTimeToStringOnlyDate(occurrenceDate)),
                                IdEmployeesSuperior = employeeSuperior.IdEmployeesSuperior
                            });
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Because the exception is caught here, a failure partway through the superior
                // loop leaves the entries already added in place.
                AppLog.Log.Error("", exception);
            }
        }
    }

}
