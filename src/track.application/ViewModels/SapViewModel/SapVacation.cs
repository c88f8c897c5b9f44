/*
 * A vacation quantity for one year and RhEmployeeNumber, with a code; every field is a string.
 */
using System;
using System.Collections.Generic;

namespace track.application.ViewModels.SapViewModel
{
    public class SapVacation
    {
        public string Code { get; set; }
        public string Quantity { get; set; }
        public string RhEmployeeNumber { get; set; }
        public string Year { get; set; }
    }
}
