/*
 * Night-work hours on one date for a RhEmployeeNumber, with a code and name; the hours and the
 * date are strings.
 */
using System;
using System.Collections.Generic;

namespace track.application.ViewModels.SapViewModel
{
    public class SapNightWork
    {
        public string Code { get; set; }
        public string Date { get; set; }
        public string Hours { get; set; }
        public string Name { get; set; }
        public string RhEmployeeNumber { get; set; }
    }
}
