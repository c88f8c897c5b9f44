/*
 * Loads employees from a semicolon-separated text file into a DataTable of string columns, then
 * merges those rows into the employee store. Rows whose RhEmployeeNumber matches a cached employee
 * update it, but only when the name, department or dates differ; unmatched rows are added with a
 * new sequential number. Separately, it gathers one employee's absences, vacations and extra hours
 * within a date range into a second table and writes that table as fixed-width text lines.
 * ImportDataTableEmployees reads the column names that ImportFileEmployees creates, and
 * GenerateFileAbsencesAndExtraHours reads those created by GetAbsencesAndExtraHours. After each
 * successful CrudService write, the cached lists in _logic.AuxiliarTables and
 * _logic.EmployeeDetails are updated so they stay in step with the store.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using track.domain;
using track.domain.Entities;
using track.domain.Helpers;
using track.application.Extensions;
using track.infrastructure.logging;

namespace track.application.Logic.ImportExport
{
    public class GIAF
    {
        #region Import - File

        /// <summary>
        /// Shared context set once by the constructor; every method reaches repositories, cached
        /// auxiliary tables, parameters and CrudService through it.
        /// </summary>
        Interfaces.ILogicContext _logic;

        public GIAF(Interfaces.ILogicContext logic)
        {
            _logic = logic;
        }

        /// <summary>
        /// Each non-empty line becomes one row, with fields mapped by position 0 to 9 and trimmed.
        /// Missing trailing fields become empty strings and fields past the tenth are ignored, so
        /// "12;X" yields number "12", name "X" and eight empty columns. Dates stay as unparsed text
        /// here.
        /// </summary>
        public DataTable ImportFileEmployees(string path)
        {
            DataTable dtResult = new DataTable();
            dtResult.Columns.Add("number", typeof(string));
            dtResult.Columns.Add("name", typeof(string));
            dtResult.Columns.Add("situation", typeof(string));
            dtResult.Columns.Add("datesituation", typeof(string));
            dtResult.Columns.Add("dateadmission", typeof(string));
            dtResult.Columns.Add("datedemission", typeof(string));
            dtResult.Columns.Add("portfolio", typeof(string));
            dtResult.Columns.Add("direction", typeof(string));
            dtResult.Columns.Add("department", typeof(string));
            dtResult.Columns.Add("sector", typeof(string));
            if (dtResult != null)
                dtResult.Rows.Clear();

            // The file is decoded as ISO-8859-1, so each byte maps to one character; a file saved
            // in another encoding would garble accented names.
            using (StreamReader file = new StreamReader(path, Encoding.GetEncoding("iso-8859-1")))
            {
                string sLinea;

                while ((sLinea = file.ReadLine()) != null)
                {
                    // Only truly empty lines are skipped; a line of spaces still produces a row
                    // whose fields all trim to "".
                    if (sLinea.Length > 0)
                    {
                        string[] sDatos = sLinea.Split(';');

                        // An empty row is appended first, and each column is then filled through
                        // the last row's index.
                        dtResult.Rows.Add();
                        dtResult.Rows[dtResult.Rows.Count - 1]["number"] = sDatos.Length > 0 ? sDatos[0].Trim() : "";
                        dtResult.Rows[dtResult.Rows.Count - 1]["name"] = sDatos.Length > 1 ? sDatos[1].Trim() : "";
                        dtResult.Rows[dtResult.Rows.Count - 1]["situation"] = sDatos.Length > 2 ? sDatos[2].Trim() : "";
                        dtResult.Rows[dtResult.Rows.Count - 1]["datesituation"] = sDatos.Length > 3 ? sDatos[3].Trim() : "";
                        dtResult.Rows[dtResult.Rows.Count - 1]["dateadmission"] = sDatos.Length > 4 ? sDatos[4].Trim() : "";
                        dtResult.Rows[dtResult.Rows.Count - 1]["datedemission"] = sDatos.Length > 5 ? sDatos[5].Trim() : "";
                        dtResult.Rows[dtResult.Rows.Count - 1]["portfolio"] = sDatos.Length > 6 ? sDatos[6].Trim() : "";
                        dtResult.Rows[dtResult.Rows.Count - 1]["direction"] = sDatos.Length > 7 ? sDatos[7].Trim() : "";
                        dtResult.Rows[dtResult.Rows.Count - 1]["department"] = sDatos.Length > 8 ? sDatos[8].Trim() : "";
                        dtResult.Rows[dtResult.Rows.Count - 1]["sector"] = sDatos.Length > 9 ? sDatos[9].Trim() : "";
                    }
                }
            }

            return dtResult;
        }

        /// <summary>
        /// Returns how many employees were added or actually changed. Matched rows with identical
        /// data are not written and not counted, and an Add that returns false is not counted
        /// either.
        /// </summary>
        public int ImportDataTableEmployees(DataTable dtResult)
        {
            int countEmployees = 0;

            for (int j = 0; j < dtResult.Rows.Count; j++)
            {
                // The next free number is queried for every row but used only when the row creates
                // a new employee.
                int numberEmp = _logic.EmployeeRepository.GetMaxEmployeeNumber() + 1;

                string GIAFNumber = dtResult.Rows[j]["number"].ToString();
                // Apostrophes are stripped from the name, dates and department but not from the
                // number, which is compared as read.
                string nameEmp = dtResult.Rows[j]["name"].ToString().Replace("'", "");
                string dtAdmission = dtResult.Rows[j]["dateadmission"].ToString().Replace("'", "");
                string dtDemission = dtResult.Rows[j]["datedemission"].ToString().Replace("'", "");
                string department = dtResult.Rows[j]["department"].ToString().Replace("'", "");

                DateTime JoinDate;
                // The parse results are ignored: an empty or malformed yyyyMMdd value leaves
                // DateTime.MinValue, and that value is stored as the join or exit date.
                DateTime.TryParseExact(dtAdmission, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out JoinDate);
                DateTime ExitDate;
                DateTime.TryParseExact(dtDemission, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out ExitDate);

                // Departments are matched by exact, case-sensitive name; an unknown or empty
                // department falls back to AppIdentifiers.idDepartment.
                DepartmentDto depart = _logic.AuxiliarTables.Departments.FirstOrDefault(x => x.Name == department);
                Guid idDepartment = depart?.IdDepartment ?? AppIdentifiers.idDepartment;

                var employee = _logic.AuxiliarTables.Employees.FirstOrDefault(x => x.RhEmployeeNumber == GIAFNumber);

                if (employee != null)
                {
                    // Only a difference in name, department, join date or exit date triggers an
                    // update, which keeps unchanged rows out of the store and out of the count.
                    if (employee.Name != nameEmp || employee.IdDepartment != idDepartment || employee.JoinDateDecrypt != JoinDate || employee.ExitDateDecrypt != ExitDate)
                    {
                        employee.Name = nameEmp;
                        employee.IdDepartment = idDepartment;
                        employee.JoinDateDecrypt = JoinDate;
                        employee.ExitDateDecrypt = ExitDate;

                        _logic.CrudService.Update(employee);

                        // The matching aggregate in EmployeeDetails is refreshed from the updated
                        // DTO so the in-memory list reflects the write.
                        var empDetails = _logic.EmployeeDetails.EmployeeList.FirstOrDefault(d => d.Employee.IdEmployees == employee.IdEmployees);
                        if (empDetails != null)
                            empDetails.Employee.UpdateFrom(employee);
                        
                        countEmployees++;
                    }
                }
                else
                {
                    employee = new EmployeeDto
                    {
                        Number = numberEmp,
                        RhEmployeeNumber = GIAFNumber,
                        Name = nameEmp,
                        IdDepartment = idDepartment,
                        JoinDateDecrypt = JoinDate,
                        ExitDateDecrypt = ExitDate
                    };

                    // Both caches are extended only when Add reports success, so a failed insert
                    // leaves no orphan entry in memory.
                    if (_logic.CrudService.Add(employee))
                    {
                        _logic.EmployeeDetails.EmployeeList.Add(
                            new Dtos.Aggregates.EmployeeAggregateDto()
                            {
                                Employee = employee,
                                Department = _logic.AuxiliarTables.Departments.FirstOrDefault(d => d.IdDepartment == idDepartment)
                            });
                        _logic.AuxiliarTables.Employees.Add(employee);

                        countEmployees++;
                    }
                }
            }

            return countEmployees;
        }

        /// <summary>
        /// Builds rows typed "F" for absences and vacations and "M" for extra hours, all with
        /// valueType "0". idEmployee must be a Guid string, otherwise Guid.Parse throws; an unknown
        /// employee yields the empty table with its columns defined.
        /// </summary>
        public DataTable GetAbsencesAndExtraHours(string idEmployee, DateTime startDate, DateTime endDate)
        {
            DataTable dtResult = new DataTable();
            dtResult.Columns.Add("rhEmployeeNumber", typeof(string));
            dtResult.Columns.Add("name", typeof(string));
            dtResult.Columns.Add("type", typeof(string));
            dtResult.Columns.Add("date", typeof(DateTime));
            dtResult.Columns.Add("code", typeof(string));
            dtResult.Columns.Add("valueType", typeof(string));
            dtResult.Columns.Add("quantity", typeof(string));

            Guid idEmp = Guid.Parse(idEmployee);
            List<Guid> idEmployees = new List<Guid>() { idEmp };

            var employee = _logic.AuxiliarTables.Employees.FirstOrDefault(e => e.IdEmployees == idEmp);
            if (employee == null)
                return dtResult;

            List<Dtos.Aggregates.AbsenceWithReasonDto> absences = _logic.AbsenceRepository.GetAbsencesWithReasonListDto(idEmployees, startDate, endDate, null, 0, 1, true);
            if (absences != null)
            {
                foreach (var item in absences)
                {
                    // Hours and minutes become decimal hours rounded to two places, and the
                    // decimal point is swapped for a comma, so 2 h 30 min gives "2,5".
                    TimeSpan time = new TimeSpan(item.Hours, item.Minutes, 0);
                    double quantity = Math.Round(time.TotalHours, 2);

                    dtResult.Rows.Add(employee.RhEmployeeNumber, employee.Name,
                        "F", item.StartDate, item.Reason.Code, "0", quantity.ToString().Replace('.', ','));
                }
            }

            // Each vacation record counts as one unit, with quantity "1" and the configured
            // vacation code.
            List<VacationDto> vacations = _logic.VacationRepository.GetVacationListDto(idEmployees, startDate, endDate, 1);
            if (vacations != null)
            {
                foreach (var item in vacations)
                {
                    dtResult.Rows.Add(employee.RhEmployeeNumber, employee.Name,
                        "F", item.StartDate, _logic.Parameters.ParametersDto.VacationsCode, "0", "1");
                }
            }

            // Extra hours are filtered to this employee and to Date within the range, then ordered
            // by Date so the output follows chronological order.
            List<ExtraHourDto> extraHours = _logic.CrudService.GetByFilters<ExtraHourDto>(new Models.CrudFilter[] { Models.CrudFilter.In("IdEmployees", idEmployees), Models.CrudFilter.Between("Date", startDate, endDate) }).OrderBy(x => x.Date).ToList();
            if( extraHours != null && extraHours.Count > 0)
            {
                List<Dtos.Aggregates.WorkResumeAggregateDto> works =
                    _logic.WorkResumeRepository.GetWorkResumeAggregate(idEmployees, startDate, endDate, false, false, true, true, false, false, false);

                int minHoursToExport = _logic.Core.GetMinExtraHoursToExport(employee);

                foreach (var extraHour in extraHours)
                {
                    // When approval is required, an extra hour is exported only if a work-resume
                    // row exists for the same day as its DateOfProccess.
                    if (_logic.Parameters.ParametersDto.ApprovalExtraHoursRequired)
                    {
                        var work = works.FirstOrDefault(wr => wr.Employee.IdEmployees == idEmp && wr.WorkResume.Date.Date == extraHour.DateOfProccess.Date);
                        if (work == null)
                            continue;
                    }

                    string quantity = extraHour.Quantity.ToString();

                    // A positive threshold removes hours from each record. A quantity below the
                    // threshold is skipped, an equal one leaves zero and is also skipped, and
                    // otherwise only the excess is kept, so 3.5 with a threshold of 2 becomes
                    // "1.50".
                    if (minHoursToExport > 0)
                    {
                        try
                        {
                            if (Convert.ToDecimal(minHoursToExport) > extraHour.Quantity)
                                continue;

                            var newValue = extraHour.Quantity - Convert.ToDecimal(minHoursToExport);
                            if (newValue > 0)
                            {
                                quantity = String.Format("{0:0.00}", newValue);
                            }
                            else
                            {
                                continue;
                            }
                        }
                        catch (Exception ex)
                        {
                            AppLog.Log.Error("", ex);
                        }
                    }

                    double d = 0;

                    try
                    {
                        // A parse failure leaves d at 0, so the row is dropped by the check below.
                        d = Math.Round(Conversions.GetDouble(quantity), 2);
                    }
                    catch (Exception ex)
                    {
                        AppLog.Log.Error("", ex);
                    }
                        
                    if (d > 0)
                    {
                        // Extra-hour rows take their code from the extra-hour type and use a comma
                        // decimal separator, as absences do.
                        dtResult.Rows.Add(employee.RhEmployeeNumber, employee.Name,
                            "M", extraHour.DateOfProccess, _logic.Core.GetCodeFromTypeExtraHours(extraHour.IdTypeExtraHours), "0", d.ToString().Replace('.', ','));
                    }
                }
            }

            return dtResult;
        }

        /// <summary>
        /// Each row becomes one line with no separators. The line holds the employee number
        /// right-aligned to 6 with spaces, the type, the date as yyyyMMdd, the code right-aligned
        /// to 3, the valueType, and the quantity left-padded with zeros to 6. For example "42",
        /// "M", code "5" and "1,5" give "    42M" plus eight date digits plus "  50" followed by
        /// "0001,5". Longer values are not cut, so they shift every later column; an existing file
        /// is overwritten.
        /// </summary>
        public void GenerateFileAbsencesAndExtraHours(string fileName, DataTable dtData)
        {
            StreamWriter sw = File.CreateText(fileName);

            for (int i = 0; i < dtData.Rows.Count; i++)
            {
                string sline = "";

                string rhEmployeeNumber = dtData.Rows[i]["rhEmployeeNumber"].ToString();
                while (rhEmployeeNumber.Length < 6)
                    rhEmployeeNumber = " " + rhEmployeeNumber;
                sline += rhEmployeeNumber;

                sline += dtData.Rows[i]["type"].ToString();
                sline += Convert.ToDateTime(dtData.Rows[i]["date"]).ToString("yyyyMMdd");

                string code = dtData.Rows[i]["code"].ToString();
                while (code.Length < 3)
                    code = " " + code;
                sline += code;

                sline += dtData.Rows[i]["valueType"].ToString();

                string quantity = dtData.Rows[i]["quantity"].ToString();
                while (quantity.Length < 6)
                    quantity = "0" + quantity;
                sline += quantity;

                sw.WriteLine(sline);
            }

            if (sw != null)
                sw.Close();
        }

        #endregion
    }
}
