/*
 * Builds a per-day hours balance report for a list of employees into two DataTables passed by
 * reference. The first table gets one row per employee per day, with worked, extra, absence and
 * difference times, a running balance and a details text. The second gets one row per distinct
 * employee. When the demo parameter is set, both tables are filled with fixed sample rows and the
 * method returns. Otherwise it parses the comma-separated ids into Guids, loads work-summary
 * aggregates through the context, and walks them keeping shared state: the current employee, the
 * next day still to be written, and a running balance in minutes. It fills any skipped days with
 * rest or holiday rows and resets that state when the employee id changes, so it relies on the
 * records arriving grouped by employee and ordered by date.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using track.application.Dtos.Aggregates;
using track.application.Helpers;
using track.application.Interfaces;
using track.domain;
using track.domain.Constants;
using track.domain.Entities;
using track.infrastructure.logging;

namespace track.application.Reporting
{
    /// <summary>
    /// Class that defines the business rules relationed with balance report
    /// </summary>
    public class logicReportBalance
    {
        #region Public Methods

        /// <summary>
        /// Get balance report
        /// </summary>
        public static void ConsultData(ILogicContext pLogic, string idEmployeeslist, DateTime searchStart, DateTime searchStop, bool showAbsences, bool showVacations, ref DataTable result, ref DataTable selectedEmployees, bool useFilterDate = false)
        {
            // Everything, including building the tables, sits inside this try. Any exception is
            // logged at the end and swallowed, so the caller gets whatever rows were added before
            // the failure and no error signal.
            try
            {
                // Each call replaces the caller's tables with new ones. Apart from the date
                // column, every value column is a string because the times are preformatted here.
                // DataTable converts each value to its column type when a row is added, so the int
                // employee number written later lands as text in "number".
                result = new DataTable();
                result.Columns.Add("idEmployee", typeof(string));
                result.Columns.Add("number", typeof(string));
                result.Columns.Add("name", typeof(string));
                result.Columns.Add("depName", typeof(string));
                result.Columns.Add("date", typeof(DateTime));
                result.Columns.Add("normal", typeof(string));
                result.Columns.Add("extra", typeof(string));
                result.Columns.Add("extraNight", typeof(string));
                result.Columns.Add("absence", typeof(string));
                result.Columns.Add("fault", typeof(string));
                result.Columns.Add("difference", typeof(string));
                result.Columns.Add("accumulated", typeof(string));
                result.Columns.Add("details", typeof(string));

                // One row per employee seen. The number column here is int, so the demo's string
                // numbers are converted on insert. Rows added with four values leave
                // rhEmployeeNumber as DBNull.
                selectedEmployees = new DataTable();
                selectedEmployees.Columns.Add("idEmployee", typeof(string));
                selectedEmployees.Columns.Add("number", typeof(int));
                selectedEmployees.Columns.Add("name", typeof(string));
                selectedEmployees.Columns.Add("depName", typeof(string));
                selectedEmployees.Columns.Add("rhEmployeeNumber", typeof(string));

                // The demo flag short-circuits the whole report: the ids, search dates and show
                // flags are all ignored, and the same fixed rows are produced every time.
                if (pLogic.Parameters.ParametersDto.PortalUseDemo)
                {
                    // The sample rows follow the thirteen-column schema above in order. Date
                    // strings are parsed into the DateTime column on insert. Difference and
                    // accumulated use the same sign and three-digit-hour text the real path
                    // produces, and details separates entry from exit with non-breaking spaces.
                    result.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Carvalho", "Departamento Desenvolvimento Software", "2021-01-01 00:00", "00:00", "00:00", "00:00", "00:00", "00:00", "+000:00", "+000:00", "DIA FERIADO");
                    result.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Carvalho", "Departamento Desenvolvimento Software", "2021-01-02 00:00", "00:00", "00:00", "00:00", "00:00", "00:00", "+000:00", "+000:00", "DIA DE DESCANSO");
                    result.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Carvalho", "Departamento Desenvolvimento Software", "2021-01-03 00:00", "00:00", "00:00", "00:00", "00:00", "00:00", "+000:00", "+000:00", "DIA DE DESCANSO");
                    result.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Carvalho", "Departamento Desenvolvimento Software", "2021-01-04 00:00", "12:39", "04:39", "00:00", "00:00", "00:00", "+004:39", "+004:39", "E 04:51 \u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0S 19:30");
                    result.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Carvalho", "Departamento Desenvolvimento Software", "2021-01-05 00:00", "06:00", "00:00", "00:00", "00:00", "00:00", "-002:00", "+002:39", "E 08:00 \u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0S 14:00");
                    result.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Carvalho", "Departamento Desenvolvimento Software", "2021-01-06 00:00", "08:34", "00:34", "00:00", "00:00", "00:00", "+000:34", "+003:13", "E 04:57 \u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0S 13:31");
                    result.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Carvalho", "Departamento Desenvolvimento Software", "2021-01-07 00:00", "08:34", "00:34", "00:00", "00:00", "00:00", "+000:34", "+003:47", "E 04:57 \u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0S 13:31");
                    result.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Carvalho", "Departamento Desenvolvimento Software", "2021-01-08 00:00", "08:33", "00:33", "00:00", "00:00", "00:00", "+000:33", "+004:20", "E 04:57 \u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0S 13:30");
                    result.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Carvalho", "Departamento Desenvolvimento Software", "2021-01-09 00:00", "00:00", "00:00", "00:00", "00:00", "00:00", "+000:00", "+004:20", "DIA DE DESCANSO");
                    result.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Carvalho", "Departamento Desenvolvimento Software", "2021-01-10 00:00", "00:00", "00:00", "00:00", "00:00", "00:00", "+000:00", "+004:20", "DIA DE DESCANSO");
                    result.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Carvalho", "Departamento Desenvolvimento Software", "2021-01-11 00:00", "08:33", "00:33", "00:00", "00:00", "00:00", "+000:33", "+004:53", "E 04:58 \u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0S 13:31");
                    result.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Carvalho", "Departamento Desenvolvimento Software", "2021-01-12 00:00", "08:35", "00:35", "00:00", "00:00", "00:00", "+000:35", "+005:28", "E 04:56 \u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0S 13:31");
                    result.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Carvalho", "Departamento Desenvolvimento Software", "2021-01-13 00:00", "08:34", "00:34", "00:00", "00:00", "00:00", "+000:34", "+006:02", "E 04:57 \u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0S 13:31");
                    result.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Carvalho", "Departamento Desenvolvimento Software", "2021-01-14 00:00", "08:31", "00:31", "00:00", "00:00", "00:00", "+000:31", "+006:33", "E 04:58 \u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0S 13:29");
                    result.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Carvalho", "Departamento Desenvolvimento Software", "2021-01-15 00:00", "08:32", "00:32", "00:00", "00:00", "00:00", "+000:32", "+007:05", "E 05:28 \u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0S 14:00");
                    result.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Carvalho", "Departamento Desenvolvimento Software", "2021-01-16 00:00", "00:00", "00:00", "00:00", "00:00", "00:00", "+000:00", "+007:05", "DIA DE DESCANSO");
                    result.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Carvalho", "Departamento Desenvolvimento Software", "2021-01-17 00:00", "00:00", "00:00", "00:00", "00:00", "00:00", "+000:00", "+007:05", "DIA DE DESCANSO");
                    result.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Carvalho", "Departamento Desenvolvimento Software", "2021-01-18 00:00", "08:31", "00:31", "00:00", "00:00", "00:00", "+000:31", "+007:36", "E 05:29 \u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0S 14:00");
                    result.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Carvalho", "Departamento Desenvolvimento Software", "2021-01-19 00:00", "08:31", "00:31", "00:00", "00:00", "00:00", "+000:31", "+008:07", "E 04:59 \u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0S 13:30");
                    result.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Carvalho", "Departamento Desenvolvimento Software", "2021-01-20 00:00", "08:34", "00:34", "00:00", "00:00", "00:00", "+000:34", "+008:41", "E 04:56 \u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0S 13:30");
                    result.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Carvalho", "Departamento Desenvolvimento Software", "2021-01-21 00:00", "08:33", "00:33", "00:00", "00:00", "00:00", "+000:33", "+009:14", "E 04:57 \u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0S 13:30");
                    result.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Carvalho", "Departamento Desenvolvimento Software", "2021-01-22 00:00", "08:33", "00:33", "00:00", "00:00", "00:00", "+000:33", "+009:47", "E 04:58 \u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0S 13:31");
                    result.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Carvalho", "Departamento Desenvolvimento Software", "2021-01-23 00:00", "00:00", "00:00", "00:00", "00:00", "00:00", "+000:00", "+009:47", "DIA DE DESCANSO");
                    result.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Carvalho", "Departamento Desenvolvimento Software", "2021-01-24 00:00", "00:00", "00:00", "00:00", "00:00", "00:00", "+000:00", "+009:47", "DIA DE DESCANSO");
                    result.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Carvalho", "Departamento Desenvolvimento Software", "2021-01-25 00:00", "08:37", "00:37", "00:00", "00:00", "00:00", "+000:37", "+010:24", "E 05:55 \u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0S 14:32");
                    result.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Carvalho", "Departamento Desenvolvimento Software", "2021-01-26 00:00", "08:34", "00:34", "00:00", "00:00", "00:00", "+000:34", "+010:58", "E 05:56 \u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0S 14:30");
                    result.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Carvalho", "Departamento Desenvolvimento Software", "2021-01-27 00:00", "08:40", "00:40", "00:00", "00:00", "00:00", "+000:40", "+011:38", "E 05:56 \u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0S 14:36");
                    result.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Carvalho", "Departamento Desenvolvimento Software", "2021-01-28 00:00", "08:38", "00:38", "00:00", "00:00", "00:00", "+000:38", "+012:16", "E 05:55 \u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0S 14:33");
                    result.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Carvalho", "Departamento Desenvolvimento Software", "2021-01-29 00:00", "08:37", "00:37", "00:00", "00:00", "00:00", "+000:37", "+012:53", "E 04:57 \u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0S 13:34");
                    result.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Carvalho", "Departamento Desenvolvimento Software", "2021-01-30 00:00", "00:00", "00:00", "00:00", "00:00", "00:00", "+000:00", "+012:53", "DIA DE DESCANSO");
                    result.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Carvalho", "Departamento Desenvolvimento Software", "2021-01-31 00:00", "00:00", "00:00", "00:00", "00:00", "00:00", "+000:00", "+012:53", "DIA DE DESCANSO");
                    result.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Carvalho", "Departamento Desenvolvimento Software", "2021-02-01 00:00", "00:00", "00:00", "00:00", "00:00", "00:00", "-008:00", "-008:00", "AUSÊNCIA 4 - Baixa Médica");
                    result.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Carvalho", "Departamento Desenvolvimento Software", "2021-02-02 00:00", "00:00", "00:00", "00:00", "00:00", "00:00", "-008:00", "-016:00", "AUSÊNCIA 4 - Baixa Médica");
                    result.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Carvalho", "Departamento Desenvolvimento Software", "2021-02-03 00:00", "00:00", "00:00", "00:00", "00:00", "00:00", "-008:00", "-024:00", "AUSÊNCIA 4 - Baixa Médica");
                    result.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Carvalho", "Departamento Desenvolvimento Software", "2021-02-04 00:00", "00:00", "00:00", "00:00", "00:00", "00:00", "-008:00", "-032:00", "AUSÊNCIA 4 - Baixa Médica");
                    result.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Carvalho", "Departamento Desenvolvimento Software", "2021-02-05 00:00", "00:00", "00:00", "00:00", "00:00", "00:00", "-008:00", "-040:00", "AUSÊNCIA 4 - Baixa Médica");
                    result.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Carvalho", "Departamento Desenvolvimento Software", "2021-02-06 00:00", "00:00", "00:00", "00:00", "00:00", "00:00", "+000:00", "-040:00", "AUSÊNCIA 4 - Baixa Médica");
                    result.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Carvalho", "Departamento Desenvolvimento Software", "2021-02-07 00:00", "00:00", "00:00", "00:00", "00:00", "00:00", "+000:00", "-040:00", "AUSÊNCIA 4 - Baixa Médica");
                    result.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Carvalho", "Departamento Desenvolvimento Software", "2021-02-08 00:00", "00:00", "00:00", "00:00", "00:00", "00:00", "-008:00", "-048:00", "AUSÊNCIA 4 - Baixa Médica");
                    result.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Carvalho", "Departamento Desenvolvimento Software", "2021-02-09 00:00", "00:00", "00:00", "00:00", "00:00", "00:00", "-008:00", "-056:00", "AUSÊNCIA 4 - Baixa Médica");
                    result.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Carvalho", "Departamento Desenvolvimento Software", "2021-02-10 00:00", "00:00", "00:00", "00:00", "00:00", "00:00", "-008:00", "-064:00", "AUSÊNCIA 8 - Banco de Horas");
                    result.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Carvalho", "Departamento Desenvolvimento Software", "2021-02-11 00:00", "09:30", "01:30", "00:00", "00:00", "00:00", "+001:30", "0", "E 05:56 \u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0S 20:00");
                    result.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Carvalho", "Departamento Desenvolvimento Software", "2021-02-12 00:00", "11:23", "00:23", "03:00", "00:00", "00:00", "+003:23", "0", "E 05:00 \u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0S 23:00");
                    result.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Carvalho", "Departamento Desenvolvimento Software", "2021-02-13 00:00", "00:00", "00:00", "00:00", "00:00", "00:00", "+000:00", "0", "DIA DE DESCANSO");
                    result.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Carvalho", "Departamento Desenvolvimento Software", "2021-02-14 00:00", "00:00", "00:00", "00:00", "00:00", "00:00", "+000:00", "0", "DIA DE DESCANSO");
                    result.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Carvalho", "Departamento Desenvolvimento Software", "2021-02-15 00:00", "00:00", "00:00", "00:00", "00:00", "00:00", "+000:00", "0", "FÉRIAS");
                    result.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Carvalho", "Departamento Desenvolvimento Software", "2021-02-16 00:00", "00:00", "00:00", "00:00", "00:00", "00:00", "+000:00", "0", "DIA FERIADO");
                    result.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Carvalho", "Departamento Desenvolvimento Software", "2021-02-17 00:00", "11:56", "03:56", "00:00", "00:00", "00:00", "+003:56", "0", "E 04:59 \u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0S 18:00");
                    result.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Carvalho", "Departamento Desenvolvimento Software", "2021-02-18 00:00", "07:56", "00:00", "00:00", "00:00", "00:00", "-000:04", "0", "E 04:58 \u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0S 13:30");
                    result.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Carvalho", "Departamento Desenvolvimento Software", "2021-02-19 00:00", "07:55", "00:00", "00:00", "00:00", "00:00", "-000:05", "0", "E 04:59 \u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0S 13:30");
                    result.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Carvalho", "Departamento Desenvolvimento Software", "2021-02-20 00:00", "00:00", "00:00", "00:00", "00:00", "00:00", "+000:00", "0", "DIA DE DESCANSO");
                    result.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Carvalho", "Departamento Desenvolvimento Software", "2021-02-21 00:00", "00:00", "00:00", "00:00", "00:00", "00:00", "+000:00", "0", "DIA DE DESCANSO");
                    result.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Carvalho", "Departamento Desenvolvimento Software", "2021-02-22 00:00", "07:58", "00:00", "00:00", "00:00", "00:00", "-000:02", "0", "E 04:57 \u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0S 13:31");
                    result.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Carvalho", "Departamento Desenvolvimento Software", "2021-02-23 00:00", "07:59", "00:00", "00:00", "00:00", "00:00", "-000:01", "0", "E 04:59 \u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0S 13:31");
                    result.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Carvalho", "Departamento Desenvolvimento Software", "2021-02-24 00:00", "07:57", "00:00", "00:00", "00:00", "00:00", "-000:03", "0", "E 04:58 \u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0S 13:31");
                    result.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Carvalho", "Departamento Desenvolvimento Software", "2021-02-25 00:00", "07:57", "00:00", "00:00", "00:00", "00:00", "-000:03", "#VALOR!", "E 04:58 \u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0S 13:30");
                    result.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Carvalho", "Departamento Desenvolvimento Software", "2021-02-26 00:00", "07:58", "00:00", "00:00", "00:00", "00:00", "-000:02", "#VALOR!", "E 04:58 \u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0S 13:30");
                    result.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Carvalho", "Departamento Desenvolvimento Software", "2021-02-27 00:00", "00:00", "00:00", "00:00", "00:00", "00:00", "+000:00", "#VALOR!", "DIA DE DESCANSO");
                    result.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Carvalho", "Departamento Desenvolvimento Software", "2021-02-28 00:00", "00:00", "00:00", "00:00", "00:00", "00:00", "+000:00", "#VALOR!", "DIA DE DESCANSO");


                    // The second sample employee's rows use the same layout, appended after the
                    // first employee's so the rows stay grouped by employee.
                    result.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Paulo Mendes", "Departamento Desenvolvimento Software", "2021-01-01 00:00", "00:00", "00:00", "00:00", "00:00", "00:00", "+000:00", "+000:00", "DIA FERIADO");
                    result.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Paulo Mendes", "Departamento Desenvolvimento Software", "2021-01-02 00:00", "00:00", "00:00", "00:00", "00:00", "00:00", "+000:00", "+000:00", "DIA DE DESCANSO");
                    result.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Paulo Mendes", "Departamento Desenvolvimento Software", "2021-01-03 00:00", "00:00", "00:00", "00:00", "00:00", "00:00", "+000:00", "+000:00", "DIA DE DESCANSO");
                    result.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Paulo Mendes", "Departamento Desenvolvimento Software", "2021-01-04 00:00", "08:39", "00:39", "00:00", "00:00", "00:00", "+000:39", "+000:39", "E 04:51 \u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0S 13:30");
                    result.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Paulo Mendes", "Departamento Desenvolvimento Software", "2021-01-05 00:00", "08:31", "00:31", "00:00", "00:00", "00:00", "+000:31", "+001:10", "E 04:58 \u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0S 13:29");
                    result.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Paulo Mendes", "Departamento Desenvolvimento Software", "2021-01-06 00:00", "08:34", "00:34", "00:00", "00:00", "00:00", "+000:34", "+001:44", "E 04:56 \u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0S 13:30");
                    result.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Paulo Mendes", "Departamento Desenvolvimento Software", "2021-01-07 00:00", "08:33", "00:33", "00:00", "00:00", "00:00", "+000:33", "+002:17", "E 04:57 \u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0S 13:30");
                    result.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Paulo Mendes", "Departamento Desenvolvimento Software", "2021-01-08 00:00", "08:32", "00:32", "00:00", "00:00", "00:00", "+000:32", "+002:49", "E 04:57 \u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0S 13:29");
                    result.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Paulo Mendes", "Departamento Desenvolvimento Software", "2021-01-09 00:00", "00:00", "00:00", "00:00", "00:00", "00:00", "+000:00", "+002:49", "DIA DE DESCANSO");
                    result.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Paulo Mendes", "Departamento Desenvolvimento Software", "2021-01-10 00:00", "00:00", "00:00", "00:00", "00:00", "00:00", "+000:00", "+002:49", "DIA DE DESCANSO");
                    result.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Paulo Mendes", "Departamento Desenvolvimento Software", "2021-01-11 00:00", "08:33", "00:33", "00:00", "00:00", "00:00", "+000:33", "+003:22", "E 04:58 \u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0S 13:31");
                    result.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Paulo Mendes", "Departamento Desenvolvimento Software", "2021-01-12 00:00", "08:35", "00:35", "00:00", "00:00", "00:00", "+000:35", "+003:57", "E 04:54 \u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0S 13:29");
                    result.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Paulo Mendes", "Departamento Desenvolvimento Software", "2021-01-13 00:00", "08:33", "00:33", "00:00", "00:00", "00:00", "+000:33", "+004:30", "E 04:57 \u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0S 13:30");
                    result.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Paulo Mendes", "Departamento Desenvolvimento Software", "2021-01-14 00:00", "08:31", "00:31", "00:00", "00:00", "00:00", "+000:31", "+005:01", "E 04:57 \u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0S 13:28");
                    result.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Paulo Mendes", "Departamento Desenvolvimento Software", "2021-01-15 00:00", "08:02", "00:02", "00:00", "00:00", "00:00", "+000:02", "+005:03", "E 05:28 \u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0S 13:30");
                    result.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Paulo Mendes", "Departamento Desenvolvimento Software", "2021-01-16 00:00", "00:00", "00:00", "00:00", "00:00", "00:00", "+000:00", "+005:03", "DIA DE DESCANSO");
                    result.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Paulo Mendes", "Departamento Desenvolvimento Software", "2021-01-17 00:00", "00:00", "00:00", "00:00", "00:00", "00:00", "+000:00", "+005:03", "DIA DE DESCANSO");
                    result.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Paulo Mendes", "Departamento Desenvolvimento Software", "2021-01-18 00:00", "08:30", "00:30", "00:00", "00:00", "00:00", "+000:30", "+005:33", "E 05:29 \u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0S 13:59");
                    result.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Paulo Mendes", "Departamento Desenvolvimento Software", "2021-01-19 00:00", "08:30", "00:30", "00:00", "00:00", "00:00", "+000:30", "+006:03", "E 04:59 \u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0S 13:29");
                    result.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Paulo Mendes", "Departamento Desenvolvimento Software", "2021-01-20 00:00", "08:33", "00:33", "00:00", "00:00", "00:00", "+000:33", "+006:36", "E 04:56 \u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0S 13:29");
                    result.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Paulo Mendes", "Departamento Desenvolvimento Software", "2021-01-21 00:00", "08:33", "00:33", "00:00", "00:00", "00:00", "+000:33", "+007:09", "E 04:56 \u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0S 13:29");
                    result.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Paulo Mendes", "Departamento Desenvolvimento Software", "2021-01-22 00:00", "00:00", "00:00", "00:00", "00:00", "00:00", "+000:00", "+007:09", "AUSÊNCIA AF - Assistencia a filhos");
                    result.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Paulo Mendes", "Departamento Desenvolvimento Software", "2021-01-23 00:00", "00:00", "00:00", "00:00", "00:00", "00:00", "+000:00", "+007:09", "AUSÊNCIA AF - Assistencia a filhos");
                    result.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Paulo Mendes", "Departamento Desenvolvimento Software", "2021-01-24 00:00", "00:00", "00:00", "00:00", "00:00", "00:00", "+000:00", "+007:09", "AUSÊNCIA AF - Assistencia a filhos");
                    result.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Paulo Mendes", "Departamento Desenvolvimento Software", "2021-01-25 00:00", "00:00", "00:00", "00:00", "00:00", "00:00", "+000:00", "+007:09", "AUSÊNCIA AF - Assistencia a filhos");
                    result.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Paulo Mendes", "Departamento Desenvolvimento Software", "2021-01-26 00:00", "00:00", "00:00", "00:00", "00:00", "00:00", "+000:00", "+007:09", "AUSÊNCIA AF - Assistencia a filhos");
                    result.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Paulo Mendes", "Departamento Desenvolvimento Software", "2021-01-27 00:00", "00:00", "00:00", "00:00", "00:00", "00:00", "+000:00", "+007:09", "AUSÊNCIA AF - Assistencia a filhos");
                    result.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Paulo Mendes", "Departamento Desenvolvimento Software", "2021-01-28 00:00", "00:00", "00:00", "00:00", "00:00", "00:00", "+000:00", "+007:09", "AUSÊNCIA AF - Assistencia a filhos");
                    result.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Paulo Mendes", "Departamento Desenvolvimento Software", "2021-01-29 00:00", "00:00", "00:00", "00:00", "00:00", "00:00", "+000:00", "+007:09", "AUSÊNCIA AF - Assistencia a filhos");
                    result.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Paulo Mendes", "Departamento Desenvolvimento Software", "2021-01-30 00:00", "00:00", "00:00", "00:00", "00:00", "00:00", "+000:00", "+007:09", "AUSÊNCIA AF - Assistencia a filhos");
                    result.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Paulo Mendes", "Departamento Desenvolvimento Software", "2021-01-31 00:00", "00:00", "00:00", "00:00", "00:00", "00:00", "+000:00", "+007:09", "AUSÊNCIA AF - Assistencia a filhos");
                    result.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Paulo Mendes", "Departamento Desenvolvimento Software", "2021-02-01 00:00", "00:00", "00:00", "00:00", "00:00", "00:00", "+000:00", "+000:00", "AUSÊNCIA AF - Assistencia a filhos");
                    result.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Paulo Mendes", "Departamento Desenvolvimento Software", "2021-02-02 00:00", "00:00", "00:00", "00:00", "00:00", "00:00", "+000:00", "+000:00", "AUSÊNCIA AF - Assistencia a filhos");
                    result.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Paulo Mendes", "Departamento Desenvolvimento Software", "2021-02-03 00:00", "00:00", "00:00", "00:00", "00:00", "00:00", "+000:00", "+000:00", "AUSÊNCIA AF - Assistencia a filhos");
                    result.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Paulo Mendes", "Departamento Desenvolvimento Software", "2021-02-04 00:00", "00:00", "00:00", "00:00", "00:00", "00:00", "+000:00", "+000:00", "AUSÊNCIA AF - Assistencia a filhos");
                    result.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Paulo Mendes", "Departamento Desenvolvimento Software", "2021-02-05 00:00", "00:00", "00:00", "00:00", "00:00", "00:00", "+000:00", "+000:00", "AUSÊNCIA AF - Assistencia a filhos");
                    result.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Paulo Mendes", "Departamento Desenvolvimento Software", "2021-02-06 00:00", "00:00", "00:00", "00:00", "00:00", "00:00", "+000:00", "+000:00", "DIA DE DESCANSO");
                    result.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Paulo Mendes", "Departamento Desenvolvimento Software", "2021-02-07 00:00", "00:00", "00:00", "00:00", "00:00", "00:00", "+000:00", "+000:00", "DIA DE DESCANSO");
                    result.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Paulo Mendes", "Departamento Desenvolvimento Software", "2021-02-08 00:00", "08:32", "00:32", "00:00", "00:00", "00:00", "+000:32", "+000:32", "E 04:58 \u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0S 13:30");
                    result.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Paulo Mendes", "Departamento Desenvolvimento Software", "2021-02-09 00:00", "08:01", "00:01", "00:00", "00:00", "00:00", "+000:01", "+000:33", "E 04:57 \u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0S 13:29");
                    result.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Paulo Mendes", "Departamento Desenvolvimento Software", "2021-02-10 00:00", "07:55", "00:00", "00:00", "00:00", "00:00", "-000:05", "+000:28", "E 04:59 \u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0S 13:30");
                    result.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Paulo Mendes", "Departamento Desenvolvimento Software", "2021-02-11 00:00", "05:08", "00:00", "00:00", "00:00", "00:00", "#VALOR!", "#VALOR!", "E 08:58 \u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0S 18:00");
                    result.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Paulo Mendes", "Departamento Desenvolvimento Software", "2021-02-12 00:00", "08:30", "00:30", "00:00", "00:00", "00:00", "+000:30", "#VALOR!", "E 05:00 \u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0S 13:30");
                    result.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Paulo Mendes", "Departamento Desenvolvimento Software", "2021-02-13 00:00", "00:00", "00:00", "00:00", "00:00", "00:00", "+000:00", "#VALOR!", "DIA DE DESCANSO");
                    result.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Paulo Mendes", "Departamento Desenvolvimento Software", "2021-02-14 00:00", "00:00", "00:00", "00:00", "00:00", "00:00", "+000:00", "#VALOR!", "DIA DE DESCANSO");
                    result.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Paulo Mendes", "Departamento Desenvolvimento Software", "2021-02-15 00:00", "00:00", "00:00", "00:00", "00:00", "00:00", "+000:00", "#VALOR!", "FÉRIAS");
                    result.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Paulo Mendes", "Departamento Desenvolvimento Software", "2021-02-16 00:00", "00:00", "00:00", "00:00", "00:00", "00:00", "+000:00", "#VALOR!", "DIA FERIADO");
                    result.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Paulo Mendes", "Departamento Desenvolvimento Software", "2021-02-17 00:00", "04:51", "00:00", "00:00", "00:00", "00:00", "#VALOR!", "#VALOR!", "E 04:59 \u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0S 09:50");
                    result.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Paulo Mendes", "Departamento Desenvolvimento Software", "2021-02-18 00:00", "07:58", "00:00", "00:00", "00:00", "00:00", "-000:02", "#VALOR!", "E 04:58 \u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0S 13:29");
                    result.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Paulo Mendes", "Departamento Desenvolvimento Software", "2021-02-19 00:00", "07:55", "00:00", "00:00", "00:00", "00:00", "-000:05", "#VALOR!", "E 04:59 \u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0S 13:30");
                    result.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Paulo Mendes", "Departamento Desenvolvimento Software", "2021-02-20 00:00", "00:00", "00:00", "00:00", "00:00", "00:00", "+000:00", "#VALOR!", "DIA DE DESCANSO");
                    result.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Paulo Mendes", "Departamento Desenvolvimento Software", "2021-02-21 00:00", "00:00", "00:00", "00:00", "00:00", "00:00", "+000:00", "#VALOR!", "DIA DE DESCANSO");
                    result.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Paulo Mendes", "Departamento Desenvolvimento Software", "2021-02-22 00:00", "07:56", "00:00", "00:00", "00:00", "00:00", "-000:04", "#VALOR!", "E 04:57 \u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0S 13:31");
                    result.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Paulo Mendes", "Departamento Desenvolvimento Software", "2021-02-23 00:00", "07:57", "00:00", "00:00", "00:00", "00:00", "-000:03", "#VALOR!", "E 04:59 \u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0S 13:30");
                    result.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Paulo Mendes", "Departamento Desenvolvimento Software", "2021-02-24 00:00", "04:25", "00:00", "00:00", "00:00", "00:00", "#VALOR!", "#VALOR!", "E 04:58 \u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0S 09:59");
                    result.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Paulo Mendes", "Departamento Desenvolvimento Software", "2021-02-25 00:00", "04:20", "00:00", "00:00", "00:00", "00:00", "#VALOR!", "#VALOR!", "E 04:58 \u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0S 13:30");
                    result.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Paulo Mendes", "Departamento Desenvolvimento Software", "2021-02-26 00:00", "07:53", "00:00", "00:00", "00:00", "00:00", "-000:07", "#VALOR!", "E 04:59 \u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0S 13:29");
                    result.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Paulo Mendes", "Departamento Desenvolvimento Software", "2021-02-27 00:00", "00:00", "00:00", "00:00", "00:00", "00:00", "+000:00", "#VALOR!", "DIA DE DESCANSO");
                    result.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Paulo Mendes", "Departamento Desenvolvimento Software", "2021-02-28 00:00", "00:00", "00:00", "00:00", "00:00", "00:00", "+000:00", "#VALOR!", "DIA DE DESCANSO");

                    // The two ids match the sample rows above, so a consumer grouping result rows
                    // by selectedEmployees finds both. rhEmployeeNumber is left empty.
                    selectedEmployees.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Carvalho", "Departamento Desenvolvimento Software");
                    selectedEmployees.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Paulo Mendes", "Departamento Desenvolvimento Software");

                    // Returning here skips the repository path entirely.
                    return;
                }

                // Without useFilterDate, the query starts on the first of searchStart's month so
                // the monthly balance includes the earlier days. For example, a searchStart on the
                // 15th queries from the 1st: days 1 to 14 feed accumulatedMin but get no rows,
                // because rows are written only from searchStart on. With useFilterDate the
                // balance starts at searchStart itself.
                DateTime searchStartCompare = useFilterDate ? searchStart.Date : new DateTime(searchStart.Year, searchStart.Month, 1);

                // Splits on commas and drops empty entries, then trims spaces and surrounding
                // single quotes. Only entries that parse as Guids are kept, so "'a', ,x" keeps
                // only a valid "a". Invalid entries are dropped silently, and if none are valid an
                // empty list is passed on.
                var ids = idEmployeeslist.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                                        .Select(x => x.Trim().Trim(new char[] { '\'' }))
                                        .Where(x => Guid.TryParse(x, out Guid boj))
                                        .Select(Guid.Parse)
                                        .ToList();

                // The aggregate sequence is enumerated once by the loop below. Each element
                // supplies the WorkResume, Employee and Department data used for one day.
                var workResume = pLogic.WorkResumeRepository.GetWorkResumeAggregate(ids, searchStartCompare, searchStop, false, false, false, false, false, false, false);

                // An empty previous id marks the first record, so no flush of a previous employee
                // happens on it. previousDate below is kept as the next day still to be written
                // for the current employee: each record moves it to the day after its own date.
                string previousIdEmpl = "";
                
                DateTime previousDate = searchStart;                    // caso não existam registos, irá ser escrito a partir da data inicial (searchStart)
                // accumulatedMin holds the running value. accumulatedStr is always recomputed from
                // it after each change, or reset together with it.
                int accumulatedMin = 0;                                 // acumulado em minutos - movimentos efetivos - trabalho normal
                // These hold the values of the employee most recently read. The flush on an
                // employee change and the trailing fill after the loop both rely on them still
                // describing the previous employee.
                int number = 0;
                string name = "";
                string rhEmployeeNumber = "";
                string depName = "";
                string idEmpl = "";
                // The balance text has the form sign, at least three hour digits, colon, two
                // minute digits.
                string accumulatedStr = "+000:00";                      // string do acumulado

                // Records are handled one per employee-day. A change of employee id between
                // consecutive records is what triggers the flush below.
                foreach (var rec in workResume)
                {
                    // The string form of the id is used for comparisons, the DataTable filter, the
                    // holiday check and the later Guid.Parse calls.
                    idEmpl = rec.WorkResume.IdEmployee.ToString();

                    // On an employee change, the previous employee's remaining days up to
                    // searchStop are written first. Then the date cursor and balance are reset.
                    // number, name and depName still hold the previous employee's values here,
                    // because they are overwritten only after this block.
                    if (previousIdEmpl != "" && previousIdEmpl != idEmpl)
                    {
                        // funcionario diferente. completar os dias em falta até ao fim
                        if (searchStop > previousDate)
                        {
                            // dtaux walks day by day from the cursor, and basedt keeps the
                            // previous iteration's day to detect a month change. The loop stops
                            // before searchStop, so the stop day gets a row only if searchStop has
                            // a time of day after midnight.
                            DateTime dtaux = previousDate;
                            DateTime basedt = dtaux;
                            for (; dtaux < searchStop; dtaux = dtaux.AddDays(1))
                            {
                                // When the fill crosses into a new month, the balance starts again
                                // at zero. On the first iteration basedt equals dtaux, so nothing
                                // is reset.
                                if ((!useFilterDate) && dtaux.Month != basedt.Month)
                                {
                                    accumulatedMin = 0;
                                    accumulatedStr = "+000:00";
                                }

                                // Filler days are labelled as rest days unless the holiday check
                                // reports a holiday for that day and the previous employee.
                                string s = "DIA DE DESCANSO";
                                if (pLogic.Core.VerifyHolidays(dtaux, previousIdEmpl))
                                {
                                    s = "DIA FERIADO";
                                }

                                // Filler rows carry zero for every time column and a zero
                                // difference, and repeat the balance as it stands, which is zero
                                // after a month reset.
                                result.Rows.Add(previousIdEmpl, number, name, depName, dtaux, "00:00", "00:00", "00:00", "00:00", "00:00", "+000:00", accumulatedStr, s);
                                basedt = dtaux;
                            }
                        }
                        // The next employee starts writing from searchStart with a zero balance.
                        // Its days before searchStart still only feed the balance, because the gap
                        // fill below starts here.
                        previousDate = searchStart;
                        accumulatedMin = 0;
                        accumulatedStr = "+000:00";
                    }

                    // This date drives the gap fill, the month reset, and the decision whether the
                    // day is written or only counted.
                    var date = rec.WorkResume.Date;

                    // The employee fields are refreshed only now, after the flush above has used
                    // the old values.
                    number = rec.Employee.Number;
                    name = rec.Employee.Name;
                    rhEmployeeNumber = rec.Employee.RhEmployeeNumber;
                    depName = rec.Department.Name;

                    // An employee is added only on its first record: the DataTable filter finds an
                    // existing row by id, so later records for the same id add nothing.
                    if (selectedEmployees.Select($"idEmployee = '{idEmpl}'").Length == 0)
                    {
                        selectedEmployees.Rows.Add(idEmpl, number, name, depName, rhEmployeeNumber);
                    }

                    // This flag only adds the holiday prefix to the details text of the day's own
                    // row.
                    var isHoliday = rec.WorkResume.IsHoliday;

                    // existem dias em falta? escrever esses dias!
                    // escrever dias em falta até chegar ao dia em processamento
                    if (date > previousDate)
                    {
                        // Writes a filler row for each day between the cursor and this record's
                        // date. For example, a cursor on the 3rd and a record on the 6th give
                        // filler rows for the 3rd, 4th and 5th. When the cursor was reset to
                        // searchStart, nothing earlier than searchStart is filled.
                        DateTime dtaux = previousDate;
                        DateTime basedt = dtaux;
                        for (; dtaux < date; dtaux = dtaux.AddDays(1))
                        {
                            // Same monthly reset as in the flush: crossing into a new month inside
                            // a gap zeroes the balance.
                            if ((!useFilterDate) && dtaux.Month != basedt.Month)
                            {
                                accumulatedMin = 0;
                                accumulatedStr = "+000:00";
                            }

                            string s = "DIA DE DESCANSO";
                            if (pLogic.Core.VerifyHolidays(dtaux, idEmpl))
                            {
                                s = "DIA FERIADO";
                            }

                            // Gap rows use the current employee's id and details, with zero times
                            // and the carried balance.
                            result.Rows.Add(idEmpl, number, name, depName, dtaux, "00:00", "00:00", "00:00", "00:00", "00:00", "+000:00", accumulatedStr, s);

                            basedt = dtaux;
                        }
                    }
                    
                    // Zeroes the balance before adding this day's difference when the record falls
                    // in another month than the cursor. This can happen when the cursor was reset
                    // to searchStart and the record's month differs.
                    if ((!useFilterDate) && previousDate.Month != date.Month)
                    {
                        // Mudou o mês (porque não está escolhida a opção 'Considerar por data de filtro')
                        // reinicializar o acumulado - que é por mês
                        accumulatedMin = 0;
                        accumulatedStr = "+000:00";
                    }

                    // calcular o acumulado do trabalho normal
                    int expectedMin = (int)rec.WorkResume.HoursExpectedWork;
                    // Both values are truncated to int and treated as minutes. The day's
                    // difference, effective minus expected, is positive for extra time and
                    // negative for time missing.
                    int effectiveMin = (int)rec.WorkResume.FullEfectiveWorkHoursValue;

                    // valor efectivo de trabalho - horas esperadas => + correto | - em falta
                    accumulatedMin += effectiveMin - expectedMin;

                    // dias anteriores à data inicial: somar ao acumulado as ausências que contam como trabalho
                    if (showAbsences && date < searchStart)
                    {
                        // For days before searchStart, no row is written, so the absence block
                        // further down never runs for them. Their absences are read here for the
                        // whole calendar day, from midnight to one second before the next
                        // midnight.
                        var lAbsencesPrev = pLogic.AbsenceRepository.GetAbsencesWithReasonListDto(new List<Guid>() { Guid.Parse(idEmpl) }, date.Date, date.Date.AddDays(1).AddSeconds(-1), null, 0, 1, false);
                        // A null list simply adds nothing to the balance.
                        if (lAbsencesPrev != null)
                        {
                            foreach (var absPrev in lAbsencesPrev)
                            {
                                // Only absences that count for the balance and do not discount
                                // expected hours add to it. For example, 2 hours 30 minutes adds
                                // 150 minutes.
                                if (absPrev.Reason.CountBalanceReport && absPrev.Reason.DiscountFromExpectedHours == 0)
                                {
                                    accumulatedMin += absPrev.Hours * 60 + absPrev.Minutes;
                                }
                            }
                        }
                    }

                    // Formats the balance from minutes. The whole hours are taken without sign and
                    // padded to three digits, and the TimeSpan "mm" part is the absolute minute
                    // component. For example, -125 minutes gives TotalHours -2.08, so "002" and
                    // "05", giving "002:05" and then "-002:05".
                    var accumTime = TimeSpan.FromMinutes(accumulatedMin);
                    // The sign is removed here and added back below from TotalMinutes. This keeps
                    // a balance under one hour signed: -30 minutes has whole hours 0 and becomes
                    // "-000:30".
                    string absStr = ((int)accumTime.TotalHours).ToString().Replace("-", "");
                    while (absStr.Length < 3)
                    {
                        absStr = "0" + absStr;
                    }

                    // Balances of 1000 hours or more give four or more hour digits. The minutes
                    // always stay two digits.
                    accumulatedStr = string.Format("{0}:{1:mm}", absStr, accumTime);
                    while (accumulatedStr.Length < 6)
                    {
                        accumulatedStr = "0" + accumulatedStr;
                    }

                    // se for menor que 0, adicionar o simbolo -, caso contrario o simbolo +
                    if (accumTime.TotalMinutes < 0)
                    {
                        // A negative balance gets "-", while zero and positive balances get "+",
                        // so zero shows as "+000:00".
                        accumulatedStr = "-" + accumulatedStr;
                    }
                    else
                    {
                        accumulatedStr = "+" + accumulatedStr;
                    }

                    // Days before searchStart stop here: they have already been added to the
                    // balance and produce no row.
                    if (date >= searchStart)  /* escrever na db, apenas depois da data inicial */
                    {
                        // obter os movimentos
                        // criar maracação de expediente - simular obtenção de marcações a funcionar nos serviços
                        DataTable schedules = new DataTable();

                        // The call fills the schedules table by reference for this date and
                        // employee. The first and last movements in the list become the entry and
                        // exit shown in details.
                        List<MovementDto> moviments = pLogic.Core.GetMovimentsFromDate(date, idEmpl, true,
                            DateTime.Now, DateTime.Now, DateTime.Now, false, ref schedules);

                        // obter a data inicio e fim para poder validar os movimentos
                        // se usar o horario normal, o movimento deve começar nesse dia dai até terminar, todas as horas ao dia
                        DateTime dateOfEntry = date.Date;
                        // Together with dateOfEntry, this bounds the window used for the absence
                        // and vacation lookups. By default the window is the calendar day.
                        DateTime dateOfEndOfWorkDay;

                        // When the day has a schedule row whose id differs from
                        // AppIdentifiers.idSchedules, the window start moves to that schedule's
                        // day-change hour, and possibly back to the previous day. For example,
                        // hourToChangeDay 06:00 gives a window from 06:00 to 05:59:59 the next
                        // day. With startPreviousDay set, it runs from 06:00 the day before to
                        // 05:59:59 on the record's date.
                        if (schedules != null && schedules.Rows.Count > 0 && schedules.Rows[0]["idSchedules"].ToString() != AppIdentifiers.idSchedules.ToString())
                        {
                            // Defaults to midnight, so a missing or unreadable value leaves the
                            // window at the calendar day.
                            DateTime hourToChange = new DateTime(date.Year, date.Month, date.Day, 0, 0, 0);
                            bool startPrev = false;

                            // The empty catch keeps the default when the column is absent, DBNull
                            // or not convertible.
                            try
                            {
                                hourToChange = Convert.ToDateTime(schedules.Rows[0]["hourToChangeDay"]);
                            }
                            catch
                            {
                            }

                            // Same approach: an absent or unconvertible flag leaves startPrev
                            // false.
                            try
                            {
                                startPrev = Convert.ToBoolean(schedules.Rows[0]["startPreviousDay"]);
                            }
                            catch
                            {
                            }

                            // Only the hour and minute of the day-change value are used. Its date
                            // part is ignored.
                            dateOfEntry = dateOfEntry.AddHours(hourToChange.Hour).AddMinutes(hourToChange.Minute);

                            if (startPrev)
                            {
                                // a data de entrada começa no dia anterior
                                dateOfEntry = dateOfEntry.AddDays(-1);
                            }
                        }

                        // The window is always 24 hours minus one second from its start, inclusive
                        // at both ends.
                        dateOfEndOfWorkDay = dateOfEntry.AddDays(1).AddSeconds(-1);

                        // The details text is built in stages: entry, exit, holiday prefix,
                        // absence label and vacation label, each added only when its data applies.
                        string entranceAndExit = "";

                        if (moviments.Count > 0)
                        {
                            // A missing work code or the code "0" shows nothing after the time.
                            // Any other code is appended after a space.
                            string workCodeName = moviments[0].WorkCode ?? "";
                            if (workCodeName == "0")
                            {
                                workCodeName = "";
                            }

                            // The entry is the first movement's time, for example "E 08:00 " with
                            // a trailing space when there is no code.
                            entranceAndExit = "E " + moviments[0].Date.ToString("HH:mm") + " " + workCodeName;
                        }

                        string exit = "";

                        // An exit needs at least two movements and uses the last one. A single
                        // movement shows only an entry.
                        if (moviments.Count > 1)
                        {
                            string workCodeName = moviments[moviments.Count - 1].WorkCode ?? "";
                            if (workCodeName == "0")
                            {
                                workCodeName = "";
                            }

                            exit = "S " + moviments[moviments.Count - 1].Date.ToString("HH:mm") + " " + workCodeName;
                        }

                        if (entranceAndExit != "")
                        {
                            // Pads the entry to 20 characters so the exit starts at a fixed
                            // column. "E 08:00 " is 8 characters, so 12 spaces are added. An entry
                            // longer than 20 characters makes the count negative, and the
                            // resulting ArgumentOutOfRangeException goes to the outer catch, which
                            // ends the report there.
                            entranceAndExit = entranceAndExit + new string(' ', 20 - entranceAndExit.Length);
                        }

                        // With no movements both parts are empty, which lets the absence label
                        // below fill the details.
                        entranceAndExit = entranceAndExit + exit;

                        // The holiday prefix is added to whatever text exists, including an empty
                        // one.
                        if (isHoliday)
                        {
                            entranceAndExit = "DIA FERIADO " + entranceAndExit;
                        }

                        // The extra value starts as effective minus expected and can be negative.
                        // It becomes the difference column after counting absences are added. For
                        // example, 420 effective and 480 expected gives -60 minutes.
                        var tsNormal = TimeSpan.FromMinutes(effectiveMin);
                        var tsExtra = TimeSpan.FromMinutes(effectiveMin - expectedMin);
                        // These zero texts remain when absences are not requested or the lookup
                        // returns null.
                        string absences = "00:00";
                        string absFault = "00:00";

                        if (showAbsences)
                        {
                            // idEmpl came from a Guid, so this parse round-trips to the same
                            // value.
                            var idEmpl2 = Guid.Parse(idEmpl);
                            var l2 = new List<Guid>() { idEmpl2 };

                            // ignorar o dia se o funcionário já não existir
                            if (pLogic.AuxiliarTables.Employees.FirstOrDefault(e => e.IdEmployees == idEmpl2) == null)
                            {
                                // Skips the rest of the day, so no row is written and the cursor
                                // and previous id are not updated either. The day's difference has
                                // already been added to accumulatedMin, and the next record still
                                // sees the older previousDate and previousIdEmpl.
                                continue;
                            }

                            // Absences are read over the schedule window, which can span two
                            // calendar days when the day-change hour is not midnight.
                            var lAbsences = pLogic.AbsenceRepository.GetAbsencesWithReasonListDto(l2, dateOfEntry, dateOfEndOfWorkDay, null, 0, 1, false);

                            // se existirem ausências, adicionar essa informação
                            if (lAbsences != null)
                            {
                                // Three totals are kept. minutesAbsences holds every absence
                                // counted for the balance report. minutesAdd holds the part of
                                // those that does not discount expected hours, which is added back
                                // to the balance. minutesDes holds absences that are not counted
                                // but discount the balance, shown as the fault column.
                                int minutesAbsences = 0;
                                int minutesAdd = 0;
                                int minutesDes = 0;
                                foreach (var abs2 in lAbsences)
                                {
                                    // verificar o tipo de motivo de ausencia
                                    if (abs2.Reason.CountBalanceReport)
                                    {
                                        // contabilizar as horas de ausência
                                        minutesAbsences += abs2.Hours * 60 + abs2.Minutes;

                                        // For example, a 2-hour absence that counts and does not
                                        // discount gives 120 in both minutesAbsences and
                                        // minutesAdd. If it discounts expected hours, it appears
                                        // only in minutesAbsences.
                                        if (abs2.Reason.DiscountFromExpectedHours == 0)
                                        {
                                            // se descontar wuando falta a diferença de horas positivas...
                                            minutesAdd += abs2.Hours * 60 + abs2.Minutes;
                                        }
                                    }
                                    else if (abs2.Reason.DiscountBalanceReport)
                                    {
                                        // This is an else-if, so a reason flagged both to count
                                        // and to discount is treated only as counted.
                                        minutesDes += abs2.Hours * 60 + abs2.Minutes;
                                    }
                                }

                                // colocar as informações da ausência
                                if (entranceAndExit == "")
                                {
                                    // The absence label replaces the details only when there were
                                    // no movements and no holiday prefix, so a worked day keeps
                                    // its entry and exit.
                                    entranceAndExit = "AUSÊNCIA " + AbsenceHelper.BuildAbsenceInfo(lAbsences, false, true, false);
                                }

                                var absTime2 = TimeSpan.FromMinutes(minutesDes);
                                // The "hh" format shows the hour component, so totals of 24 hours
                                // or more lose the whole days. For example, 1500 minutes shows as
                                // "01:00".
                                absFault = absTime2.ToString(@"hh\:mm");


                                var absTime = TimeSpan.FromMinutes(minutesAbsences);
                                // Same format for the counted absences column.
                                absences = absTime.ToString(@"hh\:mm");

                                // somar ao acumulado e à diferença as ausências que contam como trabalho
                                accumulatedMin += minutesAdd;

                                // Adding the counting absences to the difference makes a fully
                                // covered day come out even. For example, 0 effective, 480
                                // expected and 480 minutes of such absence give a difference of
                                // zero.
                                tsExtra = tsExtra.Add(new TimeSpan(minutesAdd * TimeSpan.TicksPerMinute));

                                // The balance changed, so its text is rebuilt with the same
                                // padding and sign rules used above.
                                accumTime = TimeSpan.FromMinutes(accumulatedMin);
                                absStr = ((int)accumTime.TotalHours).ToString().Replace("-", "");
                                while (absStr.Length < 3)
                                {
                                    absStr = "0" + absStr;
                                }

                                accumulatedStr = string.Format("{0}:{1:mm}", absStr, accumTime);
                                while (accumulatedStr.Length < 6)
                                {
                                    accumulatedStr = "0" + accumulatedStr;
                                }

                                // se for menor que 0, adicionar o simbolo -, caso contrario o simbolo +
                                if (accumTime.TotalMinutes < 0)
                                {
                                    accumulatedStr = "-" + accumulatedStr;
                                }
                                else
                                {
                                    accumulatedStr = "+" + accumulatedStr;
                                }
                            }
                        }

                        // Vacation lookup failures are caught locally, so the day's row is still
                        // written without the vacation label.
                        try
                        {
                            // verificar se o dia tem férias, em caso afirmativo, escrever na coluna respetiva...
                            if (showVacations)
                            {
                                var l = new List<Guid>() { Guid.Parse(idEmpl) };
                                // Vacations are read from the window start's calendar date to the
                                // end value AppConstants.GetEndDay gives for that date. Only the
                                // first returned entry is inspected.
                                var lVacation = pLogic.VacationRepository.GetVacationListDto(l, dateOfEntry.Date, AppConstants.GetEndDay(dateOfEntry.Date), 1);
                                if (lVacation != null && lVacation.Count > 0)
                                {
                                    var numberDays = lVacation[0].NumberDays;

                                    // A separator is added only when details already hold entry,
                                    // exit, holiday or absence text.
                                    if (entranceAndExit != "")
                                    {
                                        entranceAndExit = entranceAndExit + " | ";
                                    }

                                    // A day count below 1 is labelled as half a vacation day.
                                    // Otherwise the full vacation label is used.
                                    if (numberDays < 1)
                                    {
                                        entranceAndExit = entranceAndExit + "1/2 FÉRIAS";
                                    }
                                    else
                                    {
                                        entranceAndExit = entranceAndExit + "FÉRIAS";
                                    }
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                            // The error is logged with an empty message and processing of the day
                            // continues.
                            AppLog.Log.Error("", exc);
                        }

                        // The difference uses the same format as the balance. For example, -4
                        // minutes gives "-000:04", and 90 minutes gives "+001:30".
                        absStr = ((int)tsExtra.TotalHours).ToString().Replace("-", "");
                        while (absStr.Length < 3)
                        {
                            absStr = "0" + absStr;
                        }

                        string difStr = string.Format("{0}:{1:mm}", absStr, tsExtra);
                        while (difStr.Length < 6)
                        {
                            difStr = "0" + difStr;
                        }

                        // se for menor que 0, adicionar o simbolo -, caso contrario o simbolo +
                        if (tsExtra.TotalMinutes < 0)
                        {
                            difStr = "-" + difStr;
                        }
                        else
                        {
                            difStr = "+" + difStr;
                        }

                        // The row takes the columns in schema order. The normal time uses the
                        // TimeSpan "hh" hour component, while the diurnal and night extra values
                        // are formatted as times of day.
                        result.Rows.Add(idEmpl, number, name, depName, date,
                            tsNormal.ToString(@"hh\:mm"), rec.WorkResume.ExtraDiurnal.ToString("HH:mm"), rec.WorkResume.ExtraNight.ToString("HH:mm"),
                            absences, absFault, difStr, accumulatedStr, entranceAndExit);
                    }

                    // The cursor only moves forward, to the day after this record. A second record
                    // with the same or an earlier date leaves it unchanged, but still writes its
                    // own row.
                    if (previousDate <= date)
                    {
                        previousDate = date.AddDays(1);

                        // When the next day falls in a new month, the balance is zeroed now, so
                        // the first day of that month starts from zero.
                        if ((!useFilterDate) && previousDate.Month != date.Month)
                        {
                            // Mudou o mês (porque não está escolhida a opção 'Considerar por data de filtro')
                            // reinicializar o acumulado - que é por mês
                            accumulatedMin = 0;
                            accumulatedStr = "+000:00";
                        }
                    }
                    // Updated last, so the change check on the next record compares against this
                    // record's employee.
                    previousIdEmpl = idEmpl;
                }

                // completar os dias em falta até ao fim
                if (searchStop > previousDate && number != 0)
                {
                    // The trailing fill covers the last employee up to searchStop. It runs only
                    // when number is non-zero: when no record was read, and also for a last
                    // employee whose number is 0.
                    DateTime dtaux = previousDate;
                    DateTime basedtAux = dtaux;
                    for (; dtaux < searchStop; dtaux = dtaux.AddDays(1))
                    {
                        // Only the text needs resetting here, because no more minutes are added
                        // after the loop.
                        if ((!useFilterDate) && dtaux.Month != basedtAux.Month)
                        {
                            accumulatedStr = "+000:00";
                        }

                        string s = "DIA DE DESCANSO";
                        // The holiday check uses the last employee's id, which idEmpl still holds
                        // after the loop.
                        if (pLogic.Core.VerifyHolidays(dtaux, idEmpl))
                        {
                            s = "DIA FERIADO";
                        }

                        // Trailing rows use the same zero-filled layout as the other filler rows.
                        result.Rows.Add(idEmpl, number, name, depName, dtaux, "00:00", "00:00", "00:00", "00:00", "00:00", "+000:00", accumulatedStr, s);

                        basedtAux = dtaux;
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged with an empty message. The tables passed by reference keep any rows added
                // so far.
                AppLog.Log.Error("", ex);
            }
        }

        #endregion Public Methods
    }
}
