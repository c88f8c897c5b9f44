/*
 * Builds and queues alert emails and SMS messages for an employee event, and checks and saves
 * absence requests. NeedToSendAlert reads the employee's alert subscriptions for one alert type
 * and sends to up to three groups: the employee, their superiors (filtered by approval level and
 * by the request types each superior covers), and fixed extra addresses or numbers. Every subject
 * and body is built by ReplaceStringTemplates, which swaps the percent-delimited tokens in a
 * template for employee, visitor and event values. CheckAbsencesToAddOrEdit runs all its checks
 * (reason, employee, overlaps, vacations, contingent, duration) before it changes any stored data,
 * then hands the work to ProcessSingleDayAbsence, once for a single-day absence or once per
 * calendar day for a longer one.
 */
namespace track.application.Logic
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using track.application.Dtos.Aggregates;
    using track.application.Dtos.Helpers;
    using track.application.Helpers;
    using track.domain;
    using track.domain.Constants;
    using track.domain.Entities;
    using track.domain.Enums;
    using track.infrastructure.logging;
    using track.resources.Resources.Localization;


    public partial class Core
    {
        #region ALERT EXTENSIONS*************************************************************************************************

        /// <summary>
        /// Sends an alert to all specificed alert employees for a type of event across the system
        /// </summary>
        /// <param name="idEmployee">Employee ID</param>
        /// <param name="idAlertsType">Alert ID</param>
        /// <param name="occurrenceDate">Date of occurrence</param>
        /// <param name="movimentFailure">Movement type</param>
        /// <param name="alertLimit">Limit</param>
        /// <param name="hoursTotal">Hours created</param>
        /// <param name="daysTotal">Days created</param>
        /// <param name="documentType">Document type</param>
        /// <param name="idGeneral">Id of the related document, used to find its approval</param>
        public void NeedToSendAlert(
            Guid idEmployee, 
            Guid idAlertsType,
            DateTime occurrenceDate,
            string movimentFailure,
            string alertLimit,
            string hoursTotal,
            string daysTotal,
            string documentType,
            Guid idGeneral,
            string strApprovedDeleted,
            string urlPath,
            string listOfDates, 
            string timetrackPortalURL,
            string absencesVacationsMovements = "",
            string reasonName = "",
            int expenseLevel = -1)
        {
            // Any exception in the whole alert flow is logged and swallowed, so the method always
            // returns normally and the caller cannot tell whether any alert went out.
            try
            {
                // MailBox runs before the employee lookup, so it is called even when the employee
                // is not found and no email or SMS follows.
                this.MailBox(idEmployee, idAlertsType, occurrenceDate, strApprovedDeleted);
                // The employee comes from the cached auxiliary tables, not the repository. If no
                // row matches, nothing below runs.
                EmployeeDto employee = this._logic.AuxiliarTables.Employees.FirstOrDefault(x => x.IdEmployees == idEmployee);
                if (employee != null)
                {
                    // Each entry pairs one subscription row (its IdEmployeesAlerts identifies the
                    // queued messages) with the alert's settings. An employee can have several
                    // subscriptions for the same type, and each one is sent on its own.
                    List<EmployeeAlertWithAlertDto> employeeAlertWithAlertsDto = _logic.AlertRepository.GetEmployeeAlertWithAlertListDto(idEmployee, idAlertsType);
                    if (employeeAlertWithAlertsDto != null &&
                        employeeAlertWithAlertsDto.Count > 0)
                    {
                        //ENVIAR O PEDIDO COM MAIL
                        foreach (EmployeeAlertWithAlertDto employeeAlertWithAlertDto in employeeAlertWithAlertsDto)
                        {
                            // The flags and templates of this alert decide which of the three
                            // recipient groups below are used. The groups are checked
                            // independently, so one alert can reach all three.
                            AlertDto alertDto = employeeAlertWithAlertDto.Alert;
                            // Both templates are built once here and shared by the email and SMS
                            // channels. SMS uses only the body.
                            if (alertDto.SendToEmployees ||
                                alertDto.SendToEmployeesSMS)
                            {
                                //'<%employeeName%>'          : nome do colaborador
                                //'<%employeeNumber%>'        : número do colaborador
                                //'<%employeePhone%>'         : telefone do colaborador
                                //'<%employeeCellphone%>'     : tlm do colaborador
                                //'<%employeeEmail%>'         : email do colaborador
                                //'<%employeeDepartment%>'    : departamento do colaborador
                                //'<%employeeFunction%>'      : função do colaborador
                                //'<%visitorName%>'           : nome do visitante
                                //'<%visitorNumber%>'        : número do visitante
                                //'<%visitorPhone%>'          : telefone do visitante
                                //'<%visitorCellphone%>'      : telemovel do visitante
                                //'<%visitorEmail%>'          : email do visitante
                                //'<%visitorCard%>'           : contacto do visitante
                                //'<%documentType%>'          : tipo de documento criado
                                //'<%occurrenceDate%>'        : data da ocorrência do evento
                                //'<%occurrenceMonth%>'       : mês por extenso da ocorrência do evento
                                //'<%occurrenceYear%>'        : ano da ocorrência do evento
                                //'<%occurrenceHour%>'        : hora da ocorrência do evento
                                //'<%movimentFailure%>'       : sentido do movimento
                                //'<%alertLimit%>'            : tempo limite atingido
                                //'<%hoursTotal%>'            : total de horas
                                //'<%daysTotal%>'             : total em dias
                                //'<%approvedDeleted%>'       : Aprovado/ Eliminado
                                //'<%url%>'                   : Endereço do portal para redireccionamento para a área específica
                                //'<%deviceName%>'            : Leitor
                                //'<%lateTotalTime%>'         : Indica o tempo que o utilizador chegou atrasado
                                string employeeSubject = this.ReplaceStringTemplates(employee, alertDto.EmployeesSubjectTemplate, occurrenceDate, movimentFailure, alertLimit, hoursTotal, daysTotal, documentType, null, strApprovedDeleted, urlPath, "", listOfDates, timetrackPortalURL, string.Empty, absencesVacationsMovements, "", "", "", "", "", "", reasonName);
                                // Visitor, device name, late time and the explicit employee
                                // fallback fields are passed empty, because the employee DTO
                                // supplies the employee tokens.
                                string employeeBody = this.ReplaceStringTemplates(employee, alertDto.EmployeesBodyTemplate, occurrenceDate, movimentFailure, alertLimit, hoursTotal, daysTotal, documentType, null, strApprovedDeleted, urlPath, "", listOfDates, timetrackPortalURL, string.Empty, absencesVacationsMovements, "", "", "", "", "", "", reasonName);

                                // Any address shorter than six characters counts as missing. The
                                // company address is tried first and the personal one second. If
                                // both are short, no email is queued.
                                if (alertDto.SendToEmployees)
                                {
                                    string eMail = employee.CompanyEmailDecrypt;
                                    if (eMail == "" || eMail.Length < 6)
                                    {
                                        eMail = employee.PersonalEmailDecrypt;
                                    }
                                    if (eMail != "" && eMail.Length >= 6)
                                    {
                                        // The two false flags and the empty attachment argument
                                        // are passed the same way in every call in this method.
                                        // MergeEmailsIntoOne comes from the alert settings.
                                        AddAlertEmailToEmployee(employeeAlertWithAlertDto.EmployeeAlert.IdEmployeesAlerts, eMail, employeeSubject, employeeBody, string.Empty, false, false, alertDto.MergeEmailsIntoOne);
                                    }
                                }
                                // The same six-character rule applies to phone numbers, with the
                                // company mobile preferred over the personal one.
                                if (alertDto.SendToEmployeesSMS)
                                {
                                    string cellPhone = employee.CompanyMobilePhoneDecrypt;
                                    if (cellPhone == "" || cellPhone.Length < 6)
                                    {
                                        cellPhone = employee.PersonalMobilePhoneDecrypt;
                                    }
                                    if (cellPhone != "" && cellPhone.Length >= 6)
                                    {
                                        AddAlertsSMSToEmployee(employeeAlertWithAlertDto.EmployeeAlert.IdEmployeesAlerts, cellPhone, employeeBody, false);
                                    }
                                }
                            }

                            // Superiors are the EmployeeSuperior rows whose idEmployees column
                            // equals the event's employee. The filters below can narrow the list
                            // to one approval level and to the request types a superior handles.
                            if (alertDto.SendToSuperior ||
                                alertDto.SendToSuperiorSMS)
                            {
                                //Get superiors -> send them an alert (only if they are not inactive) -> change approval state to warning
                                List<EmployeeSuperiorDto> employeeSuperiorList = this._logic.CrudService.GetByColumn<EmployeeSuperiorDto>(idEmployee, "idEmployees").ToList();
                                if (employeeSuperiorList != null &&
                                    employeeSuperiorList.Count > 0)
                                {
                                    // get approval stuff
                                    ApprovalDto approval = null;
                                    // The approval record is used only when approval by levels and
                                    // level-up are both enabled, a related document id was given,
                                    // and the alert is not one of the two expense types. Expenses
                                    // use expenseLevel further down instead.
                                    if (this._logic.Parameters.ParametersDto.ApprovalByLevels && this._logic.Parameters.ParametersDto.ApprovalLevelUp)
                                    {
                                        if (idGeneral != Guid.Empty && idAlertsType != AppIdentifiers.idAlertsTypeExpensesRequest && idAlertsType != AppIdentifiers.idAlertsTypeExpensesApprovedRejected)
                                        {
                                            // Only the first approval row for the document is
                                            // used.
                                            approval = this._logic.CrudService.GetByColumn<ApprovalDto>(idGeneral, "idGeneral").FirstOrDefault();
                                            if (approval != null)
                                            {
                                                // When levels are switched off for the approval's
                                                // own type, the approval is dropped and every
                                                // superior stays eligible. Types not listed here
                                                // keep the approval and stay level-filtered.
                                                if ((approval.TypeOfApproval == "vacations" && !this._logic.Parameters.ParametersDto.ApprovalByLevelsVacations) ||
                                                (approval.TypeOfApproval == "absences" && !this._logic.Parameters.ParametersDto.ApprovalByLevelsAbsences) ||
                                                (approval.TypeOfApproval == "moviments" && !this._logic.Parameters.ParametersDto.ApprovalByLevelsMoviments) ||
                                                (approval.TypeOfApproval == "extraHours" && !this._logic.Parameters.ParametersDto.ApprovalExtraHoursRequired))
                                                {
                                                    approval = null;
                                                }
                                            }
                                        }
                                    }

                                    // The superior templates are built once per subscription and
                                    // shared by every superior in the loop.
                                    string superiorSubject = this.ReplaceStringTemplates(employee, alertDto.SuperiorSubjectTemplate, occurrenceDate, movimentFailure, alertLimit, hoursTotal, daysTotal, documentType, null, strApprovedDeleted, urlPath, "", listOfDates, timetrackPortalURL, string.Empty, absencesVacationsMovements, "", "", "", "", "", "", reasonName);

                                    string superiorBody = this.ReplaceStringTemplates(employee, alertDto.SuperiorBodyTemplate, occurrenceDate, movimentFailure, alertLimit, hoursTotal, daysTotal, documentType, null, strApprovedDeleted, urlPath, "", listOfDates, timetrackPortalURL, string.Empty, absencesVacationsMovements, "", "", "", "", "", "", reasonName);

                                    // Addresses collect into one semicolon-separated string, so
                                    // all superiors share a single email. Two eligible superiors
                                    // give "first;second;" with a trailing separator.
                                    string toList = "";
                                    foreach (EmployeeSuperiorDto employeeSuperiorDto in employeeSuperiorList)
                                    {
                                        // A superior row with no matching employee in the cached
                                        // tables is skipped without error.
                                        EmployeeDto superiorEmployeeDto = this._logic.AuxiliarTables.Employees.FirstOrDefault(x => x.IdEmployees == employeeSuperiorDto.IdEmployeesSuperior);
                                        if (superiorEmployeeDto != null)
                                        {
                                            // Default is to send. The level and type filters below
                                            // can only turn this off, except the expense level
                                            // check, which sets it either way.
                                            bool send = true;
                                            // if send approval, only send to current level
                                            if (approval != null)
                                            {
                                                send = false;
                                                // Only the next level above the one already approved
                                                // gets the alert. With LevelOfApproval 1, only
                                                // superiors at level 2 are sent to.
                                                if (employeeSuperiorDto.Level == approval.LevelOfApproval + 1)
                                                {
                                                    send = true;
                                                }
                                            }
                                            // For expense requests this check replaces the
                                            // approval-level result. With expenseLevel 0, only
                                            // level-1 superiors receive it. A negative
                                            // expenseLevel (the default) leaves send unchanged.
                                            if (this._logic.Parameters.ParametersDto.ApprovalByLevels && this._logic.Parameters.ParametersDto.ApprovalLevelUp && idAlertsType == AppIdentifiers.idAlertsTypeExpensesRequest && expenseLevel >= 0)
                                            {
                                                if (employeeSuperiorDto.Level == expenseLevel + 1)
                                                {
                                                    send = true;
                                                }
                                                else
                                                {
                                                    send = false;
                                                }
                                            }
                                            // if not approved by levels, send to original superior and to tmp superior
                                            if (send)
                                            {
                                                // TypeOfLevel is read as a set of single-character
                                                // codes. The mapping below uses "0" for absences,
                                                // "1" for vacations, "2" for movements and "3" for
                                                // expenses.
                                                string superiorType = employeeSuperiorDto.TypeOfLevel;
                                                // This check and the continue below run only while
                                                // send is still true. A superior whose type has none
                                                // of the four codes is then skipped outright for
                                                // every alert type.
                                                if (superiorType.Contains("0") || superiorType.Contains("1") || superiorType.Contains("2") || superiorType.Contains("3"))
                                                {
                                                    // The type filter is skipped only when TypeOfLevel
                                                    // contains all four codes. Such a superior keeps
                                                    // send as it was for every alert type.
                                                    if (!superiorType.Contains("0") || !superiorType.Contains("1") || !superiorType.Contains("2") || !superiorType.Contains("3"))
                                                    {
                                                        // The type filter applies only to these approval,
                                                        // marking and expense alert types. Other alert types
                                                        // go to every superior who passed the level check.
                                                        if (idAlertsType == AppIdentifiers.idAlertsTypeApproveAbences ||
                                                            idAlertsType == AppIdentifiers.idAlertsTypeApproveMoviments ||
                                                            idAlertsType == AppIdentifiers.idAlertsTypeApproveVacations ||
                                                            idAlertsType == AppIdentifiers.idAlertsTypeMarkAbsences ||
                                                            idAlertsType == AppIdentifiers.idAlertsTypeMarkMoviments ||
                                                            idAlertsType == AppIdentifiers.idAlertsTypeMarkVacations ||
                                                            idAlertsType == AppIdentifiers.idAlertsTypeUnmarkVacations ||
                                                            idAlertsType == AppIdentifiers.idAlertsTypeExpensesRequest ||
                                                            idAlertsType == AppIdentifiers.idAlertsTypeExpensesApprovedRejected)
                                                        {
                                                            // send is reset and then restored only if the
                                                            // superior covers the request type. For example,
                                                            // TypeOfLevel "02" on a vacation approval gives code
                                                            // "1", so that superior is left out.
                                                            send = false;
                                                            string requestTypeCode = "";
                                                            if (idAlertsType == AppIdentifiers.idAlertsTypeApproveAbences || idAlertsType == AppIdentifiers.idAlertsTypeMarkAbsences)
                                                            {
                                                                requestTypeCode = "0";
                                                            }
                                                            else if (idAlertsType == AppIdentifiers.idAlertsTypeApproveVacations || idAlertsType == AppIdentifiers.idAlertsTypeMarkVacations || idAlertsType == AppIdentifiers.idAlertsTypeUnmarkVacations)
                                                            {
                                                                requestTypeCode = "1";
                                                            }
                                                            else if (idAlertsType == AppIdentifiers.idAlertsTypeApproveMoviments || idAlertsType == AppIdentifiers.idAlertsTypeMarkMoviments)
                                                            {
                                                                requestTypeCode = "2";
                                                            }
                                                            else if (idAlertsType == AppIdentifiers.idAlertsTypeExpensesApprovedRejected || idAlertsType == AppIdentifiers.idAlertsTypeExpensesRequest)
                                                            {
                                                                requestTypeCode = "3";
                                                            }
                                                            // Every alert type in the list above maps to a code,
                                                            // so this branch always decides send here.
                                                            if (requestTypeCode != "")
                                                            {
                                                                if (superiorType.Contains(requestTypeCode))
                                                                {
                                                                    send = true;
                                                                }
                                                                else
                                                                {
                                                                    send = false;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    continue;
                                                }
                                            }
                                            // A superior who passed every filter gets an email
                                            // (added to the shared list) or an SMS, or both, using
                                            // the same contact rules as for the employee.
                                            if (send)
                                            {
                                                if (alertDto.SendToSuperior)
                                                {
                                                    string eMail = superiorEmployeeDto.CompanyEmailDecrypt;
                                                    if (eMail == "" || eMail.Length < 6)
                                                    {
                                                        eMail = superiorEmployeeDto.PersonalEmailDecrypt;
                                                    }
                                                    if (eMail != "" && eMail.Length >= 6)
                                                    {
                                                        toList = toList + eMail + ";";
                                                    }
                                                }
                                                if (alertDto.SendToSuperiorSMS)
                                                {
                                                    string cellPhone = superiorEmployeeDto.CompanyMobilePhoneDecrypt;
                                                    if (cellPhone == "" || cellPhone.Length < 6)
                                                    {
                                                        cellPhone = superiorEmployeeDto.PersonalMobilePhoneDecrypt;
                                                    }
                                                    if (cellPhone != "" && cellPhone.Length >= 6)
                                                    {
                                                        // Unlike email, SMS goes to each superior on its own
                                                        // as soon as they qualify.
                                                        AddAlertsSMSToEmployee(employeeAlertWithAlertDto.EmployeeAlert.IdEmployeesAlerts, cellPhone, superiorBody, false);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // The shared superior email is queued only if at least one
                                    // address was collected.
                                    if (toList != "")
                                    {
                                        AddAlertEmailToEmployee(employeeAlertWithAlertDto.EmployeeAlert.IdEmployeesAlerts,
                                            toList,
                                            superiorSubject,
                                            superiorBody,
                                            string.Empty, false, false, alertDto.MergeEmailsIntoOne);
                                    }
                                }
                            }

                            // Extra recipients get the superior templates, not the employee ones.
                            // Unlike superiors, they are not filtered by level or type.
                            if (alertDto.SendToSpecificEmail != "" || alertDto.SendToSpecificSMS != "")
                            {
                                string superiorSubject = this.ReplaceStringTemplates(employee, alertDto.SuperiorSubjectTemplate, occurrenceDate, movimentFailure, alertLimit, hoursTotal, daysTotal, documentType, null, strApprovedDeleted, urlPath, "", listOfDates, timetrackPortalURL, string.Empty, absencesVacationsMovements, "", "", "", "", "", "", reasonName);

                                string superiorBody = this.ReplaceStringTemplates(employee, alertDto.SuperiorBodyTemplate, occurrenceDate, movimentFailure, alertLimit, hoursTotal, daysTotal, documentType, null, strApprovedDeleted, urlPath, "", listOfDates, timetrackPortalURL, string.Empty, absencesVacationsMovements, "", "", "", "", "", "", reasonName);

                                if (alertDto.SendToSpecificEmail != "")
                                {
                                    // The configured address string goes through unchanged as the
                                    // recipient list.
                                    AddAlertEmailToEmployee(employeeAlertWithAlertDto.EmployeeAlert.IdEmployeesAlerts,
                                        alertDto.SendToSpecificEmail,
                                        superiorSubject,
                                        superiorBody,
                                        string.Empty, false, false, alertDto.MergeEmailsIntoOne);
                                }
                                if (alertDto.SendToSpecificSMS != "")
                                {
                                    // The configured numbers are separated by semicolons, and
                                    // empty entries are skipped. So "a;;b;" queues two SMS
                                    // messages with the same body.
                                    string[] listOfNums = alertDto.SendToSpecificSMS.Split(';');
                                    foreach (string num in listOfNums)
                                    {
                                        if (num != "")
                                        {
                                            AddAlertsSMSToEmployee(employeeAlertWithAlertDto.EmployeeAlert.IdEmployeesAlerts, num, superiorBody, false);
                                        }

                                    }
                                }
                            }
                        }
                    }
                    //ELSE -> NÃO HÁ ALERTA!
                }
            }
            catch (Exception e)
            {
                // The exception is logged with an empty message. Messages queued before the
                // failure are not rolled back by this method.
                AppLog.Log.Error("", e);
            }
        }

        /// <summary>
        /// Receives the needed infos and returns a string with all the ALERT type TAGS replaced with their actual values
        /// </summary>
        /// <param name="employeeDto">Employee Info</param>
        /// <param name="str">ALERT type template string</param>
        /// <param name="occurrenceDate">Alert Date/Time</param>
        /// <param name="movimentFailure">Movement type</param>
        /// <param name="alertLimit">Limit</param>
        /// <param name="hoursTotal">Hours created</param>
        /// <param name="daysTotal">Days created</param>
        /// <param name="documentType">Document type</param>
        /// <param name="visitorDto">Visitor Info</param>
        /// <returns>String with the replaced tags</returns>
        public string ReplaceStringTemplates(
            EmployeeDto employeeDto,
            string str,
            DateTime occurrenceDate,
            string movimentFailure,
            string alertLimit,
            string hoursTotal,
            string daysTotal,
            string documentType,
            VisitorDto visitorDto,
            string strApprovedDeleted,
            string urlPath,
            string deviceName,
            string listOfDates,
            string timetrackPortalURL,
            string lateTotalTime = "",
            string absencesVacationsMovements = "",
            string companyEmail = "",
            string department = "",
            string number = "",
            string personalMobilePhone = "",
            string name = "",
            string personalHousePhone = "",
            string reasonName = "")
        {
            //'<%employeeName%>'          : nome do colaborador
            //'<%employeeNumber%>'        : número do colaborador
            if (employeeDto != null)
            {
                // The order of replacements does not matter because each token is distinct.
                // Matching is the ordinal, case-sensitive String.Replace, so a token spelled with
                // different case stays in the text.
                str = str.Replace("%employeeEmail%", employeeDto.CompanyEmailDecrypt);
                // The department name comes from the cached departments. An unknown department id
                // gives an empty string rather than an error.
                str = str.Replace("%employeeDepartment%", this._logic.AuxiliarTables.Departments.FirstOrDefault(x => x.IdDepartment == employeeDto.IdDepartment)?.Name ?? string.Empty);
                str = str.Replace("%employeeNumber%", employeeDto.Number.ToString());
                // The function token is always blanked, in both branches.
                str = str.Replace("%employeeFunction%", "");
                str = str.Replace("%employeeCellphone%", employeeDto.PersonalMobilePhoneDecrypt);
                str = str.Replace("%employeeName%", employeeDto.Name);
                str = str.Replace("%employeePhone%", employeeDto.PersonalHousePhoneDecrypt);
            }
            else
            {
                // With no employee DTO, the caller passes the employee values as plain strings.
                // They default to empty, so the tokens are then simply removed.
                str = str.Replace("%employeeEmail%", companyEmail);
                str = str.Replace("%employeeDepartment%", department);
                str = str.Replace("%employeeNumber%", number);
                str = str.Replace("%employeeFunction%", "");
                str = str.Replace("%employeeCellphone%", personalMobilePhone);
                str = str.Replace("%employeeName%", name);
                str = str.Replace("%employeePhone%", personalHousePhone);
            }
            // Visitor tokens are always replaced. With no visitor they become empty, so an
            // employee alert template never shows raw visitor tokens.
            if (visitorDto != null)
            {
                str = str.Replace("%visitorNumber%", visitorDto.Number.ToString());
                str = str.Replace("%visitorName%", visitorDto.Name);
                str = str.Replace("%visitorEmail%", visitorDto.EmailDecrypt);
                str = str.Replace("%visitorPhone%", visitorDto.PhoneDecrypt);
                str = str.Replace("%visitorCellphone%", visitorDto.CellphoneDecrypt);
                str = str.Replace("%visitorCard%", "");
            }
            else
            {
                str = str.Replace("%visitorNumber%", "");
                str = str.Replace("%visitorName%", "");
                str = str.Replace("%visitorEmail%", "");
                str = str.Replace("%visitorPhone%", "");
                str = str.Replace("%visitorCellphone%", "");
                str = str.Replace("%visitorCard%", "");
            }

            //'<%documentType%>'          : tipo de documento criado
            str = str.Replace("%documentType%", documentType);


            //'<%occurrenceDate%>'        : data da ocorrência do evento
            if (listOfDates != "")
            {
                // A non-empty list of dates replaces the single occurrence date. The other date
                // tokens below still use occurrenceDate.
                str = str.Replace("%occurrenceDate%", listOfDates);
            }
            else
            {
                str = str.Replace("%occurrenceDate%", occurrenceDate.ToString("yyyy-MM-dd"));
            }

            //'<%occurrenceMonth%>'       : mês por extenso da ocorrência do evento
            string month = "";
            // The month name comes from the localized resources, so it follows the current
            // resource culture. DateTime.Month is always 1 to 12, so one case always matches.
            switch (occurrenceDate.Month)
            {
                case 1:
                    month = Resx.January;
                    break;
                case 2:
                    month = Resx.February;
                    break;
                case 3:
                    month = Resx.March;
                    break;
                case 4:
                    month = Resx.April;
                    break;
                case 5:
                    month = Resx.May;
                    break;
                case 6:
                    month = Resx.June;
                    break;
                case 7:
                    month = Resx.July;
                    break;
                case 8:
                    month = Resx.August;
                    break;
                case 9:
                    month = Resx.September;
                    break;
                case 10:
                    month = Resx.October;
                    break;
                case 11:
                    month = Resx.November;
                    break;
                case 12:
                    month = Resx.December;
                    break;
            }
            // An event in March at 14:07 gives the month from Resx.March, the year as four digits
            // and the hour "14:07" (24-hour clock).
            str = str.Replace("%occurrenceMonth%", month);


            //'<%occurrenceYear%>'        : ano da ocorrência do evento
            str = str.Replace("%occurrenceYear%", occurrenceDate.Year.ToString());


            //'<%occurrenceHour%>'        : hora da ocorrência do evento
            str = str.Replace("%occurrenceHour%", occurrenceDate.ToString("HH:mm"));


            //'<%movimentFailure%>'       : sentido do movimento
            string movimentTypeStr = "";
            // movimentFailure is compared as text with the string form of each known movement type
            // id. A value that matches none of the four, including an empty string, turns the
            // token into an empty string.
            if (movimentFailure.ToString() == AppIdentifiers.idMovimentsTypeEntryWork.ToString())
            {
                movimentTypeStr = "P10 (Entrada de trabalho)";
            }
            else if (movimentFailure.ToString() == AppIdentifiers.idMovimentsTypeExitForBreak.ToString())
            {
                movimentTypeStr = "P15 (Saída para pausa)";
            }
            else if (movimentFailure.ToString() == AppIdentifiers.idMovimentsTypeEntryAfterBreak.ToString())
            {
                movimentTypeStr = "P20 (Entrada de pausa)";
            }
            else if (movimentFailure.ToString() == AppIdentifiers.idMovimentsTypeExitWork.ToString())
            {
                movimentTypeStr = "P25 (Saí\u00ADda de trabalho)";
            }
            str = str.Replace("%movimentFailure%", movimentTypeStr);


            //'<%alertLimit%>'            : tempo limite atingido
            str = str.Replace("%alertLimit%", alertLimit);


            //'<%hoursTotal%>'            : total de horas
            str = str.Replace("%hoursTotal%", hoursTotal);


            //'<%daysTotal%>'             : total em dias
            str = str.Replace("%daysTotal%", daysTotal);


            //'<%approvedDeleted%>'       : Aprovado/ Eliminado
            str = str.Replace("%approvedDeleted%", strApprovedDeleted);

            //'<%url%>'                   : Endereço do portal para redireccionamento para a área específica (urlPath)
            //Utilizado no box para colocar o caminho da rota onde se chega para aprovar/apagar/justificar o que aconteceu
            str = str.Replace("%url%", timetrackPortalURL + urlPath);


            //<%deviceName%>            : Leitor
            str = str.Replace("%deviceName%", deviceName);


            //<%lateTotalTime%>         : Indica o tempo que o utilizador chegou atrasado
            str = str.Replace("%lateTotalTime%", lateTotalTime);
            //<%absencesVacationsMovements%> : Massa
            str = str.Replace("%absencesVacationsMovements%", absencesVacationsMovements);
            // The reason name token is replaced last. Tokens not handled in this method stay in
            // the result unchanged.
            str = str.Replace("%reasonName%", reasonName);
            return str;
        }

        #endregion

        #region ABSENCES EXTENSIONS******************************************************************************************

        /// <summary>
        /// Validates an absence to create or edit and, when it spans more than one day, processes it day by day
        /// </summary>
        /// <param name="absenceDto">Absence being edited, or null for a new one</param>
        /// <param name="idEmployee">Employee ID</param>
        /// <param name="startDate">Start of the absence</param>
        /// <param name="endDate">End of the absence</param>
        /// <param name="idReason">Reason ID</param>
        /// <param name="comments">Comments</param>
        /// <param name="consecutiveDays">Count the contingent in consecutive days</param>
        /// <param name="absenceJustificationPath">Portal path of the absence justification</param>
        /// <param name="portalUrl">Portal address</param>
        /// <returns>The processed absences or the error found</returns>
        public ResultDto<List<AbsenceDto>> CheckAbsencesToAddOrEdit(
            AbsenceDto absenceDto,
            Guid idEmployee,
            DateTime startDate,
            DateTime endDate,
            Guid idReason,
            string comments,
            bool consecutiveDays,
            string absenceJustificationPath,
            string portalUrl)
        {
            // The reason and employee are looked up in the cached auxiliary tables. A missing one
            // ends the method before any query or change.
            ReasonDto reason = this._logic.AuxiliarTables.Reasons.FirstOrDefault(x => x.IdReasons == idReason);
            if (reason == null)
            {
                return new ResultDto<List<AbsenceDto>>() { Success = false, ErrorType = ErrorType.ReasonNotFound, ErrorMessage = Resx.ReasonForAbsenceNotFound };
            }
            EmployeeDto employee = this._logic.AuxiliarTables.Employees.FirstOrDefault(x => x.IdEmployees == idEmployee);
            if (employee == null)
            {
                return new ResultDto<List<AbsenceDto>>() { Success = false, ErrorType = ErrorType.EmployeeNotFound, ErrorMessage = Resx.EmployeeNotFound };
            }

            // Both conditions are needed. Day 1 09:00 to day 2 08:00 crosses midnight but lasts 23
            // hours, so it is handled as a single absence. Day 1 00:00 to day 3 12:00 is split per
            // day.
            bool moreThanOneDay = startDate.Date < endDate.Date && (endDate - startDate).TotalHours > 24;
            // A null DTO or one flagged new becomes a fresh absence built from the arguments. An
            // existing absence keeps its id and its old Reason, so the reason change can be
            // detected below.
            if (absenceDto == null || absenceDto.IsNew)
            {
                absenceDto = new AbsenceDto()
                {
                    IdEmployees = idEmployee,
                    DateOfProccess = startDate.Date,
                    StartDate = startDate,
                    EndDate = endDate,
                    Reason = idReason,
                    Comments = comments,
                    IsNew = true
                };
            }
            else if (moreThanOneDay)
            {
                // An existing absence may only be edited within one day. Spreading it over several
                // days is rejected with the employee's number and name in the message.
                return new ResultDto<List<AbsenceDto>>() { Success = false, ErrorType = ErrorType.EditAbsenceMoreThanOneDay, ErrorMessage = string.Format("{0} {1} - {2}", Resx.YouAreTryingToEditAnAbsenceToMoreThanOneDay, employee.Number, employee.Name) };
            }

            // Verificar se já existe uma ausência no período
            foreach (AbsenceWithReasonDto existingAbsence in this._logic.AbsenceRepository.GetAbsencesWithReasonListDto(new List<Guid>() { idEmployee }, startDate.Date.AddDays(-1), endDate.AddDays(1), null, 0, 0, false))
            {
                // Absences whose reason is a system fault never block, and neither does the
                // absence being edited, because its own id is excluded.
                if (!DomainLogicHelper.IsSystemFault(existingAbsence.Reason.IdReasons, true) && absenceDto.IdAbsences != existingAbsence.IdAbsences)
                {
                    // The three tests together catch any overlap with inclusive bounds: the
                    // existing start inside the new range, its end inside it, or the existing
                    // absence enclosing the new range. Touching endpoints also count as a clash.
                    if ((existingAbsence.StartDate >= startDate && existingAbsence.StartDate <= endDate) ||
                        (existingAbsence.EndDate >= startDate && existingAbsence.EndDate <= endDate) ||
                        (existingAbsence.StartDate <= startDate && existingAbsence.EndDate >= endDate))
                    {
                        return new ResultDto<List<AbsenceDto>>() { Success = false, ErrorType = ErrorType.AbsenceAlreadyExists, ErrorMessage = string.Format("{0} {1} - {2}", Resx.AlreadyThereIsAnAbsenceInThisPeriodOfTimeForTheEmployeeNumber, employee.Number, employee.Name) };
                    }
                }
            }

            // Verificar se já existem férias no período
            List<VacationDto> vacations = null;
            // Vacations block the absence only when the reason does not delete vacation days.
            // Otherwise vacations stays null and is passed on as null.
            if (!reason.DeleteVacationDay)
            {
                vacations = this._logic.VacationRepository.GetVacationListDto(new List<Guid>() { idEmployee }, startDate, endDate, 0);
                if (vacations != null && vacations.Count > 0)
                {
                    return new ResultDto<List<AbsenceDto>>() { Success = false, ErrorType = ErrorType.VacationAlreadyExists, ErrorMessage = string.Format("{0} {1} - {2}", Resx.ThereAreAlreadyHolidaysInThisTimePeriodForTheEmployeeNumber, employee.Number, employee.Name) };
                }
            }

            bool reasonChanged = false;
            // For a new absence reasonChanged stays false. For an edit it compares the stored
            // reason with the requested one.
            if (!absenceDto.IsNew && absenceDto.Reason != idReason)
            {
                reasonChanged = true;
            }
            // An empty string means the contingent allows the absence. Any other text is the error
            // message returned to the caller.
            string contingentError = CheckReasonsContingent(idEmployee.ToString(), employee.Number.ToString(), idReason.ToString(), startDate, endDate, consecutiveDays, absenceDto.IsNew, reasonChanged, absenceDto.IdAbsences.ToString());
            if (contingentError != "")
            {
                return new ResultDto<List<AbsenceDto>>() { Success = false, ErrorType = ErrorType.ReasonContingentExceeded, ErrorMessage = contingentError };
            }

            // A null result means the duration is valid. A non-null result carries its own error
            // type and message.
            DurationValidationResult durationValidation = ValidateAbsenceDuration(reason, startDate, endDate, employee);
            if (durationValidation != null)
            {
                return new ResultDto<List<AbsenceDto>>() { Success = false, ErrorType = durationValidation.ErrorType, ErrorMessage = durationValidation.ErrorMessage };
            }

            // Releasing the old reason's contingent happens only after every check has passed, so
            // a rejected edit leaves the stored contingent untouched.
            if (reasonChanged)
            {
                DeleteEmployeeContingent(absenceDto.Reason.ToString(), idEmployee.ToString(), startDate, endDate, consecutiveDays);
            }

            // Existing approvals for this absence are deleted only when the signed-in user edits
            // their own absence.
            if (!absenceDto.IsNew && this._logic.EmployeeDetails.Employee.IdEmployees == idEmployee)
            {
                this._logic.CrudService.DeleteByColumn<ApprovalDto>(absenceDto.IdAbsences, "idGeneral");
            }

            // Users with the admin approval flag get approved absences without any check. For
            // everyone else CheckApprovedOrNot decides, using their automatic-approval setting and
            // whether the absence is new.
            bool approved = true;
            if (!this._logic.EmployeeDetails.User.AdminApprovalBool)
            {
                approved = CheckApprovedOrNot("absences", absenceDto.IdAbsences, this._logic.EmployeeDetails.Employee.IdEmployees, idEmployee, this._logic.EmployeeDetails.User.AutomaticApproval, absenceDto.IsNew, true, idReason);
            }
            // When superior approval is required, only admin approvers mark the absence as
            // approved by a superior. Otherwise it always counts as approved by one.
            bool approvedBySuperior = true;
            if (this._logic.Parameters.ParametersDto.NeedApprovedBySuperior)
            {
                approvedBySuperior = this._logic.EmployeeDetails.User.AdminApprovalBool;
            }

            // A blank comment is replaced by a timestamped "created" or "edited" note that carries
            // the absence employee's name, not the signed-in user's.
            if (string.IsNullOrWhiteSpace(comments))
            {
                if (absenceDto.IsNew)
                {
                    comments = "Criada em " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " por " + employee.Name;
                }
                else
                {
                    comments = "Editada em " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " por " + employee.Name;
                }
            }

            // Schedules from two days before the start to the end of the day after the end, and
            // work summaries from one day before to one day after, are loaded once here and shared
            // by every per-day call below.
            Dictionary<DateTime, ScheduleDto> schedules = GetSchedulesDictionary(idEmployee, startDate.AddDays(-2), AppConstants.GetEndDay(endDate.AddDays(1)), false, null, null, null, null, null, null, null, null, null, null, null, false, null, null);
            List<WorkResumeAggregateDto> workResumes = this._logic.WorkResumeRepository.GetWorkResumeAggregate(new List<Guid>() { idEmployee }, startDate.AddDays(-1), endDate.AddDays(1), false, false, false, false, false, false, false);

            if (moreThanOneDay)
            {
                // Start is moved to midnight and end to the end of its day, so the loop runs once
                // per calendar day. Day 1 10:00 to day 3 12:00 gives three calls, for days 1, 2
                // and 3.
                startDate = startDate.Date;
                endDate = AppConstants.GetEndDay(endDate);
                List<AbsenceDto> processedAbsences = new List<AbsenceDto>();
                List<string> errors = new List<string>();
                for (DateTime day = startDate; day <= endDate; day = day.AddDays(1))
                {
                    // Each day is saved as a new absence with both start and end at midnight. The
                    // time window actually checked is passed separately as day and GetEndDay(day).
                    AbsenceDto dayAbsence = new AbsenceDto()
                    {
                        IdEmployees = idEmployee,
                        DateOfProccess = day.Date,
                        StartDate = day,
                        EndDate = day,
                        Reason = idReason,
                        Comments = comments,
                        IsNew = true
                    };
                    // The full normalized range is passed as the last two arguments, so each day
                    // is processed knowing the whole absence period.
                    ResultDto<List<AbsenceDto>> dayResult = ProcessSingleDayAbsence(dayAbsence, idEmployee, day, AppConstants.GetEndDay(day), idReason, comments, consecutiveDays, absenceJustificationPath, portalUrl, reason, employee, approved, approvedBySuperior, vacations, schedules, workResumes, startDate, endDate);
                    // A failed day does not stop the loop. Its message is collected, and later
                    // days are still processed.
                    if (!dayResult.Success)
                    {
                        if (!string.IsNullOrEmpty(dayResult.ErrorMessage))
                        {
                            errors.Add(dayResult.ErrorMessage);
                        }
                    }
                    else if (dayResult.Data != null && dayResult.Data.Count > 0)
                    {
                        processedAbsences.AddRange(dayResult.Data);
                    }
                }
                // Any day's error makes the whole call fail with all messages joined one per line,
                // even if other days produced absences.
                if (errors.Count > 0)
                {
                    return new ResultDto<List<AbsenceDto>>() { Success = false, ErrorType = ErrorType.GenericError, ErrorMessage = string.Join(Environment.NewLine, errors) };
                }
                if (processedAbsences.Count > 0)
                {
                    return new ResultDto<List<AbsenceDto>>() { Success = true, Data = processedAbsences };
                }
            }
            else
            {
                // The single-day path passes the original DTO and the unmodified start and end
                // times, and returns ProcessSingleDayAbsence's result as it is.
                return ProcessSingleDayAbsence(absenceDto, idEmployee, startDate, endDate, idReason, comments, consecutiveDays, absenceJustificationPath, portalUrl, reason, employee, approved, approvedBySuperior, vacations, schedules, workResumes, startDate, endDate);
            }

            // This generic error is reached only when a multi-day request produced neither errors
            // nor absences.
            return new ResultDto<List<AbsenceDto>>() { Success = false, ErrorType = ErrorType.GenericError, ErrorMessage = Resx.Error };
        }

        #endregion
    }
}
