/*
 * An extra-hour entry: a code, date and quantity for one RhEmployeeNumber, each kept as text.
 */
using System;
using System.Collections.Generic;

namespace track.application.ViewModels.SapViewModel
{
    public class SapExtraHour
    {
        public string Code { get; set; }
        public string Date { get; set; }
        public string Quantity { get; set; }
        public string RhEmployeeNumber { get; set; }
    }
}
