/*
 * A schedule change for one date and RhEmployeeNumber, identified by a code; the date is a string.
 */
using System;
using System.Collections.Generic;

namespace track.application.ViewModels.SapViewModel
{
    public class SapChangeSchedule
    {
        public string Code { get; set; }
        public string Date { get; set; }
        public string RhEmployeeNumber { get; set; }
    }
}
