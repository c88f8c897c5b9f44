/*
 * Turns text files into string-only DataTables and applies them to the departments, employees,
 * RFID cards, vacation resumes and superior links reached through _logic. It also builds one
 * employee's absence records and writes them as fixed-width text. Each import is a pair of calls.
 * An importFile... method parses a path into a table, and the matching importDataTable... method
 * consumes that table and returns a count. Running the organizational-structure import first lets
 * the later employee and hierarchy imports resolve department codes instead of falling back to the
 * default department. For export, getAbsencesAO produces the SapAbsence list, and
 * generateFileAbsencesAO writes it out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Data;
using System.Linq;
using track.domain.Entities;
using track.domain;
using track.infrastructure.logging;
using track.application.Extensions;
using track.application.Interfaces;
using track.application.Models;
using track.application.ViewModels.SapViewModel;

namespace track.application.Logic.ImportExport
{
    public partial class SAP
    {

		/// <summary>
		/// Parses a fixed-width file into a table of ten trimmed string columns, one row per
		/// non-empty line. Nothing is validated or converted here, so every value reaches
		/// importDataTableOrganizationalStructure as text.
		/// </summary>
		public DataTable importFileOrganizationalStructure(string path)
        {
            // Every column is typed string, so callers compare text; for example, "up" is tested
            // against "0" rather than numerically.
            DataTable dtResult = new DataTable();
            dtResult.Columns.Add("seq", typeof(string));
            dtResult.Columns.Add("ot", typeof(string));
            dtResult.Columns.Add("code", typeof(string));
            dtResult.Columns.Add("objCount", typeof(string));
            dtResult.Columns.Add("down", typeof(string));
            dtResult.Columns.Add("next", typeof(string));
            dtResult.Columns.Add("up", typeof(string));
            dtResult.Columns.Add("prev", typeof(string));
            dtResult.Columns.Add("abrev", typeof(string));
            dtResult.Columns.Add("text", typeof(string));

            if (dtResult != null) { dtResult.Rows.Clear(); }

            // ISO-8859-1 maps each byte to exactly one char, so the Substring offsets below are
            // also byte offsets in the file.
            using (var stream = new StreamReader(path, Encoding.GetEncoding("iso-8859-1")))
            {
                string line;
                while ((line = stream.ReadLine()) != null)
                {
                    if (line.Length > 0)
                    {
                        // Padding to 153, where the last field ends (113 + 40), lets every
                        // Substring succeed on short lines. For example, a 60-char line still
                        // yields objCount from chars 51–60, and down through text come out blank
                        // after Trim. Chars beyond 153 are ignored.
                        line = line.PadRight(153);
                        // Each field starts where the previous one ends: seq 0–3, ot 4–5, code
                        // 6–50, objCount 51–60, down 61–70, next 71–80, up 81–90, prev 91–100,
                        // abrev 101–112, text 113–152.
                        string li_seq = line.Substring(0, 4);
                        string li_ot = line.Substring(4, 2);
                        string li_code = line.Substring(6, 45);
                        string li_objCount = line.Substring(51, 10);
                        string li_down = line.Substring(61, 10);
                        string li_next = line.Substring(71, 10);
                        string li_up = line.Substring(81, 10);
                        string li_prev = line.Substring(91, 10);
                        string li_abrev = line.Substring(101, 12);
                        string li_text = line.Substring(113, 40);

                        // Rows.Add() with no values appends an empty row; each cell is then filled
                        // by indexing that last row.
                        dtResult.Rows.Add();
                        dtResult.Rows[dtResult.Rows.Count - 1]["seq"] = li_seq.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["ot"] = li_ot.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["code"] = li_code.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["objCount"] = li_objCount.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["down"] = li_down.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["next"] = li_next.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["up"] = li_up.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["prev"] = li_prev.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["abrev"] = li_abrev.Trim();
                        dtResult.Rows[dtResult.Rows.Count - 1]["text"] = li_text.Trim();
                    }
                }
            }

            return dtResult;
        }

        /// <summary>
        /// Creates departments for rows of type "O" whose up is not "0" and whose code is not
        /// already cached. It returns the number of rows visited, not the number of departments
        /// created.
        /// </summary>
        public int importDataTableOrganizationalStructure(DataTable dtResult)
        {
            int counter = 0;

            for (int i = 0; i < dtResult.Rows.Count; i++)
            {
                string li_ot = dtResult.Rows[i]["ot"].ToString();
                string li_code = dtResult.Rows[i]["code"].ToString();
                string li_up = dtResult.Rows[i]["up"].ToString();
                string li_text = dtResult.Rows[i]["text"].ToString();

                // Rows with up "0" or any ot other than exactly "O" are skipped, but they still
                // count toward the result.
                if (li_up != "0" && li_ot == "O")
                {
                    // A code that already exists is left as it is: its name and parent are not
                    // updated from the file.
                    DepartmentDto departmentDto = _logic.AuxiliarTables.Departments.FirstOrDefault(x => x.Code == li_code);

                    if (departmentDto == null)
                    {
                        Guid idDepartmentFather = AppIdentifiers.idDepartment;

                        // The up value of a row is the seq of its parent row in the same file. For
                        // example, a row with up "12" looks for the row whose seq is "12" and then
                        // uses that row's code.
                        DataRow[] drAux = dtResult.Select(string.Format("seq = '{0}' ", li_up));

                        if (drAux.Length > 0)
                        {
                            // The parent must already be in the cache. Departments created earlier
                            // in this loop are added to the cache below, so a parent earlier in
                            // the file resolves, while a parent later in the file leaves the child
                            // on the default parent.
                            DepartmentDto departmentFatherDto = _logic.AuxiliarTables.Departments.FirstOrDefault(x => x.Code == drAux[0]["code"].ToString());

                            if (departmentFatherDto != null)
                            {
                                idDepartmentFather = departmentFatherDto.IdDepartment;
                            }
                        }
                        departmentDto = new DepartmentDto()
                        {
                            Name = li_text,
                            Code = li_code,
                            IdFather = idDepartmentFather
                        };

                        // The caches are extended only when Add reports success. After a failed
                        // insert, a later row with the same code will try again.
                        if (_logic.CrudService.Add(departmentDto))
                        {
                            _logic.EmployeeDetails.DepartmentList.Add(departmentDto);
                            _logic.AuxiliarTables.Departments.Add(departmentDto);
                        }
                    }

                }

                // The counter increments for every row, including skipped rows, existing codes and
                // failed adds.
                counter += 1;
            }

            return counter;
        }

        /// <summary>
        /// Parses a pipe-delimited file with up to 25 positional fields per line into string
        /// columns. Missing trailing fields become "", and fields beyond the 25th are ignored.
        /// </summary>
        public DataTable importFileEmployeesAO(string path)
        {
            DataTable dtResult = new DataTable();
            dtResult.Columns.Add("Codigo", typeof(string));
            dtResult.Columns.Add("Nome", typeof(string));
            dtResult.Columns.Add("NmAbr", typeof(string));
            dtResult.Columns.Add("Cartao", typeof(string));
            dtResult.Columns.Add("Cargo", typeof(string));
            dtResult.Columns.Add("DsCargo", typeof(string));
            dtResult.Columns.Add("Area", typeof(string));
            dtResult.Columns.Add("DsArea", typeof(string));
            dtResult.Columns.Add("SubArea", typeof(string));
            dtResult.Columns.Add("DsSubArea", typeof(string));
            dtResult.Columns.Add("Grupo", typeof(string));
            dtResult.Columns.Add("DsGrupo", typeof(string));
            dtResult.Columns.Add("Subgrupo", typeof(string));
            dtResult.Columns.Add("DsSubgrupo", typeof(string));
            dtResult.Columns.Add("CCst", typeof(string));
            dtResult.Columns.Add("DsCCst", typeof(string));
            dtResult.Columns.Add("UnidOrg", typeof(string));
            dtResult.Columns.Add("DsUnidOrg", typeof(string));
            dtResult.Columns.Add("Sexo", typeof(string));
            dtResult.Columns.Add("Dependentes", typeof(string));
            dtResult.Columns.Add("DiasFerias", typeof(string));
            dtResult.Columns.Add("Email", typeof(string));
            dtResult.Columns.Add("DtIniAct", typeof(string));
            dtResult.Columns.Add("DtFimAct", typeof(string));
            dtResult.Columns.Add("DtNasc", typeof(string));

            if (dtResult != null) { dtResult.Rows.Clear(); }

            using (var stream = new StreamReader(path, Encoding.GetEncoding("iso-8859-1")))
            {
                string line;
                while ((line = stream.ReadLine()) != null)
                {
                    if (line.Length > 0)
                    {
                        // Split keeps empty entries, so positions stay aligned; for example,
                        // "123||X" gives "123", "", "X". The length checks below cover short
                        // lines.
                        var lines = line.Split(new char[] { '|' });
                        string li_Codigo = lines.Length > 0 ? lines[0].Trim() : "";
                        string li_Nome = lines.Length > 1 ? lines[1].Trim() : "";
                        string li_NmAbr = lines.Length > 2 ? lines[2].Trim() : "";
                        string li_Cartao = lines.Length > 3 ? lines[3].Trim() : "";
                        string li_Cargo = lines.Length > 4 ? lines[4].Trim() : "";
                        string li_DsCargo = lines.Length > 5 ? lines[5].Trim() : "";
                        string li_Area = lines.Length > 6 ? lines[6].Trim() : "";
                        string li_DsArea = lines.Length > 7 ? lines[7].Trim() : "";
                        string li_SubArea = lines.Length > 8 ? lines[8].Trim() : "";
                        string li_DsSubArea = lines.Length > 9 ? lines[9].Trim() : "";
                        string li_Grupo = lines.Length > 10 ? lines[10].Trim() : "";
                        string li_DsGrupo = lines.Length > 11 ? lines[11].Trim() : "";
                        string li_Subgrupo = lines.Length > 12 ? lines[12].Trim() : "";
                        string li_DsSubgrupo = lines.Length > 13 ? lines[13].Trim() : "";
                        string li_CCst = lines.Length > 14 ? lines[14].Trim() : "";
                        string li_DsCCst = lines.Length > 15 ? lines[15].Trim() : "";
                        string li_UnidOrg = lines.Length > 16 ? lines[16].Trim() : "";
                        string li_DsUnidOrg = lines.Length > 17 ? lines[17].Trim() : "";
                        string li_Sexo = lines.Length > 18 ? lines[18].Trim() : "";
                        string li_Dependentes = lines.Length > 19 ? lines[19].Trim() : "";
                        string li_DiasFerias = lines.Length > 20 ? lines[20].Trim() : "";
                        string li_Email = lines.Length > 21 ? lines[21].Trim() : "";
                        string li_DtIniAct = lines.Length > 22 ? lines[22].Trim() : "";
                        string li_DtFimAct = lines.Length > 23 ? lines[23].Trim() : "";
                        string li_DtNasc = lines.Length > 24 ? lines[24].Trim() : "";

                        // Same append-then-fill pattern as the organizational-structure parser;
                        // the values were already trimmed above.
                        dtResult.Rows.Add();
                        dtResult.Rows[dtResult.Rows.Count - 1]["Codigo"] = li_Codigo;
                        dtResult.Rows[dtResult.Rows.Count - 1]["Nome"] = li_Nome;
                        dtResult.Rows[dtResult.Rows.Count - 1]["NmAbr"] = li_NmAbr;
                        dtResult.Rows[dtResult.Rows.Count - 1]["Cartao"] = li_Cartao;
                        dtResult.Rows[dtResult.Rows.Count - 1]["Cargo"] = li_Cargo;
                        dtResult.Rows[dtResult.Rows.Count - 1]["DsCargo"] = li_DsCargo;
                        dtResult.Rows[dtResult.Rows.Count - 1]["Area"] = li_Area;
                        dtResult.Rows[dtResult.Rows.Count - 1]["DsArea"] = li_DsArea;
                        dtResult.Rows[dtResult.Rows.Count - 1]["SubArea"] = li_SubArea;
                        dtResult.Rows[dtResult.Rows.Count - 1]["DsSubArea"] = li_DsSubArea;
                        dtResult.Rows[dtResult.Rows.Count - 1]["Grupo"] = li_Grupo;
                        dtResult.Rows[dtResult.Rows.Count - 1]["DsGrupo"] = li_DsGrupo;
                        dtResult.Rows[dtResult.Rows.Count - 1]["Subgrupo"] = li_Subgrupo;
                        dtResult.Rows[dtResult.Rows.Count - 1]["DsSubgrupo"] = li_DsSubgrupo;
                        dtResult.Rows[dtResult.Rows.Count - 1]["CCst"] = li_CCst;
                        dtResult.Rows[dtResult.Rows.Count - 1]["DsCCst"] = li_DsCCst;
                        dtResult.Rows[dtResult.Rows.Count - 1]["UnidOrg"] = li_UnidOrg;
                        dtResult.Rows[dtResult.Rows.Count - 1]["DsUnidOrg"] = li_DsUnidOrg;
                        dtResult.Rows[dtResult.Rows.Count - 1]["Sexo"] = li_Sexo;
                        dtResult.Rows[dtResult.Rows.Count - 1]["Dependentes"] = li_Dependentes;
                        dtResult.Rows[dtResult.Rows.Count - 1]["DiasFerias"] = li_DiasFerias;
                        dtResult.Rows[dtResult.Rows.Count - 1]["Email"] = li_Email;
                        dtResult.Rows[dtResult.Rows.Count - 1]["DtIniAct"] = li_DtIniAct;
                        dtResult.Rows[dtResult.Rows.Count - 1]["DtFimAct"] = li_DtFimAct;
                        dtResult.Rows[dtResult.Rows.Count - 1]["DtNasc"] = li_DtNasc;
                    }
                }
            }

            return dtResult;
        }

        /// <summary>
        /// For each row, it derives typed values and a department, then updates the employee whose
        /// RhEmployeeNumber matches or inserts a new one. It also handles the card and the
        /// current-year vacation total. It returns the count of employees updated plus those
        /// successfully added.
        /// </summary>
        public int importDataTableEmployeesAO(DataTable dtResult)
        {
            int counter = 0;

            for (int i = 0; i < dtResult.Rows.Count; i++)
            {
                // Convert.ToInt32 throws on a blank or non-numeric Codigo, and nothing catches it
                // here, so one bad row stops the loop after earlier rows are already written.
                // Because the number is later matched as Codigo.ToString(), leading zeros are
                // dropped: "00123" matches RhEmployeeNumber "123".
                int Codigo = Convert.ToInt32(dtResult.Rows[i]["Codigo"]);
                // Single quotes are stripped from each text value before it is stored.
                string Nome = dtResult.Rows[i]["Nome"].ToString().Replace("'", "");
                string Cartao = dtResult.Rows[i]["Cartao"].ToString().Replace("'", "");
                string CCst = dtResult.Rows[i]["CCst"].ToString().Replace("'", "");
                string Sexo = dtResult.Rows[i]["Sexo"].ToString().Replace("'", "");
                string Dependentes = dtResult.Rows[i]["Dependentes"].ToString().Replace("'", "");
                string DiasFerias = dtResult.Rows[i]["DiasFerias"].ToString().Replace("'", "");
                string Email = dtResult.Rows[i]["Email"].ToString().Replace("'", "");
                string DtIniAct = dtResult.Rows[i]["DtIniAct"].ToString().Replace("'", "");
                string DtFimAct = dtResult.Rows[i]["DtFimAct"].ToString().Replace("'", "");
                string DtNasc = dtResult.Rows[i]["DtNasc"].ToString().Replace("'", "");

                // The default department is kept when CCst is blank or when no cached department
                // has CCst as its code; the UnidOrg column is not consulted.
                Guid idDepartment = AppIdentifiers.idDepartment;

                if (CCst != "")
                {
                    DepartmentDto departmentDto = _logic.AuxiliarTables.Departments.FirstOrDefault(x => x.Code == CCst);

                    if (departmentDto != null)
                    {
                        idDepartment = departmentDto.IdDepartment;
                    }
                }

                // Only an exact "F" yields 1; blank, "f" or any other value yields 0.
                int gender = Sexo == "F" ? 1 : 0;

                // An unparsable or blank dependents value becomes 0.
                int dependentResume = 0;
                if (int.TryParse(Dependentes, out int dependentResult))
                {
                    dependentResume = dependentResult;
                }

                // A value of -1 means the file gave no usable vacation days and skips the
                // vacation-total update below; a parsed 0 is a real value and is written.
                int vacationDays = -1;
                if (int.TryParse(DiasFerias, out int vacationResult))
                {
                    vacationDays = vacationResult;
                }

                // These are the fallbacks when a date does not parse. DateTime.TryParse uses the
                // current culture, so a value such as "05/03/1990" can parse to different days on
                // differently configured machines.
                DateTime joinDate = DateTime.Now;
                DateTime exitDate = new DateTime(2100, 12, 31);
                DateTime dateBirth = new DateTime(2000, 01, 01);

                if (DateTime.TryParse(DtIniAct, out DateTime dateResult))
                {
                    joinDate = dateResult;
                }

                if (DateTime.TryParse(DtFimAct, out dateResult))
                {
                    exitDate = dateResult;
                }

                if (DateTime.TryParse(DtNasc, out dateResult))
                {
                    dateBirth = dateResult;
                }

                // Lookup is in the in-memory employee cache, not the store, comparing the string
                // form of Codigo.
                EmployeeDto employeeDto = _logic.AuxiliarTables.Employees.FirstOrDefault(x => x.RhEmployeeNumber == Codigo.ToString());

                // Update path: the listed fields are overwritten from the file, while Number and
                // any field not assigned here keep their stored values.
                if (employeeDto != null)
                {
                    employeeDto.Name = Nome;
                    employeeDto.Gender = gender;
                    employeeDto.DateBirthDecrypt = dateBirth;
                    employeeDto.IdDepartment = idDepartment;
                    employeeDto.JoinDateDecrypt = joinDate;
                    employeeDto.CompanyEmailDecrypt = Email;
                    employeeDto.ExitDateDecrypt = exitDate;
                    employeeDto.DependenceNumberDecrypt = dependentResume;

                    // The result of Update is not checked; the cached aggregate below is refreshed
                    // and the row is counted either way.
                    _logic.CrudService.Update(employeeDto);

                    // The EmployeeList aggregate holds its own Employee object, so it is brought
                    // in line with the updated DTO through UpdateFrom.
                    var employeeAggregateDto = _logic.EmployeeDetails.EmployeeList.FirstOrDefault(x => x.Employee.IdEmployees == employeeDto.IdEmployees);

                    if (employeeAggregateDto != null)
                    { 
                        employeeAggregateDto.Employee.UpdateFrom(employeeDto);
                    }

                    // A blank card column leaves the employee's existing cards untouched.
                    if (Cartao != "")
                    {
                        try
                        {
                            // Only the first card returned is rewritten with the new number,
                            // activated, and given CustomID 0; any further cards stay as they are.
                            List<RfidCardDto> rfidCard = _logic.BiometricRepository.GetRfidCardDtoByEmployee(employeeDto.IdEmployees);

                            if (rfidCard != null && rfidCard.Count > 0)
                            {
                                RfidCardDto cardDto = rfidCard[0];

                                int sucess = -1;
                                if (cardDto != null)
                                {
                                    cardDto.Number = Cartao;
                                    cardDto.Active = true;
                                    cardDto.CustomID = 0;
                                    _logic.CrudService.Update(cardDto);
                                    sucess = 0;
                                }

                                if (sucess == -1)
                                {
                                    AppLog.Log.Error("Error updating card to employee");
                                }
                            } 
                            else
                            { 
                    
                                // The card must be added before the link, because the link takes
                                // cardDto.IdRfidCards after Add. The return values of both Add
                                // calls are not checked.
                                RfidCardDto cardDto = new RfidCardDto()
                                {
                                    Number = Cartao,
                                    Active = true,
                                    CustomID = 0
                                };
                                _logic.CrudService.Add(cardDto);

                                _logic.CrudService.Add(new EmployeeRfidCardDto()
                                {
                                    IdEmployees = employeeDto.IdEmployees,
                                    IdRfidCards = cardDto.IdRfidCards
                                });                
                    
                                int sucess = 0;
                                if (sucess == -1)
                                {
                                    AppLog.Log.Error("Error adding card to employee");
                                }
                            }
                        }
                        catch(Exception ex)
                        {
                            // Any failure in card handling is logged and swallowed, so the
                            // vacation step and the remaining rows still run.
                            AppLog.Log.Error("Error processing card number", ex);
                        }
                    }

                    // The vacation resume is touched only when DiasFerias parsed to a number of
                    // zero or more.
                    if (vacationDays >= 0)
                    {
                        // Fetches this employee's resume rows for the current calendar year.
                        List<VacationResumeDto> vacationResume = _logic.CrudService.GetByFilters<VacationResumeDto>( new[]
                        {
                            CrudFilter.Equal("IdEmployee", employeeDto.IdEmployees),
                            CrudFilter.Equal("Year", DateTime.Now.Year)
                        }, new[]
                        {
                            CrudOrderBy.Ascending("Year")
                        });

                        if (vacationResume.Count == 0) // it means that there is no vacation for the employee in the current year - we need to calc
                        {
                            _logic.Core.CalcVacationsResume(employeeDto.IdEmployees.ToString(), DateTime.Now.Year);
                            // The same query is repeated to pick up any resume the calculation
                            // just produced; if none appears, the update below is skipped.
                            vacationResume = _logic.CrudService.GetByFilters<VacationResumeDto>(new[] {
                            CrudFilter.Equal("IdEmployee", employeeDto.IdEmployees),
                            CrudFilter.Equal("Year", DateTime.Now.Year)
                        }, new[]
                            {
                            CrudOrderBy.Ascending("Year")
                        });
                        }

                        if (vacationResume.Count > 0)
                        {
                            // Only the first resume is changed, and its Total is replaced by the
                            // file value, not added to.
                            VacationResumeDto resume = vacationResume[0];
                            resume.Total = vacationDays;
                            _logic.CrudService.Update(resume);
                        }
                    }

                    // Updated employees are counted regardless of whether the store update or the
                    // card step succeeded.
                    counter += 1;
                } 
                else
                {
                    // Insert path: Number takes the integer Codigo and RhEmployeeNumber its string
                    // form, so later runs find this employee through the lookup above.
                    employeeDto = new EmployeeDto()
                    {
                        Number = Codigo,
                        RhEmployeeNumber = Codigo.ToString(),
                        Name = Nome,
                        Gender = gender,
                        DateBirthDecrypt = dateBirth,
                        IdDepartment = idDepartment,
                        JoinDateDecrypt = joinDate,
                        CompanyEmailDecrypt = Email,
                        ExitDateDecrypt = exitDate,
                        DependenceNumberDecrypt = dependentResume
                    };

                    // If Add fails, nothing else happens for this row: no cache entries, card,
                    // vacation or count.
                    if (_logic.CrudService.Add(employeeDto))
                    {
                        // The aggregate's Department comes from the cache and is null when no
                        // cached department has idDepartment.
                        _logic.EmployeeDetails.EmployeeList.Add(new Dtos.Aggregates.EmployeeAggregateDto()
                        {
                            Employee = employeeDto,
                            Department = _logic.AuxiliarTables.Departments.FirstOrDefault(x => x.IdDepartment == idDepartment),
                        });

                        // Adding to the cache makes a later row with the same Codigo in the same
                        // file take the update path rather than insert a duplicate.
                        _logic.AuxiliarTables.Employees.Add(employeeDto);

                        if (Cartao != "")
                        {
                            try
                            {
                                // Same card-then-link order as the update path, for the same
                                // reason: the link needs the card's id assigned by Add.
                                RfidCardDto cardDto = new RfidCardDto()
                                {
                                    Number = Cartao,
                                    Active = true,
                                    CustomID = 0
                                };
                                _logic.CrudService.Add(cardDto);

                                _logic.CrudService.Add(new EmployeeRfidCardDto()
                                {
                                    IdEmployees = employeeDto.IdEmployees,
                                    IdRfidCards = cardDto.IdRfidCards
                                });

                                int sucess = 0;
                                if (sucess == -1)
                                {
                                    AppLog.Log.Error("Error adding card to employee");
                                }
                            }
                            catch (Exception ex)
                            {
                                AppLog.Log.Error("Error processing card number", ex);
                            }
                        }

                        // Unlike the update path, the current-year resume is calculated for every
                        // new employee, even when vacationDays is -1.
                        _logic.Core.CalcVacationsResume(employeeDto.IdEmployees.ToString(), DateTime.Now.Year);

                        if (vacationDays >= 0)
                        {
                            List<VacationResumeDto> vacationResume = _logic.CrudService.GetByFilters<VacationResumeDto>(new[]
                            {
                                CrudFilter.Equal("IdEmployee", employeeDto.IdEmployees),
                                CrudFilter.Equal("Year", DateTime.Now.Year)
                            }, new[]
                            {
                                CrudOrderBy.Ascending("Year")
                            });

                            // If the calculation produced no resume, the file's vacation days are
                            // not stored anywhere.
                            if (vacationResume.Count > 0)
                            {
                                VacationResumeDto resume = vacationResume[0];
                                resume.Total = vacationDays;
                                _logic.CrudService.Update(resume);
                            }
                        }

                        counter += 1;
                    }
                }
            }

            return counter;
        }

        /// <summary>
        /// Parses a pipe-delimited file of five positional fields per line into string columns,
        /// with missing fields as "".
        /// </summary>
        public DataTable importFileHierarchiesAO(string path)
        {
            DataTable dtResult = new DataTable();
            dtResult.Columns.Add("CdHrq", typeof(string));
            dtResult.Columns.Add("DsHrq", typeof(string));
            dtResult.Columns.Add("CdRsp1", typeof(string));
            dtResult.Columns.Add("CdRsp2", typeof(string));
            dtResult.Columns.Add("CdHrqPai", typeof(string));

            if (dtResult != null) { dtResult.Rows.Clear(); }

            using (var stream = new StreamReader(path, Encoding.GetEncoding("iso-8859-1")))
            {
                string line;
                while ((line = stream.ReadLine()) != null)
                {
                    if (line.Length > 0)
                    {
                        var lines = line.Split(new char[] { '|' });
                        string li_CdHrq = lines.Length > 0 ? lines[0].Trim() : "";
                        string li_DsHrq = lines.Length > 1 ? lines[1].Trim() : "";
                        string li_CdRsp1 = lines.Length > 2 ? lines[2].Trim() : "";
                        string li_CdRsp2 = lines.Length > 3 ? lines[3].Trim() : "";
                        string li_CdHrqPai = lines.Length > 4 ? lines[4].Trim() : "";

                        dtResult.Rows.Add();
                        dtResult.Rows[dtResult.Rows.Count - 1]["CdHrq"] = li_CdHrq;
                        dtResult.Rows[dtResult.Rows.Count - 1]["DsHrq"] = li_DsHrq;
                        dtResult.Rows[dtResult.Rows.Count - 1]["CdRsp1"] = li_CdRsp1;
                        dtResult.Rows[dtResult.Rows.Count - 1]["CdRsp2"] = li_CdRsp2;
                        dtResult.Rows[dtResult.Rows.Count - 1]["CdHrqPai"] = li_CdHrqPai;
                    }
                }
            }

            return dtResult;
        }

        /// <summary>
        /// For each row, it finds the department whose Code is CdHrq in the store and replaces the
        /// superior links of that department's employees with up to two links from CdRsp1 and
        /// CdRsp2. It counts rows whose department returned at least one employee.
        /// </summary>
        public int importDataTableHierarchiesAO(DataTable dtResult)
        {
            int counter = 0;

            for (int i = 0; i < dtResult.Rows.Count; i++)
            {
                string li_CdHrq = dtResult.Rows[i]["CdHrq"].ToString().Replace("'", "");
                string li_CdRsp1 = dtResult.Rows[i]["CdRsp1"].ToString().Replace("'", "");
                string li_CdRsp2 = dtResult.Rows[i]["CdRsp2"].ToString().Replace("'", "");
                
                // The department is read from the store, not the cache. When several share the
                // code, the first by Name is used.
                DepartmentDto departmentDto = _logic.CrudService.GetByColumn<DepartmentDto>(li_CdHrq, "Code", new[] { CrudOrderBy.Ascending("Name") }).FirstOrDefault();
                if (departmentDto != null)
                {
                    List<EmployeeDto> employeeDtos = _logic.EmployeeRepository.GetEmployeesBySectorAvailable(new List<Guid> { departmentDto.IdDepartment }, Guid.Empty);

                    if (employeeDtos != null && employeeDtos.Count > 0)
                    {
                        counter += 1;
                        foreach (EmployeeDto employeeDto in employeeDtos)
                        {
                            Guid idEmployees = employeeDto.IdEmployees;

                            // Every existing superior link of the employee is deleted first. A row
                            // whose responsible codes are blank or unmatched therefore leaves the
                            // employee with no superiors. If two rows name the same department,
                            // the later row wins.
                            _logic.CrudService.DeleteByColumn<EmployeeSuperiorDto>(idEmployees, "IdEmployees");

                            if (li_CdRsp1 != "")
                            {
                                // The superior is looked up in the store by RhEmployeeNumber, once
                                // per employee; an unmatched code simply adds no link.
                                EmployeeDto superiorEmployee = _logic.CrudService.GetByColumn<EmployeeDto>(li_CdRsp1, "RhEmployeeNumber").FirstOrDefault();

                                if (superiorEmployee != null)
                                {
                                    // The CdRsp1 match becomes Level 1 and the CdRsp2 match Level
                                    // 2; both get the fixed TypeOfLevel "0,1,2".
                                    _logic.CrudService.Add(new EmployeeSuperiorDto() {
                                        IdEmployees = idEmployees,
                                        IdEmployeesSuperior = superiorEmployee.IdEmployees,
                                        Level = 1,
                                        TypeOfLevel = "0,1,2"
                                    });
                                }
                            }

                            if (li_CdRsp2 != "")
                            {
                                EmployeeDto superiorEmployee = _logic.CrudService.GetByColumn<EmployeeDto>(li_CdRsp2, "RhEmployeeNumber").FirstOrDefault();

                                if (superiorEmployee != null)
                                {
                                    _logic.CrudService.Add(new EmployeeSuperiorDto()
                                    {
                                        IdEmployees = idEmployees,
                                        IdEmployeesSuperior = superiorEmployee.IdEmployees,
                                        Level = 2,
                                        TypeOfLevel = "0,1,2"
                                    });
                                }
                            }
                        }
                    }
                }
            }

            return counter;
        }

        /// <summary>
        /// Builds the export records for one employee within a date range and returns an empty list
        /// when the employee is not cached. Absences whose reason groups on export are merged into
        /// one record per reason; all other absences give one record each. Vacations add a single
        /// record at the end.
        /// </summary>
        public List<SapAbsence> getAbsencesAO(string idEmployee, DateTime startDate, DateTime endDate)
        {
            List<SapAbsence> result = new List<SapAbsence>();

            // Guid.Parse throws on a malformed id before any lookup is made.
            Guid idEmployeeGuid = Guid.Parse(idEmployee);
            List<Guid> guidList = new List<Guid>() { idEmployeeGuid };

            var employeeDto = _logic.AuxiliarTables.Employees.FirstOrDefault(x => x.IdEmployees == idEmployeeGuid);

            // it means that hte employee doesn't exist and there is no sense in going further
            if (employeeDto == null) return result;

            var absencesList = _logic.AbsenceRepository.GetAbsencesWithReasonListDto(guidList, startDate, endDate, null, 0, 1, true);;
            
			if (absencesList != null)
            {
				// The dictionary key is the reason id. The tuple holds the employee number, name,
				// reason code, first start, latest end seen and summed duration.
				var dictionary = new Dictionary<Guid, Tuple<string, string, string, DateTime, DateTime, TimeSpan>>();
                foreach (var absence in absencesList)
                {
                    DateTime li_startDate = absence.StartDate;
                    DateTime li_endDate = absence.EndDate;
                    // The duration comes from the absence's hours and minutes only; for example, 7
                    // and 30 give 7:30, whose TotalHours 7.5 formats as "7.50".
                    TimeSpan li_timeSpan = new TimeSpan(absence.Hours, absence.Minutes, 0);
                    
                    // A blank RhEmployeeNumber falls back to the numeric Number.
                    string employeeNumber = employeeDto.RhEmployeeNumber.Trim();
                    if (employeeNumber == string.Empty)
                        employeeNumber = employeeDto.Number.ToString();

					if (absence.Reason.GroupOnExport)
					{
						// Merging keeps the first absence's start, takes the current absence's end
						// and adds its duration. For example, 2:00 and then 3:30 for one reason
						// give a single 5.50-hour record spanning the first start to the second
						// end, in the order the repository returned them.
						if (dictionary.ContainsKey(absence.Reason.IdReasons))
						{
							dictionary[absence.Reason.IdReasons] = new Tuple<string, string, string, DateTime, DateTime, TimeSpan>(dictionary[absence.Reason.IdReasons].Item1,
								dictionary[absence.Reason.IdReasons].Item2, dictionary[absence.Reason.IdReasons].Item3, dictionary[absence.Reason.IdReasons].Item4, li_endDate, dictionary[absence.Reason.IdReasons].Item6.Add(li_timeSpan));
						}
						else
						{
							dictionary.Add(absence.Reason.IdReasons, new Tuple<string, string, string, DateTime, DateTime, TimeSpan>(employeeNumber,
								employeeDto.Name, absence.Reason.Code, li_startDate, li_endDate, li_timeSpan));
						}
					} else
					{
                        // Each ungrouped absence exports its own dates as ddMMyyyy and times as
                        // HHmm. Quantity uses the current culture's decimal separator, which
                        // generateFileAbsencesAO strips.
                        result.Add(new SapAbsence()
                        {
                            RhEmployeeNumber = employeeNumber,
                            EmployeeName = employeeDto.Name,
                            ReasonCode = absence.Reason.Code,
                            StartDate = li_startDate.ToString("ddMMyyyy"),
                            EndDate = li_endDate.ToString("ddMMyyyy"),
                            Quantity = $"{li_timeSpan.TotalHours:0.00}",
                            StartTime = li_startDate.ToString("HHmm"),
                            EndTime = li_endDate.ToString("HHmm")
                        });
                    }
                }
                // Grouped records are appended after all individual ones. Their times are blank
                // because they cover a merged span.
                if (dictionary.Count > 0)
				{
					foreach (var absence in dictionary)
					{
                        result.Add(new SapAbsence()
                        {
                            RhEmployeeNumber = absence.Value.Item1,
                            EmployeeName = absence.Value.Item2,
                            ReasonCode = absence.Value.Item3,
                            StartDate = absence.Value.Item4.ToString("ddMMyyyy"),
                            EndDate = absence.Value.Item5.ToString("ddMMyyyy"),
                            Quantity = $"{absence.Value.Item6.TotalHours:0.00}",
                            StartTime = "",
                            EndTime = ""
                        });
                    }
				}
			}

            // All vacations collapse into one record. It runs from the first item's start to the
            // last item's end as returned, and its Quantity is the item count; for example, 10
            // items give "10.00".
            var vacationsList = _logic.VacationRepository.GetVacationListDto(guidList, startDate, endDate, 1);

            if (vacationsList != null && vacationsList.Count > 0)
            {
                DateTime li_startDate = vacationsList.First().StartDate;
                DateTime li_endDate = vacationsList.Last().EndDate;

                string employeeNumber = employeeDto.RhEmployeeNumber.Trim();
                if (employeeNumber == string.Empty)
                    employeeNumber = employeeDto.Number.ToString();

                result.Add(new SapAbsence()
                {
                    RhEmployeeNumber = employeeNumber,
                    EmployeeName = employeeDto.Name,
                    ReasonCode = _logic.Parameters.ParametersDto.VacationsCode,
                    StartDate = li_startDate.ToString("ddMMyyyy"),
                    EndDate = li_endDate.ToString("ddMMyyyy"),
                    Quantity = $"{vacationsList.Count:0.00}",
                    StartTime = "",
                    EndTime = ""
                });
            }

            return result;
        }

        /// <summary>
        /// Writes one line per record, each field left-padded with spaces to widths 8, 4, 8, 8, 7,
        /// 4 and 4, for 43 chars when nothing overflows. Longer values are not cut, which shifts
        /// the columns after them. File.CreateText creates or overwrites the file.
        /// </summary>
        public void generateFileAbsencesAO(string fileName, List<SapAbsence> data)
        {
            StreamWriter objWriter = File.CreateText(fileName);

            foreach (var lvData in data)
            {
                string lvLinha = "";
                string lvLengthField = lvData.RhEmployeeNumber;

                // Left-padding right-aligns the value; for example, "1234" becomes "    1234".
                while (lvLengthField.Length < 8) { lvLengthField = " " + lvLengthField; }

                lvLinha += lvLengthField;

                lvLengthField = lvData.ReasonCode;

                while (lvLengthField.Length < 4) { lvLengthField = " " + lvLengthField; }

                lvLinha += lvLengthField;

                lvLengthField = lvData.StartDate;

                while (lvLengthField.Length < 8) { lvLengthField = " " + lvLengthField; }

                lvLinha += lvLengthField;

                lvLengthField = lvData.EndDate;

                while (lvLengthField.Length < 8) { lvLengthField = " " + lvLengthField; }

                lvLinha += lvLengthField;

                // Removing the separator turns the two-decimal hours into hundredths of an hour;
                // for example, "7.50" becomes "750" and is written as "    750".
                lvLengthField = lvData.Quantity.Replace(",", "").Replace(".", "");

                while (lvLengthField.Length < 7) { lvLengthField = " " + lvLengthField; }

                lvLinha += lvLengthField;

                // Grouped and vacation records carry empty times, which become four spaces each.
                lvLengthField = lvData.StartTime;

                while (lvLengthField.Length < 4) { lvLengthField = " " + lvLengthField; }

                lvLinha += lvLengthField;

                lvLengthField = lvData.EndTime;

                while (lvLengthField.Length < 4) { lvLengthField = " " + lvLengthField; }

                lvLinha += lvLengthField;

                objWriter.WriteLine(lvLinha);
            }

            // Closing flushes the buffered lines to disk, so the file is incomplete until this
            // runs.
            objWriter?.Close();
        }
    }
}
