/*
 * Moves employee data between this application and fixed-width text files, in both directions. For
 * export, getPresences builds presence intervals from an employee's work-code movements and
 * generateFilePresences writes them one per line. getVacations and generateFileVacations do the
 * same for yearly vacation totals. For import, importFileEmployees slices each line of an
 * ISO-8859-1 file into a DataTable of trimmed string columns, and importDataTableEmployees turns
 * those rows into updated, deactivated or new employee records. importFileEmployeesDepartment
 * reads a simpler two-field file the same way, and all data access goes through the shared _logic
 * object.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using track.application.Dtos.Aggregates;
using track.application.Interfaces;
using track.application.Models;
using track.application.ViewModels;
using track.domain;
using track.domain.Entities;
using track.infrastructure.logging;
using ClosedXML.Excel;
using Newtonsoft.Json;
using track.application.ViewModels.SapViewModel;
using System.Linq;
using System.Data;
using System.Text;
using System.Globalization;

namespace track.application.Logic.ImportExport
{
    public partial class SAP
    {
        /// <summary>
        /// Pairs each start movement with later movements of the same code on the same day and
        /// returns one presence per pair. idEmployee must be a GUID string; Guid.Parse throws
        /// otherwise, before any query runs.
        /// </summary>
        public List<SapPresence> getPresences(string idEmployee, DateTime start, DateTime stop)
        {
            List<SapPresence> result = new List<SapPresence>();
            // The repository query is limited to this one employee and the start-stop range;
            // everything after it works on the returned list in memory.
            List<MovementAggregateDto> list = _logic.MovementRepository.GetAggregateList(new MovementAggregateFilter()
            {
                EmployeeIds = new List<Guid>() { Guid.Parse(idEmployee) },
                StartDate = start,
                EndDate = stop
            });
            // Movements without a work code, or with code "0", can neither open nor close an
            // interval, so they are dropped. Sorting by date lets the loop see each start before
            // the movements it pairs with.
            List<MovementAggregateDto> l = list.Where(m => !string.IsNullOrEmpty(m.Movement.WorkCode) && m.Movement.WorkCode != "0").OrderBy(m => m.Movement.Date).ToList();
            // Setting the initial begin ten years back means no movement can pass the same-day
            // test below before the first start is read.
            DateTime dateBegin = DateTime.Now.AddYears(-10);
            // Stays empty until a start is read; after the filter above, no movement's code can
            // equal it before then.
            string codeBegin = "";
            if (l != null)
            {
                foreach (MovementAggregateDto mov in l)
                {
                    DateTime date = mov.Movement.Date;
                    // The movement type is compared as text against the ToString form of the
                    // identifiers.
                    string movType = mov.Movement.MovimentType.ToString();
                    string workCode = mov.Movement.WorkCode;

                    // Exit-to-exterior-work and task-start movements open an interval. Each
                    // replaces any earlier open begin time and code and produces no record itself.
                    if (movType == AppIdentifiers.idMovimentsTypeExitToExteriorWork.ToString() || movType == AppIdentifiers.idMovimentsTypeTaskStart.ToString())
                    {
                        dateBegin = date;
                        codeBegin = workCode;
                        continue;
                    }

                    // A movement closes the interval only when it falls on the same calendar day
                    // as the start and carries the same code. The begin values are not reset after
                    // a match, so several such movements after one start each yield a presence
                    // from the same begin. Example: a task start at 09:00 with code 7, then code-7
                    // movements at 12:30 and 17:00 that day, give 09:00–12:30 and 09:00–17:00. A
                    // code-7 movement the next day gives nothing.
                    if (dateBegin.Date == date.Date && workCode == codeBegin)
                    {
                        // Dates are stored as text in the current culture's default DateTime
                        // format, which generateFilePresences parses back.
                        result.Add(new SapPresence()
                        {
                            RhEmployeeNumber = mov.Employee?.RhEmployeeNumber ?? "",
                            Name = mov.Employee?.Name ?? "",
                            BeginDate = dateBegin.ToString(),
                            EndDate = date.ToString(),
                            Code = workCode
                        });
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Writes one line per presence with no separators: employee number, begin, end, then code.
        /// File.CreateText replaces any existing file at fileName.
        /// </summary>
        public void generateFilePresences(string fileName, List<SapPresence> data)
        {
            StreamWriter sw = System.IO.File.CreateText(fileName);
            foreach (SapPresence row in data)
            {
                string gravar = "";
                gravar += row.RhEmployeeNumber;

                DateTime bdate;
                // BeginDate was produced by DateTime.ToString in getPresences, so TryParse in the
                // same culture normally succeeds and rewrites it as 12 digits, year through
                // minute. Text that does not parse is copied as it is, which changes the width of
                // that line.
                if (DateTime.TryParse(row.BeginDate, out bdate))
                {
                    gravar += bdate.ToString("yyyyMMddHHmm");
                }
                else
                {
                    gravar += row.BeginDate;
                }

                DateTime edate;
                if (DateTime.TryParse(row.EndDate, out edate))
                {
                    gravar += edate.ToString("yyyyMMddHHmm");
                }
                else
                {
                    gravar += row.EndDate;
                }

                // Fields are simply concatenated, so a reader of the file depends on each field
                // having a fixed width; this method adds no padding.
                gravar += row.Code;

                sw.WriteLine(gravar);
            }
            // The writer is flushed and closed only here, after the last row.
            if (sw != null) { sw.Close(); }
        }

        /// <summary>
        /// Returns one vacation entry per stored vacation summary of the employee for the given
        /// year. An idEmployee that is not a GUID, an unknown employee, or no summaries all give an
        /// empty list.
        /// </summary>
        public List<SapVacation> getVacations(string idEmployee, int year)
        {
            List<SapVacation> result = new List<SapVacation>();
            if (Guid.TryParse(idEmployee, out Guid id))
            {
                // The employee is loaded once, and its join year decides the code for every row.
                EmployeeDto employee = _logic.CrudService.Get<EmployeeDto>(id);
                // The filter is on both employee and year, so ordering by year only gives a stable
                // order among rows of that single year.
                List<VacationResumeDto> list = _logic.CrudService.GetByFilters<VacationResumeDto>(new[] {
                  CrudFilter.Equal("IdEmployee", id),
                    CrudFilter.Equal("Year", year)
                    }, CrudOrderBy.Ascending("Year"));

                if (employee != null && list.Any())
                {
                    foreach (VacationResumeDto vac in list)
                    {
                        string codeVacation = "";
                        // codeVacation is always empty at this point, so the code depends only on
                        // comparing the employee's join year with the requested year: "49" when
                        // they are equal, "50" otherwise. For example, an employee who joined in
                        // the requested year gets "49" on every row.
                        if (string.IsNullOrEmpty(codeVacation))
                        {
                            if (employee.JoinDateDecrypt.Year == year)
                            {
                                codeVacation = "49";
                            }
                            else
                            {
                                codeVacation = "50";
                            }
                        }

                        // Quantity and Year are written as their plain ToString text.
                        result.Add(new SapVacation()
                        {
                            RhEmployeeNumber = employee.RhEmployeeNumber,
                            Quantity = vac.Total.ToString(),
                            Code = codeVacation,
                            Year = vac.Year.ToString()
                        });
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Writes one unseparated line per vacation: employee number, year, code, quantity. Any
        /// existing file at fileName is overwritten.
        /// </summary>
        public void generateFileVacations(string fileName, List<SapVacation> data)
        {
            StreamWriter sw = System.IO.File.CreateText(fileName);
            foreach (SapVacation row in data)
            {
                string gravar = "";

                string tipo = row.Code;
                // Rows built elsewhere may have an empty code; those are written with "50", the
                // same code getVacations gives when the join year and vacation year differ. A null
                // Code is not replaced here.
                if(tipo == "")
                {
                    tipo = "50";
                }

                gravar += row.RhEmployeeNumber;
                gravar += row.Year;
                gravar += tipo;
                gravar += row.Quantity;

                sw.WriteLine(gravar);
            }
            if (sw != null) { sw.Close(); }
        }

        /// <summary>
        /// Reads a fixed-width employee file and returns its fields as trimmed strings, one
        /// DataTable row per non-empty line. No value is validated or converted here; that happens
        /// in importDataTableEmployees.
        /// </summary>
        public DataTable importFileEmployees(string path)
        {
            DataTable dtResult = new DataTable();
            // These column names are the keys importDataTableEmployees reads, so renaming one here
            // needs the same change there.
            dtResult.Columns.Add("beginDate", typeof(String));
            dtResult.Columns.Add("endDate", typeof(String));
            dtResult.Columns.Add("number", typeof(String));
            dtResult.Columns.Add("name", typeof(String));
            dtResult.Columns.Add("companyNumber", typeof(String));
            dtResult.Columns.Add("group", typeof(String));
            dtResult.Columns.Add("department", typeof(String));
            dtResult.Columns.Add("contract", typeof(String));
            dtResult.Columns.Add("identity", typeof(String));
            dtResult.Columns.Add("nif", typeof(String));
            dtResult.Columns.Add("socialSecurity", typeof(String));
            dtResult.Columns.Add("dateBirth", typeof(String));
            dtResult.Columns.Add("status", typeof(String));
            dtResult.Columns.Add("dependence", typeof(String));
            dtResult.Columns.Add("workerSpouse", typeof(String));
            dtResult.Columns.Add("deficientSpouse", typeof(String));
            dtResult.Columns.Add("numberDependences", typeof(String));
            dtResult.Columns.Add("numberDependencesDeficients", typeof(String));
            dtResult.Columns.Add("enable", typeof(String));
            dtResult.Columns.Add("iban", typeof(String));
            dtResult.Columns.Add("iban2", typeof(String));
            dtResult.Columns.Add("iban3", typeof(String));
            dtResult.Columns.Add("iban4", typeof(String));
            dtResult.Columns.Add("contactName", typeof(String));
            dtResult.Columns.Add("address", typeof(String));
            dtResult.Columns.Add("address2", typeof(String));
            dtResult.Columns.Add("postalCode", typeof(String));
            dtResult.Columns.Add("city", typeof(String));
            dtResult.Columns.Add("country", typeof(String));
            dtResult.Columns.Add("phone", typeof(String));
            dtResult.Columns.Add("com1", typeof(String));
            dtResult.Columns.Add("num1", typeof(String));
            dtResult.Columns.Add("com2", typeof(String));
            dtResult.Columns.Add("num2", typeof(String));
            dtResult.Columns.Add("com3", typeof(String));
            dtResult.Columns.Add("num3", typeof(String));
            dtResult.Columns.Add("email", typeof(String));
            if (dtResult != null) { dtResult.Rows.Clear(); }

            // ISO-8859-1 maps each byte to exactly one character, so the Substring offsets below
            // also count bytes of the file.
            using (var reader = new StreamReader(path, Encoding.GetEncoding("iso-8859-1")))
            {
                string? line;
                while ((line = reader.ReadLine()) != null)
                {
                    // Empty lines are skipped and produce no row.
                    if (line.Length > 0)
                    {
                        // Padding to 888, the end of the last field (648 + 240), keeps every
                        // Substring in range for short lines. A 30-character line still yields all
                        // fields, and those beyond its end become empty after Trim. Longer lines
                        // are not rejected; characters past 888 are ignored.
                        line = line.PadRight(888);
                        // The offsets are contiguous, each field starting where the previous one
                        // ends. For example, the 8-character number at 16 ends where the
                        // 80-character name at 24 begins.
                        string d1 = line.Substring(0, 8);
                        string d2 = line.Substring(8, 8);
                        string numFunc = line.Substring(16, 8);
                        string name = line.Substring(24, 80);
                        string empresa = line.Substring(104, 4);
                        string grupo = line.Substring(108, 1);
                        string seccao = line.Substring(109, 10);
                        string tipo = line.Substring(119, 10);
                        string cc = line.Substring(129, 30);
                        string nif = line.Substring(159, 9);
                        string ss = line.Substring(168, 15);
                        string dnascimento = line.Substring(183, 8);
                        string estadocivil = line.Substring(191, 1);
                        string dependentes = line.Substring(192, 2);
                        string ctrabftr = line.Substring(194, 1);
                        string ctrabdef = line.Substring(195, 1);
                        string nf = line.Substring(196, 2);
                        string nfd = line.Substring(198, 2);
                        string ativo = line.Substring(200, 1);
                        string iban = line.Substring(201, 42);
                        string iban2 = line.Substring(243, 42);
                        string iban3 = line.Substring(285, 42);
                        string iban4 = line.Substring(327, 42);
                        string contact = line.Substring(369, 40);
                        string addres = line.Substring(409, 60);
                        string addres2 = line.Substring(469, 40);
                        string zipCode = line.Substring(509, 10);
                        string city = line.Substring(519, 40);
                        string country = line.Substring(559, 3);
                        string phone = line.Substring(562, 14);
                        string com1 = line.Substring(576, 4);
                        string num1 = line.Substring(580, 20);
                        string com2 = line.Substring(600, 4);
                        string num2 = line.Substring(604, 20);
                        string com3 = line.Substring(624, 4);
                        string num3 = line.Substring(628, 20);
                        // The email field runs to the end of the 888-character record.
                        string mail = line.Substring(648, 240);

                        // Each value is trimmed, so space-padded text becomes plain text and
                        // space-only fields become empty strings. Leading zeros in numeric fields
                        // are kept.
                        dtResult.Rows.Add();
                        dtResult.Rows[dtResult.Rows.Count - 1]["beginDate"] = d1.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["endDate"] = d2.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["number"] = numFunc.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["name"] = name.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["companyNumber"] = empresa.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["group"] = grupo.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["department"] = seccao.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["contract"] = tipo.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["identity"] = cc.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["nif"] = nif.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["socialSecurity"] = ss.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["dateBirth"] = dnascimento.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["status"] = estadocivil.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["dependence"] = dependentes.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["workerSpouse"] = ctrabftr.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["deficientSpouse"] = ctrabdef.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["numberDependences"] = nf.Trim(); ;
                        dtResult.Rows[dtResult.Rows.Count - 1]["numberDependencesDeficients"] = nfd.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["enable"] = ativo.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["iban"] = iban.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["iban2"] = iban2.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["iban3"] = iban3.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["iban4"] = iban4.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["contactName"] = contact.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["address"] = addres.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["address2"] = addres2.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["postalCode"] = zipCode.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["city"] = city.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["country"] = country.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["phone"] = phone.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["com1"] = com1.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["num1"] = num1.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["com2"] = com2.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["num2"] = num2.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["com3"] = com3.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["num3"] = num3.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["email"] = mail.Trim();
                    }
                }
            }
            return dtResult;
        }

        /// <summary>
        /// Applies rows from importFileEmployees to the employee store and returns how many
        /// employees were updated or created. Rows are matched to existing employees by their
        /// number text. Expired rows deactivate their match, matching rows are merged with stored
        /// values, and the rest are added as new employees.
        /// </summary>
        public int importDataTableEmployees(DataTable dtResult, bool warning)
        {
            // procura os funcionarios existentes
            Hashtable hashAllEmployess = new Hashtable();
            // Only the employees returned for the current user with these flags can be matched, so
            // a number outside that list leads to a new record.
            List<EmployeeAggregateDto> empsAll = _logic.UserService.GetEmployeeListDtoByUser(_logic.EmployeeDetails.User.IdUsers, true, false, Guid.Empty);
            if (empsAll != null)
            {
                foreach (EmployeeAggregateDto a in empsAll)
                {
                    string id = a.Employee.IdEmployees.ToString();
                    string numemp = a.Employee.RhEmployeeNumber;
                    // Employees without a number are not indexed, and when two share a number the
                    // first one listed keeps the entry.
                    if (!string.IsNullOrEmpty(numemp) && !hashAllEmployess.ContainsKey(numemp))
                    {
                        hashAllEmployess.Add(numemp, id);
                    }
                }
            }

            int totalImports = 0;
            for (int i = 0; i < dtResult.Rows.Count; i++)
            {
                // Convert.ToInt32 throws for an empty or non-numeric number field. It is outside
                // any try, so such a row ends the whole import with an exception, and the rows
                // before it stay saved.
                int numemp = Convert.ToInt32(dtResult.Rows[i]["number"]);
                // The lookup key keeps the field's original text, so "00001234" matches only a
                // stored number with the same leading zeros, while numemp drops them.
                string RhEmployeeNumber = dtResult.Rows[i]["number"].ToString();
                // Apostrophes are stripped from the name, email, address, postal code, contact and
                // phone values before they are stored.
                string Name = dtResult.Rows[i]["name"].ToString().Replace("'", "");
                string Mail = dtResult.Rows[i]["email"].ToString().Replace("'", "");
                // The two address fields are joined directly, with no space between them.
                string Address = dtResult.Rows[i]["address"].ToString().Replace("'", "") + dtResult.Rows[i]["address2"].ToString().Replace("'", "");
                string ZipCode = dtResult.Rows[i]["postalCode"].ToString().Replace("'", "");
                int dependences = 0;
                int vigilant = 0;
                // These are defaults for when a file value is missing or unreadable. For an
                // existing employee, several are later replaced by stored values.
                DateTime birthDate = DateTime.Now.Date.AddYears(-30);
                DateTime Enter = DateTime.Now.Date;
                string photo = "Imagem_default.svg";
                int gender = 0;
                int deficiency = 0;
                string ident = "-1";
                DateTime identDate = DateTime.Now.Date;
                string fiscalnumber = "-1";
                string socialnumber = "";
                string SpouseName = dtResult.Rows[i]["contactName"].ToString().Replace("'", "");
                string SpousePhone = dtResult.Rows[i]["phone"].ToString().Replace("'", "");
                string SpouseMobile = dtResult.Rows[i]["num1"].ToString().Replace("'", "");
                string SpouseMobile2 = dtResult.Rows[i]["num2"].ToString().Replace("'", "");
                string SpouseMobile3 = dtResult.Rows[i]["num3"].ToString().Replace("'", "");

                // These steps move the first non-empty of phone, num1, num2 and num3 into
                // SpousePhone, and the next into SpouseMobile. Example: with phone and num1 empty,
                // num2 "911" and num3 "922", the third step moves "911" into SpousePhone and the
                // fifth moves "922" into SpouseMobile. Both num fields end up empty.
                if (SpousePhone == "" && SpouseMobile != "") { SpousePhone = SpouseMobile; SpouseMobile = ""; }
                if (SpousePhone == "" && SpouseMobile2 != "") { SpousePhone = SpouseMobile2; SpouseMobile2 = ""; }
                if (SpousePhone == "" && SpouseMobile3 != "") { SpousePhone = SpouseMobile3; SpouseMobile3 = ""; }
                if (SpouseMobile == "" && SpouseMobile2 != "") { SpouseMobile = SpouseMobile2; SpouseMobile2 = ""; }
                if (SpouseMobile == "" && SpouseMobile3 != "") { SpouseMobile = SpouseMobile3; SpouseMobile3 = ""; }

                // "0" marks a row with no matching employee; the create branch below handles that
                // case.
                string existingEmployeeId = "0";
                string deviceName = string.Empty;
                string nib = "";
                string nib2 = "";
                string nib3 = "";
                string nib4 = "";
                int status = -1;
                if (hashAllEmployess.ContainsKey(RhEmployeeNumber))
                {
                    existingEmployeeId = hashAllEmployess[RhEmployeeNumber].ToString();
                }

                // enable holds the number field, so only a row whose number is "00000000" skips
                // the end-date check.
                string enable = dtResult.Rows[i]["number"].ToString();
                try
                {
                    if (enable != "00000000")
                    {
                        // ParseExact throws for an empty end date or for "00000000", since month
                        // 00 is invalid. The empty catch then treats the row as still active, and
                        // it goes on to the import steps.
                        DateTime endDate = DateTime.ParseExact(dtResult.Rows[i]["endDate"].ToString(), "yyyyMMdd", CultureInfo.InvariantCulture).Date;
                        // An end date of today or later keeps the row. An earlier one stops it
                        // here, after deactivating any matching employee, and the row is not
                        // counted in totalImports.
                        if (endDate < DateTime.Now.Date) // ignora funcionários já caducados...
                        {
                            if (existingEmployeeId != "0") // se o funcionario já existe, desativa-o!
                            {
                                EmployeeDto empOld = _logic.CrudService.Get<EmployeeDto>(Guid.Parse(existingEmployeeId));
                                if (empOld != null)
                                {
                                    // The employee is not removed. It is marked disabled, old and
                                    // deleted, with access removed, through an ordinary update.
                                    empOld.Enable = false;
                                    empOld.OldEmployee = true;
                                    empOld.Deleted = true;
                                    empOld.HasAccess = false;
                                    empOld.UpdatedAt = DateTime.Now;
                                    _logic.CrudService.Update<EmployeeDto>(empOld);
                                }
                            }

                            // Reached only for an end date before today, whether or not a matching
                            // employee existed. If loading or updating the old employee throws,
                            // the catch skips this continue and the row is imported as usual.
                            continue;
                        }
                    }
                }
                catch
                {
                }

                try
                {
                    // "00000000" sets the join date to yesterday. An empty or unreadable date
                    // falls to DateTime.MinValue, which the branches below read as no join date in
                    // the file.
                    if (dtResult.Rows[i]["beginDate"].ToString() == "00000000")
                    {
                        Enter = DateTime.Now.AddDays(-1).Date;
                    }
                    else
                    {
                        Enter = DateTime.ParseExact(dtResult.Rows[i]["beginDate"].ToString(), "yyyyMMdd", CultureInfo.InvariantCulture);
                    }
                }
                catch
                {
                    Enter = DateTime.MinValue;
                }

                try
                {
                    // When the birth date does not parse, the default of today minus thirty years
                    // stays. This holds for existing employees too, since the merge never falls
                    // back to the stored birth date.
                    birthDate = DateTime.ParseExact(dtResult.Rows[i]["dateBirth"].ToString(), "yyyyMMdd", CultureInfo.InvariantCulture);
                }
                catch
                {
                }

                // These values are copied straight from the row, so the "-1" defaults survive only
                // if the file itself holds "-1". An empty field is what usually triggers the
                // fallback to stored values.
                ident = dtResult.Rows[i]["identity"].ToString();
                fiscalnumber = dtResult.Rows[i]["nif"].ToString();
                socialnumber = dtResult.Rows[i]["socialSecurity"].ToString();
                nib = dtResult.Rows[i]["iban"].ToString();
                nib2 = dtResult.Rows[i]["iban2"].ToString();
                nib3 = dtResult.Rows[i]["iban3"].ToString();
                nib4 = dtResult.Rows[i]["iban4"].ToString();
                try
                {
                    // An empty or non-numeric field leaves the count at 0, which for an existing
                    // employee means the stored value is kept.
                    if (dtResult.Rows[i]["dependence"].ToString() != "")
                    {
                        dependences = Convert.ToInt32(dtResult.Rows[i]["dependence"]);
                    }
                }
                catch
                {
                }

                try
                {
                    if (dtResult.Rows[i]["numberDependences"].ToString() != "")
                    {
                        // The numberDependences column is stored as VigilantNumber, with the same
                        // fallback to 0 when empty or invalid.
                        vigilant = Convert.ToInt32(dtResult.Rows[i]["numberDependences"]);
                    }
                }
                catch
                {
                }

                try
                {
                    // Marital status codes from the file are remapped before storage: 2 becomes 3,
                    // 3 becomes 2 and 6 becomes 4, and any other number passes through. Empty or
                    // non-numeric text leaves -1, which for an existing employee means the stored
                    // status is kept.
                    if (dtResult.Rows[i]["status"].ToString() != "")
                    {
                        status = Convert.ToInt32(dtResult.Rows[i]["status"]);
                        if (status == 2)
                        {
                            status = 3;
                        }
                        else if (status == 3)
                        {
                            status = 2;
                        }
                        else if (status == 6)
                        {
                            status = 4;
                        }
                    }
                }
                catch
                {
                }

                // The global parameters give the defaults; an existing employee's own settings may
                // replace them below.
                bool ignoreHolidays = _logic.Parameters.ParametersDto.IgnoreHolidays;
                bool ignoreHoursExtra = _logic.Parameters.ParametersDto.IgnoreExtraHours;

                // City and country start as the default identifiers. Only the city is looked up
                // from the row; the country stays at its default unless an existing employee
                // supplies one.
                string city = AppIdentifiers.idCity.ToString();
                string country = AppIdentifiers.idCountry.ToString();
                // encontra a cidade
                CityDto ct = _logic.CrudService.GetByColumn<CityDto>(dtResult.Rows[i]["city"].ToString(), "Name").FirstOrDefault();
                if (ct != null)
                {
                    city = ct.IdCity.ToString();
                }

                // A row goes to the create branch when it has no match, and also when the stored
                // identifier is not a valid GUID.
                if (existingEmployeeId != "0" && Guid.TryParse(existingEmployeeId, out Guid employeeId))  // se o funcionario já existe
                {
                    EmployeeDto emp = _logic.CrudService.Get<EmployeeDto>(employeeId);
                    // If the employee can no longer be loaded, the row is skipped without being
                    // counted.
                    if (emp != null)
                    {
                        try
                        {
                            // Each empty or default value from the file is replaced by the stored
                            // one, so the file overwrites only the fields it actually fills. Every
                            // value is then written back below.
                            if (Address == "") { Address = emp.AddressDecrypt; }
                            if (ZipCode == "") { ZipCode = emp.PostalCodeDecrypt; }
                            if (dependences == 0) { dependences = emp.DependenceNumberDecrypt; }
                            if (vigilant == 0) { vigilant = emp.VigilantNumber; }
                            // A missing join date in the file keeps the stored one. If that is
                            // also MinValue, MinValue is written back.
                            if (Enter == DateTime.MinValue)
                            {
                                if (emp.JoinDateDecrypt != DateTime.MinValue)
                                {
                                    // se no arquivo não existe admissao, pega da base de dados
                                    Enter = emp.JoinDateDecrypt;
                                }
                            }

                            // gender and deficiency are never read from the file, so for an
                            // existing employee they always come from the stored record.
                            if (gender == 0)
                            {
                                // se o arquivo não indicar o sexo
                                gender = emp.Gender;
                            }

                            if (deficiency == 0) { deficiency = emp.Deficiency ?? 0; }
                            if (ident == "-1" || ident == "") { ident = emp.IdentityTicketDecrypt; }
                            // The identity date takes the stored value whenever one exists;
                            // otherwise it stays today.
                            if (emp.IdentityTicketDateDecrypt != DateTime.MinValue) { identDate = emp.IdentityTicketDateDecrypt; }
                            if (fiscalnumber == "-1" || fiscalnumber == "") { fiscalnumber = emp.FiscalNumberDecrypt; }
                            if (socialnumber == "") { socialnumber = emp.SocialSecurityDecrypt; }
                            if (SpousePhone == "") { SpousePhone = emp.PersonalHousePhoneDecrypt; }
                            if (SpouseMobile == "") { SpouseMobile = emp.PersonalMobilePhoneDecrypt; }
                            // SpouseMobile3 and SpouseMobile2 fall back to the company phones and
                            // are later saved into those same fields. The third and fourth numbers
                            // from the file therefore end up as company mobile and company phone.
                            if (SpouseMobile3 == "") { SpouseMobile3 = emp.CompanyMobilePhoneDecrypt; }
                            if (SpouseMobile2 == "") { SpouseMobile2 = emp.CompanyPhoneDecrypt; }
                            if (deviceName == "") { deviceName = emp.DeviceName; }
                            if (nib == "") { nib = emp.NibDecrypt; }
                            if (Mail == "") { Mail = emp.PersonalEmailDecrypt; }
                            if (nib2 == "") { nib2 = emp.Nib2Decrypt; }
                            if (nib3 == "") { nib3 = emp.Nib3Decrypt; }
                            if (status == -1) { status = emp.MaritalStatus; }
                            if (nib4 == "") { nib4 = emp.Nib4Decrypt; }
                            // A per-employee setting wins over the global parameter; without one,
                            // the global value stays.
                            try { if (emp.IgnoreHolidays.HasValue) { ignoreHolidays = emp.IgnoreHolidays.Value; } }
                            catch
                            {
                                ignoreHolidays = _logic.Parameters.ParametersDto.IgnoreHolidays;
                            }

                            try { if (emp.IgnoreExtraHours.HasValue) { ignoreHoursExtra = emp.IgnoreExtraHours.Value; } }
                            catch
                            {
                                ignoreHoursExtra = _logic.Parameters.ParametersDto.IgnoreExtraHours;
                            }

                            // The stored city is used only when no city matched by name, or when
                            // the matched city is the default one.
                            if (city == AppIdentifiers.idCity.ToString())
                            {
                                city = emp.City.ToString();
                            }

                            if (country == AppIdentifiers.idCountry.ToString())
                            {
                                country = emp.Country.ToString();
                            }

                            if (SpouseName == "") { SpouseName = emp.EmergencyName1Decrypt; }

                            // Keeps the stored public-function join date, or writes the fixed
                            // placeholder date when the stored one is MinValue.
                            DateTime dtPublicFuncPubl = new DateTime(1900, 1, 1);
                            if (emp.PublicFunctionJoinDateDecrypt != DateTime.MinValue)
                            {
                                dtPublicFuncPubl = emp.PublicFunctionJoinDateDecrypt;
                            }

                            // atualiza os dados
                            emp.Name = Name;
                            // From here the merged values overwrite the record. Name and
                            // RhEmployeeNumber always come from the file, so an empty name in the
                            // file clears the stored one.
                            emp.Gender = gender;
                            emp.Deficiency = deficiency;
                            emp.DateBirthDecrypt = birthDate;
                            emp.FiscalNumberDecrypt = fiscalnumber;
                            emp.IdentityTicketDecrypt = ident;
                            emp.IdentityTicketDateDecrypt = identDate;
                            emp.JoinDateDecrypt = Enter;
                            emp.AddressDecrypt = Address;
                            emp.PostalCodeDecrypt = ZipCode;
                            emp.CompanyMobilePhoneDecrypt = SpouseMobile3;
                            if (Guid.TryParse(city, out Guid idCity)) { emp.City = idCity; }
                            if (Guid.TryParse(country, out Guid idCountry)) { emp.Country = idCountry; }
                            emp.PersonalHousePhoneDecrypt = SpousePhone;
                            emp.PersonalMobilePhoneDecrypt = SpouseMobile;
                            emp.PersonalEmailDecrypt = Mail;
                            emp.CompanyPhoneDecrypt = SpouseMobile2;
                            // The personal email is written to both the personal and the company
                            // email fields.
                            emp.CompanyEmailDecrypt = Mail;
                            emp.EmergencyName1Decrypt = SpouseName;
                            emp.SocialSecurityDecrypt = socialnumber;
                            emp.DeviceName = deviceName;
                            emp.RhEmployeeNumber = RhEmployeeNumber;
                            emp.MaritalStatus = status;
                            emp.VigilantNumber = vigilant;
                            emp.NibDecrypt = nib;
                            emp.DependenceNumberDecrypt = dependences;
                            emp.Nib2Decrypt = nib2;
                            emp.Nib3Decrypt = nib3;
                            emp.Nib4Decrypt = nib4;
                            emp.IgnoreHolidays = ignoreHolidays;
                            emp.PublicFunctionJoinDateDecrypt = dtPublicFuncPubl;
                            emp.IgnoreExtraHours = ignoreHoursExtra;
                            // An exception from any step in the try is logged and the row is not
                            // counted; earlier rows stay saved.
                            _logic.CrudService.Update<EmployeeDto>(emp);
                            totalImports++;
                        }
                        catch (Exception ee)
                        {
                            AppLog.Log.Error("Employees, import button click ", ee);
                        }
                    }
                }
                else
                {
                    // cria o funcionario
                    EmployeeDto emp = new EmployeeDto();
                    // Number is the integer form of the file number, so leading zeros are dropped
                    // here while RhEmployeeNumber keeps them.
                    emp.Number = Convert.ToInt32(numemp);
                    emp.Name = Name;
                    // gender and deficiency are still 0 here, since nothing in the file sets them.
                    emp.Gender = gender;
                    emp.Deficiency = deficiency;
                    emp.DateBirthDecrypt = birthDate;
                    emp.FiscalNumberDecrypt = fiscalnumber;
                    emp.IdentityTicketDecrypt = ident;
                    emp.IdentityTicketDateDecrypt = identDate;
                    emp.IdentityTicketCity = AppIdentifiers.idCity;
                    emp.PassportNumberDecrypt = "0";
                    emp.PassportCountry = AppIdentifiers.idCountry;
                    // A missing or unreadable join date becomes today for a new employee;
                    // "00000000" has already become yesterday above.
                    emp.JoinDateDecrypt = Enter == DateTime.MinValue ? DateTime.Now.Date : Enter;
                    emp.Nationality = AppIdentifiers.idNationality;
                    emp.AddressDecrypt = Address;
                    emp.PostalCodeDecrypt = ZipCode;
                    emp.CompanyMobilePhoneDecrypt = SpouseMobile3;
                    if (Guid.TryParse(city, out Guid idCity)) { emp.City = idCity; }
                    if (Guid.TryParse(country, out Guid idCountry)) { emp.Country = idCountry; }
                    emp.PersonalHousePhoneDecrypt = SpousePhone;
                    emp.PersonalMobilePhoneDecrypt = SpouseMobile;
                    emp.PersonalEmailDecrypt = Mail;
                    emp.CompanyPhoneDecrypt = SpouseMobile2;
                    emp.CompanyEmailDecrypt = Mail;
                    // New records start with fixed placeholder values for the password and
                    // passport number, and with the AppIdentifiers defaults for profile, degree,
                    // cities, nationality and cost center.
                    emp.Password = "0";
                    emp.Photo = photo;
                    emp.EmergencyName1Decrypt = SpouseName;
                    emp.Enable = true;
                    emp.OldEmployee = false;
                    emp.HasAccess = true;
                    emp.IdProfile = AppIdentifiers.idProfile;
                    emp.SocialSecurityDecrypt = socialnumber;
                    emp.IdAcademicDegree = AppIdentifiers.idAcademicDegree;
                    emp.WorkType = "Full-Time";
                    emp.DeviceName = deviceName;
                    emp.DevicePrivilege = 1;
                    emp.RhEmployeeNumber = RhEmployeeNumber;
                    emp.HoursPackage = Convert.ToInt32(_logic.Parameters.ParametersDto.UseHourPackage);
                    emp.MaritalStatus = status;
                    emp.VigilantNumber = vigilant;
                    emp.NibDecrypt = nib;
                    emp.DependenceNumberDecrypt = dependences;
                    emp.Nib2Decrypt = nib2;
                    emp.Nib3Decrypt = nib3;
                    emp.Nib4Decrypt = nib4;
                    emp.WorkCity = AppIdentifiers.idCity;
                    emp.IgnoreHolidays = ignoreHolidays;
                    // Public-function and insurance dates get a fixed placeholder, and the exit
                    // date is set far in the future.
                    emp.PublicFunctionJoinDateDecrypt = new DateTime(1900, 1, 1);
                    emp.IgnoreExtraHours = ignoreHoursExtra;
                    emp.IdCostCenter = AppIdentifiers.idCostCenter;
                    emp.InsuranceStartDateDecrypt = new DateTime(1900, 1, 1);
                    emp.InsuranceEndDateDecrypt = new DateTime(1900, 1, 1);
                    emp.ExitDateDecrypt = new DateTime(2100, 12, 31);
                    emp.A1 = new DateTime(2100, 12, 31);
                    // The row counts only when Add reports success.
                    if (_logic.CrudService.Add<EmployeeDto>(emp))
                    {
                        totalImports++;
                    }
                }
            }

            // The total covers updated and created employees; deactivated and skipped rows are not
            // included.
            return totalImports;
        }

        /// <summary>
        /// Reads a fixed-width file of employee number and department code, 8 characters each, into
        /// a two-column DataTable of trimmed strings, one row per non-empty line.
        /// </summary>
        public DataTable importFileEmployeesDepartment(string path)
        {
            DataTable dtResult = new DataTable();
            dtResult.Columns.Add("number", typeof(String));
            dtResult.Columns.Add("code", typeof(String));
            if (dtResult != null) { dtResult.Rows.Clear(); }

            using (var reader = new StreamReader(path, Encoding.GetEncoding("iso-8859-1")))
            {
                string? line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Length > 0)
                    {
                        // Padding to 16 keeps both Substring calls in range, so a line holding
                        // only a number yields an empty code. Characters after position 16 are
                        // ignored.
                        line = line.PadRight(16);
                        string numFunc = line.Substring(0, 8);
                        string depcode = line.Substring(8, 8);

                        dtResult.Rows.Add();
                        dtResult.Rows[dtResult.Rows.Count - 1]["number"] = numFunc.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["code"] = depcode.Trim();
                    }
                }
            }
            return dtResult;
        }
    }
}
