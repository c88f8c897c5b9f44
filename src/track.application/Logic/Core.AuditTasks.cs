/*
 * Keeps several time-attendance tasks on the shared Core class. It writes system audit records
 * with a description in four languages, and it maps coded cell text to grid colours. It also flags
 * days with an odd movement count as exceptions, starts a recalculation for selected employees,
 * and imports pending task-management movements as attendance movements. Finally, it creates
 * placeholder movements when a rejected movement falls outside the schedule, and marks break
 * movements as ignored while recording absences for breaks that run too long. All state is reached
 * through _logic (CrudService, Parameters, repositories, AuxiliarTables). Most methods catch and
 * log their own errors through AppLog instead of throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Drawing;
using System.IO.Compression;
using System.Linq;
using track.application.Dtos.Aggregates;
using track.application.Helpers;
using track.application.Interfaces;
using track.application.Models;
using track.domain;
using track.domain.Entities;
using track.domain.Enums;
using track.domain.Helpers;
using track.infrastructure.logging;

namespace track.application.Logic
{
    public partial class Core
    {
        // Add Metodos (Overload)

        public void addSystemAudit(Guid oid, string descriptionPT, string descriptionEN, string descriptionFR, string descriptionES, string user, string app)
        {
            // Guid.Parse runs before any try block, so a user string that is not a valid GUID
            // throws to the caller instead of being logged.
            addSystemAudit(oid, descriptionPT, descriptionEN, descriptionFR, descriptionES, Guid.Parse(user), app);
        }

        /// <summary>
        /// Builds one SystemAuditDto with a description in each of four languages and saves it
        /// through CrudService; failures are logged and never reach the caller.
        /// </summary>
        public void addSystemAudit(Guid oid, string descriptionPT, string descriptionEN, string descriptionFR, string descriptionES, Guid user, string app)
        {
            try
            {
                // Audits whose user resolves, via Conversions.GetGuid with idUsers as fallback, to
                // AppIdentifiers.idUsersLP are skipped entirely and nothing is saved.
                if (Conversions.GetGuid(user, AppIdentifiers.idUsers) == AppIdentifiers.idUsersLP)
                {
                    return;
                }

                // When oid matches none of the audit types below, id stays empty and is still used
                // as the resource key in the lookups further down.
                var id = "";

                // Maps the audit type GUID to the resource key whose per-language template wraps
                // the caller's description.
                if (oid == AppIdentifiers.idSystemAuditTypeAction)
                    id = "SystemAuditAction";

                else if (oid == AppIdentifiers.idSystemAuditTypeAppStart)
                    id = "SystemAuditAppStart";

                else if (oid == AppIdentifiers.idSystemAuditTypeAppClose)
                    id = "SystemAuditAppClose";

                else if (oid == AppIdentifiers.idSystemAuditTypeUserLogin)
                    id = "SystemAuditUserLogin";

                else if (oid == AppIdentifiers.idSystemAuditTypeUserLogout)
                    id = "SystemAuditUserLogout";

                else if (oid == AppIdentifiers.idSystemAuditTypeUserLoginError)
                    id = "SystemAuditUserLoginError";

                else if (oid == AppIdentifiers.idSystemAuditTypeCreate)
                    id = "SystemAuditCreate";

                else if (oid == AppIdentifiers.idSystemAuditTypeRead)
                    id = "SystemAuditRead";

                else if (oid == AppIdentifiers.idSystemAuditTypeUpdate)
                    id = "SystemAuditUpdate";

                else if (oid == AppIdentifiers.idSystemAuditTypeDelete)
                    id = "SystemAuditDelete";

                // Each language's template from Shared.Rm_GetString is formatted with that
                // language's description as argument 0; the date is local time and the same user
                // is stored as both IdUsers and CreatedBy.
                SystemAuditDto systemAudit = new SystemAuditDto()
                {
                    IdUsers = user,
                    IdSystemAuditType = oid,
                    Date = DateTime.Now,
                    DescriptionPT = string.Format(Shared.Rm_GetString(id, "PT"), descriptionPT),
                    DescriptionEN = string.Format(Shared.Rm_GetString(id, "EN"), descriptionEN),
                    DescriptionFR = string.Format(Shared.Rm_GetString(id, "FR"), descriptionFR),
                    DescriptionES = string.Format(Shared.Rm_GetString(id, "ES"), descriptionES),
                    App = app,
                    CreatedBy = user
                };

                // Atualizar na BD
                _logic.CrudService.Add(systemAudit);
            }
            catch (Exception ex)
            {
                // Any failure, including a template that does not fit string.Format, is logged
                // with an empty message, so auditing never interrupts the calling operation.
                AppLog.Log.Error("", ex);
            }

        }
        
        /// <summary>
        /// Verificar qual a cor a colocar consoante o conteúdo atribuido a célula
        /// </summary>
        /// <param name="cellText"></param>
        /// <param name="backColor">true significa que a cor é para o background</param>
        public Color GetColorForCell(string cellText, bool backColor)
        {
            // Verificar se existe espaços no texto e eliminar
            string cellTextTmp = cellText.ToLower();
            // cellText must be non-null because ToLower is called on it first; spaces are then
            // removed so "F. 3" and "f.3" both match the same rule.
            cellTextTmp = cellTextTmp.Replace(" ", "");
            // Prefixes are tested in order and the first match wins; "f." vacation codes take
            // their colours from the configured HTML strings in ParametersDto, parsed by
            // ColorTranslator.FromHtml.
            if (cellTextTmp.StartsWith("f."))
            {
                // backColor chooses between the configured background and text colour.
                if (backColor)
                    return ColorTranslator.FromHtml(_logic.Parameters.ParametersDto.VacationsBackColor);
                return ColorTranslator.FromHtml(_logic.Parameters.ParametersDto.VacationsTextColor);
            }

            // "j-" codes keep a white background and get their own text colour.
            if (cellTextTmp.StartsWith("j-"))
            {
                // For "j-" the background is always white.
                if (backColor)
                    return Color.FromArgb(255, 255, 255);
                // For "j-" the text colour is used when backColor is false.
                return Color.FromArgb(124, 146, 202);
            }

            // "i-" codes follow the same scheme as "j-": a white background with a different text
            // colour.
            if (cellTextTmp.StartsWith("i-"))
            {
                // For "i-" the background is always white.
                if (backColor)
                    return Color.FromArgb(255, 255, 255);
                // For "i-" the text colour is used when backColor is false.
                return Color.FromArgb(231, 78, 52);
            }

            // From here on, "h-", "f-", "a-" and "e" return the same colour whether backColor is
            // true or false.
            if (cellTextTmp.StartsWith("h-"))
                return Color.FromArgb(234, 132, 62);

            // "f-" is a separate rule from "f." above, because the character after f differs.
            if (cellTextTmp.StartsWith("f-"))
                return Color.FromArgb(234, 216, 79);

            // "a-" gets its own fixed colour.
            if (cellTextTmp.StartsWith("a-"))
                return Color.FromArgb(124, 146, 202);

            // "e" must be the whole text after the spaces are removed; it is not a prefix test.
            if (cellTextTmp == "e")
                return Color.FromArgb(176, 99, 168);

            //default
            if (backColor)
                return Color.White;
            // Any unmatched text, including an empty string, gets a white background or black
            // text.
            return Color.Black;
        }

        /// <summary>
        /// Atualizar o resumo das férias
        /// </summary>
        /// <param name="idEmployee"></param>
        /// <param name="year"></param>
        /// <param name="notes"></param>
        public void RefreshVacationsResume(string idEmployee, int year, string notes = "-1")
        {
            // Guid.Parse throws on a malformed id before the Guid overload is reached; notes keeps
            // its default of "-1" unless the caller supplies a value.
            RefreshVacationsResume(Guid.Parse(idEmployee), year, notes);
        }

        /// <summary>
        /// Se o número de movimentos do dia for ímpar não é possível calcular as horas; é gerada uma exceção para o funcionário
        /// </summary>
        /// <param name="idEmployee"></param>
        /// <param name="date"></param>
        /// <param name="todayTimeMovementsList"></param>
        public bool CheckExceptions(string idEmployee, DateTime date, List<MovementDto> todayTimeMovementsList)
        {
            // Returns true only when the count is odd and a new exception was written. For
            // example, 3 movements give 3 % 2 = 1 and create an exception, while 0 or 4 movements
            // return false.
            try
            {
                // Verificar se tem os movimentos todos
                if (todayTimeMovementsList.Count % 2 != 0)
                {
                    // The client id is put in front of the log text only in cloud mode; the same
                    // prefix pattern is used by the other debug logs in this class.
                    AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "ApplicationCore (resumeWorkHours) - unable to calculate work hours because exist exceptions not trated.");

                    // se já existir a exceção - ignorar e inserir nova!
                    List<ExceptionDto> exceptions = _logic.CrudService.GetByFilters<ExceptionDto>(new[] {
                        CrudFilter.Equal("Date", date),
                        CrudFilter.Equal("IdEmployee", Guid.Parse(idEmployee)),
                        CrudFilter.Equal("IdMoviment", todayTimeMovementsList[0].IdMoviments) });

                    // Earlier exceptions for the same date, employee and first movement are marked
                    // Ignored rather than deleted, so only the newest one stays active.
                    foreach (var item in exceptions)
                    {
                        // Ignored hides the previous record but keeps it in storage.
                        item.Ignored = true;
                        // Each earlier exception is saved one at a time before the new one is
                        // added.
                        _logic.CrudService.Update(item);
                    }

                    // The exception is keyed on the first movement's id, which is why the lookup
                    // above filters on IdMoviment.
                    ExceptionDto exceptionDto = new ExceptionDto()
                    {
                        Day = date.Day,
                        Month = date.Month,
                        Year = date.Year,
                        Date = date,
                        IdEmployee = Guid.Parse(idEmployee),
                        IdMoviment = todayTimeMovementsList[0].IdMoviments,
                        ExceptionType = AppIdentifiers.idExceptionTypeOddMoviments,
                        Priority = 1,
                        Comments = "Employee has odd movements!",
                        Trated = false,
                        Ignored = false
                    };

                    // The Add result is not checked, so true is returned even if saving the
                    // exception did not succeed.
                    _logic.CrudService.Add(exceptionDto);
                    // true tells the caller that work hours for this day cannot be computed.
                    return true;
                }
            }
            catch (Exception ex)
            {
                // A parse failure of idEmployee or a storage error ends up here, and the method
                // returns false.
                AppLog.Log.Error("", ex);
            }

            // Reached for an even movement count or after an error.
            return false;
        }

        /// <summary>
        /// Recalcular dados do dia para os listados na grelha
        /// </summary>
        /// <param name="selectedIdEmployees"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        public void ReportRecalData(ArrayList selectedIdEmployees, DateTime startDate, DateTime endDate)
        {
            // Errors from parsing or from the recalculation are logged and not rethrown.
            try
            {
                // Each element is turned into text and parsed as a GUID; one invalid entry throws,
                // and the whole recalculation is skipped.
                List<Guid> idEmp = selectedIdEmployees.Cast<object>().Select(x => Guid.Parse(x.ToString())).ToList();

                // Passes the date range and the parsed employee ids on to RecalcData.
                RecalcData(null, "", startDate, endDate, true, null, idEmp);
            }
            catch (Exception ex)
            {
                // Failures are logged with an empty message.
                AppLog.Log.Error("", ex);
            }
        }

        /// <summary>
        /// Imports every pending task-management movement through the overload below.
        /// </summary>
        public void processTaskMoviments()
        {
            // Errors in the fetch or in the loop are logged.
            try
            {
                // Only rows with Imported = 0 are fetched, oldest Date first, so movements are
                // created in chronological order.
                var taskMoviments = _logic.CrudService.GetByFilter<TaskManagementMovimentDto>(CrudFilter.Equal("Imported", 0), CrudOrderBy.Ascending("Date"));

                // A null or empty result does nothing.
                if (taskMoviments != null && taskMoviments.Count > 0)
                {
                    // Logs how many pending rows were found.
                    AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "Task moviments not trated: " + taskMoviments.Count.ToString());

                    // The overload sets Imported to 1 or 2 when it resolves a row; a row it cannot
                    // resolve stays at 0 and is picked up again on the next run.
                    foreach (var item in taskMoviments)
                    {
                        // Null text fields are replaced with empty strings before the call.
                        processTaskMoviments(item.IdTaskManagementMoviments.ToString(), item.CardNumber ?? "", item.TaskNumber ?? "", item.Date, item.Ip ?? "");
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged with an empty message.
                AppLog.Log.Error("", ex);
            }
        }

        /// <summary>
        /// Turns one raw task reading (card, task code, time, device IP) into an attendance
        /// movement and records the outcome in the source row's Imported flag.
        /// </summary>
        public void processTaskMoviments(string idTaskManagementMoviments, string cardNumber, string taskNumber, DateTime date, string ip)
        {
            // Errors here are logged, and the source row keeps its current flag.
            try
            {
                // The raw and the normalised task number are both logged so the two can be
                // compared.
                AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "taskNumber before: " + taskNumber);
                // The task number is normalised with StringHelper.GetNumbers and any "%" is then
                // removed; the result is used for every lookup below.
                taskNumber = StringHelper.GetNumbers(taskNumber).Replace("%", "");
                // Logs the task number after normalisation.
                AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "taskNumber after: " + taskNumber);

                // Default device and cost centre ids are used when no device matches the IP.
                string idDevice = AppIdentifiers.idDevices.ToString();
                // The default cost centre is the one given to a task created below.
                string idCostCenter = AppIdentifiers.idCostCenter.ToString();
                // Takes the first device whose IpAddress equals ip; an empty ip still runs the
                // lookup.
                var device = _logic.CrudService.GetByColumn<DeviceDto>(ip, "IpAddress").FirstOrDefault();

                // A matching device replaces both default ids.
                if (device != null)
                {
                    // The device id is later passed to NewMoviment.
                    idDevice = device.IdDevices.ToString();
                    // The device's cost centre is given to any task created below.
                    idCostCenter = device.IdCostCenter.ToString();
                }

                // Only the card number is used to find the employee.
                EmployeeDto employee = _logic.EmployeeRepository.GetEmployeeByCardNumberWithoutUser(cardNumber);

                // With no employee for the card, the row is flagged 2 further down.
                if (employee != null)
                {
                    // Stays empty unless a task is found or created, and an empty value stops the
                    // import.
                    string newTaskNumber = "";

                    // Resolution order: match on Code first, then on BarcodeNumber, otherwise
                    // create a new task.
                    var task = _logic.CrudService.GetByColumn<TaskManagementDto>(taskNumber, "Code").FirstOrDefault();

                    // A task whose Code matches keeps the normalised number as its code.
                    if (task != null)
                    {
                        // The number is already a valid task code.
                        newTaskNumber = taskNumber;
                    }
                    else
                    {
                        // A barcode match is mapped to that task's Code, so the movement always
                        // refers to a task by code.
                        var taskBarcodeTask = _logic.CrudService.GetByColumn<TaskManagementDto>(taskNumber, "BarcodeNumber").FirstOrDefault();

                        // A task found by barcode supplies its own code.
                        if (taskBarcodeTask != null)
                        {
                            // The task's Code replaces the scanned barcode.
                            newTaskNumber = taskBarcodeTask.Code;
                        }
                        else
                        {
                            // An unknown number creates an active task that uses the number as
                            // code, name, barcode and device name. Its cost centre comes from the
                            // device or the default, and ExpectedHours is today at midnight.
                            TaskManagementDto taskManagement = new TaskManagementDto()
                            {
                                Code = taskNumber,
                                Name = taskNumber,
                                IdTaskManagementProfile = AppIdentifiers.idTaskManagementProfileTask,
                                Active = 1,
                                BarcodeNumber = taskNumber,
                                IdCostCenter = Guid.Parse(idCostCenter),
                                NameDevice = taskNumber,
                                ExpectedHours = DateTime.Now.Date
                            };

                            // newTaskNumber is set only if Add reports success; otherwise it stays
                            // empty and the row keeps Imported = 0.
                            if (_logic.CrudService.Add(taskManagement))
                            {
                                // The newly created task's code is used for the movement.
                                newTaskNumber = taskNumber;
                            }
                        }
                    }

                    // Continues only when a task code was found or created.
                    if (newTaskNumber != "")
                    {
                        // Passed as null to NewMoviment.
                        string motiveException = null;

                        // The row is marked imported only when NewMoviment succeeds, so a failed
                        // creation leaves it pending for another try.
                        if (NewMoviment(idDevice, 0, date, employee.Number, 0, false, newTaskNumber, false, -1, employee.IdEmployees.ToString(), employee.Name, null, motiveException))
                        {
                            // The source row is re-read by id before its flag is changed.
                            var taskManagementMovimentDto = _logic.CrudService.Get<TaskManagementMovimentDto>(Guid.Parse(idTaskManagementMoviments));

                            // A deleted source row is skipped without error.
                            if (taskManagementMovimentDto != null)
                            {
                                // 1 marks the row as turned into a movement.
                                taskManagementMovimentDto.Imported = 1;
                                // Saves the updated flag.
                                _logic.CrudService.Update(taskManagementMovimentDto);
                            }
                        }
                    }
                }
                else
                {
                    // With no employee for the card, the source row is re-read so that it can be
                    // flagged.
                    var taskManagementMovimentDto = _logic.CrudService.Get<TaskManagementMovimentDto>(Guid.Parse(idTaskManagementMoviments));

                    // A missing source row is skipped.
                    if (taskManagementMovimentDto != null)
                    {
                        // 2 marks the row as not importable, so processTaskMoviments() no longer
                        // fetches it.
                        taskManagementMovimentDto.Imported = 2;
                        // Saves the updated flag.
                        _logic.CrudService.Update(taskManagementMovimentDto);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged with an empty message.
                AppLog.Log.Error("", ex);
            }
        }
        /// <summary>
        /// Função para criar um movimento a 0 quando existe dentro do periodo do intervalo de ponto um movimento de entrada ou saida rejeitado
        /// </summary>
        /// <param name="idEmployees"></param>
        /// <param name="idMoviments"></param>
        /// <param name="dtMovements"></param>
        public void CheckRejectedMovementsOutsideScheduleCreateMovementOnSchedule(string idEmployees, string idMoviments, DataTable dtMovements)
        {
            // Errors are logged, and any movement already created stays in place.
            try
            {
                //Pesquisar o funcionário
                var employee = _logic.AuxiliarTables.Employees.FirstOrDefault(x => x.IdEmployees == Guid.Parse(idEmployees));

                // An id not found in AuxiliarTables.Employees ends the method without any change.
                if (employee == null)
                {
                    // Nothing to do for an unknown employee.
                    return;
                }
                // The per-employee setting read below turns this whole feature on or off.
                track.application.Dtos.Helpers.EmployeeParameterSettings employeeParameters = GetEmployeeParametersDto(employee);
                // Only employees with this setting enabled get placeholder movements.
                if (employeeParameters.RejectedMovementsOutsideScheduleCreateMovementOnSchedule)
                {

                    // Single quotes are doubled to escape the DataTable.Select filter string; a
                    // null idMoviments becomes an empty filter value.
                    DataRow[] drSelectMovement = dtMovements.Select(string.Format("idMoviments = '{0}'", (idMoviments ?? "").Replace("'", "''")));
                    // When no row matches the movement id, nothing happens.
                    if (drSelectMovement.Length > 0)
                    {
                        // Only the first matching row's date and movimentType columns are used.
                        var movementDate = Convert.ToDateTime(drSelectMovement[0]["date"]);
                        // The type is kept as text and compared with the GUIDs' ToString below.
                        var tipMovement = drSelectMovement[0]["movimentType"].ToString();

                        // The schedule for the movement's date decides which window is checked.
                        ScheduleDto schedule = GetScheduleFromDate(idEmployees, movementDate);

                        // Nothing is created unless the employee has a schedule on that day.
                        if (schedule != null && schedule.EmployeeHasSchedule)
                        {
                            //Se for um movimento de entrada ou saida fora do horario de trabalho
                            //e não existir movimento dentro do periodo do horario de trabalho (da entrada/saída), temos de criar um movimento a 0
                            if (movementDate < schedule.StartEntryHourDate) //EntryHour
                            {
                                // Before the entry window: look for any movement inside that
                                // window. For example, with an entry window of 08:30–09:30 and an
                                // entry hour of 09:00, a rejected movement at 07:00 and no
                                // movement in the window creates an entry at 09:00.
                                List<MovementDto> movements = _logic.MovementRepository.GetList(new List<Guid>() { Guid.Parse(idEmployees) },
                                    schedule.StartEntryHourDate, schedule.StopEntryHourDate, true);

                                // Only an empty list triggers creation; a null result creates
                                // nothing.
                                if (movements != null && movements.Count == 0)
                                {
                                    // Creates a work-entry movement at the scheduled entry time,
                                    // sourced as RejectedMovement and attributed to the logged-in
                                    // user.
                                    AddMovementDto(schedule.EntryHourDate,
                                        Guid.Parse(idEmployees),
                                        MovementSource.RejectedMovement,
                                        AppIdentifiers.idMovimentsTypeEntryWork,
                                        null,
                                        "",
                                        false,
                                        false,
                                        "Movimento criado com a rejeição de um movimento fora do horário",
                                        _logic.EmployeeDetails.User.IdUsers);
                                }
                            }
                            else if (movementDate > schedule.StopExitHourDate)
                            {
                                // After the exit window: the same check is made against the exit
                                // window.
                                List<MovementDto> movements = _logic.MovementRepository.GetList(new List<Guid>() { Guid.Parse(idEmployees) },
                                                                    schedule.StartExitHourDate, schedule.StopExitHourDate, true);

                                // Only an empty list triggers creation; a null result creates
                                // nothing.
                                if (movements != null && movements.Count == 0)
                                {
                                    // Creates a work-exit movement at the scheduled exit time,
                                    // attributed to the logged-in user.
                                    AddMovementDto(schedule.ExitHourDate,
                                     Guid.Parse(idEmployees),
                                     MovementSource.RejectedMovement,
                                     AppIdentifiers.idMovimentsTypeExitWork,
                                     null,
                                     "",
                                     false,
                                     false,
                                     "Movimento criado com a rejeição de um movimento fora do horário",
                                     _logic.EmployeeDetails.User.IdUsers);
                                }
                            }
                            else
                            {
                                // Inside the working period, only break movement types are
                                // handled.
                                if ((tipMovement == AppIdentifiers.idMovimentsTypeEntryAfterBreak.ToString())
                                    || (tipMovement == AppIdentifiers.idMovimentsTypeExitForBreak.ToString()))
                                {
                                    // Each break is tested; the nearest-break conditions below
                                    // choose which break gets the placeholder.
                                    foreach (BreakDto item in schedule.BreaksList)
                                    {
                                        // An exit-for-break before this break's entry window
                                        // qualifies only if no other break starts between the
                                        // movement and this one, so only the nearest following
                                        // break is used.
                                        if ((tipMovement == AppIdentifiers.idMovimentsTypeExitForBreak.ToString())
                                            && (movementDate < item.StartEntryHourDate)
                                            && !schedule.BreaksList.Any(x => x.StartEntryHourDate < item.StartEntryHourDate && x.StartEntryHourDate > movementDate)) //EntryHour
                                        {
                                            // Looks for any movement in this break's entry window.
                                            List<MovementDto> movements = _logic.MovementRepository.GetList(new List<Guid>() { Guid.Parse(idEmployees) },
                                                item.StartEntryHourDate, item.StopEntryHourDate, true);

                                            // Only an empty list triggers creation; a null result
                                            // creates nothing.
                                            if (movements != null && movements.Count == 0)
                                            {
                                                // The placeholder uses the break's EntryHourDate
                                                // with the ExitForBreak type.
                                                AddMovementDto(item.EntryHourDate,
                                                    Guid.Parse(idEmployees),
                                                    MovementSource.RejectedMovement,
                                                    AppIdentifiers.idMovimentsTypeExitForBreak,
                                                    null,
                                                    "",
                                                    false,
                                                    false,
                                                    "Movimento criado com a rejeição de um movimento fora do horário",
                                                    _logic.EmployeeDetails.User.IdUsers);
                                            }
                                        }
                                        else if ((tipMovement == AppIdentifiers.idMovimentsTypeEntryAfterBreak.ToString())
                                            && (movementDate > item.StopExitHourDate)
                                            && !schedule.BreaksList.Any(x => x.StopExitHourDate > item.StopExitHourDate && x.StopExitHourDate < movementDate))
                                        {
                                            // An entry-after-break after this break's exit window
                                            // qualifies only if no other break's window ends
                                            // between this one and the movement, so only the
                                            // nearest preceding break is used.
                                            List<MovementDto> movements = _logic.MovementRepository.GetList(new List<Guid>() { Guid.Parse(idEmployees) },
                                                                    item.StartExitHourDate, item.StopExitHourDate, true);

                                            // Only an empty list triggers creation; a null result
                                            // creates nothing.
                                            if (movements != null && movements.Count == 0)
                                            {
                                                // The placeholder uses the break's ExitHourDate with
                                                // the EntryAfterBreak type.
                                                AddMovementDto(item.ExitHourDate,
                                                 Guid.Parse(idEmployees),
                                                 MovementSource.RejectedMovement,
                                                 AppIdentifiers.idMovimentsTypeEntryAfterBreak,
                                                 null,
                                                 "",
                                                 false,
                                                 false,
                                                 "Movimento criado com a rejeição de um movimento fora do horário",
                                                 _logic.EmployeeDetails.User.IdUsers);
                                            }

                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged with an empty message.
                AppLog.Log.Error("", ex);
            }
        }

        /// <summary>
        /// For breaks flagged ProccessTimeAndMovs, pairs the day's movements with each break and
        /// marks them IgnoreMove/IgnoreToBreakTime. Any time beyond the allowed break is added as
        /// an idReasonsFault absence through CheckIfCanAddAbsence, which receives tsTotalAbsences
        /// by reference.
        /// </summary>
        public void ProccessTimeAndMovsFromBreaks(Guid idEmployees, ScheduleDto schedule, List<MovementDto> todayTimeMovementsList, List<AbsenceWithReasonDto> listAbsencesOfDay, ref TimeSpan tsTotalAbsences, WorkResumeDto workResume)
        {
            // Errors are logged; flags and absences set before an error are not undone.
            try
            {
                // More than two movements are needed, meaning at least one inner pair besides the
                // day's first entry and last exit.
                if ((todayTimeMovementsList.Count > 2) && (schedule.BreaksList.Count > 0))
                {
                    //É necessário criar uma falta pois se não existir lá nenhum movimento o sistema uma falta teria a falta teria de ser criada, mas foi lá colocado o movimento de... para não tratar a falta
                    //Esses movimentos têm de não ser calculados como falta

                    for (int i = 0; i < schedule.BreaksList.Count; i++)
                    {
                        // Breaks are walked in list order, and the next break is reached by index
                        // for the skip test below.
                        BreakDto item = schedule.BreaksList[i];

                        // Breaks without the flag are left to other processing.
                        if (item.ProccessTimeAndMovs)
                        {
                            // j runs from 1 to Count-2, so the day's first and last movements are
                            // never treated as break movements.
                            for (int j = 1; j < todayTimeMovementsList.Count - 1; j++)
                            {
                                // The candidate movement for this break.
                                MovementDto item1 = todayTimeMovementsList[j];

                                // Seconds may be dropped according to the IgnoreSecondsOfMovements
                                // parameter before any comparison.
                                DateTime dateMovement = DomainLogicHelper.GetCorrectMovementDate(_logic.Parameters.ParametersDto.IgnoreSecondsOfMovements, item1);

                                // Pairs always start from an exit movement.
                                if (DomainLogicHelper.IsExitMovement(item1.MovimentType))
                                {
                                    // Exit inside the break window [StartEntryHourDate,
                                    // StopExitHourDate].
                                    if ((dateMovement >= item.StartEntryHourDate) && (dateMovement <= item.StopExitHourDate))
                                    {
                                        //confirma sé second movement
                                        if (j + 1 < todayTimeMovementsList.Count)
                                        {
                                            // The movement after the exit is treated as the return
                                            // from break.
                                            MovementDto item2 = todayTimeMovementsList[j + 1];

                                            // The return time is normalised the same way as the
                                            // exit time.
                                            DateTime dateMovement2 = DomainLogicHelper.GetCorrectMovementDate(_logic.Parameters.ParametersDto.IgnoreSecondsOfMovements, item2);
                                            // The gap between exit and return is compared with the
                                            // allowed break duration.
                                            TimeSpan difDates = dateMovement2 - dateMovement;
                                            // ultima exceção deste excetorm é quando existe um intervalo mas a pessoa faz lá no mesmo o parentesco
                                            if ((difDates > item.TsDuration + item.TsDuration) && ((i + 1 < schedule.BreaksList.Count) && (dateMovement2 > schedule.BreaksList[i + 1].StartEntryHourDate)))
                                            {
                                                // When the gap is over twice the duration and the
                                                // return is after the next break's window start, the
                                                // pair is left for a later break and the scan moves
                                                // to the next j.
                                                continue;
                                            }
                                            else
                                            {

                                                // The return movement is kept out of both the
                                                // break-time and the movement calculation.
                                                item2.IgnoreToBreakTime = true;
                                                // IgnoreMove is set together with IgnoreToBreakTime.
                                                item2.IgnoreMove = true;

                                                // When the window is longer than the duration, only
                                                // the excess counts. For example, with a 60-minute
                                                // duration, an exit at 12:10 and a return at 13:30
                                                // give an 80-minute gap, so 20 minutes of absence
                                                // are recorded, 13:10–13:30.
                                                if (item.TsInterval > item.TsDuration)
                                                {
                                                    // No absence when the gap is within the duration.
                                                    if (difDates > item.TsDuration)
                                                    {
                                                        // The excess is measured back from the return time.
                                                        TimeSpan difTime = difDates - item.TsDuration;
                                                        // Records the excess as a fault absence that ends at
                                                        // the return.
                                                        CheckIfCanAddAbsence(idEmployees, dateMovement2.Add(-difTime), dateMovement2, AppIdentifiers.idReasonsFault, false, false, schedule, listAbsencesOfDay, ref tsTotalAbsences, workResume);
                                                    }
                                                }
                                                else if (dateMovement2 > item.StopExitHourDate)
                                                {
                                                    // With a fixed break, the absence runs from the
                                                    // break's ExitHourDate to a late return.
                                                    CheckIfCanAddAbsence(idEmployees, item.ExitHourDate, dateMovement2, AppIdentifiers.idReasonsFault, false, false, schedule, listAbsencesOfDay, ref tsTotalAbsences, workResume);
                                                }
                                            }
                                        }

                                        // The exit is marked even when no pair was made, and the
                                        // break ends the search, so each break claims at most one
                                        // exit.
                                        item1.IgnoreToBreakTime = true;
                                        // IgnoreMove is set together with IgnoreToBreakTime.
                                        item1.IgnoreMove = true;
                                        // Leaves the movement loop and moves on to the next break.
                                        break;
                                    }
                                    else
                                    {
                                        //confirma sé second movement
                                        if (j + 1 < todayTimeMovementsList.Count - 1)
                                        {
                                            // The next movement is checked as a possible return.
                                            MovementDto item2 = todayTimeMovementsList[j + 1];
                                            // The return time is normalised the same way as the
                                            // exit time.
                                            DateTime dateMovement2 = DomainLogicHelper.GetCorrectMovementDate(_logic.Parameters.ParametersDto.IgnoreSecondsOfMovements, item2);

                                            // An exit outside the window is paired only with a
                                            // following entry movement.
                                            if (DomainLogicHelper.IsEntryMovement(item2.MovimentType))
                                            {
                                                //A mas condições induica dentro do intervalo mas fora do tempo de duração
                                                if ((dateMovement2 >= item.StartEntryHourDate) && (dateMovement2 <= item.StopExitHourDate))
                                                {
                                                    // Flexible break: only the time beyond the duration
                                                    // counts.
                                                    if (item.TsInterval > item.TsDuration)
                                                    {
                                                        // Gap between the exit and the return.
                                                        TimeSpan difDates = dateMovement2 - dateMovement;
                                                        if (difDates > item.TsDuration)
                                                        {
                                                            // The excess is measured back from the return.
                                                            TimeSpan difTime = difDates - item.TsDuration;
                                                            // Records the excess as a fault absence.
                                                            CheckIfCanAddAbsence(idEmployees, dateMovement2.Add(-difTime), dateMovement2, AppIdentifiers.idReasonsFault, false, false, schedule, listAbsencesOfDay, ref tsTotalAbsences, workResume);
                                                        }
                                                    }
                                                    else if (dateMovement < item.StartEntryHourDate)
                                                        CheckIfCanAddAbsence(idEmployees, dateMovement, item.EntryHourDate, AppIdentifiers.idReasonsFault, false, false, schedule, listAbsencesOfDay, ref tsTotalAbsences, workResume);

                                                    //Ignorar os 2 movimentos!!
                                                    item2.IgnoreToBreakTime = true;
                                                    // Both movements are marked so they do not count as
                                                    // work or break time.
                                                    item2.IgnoreMove = true;
                                                    // The exit movement is marked as well.
                                                    item1.IgnoreToBreakTime = true;
                                                    // IgnoreMove is set together with IgnoreToBreakTime.
                                                    item1.IgnoreMove = true;
                                                    // Stops at the first matching pair for this break.
                                                    break;
                                                }
                                                else if ((dateMovement < item.StartEntryHourDate) && (dateMovement2 > item.StopExitHourDate))
                                                {
                                                    // Flexible break: only the excess over the duration
                                                    // counts.
                                                    if (item.TsInterval > item.TsDuration)
                                                    {
                                                        // Gap between the exit and the return.
                                                        TimeSpan difDates = dateMovement2 - dateMovement;
                                                        if (difDates > item.TsDuration)
                                                        {
                                                            // The excess is measured back from the return.
                                                            TimeSpan difTime = difDates - item.TsDuration;
                                                            // Records the excess as a fault absence.
                                                            CheckIfCanAddAbsence(idEmployees, dateMovement2.Add(-difTime), dateMovement2, AppIdentifiers.idReasonsFault, false, false, schedule, listAbsencesOfDay, ref tsTotalAbsences, workResume);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Fixed break: two absences, one for leaving early
                                                        // and one for coming back late. With EntryHourDate
                                                        // 12:00, ExitHourDate 13:00, an exit at 11:45 and a
                                                        // return at 13:20, this gives 11:45–12:00 and
                                                        // 13:00–13:20.
                                                        CheckIfCanAddAbsence(idEmployees, dateMovement, item.EntryHourDate, AppIdentifiers.idReasonsFault, false, false, schedule, listAbsencesOfDay, ref tsTotalAbsences, workResume);
                                                        // Second absence, for the late return.
                                                        CheckIfCanAddAbsence(idEmployees, item.ExitHourDate, dateMovement2, AppIdentifiers.idReasonsFault, false, false, schedule, listAbsencesOfDay, ref tsTotalAbsences, workResume);
                                                    }


                                                    //Ignorar os 2 movimentos!!
                                                    item2.IgnoreToBreakTime = true;
                                                    // Both movements are marked so they do not count as
                                                    // work or break time.
                                                    item2.IgnoreMove = true;
                                                    // The exit movement is marked as well.
                                                    item1.IgnoreToBreakTime = true;
                                                    // IgnoreMove is set together with IgnoreToBreakTime.
                                                    item1.IgnoreMove = true;
                                                    // Stops at the first matching pair for this break.
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged with an empty message.
                AppLog.Log.Error("", ex);
            }
        }
    }
}
