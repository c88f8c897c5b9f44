/*
 * Pairs an employee Number with a RhEmployeeNumber, both held as strings.
 */
using System;
using System.Collections.Generic;

namespace track.application.ViewModels.SapViewModel
{
    public class SapEmployeeId
    {
        public string Number { get; set; }
        public string RhEmployeeNumber { get; set; }
    }
}
