/*
 * Builds pieces of a per-day attendance report. It tags a movement by origin, checks whether an
 * employee met the required in-office days under each work regime, and appends rows to a report
 * DataTable. The two GetMovementLocation overloads apply the same classification, one over a
 * DataTable of movements and one over a list of movement aggregates, and return "(T)", "(A)",
 * "(M)" or an empty string. CalcWorkRegime walks each regime period in whole months or whole
 * Monday-to-Sunday weeks and counts distinct non-telework days. AddRow and AddDefaultDayOffRow
 * fill a fixed set of named columns, so the target DataTable must already define them.
 * AddDefaultDayOffRow blanks the movement and hours fields and marks the day as off.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using track.application.Dtos.Aggregates;
using track.application.Helpers;
using System.Data;
using track.domain.Entities;
using track.domain;

namespace track.application.Reporting
{
    public partial class logicReportGeneral
    {

        /// <summary>
        /// Finds the movement whose date column matches the given moment through a DataTable filter
        /// expression, and classifies only the first matching row. A null table or no match gives
        /// an empty string. Example: a row whose device differs from AppIdentifiers.idDevices gives
        /// "(T)" whatever its justification; otherwise the justification text decides between "(A)"
        /// and "(M)".
        /// </summary>
        public static string GetMovementLocation(DataTable dtMovements, DateTime movement)
        {
            string result = "";
            if (dtMovements != null)
            {
                // The filter formats the DateTime down to milliseconds, so the search is for that
                // exact timestamp. A movement recorded at 08:00:00.500 is not found when searching
                // for 08:00:00.000.
                DataRow[] rows = dtMovements.Select(string.Format("date = '{0:yyyy-MM-dd HH:mm:ss.fff}'", movement));
                if (rows != null && rows.Length != 0)
                {
                    // Cells are read with ToString, so a DBNull device or justification becomes an
                    // empty string and is compared like any other value.
                    string device = rows[0]["device"].ToString();
                    string justification = rows[0]["justification"].ToString();
                    // Device is checked before justification, so the justification only matters
                    // for movements whose device matches AppIdentifiers.idDevices.
                    if (device != AppIdentifiers.idDevices.ToString())
                    {
                        result = "(T)";
                    }
                    else if (justification == "Marcação Automática")
                    {
                        result = "(A)";
                    }
                    else
                    {
                        result = "(M)";
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Same classification as the DataTable overload, for callers holding MovementAggregateDto
        /// lists. Both dates are formatted to the millisecond and compared as strings, so
        /// DateTime.Kind and sub-millisecond ticks are ignored. The first match in list order wins.
        /// </summary>
        private static string GetMovementLocation(List<MovementAggregateDto> movementList, DateTime movementDate)
        {
            if (movementList == null) return "";

            var row = movementList.FirstOrDefault(m =>
                m.Movement.Date.ToString("yyyy-MM-dd HH:mm:ss.fff") == movementDate.ToString("yyyy-MM-dd HH:mm:ss.fff"));

            // No movement at that exact time gives an empty string, the same result as a null
            // list.
            if (row == null) return "";

            string device = row.Movement.Device.ToString();
            // A null justification is treated as empty, which falls through to "(M)" when the
            // device matches.
            string just = row.Movement.Justification ?? "";

            if (device != AppIdentifiers.idDevices.ToString()) return "(T)";
            if (just == "Marcação Automática") return "(A)";
            return "(M)";
        }

        /// <summary>
        /// Produces one verdict per month or per week for each regime, joined with " | ". Each
        /// verdict says whether the distinct in-office days reached the regime's NumberDays. Each
        /// regime's dates are clipped to calcStartDate..calcEndDate, while the search dates only
        /// filter which months are reported. An empty regime list gives an empty string.
        /// </summary>
        private static string CalcWorkRegime(
List<WorkResumeAggregateDto> employeeResumeDays,
List<EmployeeWorkRegimeDto> employeeRegimes,
DateTime searchStartDate,
DateTime searchEndDate,
DateTime calcStartDate,
DateTime calcEndDate)
        {
            // Verdict strings are collected in regime order, then in month or week order within
            // each regime.
            var sb = new List<string>();

            foreach (var reg in employeeRegimes)
            {
                // Limita o intervalo do regime ao período real do registo
                var regStart = reg.StartDate.Date;
                // An open-ended regime (no EndDate) runs to calcEndDate. The time part of
                // StartDate and EndDate is dropped, so a regime ending at 14:00 on a day still
                // covers that whole day.
                var regEnd = (reg.EndDate?.Date ?? calcEndDate);

                // Clips the regime to the calculation window. If the regime ends before
                // calcStartDate, start ends up after end, and the weekly loop adds nothing. The
                // monthly loop begins at the first day of start's month, so it is tested against
                // end from that earlier date.
                var start = regStart < calcStartDate ? calcStartDate : regStart;
                var end = regEnd > calcEndDate ? calcEndDate : regEnd;

                // PeriodType 1 selects monthly counting. Any other value takes the weekly branch.
                if (reg.PeriodType == 1)
                {
                    // MENSAL — atomico em unidades de mês, nunca divide um mês ao meio
                    var cur = new DateTime(start.Year, start.Month, 1);
                    // Months are evaluated whole even when the regime covers only part of them.
                    // Example: start 15 March and end 10 May give cur = 1 March, 1 April and 1
                    // May, so three verdicts, each counting every day of its month.
                    while (cur <= end)
                    {
                        var monthStart = cur;
                        // Last calendar day of the month at midnight; for example, 1 February 2024
                        // gives 29 February. The filters below compare WorkResume.Date.Date, so
                        // days are matched by date alone and the last day is included.
                        var monthEnd = cur.AddMonths(1).AddDays(-1);

                        // Salta meses fora do período de pesquisa
                        if (monthEnd < searchStartDate || monthStart > searchEndDate)
                        { cur = cur.AddMonths(1); continue; }

                        // Telework days are excluded. Distinct collapses several resume records on
                        // the same date into one, so the count is of days, not records.
                        int inOfficeDays = employeeResumeDays
                            .Where(x => x.WorkResume.Date.Date >= monthStart && x.WorkResume.Date.Date <= monthEnd)
                            .Where(x => !x.WorkResume.IsTeleworkDay)
                            .Select(x => x.WorkResume.Date.Date)
                            .Distinct()
                            .Count();

                        // The month name comes from the current culture. Meeting NumberDays
                        // exactly counts as compliance: 8 of 8 gives "Cumpriu".
                        sb.Add($"{monthStart:MMMM yyyy} — {(inOfficeDays >= reg.NumberDays ? "Cumpriu" : "Não cumpriu")} " +
                               $"dias presenciais ({inOfficeDays} de {reg.NumberDays})");

                        cur = cur.AddMonths(1);
                    }
                }
                else
                {
                    // SEMANAL — atomico em unidades de semana (segunda → domingo)
                    var cur = start;
                    // Steps one whole week at a time, so a partial first or last week is still
                    // counted over all seven days. Example: start on Wednesday 3 January 2024
                    // gives the week Monday 1 to Sunday 7 January, then cur moves to Monday 8
                    // January.
                    while (cur <= end)
                    {
                        // Encontra a segunda-feira da semana que contém cur
                        var weekStart = cur;
                        // Walks back at most six days. After the first iteration cur is already a
                        // Monday, so this loop only moves on the first week.
                        while (weekStart.DayOfWeek != DayOfWeek.Monday)
                            weekStart = weekStart.AddDays(-1);

                        // Sunday of the same week. The range is inclusive at both ends.
                        var weekEnd = weekStart.AddDays(6);

                        int inOfficeDays = employeeResumeDays
                            .Where(x => x.WorkResume.Date.Date >= weekStart && x.WorkResume.Date.Date <= weekEnd)
                            .Where(x => !x.WorkResume.IsTeleworkDay)
                            .Select(x => x.WorkResume.Date.Date)
                            .Distinct()
                            .Count();

                        // The week number comes from the current culture's calendar, with weeks
                        // starting on Monday and week 1 being the first week with at least four
                        // days in the year. Example: Monday 1 January 2024 is week 1.
                        var cal = System.Globalization.CultureInfo.CurrentCulture.Calendar;
                        var weekNum = cal.GetWeekOfYear(weekStart,
                                                        System.Globalization.CalendarWeekRule.FirstFourDayWeek,
                                                        DayOfWeek.Monday);

                        // The label uses weekStart's year, and the week number is padded to two
                        // digits, e.g. "Semana 05/2024".
                        sb.Add($"Semana {weekNum:D2}/{weekStart.Year} — " +
                               $"{(inOfficeDays >= reg.NumberDays ? "Cumpriu" : "Não cumpriu")} " +
                               $"{inOfficeDays} de {reg.NumberDays} dias presenciais");

                        // Advancing from weekEnd instead of from cur keeps every later iteration
                        // aligned on a Monday.
                        cur = weekEnd.AddDays(1);
                    }
                }
            }

            // Verdicts from different regimes use the same " | " separator as verdicts within a
            // regime, so they form one continuous list.
            return string.Join(" | ", sb);
        }
        /// <summary>
        /// Appends a placeholder row for a day off. Identity, date and schedule fields come from
        /// the arguments; movements, hour totals and extra-hour breakdowns are blank or zero, and
        /// flags are false. Unlike AddRow there is no try block, so a missing column or a rejected
        /// value throws to the caller.
        /// </summary>
        private static void AddDefaultDayOffRow(DataTable result, string idEmployee, int number, string name, string depName,
                                        DateTime date, string expectedHours, string extraInfo, string absenceInfo,
                                        string textColor, string backColor, string rhEmployeeNumber, string scheduleInfo,
                                        bool randomId, bool hasVacations, bool hasAbsences)
        {
            DataRow NewRow = result.NewRow();
            NewRow["idEmployee"] = idEmployee;
            NewRow["number"] = number;
            NewRow["name"] = name;
            NewRow["depName"] = depName;
            NewRow["date"] = date;
            // The display string, week-day name and week value are derived here from date, while
            // AddRow expects them passed in already formatted.
            NewRow["dateStr"] = date.DateTimeToStringToShowToUser();
            NewRow["weekDayName"] = BusinessCalendarHelper.GetWeekDayName(date);
            NewRow["weekCalc"] = date.GetWeekCalc();

            // Aqui vai tudo a vazio e apenas vamos mostrar a info do  dayoff
            NewRow["movEntry1"] = string.Empty;
            NewRow["movExit1"] = string.Empty;
            NewRow["movEntry2"] = string.Empty;
            NewRow["movExit2"] = string.Empty;
            NewRow["movEntry3"] = string.Empty;
            NewRow["movExit3"] = string.Empty;
            NewRow["movEntry4"] = string.Empty;
            NewRow["movExit4"] = string.Empty;
            NewRow["movEntry5"] = string.Empty;
            NewRow["movExit5"] = string.Empty;
            NewRow["expectedHours"] = expectedHours;
            NewRow["efectiveHoursOriginal"] = string.Empty;
            NewRow["extraHours"] = string.Empty;
            NewRow["late"] = string.Empty;
            NewRow["extraInfo"] = extraInfo;
            NewRow["absenceInfo"] = absenceInfo;
            NewRow["hasErrors"] = "false";
            // Numeric hour columns get 0f here, while AddRow receives these values as strings.
            NewRow["HoursExpectedWork"] = 0f;
            NewRow["HoursEfectiveWork"] = 0f;
            NewRow["HoursLateTime"] = 0f;
            NewRow["HoursExtra"] = 0f;
            NewRow["textColor"] = textColor;
            NewRow["backColor"] = backColor;
            NewRow["rhEmployeeNumber"] = rhEmployeeNumber;
            NewRow["scheduleInfo"] = scheduleInfo;
            NewRow["packageHoursMonthBefore"] = string.Empty;
            NewRow["packageHoursBalanceDay"] = string.Empty;
            NewRow["packageHoursBalanceMonth"] = string.Empty;
            NewRow["packageHoursBalanceMonthAccumulated"] = string.Empty;

            // With randomId true, each call gets a fresh GUID, so several placeholder rows have
            // distinct ids. With false, every such row shares "-1".
            NewRow["idWorkResume"] = randomId ? Guid.NewGuid().ToString() : "-1";
            // The ten movement timestamps and the day bounds all get the same fixed 1 January 2000
            // value instead of being left empty.
            NewRow["m1"] = new DateTime(2000, 1, 1);
            NewRow["m2"] = new DateTime(2000, 1, 1);
            NewRow["m3"] = new DateTime(2000, 1, 1);
            NewRow["m4"] = new DateTime(2000, 1, 1);
            NewRow["m5"] = new DateTime(2000, 1, 1);
            NewRow["m6"] = new DateTime(2000, 1, 1);
            NewRow["m7"] = new DateTime(2000, 1, 1);
            NewRow["m8"] = new DateTime(2000, 1, 1);
            NewRow["m9"] = new DateTime(2000, 1, 1);
            NewRow["m10"] = new DateTime(2000, 1, 1);
            NewRow["startOfDay"] = new DateTime(2000, 1, 1);
            NewRow["endOfDay"] = new DateTime(2000, 1, 1);
            NewRow["nightWork"] = string.Empty;
            NewRow["extraHoursOriginalValue"] = string.Empty;
            NewRow["extraHoursManualValue"] = string.Empty;
            NewRow["extraHoursToDisplay"] = string.Empty;
            NewRow["extraHoursAproved"] = false;
            NewRow["packageHoursBalanceDayManual"] = string.Empty;
            NewRow["idHoursPackageResume"] = string.Empty;
            NewRow["packageHoursBalanceDayOriginal"] = string.Empty;
            NewRow["hourPackageApproved"] = false;
            NewRow["systemAbsencesDeleted"] = false;
            NewRow["closed"] = false;
            NewRow["movementsDetails"] = string.Empty;
            NewRow["exists"] = false;
            NewRow["faults"] = false;
            NewRow["extraHoursDefault"] = string.Empty;
            NewRow["extraHoursFirstExtraHour"] = string.Empty;
            NewRow["extraHoursSecondExtraHour"] = string.Empty;
            NewRow["extraHoursThirdExtraHour"] = string.Empty;
            NewRow["extraHoursSaturdays"] = string.Empty;
            NewRow["extraHoursSundays"] = string.Empty;
            NewRow["extraHoursHolidays"] = string.Empty;
            NewRow["extraHoursDay"] = string.Empty;
            NewRow["extraHoursNight"] = string.Empty;
            NewRow["extraHoursNocturnal"] = string.Empty;
            NewRow["extraHoursUntilLimit"] = string.Empty;
            NewRow["extraHoursAfterLimit"] = string.Empty;
            NewRow["extraHoursOnDayOff"] = string.Empty;
            NewRow["extraHoursWorkOnHolidays"] = string.Empty;
            NewRow["extraHoursWorkOnSundays"] = string.Empty;
            NewRow["extraHoursWorkOnSaturdays"] = string.Empty;
            NewRow["extraHoursFirstExtraHourNight"] = string.Empty;
            NewRow["extraHoursSecondExtraHourNight"] = string.Empty;
            NewRow["extraHoursOnDayOffNight"] = string.Empty;
            NewRow["zones"] = string.Empty;
            NewRow["efectiveWorkHoursManual"] = false;
            NewRow["efectiveWorkHoursManualValue"] = string.Empty;
            NewRow["efectiveHours"] = string.Empty;
            NewRow["fullEfectiveWorkHours"] = string.Empty;
            NewRow["closedToEmployees"] = false;
            NewRow["observations"] = string.Empty;
            NewRow["diurnalWork"] = string.Empty;
            // Boolean inputs are stored as "S" or "N", the same encoding used by AddRow's
            // hasVacations, hasAbsences and isDayOff parameters.
            NewRow["hasVacations"] = hasVacations ? "S" : "N";
            NewRow["hasAbsences"] = hasAbsences ? "S" : "N";
            // Every row built by this method has isDayOff set to "S".
            NewRow["isDayOff"] = "S";


            // The row joins the table only after every column is assigned.
            result.Rows.Add(NewRow);
        }

        /// <summary>
        /// Adiciona uma linha de registo ao datatable
        /// </summary>
        private static void AddRow(DataTable result, string idEmployee, int number, string name, string depName,
                            string date, string dateStr, string weekDayName, string weekCalc, string movEntry1, string movExit1,
                            string movEntry2, string movExit2, string movEntry3, string movExit3, string movEntry4, string movExit4,
                            string movEntry5, string movExit5, string expectedHours, string efectiveHoursOriginal, string extraHours,
                            string late, string extraInfo, string absenceInfo, string hasErrors, string hoursExpectedWork, string hoursEfectiveWork,
                            string hoursLateTime, string hoursExtra, string textColor, string backColor, string rhEmployeeNumber, string scheduleInfo,
                            string packageHoursMonthBefore, string packageHoursBalanceDay, string packageHoursBalanceMonth,
                            string packageHoursBalanceMonthAccumulated, string idWorkResume, string m1 = "2021-01-01 00:00:00",
                            string m2 = "2021-01-01 00:00:00", string m3 = "2021-01-01 00:00:00", string m4 = "2021-01-01 00:00:00", string m5 = "2021-01-01 00:00:00",
                            string m6 = "2021-01-01 00:00:00", string m7 = "2021-01-01 00:00:00", string m8 = "2021-01-01 00:00:00",
                            string m9 = "2021-01-01 00:00:00", string m10 = "2021-01-01 00:00:00",
                            string startOfDay = "2021-01-01 00:00:00", string endOfDay = "2021-01-01 23:59:59",
                            string nightWork = "", string extraHoursOriginalValue = "", string extraHoursManualValue = "",
                            string packageHoursBalanceDayManual = "", string idHoursPackageResume = "", string packageHoursBalanceDayOriginal = "",
                            string efectiveHours = "", string fullEfectiveWorkHours = "",
                            bool closed = false, string movementsDetails = "", bool exists = false, bool faults = false,
                            string extraHoursDefault = "", string extraHoursFirstExtraHour = "", string extraHoursSecondExtraHour = "",
                            string extraHoursThirdExtraHour = "", string extraHoursSaturdays = "", string extraHoursSundays = "", string extraHoursHolidays = "", string extraHoursDay = "", string extraHoursNight = "", string extraHoursNocturnal = "",
                            string extraHoursUntilLimit = "", string extraHoursAfterLimit = "", string extraHoursOnDayOff = "",
                            string extraHoursWorkOnHolidays = "", string extraHoursWorkOnSundays = "", string extraHoursWorkOnSaturdays = "",
                            string extraHoursFirstExtraHourNight = "", string extraHoursSecondExtraHourNight = "", string extraHoursOnDayOffNight = "", string zones = "", bool efectiveWorkHoursManual = false, string efectiveWorkHoursManualValue = "", bool closedToEmployees = false, string observations = "", string diurnalWork = "",
                            string hasVacations = "N", string hasAbsences = "N", string isDayOff = "N", string extraHoursToDisplay = "", bool extraHoursAproved = false, bool hourPackageApproved = false)
        {
            // Values arrive as strings or bools and are assigned as given. When m1..m10 and the
            // day bounds are omitted, they default to text timestamps on 1 January 2021, with
            // endOfDay at 23:59:59. Any exception, such as a missing column, is logged and
            // swallowed, so the caller gets neither a row nor an error.
            try
            {
                // NewRow only creates a row with the table's schema; the row is not part of the
                // table until Rows.Add below.
                DataRow NewRow = result.NewRow();

                NewRow["idEmployee"] = idEmployee;
                NewRow["number"] = number;
                NewRow["name"] = name;
                NewRow["depName"] = depName;
                NewRow["date"] = date; //data
                NewRow["dateStr"] = dateStr; //data em formato string serializada no formato utilizado pelo utilizador
                NewRow["weekDayName"] = weekDayName;  //Dia da semana (Nome do dia da semana)
                NewRow["weekCalc"] = weekCalc;
                NewRow["movEntry1"] = movEntry1; // Entrada (marcacao 1)
                NewRow["movExit1"] = movExit1;   // saida (marcacao 2)
                NewRow["movEntry2"] = movEntry2; // Entrada 2 (marcacao 3)
                NewRow["movExit2"] = movExit2;   // saida 2 (marcacao 4)
                NewRow["movEntry3"] = movEntry3; // Entrada 3 (marcacao 5)
                NewRow["movExit3"] = movExit3;   // saida 3 (marcacao 6)
                NewRow["movEntry4"] = movEntry4; // Entrada 4
                NewRow["movExit4"] = movExit4;   // saida 4
                NewRow["movEntry5"] = movEntry5; // Entrada 5
                NewRow["movExit5"] = movExit5;   // saida 5
                NewRow["expectedHours"] = expectedHours; // Horário do dia
                NewRow["efectiveHoursOriginal"] = efectiveHoursOriginal; // Tempo Efetivo calculado na originalmente
                NewRow["extraHours"] = extraHours; //Horas Extra calculado na original
                NewRow["late"] = late; //Horas em atraso calculado na original
                NewRow["extraInfo"] = extraInfo; //Informação adicional na marcação (Férias, feriado, folga, etc...)
                NewRow["absenceInfo"] = absenceInfo; //Ausência (Se a celula foi preenchida )
                NewRow["hasErrors"] = hasErrors; //tem algum erro na linha?
                NewRow["HoursExpectedWork"] = hoursExpectedWork; //double que contém as horas esperadas 
                NewRow["HoursEfectiveWork"] = hoursEfectiveWork; //double que contém as horas efetivas que trabalhou (calculada originalmente)
                NewRow["HoursLateTime"] = hoursLateTime; //double que contém as horas em atraso na original
                NewRow["HoursExtra"] = hoursExtra; //double que contém as horas extra na original
                NewRow["textColor"] = textColor; //Cor do texto da celula
                NewRow["backColor"] = backColor; //Cor de fundo da celula
                NewRow["rhEmployeeNumber"] = rhEmployeeNumber; //número do funcionario no rh
                NewRow["scheduleInfo"] = scheduleInfo; //Informação adicional da célula do horário (artento na forma como o seu conteúdo é construido)
                NewRow["packageHoursMonthBefore"] = packageHoursMonthBefore; //horas do PC valculadas até ao dia anterior
                NewRow["packageHoursBalanceDay"] = packageHoursBalanceDay; //horas do PC picadas no dia (afeta o valor das horas do mês)
                NewRow["packageHoursBalanceMonth"] = packageHoursBalanceMonth; //horas do PC picadas no mês (afeta o valor das horas extra)
                NewRow["packageHoursBalanceMonthAccumulated"] = packageHoursBalanceMonthAccumulated; //Total das horas do PC (PackageHoursMounthBefore + balanceDay + balanceMonth)

                NewRow["idWorkResume"] = idWorkResume; //idWorkResume
                NewRow["m1"] = m1;
                NewRow["m2"] = m2;
                NewRow["m3"] = m3;
                NewRow["m4"] = m4;
                NewRow["m5"] = m5;
                NewRow["m6"] = m6;
                NewRow["m7"] = m7;
                NewRow["m8"] = m8;
                NewRow["m9"] = m9;
                NewRow["m10"] = m10;
                NewRow["startOfDay"] = startOfDay;
                NewRow["endOfDay"] = endOfDay;
                NewRow["nightWork"] = nightWork;
                NewRow["extraHoursOriginalValue"] = extraHoursOriginalValue;
                NewRow["extraHoursManualValue"] = extraHoursManualValue;
                NewRow["extraHoursToDisplay"] = extraHoursToDisplay;
                NewRow["extraHoursAproved"] = extraHoursAproved;
                NewRow["packageHoursBalanceDayManual"] = packageHoursBalanceDayManual;
                NewRow["idHoursPackageResume"] = idHoursPackageResume;
                NewRow["packageHoursBalanceDayOriginal"] = packageHoursBalanceDayOriginal;
                NewRow["hourPackageApproved"] = hourPackageApproved;
                // systemAbsencesDeleted has no parameter, so it is false for every row built here.
                NewRow["systemAbsencesDeleted"] = false;
                NewRow["closed"] = closed;
                NewRow["movementsDetails"] = movementsDetails;
                NewRow["exists"] = exists;
                NewRow["faults"] = faults;
                NewRow["extraHoursDefault"] = extraHoursDefault;
                NewRow["extraHoursFirstExtraHour"] = extraHoursFirstExtraHour;
                NewRow["extraHoursSecondExtraHour"] = extraHoursSecondExtraHour;
                NewRow["extraHoursThirdExtraHour"] = extraHoursThirdExtraHour;
                NewRow["extraHoursSaturdays"] = extraHoursSaturdays;
                NewRow["extraHoursSundays"] = extraHoursSundays;
                NewRow["extraHoursHolidays"] = extraHoursHolidays;
                NewRow["extraHoursDay"] = extraHoursDay;
                NewRow["extraHoursNight"] = extraHoursNight;
                NewRow["extraHoursNocturnal"] = extraHoursNocturnal;
                NewRow["extraHoursUntilLimit"] = extraHoursUntilLimit;
                NewRow["extraHoursAfterLimit"] = extraHoursAfterLimit;
                NewRow["extraHoursOnDayOff"] = extraHoursOnDayOff;
                NewRow["extraHoursWorkOnHolidays"] = extraHoursWorkOnHolidays;
                NewRow["extraHoursWorkOnSundays"] = extraHoursWorkOnSundays;
                NewRow["extraHoursWorkOnSaturdays"] = extraHoursWorkOnSaturdays;
                NewRow["extraHoursFirstExtraHourNight"] = extraHoursFirstExtraHourNight;
                NewRow["extraHoursSecondExtraHourNight"] = extraHoursSecondExtraHourNight;
                NewRow["extraHoursOnDayOffNight"] = extraHoursOnDayOffNight;
                NewRow["zones"] = zones;
                NewRow["efectiveWorkHoursManual"] = efectiveWorkHoursManual;
                NewRow["efectiveWorkHoursManualValue"] = efectiveWorkHoursManualValue;
                NewRow["efectiveHours"] = efectiveHours;
                NewRow["fullEfectiveWorkHours"] = fullEfectiveWorkHours;
                NewRow["closedToEmployees"] = closedToEmployees;
                NewRow["observations"] = observations;
                NewRow["diurnalWork"] = diurnalWork;
                NewRow["hasVacations"] = hasVacations;
                NewRow["hasAbsences"] = hasAbsences;
                NewRow["isDayOff"] = isDayOff;

                // Added last, so a failure in any earlier assignment leaves the table unchanged.
                result.Rows.Add(NewRow);
            }
            catch (Exception e)
            {
                // The log text carries the exception message, and the exception object itself is
                // passed along too.
                track.infrastructure.logging.AppLog.Log.Error("Error " + e.Message, e);
            }
        }
    }
}
