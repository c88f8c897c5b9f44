/*
 * A scale change record for one RhEmployeeNumber, with a code and start and end dates, all held as
 * strings.
 */
using System;
using System.Collections.Generic;

namespace track.application.ViewModels.SapViewModel
{
    public class SapChangeScale
    {
        public string Code { get; set; }
        public string EndDate { get; set; }
        public string RhEmployeeNumber { get; set; }
        public string StartDate { get; set; }
    }
}
