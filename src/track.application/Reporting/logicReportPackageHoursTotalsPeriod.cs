/*
 * Builds an hour-package comparison report per employee across three points. These are a previous
 * window of the same length that ends the day before the selected period, the selected period
 * itself, and the balance at its end. For each selected employee found in the cached auxiliary
 * tables it fetches seven minute totals from the hour-package repository and turns each into a
 * signed hours:minutes string. It then adds one wide row to result and one identity row to
 * selectedEmployees. The dates that place the previous window are worked out once before the loop
 * and shared by all employees. Errors are logged and the rows built so far are returned.
 */
using track.application.Dtos.Aggregates;
using track.domain.Entities;
using track.application.Helpers;
using track.application.Interfaces;
using track.infrastructure.logging;
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using ClosedXML.Excel;
using System.Linq;

namespace track.application.Reporting
{
    public class logicReportPackageHoursTotalsPeriod
    {
        public static DataTable ConsultData(ILogicContext pLogic, ArrayList selectedIdEmployees, DateTime startDate, DateTime endDate, ref DataTable result, ref DataTable selectedEmployees)
        {
            // Parsing runs before the try block, so an entry that is not a Guid throws to the
            // caller instead of being logged, and the ref tables keep the caller's values.
            List<Guid> idsEmployees = selectedIdEmployees.Cast<object>().Select(x => Guid.Parse(x.ToString())).ToList();

            result = new DataTable();
            result.Columns.Add("idEmployee", typeof(string));
            result.Columns.Add("number", typeof(int));
            result.Columns.Add("name", typeof(string));
            result.Columns.Add("depName", typeof(string));
            result.Columns.Add("dateBeforeLast", typeof(string));
            result.Columns.Add("balanceBeforeLast", typeof(string));
            result.Columns.Add("strBalanceBeforeLast", typeof(string));
            result.Columns.Add("negativeBeforeLast", typeof(string));
            result.Columns.Add("strNegativeBeforeLast", typeof(string));
            result.Columns.Add("positiveBeforeLast", typeof(string));
            result.Columns.Add("strPositiveBeforeLast", typeof(string));
            result.Columns.Add("dateLast", typeof(string));
            result.Columns.Add("balanceLast", typeof(string));
            result.Columns.Add("strBalanceLast", typeof(string));
            result.Columns.Add("negativeLast", typeof(string));
            result.Columns.Add("strNegativeLast", typeof(string));
            result.Columns.Add("positiveLast", typeof(string));
            result.Columns.Add("strPositiveLast", typeof(string));
            result.Columns.Add("date", typeof(string));
            result.Columns.Add("balance", typeof(string));
            result.Columns.Add("strBalance", typeof(string));
            result.Columns.Add("rhEmployeeNumber", typeof(string));

            selectedEmployees = new DataTable();
            selectedEmployees.Columns.Add("idEmployee", typeof(string));
            selectedEmployees.Columns.Add("number", typeof(int));
            selectedEmployees.Columns.Add("name", typeof(string));
            selectedEmployees.Columns.Add("depName", typeof(string));
            selectedEmployees.Columns.Add("rhEmployeeNumber", typeof(string));

            try
            {
                // Asegurar que los filtros son por día completo
                startDate = startDate.Date;
                // endDate becomes 23:59:59 on its own day so the selected period covers whole
                // days.
                endDate = endDate.Date.AddDays(1).AddSeconds(-1);

                // days counts the gaps between the first and last day, so a seven-day selection
                // gives 6, not 7.
                int days = (endDate.Date - startDate).Days;
                // Worked example with first day S and last day S+6: days is 6 and endDate is S+6
                // at 23:59:59. That makes dateOfLastPeriod S-8 at 23:59:59, dateOfLast S-7 at
                // midnight and dateOfBeforeLast S-1 at 23:59:59. The previous window is therefore
                // S-7 to S-1, seven whole days like the selection, and dateOfLastPeriod is the
                // second before it starts.
                DateTime dateOfLastPeriod = endDate.AddDays(-(days * 2) - 2);
                DateTime dateOfLast = dateOfLastPeriod.AddDays(1).Date;
                DateTime dateOfBeforeLast = endDate.AddDays(-days - 1);

                foreach (Guid idsEmployee in idsEmployees)
                {
                    string idEmployee = idsEmployee.ToString();

                    EmployeeDto employee = pLogic.AuxiliarTables.Employees.FirstOrDefault(x => x.IdEmployees == Guid.Parse(idEmployee));

                    if (employee != null)
                    {
                        // The department name is empty when the employee's department is not in
                        // the cached list.
                        selectedEmployees.Rows.Add(idEmployee, employee.Number, employee.Name, pLogic.AuxiliarTables.Departments.FirstOrDefault(x => x.IdDepartment == employee.IdDepartment)?.Name ?? string.Empty, employee.RhEmployeeNumber);

                        // Three running balances run from a fixed early date to the three cut-off
                        // points. The four windowed calls cover either the previous window
                        // (dateOfLast to dateOfBeforeLast) or the selected period (startDate to
                        // endDate). Only the range and the last two arguments change between
                        // calls, and every result is in minutes.
                        int balanceLastPeriod = pLogic.HourPackageRepository.GetTotalHoursPackageFromEmployeeAndDate(Guid.Parse(idEmployee), new DateTime(2000, 1, 1), dateOfLastPeriod, 0, true);
                        int negativeLast = pLogic.HourPackageRepository.GetTotalHoursPackageFromEmployeeAndDate(Guid.Parse(idEmployee), dateOfLast, dateOfBeforeLast, 2, false);
                        int positiveLast = pLogic.HourPackageRepository.GetTotalHoursPackageFromEmployeeAndDate(Guid.Parse(idEmployee), dateOfLast, dateOfBeforeLast, 1, false);
                        int balanceBeforeLast = pLogic.HourPackageRepository.GetTotalHoursPackageFromEmployeeAndDate(Guid.Parse(idEmployee), new DateTime(2000, 1, 1), dateOfBeforeLast, 0, true);
                        int negativeBeforeLast = pLogic.HourPackageRepository.GetTotalHoursPackageFromEmployeeAndDate(Guid.Parse(idEmployee), startDate, endDate, 2, false);
                        int positiveBeforeLast = pLogic.HourPackageRepository.GetTotalHoursPackageFromEmployeeAndDate(Guid.Parse(idEmployee), startDate, endDate, 1, false);
                        int balance = pLogic.HourPackageRepository.GetTotalHoursPackageFromEmployeeAndDate(Guid.Parse(idEmployee), new DateTime(2000, 1, 1), endDate, 0, true);

                        // Each of the seven blocks below formats the same way. -90 minutes gives
                        // -01:30, and -30 gives -00:30 because the sign comes from the minute
                        // count and not from the truncated hours. 6000 gives 100:00.
                        TimeSpan t = TimeSpan.FromMinutes(balanceLastPeriod);
                        string strBalanceBeforeLast = string.Format("{0}:{1:mm}", (int)t.TotalHours, t).Replace("-", "");
                        if (strBalanceBeforeLast.Length < 5)
                            strBalanceBeforeLast = "0" + strBalanceBeforeLast;
                        if (balanceLastPeriod < 0)
                            strBalanceBeforeLast = "-" + strBalanceBeforeLast;

                        t = TimeSpan.FromMinutes(negativeLast);
                        string strNegativeBeforeLast = string.Format("{0}:{1:mm}", (int)t.TotalHours, t).Replace("-", "");
                        if (strNegativeBeforeLast.Length < 5)
                            strNegativeBeforeLast = "0" + strNegativeBeforeLast;
                        if (negativeLast < 0)
                            strNegativeBeforeLast = "-" + strNegativeBeforeLast;

                        t = TimeSpan.FromMinutes(positiveLast);
                        string strPositiveBeforeLast = string.Format("{0}:{1:mm}", (int)t.TotalHours, t).Replace("-", "");
                        if (strPositiveBeforeLast.Length < 5)
                            strPositiveBeforeLast = "0" + strPositiveBeforeLast;
                        if (positiveLast < 0)
                            strPositiveBeforeLast = "-" + strPositiveBeforeLast;

                        t = TimeSpan.FromMinutes(balanceBeforeLast);
                        string strBalanceLast = string.Format("{0}:{1:mm}", (int)t.TotalHours, t).Replace("-", "");
                        if (strBalanceLast.Length < 5)
                            strBalanceLast = "0" + strBalanceLast;
                        if (balanceBeforeLast < 0)
                            strBalanceLast = "-" + strBalanceLast;

                        t = TimeSpan.FromMinutes(negativeBeforeLast);
                        string strNegativeLast = string.Format("{0}:{1:mm}", (int)t.TotalHours, t).Replace("-", "");
                        if (strNegativeLast.Length < 5)
                            strNegativeLast = "0" + strNegativeLast;
                        if (negativeBeforeLast < 0)
                            strNegativeLast = "-" + strNegativeLast;

                        t = TimeSpan.FromMinutes(positiveBeforeLast);
                        string strPositiveLast = string.Format("{0}:{1:mm}", (int)t.TotalHours, t).Replace("-", "");
                        if (strPositiveLast.Length < 5)
                            strPositiveLast = "0" + strPositiveLast;
                        if (positiveBeforeLast < 0)
                            strPositiveLast = "-" + strPositiveLast;

                        t = TimeSpan.FromMinutes(balance);
                        string strBalance = string.Format("{0}:{1:mm}", (int)t.TotalHours, t).Replace("-", "");
                        if (strBalance.Length < 5)
                            strBalance = "0" + strBalance;
                        if (balance < 0)
                            strBalance = "-" + strBalance;

                        // Values fill the columns by position. The columns ending in BeforeLast
                        // get the opening balance at dateOfLastPeriod and the previous window's
                        // two totals. The columns ending in Last get the balance at
                        // dateOfBeforeLast and the selected period's two totals. The final group
                        // gets the balance at endDate. Reordering either this list or the column
                        // list shifts data into the wrong column.
                        result.Rows.Add(
                            idEmployee,
                            employee.Number,
                            employee.Name,
                            pLogic.AuxiliarTables.Departments.FirstOrDefault(x => x.IdDepartment == employee.IdDepartment)?.Name ?? string.Empty,
                            DateTimeHelper.DateTimeToStringToShowToUser(dateOfLastPeriod),
                            balanceLastPeriod,
                            strBalanceBeforeLast,
                            negativeLast,
                            strNegativeBeforeLast,
                            positiveLast,
                            strPositiveBeforeLast,
                            DateTimeHelper.DateTimeToStringToShowToUser(dateOfBeforeLast),
                            balanceBeforeLast,
                            strBalanceLast,
                            negativeBeforeLast,
                            strNegativeLast,
                            positiveBeforeLast,
                            strPositiveLast,
                            DateTimeHelper.DateTimeToStringToShowToUser(endDate),
                            balance,
                            strBalance,
                            employee.RhEmployeeNumber
                        );
                    }
                }
            }
            catch (Exception exception)
            {
                AppLog.Log.Error("", exception);
            }

            return result;
        }
    }
}
