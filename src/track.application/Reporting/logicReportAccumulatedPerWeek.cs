/*
 * Builds the per-day attendance table for an accumulated-per-week report. For each selected
 * employee it reads work-resume aggregates for the search range and turns each one into a summary
 * row: up to six entry/exit pairs, expected, effective, extra and late hours, absence text,
 * colours and an error flag. A date cursor that starts at searchStart moves forward through each
 * employee's rows. It fills gaps before each resume day, and after the last one, with
 * schedule-based rows when the report parameters ask for them. When a day's movements come from
 * more than one device, partial rows with their own summed time go in before that day's summary
 * row, and the summary row is flagged in the border column. Both output tables are created fresh
 * and handed back through the ref parameters, and result is also returned; when PortalUseDemo is
 * set, a fixed set of rows is loaded instead of querying repositories.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using track.application.Dtos;
using track.application.Dtos.Aggregates;
using track.application.Helpers;
using track.application.Interfaces;
using track.application.Models;
using track.domain.Constants;
using track.domain.Entities;
using track.infrastructure.logging;

namespace track.application.Reporting
{
    /// <summary>
    /// Holds only the static ConsultData and keeps no fields, so each call depends solely on its
    /// arguments and on what pLogic exposes.
    /// </summary>
    public class logicReportAccumulatedPerWeek
    {
        #region consultData v.a12

        /// <summary>
        /// Fills result and selectedEmployees and returns result. Rows are added as positional
        /// object arrays, so every row written anywhere below must supply 33 values in exactly the
        /// column order declared here. pLogic supplies the parameters, the work-resume, movement
        /// and absence repositories, the schedule and holiday service and the cached employee and
        /// department tables. Exceptions inside the try block are logged and swallowed, so the
        /// caller gets whatever rows were added before the failure instead of an exception.
        /// </summary>
        public static DataTable ConsultData(
            ILogicContext pLogic
            , ArrayList selectedIdEmployees
            , DateTime searchStart
            , DateTime searchStop
            , bool showColor
            , ref DataTable result
            , ref DataTable selectedEmployees)
        {
            // Each ArrayList item is converted to a Guid through its ToString text. This runs
            // before the try block, so a null item or text that is not a GUID throws straight to
            // the caller. Duplicate ids are not removed, so a repeated id makes the same employee
            // be processed and reported twice.
            var listOfSelectedIdEmployees = selectedIdEmployees.Cast<object>().Select(x => Guid.Parse(x.ToString())).ToList();

            // Assigning the ref parameter makes the caller's variable point to this new table, so
            // nothing it held before is reused. The value returned at the end is this same
            // instance.
            result = new DataTable();
            result.Columns.Add("idEmployee", typeof(string));
            // Employee number. In the canned rows it is given as text and converted by the
            // DataTable; in live rows it comes from the aggregate or from the cached employee
            // table.
            result.Columns.Add("number", typeof(int));
            result.Columns.Add("name", typeof(string));
            result.Columns.Add("depName", typeof(string));
            // Several rows can share one employee and date: the partial per-device rows of a day
            // are written first, followed by that day's summary row.
            result.Columns.Add("date", typeof(DateTime));
            // Filled from BusinessCalendarHelper.GetWeekDayName with a second argument of 0,
            // computed once per resume day or per filler day.
            result.Columns.Add("weekDayName", typeof(string));
            // Filled from BusinessCalendarHelper.GetWeekCalc for the row's date, both on resume
            // rows and on filler rows.
            result.Columns.Add("weekCalc", typeof(int));
            // The twelve movement columns hold six entry/exit pairs on summary rows. Partial
            // per-device rows instead place their times in reading order across all twelve,
            // regardless of entry or exit. Values are hour strings from DateTimeHelper, and a
            // trailing asterisk marks a movement after 23:59:59 of the resume date.
            result.Columns.Add("movEntry1", typeof(string));
            result.Columns.Add("movExit1", typeof(string));
            result.Columns.Add("movEntry2", typeof(string));
            result.Columns.Add("movExit2", typeof(string));
            result.Columns.Add("movEntry3", typeof(string));
            result.Columns.Add("movExit3", typeof(string));
            result.Columns.Add("movEntry4", typeof(string));
            result.Columns.Add("movExit4", typeof(string));
            result.Columns.Add("movEntry5", typeof(string));
            result.Columns.Add("movExit5", typeof(string));
            result.Columns.Add("movEntry6", typeof(string));
            result.Columns.Add("movExit6", typeof(string));
            // Text durations. Summary rows format them from the work resume, filler rows fill only
            // expectedHours, and partial rows fill only efectiveHours with their summed time.
            result.Columns.Add("expectedHours", typeof(string));
            result.Columns.Add("efectiveHours", typeof(string));
            result.Columns.Add("extraHours", typeof(string));
            // The late time from the work resume, formatted by the same helper as the other
            // durations. Filler and partial rows leave it empty.
            result.Columns.Add("late", typeof(string));
            // On summary rows this ends up holding the distinct device names of the day's
            // movements. Filler rows put the configured description for days without a schedule
            // here, and partial rows put the device name of their group.
            result.Columns.Add("extraInfo", typeof(string));
            // Text built by AbsenceHelper.BuildAbsenceInfo from the absences found in the day's
            // window. An empty value here is what lets an expected-over-effective shortfall count
            // as an error.
            result.Columns.Add("absenceInfo", typeof(string));
            // Stored as text: summary rows use bool.ToString, giving "True" or "False", while
            // filler and partial rows write lowercase "false".
            result.Columns.Add("hasErrors", typeof(string));
            // Numeric counterparts of the durations. Partial rows write their summed time in total
            // minutes, and HoursExtra is recomputed in minutes from the extra-hours text. The
            // other three are copied from the work resume as supplied.
            result.Columns.Add("HoursExpectedWork", typeof(float));
            result.Columns.Add("HoursEfectiveWork", typeof(float));
            result.Columns.Add("HoursLateTime", typeof(float));
            result.Columns.Add("HoursExtra", typeof(float));
            // The colours are passed through exactly as the parameters or absence reasons provide
            // them, whether hex codes or colour names. When no colour applies, black text on a
            // #CCCCCC background is the default.
            result.Columns.Add("textColor", typeof(string));
            result.Columns.Add("backColor", typeof(string));
            // Filler rows write "true", partial rows write "false", and summary rows write whether
            // partial rows were produced for that day.
            result.Columns.Add("border", typeof(string));

            // Second output table with one row per employee that had at least one work-resume row
            // in the range. It carries number, name, department and the HR number taken from the
            // aggregate.
            selectedEmployees = new System.Data.DataTable();
            selectedEmployees.Columns.Add("idEmployee", typeof(string));
            selectedEmployees.Columns.Add("number", typeof(int));
            selectedEmployees.Columns.Add("name", typeof(string));
            selectedEmployees.Columns.Add("depName", typeof(string));
            // Filled only on the live path. The canned rows below pass four values, so this column
            // stays null there.
            selectedEmployees.Columns.Add("rhEmployeeNumber", typeof(string));

            //apenas para visualizar dados da versao demo
            if (pLogic.Parameters.ParametersDto.PortalUseDemo)
            {
                #region temporário para visualizar carateristicas genericas

                // These canned rows ignore selectedIdEmployees, searchStart and searchStop
                // entirely. Numbers, flags and minute values written as strings are converted by
                // the DataTable to each column's type when the row is added, so the positional
                // order of the 33 columns still applies.
                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 1, 0, 0, 0), "Sex", "53", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "- Feriado", "", "false", "0", "0", "0", "0", "#000080", "#FF00FF", "true" });
                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 2, 0, 0, 0), "Sab", "53", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "false", "0", "0", "0", "0", "Black", "DarkGray", "true" });
                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 3, 0, 0, 0), "Dom", "53", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "false", "0", "0", "0", "0", "Black", "DarkGray", "true" });

                // The three rows with white background and "false" border imitate partial
                // per-device rows. The fourth row for the same date is the summary row with all
                // six times merged and border "True", the same layout the live path produces when
                // a day's movements span devices.
                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 4, 0, 0, 0), "Seg", "1", "04:51", "13:00", "", "", "", "", "", "", "", "", "", "", "", "08:08", "", "", "Terminal Horario", "", "false", "0", "0", "0", "0", "#000000", "#FFFFFF", "false" });
                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 4, 0, 0, 0), "Seg", "1", "14:00", "18:00", "", "", "", "", "", "", "", "", "", "", "", "04:00", "", "", "Administrador", "", "false", "0", "0", "0", "0", "#000000", "#FFFFFF", "false" });
                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 4, 0, 0, 0), "Seg", "1", "19:00", "19:30", "", "", "", "", "", "", "", "", "", "", "", "00:30", "", "", "Administrador", "", "false", "0", "0", "0", "0", "#000000", "#FFFFFF", "false" });
                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 4, 0, 0, 0), "Seg", "1", "04:51", "13:00", "14:00", "18:00", "19:00", "19:30", "", "", "", "", "", "", "08:00", "12:39", "04:39", "00:00", "Terminal Horario | Administrador", "", "False", "480", "759", "0", "279", "#000000", "#CCCCCC", "True" });

                // This row pairs absence text with the red colour pair. Its minute columns,
                // expected 480 against effective 360 with 120 late, are the numeric forms of the
                // 08:00, 06:00 and 02:00 texts in the same row.
                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 5, 0, 0, 0), "Ter", "1", "08:00", "14:00", "", "", "", "", "", "", "", "", "", "", "08:00", "06:00", "00:00", "02:00", "Administrador", "Falta Injustificada - 02:00 ()", "False", "480", "360", "120", "0", "#000000", "#FF0000", "False" });
                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 6, 0, 0, 0), "Qua", "1", "04:57", "13:31", "", "", "", "", "", "", "", "", "", "", "08:00", "08:34", "00:34", "00:00", "Terminal Horario", "", "False", "480", "514", "0", "34", "#000000", "#CCCCCC", "False" });
                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 7, 0, 0, 0), "Qui", "1", "04:57", "13:31", "", "", "", "", "", "", "", "", "", "", "08:00", "08:34", "00:34", "00:00", "Terminal Horario", "", "False", "480", "514", "0", "34", "#000000", "#CCCCCC", "False" });
                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 8, 0, 0, 0), "Sex", "1", "04:57", "13:30", "", "", "", "", "", "", "", "", "", "", "08:00", "08:33", "00:33", "00:00", "Terminal Horario", "", "False", "480", "513", "0", "33", "#000000", "#CCCCCC", "False" });


                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 9, 0, 0, 0), "Sab", "1", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "false", "0", "0", "0", "0", "Black", "DarkGray", "true" });
                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 10, 0, 0, 0), "Dom", "1", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "false", "0", "0", "0", "0", "Black", "DarkGray", "true" });

                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 11, 0, 0, 0), "Seg", "2", "04:58", "13:31", "", "", "", "", "", "", "", "", "", "", "08:00", "08:33", "00:33", "00:00", "Terminal Horario", "", "False", "480", "513", "0", "33", "#000000", "#CCCCCC", "False" });
                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 12, 0, 0, 0), "Ter", "2", "04:56", "13:31", "", "", "", "", "", "", "", "", "", "", "08:00", "08:35", "00:35", "00:00", "Terminal Horario", "", "False", "480", "515", "0", "35", "#000000", "#CCCCCC", "False" });
                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 13, 0, 0, 0), "Qua", "2", "04:57", "13:31", "", "", "", "", "", "", "", "", "", "", "08:00", "08:34", "00:34", "00:00", "Terminal Horario", "", "False", "480", "514", "0", "34", "#000000", "#CCCCCC", "False" });
                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 14, 0, 0, 0), "Qui", "2", "04:58", "13:29", "", "", "", "", "", "", "", "", "", "", "08:00", "08:31", "00:31", "00:00", "Terminal Horario", "", "False", "480", "511", "0", "31", "#000000", "#CCCCCC", "False" });
                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 15, 0, 0, 0), "Sex", "2", "05:28", "14:00", "", "", "", "", "", "", "", "", "", "", "08:00", "08:32", "00:32", "00:00", "Terminal Horario", "", "False", "480", "512", "0", "32", "#000000", "#CCCCCC", "False" });


                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 16, 0, 0, 0), "Sab", "2", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "false", "0", "0", "0", "0", "Black", "DarkGray", "true" });
                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 17, 0, 0, 0), "Dom", "2", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "false", "0", "0", "0", "0", "Black", "DarkGray", "true" });

                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 18, 0, 0, 0), "Seg", "3", "05:29", "14:00", "", "", "", "", "", "", "", "", "", "", "08:00", "08:31", "00:31", "00:00", "Terminal Horario", "", "False", "480", "511", "0", "31", "#000000", "#CCCCCC", "False" });
                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 19, 0, 0, 0), "Ter", "3", "04:59", "13:30", "", "", "", "", "", "", "", "", "", "", "08:00", "08:31", "00:31", "00:00", "Terminal Horario", "", "False", "480", "511", "0", "31", "#000000", "#CCCCCC", "False" });
                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 20, 0, 0, 0), "Qua", "3", "04:56", "13:30", "", "", "", "", "", "", "", "", "", "", "08:00", "08:34", "00:34", "00:00", "Terminal Horario", "", "False", "480", "514", "0", "34", "#000000", "#CCCCCC", "False" });
                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 21, 0, 0, 0), "Qui", "3", "04:57", "13:30", "", "", "", "", "", "", "", "", "", "", "08:00", "08:33", "00:33", "00:00", "Terminal Horario", "", "False", "480", "513", "0", "33", "#000000", "#CCCCCC", "False" });
                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 22, 0, 0, 0), "Sex", "3", "04:58", "13:31", "", "", "", "", "", "", "", "", "", "", "08:00", "08:33", "00:33", "00:00", "Terminal Horario", "", "False", "480", "513", "0", "33", "#000000", "#CCCCCC", "False" });


                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 23, 0, 0, 0), "Sab", "3", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "false", "0", "0", "0", "0", "Black", "DarkGray", "true" });
                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 24, 0, 0, 0), "Dom", "3", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "false", "0", "0", "0", "0", "Black", "DarkGray", "true" });

                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 25, 0, 0, 0), "Seg", "4", "05:55", "14:32", "", "", "", "", "", "", "", "", "", "", "08:00", "08:37", "00:37", "00:00", "Terminal Horario", "", "False", "480", "517", "0", "37", "#000000", "#CCCCCC", "False" });
                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 26, 0, 0, 0), "Ter", "4", "05:56", "14:30", "", "", "", "", "", "", "", "", "", "", "08:00", "08:34", "00:34", "00:00", "Terminal Horario | Administrador", "", "False", "480", "514", "0", "34", "#000000", "#CCCCCC", "False" });
                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 27, 0, 0, 0), "Qua", "4", "05:56", "14:36", "", "", "", "", "", "", "", "", "", "", "08:00", "08:40", "00:40", "00:00", "Terminal Horario", "", "False", "480", "520", "0", "40", "#000000", "#CCCCCC", "False" });
                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 28, 0, 0, 0), "Qui", "4", "05:55", "14:33", "", "", "", "", "", "", "", "", "", "", "08:00", "08:38", "00:38", "00:00", "Terminal Horario", "", "False", "480", "518", "0", "38", "#000000", "#CCCCCC", "False" });
                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 29, 0, 0, 0), "Sex", "4", "04:57", "13:34", "", "", "", "", "", "", "", "", "", "", "08:00", "08:37", "00:37", "00:00", "Terminal Horario", "", "False", "480", "517", "0", "37", "#000000", "#CCCCCC", "False" });


                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 30, 0, 0, 0), "Sab", "4", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "false", "0", "0", "0", "0", "Black", "DarkGray", "true" });
                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 31, 0, 0, 0), "Dom", "4", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "false", "0", "0", "0", "0", "Black", "DarkGray", "true" });

                // Absence days leave every movement column empty and take their colours from the
                // absence reason, as the live path does with the first absence of the day.
                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 01, 0, 0, 0), "Seg", "5", "", "", "", "", "", "", "", "", "", "", "", "", "08:00", "00:00", "00:00", "00:00", "", "Baixa Médica - 08:00 ( )", "False", "480", "0", "0", "0", "#FF8000", "#8080FF", "False" });
                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 02, 0, 0, 0), "Ter", "5", "", "", "", "", "", "", "", "", "", "", "", "", "08:00", "00:00", "00:00", "00:00", "", "Baixa Médica - 08:00 ( )", "False", "480", "0", "0", "0", "#FF8000", "#8080FF", "False" });
                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 03, 0, 0, 0), "Qua", "5", "", "", "", "", "", "", "", "", "", "", "", "", "08:00", "00:00", "00:00", "00:00", "", "Baixa Médica - 08:00 ( )", "False", "480", "0", "0", "0", "#FF8000", "#8080FF", "False" });
                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 04, 0, 0, 0), "Qui", "5", "", "", "", "", "", "", "", "", "", "", "", "", "08:00", "00:00", "00:00", "00:00", "", "Baixa Médica - 08:00 ( )", "False", "480", "0", "0", "0", "#FF8000", "#8080FF", "False" });
                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 05, 0, 0, 0), "Sex", "5", "", "", "", "", "", "", "", "", "", "", "", "", "08:00", "00:00", "00:00", "00:00", "", "Baixa Médica - 08:00 ( )", "False", "480", "0", "0", "0", "#FF8000", "#8080FF", "False" });

                // Weekend days inside an absence period keep the absence colours but show 00:00
                // expected and 0 in the minute columns.
                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 06, 0, 0, 0), "Sab", "5", "", "", "", "", "", "", "", "", "", "", "", "", "00:00", "00:00", "00:00", "00:00", "", "Baixa Médica - 00:00 ( )", "False", "0", "0", "0", "0", "#FF8000", "#8080FF", "False" });
                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 07, 0, 0, 0), "Dom", "5", "", "", "", "", "", "", "", "", "", "", "", "", "00:00", "00:00", "00:00", "00:00", "", "Baixa Médica - 00:00 ( )", "False", "0", "0", "0", "0", "#FF8000", "#8080FF", "False" });



                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 8, 0, 0, 0), "Seg", "6", "", "", "", "", "", "", "", "", "", "", "", "", "08:00", "00:00", "00:00", "00:00", "", "Baixa Médica - 08:00 ( )", "False", "480", "0", "0", "0", "#FF8000", "#8080FF", "False" });
                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 9, 0, 0, 0), "Ter", "6", "", "", "", "", "", "", "", "", "", "", "", "", "08:00", "00:00", "00:00", "00:00", "", "Baixa Médica - 08:00 ( )", "False", "480", "0", "0", "0", "#FF8000", "#8080FF", "False" });
                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 10, 0, 0, 0), "Qua", "6", "", "", "", "", "", "", "", "", "", "", "", "", "08:00", "00:00", "00:00", "00:00", "", "Banco de Horas - 08:00 ( \u00A0)", "False", "480", "0", "0", "0", "#400000", "#FFFF00", "False" });
                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 11, 0, 0, 0), "Qui", "6", "05:56", "09:38", "14:32", "", "", "", "", "", "", "", "", "", "", "03:41", "", "", "Terminal Horario", "", "false", "0", "0", "0", "0", "#000000", "#FFFFFF", "false" });
                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 11, 0, 0, 0), "Qui", "6", "18:00", "18:30", "", "", "", "", "", "", "", "", "", "", "", "00:30", "", "", "Administrador", "", "false", "0", "0", "0", "0", "#000000", "#FFFFFF", "false" });
                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 11, 0, 0, 0), "Qui", "6", "19:00", "20:00", "", "", "", "", "", "", "", "", "", "", "", "01:00", "", "", "Administrador", "", "false", "0", "0", "0", "0", "#000000", "#FFFFFF", "false" });
                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 11, 0, 0, 0), "Qui", "6", "05:56", "09:38", "10:14", "14:32", "18:00", "18:30", "19:00", "20:00", "", "", "", "", "08:00", "09:30", "01:30", "00:00", "Terminal Horario | Administrador", "", "False", "480", "570", "0", "90", "#000000", "#CCCCCC", "True" });

                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 12, 0, 0, 0), "Sex", "6", "05:00", "09:19", "14:00", "18:00", "", "", "", "", "", "", "", "", "", "08:19", "", "", "Terminal Horario", "", "false", "0", "0", "0", "0", "#000000", "#FFFFFF", "false" });
                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 12, 0, 0, 0), "Sex", "6", "19:00", "22:00", "", "", "", "", "", "", "", "", "", "", "", "03:00", "", "", "Administrador", "", "false", "0", "0", "0", "0", "#000000", "#FFFFFF", "false" });
                // An entry with no matching exit leaves the exit column empty and the effective
                // time at 00:00. The pairwise summing on the live path gives the same result for
                // an odd trailing movement.
                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 12, 0, 0, 0), "Sex", "6", "23:00", "", "", "", "", "", "", "", "", "", "", "", "", "00:00", "", "", "Administrador", "", "false", "0", "0", "0", "0", "#000000", "#FFFFFF", "false" });
                // The summary row for this day has hasErrors "True", the state the live path sets
                // when entries and exits do not pair up.
                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 12, 0, 0, 0), "Sex", "6", "05:00", "09:19", "09:56", "14:00", "", "18:00", "19:00", "22:00", "23:00", "", "", "", "08:00", "11:23", "03:23", "00:00", "Terminal Horario | Administrador", "", "True", "480", "683", "0", "203", "#000000", "#CCCCCC", "True" });

                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 13, 0, 0, 0), "Sab", "6", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "false", "0", "0", "0", "0", "Black", "DarkGray", "true" });
                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 14, 0, 0, 0), "Dom", "6", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "false", "0", "0", "0", "0", "Black", "DarkGray", "true" });

                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 15, 0, 0, 0), "Seg", "7", "", "", "", "", "", "", "", "", "", "", "", "", "00:00", "00:00", "00:00", "00:00", "", "", "False", "0", "0", "0", "0", "#000000", "#FF8000", "False" });
                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 16, 0, 0, 0), "Ter", "7", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "- Feriado", "", "false", "0", "0", "0", "0", "#000080", "#FF00FF", "true" });
                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 17, 0, 0, 0), "Qua", "7", "04:59", "09:18", "13:29", "", "", "", "", "", "", "", "", "", "", "04:19", "", "", "Terminal Horario", "", "false", "0", "0", "0", "0", "#000000", "#FFFFFF", "false" });
                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 17, 0, 0, 0), "Qua", "7", "14:00", "18:00", "", "", "", "", "", "", "", "", "", "", "", "04:00", "", "", "Administrador", "", "false", "0", "0", "0", "0", "#000000", "#FFFFFF", "false" });
                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 17, 0, 0, 0), "Qua", "7", "04:59", "09:18", "09:52", "13:29", "14:00", "18:00", "", "", "", "", "", "", "08:00", "11:56", "03:56", "00:00", "Terminal Horario | Administrador", "", "False", "480", "716", "0", "236", "#000000", "#CCCCCC", "True" });

                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 18, 0, 0, 0), "Qui", "7", "04:58", "09:54", "10:30", "13:30", "", "", "", "", "", "", "", "", "08:00", "07:56", "00:00", "00:00", "Terminal Horario", "Falta Injustificada - 00:04 ()", "False", "480", "476", "0", "0", "#000000", "#FF0000", "False" });
                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 19, 0, 0, 0), "Sex", "7", "04:59", "09:17", "09:53", "13:30", "", "", "", "", "", "", "", "", "08:00", "07:55", "00:00", "00:00", "Terminal Horario", "Falta Injustificada - 00:05 ()", "False", "480", "475", "0", "0", "#000000", "#FF0000", "False" });


                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 20, 0, 0, 0), "Sab", "7", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "false", "0", "0", "0", "0", "Black", "DarkGray", "true" });
                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 21, 0, 0, 0), "Dom", "7", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "false", "0", "0", "0", "0", "Black", "DarkGray", "true" });


                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 22, 0, 0, 0), "Seg", "8", "04:57", "09:16", "09:52", "13:31", "", "", "", "", "", "", "", "", "08:00", "07:58", "00:00", "00:00", "Terminal Horario", "Falta Injustificada - 00:02 ()", "False", "480", "478", "0", "0", "#000000", "#FF0000", "False" });
                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 23, 0, 0, 0), "Ter", "8", "04:59", "09:48", "10:21", "13:31", "", "", "", "", "", "", "", "", "08:00", "07:59", "00:00", "00:00", "Terminal Horario", "Falta Injustificada - 00:01 ()", "False", "480", "479", "0", "0", "#000000", "#FF0000", "False" });
                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 24, 0, 0, 0), "Qua", "8", "04:58", "09:23", "09:59", "13:31", "", "", "", "", "", "", "", "", "08:00", "07:57", "00:00", "00:00", "Terminal Horario", "Falta Injustificada - 00:03 ()", "False", "480", "477", "0", "0", "#000000", "#FF0000", "False" });
                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 25, 0, 0, 0), "Qui", "8", "04:58", "09:17", "09:52", "13:30", "", "", "", "", "", "", "", "", "08:00", "07:57", "00:00", "00:00", "Terminal Horario", "Falta Injustificada - 00:03 ()", "False", "480", "477", "0", "0", "#000000", "#FF0000", "False" });
                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 26, 0, 0, 0), "Sex", "8", "04:58", "09:36", "10:10", "13:30", "", "", "", "", "", "", "", "", "08:00", "07:58", "00:00", "00:00", "Terminal Horario", "Falta Injustificada - 00:02 ()", "False", "480", "478", "0", "0", "#000000", "#FF0000", "False" });


                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 27, 0, 0, 0), "Sab", "8", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "false", "0", "0", "0", "0", "Black", "DarkGray", "true" });
                result.Rows.Add(new object[] { "83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 28, 0, 0, 0), "Dom", "8", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "false", "0", "0", "0", "0", "Black", "DarkGray", "true" });



                // The second canned employee repeats the same row patterns: filler days, plain
                // summary days, absences and days with shortfalls.
                result.Rows.Add(new object[] { "4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Inês Correia", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 1, 0, 0, 0), "Sex", "53", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "- Feriado", "", "false", "0", "0", "0", "0", "#000080", "#FF00FF", "true" });
                result.Rows.Add(new object[] { "4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Inês Correia", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 2, 0, 0, 0), "Sab", "53", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "false", "0", "0", "0", "0", "Black", "DarkGray", "true" });
                result.Rows.Add(new object[] { "4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Inês Correia", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 3, 0, 0, 0), "Dom", "53", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "false", "0", "0", "0", "0", "Black", "DarkGray", "true" });

                result.Rows.Add(new object[] { "4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Inês Correia", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 4, 0, 0, 0), "Seg", "1", "04:51", "13:30", "", "", "", "", "", "", "", "", "", "", "08:00", "08:39", "00:39", "00:00", "Terminal Horario | Administrador", "", "False", "480", "519", "0", "39", "#000000", "#CCCCCC", "False" });
                result.Rows.Add(new object[] { "4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Inês Correia", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 5, 0, 0, 0), "Ter", "1", "04:58", "13:29", "", "", "", "", "", "", "", "", "", "", "08:00", "08:31", "00:31", "00:00", "Terminal Horario", "", "False", "480", "511", "0", "31", "#000000", "#CCCCCC", "False" });
                result.Rows.Add(new object[] { "4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Inês Correia", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 6, 0, 0, 0), "Qua", "1", "04:56", "13:30", "", "", "", "", "", "", "", "", "", "", "08:00", "08:34", "00:34", "00:00", "Terminal Horario", "", "False", "480", "514", "0", "34", "#000000", "#CCCCCC", "False" });
                result.Rows.Add(new object[] { "4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Inês Correia", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 7, 0, 0, 0), "Qui", "1", "04:57", "13:30", "", "", "", "", "", "", "", "", "", "", "08:00", "08:33", "00:33", "00:00", "Terminal Horario | Administrador", "", "False", "480", "513", "0", "33", "#000000", "#CCCCCC", "False" });
                result.Rows.Add(new object[] { "4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Inês Correia", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 8, 0, 0, 0), "Sex", "1", "04:57", "13:29", "", "", "", "", "", "", "", "", "", "", "08:00", "08:32", "00:32", "00:00", "Terminal Horario", "", "False", "480", "512", "0", "32", "#000000", "#CCCCCC", "False" });


                result.Rows.Add(new object[] { "4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Inês Correia", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 9, 0, 0, 0), "Sab", "1", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "false", "0", "0", "0", "0", "Black", "DarkGray", "true" });
                result.Rows.Add(new object[] { "4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Inês Correia", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 10, 0, 0, 0), "Dom", "1", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "false", "0", "0", "0", "0", "Black", "DarkGray", "true" });

                result.Rows.Add(new object[] { "4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Inês Correia", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 11, 0, 0, 0), "Seg", "2", "04:58", "13:31", "", "", "", "", "", "", "", "", "", "", "08:00", "08:33", "00:33", "00:00", "Terminal Horario", "", "False", "480", "513", "0", "33", "#000000", "#CCCCCC", "False" });
                result.Rows.Add(new object[] { "4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Inês Correia", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 12, 0, 0, 0), "Ter", "2", "04:54", "13:29", "", "", "", "", "", "", "", "", "", "", "08:00", "08:35", "00:35", "00:00", "Terminal Horario", "", "False", "480", "515", "0", "35", "#000000", "#CCCCCC", "False" });
                result.Rows.Add(new object[] { "4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Inês Correia", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 13, 0, 0, 0), "Qua", "2", "04:57", "13:30", "", "", "", "", "", "", "", "", "", "", "08:00", "08:33", "00:33", "00:00", "Terminal Horario | Administrador", "", "False", "480", "513", "0", "33", "#000000", "#CCCCCC", "False" });
                result.Rows.Add(new object[] { "4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Inês Correia", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 14, 0, 0, 0), "Qui", "2", "04:57", "13:28", "", "", "", "", "", "", "", "", "", "", "08:00", "08:31", "00:31", "00:00", "Terminal Horario", "", "False", "480", "511", "0", "31", "#000000", "#CCCCCC", "False" });
                result.Rows.Add(new object[] { "4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Inês Correia", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 15, 0, 0, 0), "Sex", "2", "05:28", "13:30", "", "", "", "", "", "", "", "", "", "", "08:00", "08:02", "00:02", "00:00", "Terminal Horario | Administrador", "", "False", "480", "482", "0", "2", "#000000", "#CCCCCC", "False" });


                result.Rows.Add(new object[] { "4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Inês Correia", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 16, 0, 0, 0), "Sab", "2", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "false", "0", "0", "0", "0", "Black", "DarkGray", "true" });
                result.Rows.Add(new object[] { "4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Inês Correia", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 17, 0, 0, 0), "Dom", "2", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "false", "0", "0", "0", "0", "Black", "DarkGray", "true" });

                result.Rows.Add(new object[] { "4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Inês Correia", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 18, 0, 0, 0), "Seg", "3", "05:29", "13:59", "", "", "", "", "", "", "", "", "", "", "08:00", "08:30", "00:30", "00:00", "Terminal Horario", "", "False", "480", "510", "0", "30", "#000000", "#CCCCCC", "False" });
                result.Rows.Add(new object[] { "4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Inês Correia", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 19, 0, 0, 0), "Ter", "3", "04:59", "13:29", "", "", "", "", "", "", "", "", "", "", "08:00", "08:30", "00:30", "00:00", "Terminal Horario", "", "False", "480", "510", "0", "30", "#000000", "#CCCCCC", "False" });
                result.Rows.Add(new object[] { "4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Inês Correia", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 20, 0, 0, 0), "Qua", "3", "04:56", "13:29", "", "", "", "", "", "", "", "", "", "", "08:00", "08:33", "00:33", "00:00", "Terminal Horario", "", "False", "480", "513", "0", "33", "#000000", "#CCCCCC", "False" });
                result.Rows.Add(new object[] { "4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Inês Correia", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 21, 0, 0, 0), "Qui", "3", "04:56", "13:29", "", "", "", "", "", "", "", "", "", "", "08:00", "08:33", "00:33", "00:00", "Terminal Horario", "", "False", "480", "513", "0", "33", "#000000", "#CCCCCC", "False" });
                // An absence day with expected 00:00 and absence text keeps the reason's colours,
                // and its error flag stays "False".
                result.Rows.Add(new object[] { "4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Inês Correia", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 22, 0, 0, 0), "Sex", "3", "", "", "", "", "", "", "", "", "", "", "", "", "00:00", "00:00", "00:00", "00:00", "", "Assistencia a filhos - 08:00 (escolas fechadas. )", "False", "0", "0", "0", "0", "#00FFFF", "MistyRose", "False" });


                result.Rows.Add(new object[] { "4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Inês Correia", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 23, 0, 0, 0), "Sab", "3", "", "", "", "", "", "", "", "", "", "", "", "", "00:00", "00:00", "00:00", "00:00", "", "Assistencia a filhos - 00:00 (escolas fechadas. )", "False", "0", "0", "0", "0", "#00FFFF", "MistyRose", "False" });
                result.Rows.Add(new object[] { "4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Inês Correia", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 24, 0, 0, 0), "Dom", "3", "", "", "", "", "", "", "", "", "", "", "", "", "00:00", "00:00", "00:00", "00:00", "", "Assistencia a filhos - 00:00 (escolas fechadas. )", "False", "0", "0", "0", "0", "#00FFFF", "MistyRose", "False" });

                result.Rows.Add(new object[] { "4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Inês Correia", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 25, 0, 0, 0), "Seg", "4", "", "", "", "", "", "", "", "", "", "", "", "", "00:00", "00:00", "00:00", "00:00", "", "Assistencia a filhos - 08:00 (escolas fechadas. )", "False", "0", "0", "0", "0", "#00FFFF", "MistyRose", "False" });
                result.Rows.Add(new object[] { "4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Inês Correia", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 26, 0, 0, 0), "Ter", "4", "", "", "", "", "", "", "", "", "", "", "", "", "00:00", "00:00", "00:00", "00:00", "", "Assistencia a filhos - 08:00 (escolas fechadas. )", "False", "0", "0", "0", "0", "#00FFFF", "MistyRose", "False" });
                result.Rows.Add(new object[] { "4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Inês Correia", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 27, 0, 0, 0), "Qua", "4", "", "", "", "", "", "", "", "", "", "", "", "", "00:00", "00:00", "00:00", "00:00", "", "Assistencia a filhos - 08:00 (escolas fechadas. )", "False", "0", "0", "0", "0", "#00FFFF", "MistyRose", "False" });
                result.Rows.Add(new object[] { "4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Inês Correia", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 28, 0, 0, 0), "Qui", "4", "", "", "", "", "", "", "", "", "", "", "", "", "00:00", "00:00", "00:00", "00:00", "", "Assistencia a filhos - 08:00 (escolas fechadas. )", "False", "0", "0", "0", "0", "#00FFFF", "MistyRose", "False" });
                result.Rows.Add(new object[] { "4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Inês Correia", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 29, 0, 0, 0), "Sex", "4", "", "", "", "", "", "", "", "", "", "", "", "", "00:00", "00:00", "00:00", "00:00", "", "Assistencia a filhos - 08:00 (escolas fechadas. )", "False", "0", "0", "0", "0", "#00FFFF", "MistyRose", "False" });


                result.Rows.Add(new object[] { "4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Inês Correia", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 30, 0, 0, 0), "Sab", "4", "", "", "", "", "", "", "", "", "", "", "", "", "00:00", "00:00", "00:00", "00:00", "", "Assistencia a filhos - 00:00 (escolas fechadas. )", "False", "0", "0", "0", "0", "#00FFFF", "MistyRose", "False" });
                result.Rows.Add(new object[] { "4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Inês Correia", "Departamento Desenvolvimento Software", new DateTime(2021, 1, 31, 0, 0, 0), "Dom", "4", "", "", "", "", "", "", "", "", "", "", "", "", "00:00", "00:00", "00:00", "00:00", "", "Assistencia a filhos - 00:00 (escolas fechadas. )", "False", "0", "0", "0", "0", "#00FFFF", "MistyRose", "False" });

                result.Rows.Add(new object[] { "4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Inês Correia", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 01, 0, 0, 0), "Seg", "5", "", "", "", "", "", "", "", "", "", "", "", "", "00:00", "00:00", "00:00", "00:00", "", "Assistencia a filhos - 08:00 (escolas fechadas. )", "False", "0", "0", "0", "0", "#00FFFF", "MistyRose", "False" });
                result.Rows.Add(new object[] { "4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Inês Correia", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 02, 0, 0, 0), "Ter", "5", "", "", "", "", "", "", "", "", "", "", "", "", "00:00", "00:00", "00:00", "00:00", "", "Assistencia a filhos - 08:00 (escolas fechadas. )", "False", "0", "0", "0", "0", "#00FFFF", "MistyRose", "False" });
                result.Rows.Add(new object[] { "4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Inês Correia", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 03, 0, 0, 0), "Qua", "5", "", "", "", "", "", "", "", "", "", "", "", "", "00:00", "00:00", "00:00", "00:00", "", "Assistencia a filhos - 08:00 (escolas fechadas. )", "False", "0", "0", "0", "0", "#00FFFF", "MistyRose", "False" });
                result.Rows.Add(new object[] { "4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Inês Correia", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 04, 0, 0, 0), "Qui", "5", "", "", "", "", "", "", "", "", "", "", "", "", "00:00", "00:00", "00:00", "00:00", "", "Assistencia a filhos - 08:00 (escolas fechadas. )", "False", "0", "0", "0", "0", "#00FFFF", "MistyRose", "False" });
                result.Rows.Add(new object[] { "4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Inês Correia", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 05, 0, 0, 0), "Sex", "5", "", "", "", "", "", "", "", "", "", "", "", "", "00:00", "00:00", "00:00", "00:00", "", "Assistencia a filhos - 08:00 (escolas fechadas. )", "False", "0", "0", "0", "0", "#00FFFF", "MistyRose", "False" });


                result.Rows.Add(new object[] { "4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Inês Correia", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 06, 0, 0, 0), "Sab", "5", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "false", "0", "0", "0", "0", "Black", "DarkGray", "true" });
                result.Rows.Add(new object[] { "4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Inês Correia", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 07, 0, 0, 0), "Dom", "5", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "false", "0", "0", "0", "0", "Black", "DarkGray", "true" });



                result.Rows.Add(new object[] { "4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Inês Correia", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 8, 0, 0, 0), "Seg", "6", "04:58", "13:30", "", "", "", "", "", "", "", "", "", "", "08:00", "08:32", "00:32", "00:00", "Terminal Horario", "", "False", "480", "512", "0", "32", "#000000", "#CCCCCC", "False" });
                result.Rows.Add(new object[] { "4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Inês Correia", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 9, 0, 0, 0), "Ter", "6", "04:57", "09:01", "09:32", "13:29", "", "", "", "", "", "", "", "", "08:00", "08:01", "00:01", "00:00", "Terminal Horario", "", "False", "480", "481", "0", "1", "#000000", "#CCCCCC", "False" });
                result.Rows.Add(new object[] { "4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Inês Correia", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 10, 0, 0, 0), "Qua", "6", "04:59", "09:15", "09:51", "13:30", "", "", "", "", "", "", "", "", "08:00", "07:55", "00:00", "00:00", "Terminal Horario", "Falta Injustificada - 00:05 ()", "False", "480", "475", "0", "0", "#000000", "#FF0000", "False" });
                result.Rows.Add(new object[] { "4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Inês Correia", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 11, 0, 0, 0), "Qui", "6", "08:58", "09:35", "13:29", "18:00", "", "", "", "", "", "", "", "", "08:00", "05:08", "00:00", "02:58", "Terminal Horario | Administrador", "Falta Injustificada - 02:52 ()", "False", "480", "308", "178", "0", "#000000", "#FF0000", "False" });
                result.Rows.Add(new object[] { "4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Inês Correia", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 12, 0, 0, 0), "Sex", "6", "05:00", "13:30", "", "", "", "", "", "", "", "", "", "", "08:00", "08:30", "00:30", "00:00", "Terminal Horario", "", "False", "480", "510", "0", "30", "#000000", "#CCCCCC", "False" });


                result.Rows.Add(new object[] { "4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Inês Correia", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 13, 0, 0, 0), "Sab", "6", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "false", "0", "0", "0", "0", "Black", "DarkGray", "true" });
                result.Rows.Add(new object[] { "4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Inês Correia", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 14, 0, 0, 0), "Dom", "6", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "false", "0", "0", "0", "0", "Black", "DarkGray", "true" });


                result.Rows.Add(new object[] { "4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Inês Correia", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 15, 0, 0, 0), "Seg", "7", "", "", "", "", "", "", "", "", "", "", "", "", "00:00", "00:00", "00:00", "00:00", "", "", "False", "0", "0", "0", "0", "#000000", "#FF8000", "False" });
                result.Rows.Add(new object[] { "4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Inês Correia", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 16, 0, 0, 0), "Ter", "7", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "- Feriado", "", "false", "0", "0", "0", "0", "#000080", "#FF00FF", "true" });
                result.Rows.Add(new object[] { "4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Inês Correia", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 17, 0, 0, 0), "Qua", "7", "04:59", "09:50", "", "", "", "", "", "", "", "", "", "", "08:00", "04:51", "00:00", "00:00", "Terminal Horario", "Falta Injustificada - 00:10 () | Falta Injustificada - 02:59 ()", "False", "480", "291", "0", "0", "#000000", "#FF0000", "False" });
                result.Rows.Add(new object[] { "4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Inês Correia", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 18, 0, 0, 0), "Qui", "7", "04:58", "09:19", "09:52", "13:29", "", "", "", "", "", "", "", "", "08:00", "07:58", "00:00", "00:00", "Terminal Horario", "Falta Injustificada - 00:02 ()", "False", "480", "478", "0", "0", "#000000", "#FF0000", "False" });
                result.Rows.Add(new object[] { "4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Inês Correia", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 19, 0, 0, 0), "Sex", "7", "04:59", "09:17", "09:53", "13:30", "", "", "", "", "", "", "", "", "08:00", "07:55", "00:00", "00:00", "Terminal Horario", "Falta Injustificada - 00:05 ()", "False", "480", "475", "0", "0", "#000000", "#FF0000", "False" });


                result.Rows.Add(new object[] { "4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Inês Correia", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 20, 0, 0, 0), "Sab", "7", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "false", "0", "0", "0", "0", "Black", "DarkGray", "true" });
                result.Rows.Add(new object[] { "4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Inês Correia", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 21, 0, 0, 0), "Dom", "7", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "false", "0", "0", "0", "0", "Black", "DarkGray", "true" });


                result.Rows.Add(new object[] { "4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Inês Correia", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 22, 0, 0, 0), "Seg", "8", "04:57", "09:15", "09:53", "13:31", "", "", "", "", "", "", "", "", "08:00", "07:56", "00:00", "00:00", "Terminal Horario", "Falta Injustificada - 00:04 ()", "False", "480", "476", "0", "0", "#000000", "#FF0000", "False" });
                result.Rows.Add(new object[] { "4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Inês Correia", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 23, 0, 0, 0), "Ter", "8", "04:59", "09:11", "09:45", "13:30", "", "", "", "", "", "", "", "", "08:00", "07:57", "00:00", "00:00", "Terminal Horario", "Falta Injustificada - 00:03 ()", "False", "480", "477", "0", "0", "#000000", "#FF0000", "False" });
                result.Rows.Add(new object[] { "4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Inês Correia", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 24, 0, 0, 0), "Qua", "8", "04:58", "09:23", "09:59", "", "", "", "", "", "", "", "", "", "08:00", "04:25", "00:00", "00:00", "Terminal Horario", "Falta Injustificada - 00:37 ()", "True", "480", "265", "0", "0", "#000000", "#FF0000", "False" });
                result.Rows.Add(new object[] { "4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Inês Correia", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 25, 0, 0, 0), "Qui", "8", "04:58", "09:18", "13:30", "", "", "", "", "", "", "", "", "", "08:00", "04:20", "00:00", "00:00", "Terminal Horario", "Falta Injustificada - 00:42 () | Falta Injustificada - 02:58 ()", "True", "480", "260", "0", "0", "#000000", "#FF0000", "False" });
                result.Rows.Add(new object[] { "4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Inês Correia", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 26, 0, 0, 0), "Sex", "8", "04:59", "09:33", "10:10", "13:29", "", "", "", "", "", "", "", "", "08:00", "07:53", "00:00", "00:00", "Terminal Horario", "Falta Injustificada - 00:07 ()", "False", "480", "473", "0", "0", "#000000", "#FF0000", "False" });


                result.Rows.Add(new object[] { "4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Inês Correia", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 27, 0, 0, 0), "Sab", "8", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "false", "0", "0", "0", "0", "Black", "DarkGray", "true" });
                result.Rows.Add(new object[] { "4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Inês Correia", "Departamento Desenvolvimento Software", new DateTime(2021, 2, 28, 0, 0, 0), "Dom", "8", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "false", "0", "0", "0", "0", "Black", "DarkGray", "true" });


                #endregion

                // Only four values are supplied, so rhEmployeeNumber is left null for the canned
                // employees.
                selectedEmployees.Rows.Add("83af10a4-e22f-4436-bd5a-aa1357952787", "1000", "Rui Tavares", "Departamento Desenvolvimento Software");
                selectedEmployees.Rows.Add("4df8fc8c-585c-44bd-a972-e556c728e050", "1001", "Inês Correia", "Departamento Desenvolvimento Software");
                // Returning here skips the try block, so no repository, schedule or holiday lookup
                // runs for the canned data.
                return result;
            }

            // Everything from the repository read to the last filler row runs inside this try. The
            // catch below only logs, so partially filled tables reach the caller.
            try
            {
                // A single repository call fetches the aggregates for all selected employees over
                // the whole range, and the rows are then split per employee in memory. The seven
                // boolean arguments are all passed as false.
                List<WorkResumeAggregateDto> lstWorkResume = pLogic.WorkResumeRepository.GetWorkResumeAggregate(listOfSelectedIdEmployees, searchStart, searchStop, false, false, false, false, false, false, false);

                // Employees are handled in input-list order, so the output rows are grouped by
                // employee in that order. Within each group the filler, partial and summary rows
                // follow the cursor order.
                foreach (var idEmployees in listOfSelectedIdEmployees)
                {
                    // The string form is used for row values, for VerifyHolidays and for
                    // re-parsing into a Guid in the per-day repository queries.
                    var idEmployee = idEmployees.ToString();

                    // Rows are matched on the work resume's employee id. Gap detection compares
                    // each row's date with the cursor, so an employee's rows are expected in
                    // ascending date order.
                    var lstEmployeeWorkResume = lstWorkResume.Where(x => x.WorkResume.IdEmployee == idEmployees).ToList();

                    // number, name, rhEmployeeNumber and depName are overwritten by every
                    // work-resume row, so after the loop they hold the last row's data. If number
                    // is still 0, the trailing filler block knows that no row supplied employee
                    // data.
                    int number = 0;
                    string name = string.Empty;
                    string rhEmployeeNumber = string.Empty;
                    string depName = string.Empty;

                    // Cursor for the next day not yet reported. It moves one day past every
                    // work-resume row and one day for every filler day, and the trailing block
                    // continues from wherever it stopped.
                    DateTime dateToProccess = searchStart;

                    if (lstEmployeeWorkResume != null)
                    {
                        foreach (WorkResumeAggregateDto item in lstEmployeeWorkResume)
                        {
                            // Employee data comes from the aggregate of each row, and the last row
                            // processed wins.
                            number = item.Employee.Number;
                            name = item.Employee.Name;
                            //Especifico para cliente
                            rhEmployeeNumber = item.Employee.RhEmployeeNumber;
                            // The department name comes from the aggregate's Department, which is
                            // assumed to be present on every row.
                            depName = item.Department.Name;

                            // Date of the day this work resume summarises. Filler rows are written
                            // only for cursor days strictly before it.
                            var date = item.WorkResume.Date;

                            #region No work resume days: Checks if any day without work resume must be shown.

                            // Filler rows for the gap before this resume day are considered only
                            // when at least one of the two report parameters is set.
                            if (pLogic.Parameters.ParametersDto.AllDaysInReports || pLogic.Parameters.ParametersDto.ShowExpectedHoursInAllReportDays)
                            {
                                // Schedules are loaded from the day before the cursor to the end
                                // of the day after the resume date, and each gap day is looked up
                                // by its date part. The call is repeated for every work-resume
                                // row, so it costs one schedule query per resume row.
                                Dictionary<DateTime, ScheduleDto> dailySchedules = pLogic.Core.GetSchedulesDictionary(
                                    idEmployees
                                    , dateToProccess.AddDays(-1)
                                    , AppConstants.GetEndDay(date.AddDays(1))
                                    ,  false
                                    );

                                // Each pass writes or skips exactly one day and moves the cursor
                                // by one. The loop therefore ends on the first day that is not
                                // before the resume date.
                                while (dateToProccess < date)
                                {
                                    // Both stay empty unless ShowExpectedHoursInAllReportDays is
                                    // set. An empty expected-hours string is also what makes the
                                    // row be dropped when AllDaysInReports is off.
                                    string dayExpectedHours = "";
                                    string dayAbsenceInfo = "";

                                    // Expected hours are filled only when the date has a schedule
                                    // entry, the employee has a schedule that day, and
                                    // VerifyHolidays reports no holiday.
                                    if (pLogic.Parameters.ParametersDto.ShowExpectedHoursInAllReportDays)
                                    {
                                        // The default absence window is the calendar day, from
                                        // 00:00:00 to 23:59:59. A schedule found below replaces it
                                        // with the schedule's own start and end.
                                        DateTime dayStartOfDay = dateToProccess.Date;
                                        DateTime dayEndOfDay = dayStartOfDay.AddDays(1).AddSeconds(-1);

                                        if (dailySchedules.ContainsKey(dateToProccess.Date) && dailySchedules[dateToProccess.Date].EmployeeHasSchedule && !pLogic.Core.VerifyHolidays(dateToProccess,idEmployee))
                                        {
                                            ScheduleDto schedule = dailySchedules[dateToProccess.Date];
                                            // MinWorkHours is a DateTime used as a duration, so
                                            // formatting it with "HH:mm" gives, for example,
                                            // "08:00" for an eight-hour minimum.
                                            dayExpectedHours = schedule.MinWorkHours.ToString("HH:mm");
                                            dayStartOfDay = schedule.StartOfDay;
                                            dayEndOfDay = schedule.EndOfDay;
                                            bool dayIsScheduleFree = schedule.Isento;
                                        }

                                        // Absences are searched over the schedule window when one
                                        // was found, otherwise over the calendar day. Unlike the
                                        // summary rows, BuildAbsenceInfo is called here without
                                        // the showColor argument.
                                        dayAbsenceInfo = AbsenceHelper.BuildAbsenceInfo(
                                            pLogic.AbsenceRepository.GetAbsencesWithReasonListDto(
                                                new List<Guid>() { Guid.Parse(idEmployee) }
                                                , dayStartOfDay
                                                , dayEndOfDay)
                                            );
                                    }


                                    // Displays only days with schedule if its option is false
                                    if (pLogic.Parameters.ParametersDto.AllDaysInReports == false && dayExpectedHours == "")
                                    {
                                        // Advancing the cursor before continue is what lets the
                                        // while loop end; without it the same day would be tested
                                        // forever.
                                        dateToProccess = dateToProccess.AddDays(1);
                                        continue;
                                    }

                                    // Both colours start empty. They are set only by the holiday
                                    // or weekend branch, and otherwise fall to the defaults.
                                    string color = string.Empty;
                                    string dayBackColor = string.Empty;
                                    // This description goes into the extraInfo column of the
                                    // filler row, not into the week-day column, which is computed
                                    // separately from the date.
                                    string weekDayName = pLogic.Parameters.ParametersDto.DescriptionToAppearInDaysWithoutSchedule;

                                    // A holiday takes precedence over a weekend. Any exception
                                    // from the holiday check or the weekend test clears both
                                    // colours so the defaults apply.
                                    if (pLogic.Parameters.ParametersDto.ShowAbsencesColor)
                                    {
                                        try
                                        {
                                            if (pLogic.Core.VerifyHolidays(dateToProccess, idEmployee))
                                            {
                                                dayBackColor = pLogic.Parameters.ParametersDto.HolidaysBackColor;
                                                color = pLogic.Parameters.ParametersDto.HolidaysTextColor;
                                                // Holiday filler rows get the localized holiday word
                                                // appended to the description with " - ", for
                                                // example "<description> - <holiday word>".
                                                weekDayName += " - " + resources.Resources.Localization.Resx.Holiday;
                                            }
                                            else if (BusinessCalendarHelper.IsWeekend(dateToProccess))
                                            {
                                                // Weekend colours apply only when the day is not a
                                                // holiday.
                                                dayBackColor = pLogic.Parameters.ParametersDto.WeekendsBackColor;
                                                color = pLogic.Parameters.ParametersDto.WeekendsTextColor;
                                            }
                                        }
                                        catch
                                        {
                                            dayBackColor = "";
                                            color = "";
                                        }
                                    }
                                    // Only the text colour is tested. An empty text colour resets
                                    // both colours to black on grey, even if a background had been
                                    // set, and this also covers ShowAbsencesColor being off.
                                    if (color == "")
                                    {
                                        color = "#000000";
                                        dayBackColor = "#CCCCCC";
                                    }

                                    // Filler row: movement and duration columns are blank, the
                                    // minute columns are 0 and hasErrors is "false". The border
                                    // column is "true", which sets these rows apart from summary
                                    // and partial rows.
                                    result.Rows.Add(new object[]
                                    {
                                        idEmployee.ToString()
                                        , number
                                        , name
                                        , depName
                                        , dateToProccess
                                        , BusinessCalendarHelper.GetWeekDayName(dateToProccess,0)
                                        , BusinessCalendarHelper.GetWeekCalc(dateToProccess)
                                        , "" //movEntry1
                                        , "" //movExit1
                                        , "" //movEntry2
                                        , "" //movExit2
                                        , "" //movEntry3
                                        , "" //movExit3
                                        , "" //movEntry4
                                        , "" //movExit4
                                        , "" //movEntry5
                                        , "" //movExit5
                                        , "" //movEntry6
                                        , "" //movExit6
                                        , dayExpectedHours
                                        , "" //efectiveHours
                                        , "" //extraHours
                                        , "" //late
                                        , weekDayName
                                        , dayAbsenceInfo
                                        , "false"
                                        , 0 //HoursExpectedWork
                                        , 0 //HoursEfectiveWork
                                        , 0 //HoursLateTime
                                        , 0 //HoursExtra
                                        , color
                                        , dayBackColor
                                        , "true"
                                    });
                                    dateToProccess = dateToProccess.AddDays(1);
                                }
                            }
                            #endregion

                            // Moves the cursor past the resume day itself, so the next gap check
                            // and the trailing block start on the following day. This runs whether
                            // or not filler rows are enabled, keeping the cursor in step with the
                            // resume rows.
                            dateToProccess = dateToProccess.AddDays(1);

                            // The week-day name and week number are computed once from the resume
                            // date and reused by the summary row and by every partial row of that
                            // day.
                            var date_weekDayName = BusinessCalendarHelper.GetWeekDayName(date, 0);
                            var date_weekCalc = BusinessCalendarHelper.GetWeekCalc(date);

                            //weekly movements
                            var movEntry1 = string.Empty;
                            var movExit1 = string.Empty;
                            var movEntry2 = string.Empty;
                            var movExit2 = string.Empty;
                            var movEntry3 = string.Empty;
                            var movExit3 = string.Empty;
                            var movEntry4 = string.Empty;
                            var movExit4 = string.Empty;
                            var movEntry5 = string.Empty;
                            var movExit5 = string.Empty;
                            var movEntry6 = string.Empty;
                            var movExit6 = string.Empty;

                            // The work resume's durations are DateTime values turned into hour
                            // strings by DateTimeHelper. Further down, these strings are compared
                            // with each other and parsed back as times.
                            var expectedHours = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(item.WorkResume.MinWorkHours, false);
                            var efectiveHours = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(item.WorkResume.EfectiveWorkHours, false);
                            // A zero-duration placeholder formatted the same way. It stays as the
                            // extra-hours text unless approved, visible extra hours replace it
                            // below.
                            var extraHours = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(new DateTime(1999, 1, 1, 0, 0, 0), false);

                            // The numeric values are copied as the work resume supplies them. Only
                            // HoursExtra is recomputed, from the final extra-hours text.
                            float HoursExpectedWork = item.WorkResume.HoursExpectedWork;
                            float HoursEfectiveWork = item.WorkResume.HoursEfectiveWork;
                            float HoursLateTime = item.WorkResume.HoursLateTime;
                            float HoursExtra = item.WorkResume.HoursExtra;

                            bool hasErrors = false;

                            // The holiday flag feeds the colour choice and the test that decides
                            // whether extra hours are hidden.
                            var isHoliday = item.WorkResume.IsHoliday;

                            // The late text is written to the summary row unchanged and is not
                            // used in any later calculation.
                            var late = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(item.WorkResume.LateTime, false);

                            // extraInfo starts as the work-information name and is adjusted by the
                            // extra-hours, vacation and missed-work steps. Just before the summary
                            // row is added it is replaced by the collected device names.
                            var extraInfo = item.WorkInformation.Name;

                            var absenceInfo = string.Empty;

                            // Both colours start empty and fall to the black-on-grey defaults
                            // unless the colour block assigns a non-empty text colour.
                            var textColor = string.Empty;
                            var backColor = string.Empty;

                            #region extra hours

                            // Approval decides both the label chosen below and whether the work
                            // resume's ExtraHours value replaces the zero placeholder.
                            var extraHoursAproved = item.WorkResume.ExtraHoursAproved;

                            // Collects the distinct device names of the day's movements, separated
                            // by " | ". This list is what ends up in the summary row's extraInfo
                            // column.
                            var all = "";

                            // The work-information name is compared with a literal, so any other
                            // wording skips this relabelling. Approved days get the localized
                            // extra-hours label and unapproved days the localized normal label.
                            if (extraInfo == "Horas Extra")
                            {
                                if (extraHoursAproved)
                                {
                                    extraInfo = resources.Resources.Localization.Resx.ExtraHours;
                                }
                                else
                                {
                                    extraInfo = resources.Resources.Localization.Resx.Normal;
                                }
                            }

                            #endregion

                            // The absence, vacation and holiday flags together exempt a day from
                            // hiding extra hours. Vacation also adds a label and selects vacation
                            // colours.
                            var isOnAbsences = item.WorkResume.IsOnAbsences;
                            var isOnVacancies = item.WorkResume.IsOnVacancies;
                            bool isScheduleFree = item.WorkResume.Isento;

                            // The work resume's own day window, which can extend past midnight.
                            // Movements and absences are queried over it, and movements after
                            // 23:59:59 of the resume date are marked with an asterisk.
                            var startOfDay = item.WorkResume.StartOfDay;
                            var endOfDay = item.WorkResume.EndOfDay;

                            // Only time movements of this employee within the day window are
                            // fetched. The order of the returned list is what decides the
                            // entry/exit slots and the device groups below.
                            var daymovements = pLogic.MovementRepository.GetAggregateList(new MovementAggregateFilter()
                            {
                                EmployeeIds = new List<Guid>() { Guid.Parse(idEmployee) },
                                StartDate = startOfDay,
                                EndDate = endOfDay,
                                OnlyTimeMovements = true
                            });

                            // The same absence list feeds the absence text and, through its first
                            // element, the row colours.
                            var dayabsences = pLogic.AbsenceRepository.GetAbsencesWithReasonListDto(new List<Guid>() { Guid.Parse(idEmployee) }, startOfDay, endOfDay);

                            // Verifica ausências e férias
                            absenceInfo = AbsenceHelper.BuildAbsenceInfo(dayabsences, showColor);

                            // Colour priority is the first absence's reason colours, then
                            // vacation, then holiday, then weekend colours. An exception in any
                            // branch clears both colours.
                            if (pLogic.Parameters.ParametersDto.ShowAbsencesColor)
                            {
                                try
                                {
                                    if (dayabsences != null && dayabsences.Count > 0)
                                    {
                                        // A null reason yields empty strings, which then fall to
                                        // the defaults below.
                                        backColor = dayabsences[0].Reason?.BackColor ?? "";
                                        textColor = dayabsences[0].Reason?.TextColor ?? "";
                                    }
                                    else if (isOnVacancies)
                                    {
                                        backColor = pLogic.Parameters.ParametersDto.VacationsBackColor;
                                        textColor = pLogic.Parameters.ParametersDto.VacationsTextColor;
                                    }
                                    else if (isHoliday)
                                    {
                                        backColor = pLogic.Parameters.ParametersDto.HolidaysBackColor;
                                        textColor = pLogic.Parameters.ParametersDto.HolidaysTextColor;
                                    }
                                    else if (BusinessCalendarHelper.IsWeekend(date))
                                    {
                                        backColor = pLogic.Parameters.ParametersDto.WeekendsBackColor;
                                        textColor = pLogic.Parameters.ParametersDto.WeekendsTextColor;
                                    }
                                }
                                catch
                                {
                                    backColor = "";
                                    textColor = "";
                                }
                            }
                            // Same fallback as on filler rows: an empty text colour resets both
                            // colours to black on grey.
                            if (textColor == "")
                            {
                                textColor = "#000000";
                                backColor = "#CCCCCC";
                            }

                            // The vacation label, and the missed-work label below, are appended
                            // with " | " when extraInfo already holds text. Otherwise they replace
                            // the empty text.
                            if (isOnVacancies)
                            {
                                if (extraInfo == string.Empty)
                                {
                                    extraInfo = resources.Resources.Localization.Resx.Vacations;
                                }
                                else
                                {
                                    extraInfo += " | " + resources.Resources.Localization.Resx.Vacations;
                                }
                            }

                            // Fault on the work resume adds the localized missed-work label in the
                            // same way.
                            if (item.WorkResume.Fault)
                            {
                                if (extraInfo == string.Empty)
                                {
                                    extraInfo = resources.Resources.Localization.Resx.MissedWork;
                                }
                                else
                                {
                                    extraInfo += " | " + resources.Resources.Localization.Resx.MissedWork;
                                }
                            }

                            // Counters of the entry and exit slots used so far. Exits are kept in
                            // step with entries below, and a mismatch at the end marks the row as
                            // having errors.
                            var nEntrys = 0;
                            var nExits = 0;
                            // Set once a day's movements span more than one device. It triggers
                            // the final partial row and is written into the summary row's border
                            // column.
                            var hasPartialRows = false;

                            if (daymovements != null && daymovements.Count > 0)
                            {
                                var lastMovementDate = new DateTime(date.Year, date.Month, date.Day, 23, 59, 59);

                                // lastMovementDevice holds the display name of the current device
                                // group. lastMovementDevice_tmp holds the movement's own device
                                // value, which is what groups are compared on, and while it is
                                // empty no group has started.
                                var lastMovementDevice = string.Empty;
                                var lastMovementDevice_tmp = string.Empty;

                                // Times of the current device group, stored as boxed DateTime
                                // values in the order the movements were read.
                                ArrayList aMovements = new ArrayList();

                                for (int m = 0; m < daymovements.Count; m++)
                                {
                                    MovementAggregateDto movDto = daymovements[m];

                                    // A null device gives an empty name. Because every string
                                    // contains the empty string, empty names are never appended,
                                    // and the substring test also skips a name already found
                                    // inside a longer collected name.
                                    var deviceName = movDto.Device?.Name ?? "";
                                    if (!all.Contains(deviceName))
                                    {
                                        if (all != "") all += " | ";
                                        all += deviceName;
                                    }

                                    // Uses the type id from the MovimentType aggregate and falls
                                    // back to the movement's own MovimentType value when the
                                    // aggregate is null.
                                    string typeOfMovement = movDto.MovimentType?.IdMovimentsType.ToString() ?? movDto.Movement.MovimentType.ToString();

                                    DateTime movementDate = movDto.Movement.Date;
                                    // The displayed hour is formatted once per movement and reused
                                    // for whichever entry or exit slot it lands in.
                                    string movHour = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(movementDate, false);
                                    var workDateEndOfDay = new DateTime(date.Year, date.Month, date.Day, 23, 59, 59);

                                    // Marks movements after the end of the resume date; a 00:30
                                    // exit on the following date shows as "00:30" followed by an
                                    // asterisk.
                                    if (movementDate > workDateEndOfDay)
                                    {
                                        movHour += "*";
                                    }
                                    if (DomainLogicHelper.IsEntryMovement(typeOfMovement, false))
                                    {
                                        // The first entry of the day opens the first device group.
                                        if (lastMovementDevice_tmp == "")
                                        {
                                            lastMovementDevice = deviceName;
                                            // The group key is the movement's Device value
                                            // converted to text, not the display name taken from
                                            // the aggregate.
                                            lastMovementDevice_tmp = movDto.Movement.Device.ToString();
                                            aMovements.Add(movementDate);
                                        }
                                        else if (lastMovementDevice_tmp != movDto.Movement.Device.ToString())
                                        {
                                            // An entry from a different device closes the open
                                            // group: its times are written as a partial row, and a
                                            // new group is opened with this entry.
                                            var xentries1 = string.Empty;
                                            var xentries2 = string.Empty;
                                            var xentries3 = string.Empty;
                                            var xentries4 = string.Empty;
                                            var xentries5 = string.Empty;
                                            var xentries6 = string.Empty;
                                            var xentries7 = string.Empty;
                                            var xentries8 = string.Empty;
                                            var xentries9 = string.Empty;
                                            var xentries10 = string.Empty;
                                            var xentries11 = string.Empty;
                                            var xentries12 = string.Empty;

                                            var tTime = new TimeSpan();

                                            // The time is summed over consecutive pairs, and the
                                            // far-future sentinel means no start is open. Trace
                                            // 14:00, 18:00, 19:00, 19:30: 14:00 opens a start,
                                            // 18:00 is later so 4:00 is added and the sentinel
                                            // restored, then 19:00 to 19:30 adds 0:30, for 04:30
                                            // in total. An odd last time only opens a start, and a
                                            // time not later than the open start replaces it.
                                            var LastExitDate = new DateTime(2100, 1, 1);

                                            for (int i2 = 0; i2 < aMovements.Count; i2++)
                                            {
                                                var converted_movementDate = System.Convert.ToDateTime(aMovements[i2]);

                                                if (converted_movementDate > LastExitDate)
                                                {
                                                    tTime = tTime.Add(converted_movementDate - LastExitDate);
                                                    LastExitDate = new DateTime(2100, 1, 1);
                                                }
                                                else
                                                {
                                                    LastExitDate = converted_movementDate;
                                                }

                                                // Only the first twelve times of a group are shown,
                                                // but every time still counts toward the summed
                                                // total.
                                                switch (i2)
                                                {
                                                    case 0:
                                                        xentries1 = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(converted_movementDate, false);
                                                        break;
                                                    case 1:
                                                        xentries2 = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(converted_movementDate, false);
                                                        break;
                                                    case 2:
                                                        xentries3 = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(converted_movementDate, false);
                                                        break;
                                                    case 3:
                                                        xentries4 = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(converted_movementDate, false);
                                                        break;
                                                    case 4:
                                                        xentries5 = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(converted_movementDate, false);
                                                        break;
                                                    case 5:
                                                        xentries6 = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(converted_movementDate, false);
                                                        break;
                                                    case 6:
                                                        xentries7 = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(converted_movementDate, false);
                                                        break;
                                                    case 7:
                                                        xentries8 = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(converted_movementDate, false);
                                                        break;
                                                    case 8:
                                                        xentries9 = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(converted_movementDate, false);
                                                        break;
                                                    case 9:
                                                        xentries10 = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(converted_movementDate, false);
                                                        break;
                                                    case 10:
                                                        xentries11 = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(converted_movementDate, false);
                                                        break;
                                                    case 11:
                                                        xentries12 = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(converted_movementDate, false);
                                                        break;
                                                    default:
                                                        break;
                                                }
                                            }

                                            // Marks the day as having partial rows, which enables
                                            // the final flush after the loop and the "True" border
                                            // on the summary row.
                                            hasPartialRows = true;

                                            // Partial row: the times fill the twelve movement
                                            // columns in order, and the summed time goes to
                                            // efectiveHours as "hh:mm" and to HoursEfectiveWork as
                                            // total minutes. The group's device name goes to
                                            // extraInfo, with a white background and a "false"
                                            // border. The hh specifier shows only the hours
                                            // component, so 25 hours would appear as "01:00".
                                            result.Rows.Add(new object[]{idEmployee.ToString(), number, name, depName, date, date_weekDayName, date_weekCalc, xentries1, xentries2,
                                            xentries3, xentries4, xentries5, xentries6, xentries7, xentries8, xentries9, xentries10, xentries11, xentries12, "",
                                            tTime.ToString(@"hh\:mm"),"", "", lastMovementDevice, "", "false", 0, tTime.TotalMinutes, 0, 0, "#000000", "#FFFFFF", "false" });

                                            // The buffer is emptied before the new group starts.
                                            // The device name and value switch to this movement's
                                            // device, and its time becomes the group's first
                                            // entry.
                                            aMovements.Clear();

                                            lastMovementDevice = deviceName;
                                            lastMovementDevice_tmp = movDto.Movement.Device.ToString();

                                            aMovements.Add(movementDate);
                                        }
                                        else
                                        {
                                            // An entry from the same device joins the open group.
                                            aMovements.Add(movementDate);
                                        }

                                        // Entry slots are filled in reading order. A seventh entry
                                        // or later is not displayed and is only logged at debug
                                        // level.
                                        nEntrys++;
                                        switch (nEntrys)
                                        {
                                            case 1:
                                                movEntry1 = movHour;
                                                break;
                                            case 2:
                                                movEntry2 = movHour;
                                                break;
                                            case 3:
                                                movEntry3 = movHour;
                                                break;
                                            case 4:
                                                movEntry4 = movHour;
                                                break;
                                            case 5:
                                                movEntry5 = movHour;
                                                break;
                                            case 6:
                                                movEntry6 = movHour;
                                                break;
                                            default:
                                                AppLog.Log.Debug("RepEmplDayResumeMovs (doSomething) - Number of entries moviments bigger than 5!");
                                                break;
                                        }
                                    }
                                    else if (DomainLogicHelper.IsExitMovement(typeOfMovement, false))
                                    {
                                        // An exit renames the current group only when the stored
                                        // device value equals AppIdentifiers.idDevices. Otherwise
                                        // exits never start or switch groups and simply join the
                                        // open one.
                                        if (lastMovementDevice_tmp == track.domain.AppIdentifiers.idDevices.ToString())
                                        {
                                            lastMovementDevice = deviceName;
                                            lastMovementDevice_tmp = movDto.Movement.Device.ToString();
                                        }

                                        // Exits are added to the group even before any entry, so a
                                        // group can begin with an exit time.
                                        aMovements.Add(movementDate);

                                        nExits++;

                                        // Keeps each exit in the slot of the latest entry. Trace
                                        // entry, entry, exit: nEntrys is 2, so nExits is raised to
                                        // 2 and the exit lands in movExit2 while movExit1 stays
                                        // empty. An exit that comes first raises nEntrys to 1, so
                                        // the next entry goes to movEntry2.
                                        if (nExits > nEntrys) nEntrys = nExits;
                                        if (nExits < nEntrys) nExits = nEntrys;

                                        // Exit slots past the sixth are not displayed and are only
                                        // logged at debug level.
                                        switch (nExits)
                                        {
                                            case 1:
                                                movExit1 = movHour;
                                                break;
                                            case 2:
                                                movExit2 = movHour;
                                                break;
                                            case 3:
                                                movExit3 = movHour;
                                                break;
                                            case 4:
                                                movExit4 = movHour;
                                                break;
                                            case 5:
                                                movExit5 = movHour;
                                                break;
                                            case 6:
                                                movExit6 = movHour;
                                                break;
                                            default:
                                                AppLog.Log.Debug("RepEmplDayResumeMovs (doSomething) - Number of exits moviments bigger than 5!");
                                                break;
                                        }
                                    }
                                }

                                // The last group is flushed only when an earlier group was already
                                // flushed. A day whose movements all share one device gets no
                                // partial rows, only the summary row.
                                if (hasPartialRows && aMovements.Count > 0)
                                {
                                    var xentries1 = string.Empty;
                                    var xentries2 = string.Empty;
                                    var xentries3 = string.Empty;
                                    var xentries4 = string.Empty;
                                    var xentries5 = string.Empty;
                                    var xentries6 = string.Empty;
                                    var xentries7 = string.Empty;
                                    var xentries8 = string.Empty;
                                    var xentries9 = string.Empty;
                                    var xentries10 = string.Empty;

                                    var tTime = new TimeSpan();

                                    var LastExitDate = new DateTime(2100, 1, 1);

                                    // Same pairwise summing as for the earlier groups: a later
                                    // time closes the open start, and anything else opens a new
                                    // one.
                                    for (int i2 = 0; i2 < aMovements.Count; i2++)
                                    {
                                        var mTmp = System.Convert.ToDateTime(aMovements[i2]);

                                        if (mTmp > LastExitDate)
                                        {
                                            tTime = tTime.Add(mTmp - LastExitDate);
                                            LastExitDate = new DateTime(2100, 1, 1);
                                        }
                                        else
                                        {
                                            LastExitDate = mTmp;
                                        }

                                        // This final partial row shows at most ten times, and its
                                        // last two movement columns stay blank.
                                        switch (i2)
                                        {
                                            case 0:
                                                xentries1 = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(mTmp, false);
                                                break;
                                            case 1:
                                                xentries2 = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(mTmp, false);
                                                break;
                                            case 2:
                                                xentries3 = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(mTmp, false);
                                                break;
                                            case 3:
                                                xentries4 = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(mTmp, false);
                                                break;
                                            case 4:
                                                xentries5 = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(mTmp, false);
                                                break;
                                            case 5:
                                                xentries6 = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(mTmp, false);
                                                break;
                                            case 6:
                                                xentries7 = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(mTmp, false);
                                                break;
                                            case 7:
                                                xentries8 = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(mTmp, false);
                                                break;
                                            case 8:
                                                xentries9 = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(mTmp, false);
                                                break;
                                            case 9:
                                                xentries10 = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(mTmp, false);
                                                break;
                                            default:
                                                break;
                                        }
                                    }

                                    // Same layout as the partial rows written inside the loop,
                                    // ending with a white background and a "false" border.
                                    result.Rows.Add(new object[]
                                    {
                                    idEmployee.ToString()
                                    , number
                                    , name
                                    , depName
                                    , date
                                    , date_weekDayName
                                    , date_weekCalc
                                    , xentries1
                                    , xentries2
                                    , xentries3
                                    , xentries4
                                    , xentries5
                                    , xentries6
                                    , xentries7
                                    , xentries8
                                    , xentries9
                                    , xentries10
                                    , ""
                                    , ""
                                    , ""
                                    , tTime.ToString(@"hh\:mm")
                                    , ""
                                    , "", lastMovementDevice, "", "false", 0, tTime.TotalMinutes, 0, 0, "#000000", "#FFFFFF", "false"
                                    });
                                }
                            }

                            // Given the alignment above, the counts differ only when entries
                            // follow the last exit; for example, entry, exit, entry gives 2
                            // against 1.
                            if (nEntrys != nExits)
                            {
                                hasErrors = true;
                            }

                            // Once set, this stops both the approved extra hours from replacing
                            // the zero placeholder and the "Normal" relabelling further down.
                            var extraHoursHidden = false;

                            // Extra hours are hidden when either parameter asks for it. This
                            // applies only on days whose schedule id differs from
                            // AppIdentifiers.idSchedules and that are not absences, vacations or
                            // holidays.
                            if (pLogic.Parameters.ParametersDto.HiddeExtraHoursOnDayWithSchedule || (!pLogic.Parameters.ParametersDto.HourPackageShowExtraHours))
                            {
                                if (item.WorkResume.IdSchedule != track.domain.AppIdentifiers.idSchedules && !isOnAbsences && !isOnVacancies && !isHoliday)
                                {
                                    // On such days a row whose work information is the extra-hours
                                    // identifier is relabelled "Normal", unless its text already
                                    // contains "Férias".
                                    if (item.WorkInformation.IdWorkInformation == track.domain.AppIdentifiers.idWorkInformationExtraHours && !extraInfo.Contains("Férias"))
                                    {
                                        extraInfo = "Normal";
                                    }
                                    extraHoursHidden = true;
                                }
                            }

                            // Only approved and visible extra hours replace the zero placeholder;
                            // otherwise extraHours keeps the placeholder text.
                            if (extraHoursAproved && !extraHoursHidden)
                            {
                                // ExtraHours is a DateTime used as a duration. Its Day part counts
                                // whole days starting from 1, which the hour total below relies
                                // on.
                                DateTime _extraHoursAux = item.WorkResume.ExtraHours;

                                if (pLogic.Parameters.ParametersDto.RoundExtraHours)
                                {
                                    // A zero duration is not rounded. MinTimeForExtraHours sets
                                    // the rounding step, and when it is 0 the division below
                                    // throws, which the outer catch logs.
                                    if (_extraHoursAux.Hour > 0 || _extraHoursAux.Minute > 0 || _extraHoursAux.Second > 0)
                                    {

                                        int minRounded = pLogic.Parameters.ParametersDto.MinTimeForExtraHours;
                                        // Number of steps per hour; a step of 15 gives 4 steps
                                        // covering 0-15, 15-30, 30-45 and 45-60 minutes.
                                        int limit = 60 / minRounded;

                                        // Rounds the minutes down to the step. With a step of 15,
                                        // minute 7 becomes 0, 22 becomes 15, 37 becomes 30 and 52
                                        // becomes 45, while minutes exactly on a step are left as
                                        // they are. Seconds are cleared only when the minutes
                                        // change. With a step that does not divide 60, such as 25,
                                        // the loop covers only two steps, so minutes 50 to 59 stay
                                        // unrounded.
                                        for (int i = 0; i < limit; i++)
                                        {
                                            if (i == 0)
                                            {
                                                // The first step handles minutes strictly between 0
                                                // and the step, dropping them to zero.
                                                if (_extraHoursAux.Minute > 0 && _extraHoursAux.Minute < minRounded)
                                                {
                                                    _extraHoursAux = _extraHoursAux.AddMinutes(_extraHoursAux.Minute * (-1));//Primeiro elimina os minutos
                                                    _extraHoursAux = _extraHoursAux.AddSeconds(_extraHoursAux.Second * (-1));//Elimina tb os segundos
                                                }
                                            }
                                            else
                                            {
                                                // Later steps pull minutes that lie strictly between
                                                // step×i and step×(i+1) down to step×i.
                                                if (_extraHoursAux.Minute > (minRounded * i) && _extraHoursAux.Minute < (minRounded * (i + 1)))
                                                {
                                                    int auxMinutesToAdd = _extraHoursAux.Minute;//Para adicionar minutos depois

                                                    _extraHoursAux = _extraHoursAux.AddMinutes((minRounded * i) - auxMinutesToAdd);//Primeiro elimina os minutos
                                                    _extraHoursAux = _extraHoursAux.AddSeconds(_extraHoursAux.Second * (-1));//Elimina tb os segundos
                                                }
                                            }
                                        }
                                    }
                                }

                                #region minutes to extra hours

                                string hourAux = "";

                                // Converts the DateTime back into a total hour count: day 2 at
                                // 03:15 gives 3 + 24 = 27 hours.
                                int hoursAsInt = (_extraHoursAux.Hour + ((_extraHoursAux.Day - 1) * 24));
                                int minutesAsInt = _extraHoursAux.Minute;
                                // Builds "H:MM" text with at least two hour digits. 5 hours 7
                                // minutes gives "5:" padded to "05:" plus "07", so "05:07"; 27
                                // hours 15 minutes gives "27:15", and 120 hours keeps all three
                                // digits.
                                string hoursAsString = hoursAsInt.ToString() + ":";

                                if (minutesAsInt < 10)
                                    hourAux = "0";
                                hourAux += minutesAsInt.ToString();

                                hoursAsString = hoursAsString.PadLeft(3, '0');
                                hourAux = hourAux.PadLeft(2, '0');

                                extraHours = hoursAsString + hourAux;

                                #endregion
                            }

                            // A day with visible extra hours equal to the placeholder and expected
                            // equal to effective is labelled "Normal", unless "Férias" is present.
                            // Like the other labels, this is then replaced by the device list.
                            if (!extraHoursHidden && extraHours == "00:00" && expectedHours == efectiveHours && !extraInfo.Contains("Férias"))
                            {
                                extraInfo = "Normal";
                            }

                            // Both texts are parsed as times of day. Expected greater than
                            // effective with no absence text marks the row as having errors, for
                            // example 08:00 against 07:56. Text that cannot be parsed as a time
                            // throws and ends the whole run through the outer catch.
                            if (System.Convert.ToDateTime(expectedHours) > System.Convert.ToDateTime(efectiveHours) && absenceInfo.Length <= 0) hasErrors = true;

                            try
                            {
                                // Converts the hours text back to minutes: "05:07" gives 5 × 60 +
                                // 7 = 307. Text that does not split into two numeric parts sets
                                // HoursExtra to 0.
                                var _hTmp = extraHours.Split(':');
                                HoursExtra = ((System.Convert.ToInt32(_hTmp[0]) * 60) + System.Convert.ToInt32(_hTmp[1]));
                            }
                            catch
                            {
                                HoursExtra = 0;
                            }

                            // The summary row's extraInfo column receives the collected device
                            // names, replacing the label built above.
                            extraInfo = all;

                            // Summary row of the day, added after any partial rows of that day.
                            // hasErrors and the border column are written as "True" or "False" by
                            // bool.ToString.
                            result.Rows.Add(new object[]
                            {
                                idEmployee.ToString()
                                , number
                                , name
                                , depName
                                , date
                                , date_weekDayName
                                , date_weekCalc
                                , movEntry1
                                , movExit1
                                , movEntry2
                                , movExit2
                                , movEntry3
                                , movExit3
                                , movEntry4
                                , movExit4
                                , movEntry5
                                , movExit5
                                , movEntry6
                                , movExit6
                                , expectedHours
                                , efectiveHours
                                , extraHours
                                , late
                                , extraInfo
                                , absenceInfo
                                , hasErrors.ToString()
                                , HoursExpectedWork
                                , HoursEfectiveWork
                                , HoursLateTime
                                , HoursExtra
                                , textColor
                                , backColor
                                , hasPartialRows.ToString()
                            });

                        }

                        // Adds one selectedEmployees row per employee that has work-resume rows,
                        // using the data of the last row processed. Employees without rows get no
                        // entry here, even if filler rows are produced for them below.
                        if (lstEmployeeWorkResume.Count > 0)
                        {
                            selectedEmployees.Rows.Add(new object[]
                                {
                                    idEmployee,
                                    number,
                                    name,
                                    depName,
                                    rhEmployeeNumber
                                });
                        }
                    }


                    #region No work resume days: Check if any day without work resume must be shown.

                    // Trailing filler runs from the cursor up to searchStop. For an employee with
                    // no work-resume rows the cursor is still at searchStart, so the whole range
                    // is considered.
                    if (pLogic.Parameters.ParametersDto.AllDaysInReports || pLogic.Parameters.ParametersDto.ShowExpectedHoursInAllReportDays)
                    {
                        // Schedules are loaded from the day before the cursor to the end of the
                        // day after searchStop, in a single call per employee.
                        Dictionary<DateTime, ScheduleDto> dailySchedules = pLogic.Core.GetSchedulesDictionary(
                            idEmployees
                            , dateToProccess.AddDays(-1)
                            , AppConstants.GetEndDay(searchStop.AddDays(1))
                            ,  false
                            );

                        // The comparison is strict, so days at or after searchStop are never
                        // filled.
                        while (dateToProccess < searchStop)
                        {
                            // While number is still 0, the employee is looked up in the cached
                            // auxiliary tables on each pass. A missing department gives an empty
                            // name.
                            if (number == 0)
                            {
                                var employee = pLogic.AuxiliarTables.Employees.FirstOrDefault(x => x.IdEmployees == Guid.Parse(idEmployee));

                                if (employee != null)
                                {
                                    number = employee.Number;
                                    name = employee.Name;
                                    depName = pLogic.AuxiliarTables.Departments.FirstOrDefault(x => x.IdDepartment == employee.IdDepartment)?.Name ?? string.Empty;
                                }
                            }

                            // An employee who is not found gets no row for the day, but the cursor
                            // still advances at the bottom of the loop.
                            if (number != 0)
                            {

                                string expectedHours = "";
                                string absenceInfo = "";

                                // Same rules as for gap days: expected hours need a scheduled,
                                // non-holiday day, and absences are searched over the schedule
                                // window or the calendar day.
                                if (pLogic.Parameters.ParametersDto.ShowExpectedHoursInAllReportDays)
                                {
                                    DateTime startOfDay = dateToProccess.Date;
                                    DateTime endOfDay = startOfDay.AddDays(1).AddSeconds(-1);

                                    if (dailySchedules.ContainsKey(dateToProccess.Date) && dailySchedules[dateToProccess.Date].EmployeeHasSchedule && !pLogic.Core.VerifyHolidays(dateToProccess, idEmployee))
                                    {
                                        ScheduleDto schedule = dailySchedules[dateToProccess.Date];
                                        // Formats MinWorkHours with "HH:mm", so an eight-hour
                                        // minimum shows as "08:00".
                                        expectedHours = schedule.MinWorkHours.ToString("HH:mm");
                                        startOfDay = schedule.StartOfDay;
                                        endOfDay = schedule.EndOfDay;
                                        bool isScheduleFree = schedule.Isento;
                                    }

                                    absenceInfo = AbsenceHelper.BuildAbsenceInfo(
                                        pLogic.AbsenceRepository.GetAbsencesWithReasonListDto(
                                            new List<Guid>() { Guid.Parse(idEmployee) }
                                            , startOfDay
                                            , endOfDay)
                                        );
                                }

                                // Displays only days with schedule if its option is false
                                if (pLogic.Parameters.ParametersDto.AllDaysInReports == false && expectedHours == "")
                                {
                                    // Advancing before continue lets the loop end when days are
                                    // skipped for having no expected hours.
                                    dateToProccess = dateToProccess.AddDays(1);
                                    continue;
                                }

                                string color = string.Empty;
                                string backColor = string.Empty;
                                // The description goes into the extraInfo column, with the
                                // localized holiday word appended on holidays.
                                string weekDayName = pLogic.Parameters.ParametersDto.DescriptionToAppearInDaysWithoutSchedule;

                                if (pLogic.Parameters.ParametersDto.ShowAbsencesColor)
                                {
                                    try
                                    {
                                        // A holiday takes precedence over a weekend, and any
                                        // exception clears both colours so the defaults apply.
                                        if (pLogic.Core.VerifyHolidays(dateToProccess, idEmployee))
                                        {
                                            backColor = pLogic.Parameters.ParametersDto.HolidaysBackColor;
                                            color = pLogic.Parameters.ParametersDto.HolidaysTextColor;
                                            weekDayName += " - " + resources.Resources.Localization.Resx.Holiday;
                                        }
                                        else if (BusinessCalendarHelper.IsWeekend(dateToProccess))
                                        {
                                            backColor = pLogic.Parameters.ParametersDto.WeekendsBackColor;
                                            color = pLogic.Parameters.ParametersDto.WeekendsTextColor;
                                        }
                                    }
                                    catch
                                    {
                                        backColor = "";
                                        color = "";
                                    }
                                }
                                // Same fallback as elsewhere: an empty text colour resets both
                                // colours to black on grey.
                                if (color == "")
                                {
                                    color = "#000000";
                                    backColor = "#CCCCCC";
                                }

                                // Filler row with the same layout as the gap rows: blank movements
                                // and durations, zero minutes, "false" errors and "true" border.
                                result.Rows.Add(new object[]
                                    {
                                        idEmployee.ToString()
                                        , number
                                        , name
                                        , depName
                                        , dateToProccess
                                        , BusinessCalendarHelper.GetWeekDayName(dateToProccess,0)
                                        , BusinessCalendarHelper.GetWeekCalc(dateToProccess)
                                        , "" //movEntry1
                                        , "" //movExit1
                                        , "" //movEntry2
                                        , "" //movExit2
                                        , "" //movEntry3
                                        , "" //movExit3
                                        , "" //movEntry4
                                        , "" //movExit4
                                        , "" //movEntry5
                                        , "" //movExit5
                                        , "" //movEntry6
                                        , "" //movExit6
                                        , expectedHours
                                        , "" //efectiveHours
                                        , "" //extraHours
                                        , "" //late
                                        , weekDayName
                                        , absenceInfo
                                        , "false"
                                        , 0 //HoursExpectedWork
                                        , 0 //HoursEfectiveWork
                                        , 0 //HoursLateTime
                                        , 0 //HoursExtra
                                        , color
                                        , backColor
                                        , "true"
                                    });
                            }
                            // Moves to the next day whether a row was written or not.
                            dateToProccess = dateToProccess.AddDays(1);
                        }
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                // Logs with an empty message and the exception. Both tables keep the rows added
                // before the failure.
                AppLog.Log.Error("", ex);
            }
            // The same instance was already assigned to the ref parameter, so the caller can read
            // it either way.
            return result;
        }


        #endregion

    }

}
