/*
 * Turns one employee's absences, vacations, extra hours and cost-center days into flat records and
 * sends them to SOAP services, with one fixed-width file writer for extra hours. Each get method
 * finds the employee in _logic.AuxiliarTables and reads its data through _logic repositories or
 * CrudService. It returns records whose fields are already formatted strings. The matching
 * ExportToWS method takes those records as input, wraps each in an item element, posts the
 * envelope with the given credentials and logs the reply. Every export catches and logs all
 * exceptions, so a failed send never reaches the caller.
 */
using track.domain.Entities;
using track.domain.Helpers;
using track.application.ViewModels.SapViewModel;
using track.application.Interfaces;
using track.application.Models;
using System;
using System.Collections.Generic;
using System.Data;
using track.infrastructure.logging;
using System.Linq;
using System.Net;
using System.Text;
using track.application.Dtos.Aggregates;
using System.Xml;
using System.IO;

namespace track.application.Logic.ImportExport
{
    public partial class SAP
    {



        /// <summary>
        /// Writes one line per SapExtraHour, each field left-padded with spaces to a fixed width
        /// and followed by "|": number 8, date 8, date 8, code 4, quantity 9, time 4, time 4, then
        /// one trailing space. Values already at or over their width are written as they are, so a
        /// longer value widens that line.
        /// </summary>
        public void generateFileExtraHoursAO(string fileName, List<SapExtraHour> data)
        {            
            // File.CreateText overwrites any existing file, and the writer is closed only after
            // the loop, so the file stays open while every line is built.
            StreamWriter file = File.CreateText(fileName);

            foreach (var extraHours in data)
            {
                // When Date does not parse, the current moment is used instead, so that line
                // carries today's date and the current hour and minute.
                DateTime dateAdmissao = DateTime.Now;
                if (DateTime.TryParse(extraHours.Date, out DateTime admissaoParsed))
                {
                    dateAdmissao = admissaoParsed;
                }

                var line = "";
                var value = extraHours.RhEmployeeNumber;
                // Example: an employee number "1234" becomes "    1234", four spaces then the
                // digits, before the separator.
                while (value.Length < 8) { value = " " + value; }
                line += value + "|";

                // The same parsed date fills both date columns; "ddMMyyyy" always gives eight
                // characters, so this padding never adds anything.
                value = dateAdmissao.ToString("ddMMyyyy"); 
                while (value.Length < 8) { value = " " + value; }
                line += value + "|";

                value = dateAdmissao.ToString("ddMMyyyy");
                while (value.Length < 8) { value = " " + value; }
                line += value + "|";

                value = extraHours.Code;
                while (value.Length < 4) { value = " " + value; }
                line += value + "|";

                // Quantity is written as the given string, with no number formatting, padded to
                // nine characters.
                value = extraHours.Quantity;
                while (value.Length < 9) { value = " " + value; }
                line += value + "|";


                // Both time columns take the hour and minute of the parsed date; a date string
                // with no time part gives "0000".
                value = dateAdmissao.ToString("HHmm");
                while (value.Length < 4) { value = " " + value; }
                line += value + "|";
                
                value = dateAdmissao.ToString("HHmm");
                while (value.Length < 4) { value = " " + value; }
                line += value + "|";



                // Closes the line with a single space and no trailing separator.
                value = " ";
                while (value.Length <1) { value = " " + value; }
                line += value;

                file.WriteLine(line);
            }
            
            // Closing flushes the buffered lines to disk; without it the last lines could be lost.
            if (file != null) file.Close();            
        }


        /// <summary>
        /// Builds the absence records for one employee over a date range. Non-grouped absences come
        /// first, one record each, then one record per grouped reason, then at most one vacation
        /// record. Returns an empty list when the employee is not in the cached employee table;
        /// Guid.Parse throws on an id that is not a valid GUID.
        /// </summary>
        public List<SapAbsencePelbevo> getAbsencesAOPelbevo(string idEmployee, DateTime startDate, DateTime endDate)
        {
            List<SapAbsencePelbevo> dataList = new List<SapAbsencePelbevo>();

            Guid idEmployeeGuid = Guid.Parse(idEmployee);

            List<Guid> idEmployeeList = new List<Guid>() { idEmployeeGuid };

            // Looks the employee up in the in-memory auxiliary table rather than through a
            // repository call.
            EmployeeDto employee = _logic.AuxiliarTables.Employees.FirstOrDefault(e => e.IdEmployees == idEmployeeGuid);

            if (employee == null)
            {
                return dataList;
            }
            // The result may be null; the check below then skips straight to vacations.
            List<AbsenceWithReasonDto> absences = _logic.AbsenceRepository.GetAbsencesWithReasonListDto(idEmployeeList, startDate, endDate, null, 0, 1, true);

            if (absences != null)
            {
                // Keyed by reason id; holds the first absence's identity fields and start, the
                // latest absence's end, and the running total of time.
                Dictionary<Guid, Tuple<string, string, string, DateTime, DateTime, TimeSpan>> groupBuffer = new Dictionary<Guid, Tuple<string, string, string, DateTime, DateTime, TimeSpan>>(); // [idReasons, [rhEmployeeNumber, employeeName, reasonCode, startDate, endDate, time]]

                foreach (AbsenceWithReasonDto absence in absences)
                {
                    DateTime auxStartDate = absence.StartDate;
                    DateTime auxEndDate = absence.EndDate;
                    // Only hours and minutes count; seconds are not part of the span.
                    TimeSpan auxTime = new TimeSpan(absence.Hours, absence.Minutes, 0);

                    // Falls back to the plain employee number when the RH number is blank after
                    // trimming.
                    string rhEmployeeNumber = employee.RhEmployeeNumber.Trim();
                    if (rhEmployeeNumber == String.Empty) rhEmployeeNumber = employee.Number.ToString();

                    // Reasons flagged GroupOnExport collapse into one record per reason for the
                    // whole range instead of one per absence.
                    if (absence.Reason.GroupOnExport)
                    {
                        if (groupBuffer.ContainsKey(absence.Reason.IdReasons))
                        {
                            // Keeps the first start, replaces the end with this absence's end and
                            // adds its time, so the span runs from the first to the last absence
                            // in the order the repository returned them. Example: 2h then 1h30 for
                            // the same reason give 3.5 hours, written "3.50".
                            groupBuffer[absence.Reason.IdReasons] = new Tuple<string, string, string, DateTime, DateTime, TimeSpan>(
                                groupBuffer[absence.Reason.IdReasons].Item1, 
                                groupBuffer[absence.Reason.IdReasons].Item2, 
                                groupBuffer[absence.Reason.IdReasons].Item3, 
                                groupBuffer[absence.Reason.IdReasons].Item4,                                 
                                auxEndDate,
                                groupBuffer[absence.Reason.IdReasons].Item6.Add(auxTime));

                        } else
                        {
                            groupBuffer.Add(
                                absence.Reason.IdReasons, 
                                new Tuple<string, string, string, DateTime, DateTime, TimeSpan>(
                                    rhEmployeeNumber, 
                                    employee.Name, 
                                    absence.Reason.Code, 
                                    auxStartDate, 
                                    auxEndDate, 
                                    auxTime));

                        }
                    } else
                    {
                        // Formatting uses the current culture, so Quantity can hold a decimal
                        // comma; the export methods turn it into a dot.
                        dataList.Add(new SapAbsencePelbevo
                        {
                            RhEmployeeNumber = rhEmployeeNumber,
                            EmployeeName = employee.Name,
                            ReasonCode = absence.Reason.Code,
                            StartDate = auxStartDate.ToString("yyyy-MM-dd"),
                            EndDate = auxEndDate.ToString("yyyy-MM-dd"),
                            Quantity = string.Format("{0:0.00}", auxTime.TotalHours),
                            StartTime = auxStartDate.ToString("HH:mm:ss"),
                            EndTime = auxEndDate.ToString("HH:mm:ss")
                        });
                    }
                }

                if (groupBuffer.Count > 0)
                {
                    foreach (var buffer in groupBuffer)
                    {
                        // Grouped records carry no real times, so both times are written as
                        // midnight.
                        dataList.Add(new SapAbsencePelbevo
                        {
                            RhEmployeeNumber = buffer.Value.Item1,
                            EmployeeName = buffer.Value.Item2,
                            ReasonCode = buffer.Value.Item3,
                            StartDate = buffer.Value.Item4.ToString("yyyy-MM-dd"),
                            EndDate = buffer.Value.Item5.ToString("yyyy-MM-dd"),
                            Quantity = string.Format("{0:0.00}", buffer.Value.Item6.TotalHours),
                            StartTime = "00:00:00",
                            EndTime = "00:00:00"
                        });
                    }
                }
            }

            // Vacations are read for the same employee and range; a null or empty result adds no
            // vacation record.
            List<VacationDto> vacation = _logic.VacationRepository.GetVacationListDto(idEmployeeList, startDate, endDate, 1);

            // All vacation entries in range become a single record from the first entry's start to
            // the last entry's end, so the span depends on the order the repository returns them.
            if (vacation != null && vacation.Any())
            {
                DateTime first = vacation.First().StartDate;
                DateTime last = vacation.Last().EndDate;

                string rhEmployeeNumber = employee.RhEmployeeNumber.Trim();
                if (rhEmployeeNumber == String.Empty) rhEmployeeNumber = employee.Number.ToString();

                // Quantity is the count of vacation entries, not hours: three entries give "3.00";
                // the reason code comes from the VacationsCode parameter.
                dataList.Add(new SapAbsencePelbevo
                {
                    RhEmployeeNumber = rhEmployeeNumber,
                    EmployeeName = employee.Name,
                    ReasonCode = _logic.Parameters.ParametersDto.VacationsCode,
                    StartDate = first.ToString("yyyy-MM-dd"),
                    EndDate = last.ToString("yyyy-MM-dd"),
                    Quantity = string.Format("{0:0.00}", vacation.Count),
                    StartTime = first.ToString("HH:mm:ss"),
                    EndTime = last.ToString("HH:mm:ss")
                });
            }

            return dataList;
        }

        /// <summary>
        /// Posts absence records to the given url as one SOAP envelope, each record as an item
        /// under ItFaltas. Nothing is returned; success and failure only show in the log and on the
        /// console.
        /// </summary>
        public void ExportToWS(string url, string login, string password, List<SapAbsencePelbevo> dataList)
        {            
            try
            {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
                // WebHeaderCollection.Add with a single string splits it at the colon, so this
                // adds a header named SOAP with the value Action.
                req.Headers.Add("SOAP:Action");
                req.ContentType = "text/xml;charset=\"utf-8\"";
                req.Accept = "text/xml";
                req.Method = "POST";

                var auth = new NetworkCredential(login, password);
                req.PreAuthenticate = true;
                req.Credentials = auth;



                // Values are concatenated into the markup as they are; LoadXml below parses the
                // result, so a value holding characters such as & or < makes it throw, the catch
                // logs it and nothing is sent.
                StringBuilder abscencePelbevo = new StringBuilder();
                foreach (SapAbsencePelbevo absencePelbevo in dataList)
                {
                    // Each record becomes one item; any comma in Quantity is turned into a dot so
                    // the number reads the same whatever the current culture.
                    abscencePelbevo.Append(
                        @"
                            <item>
                               <Pernr>" + absencePelbevo.RhEmployeeNumber + @"</Pernr>
                               <Subty>" + absencePelbevo.ReasonCode + @"</Subty>
                               <Beguz>" + absencePelbevo.StartTime + @"</Beguz>
                               <Enduz>" + absencePelbevo.EndTime + @"</Enduz>
                               <Stdaz>" + absencePelbevo.Quantity.Replace(',', '.') + @"</Stdaz>
                               <Begda>" + absencePelbevo.StartDate + @"</Begda>
                               <Endda>" + absencePelbevo.EndDate + @"</Endda>
                            </item>");
                }

                XmlDocument soapEnvelopeXml = new XmlDocument();
                // Parsing the text into an XmlDocument makes sure it is well-formed before
                // anything is sent; with an empty list ItFaltas holds only whitespace and
                // comments.
                soapEnvelopeXml.LoadXml(
                    String.Format(@"
                <soapenv:Envelope xmlns:soapenv=""http://schemas.xmlsoap.org/soap/envelope/"" xmlns:urn=""urn:sap-com:document:sap:soap:functions:mc-style"">
                   <soapenv:Header/>
                   <soapenv:Body>
                      <urn:ZhrWsFaltas>
                         <!--Optional:-->
                         <ItFaltas>
                            <!--Zero or more repetitions: -->
                            {0}
                         </ItFaltas>
                      </urn:ZhrWsFaltas>
                   </soapenv:Body>
                </soapenv:Envelope> ", abscencePelbevo));

                // Logs the whole request, every record included, at debug level.
                AppLog.Log.Debug("SAP Pelbevo request: " + soapEnvelopeXml.InnerXml);

                // The body must be written before GetResponse, which sends the request and waits
                // for the reply.
                using (Stream stream = req.GetRequestStream())
                {
                    soapEnvelopeXml.Save(stream);
                }

                // GetResponse throws on an HTTP error status, which lands in the catch below.
                using (WebResponse response = req.GetResponse())
                {
                    using (StreamReader rd = new StreamReader(response.GetResponseStream()))
                    {
                        string soapResult = rd.ReadToEnd();
                        Console.WriteLine(soapResult);

                        AppLog.Log.Debug("SAP Pelbevo response: " + soapResult);
                    }
                }


            }
            catch (Exception e)
            {
                // Every exception, whether from building, sending or reading, is logged here and
                // not rethrown.
                AppLog.Log.Error("SAP Pelbevo error: " + e.Message, e);
            }
        }



        /// <summary>
        /// Builds the extra-hour records for one employee over a date range, giving each a start
        /// and end time worked out from that day's clock marks. Returns an empty list when the
        /// employee is not in the cached table.
        /// </summary>
        public List<SapExtraHourPelbevo> getExtraHoursAOPelbevo(string idEmployee, DateTime startDate, DateTime endDate)
        {
            List<SapExtraHourPelbevo> dataList = new List<SapExtraHourPelbevo>();

            Guid idEmployeeGuid = Guid.Parse(idEmployee);

            List<Guid> idEmployeeList = new List<Guid>() { idEmployeeGuid };

            EmployeeDto employee = _logic.AuxiliarTables.Employees.FirstOrDefault(e => e.IdEmployees == idEmployeeGuid);

            if (employee == null)
            {
                return dataList;
            }

            // Per processing day, holds the start time of the last record placed on it, so further
            // extra hours that day are stacked backwards from there.
            Dictionary<DateTime, DateTime> dightBuffer = new Dictionary<DateTime, DateTime>();

            // Work resumes for the whole range are loaded once and searched per extra hour below.
            List<WorkResumeAggregateDto> workResumeAggregate = _logic.WorkResumeRepository.GetWorkResumeAggregate(idEmployeeList, startDate, endDate, false, false, false, false, false, false, false);

            // Sorted by Date ascending, which fixes the order in which extra hours on one day are
            // stacked.
            List<ExtraHourDto> extraHours = _logic.CrudService.GetByFilters<ExtraHourDto>(
                new CrudFilter[]
                {
                    CrudFilter.In("IdEmployees", idEmployeeList),
                    CrudFilter.Between("Date", startDate, endDate)
                },
                new CrudOrderBy[] { CrudOrderBy.Ascending("Date") });

            if (extraHours != null && extraHours.Count > 0)
            {
                foreach (ExtraHourDto extraHour in extraHours)
                {
                    string name = employee.Name;
                    string rhEmployeeNumber = employee.RhEmployeeNumber.Trim();
                    if (rhEmployeeNumber == String.Empty) rhEmployeeNumber = employee.Number.ToString();

                    // Quantity is turned into hours for the time arithmetic; the record still
                    // sends the original quantity value.
                    double quantity = Conversions.GetDouble(extraHour.Quantity, 0);
                    DateTime dateOfProccess = extraHour.DateOfProccess.Date;
                    DateTime dia = extraHour.Date;
                    // With no work resume for the day, both times stay at the extra hour's own
                    // Date, so start equals end and nothing is buffered for that day.
                    DateTime hora = extraHour.Date;

                    // A later extra hour on the same day ends where the previous one started.
                    // Example: previous start 16:00 and quantity 1.5 give 14:30 to 16:00, and
                    // 14:30 becomes the new buffered start.
                    if (dightBuffer.ContainsKey(dateOfProccess))
                    {
                        hora = dightBuffer[dateOfProccess];

                        dia = hora.AddHours(-quantity);

                        dightBuffer[dateOfProccess] = dia;
                    }
                    else
                    {
                        // The first extra hour of a day looks up that day's work resume for this
                        // employee.
                        WorkResumeAggregateDto workResumeAggregateItem = workResumeAggregate.FirstOrDefault(wr => wr.Employee.IdEmployees == idEmployeeGuid && wr.WorkResume.Date.Date == extraHour.DateOfProccess.Date);

                        if (workResumeAggregateItem != null)
                        {
                            // The end time is the highest-numbered mark, from M10 down to M1,
                            // whose year is greater than 2007; if none qualifies, the end stays at
                            // the extra hour's Date.
                            if (workResumeAggregateItem.WorkResume.M10.Year > 2007)
                            {
                                hora = workResumeAggregateItem.WorkResume.M10;
                            }
                            else if (workResumeAggregateItem.WorkResume.M9.Year > 2007)
                            {
                                hora = workResumeAggregateItem.WorkResume.M9;
                            }
                            else if (workResumeAggregateItem.WorkResume.M8.Year > 2007)
                            {
                                hora = workResumeAggregateItem.WorkResume.M8;
                            }
                            else if (workResumeAggregateItem.WorkResume.M7.Year > 2007)
                            {
                                hora = workResumeAggregateItem.WorkResume.M7;
                            }
                            else if (workResumeAggregateItem.WorkResume.M6.Year > 2007)
                            {
                                hora = workResumeAggregateItem.WorkResume.M6;
                            }
                            else if (workResumeAggregateItem.WorkResume.M5.Year > 2007)
                            {
                                hora = workResumeAggregateItem.WorkResume.M5;
                            }
                            else if (workResumeAggregateItem.WorkResume.M4.Year > 2007)
                            {
                                hora = workResumeAggregateItem.WorkResume.M4;
                            }
                            else if (workResumeAggregateItem.WorkResume.M3.Year > 2007)
                            {
                                hora = workResumeAggregateItem.WorkResume.M3;
                            }
                            else if (workResumeAggregateItem.WorkResume.M2.Year > 2007)
                            {
                                hora = workResumeAggregateItem.WorkResume.M2;
                            }
                            else if (workResumeAggregateItem.WorkResume.M1.Year > 2007)
                            {
                                hora = workResumeAggregateItem.WorkResume.M1;
                            }

                            // The start is quantity hours before that end. Example: a last mark at
                            // 18:00 and 2 hours give 16:00 to 18:00, and 16:00 is buffered for the
                            // day.
                            dia = hora.AddHours(-quantity);

                            dightBuffer.Add(dateOfProccess, dia);
                        }
                    }

                    // Both dates are the processing day; Code comes from the cached extra-hour
                    // types, or is empty when the type id is not found.
                    dataList.Add(new SapExtraHourPelbevo
                    {
                        RhEmployeeNumber = rhEmployeeNumber,
                        Name = name,
                        Code = _logic.AuxiliarTables.TypeExtraHours.FirstOrDefault(x => x.IdTypeExtraHours == extraHour.IdTypeExtraHours)?.Code ?? string.Empty,
                        StartDate = dateOfProccess.ToString("yyyy-MM-dd"),
                        EndDate = dateOfProccess.ToString("yyyy-MM-dd"),
                        Quantity = extraHour.Quantity.ToString(),
                        StartTime = dia.ToString("HH:mm:ss"),
                        EndTime = hora.ToString("HH:mm:ss")
                    });
                }
            }

            return dataList;
        }



        /// <summary>
        /// Posts extra-hour records as one SOAP envelope under ItData, with the same steps as
        /// ExportToWS: build the items, parse the envelope, write it to the request, read and log
        /// the reply, and log any exception instead of throwing.
        /// </summary>
        public void ExportToWSExtraHours(string url, string login, string password, List<SapExtraHourPelbevo> dataList)
        {
            try
            {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
                req.Headers.Add("SOAP:Action");
                req.ContentType = "text/xml;charset=\"utf-8\"";
                req.Accept = "text/xml";
                req.Method = "POST";

                var auth = new NetworkCredential(login, password);
                req.PreAuthenticate = true;
                req.Credentials = auth;



                StringBuilder extraHoursPelbevo = new StringBuilder();
                foreach (SapExtraHourPelbevo extraHourPelbevo in dataList)
                {
                    // As in the absence export, values go into the markup as they are, and any
                    // comma in the quantity becomes a dot before it is sent in Anzhl.
                    extraHoursPelbevo.Append(
                        @"
                            <item>
                               <Pernr>" + extraHourPelbevo.RhEmployeeNumber + @"</Pernr>
                               <Subty>" + extraHourPelbevo.Code + @"</Subty>
                               <Beguz>" + extraHourPelbevo.StartTime + @"</Beguz>
                               <Enduz>" + extraHourPelbevo.EndTime + @"</Enduz>
                               <Anzhl>" + extraHourPelbevo.Quantity.Replace(',','.') + @"</Anzhl>
                               <Begda>" + extraHourPelbevo.StartDate + @"</Begda>
                               <Endda>" + extraHourPelbevo.EndDate + @"</Endda>
                            </item>");
                }



                XmlDocument soapEnvelopeXml = new XmlDocument();
                // Items are joined into the envelope by concatenation rather than String.Format;
                // LoadXml still rejects text that is not well-formed.
                soapEnvelopeXml.LoadXml(
                    @"
                <soapenv:Envelope xmlns:soapenv=""http://schemas.xmlsoap.org/soap/envelope/"" xmlns:urn=""urn:sap-com:document:sap:soap:functions:mc-style"">
                   <soapenv:Header/>
                   <soapenv:Body>
                      <urn:ZhrWsHorasextra>
                         <ItData>
                            " + extraHoursPelbevo.ToString() + @"
                         </ItData>
                      </urn:ZhrWsHorasextra>
                   </soapenv:Body>
                </soapenv:Envelope> ");

                AppLog.Log.Debug("SAP Pelbevo request: " + soapEnvelopeXml.InnerXml);

                using (Stream stream = req.GetRequestStream())
                {
                    soapEnvelopeXml.Save(stream);
                }

                // The reply text is only printed and logged; its content is not checked.
                using (WebResponse response = req.GetResponse())
                {
                    using (StreamReader rd = new StreamReader(response.GetResponseStream()))
                    {
                        string soapResult = rd.ReadToEnd();
                        Console.WriteLine(soapResult);

                        AppLog.Log.Debug("SAP Pelbevo response: " + soapResult);
                    }
                }


            }
            catch (Exception e)
            {
                AppLog.Log.Error("SAP Pelbevo error: " + e.Message, e);
            }
        }



        /// <summary>
        /// Builds one row per unbroken run of days that share a cost center, for one employee over
        /// a date range, with every column stored as a string. When the employee is not in the
        /// cached table, the table is returned with its columns and no rows.
        /// </summary>
        public DataTable GetCostCenterAllocationAOPelbevo(string idEmployee, DateTime startDate, DateTime endDate)
        {
            DataTable dataTable = new DataTable();

            dataTable.Columns.Add("number", typeof(string));
            dataTable.Columns.Add("name", typeof(string));
            dataTable.Columns.Add("startDate", typeof(string));
            dataTable.Columns.Add("endDate", typeof(string));
            dataTable.Columns.Add("company", typeof(string));
            dataTable.Columns.Add("costCenter", typeof(string));
            dataTable.Columns.Add("percentage", typeof(string));

            Guid idEmployeeGuid = Guid.Parse(idEmployee);
            EmployeeDto employee = _logic.AuxiliarTables.Employees.FirstOrDefault(x => x.IdEmployees == idEmployeeGuid);

            if (employee != null)
            {
                string rhEmployeeNumber = employee.RhEmployeeNumber.Trim();
                if (rhEmployeeNumber == String.Empty) rhEmployeeNumber = employee.Number.ToString();

                List<WorkResumeAggregateDto> workResumeAggregate = _logic.WorkResumeRepository
                    .GetWorkResumeAggregate(new List<Guid>() { idEmployeeGuid }, startDate, endDate, false, false, false, false, false, false, false);

                // Keeps allocations that overlap the range; an EndDate left at its default value
                // means the allocation has no end.
                List<EmployeeCostCenterAllocationDto> costCenterAllocations = _logic.CrudService
                    .GetByColumn<EmployeeCostCenterAllocationDto>(idEmployeeGuid, "IdEmployees")
                    .Where(x => x.StartDate <= endDate && (x.EndDate == default(DateTime) || x.EndDate >= startDate))
                    .ToList();

                // Each work-resume day is worth the same share of 100, rounded to two places.
                // Example: 20 days give 5 each, so a run of 4 days gets 20.0. With no days the
                // loop below never runs and no row is added.
                double percentage = Math.Round(1d / workResumeAggregate.Count * 100.0, 2);

                string name = employee.Name;
                string company = employee.CompanyNumber;

                // These hold the run being built; startDateAux stays null until a day with a cost
                // center is found.
                DateTime? startDateAux = null;
                DateTime? endDateAux = null;
                string costCenterAux = null;
                double percentageAux = 0;



                foreach (WorkResumeAggregateDto item in workResumeAggregate)
                {
                    DateTime date = item.WorkResume.Date;

                    // If several allocations cover the day, the first in the list is used.
                    EmployeeCostCenterAllocationDto costCenterAllocation = costCenterAllocations.FirstOrDefault(a => date.Date >= a.StartDate.Date && (a.EndDate == default(DateTime) || date.Date <= a.EndDate.Date));

                    // Days with no allocation, or whose cost center id is not in the cached table,
                    // get an empty code and are skipped. They add no share, and they break the run
                    // because the next day no longer follows the run's end by exactly one day.
                    string costCenter = costCenterAllocation == null ? "" : _logic.AuxiliarTables.CostCenters?.FirstOrDefault(c => c.IdCostCenter == costCenterAllocation.IdCostCenter)?.Code ?? "";

                    if (!String.IsNullOrEmpty(costCenter))
                    {
                        if (!startDateAux.HasValue)
                        {
                            // começa um novo bloquinho
                            startDateAux = date;
                            endDateAux = date;
                            costCenterAux = costCenter;
                            percentageAux = percentage;
                        }
                        else
                        {
                            // A day extends the run only when it is exactly one day after the
                            // run's end, time of day included, and has the same cost center, so
                            // runs merge only when work resumes come in day order.
                            if (date == endDateAux.Value.AddDays(1) && costCenter == costCenterAux)
                            {
                                // segue com o bloquinho atual
                                endDateAux = date;
                                percentageAux += percentage;
                            }
                            else
                            {
                                // encerra o bloquinho atual e faz um novo
                                dataTable.Rows.Add(
                                    rhEmployeeNumber,                                           // number
                                    name,                                                       // name
                                    startDateAux.Value.ToString("yyyy-MM-dd"),                  // startDate
                                    endDateAux.Value.ToString("yyyy-MM-dd"),                    // endDate
                                    company,                                                    // company
                                    costCenterAux,                                              // costCenter
                                    Math.Round(percentageAux, 2).ToString("F1").Replace(',','.')             // percentage
                                    );

                                // After the finished run is written, this day starts the next run
                                // with its own single share.
                                startDateAux = date;
                                endDateAux = date;
                                costCenterAux = costCenter;
                                percentageAux = percentage;
                            }
                        }
                    }
                }

                // A run is written only when the next one starts, so the last run is written here.
                // The share gets one decimal and a dot, e.g. 33.333 becomes "33.3".
                if (startDateAux.HasValue)
                {
                    // encerra o último bloquinho
                    dataTable.Rows.Add(
                        rhEmployeeNumber,                                           // number
                        name,                                                       // name
                        startDateAux.Value.ToString("yyyy-MM-dd"),                  // startDate
                        endDateAux.Value.ToString("yyyy-MM-dd"),                    // endDate
                        company,                                                    // company
                        costCenterAux,                                              // costCenter
                        Math.Round(percentageAux, 2).ToString("F1").Replace(',','.')             // percentage
                        );
                }
            }

            return dataTable;
        }

        /// <summary>
        /// Posts the cost-center rows as one SOAP envelope under ItCustos. Each row's columns are
        /// read by name, so the table must have the columns that GetCostCenterAllocationAOPelbevo
        /// builds.
        /// </summary>
        public void ExportToWSCostCenterAllocation(string url, string login, string password, DataTable dataTable)
        {
            try
            {
                // configura a requisição que será enviada
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
                req.Headers.Add("SOAP:Action");
                req.ContentType = "text/xml;charset=\"utf-8\"";
                req.Accept = "text/xml";
                req.Method = "POST";

                var auth = new NetworkCredential(login, password);
                req.PreAuthenticate = true;
                req.Credentials = auth;

                // Items are gathered by repeated string concatenation into one text that becomes
                // the content of ItCustos.
                string itCustos = "";

                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    // The dates were stored as "yyyy-MM-dd" strings; they are parsed back here and
                    // written again in that format by the placeholders below.
                    DateTime startDate = Convert.ToDateTime(dataTable.Rows[i]["startDate"]);
                    DateTime endDate = Convert.ToDateTime(dataTable.Rows[i]["endDate"]);

                    // Row values go into the item as they are; the percentage is sent already
                    // formatted with a dot.
                    itCustos += String.Format(@"
                            <item>
                               <Pernr>{0}</Pernr>
                               <Begda>{1:yyyy-MM-dd}</Begda>
                               <Endda>{2:yyyy-MM-dd}</Endda>
                               <Kbu01>{3}</Kbu01>
                               <Kst01>{4}</Kst01>
                               <Kpr01>{5}</Kpr01>
                            </item>",
                        dataTable.Rows[i]["number"],
                        startDate,
                        endDate,
                        dataTable.Rows[i]["company"],
                        dataTable.Rows[i]["costCenter"],
                        dataTable.Rows[i]["percentage"]);
                }

                XmlDocument soapEnvelopeXml = new XmlDocument();
                // As in the other exports, parsing the envelope rejects text that is not
                // well-formed, and the catch below logs the error so nothing is sent.
                soapEnvelopeXml.LoadXml(
                    String.Format(@"
                <soapenv:Envelope xmlns:soapenv=""http://schemas.xmlsoap.org/soap/envelope/"" xmlns:urn=""urn:sap-com:document:sap:soap:functions:mc-style"">
                   <soapenv:Header/>
                   <soapenv:Body>
                      <urn:ZhrWsAfetacaocustos>
                         <!--Optional:-->
                         <ItCustos>
                            <!--Zero or more repetitions: -->
                            {0}
                         </ItCustos>
                      </urn:ZhrWsAfetacaocustos>
                   </soapenv:Body>
                </soapenv:Envelope> ",
                        itCustos));

                AppLog.Log.Debug("SAP Pelbevo request: " + soapEnvelopeXml.InnerXml);

                using (Stream stream = req.GetRequestStream())
                {
                    soapEnvelopeXml.Save(stream);
                }

                using (WebResponse response = req.GetResponse())
                {
                    using (StreamReader rd = new StreamReader(response.GetResponseStream()))
                    {
                        string soapResult = rd.ReadToEnd();
                        Console.WriteLine(soapResult);

                        AppLog.Log.Debug("SAP Pelbevo response: " + soapResult);
                    }
                }
            }
            catch (Exception e)
            {
                AppLog.Log.Error("SAP Pelbevo error: " + e.Message, e);
            }
        }


    }
}
