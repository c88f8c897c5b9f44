/*
 * An extra-hour entry for one RhEmployeeNumber with a code, name and quantity, and separate start
 * and end dates and times, all held as strings.
 */
using System;
using System.Collections.Generic;

namespace track.application.ViewModels.SapViewModel
{
    public class SapExtraHourPelbevo
    {
        public string Code { get; set; }
        public string EndDate { get; set; }
        public string EndTime { get; set; }
        public string Name { get; set; }
        public string Quantity { get; set; }
        public string RhEmployeeNumber { get; set; }
        public string StartDate { get; set; }
        public string StartTime { get; set; }
    }
}
