/*
 * Builds one employee's absences, vacations and extra hours for a date range into a single
 * DataTable, with three flags choosing which kinds to include. Two writers then render that table:
 * one as fixed-width text lines, the other as a spreadsheet through UtilsHelper.GenerateExcelFile.
 * Both writers read the column names GetData creates. Work-resume data fetched once in GetData
 * gives vacations their duration and gates extra hours when approval is required.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using track.infrastructure.logging;
using ClosedXML.Excel;
using track.domain.Entities;
using track.domain.Helpers;
using track.domain;
using track.application.Dtos.Aggregates;
using track.application.Models;

namespace track.application.Logic.ImportExport
{
    public class LogicImportExport
    {
        #region Auxiliar

        /// <summary>
        /// Shared context set once by the constructor; it gives access to repositories, cached
        /// tables, parameters and CrudService.
        /// </summary>
        Interfaces.ILogicContext _logic;

        public LogicImportExport(Interfaces.ILogicContext logic)
        {
            _logic = logic;
        }

        /// <summary>
        /// Each row carries quantity both as a comma-decimal string and split into whole hours and
        /// minutes, plus the company number. Type is "F" for absences, empty for vacations and "R"
        /// for extra hours. allowanceDiscount is 0 for absences and vacations and 1 for extra
        /// hours. An unknown employee returns the empty table, and a non-Guid idEmployee throws.
        /// </summary>
        public DataTable GetData(string idEmployee, DateTime startDate, DateTime endDate, bool absences, bool vacations, bool extraHours)
        {
            DataTable dtResult = new DataTable();
            dtResult.Columns.Add("rhEmployeeNumber", typeof(string));
            dtResult.Columns.Add("name", typeof(string));
            dtResult.Columns.Add("date", typeof(DateTime));
            dtResult.Columns.Add("type", typeof(string));
            dtResult.Columns.Add("code", typeof(string));
            dtResult.Columns.Add("quantity", typeof(string));
            dtResult.Columns.Add("hours", typeof(int));
            dtResult.Columns.Add("minutes", typeof(int));
            dtResult.Columns.Add("companyNumber", typeof(string));
            dtResult.Columns.Add("allowanceDiscount", typeof(int));

            Guid idEmp = Guid.Parse(idEmployee);
            var employee = _logic.AuxiliarTables.Employees.FirstOrDefault(e => e.IdEmployees == idEmp);
            if (employee == null)
                return dtResult;

            List<Guid> idEmployees = new List<Guid>() { idEmp };

            // Work resumes are loaded once, even when only absences are requested, and are reused
            // for every vacation and extra-hour lookup.
            List<WorkResumeAggregateDto> works =
                    _logic.WorkResumeRepository.GetWorkResumeAggregate(idEmployees, startDate, endDate, false, false, false, false, false, false, false);

            if (absences)
            {
                List<Dtos.Aggregates.AbsenceWithReasonDto> list = _logic.AbsenceRepository.GetAbsencesWithReasonListDto(idEmployees, startDate, endDate, null, 0, 1, true);
                if (list != null)
                {
                    foreach (var item in list)
                    {
                        // The hours column holds whole hours and minutes holds the remainder, so 1
                        // h 45 min gives quantity "1,75", hours 1 and minutes 45.
                        TimeSpan time = new TimeSpan(item.Hours, item.Minutes, 0);
                        double quantity = Math.Round(time.TotalHours, 2);

                        dtResult.Rows.Add(employee.RhEmployeeNumber, employee.Name, item.StartDate,
                            "F", item.Reason.Code, quantity.ToString().Replace('.', ','), (int)time.TotalHours, time.Minutes, employee.CompanyNumber, 0);
                    }
                }
            }

            if (vacations)
            {
                List<VacationDto> vacationsSpan = _logic.VacationRepository.GetVacationListDto(idEmployees, startDate, endDate, 1);

                if (vacationsSpan != null)
                {

                    foreach (var vacation in vacationsSpan)
                    {
                        int minHour = 0;
                        int minMinute = 0;
                        DateTime datevacation = vacation.StartDate;
                        // A vacation's duration is that day's minimum work hours; with no work
                        // resume for the day it is exported as 0 h 0 min.
                        var work = works.FirstOrDefault(wr => wr.Employee.IdEmployees == idEmp && wr.WorkResume.Date.Date == vacation.DateOfProccess.Date);
                        if (work != null)
                        {
                            var minHourToTimeSpan = work.WorkResume.MinWorkHoursTimeSpan;

                            // Vacations shorter than one day get half the daily minimum, so 8 h
                            // becomes 4 h and 7 h 30 min becomes 3 h 45 min.
                            if (vacation.NumberDays < 1)
                                minHourToTimeSpan = TimeSpan.FromTicks(minHourToTimeSpan.Ticks / 2);

                            minHour = minHourToTimeSpan.Hours;

                            minMinute = minHourToTimeSpan.Minutes;
                        }

                        // The quantity for a vacation is always "1", while its hours and minutes
                        // carry the duration computed above.
                        dtResult.Rows.Add(employee.RhEmployeeNumber, employee.Name, datevacation, "", _logic.Parameters.ParametersDto.VacationsCode, "1", minHour, minMinute, employee.CompanyNumber, 0);

                    }

                }
            }

            if (extraHours)
            {
                List<ExtraHourDto> extraHoursList = _logic.CrudService.GetByFilters<ExtraHourDto>(new Models.CrudFilter[] { Models.CrudFilter.In("IdEmployees", idEmployees), Models.CrudFilter.Between("Date", startDate, endDate) }).OrderBy(x => x.Date).ToList();

                if (extraHoursList != null && extraHoursList.Count > 0)
                {
                    int minHoursToExport = _logic.Core.GetMinExtraHoursToExport(employee);

                    foreach (var extraHour in extraHoursList)
                    {
                        // Here approval needs a work resume for the day that is flagged
                        // ExtraHoursAproved and shows a positive extra-hours span; otherwise the
                        // record is skipped.
                        if (_logic.Parameters.ParametersDto.ApprovalExtraHoursRequired)
                        {
                            var work = works.FirstOrDefault(wr => wr.Employee.IdEmployees == idEmp && wr.WorkResume.Date.Date == extraHour.DateOfProccess.Date);
                            if (work == null || !work.WorkResume.ExtraHoursAproved)
                                continue;

                            if (work.WorkResume.ExtraHoursToDisplayTimeSpan.TotalMinutes <= 0)
                                continue;
                        }

                        string quantity = extraHour.Quantity.ToString();

                        // This applies the same threshold as the other exporter: only the excess
                        // over minHoursToExport is exported, and records at or below it are
                        // skipped.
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
                            d = Math.Round(Conversions.GetDouble(quantity), 2);
                        }
                        catch (Exception ex)
                        {
                            AppLog.Log.Error("", ex);
                        }

                        if (d > 0)
                        {
                            // Decimal hours are split into hour and minute parts with seconds
                            // dropped, so 1.75 gives 1 and 45, and 1.33 gives 1 and 19.
                            TimeSpan time = TimeSpan.FromHours(d);
                            int hours = time.Hours;
                            int minutes = time.Minutes;

                            // An extra-hour type missing from the cache yields an empty code
                            // rather than failing the row.
                            dtResult.Rows.Add(employee.RhEmployeeNumber, employee.Name, extraHour.DateOfProccess,
                                "R", _logic.AuxiliarTables.TypeExtraHours.FirstOrDefault(x => x.IdTypeExtraHours == extraHour.IdTypeExtraHours)?.Code ?? string.Empty, d.ToString().Replace('.', ','), hours, minutes, employee.CompanyNumber, 1);
                        }
                    }
                }
            }

            return dtResult;
        }

        #endregion

        #region Export

        /// <summary>
        /// gestao de ponto
        /// </summary>
        public void GenerateFilePowerGest(string fileName, DataTable dtData)
        {
            // Each row becomes one line with the employee number right-aligned to 6 with spaces,
            // the date as yyyyMMdd, the type and the code right-aligned to 3. These are followed
            // by fourteen zeros, the hours zero-padded to 4 and the minutes zero-padded to 2. For
            // example "42" with an empty type, code "12", 4 h and 0 min gives "    42", eight date
            // digits, " 12", the zeros, then "000400". Longer values are not truncated; an
            // existing file is overwritten.
            StreamWriter sw = File.CreateText(fileName);

            for (int i = 0; i < dtData.Rows.Count; i++)
            {
                string sline = "";

                string rhEmployeeNumber = dtData.Rows[i]["rhEmployeeNumber"].ToString();
                while (rhEmployeeNumber.Length < 6)
                    rhEmployeeNumber = " " + rhEmployeeNumber;
                sline += rhEmployeeNumber;

                sline += Convert.ToDateTime(dtData.Rows[i]["date"]).ToString("yyyyMMdd");

                sline += dtData.Rows[i]["type"].ToString();

                string code = dtData.Rows[i]["code"].ToString();
                while (code.Length < 3)
                    code = " " + code;
                sline += code;

                // This is a fixed filler block of fourteen zeros that sits between the code and
                // the hours.
                sline += "00000000000000";

                string hour = dtData.Rows[i]["hours"].ToString();
                while (hour.Length < 4)
                    hour = "0" + hour;
                sline += hour;

                string minute = dtData.Rows[i]["minutes"].ToString();
                while (minute.Length < 2)
                    minute = "0" + minute;
                sline += minute;

                sw.WriteLine(sline);
            }

            if (sw != null)
                sw.Close();
        }

        /// <summary>
        /// Maps each row onto the spreadsheet's column set, with RESERVADO left blank and
        /// TipoProcessamento fixed at 1. A null or empty table produces no file, and any exception
        /// is logged and swallowed, so callers get no failure signal.
        /// </summary>
        public void GenerateFileCentralGest(string fileName, DataTable dtData)
        {
            try
            {
                if (dtData != null && dtData.Rows.Count > 0)
                {
                    AppLog.Log.Debug("FileName: " + fileName);

                    DataTable dtExcel = new DataTable();
                    dtExcel.Columns.Add("RESERVADO", typeof(string));
                    dtExcel.Columns.Add("ABONODESC", typeof(int));
                    dtExcel.Columns.Add("CODABDESC", typeof(string));
                    dtExcel.Columns.Add("CODEMP", typeof(string));
                    dtExcel.Columns.Add("DATAREMUN", typeof(DateTime));
                    dtExcel.Columns.Add("Quantidade", typeof(string));
                    dtExcel.Columns.Add("TipoProcessamento", typeof(int));
                    dtExcel.Columns.Add("NEMPRESA", typeof(string));

                    for (int i = 0; i < dtData.Rows.Count; i++)
                    {
                        // The date is reduced to its day part, while the quantity keeps the
                        // comma-decimal text built by GetData.
                        dtExcel.Rows.Add(
                            "",
                            Conversions.GetInt(dtData.Rows[i]["allowanceDiscount"]),
                            dtData.Rows[i]["code"].ToString(),
                            dtData.Rows[i]["rhEmployeeNumber"].ToString(),
                            Conversions.GetDateTime(dtData.Rows[i]["date"]).Date,
                            dtData.Rows[i]["quantity"].ToString(),
                            1,
                            dtData.Rows[i]["companyNumber"].ToString());
                    }

                    UtilsHelper.GenerateExcelFile(_logic, fileName, dtExcel);
                }
            }
            catch (Exception ex)
            {
                AppLog.Log.Error("", ex);
            }
        }

        #endregion
    }
}
