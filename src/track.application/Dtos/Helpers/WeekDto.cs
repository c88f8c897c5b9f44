/*
 * Splits a month into Monday-to-Sunday weeks, numbered from 1, each with its start and end dates
 * and a pt-PT label such as "26 Fevereiro a 3 Março".
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.application.Dtos.Helpers;

public class WeekDto
{
    [Key]
    public int Id { get; set; } = 1;
    public string Name { get; set; } = string.Empty;

    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }

    public static List<WeekDto> GetData(int year, int month)
    {
        var culture = new System.Globalization.CultureInfo("pt-PT");

        var firstDayOfMonth = new DateTime(year, month, 1);
        var lastDayOfMonth = new DateTime(year, month, DateTime.DaysInMonth(year, month));

        var dayOfWeek = (int)firstDayOfMonth.DayOfWeek;
        // Counts the days back to the Monday on or before the 1st: March 2024 starts on a Friday
        // (5), so (5 - 1 + 7) % 7 = 4 and the first week starts on Monday 26 February; a month
        // starting on Sunday gives 6.
        var firstMondayOffset = (dayOfWeek - (int)DayOfWeek.Monday + 7) % 7;
        var startDate = firstDayOfMonth.AddDays(-firstMondayOffset);

        var weeks = new List<WeekDto>();
        var weekId = 1;

        // A week is added while its Monday falls on or before the month's last day, so the first
        // and last weeks can spill into the neighbouring months.
        while (startDate <= lastDayOfMonth)
        {
            var endDate = startDate.AddDays(6);

            string startMonthName = GetMonthName(startDate, culture);
            string endMonthName = GetMonthName(endDate, culture);

            var name = $"{startDate.Day} {startMonthName} a {endDate.Day} {endMonthName}";

            weeks.Add(new WeekDto
            {
                Id = weekId,
                Name = name,
                StartDate = startDate,
                EndDate = endDate
            });

            startDate = startDate.AddDays(7);
            weekId++;
        }

        return weeks;
    }

    private static string GetMonthName(DateTime date, System.Globalization.CultureInfo culture)
    {
        string monthName = date.ToString("MMMM", culture);
        // Upper-cases the first letter of the culture's month name and returns an empty name
        // unchanged.
        return string.IsNullOrEmpty(monthName) ? monthName : char.ToUpper(monthName[0], culture) + monthName.Substring(1);
    }
}
