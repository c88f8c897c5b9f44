/*
 * A presence entry with a code and name that spans BeginDate to EndDate for one RhEmployeeNumber,
 * with the dates held as strings.
 */
using System;
using System.Collections.Generic;

namespace track.application.ViewModels.SapViewModel
{
    public class SapPresence
    {
        public string BeginDate { get; set; }
        public string Code { get; set; }
        public string EndDate { get; set; }
        public string Name { get; set; }
        public string RhEmployeeNumber { get; set; }
    }
}
