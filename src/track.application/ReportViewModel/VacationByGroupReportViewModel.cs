/*
 * Shapes a vacation-by-group report as rows of one employee-month each. Each row holds per-day
 * cells with display colors, and the rows are wrapped with per-month total rows and the selected
 * months in VacationByGroupReportResult. A row exposes its days twice: as the Days list, and as
 * flat day1 to day31 properties that look up that list on each read, giving one named property per
 * day column. All lists start empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace track.application.ReportViewModel
{
    public class VacationByGroupReportViewModel
    {
        public Guid IdEmployee { get; set; }

        public int Number { get; set; }

        public string Name { get; set; } = string.Empty; 

        public string Department { get; set; } = string.Empty;

        public string RhEmployeeNumber { get; set; } = string.Empty;

        public int Year { get; set; }

        public int Month { get; set; }

        public string MonthText { get; set; } = string.Empty;

        // 🔥 lista dos dias com código + cores
        public List<VacationByGroupDayViewModel> Days { get; set; }
            = new List<VacationByGroupDayViewModel>();

        /// <summary>
        /// Returns the Value of the first Days entry whose Day matches, or an empty string when
        /// Days is null or no entry matches. If the same day appears more than once, the later
        /// entries are ignored. Example: with Days holding {Day 3, Value "X"}, day3 gives "X" and
        /// day4 gives "".
        /// </summary>
        private string GetDayValue(int day)
        {
            if (Days == null) return string.Empty;
            var dayItem = Days.FirstOrDefault(x => x.Day == day);
            return dayItem == null ? string.Empty : dayItem.Value;
        }

        /// <summary>
        /// Each property calls GetDayValue on every read and scans Days linearly. For a month
        /// shorter than 31 days, the properties past its last day return an empty string.
        /// </summary>
        public string day1 => GetDayValue(1);
        public string day2 => GetDayValue(2);
        public string day3 => GetDayValue(3);
        public string day4 => GetDayValue(4);
        public string day5 => GetDayValue(5);
        public string day6 => GetDayValue(6);
        public string day7 => GetDayValue(7);
        public string day8 => GetDayValue(8);
        public string day9 => GetDayValue(9);
        public string day10 => GetDayValue(10);
        public string day11 => GetDayValue(11);
        public string day12 => GetDayValue(12);
        public string day13 => GetDayValue(13);
        public string day14 => GetDayValue(14);
        public string day15 => GetDayValue(15);
        public string day16 => GetDayValue(16);
        public string day17 => GetDayValue(17);
        public string day18 => GetDayValue(18);
        public string day19 => GetDayValue(19);
        public string day20 => GetDayValue(20);
        public string day21 => GetDayValue(21);
        public string day22 => GetDayValue(22);
        public string day23 => GetDayValue(23);
        public string day24 => GetDayValue(24);
        public string day25 => GetDayValue(25);
        public string day26 => GetDayValue(26);
        public string day27 => GetDayValue(27);
        public string day28 => GetDayValue(28);
        public string day29 => GetDayValue(29);
        public string day30 => GetDayValue(30);
        public string day31 => GetDayValue(31);
    }

    // 🔥 item por dia (cor + código)
    public class VacationByGroupDayViewModel
    {
        /// <summary>
        /// Day is matched against the numbers 1 to 31 by the row's day properties, so an entry with
        /// a Day outside that range stays in the list but never appears through them.
        /// </summary>
        public int Day { get; set; }

        public string Value { get; set; } = string.Empty;

        /// <summary>
        /// Cells default to black text on a white background, given as hex color strings.
        /// </summary>
        public string TextColor { get; set; } = "#000000";
        public string BackColor { get; set; } = "#FFFFFF";
    }

    // 🔥 Totais ficam simples (conta por dia)
    public class VacationByGroupTotalsRowViewModel
    {
        /// <summary>
        /// One totals row per month. Each instance gets its own pair of 31-slot arrays filled with
        /// zeros, so changing one row's counts leaves every other row unchanged. The slots are
        /// doubles, so fractional amounts can be stored.
        /// </summary>
        public int Year { get; set; }
        public int Month { get; set; }
        public string MonthText { get; set; } = string.Empty;
        public double[] ApprovedByDay { get; set; } = Enumerable.Repeat(0d, 31).ToArray();
        public double[] NotApprovedByDay { get; set; } = Enumerable.Repeat(0d, 31).ToArray();
    }

    public class VacationByGroupReportResult
    {
        public List<VacationByGroupReportViewModel> Rows { get; set; }
            = new List<VacationByGroupReportViewModel>();

        public List<VacationByGroupTotalsRowViewModel> Totals { get; set; }
            = new List<VacationByGroupTotalsRowViewModel>();

        public List<SelectedMonthViewModel> SelectedMonths { get; set; }
            = new List<SelectedMonthViewModel>();
    }
}
