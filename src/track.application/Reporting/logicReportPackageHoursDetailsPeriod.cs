/*
 * Builds an hour-package balance report per employee for a period. For each selected employee it
 * records the balance up to the second before the period, two kinds of totals inside the period,
 * and the balance at the period's end. Each figure is fetched in minutes from the hour-package
 * repository and is stored both as the raw number and as a signed hours:minutes string. Employees
 * are looked up in the cached auxiliary tables, and an id with no match adds nothing to either
 * output table. Any error during the loop is logged and the rows added so far are returned.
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
    public class logicReportPackageHoursDetailsPeriod
    {
        public static DataTable ConsultData(ILogicContext pLogic, ArrayList selectedIdEmployees, DateTime startDate, DateTime endDate, ref DataTable result, ref DataTable selectedEmployees)
        {
            // Parsing runs before the try block, so an entry that is not a Guid throws to the
            // caller instead of being logged, and the ref tables are then left as the caller
            // passed them.
            List<Guid> idsEmployees = selectedIdEmployees.Cast<object>().Select(x => Guid.Parse(x.ToString())).ToList();

            result = new DataTable();
            result.Columns.Add("idEmployee", typeof(string));
            result.Columns.Add("number", typeof(int));
            result.Columns.Add("name", typeof(string));
            result.Columns.Add("depName", typeof(string));
            result.Columns.Add("dateBeforePeriod", typeof(string));
            result.Columns.Add("balanceBeforePeriod", typeof(string));
            result.Columns.Add("strBalanceBeforePeriod", typeof(string));
            result.Columns.Add("negativePeriod", typeof(string));
            result.Columns.Add("strNegativePeriod", typeof(string));
            result.Columns.Add("positivePeriod", typeof(string));
            result.Columns.Add("strPositivePeriod", typeof(string));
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
                // endDate becomes the last second of its own day; an end of 10:15 becomes 23:59:59
                // that same day, so everything on the end day is inside the range.
                endDate = endDate.Date.AddDays(1).AddSeconds(-1);

                // One second before the first day, that is 23:59:59 on the previous day, so the
                // opening balance stops exactly where the period begins.
                DateTime dateBeforePeriod = startDate.AddSeconds(-1);

                foreach (Guid idsEmployee in idsEmployees)
                {
                    string idEmployee = idsEmployee.ToString();

                    EmployeeDto employee = pLogic.AuxiliarTables.Employees.FirstOrDefault(x => x.IdEmployees == Guid.Parse(idEmployee));

                    if (employee != null)
                    {
                        selectedEmployees.Rows.Add(idEmployee, employee.Number, employee.Name, pLogic.AuxiliarTables.Departments.FirstOrDefault(x => x.IdDepartment == employee.IdDepartment)?.Name ?? string.Empty, employee.RhEmployeeNumber);

                        // The four calls differ only in range and in the last two arguments. Both
                        // balances run from the same fixed early date, which makes them running
                        // totals. The two period figures cover only startDate to endDate. All
                        // values are minutes.
                        int balanceBeforePeriod = pLogic.HourPackageRepository.GetTotalHoursPackageFromEmployeeAndDate(Guid.Parse(idEmployee), new DateTime(2000, 1, 1), dateBeforePeriod, 0, true);
                        int negativePeriod = pLogic.HourPackageRepository.GetTotalHoursPackageFromEmployeeAndDate(Guid.Parse(idEmployee), startDate, endDate, 2, false);
                        int positivePeriod = pLogic.HourPackageRepository.GetTotalHoursPackageFromEmployeeAndDate(Guid.Parse(idEmployee), startDate, endDate, 1, false);
                        int balance = pLogic.HourPackageRepository.GetTotalHoursPackageFromEmployeeAndDate(Guid.Parse(idEmployee), new DateTime(2000, 1, 1), endDate, 0, true);

                        TimeSpan t = TimeSpan.FromMinutes(balanceBeforePeriod);
                        // Worked example for -90 minutes: TotalHours is -1.5, the cast gives -1
                        // and mm gives 30, so the text is -1:30. The minus is stripped to 1:30,
                        // padded to 01:30 and, because the count is negative, prefixed again to
                        // give -01:30. The sign comes from the minute count because -30 minutes
                        // casts to 0 hours and would otherwise print as 00:30 with no sign.
                        string strBalanceBeforePeriod = string.Format("{0}:{1:mm}", (int)t.TotalHours, t).Replace("-", "");
                        // Only one zero is ever added, so 600 minutes stays 10:00 and 6000 minutes
                        // prints as 100:00.
                        if (strBalanceBeforePeriod.Length < 5)
                            strBalanceBeforePeriod = "0" + strBalanceBeforePeriod;
                        if (balanceBeforePeriod < 0)
                            strBalanceBeforePeriod = "-" + strBalanceBeforePeriod;

                        t = TimeSpan.FromMinutes(negativePeriod);
                        string strNegativePeriod = string.Format("{0}:{1:mm}", (int)t.TotalHours, t).Replace("-", "");
                        if (strNegativePeriod.Length < 5)
                            strNegativePeriod = "0" + strNegativePeriod;
                        if (negativePeriod < 0)
                            strNegativePeriod = "-" + strNegativePeriod;

                        t = TimeSpan.FromMinutes(positivePeriod);
                        string strPositivePeriod = string.Format("{0}:{1:mm}", (int)t.TotalHours, t).Replace("-", "");
                        if (strPositivePeriod.Length < 5)
                            strPositivePeriod = "0" + strPositivePeriod;
                        if (positivePeriod < 0)
                            strPositivePeriod = "-" + strPositivePeriod;

                        t = TimeSpan.FromMinutes(balance);
                        string strBalance = string.Format("{0}:{1:mm}", (int)t.TotalHours, t).Replace("-", "");
                        if (strBalance.Length < 5)
                            strBalance = "0" + strBalance;
                        if (balance < 0)
                            strBalance = "-" + strBalance;

                        // Values are placed by position, so their order must follow the column
                        // order above; the int balances go into string columns and are stored as
                        // text.
                        result.Rows.Add(
                            idEmployee,
                            employee.Number,
                            employee.Name,
                            pLogic.AuxiliarTables.Departments.FirstOrDefault(x => x.IdDepartment == employee.IdDepartment)?.Name ?? string.Empty,
                            DateTimeHelper.DateTimeToStringToShowToUser(dateBeforePeriod),
                            balanceBeforePeriod,
                            strBalanceBeforePeriod,
                            negativePeriod,
                            strNegativePeriod,
                            positivePeriod,
                            strPositivePeriod,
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
