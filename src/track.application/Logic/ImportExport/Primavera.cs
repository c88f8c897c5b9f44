/*
 * Writes a DataTable with Portuguese column headings to a text file, one line per qualifying row,
 * by concatenating column values in a fixed order. Only the employee number, date and quantity are
 * reshaped, by private helpers producing a 10-character right-aligned number, a ddMMyyyy date and
 * a padded quantity; other columns are appended as they are. Optional arguments replace every
 * row's meal allowance and can drop the statistics-exclusion column. Errors are logged and
 * swallowed.
 */
using System;
using System.IO;
using System.Data;
using track.application.Helpers;
using track.infrastructure.logging;

namespace track.application.Logic.ImportExport
{
    public class Primavera
    {
        #region Export File

        public Primavera()
        {
        }

        /// <summary>
        /// A row is written unless HorasFaltas, Funcionario and Codigo are all empty. A missing
        /// column or an unparsable date throws inside the loop, and the catch then logs the error
        /// and ends writing with the lines so far.
        /// </summary>
        public void generateFile(DataTable dtResult, string path, string mealAllowance = "", bool statistics = true)
        {
            try
            {
                string ln;
                string employeeNumber;
                string Date;
                string Code;
                string Quantity;

                StreamWriter sw = File.CreateText(path);

                for (int i = 0; i < dtResult.Rows.Count; i++)
                {
                    if (dtResult.Rows[i]["HorasFaltas"].ToString().CompareTo("") != 0 ||
                        dtResult.Rows[i]["Funcionario"].ToString().CompareTo("") != 0 ||
                        dtResult.Rows[i]["Codigo"].ToString().CompareTo("") != 0)
                    {
                        ln = dtResult.Rows[i]["HorasFaltas"].ToString();
                        employeeNumber = dtResult.Rows[i]["Funcionario"].ToString();
                        ln = ln + EmployeeNumber(employeeNumber);
                        Date = dtResult.Rows[i]["Data"].ToString();
                        ln = ln + DateBuilder(Date);
                        Code = dtResult.Rows[i]["Codigo"].ToString();
                        ln = ln + Code;
                        Quantity = dtResult.Rows[i]["Duracao"].ToString();
                        Quantity = StringHelper.FormatQuantity(Quantity);
                        ln = ln + QuantityBuilder(Quantity);
                        ln = ln + dtResult.Rows[i]["Horas"].ToString();
                        // A non-empty mealAllowance overrides the Subs.Alimentacao value on every
                        // row.
                        if (mealAllowance != "")
                        {
                            ln = ln + mealAllowance;
                        }
                        else
                        {
                            ln = ln + dtResult.Rows[i]["Subs.Alimentacao"].ToString();
                        }
                        ln = ln + dtResult.Rows[i]["Subs.Turno"].ToString();
                        // Passing statistics as false removes the ExcluiEstatisticas value, which
                        // shortens every line.
                        if (statistics)
                        {
                            ln = ln + dtResult.Rows[i]["ExcluiEstatisticas"].ToString();
                        }
                        ln = ln + dtResult.Rows[i]["ExcluiProcessamento"].ToString();
                        sw.WriteLine(ln);
                        ln = string.Empty;
                    }
                }

                if (sw != null)
                    sw.Close();
            }
            catch (Exception ex)
            {
                AppLog.Log.Error("", ex);
            }
        }

        /// <summary>
        /// Right-aligns the number in ten characters, so "123" becomes seven spaces followed by
        /// "123". An empty number or one longer than ten characters becomes ten spaces, and the
        /// number itself is lost.
        /// </summary>
        private string EmployeeNumber(string Number)
        {
            if (Number.Length == 1)
                return "         " + Number;

            if (Number.Length == 2)
                return "        " + Number;

            if (Number.Length == 3)
                return "       " + Number;

            if (Number.Length == 4)
                return "      " + Number;

            if (Number.Length == 5)
                return "     " + Number;

            if (Number.Length == 6)
                return "    " + Number;

            if (Number.Length == 7)
                return "   " + Number;

            if (Number.Length == 8)
                return "  " + Number;

            if (Number.Length == 9)
                return " " + Number;

            if (Number.Length == 10)
                return Number;

            return "          ";
        }

        /// <summary>
        /// Commas become dots first, so "12,50" is measured as "12.50". A six-character value
        /// passes unchanged, while an empty or longer value becomes the fixed "   0.0".
        /// </summary>
        private string QuantityBuilder(string Quantity)
        {
            Quantity = Quantity.Replace(",", ".");

            if (Quantity.Length == 1)
                return "   " + Quantity;

            if (Quantity.Length == 2)
                return "  " + Quantity;

            if (Quantity.Length == 3)
                return " " + Quantity;

            if (Quantity.Length == 4)
                return "  " + Quantity;

            if (Quantity.Length == 5)
                return " " + Quantity;

            if (Quantity.Length == 6)
                return Quantity;

            return "   0.0";
        }

        /// <summary>
        /// Parses the text with the current culture, so the expected input order depends on that
        /// culture, and unparsable text throws. The output is ddMMyyyy with zero-padded day and
        /// month: day 5 of month 3 gives "0503" followed by the four-digit year.
        /// </summary>
        private string DateBuilder(string Date)
        {
            DateTime ToDateTime = Convert.ToDateTime(Date.ToString());

            string Day = ToDateTime.Day.ToString();
            if (Day == string.Empty)
                Day = "  ";
            if (Day.Length == 1)
                Day = "0" + ToDateTime.Day.ToString();

            string Month = ToDateTime.Month.ToString();
            if (Month == string.Empty)
                Month = "  ";
            if (Month.Length == 1)
                Month = "0" + ToDateTime.Month.ToString();
            string Year = ToDateTime.Year.ToString();

            if (Year == string.Empty)
                Year = "  ";

            return Day + Month + Year;
        }

        #endregion
    }
}
