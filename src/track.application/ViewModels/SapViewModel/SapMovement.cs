/*
 * A movement for one RhEmployeeNumber and date, carrying a MovimentType, a MovimentTypeSAP and a
 * CodeSAP, all as strings.
 */
using System;
using System.Collections.Generic;

namespace track.application.ViewModels.SapViewModel
{
    public class SapMovement
    {
        public string CodeSAP { get; set; }
        public string Date { get; set; }
        public string MovimentType { get; set; }
        public string MovimentTypeSAP { get; set; }
        public string RhEmployeeNumber { get; set; }
    }
}
