/*
 * Exchanges employee scheduling and attendance data with a remote SOAP web service and with
 * semicolon-separated files. AddSchedule resolves an employee, makes sure they have their own
 * profile rather than the shared AppIdentifiers.idProfile, and writes a schedule id into each day
 * of that profile's month schedules across a date range. The two import methods post fixed SOAP
 * envelopes and flatten every returned item element into a string DataTable. ExportToWSAllocation
 * posts rows shaped like GetAllocationPelbevo's output (number, startDate, endDate, quantity).
 * GenerateFileAllDataToCsv writes the rows built by GetAllDataToCsv, and GetDralariaMovementsData
 * reshapes the report layer's movement table.
 */
using track.application.Dtos.Aggregates;
using track.application.Helpers;
using track.application.Interfaces;
using track.application.Models;
using track.application.Reporting;
using track.domain;
using track.domain.Constants;
using track.domain.Entities;
using track.domain.Helpers;
using track.infrastructure.logging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;

namespace track.application.Logic.ImportExport
{
    public partial class SAP
    {

        /// <summary>
        /// Returns 1 on success and a negative code otherwise: -1 employee not found, -2 profile
        /// creation or employee update failed, -3 or -5 month schedule id not parseable, -4 no
        /// schedule with scheduleCode. Days from startDate up to but excluding endDate are written,
        /// so when startDate equals endDate only the profile step runs.
        /// </summary>
        public int AddSchedule(int number, string rhNumber, DateTime startDate, DateTime endDate, string scheduleCode)
        {
            EmployeeDto employee = null;
            // Number takes precedence, and rhNumber is only consulted when number is zero or
            // negative; with neither, employee stays null and -1 is returned.
            if (number > 0)
            {
                employee = _logic.CrudService.GetByColumn<EmployeeDto>(number, "Number").FirstOrDefault();
            }
            else if (!string.IsNullOrEmpty(rhNumber))
            {
                employee = _logic.CrudService.GetByColumn<EmployeeDto>(rhNumber, "RhEmployeeNumber").FirstOrDefault();
            }

            if (employee == null) return -1;

            string idEmployee = employee.IdEmployees.ToString();
            
            // Finds the profile assignment whose DataInit..DataEnd window contains startDate,
            // inclusive at both ends; only startDate is checked, so a profile change later in the
            // range is not seen.
            EmployeeProfileDto profileEmployee = _logic.CrudService.GetByFilters<EmployeeProfileDto>(new[] {
                CrudFilter.Equal("IdEmployee", Guid.Parse(idEmployee)),
                CrudFilter.LessThanOrEqual("DataInit", startDate),
                CrudFilter.GreaterThanOrEqual("DataEnd", startDate) }).FirstOrDefault();
            
            // "-1" is a text sentinel for no covering assignment, compared as a string alongside
            // the shared default profile id below.
            string idProfile = profileEmployee != null ? profileEmployee.IdProfile.ToString() : "-1";

            // A dedicated profile is created when none covers startDate or the covering one is the
            // shared AppIdentifiers.idProfile, so the day writes below never touch the shared
            // profile's month schedules.
            if (idProfile == AppIdentifiers.idProfile.ToString() || idProfile == "-1")
            {
                AppLog.Log.Debug("Profile does not exist. Adding profile!");
                string profileName = employee.Name;
                // Names of three or more words are cut to first and last word, e.g. "A B C D"
                // becomes "A D"; one- and two-word names are kept.
                string[] split = profileName.Split(' ');
                if (split.Length > 2)
                {
                    profileName = split[0] + " " + split[split.Length - 1];
                }
                
                // The shortened name and a fixed source label are passed to AddProfileDto, and the
                // returned profile's id becomes idProfile for the rest of the method.
                idProfile = _logic.Core.AddProfileDto(profileName, "Importação Excel", "", "", true, true).IdProfile.ToString();

                // Getting back the shared default id counts as a failed creation and yields -2.
                if (idProfile != AppIdentifiers.idProfile.ToString())
                {
                    int idAction = -1;
                    // The employee is reloaded by id so its current profile can be set to the new
                    // one; idAction records whether that update happened.
                    EmployeeDto employeeEdit = _logic.CrudService.Get<EmployeeDto>(Guid.Parse(idEmployee));
                    if (employeeEdit != null)
                    {
                        employeeEdit.IdProfile = Guid.Parse(idProfile);

                        _logic.CrudService.Update(employeeEdit);

                        idAction = 1;
                    }

                    // The assignment starts at startDate and is open-ended through a far-future
                    // DataEnd, so the lookup above finds it for any later startDate. It is added
                    // even when the employee reload failed, just before -2 is returned.
                    _logic.CrudService.Add(new EmployeeProfileDto
                    {
                        IdEmployee = Guid.Parse(idEmployee),
                        IdProfile = Guid.Parse(idProfile),
                        DataInit = startDate,
                        DataEnd = new DateTime(2100, 1, 1)
                    });

                    if (idAction == -1)
                    {
                        AppLog.Log.Debug("Error changing profile");
                        return -2;
                    }
                }
                else
                {
                    AppLog.Log.Debug("Error adding profile!");
                    return -2;
                }
            }

            // One iteration per day; the month schedule is found by that day's month and year, so
            // a range crossing months creates or reuses one month schedule per month.
            while (startDate < endDate)
            {
                string idMonthSchedules;
                
                var profileMonthSchedule = _logic.CrudService.GetByFilters<ProfileMonthScheduleDto>(new[] {
                    CrudFilter.Equal("IdProfile", Guid.Parse(idProfile)),
                    CrudFilter.Equal("Month", startDate.Month),
                    CrudFilter.Equal("Year", startDate.Year) }).FirstOrDefault();
                
                // On the first day of a month with no schedule yet, an empty MonthScheduleDto is
                // added and linked to the profile for that year and month; the id is read from the
                // object after Add.
                if (profileMonthSchedule == null)
                {
                    var monthSchedule = new MonthScheduleDto();
                    _logic.CrudService.Add(monthSchedule);

                    idMonthSchedules = monthSchedule.IdMonthSchedules.ToString();
                    // The check gates creation of the profile link; failing it stops the whole
                    // range with -3.
                    if (Guid.TryParse(idMonthSchedules, out _))
                    {
                        _logic.CrudService.Add(new ProfileMonthScheduleDto
                        {
                            Year = startDate.Year,
                            Month = startDate.Month,
                            IdProfile = Guid.Parse(idProfile),
                            IdMonthSchedules = monthSchedule.IdMonthSchedules
                        });
                    }
                    else
                    {
                        return -3;
                    }
                }
                else
                {
                    idMonthSchedules = profileMonthSchedule.IdMonthSchedules.ToString();
                }

                if (Guid.TryParse(idMonthSchedules, out _))
                {
                    // The schedule is looked up by Code on every day; an unknown code returns -4
                    // after earlier days have already been saved.
                    var schedule = _logic.CrudService.GetByColumn<ScheduleDto>(scheduleCode, "Code")
                        .FirstOrDefault();
                    
                    if (schedule != null)
                    {
                        // Reloading the month schedule each day means each update starts from the
                        // stored state, including the previous days' writes.
                        var monthSchedule = _logic.CrudService.Get<MonthScheduleDto>(Guid.Parse(idMonthSchedules));
                        
                        if (monthSchedule != null)
                        {
                            // The property is chosen by day of month, e.g. day 17 gives Day17
                            // (case ignored); if no such property exists the day is skipped
                            // without error.
                            var propName = $"Day{startDate.Day}";
                            var prop = typeof(MonthScheduleDto).GetProperty(propName, 
                                System.Reflection.BindingFlags.Public | 
                                System.Reflection.BindingFlags.Instance | 
                                System.Reflection.BindingFlags.IgnoreCase);
                            
                            if (prop != null)
                            {
                                // Each day is persisted by its own Update call.
                                prop.SetValue(monthSchedule, schedule.IdSchedules);
                                _logic.CrudService.Update(monthSchedule);
                            }
                        }
                    }
                    else
                    {
                        return -4;
                    }
                }
                else
                {
                    return -5;
                }

                startDate = startDate.AddDays(1);
            }

            return 1;
        }

        /// <summary>
        /// Posts an empty ZhrWsListagemHorarios request and returns one row per item element with
        /// Schkz and Rtext. Any exception is logged and the table built so far is returned, so
        /// callers get an empty or partial table instead of an error.
        /// </summary>
        public DataTable ImportSchedulesToWS(string url, string login, string password)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("Schkz");
            dt.Columns.Add("Rtext");
            
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                // SOAP 1.2 content type, matching the 2003/05 envelope namespace in the request
                // body.
                request.ContentType = "application/soap+xml;charset=\"utf-8\"";
                request.Accept = "application/soap+xml";
                request.Method = "POST";
                
                NetworkCredential network = new NetworkCredential(login, password);
                // PreAuthenticate lets later requests to the same URI send the credentials without
                // first waiting for a challenge.
                request.PreAuthenticate = true;
                request.Credentials = network;
                
                string xml = @"
        <soap:Envelope xmlns:soap=""http://www.w3.org/2003/05/soap-envelope"" xmlns:urn=""urn:sap-com:document:sap:soap:functions:mc-style"">
           <soap:Header/>
           <soap:Body>
              <urn:ZhrWsListagemHorarios/>
           </soap:Body>
        </soap:Envelope>";
                
                XmlDocument doc = new XmlDocument();
                // Loading the envelope into an XmlDocument first means malformed text fails here,
                // before anything is sent.
                doc.LoadXml(xml);
                
                using (Stream stream = request.GetRequestStream())
                {
                    doc.Save(stream);
                }
                
                using (WebResponse response = request.GetResponse())
                using (StreamReader rd = new StreamReader(response.GetResponseStream()))
                {
                    string rs = rd.ReadToEnd();
                    // The full response body is logged at debug level before it is parsed.
                    AppLog.Log.Debug("SAP Response: " + rs);
                    
                    XmlDocument resDoc = new XmlDocument();
                    // With no resolver, external references such as DTDs in the response are not
                    // fetched while loading.
                    resDoc.XmlResolver = null;
                    resDoc.LoadXml(rs);
                    
                    // GetElementsByTagName matches every element named item at any depth, whatever
                    // wraps it.
                    var nodes = resDoc.GetElementsByTagName("item");
                    foreach(XmlNode node in nodes)
                    {
                        // A missing child element becomes an empty string, so every item still
                        // yields a row.
                        string schkz = node["Schkz"]?.InnerText ?? string.Empty;
                        string rtext = node["Rtext"]?.InnerText ?? string.Empty;
                        
                        dt.Rows.Add(schkz, rtext);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged with message and exception and not rethrown.
                AppLog.Log.Error("SAP Import Error: " + ex.Message, ex);
            }
            
            return dt;
        }

        /// <summary>
        /// Same request and parsing pattern as ImportSchedulesToWS, for ZhrWsListagemAusencias,
        /// with five string columns per item. Begda and Endda stay as the raw text returned; no
        /// date parsing is done here.
        /// </summary>
        public DataTable ImportAbsencesFromWS(string url, string login, string password)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("Moabw");
            dt.Columns.Add("Subty");
            dt.Columns.Add("Begda");
            dt.Columns.Add("Endda");
            dt.Columns.Add("Atext");

            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.ContentType = "application/soap+xml;charset=\"utf-8\"";
                request.Accept = "application/soap+xml";
                request.Method = "POST";
                
                NetworkCredential network = new NetworkCredential(login, password);
                request.PreAuthenticate = true;
                request.Credentials = network;
                
                string xml = @"
        <soap:Envelope xmlns:soap=""http://www.w3.org/2003/05/soap-envelope"" xmlns:urn=""urn:sap-com:document:sap:soap:functions:mc-style"">
           <soap:Header/>
           <soap:Body>
              <urn:ZhrWsListagemAusencias/>
           </soap:Body>
        </soap:Envelope>";
                
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xml);
                
                using (Stream stream = request.GetRequestStream())
                {
                    doc.Save(stream);
                }
                
                using (WebResponse response = request.GetResponse())
                using (StreamReader rd = new StreamReader(response.GetResponseStream()))
                {
                    string rs = rd.ReadToEnd();
                    AppLog.Log.Debug("SAP Response: " + rs);
                    
                    XmlDocument resDoc = new XmlDocument();
                    resDoc.XmlResolver = null;
                    resDoc.LoadXml(rs);
                    
                    var nodes = resDoc.GetElementsByTagName("item");
                    foreach(XmlNode node in nodes)
                    {
                        string moabw = node["Moabw"]?.InnerText ?? string.Empty;
                        string subty = node["Subty"]?.InnerText ?? string.Empty;
                        string begda = node["Begda"]?.InnerText ?? string.Empty;
                        string endda = node["Endda"]?.InnerText ?? string.Empty;
                        string atext = node["Atext"]?.InnerText ?? string.Empty;
                        
                        dt.Rows.Add(moabw, subty, begda, endda, atext);
                    }
                }
            }
            catch (Exception ex)
            {
                AppLog.Log.Error("SAP Import Error: " + ex.Message, ex);
            }
            
            return dt;
        }

        /// <summary>
        /// Sends every row of dataTable in one request as items under ItSubdesloc of
        /// ZhrWsSubDeslocacao; the table must have startDate, endDate, number and quantity columns.
        /// The response is only logged and errors are logged and swallowed, so the caller gets no
        /// result either way.
        /// </summary>
        public void ExportToWSAllocation(string url, string login, string password, DataTable dataTable)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Headers.Add("SOAP:Action");
                // This call uses the SOAP 1.1 text/xml content type and the matching 1.1 envelope
                // namespace, unlike the two imports.
                request.ContentType = "text/xml;charset=\"utf-8\"";
                request.Accept = "text/xml";
                request.Method = "POST";
                
                NetworkCredential network = new NetworkCredential(login, password);
                request.PreAuthenticate = true;
                request.Credentials = network;
                
                string xml = "";
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    // Row dates are converted to DateTime and written back as yyyy-MM-dd in the
                    // item markup.
                    DateTime startDate = Convert.ToDateTime(dataTable.Rows[i]["startDate"]);
                    DateTime endDate = Convert.ToDateTime(dataTable.Rows[i]["endDate"]);
                    string pernr = dataTable.Rows[i]["number"].ToString();
                    // Every item carries the same fixed Lgart value.
                    string lgart = "1040";
                    string anzhl = dataTable.Rows[i]["quantity"].ToString();
                    
                    // Row values are placed into the markup as text; an empty table yields an
                    // ItSubdesloc element with no items.
                    xml += $@"
                <item>
                   <Pernr>{pernr}</Pernr>
                   <Begda>{startDate:yyyy-MM-dd}</Begda>
                   <Endda>{endDate:yyyy-MM-dd}</Endda>
                   <Lgart>{lgart}</Lgart>
                   <Anzhl>{anzhl}</Anzhl>
                </item>";
                }
                
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(@"
        <soapenv:Envelope xmlns:soapenv=""http://schemas.xmlsoap.org/soap/envelope/"" xmlns:urn=""urn:sap-com:document:sap:soap:functions:mc-style"">
           <soapenv:Header/>
           <soapenv:Body>
              <urn:ZhrWsSubDeslocacao>
                 <ItSubdesloc>
                    " + xml + @"
                 </ItSubdesloc>
              </urn:ZhrWsSubDeslocacao>
           </soapenv:Body>
        </soapenv:Envelope>");
                
                // The complete request is logged before it is sent.
                AppLog.Log.Debug("SAP Pelbevo request: " + doc.InnerXml);
                
                using (Stream stream = request.GetRequestStream())
                {
                    doc.Save(stream);
                }
                
                using (WebResponse response = request.GetResponse())
                using (StreamReader rd = new StreamReader(response.GetResponseStream()))
                {
                    string rs = rd.ReadToEnd();
                    Console.WriteLine(rs);
                    AppLog.Log.Debug("SAP Pelbevo response: " + rs);
                }
            }
            catch (Exception ex)
            {
                AppLog.Log.Error("SAP Pelbevo error: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Finds runs of movement days on which no movement was at a device affected to one of the
        /// employee's own cost centers, and returns runs of at least 15 counted days that begin on
        /// or after startDate. Movements are read from one month before startDate, so a run already
        /// under way at startDate keeps its earlier start and is then left out by that check. An
        /// unknown employee or an empty cost-center list gives an empty table.
        /// </summary>
        public DataTable GetAllocationPelbevo(string idEmployees, DateTime startDate, DateTime endDate)
        {
            var dtData = new DataTable();
            dtData.Columns.Add("number", typeof(string));
            dtData.Columns.Add("name", typeof(string));
            dtData.Columns.Add("startDate", typeof(string));
            dtData.Columns.Add("endDate", typeof(string));
            dtData.Columns.Add("quantity", typeof(string));

            var employee = _logic.AuxiliarTables.Employees.FirstOrDefault(x => x.IdEmployees == Guid.Parse(idEmployees));
            if (employee != null)
            {
                // A non-blank RhEmployeeNumber is preferred; a blank one falls back to Number.
                string number = employee.RhEmployeeNumber.Trim();
                if (number == string.Empty) number = employee.Number.ToString();
                
                bool isFixedCostCenter = employee.FixedCostCenter;
                var listCostCenters = new List<string>();
                
                // A fixed cost center employee is compared only against IdCostCenter; otherwise
                // every cost center in the employee's cost-center list counts as their own.
                if (isFixedCostCenter)
                {
                    listCostCenters.Add(employee.IdCostCenter.ToString());
                }
                else
                {
                    var employeeCostCenters = _logic.EmployeeRepository.GetEmployeeCostCenterListDto(new List<Guid> { Guid.Parse(idEmployees) });
                    if (employeeCostCenters != null && employeeCostCenters.Count > 0)
                    {
                        foreach (var epcc in employeeCostCenters)
                        {
                            listCostCenters.Add(epcc.IdCostCenter.ToString());
                        }
                    }
                }

                // Without any cost center every day would count, so nothing is computed and the
                // table stays empty.
                if (listCostCenters.Count > 0)
                {
                    DateTime dtMon = startDate.AddMonths(-1);
                    var listMovements = _logic.MovementRepository.GetAggregateList(new MovementAggregateFilter
                    {
                        EmployeeIds = new List<Guid> { Guid.Parse(idEmployees) },
                        StartDate = dtMon,
                        EndDate = AppConstants.GetEndDay(endDate)
                    });

                    if (listMovements != null && listMovements.Count > 0)
                    {
                        // Movements are grouped by calendar day in date order; only days with at
                        // least one movement appear, so a day without movements neither adds to
                        // nor breaks a run.
                        var listMovesOrdered = listMovements.Where(m => m.Movement != null)
                            .GroupBy(m => m.Movement.Date.Date)
                            .OrderBy(g => g.Key)
                            .ToList();

                        int numPelbevo = 0;
                        DateTime? pelbevoPrev = null;

                        foreach (var grouping in listMovesOrdered)
                        {
                            var date = grouping.Key;

                            // A day counts when each of its movements has no device or one whose
                            // IdCostCenterAffectation is not in listCostCenters; a single movement
                            // at an own cost center makes it a breaking day. Ids are compared as
                            // strings.
                            if (grouping.All(m => m.Device == null || !listCostCenters.Contains(m.Device.IdCostCenterAffectation.ToString())))
                            {
                                // pelbevoPrev holds the first day of the current run.
                                if (numPelbevo == 0)
                                {
                                    pelbevoPrev = date;
                                }
                                numPelbevo++;
                            }
                            else
                            {
                                // A breaking day closes the run, which is emitted if it has 15 or
                                // more counted days and began on or after startDate, ending the
                                // day before the breaking day. E.g. a run from day 1 with 16
                                // counted days broken on day 20 gives start day 1, end day 19,
                                // quantity 16, because days without movements add no count.
                                if (numPelbevo >= 15 && pelbevoPrev.Value >= startDate.Date)
                                {
                                    dtData.Rows.Add(number, employee.Name,
                                        pelbevoPrev.HasValue ? pelbevoPrev.Value.ToString("yyyy-MM-dd") : null,
                                        date.AddDays(-1).ToString("yyyy-MM-dd"), numPelbevo.ToString());
                                }

                                // Counters reset whether or not the run was emitted.
                                numPelbevo = 0;
                                pelbevoPrev = null;
                            }
                        }

                        // A run still open after the last grouped day is closed at the last
                        // movement day, not at endDate.
                        if (numPelbevo >= 15 && pelbevoPrev.Value >= startDate.Date)
                        {
                            var lastDate = listMovesOrdered.Last().Key;
                            dtData.Rows.Add(number, employee.Name,
                                pelbevoPrev.HasValue ? pelbevoPrev.Value.ToString("yyyy-MM-dd") : null,
                                lastDate.ToString("yyyy-MM-dd"), numPelbevo.ToString());
                        }
                    }
                }
            }

            return dtData;
        }

        /// <summary>
        /// Builds export rows for one employee: option 0 gives absences, vacations and extra hours,
        /// 2 only absences, 3 only vacations, 1 only extra hours, and any other value leaves the
        /// table empty. Rows follow that section order and are not sorted by date. The timespan
        /// column only carries running totals for absence grouping.
        /// </summary>
        public DataTable GetAllDataToCsv(string idEmployee, DateTime startDate, DateTime endDate, int option = 0)
        {
            var dtData = new DataTable();
            dtData.Columns.Add("rhEmployeeNumber", typeof(string));
            dtData.Columns.Add("emplName", typeof(string));
            dtData.Columns.Add("codereason", typeof(string));
            dtData.Columns.Add("reasonName", typeof(string));
            dtData.Columns.Add("date", typeof(string));
            dtData.Columns.Add("quantity", typeof(string));
            dtData.Columns.Add("timespan", typeof(TimeSpan));

            // An unknown employee returns the empty table with its columns.
            Guid id = Guid.Parse(idEmployee);
            var listEmployees = new List<Guid> { id };
            var employee = _logic.AuxiliarTables.Employees.FirstOrDefault(e => e.IdEmployees == id);
            
            if (employee == null)
            {
                return dtData;
            }

            // Option 0 or 2: Absences
            if (option == 0 || option == 2)
            {
                var resultsAbsences = _logic.AbsenceRepository.GetAbsencesWithReasonListDto(listEmployees, startDate, endDate, null, 0, 1, true);
                if (resultsAbsences != null)
                {
                    // The Rows.Count check keeps the first absence from merging; after that
                    // previousDate holds the previous absence's StartDate.
                    var previousDate = DateTime.Now;
                    foreach (var absence in resultsAbsences)
                    {
                        string number = employee.RhEmployeeNumber.Trim();
                        if (number == string.Empty) number = employee.Number.ToString();
                        
                        var absenceDate = absence.StartDate;
                        var ts = new TimeSpan(absence.Hours, absence.Minutes, 0);

                        // Reasons exported in days are turned into a day fraction carried in the
                        // hour field: more than 4 hours or zero becomes 1.00, anything else 0.50
                        // (30 minutes). E.g. 3h15 gives 0.50 and 8h gives 1.00.
                        if (absence.Reason.ExportedInDays)
                        {
                            if (ts.TotalHours > 4 || ts.TotalHours == 0)
                                ts = new TimeSpan(1, 0, 0);
                            else
                                ts = new TimeSpan(0, 30, 0);
                        }

                        bool isAdd = true;
                        // A grouped reason merges into the last row when its code matches and the
                        // previous absence started the day before; the total grows in the timespan
                        // column and quantity is rewritten from it. E.g. three consecutive one-day
                        // absences become one row dated on the first day with quantity 3.00.
                        if (absence.Reason.GroupOnExport && dtData.Rows.Count > 0)
                        {
                            var lastRow = dtData.Rows[dtData.Rows.Count - 1];
                            string codereason = lastRow["codereason"].ToString();
                            
                            if (absence.Reason.Code == codereason && previousDate.Date == absenceDate.AddDays(-1).Date)
                            {
                                ts = ((TimeSpan)lastRow["timespan"]).Add(ts);
                                // The {0:0.00} format uses the current culture's decimal
                                // separator.
                                lastRow["quantity"] = string.Format("{0:0.00}", ts.TotalHours);
                                lastRow["timespan"] = ts;
                                isAdd = false;
                            }
                        }

                        if (isAdd)
                        {
                            dtData.Rows.Add(
                                number, 
                                employee.Name, 
                                absence.Reason.Code, 
                                absence.Reason.Name,
                                absenceDate.ToString("yyyyMMdd"), 
                                string.Format("{0:0.00}", ts.TotalHours), 
                                ts);
                        }
                        
                        // previousDate advances on every absence, merged or not, so a chain of
                        // consecutive days keeps merging.
                        previousDate = absenceDate;
                    }
                }
            }

            // Option 0 or 3: Vacations
            if (option == 0 || option == 3)
            {
                var vacations = _logic.VacationRepository.GetVacationListDto(listEmployees, startDate, endDate, 1);
                if (vacations != null)
                {
                    foreach (var vacation in vacations)
                    {
                        string number = employee.RhEmployeeNumber.Trim();
                        if (number == string.Empty) number = employee.Number.ToString();
                        
                        // One row per vacation with the configured VacationsCode, dated on its
                        // start day, with NumberDays as quantity and a zero timespan.
                        double qtdDias = vacation.NumberDays;
                        
                        dtData.Rows.Add(
                            number, 
                            employee.Name, 
                            _logic.Parameters.ParametersDto.VacationsCode, 
                            "Férias",
                            vacation.StartDate.ToString("yyyyMMdd"), 
                            qtdDias.ToString(),
                            TimeSpan.Zero);
                    }
                }
            }

            // Option 0 or 1: Extra Hours
            if (option == 0 || option == 1)
            {
                // Work resumes are loaded once for the period and searched per extra hour, to
                // check approval on that extra hour's processing day.
                var allWorkResumes = _logic.WorkResumeRepository.GetWorkResumeAggregate(
                    listEmployees, startDate, endDate, false, false, false, false, false, false, false);

                // Extra hours are filtered on Date, but matched to work resumes and exported by
                // DateOfProccess.
                var listExtraHours = _logic.CrudService.GetByFilters<ExtraHourDto>(
                    new[] {
                        CrudFilter.In("IdEmployees", listEmployees),
                        CrudFilter.Between("Date", startDate, endDate) },
                    new[] { CrudOrderBy.Ascending("Date") });

                if (listExtraHours != null && listExtraHours.Count > 0)
                {
                    foreach (var extraHour in listExtraHours)
                    {
                        var workResume = allWorkResumes.FirstOrDefault(wr => 
                            wr.Employee.IdEmployees == id && 
                            wr.WorkResume.Date.Date == extraHour.DateOfProccess.Date);

                        // An extra hour is skipped unless its type is one that ignores approval,
                        // or a work resume for its processing day exists with ExtraHoursAproved
                        // set.
                        if (!DomainLogicHelper.IsTypeExtraHoursToIgnoreApproved(extraHour.IdTypeExtraHours) && 
                            (workResume == null || !workResume.WorkResume.ExtraHoursAproved))
                        {
                            continue;
                        }

                        string emplName = employee.Name;
                        string number = employee.RhEmployeeNumber.Trim();
                        if (number == string.Empty) number = employee.Number.ToString();

                        // An unknown type gives an empty code and description instead of skipping
                        // the row.
                        var typeExtraHour = _logic.AuxiliarTables.TypeExtraHours.FirstOrDefault(x => 
                            x.IdTypeExtraHours == extraHour.IdTypeExtraHours);
                        
                        string code = typeExtraHour?.Code ?? string.Empty;
                        string description = typeExtraHour?.Description ?? string.Empty;

                        dtData.Rows.Add(
                            number, 
                            emplName, 
                            code, 
                            description,
                            extraHour.DateOfProccess.ToString("yyyyMMdd"), 
                            extraHour.Quantity.ToString(),
                            TimeSpan.Zero);
                    }
                }
            }

            return dtData;
        }

        /// <summary>
        /// Writes dtData as a semicolon-separated UTF-8 file with a byte order mark, replacing any
        /// existing fileName. DocEntry is a 1-based running index, U_DescrMod, U_Percent and
        /// U_Valor are written empty, and only rhEmployeeNumber, codereason, date and quantity are
        /// read from each row.
        /// </summary>
        public void GenerateFileAllDataToCsv(string fileName, DataTable dtData)
        {
            using (var streamWriter = new StreamWriter(fileName, false, Encoding.UTF8))
            {
                streamWriter.WriteLine("DocEntry;U_CodFunc;U_CodMod;U_DescrMod;U_DataRef;U_Qtd;U_Percent;U_Valor");
                int idx = 1;

                foreach (System.Data.DataRow row in dtData.Rows)
                {
                    string line = string.Join(";", new string[] 
                    { 
                        idx.ToString(), 
                        row["rhEmployeeNumber"].ToString(),
                        row["codereason"].ToString(), 
                        "", 
                        row["date"].ToString(), 
                        row["quantity"].ToString(),
                        "", 
                        "" 
                    });

                    streamWriter.WriteLine(line);
                    idx++;
                }
            }
        }

        /// <summary>
        /// Runs the general report query for one employee, keeps the movement rows flagged as
        /// existing, and maps each to the first two entry/exit pairs and a single state;
        /// accessPlace is always empty.
        /// </summary>
        public System.Data.DataTable GetDralariaMovementsData(string idEmployee, System.DateTime startDate, System.DateTime endDate)
        {
            var dtData = new System.Data.DataTable();
            dtData.Columns.Add("number", typeof(string));
            dtData.Columns.Add("name", typeof(string));
            dtData.Columns.Add("date", typeof(DateTime));
            dtData.Columns.Add("mov1", typeof(string));
            dtData.Columns.Add("mov2", typeof(string));
            dtData.Columns.Add("mov3", typeof(string));
            dtData.Columns.Add("mov4", typeof(string));
            dtData.Columns.Add("state", typeof(string));
            dtData.Columns.Add("absence", typeof(string));
            dtData.Columns.Add("accessPlace", typeof(string));

            // ConsultData takes the employee list as an ArrayList of Guids.
            var listEmployees = new System.Collections.ArrayList() { System.Guid.Parse(idEmployee) };

            System.Data.DataTable dtMovements = new System.Data.DataTable();
            System.Data.DataTable dtWorks = new System.Data.DataTable();
            System.Data.DataTable dtAccruals = new System.Data.DataTable();
            System.Data.DataTable dtOccurrences = new System.Data.DataTable();
            System.Data.DataTable dtAllocation = new System.Data.DataTable();
            System.Data.DataTable dtAbsences = new System.Data.DataTable();
            System.Data.DataTable dtWorkJourney = new System.Data.DataTable();
            System.Data.DataTable dtScale = new System.Data.DataTable();
            System.Data.DataTable dtExtraHoursType = new System.Data.DataTable();
            System.Data.DataTable dtProduction = new System.Data.DataTable();
            System.Data.DataTable dtCompensation = new System.Data.DataTable();

            // Every table is passed by ref, but only dtMovements is read afterwards.
            Reporting.logicReportGeneral.ConsultData(
                _logic,
                listEmployees,
                startDate,
                endDate,
                _logic.Parameters.ParametersDto.ShowAbsencesColor,
                false,
                false,
                true,
                false,
                false,
                ref dtMovements,
                ref dtWorks,
                ref dtAccruals,
                ref dtOccurrences,
                ref dtAllocation,
                ref dtAbsences,
                ref dtWorkJourney,
                ref dtScale,
                ref dtExtraHoursType,
                ref dtProduction,
                ref dtCompensation,
                false,
                false,
                false,
                false,
                false,
                false,
                false,
                false);

            // Utilizar dtMovements
            foreach (System.Data.DataRow row in dtMovements.Rows)
            {
                // Only rows whose exists value converts to true are exported; true is passed as
                // the fallback value.
                if (track.domain.Helpers.Conversions.GetBool(row["exists"], true))
                {
                    string number = row["rhEmployeeNumber"].ToString().Trim();
                    // A blank rhEmployeeNumber falls back to number, as in the other exports.
                    if (string.IsNullOrEmpty(number)) number = row["number"].ToString();
                    string name = row["name"].ToString();
                    System.DateTime dt = System.Convert.ToDateTime(row["date"]);
                    string mov1 = row["movEntry1"].ToString();
                    string mov2 = row["movExit1"].ToString();
                    string mov3 = row["movEntry2"].ToString();
                    string mov4 = row["movExit2"].ToString();

                    // State precedence is lateness, then absences, then vacations, else presence;
                    // late values of empty or 00:00 mean not late, and "S" is the yes flag for
                    // both has-columns. E.g. a late day that also has an absence reports Atraso.
                    string state;
                    if (row["late"].ToString() != "00:00" && row["late"].ToString() != "")
                        state = "Atraso";
                    else if (row["hasAbsences"].ToString() == "S")
                        state = "Ausência";
                    else if (row["hasVacations"].ToString() == "S")
                        state = "Férias";
                    else
                        state = "Presença";

                    string absence = row["absenceInfo"].ToString();
                    string accessPlace = string.Empty;

                    dtData.Rows.Add(number, name, dt, mov1, mov2, mov3, mov4, state, absence, accessPlace);
                }
            }

            return dtData;
        }
    }
}
