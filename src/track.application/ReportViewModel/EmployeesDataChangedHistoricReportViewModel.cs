/*
 * One row of an employee data-change history: the changed field and its type name, and the old and
 * new values, each with a display text beside it.
 */
using System;
using System.Collections.Generic;

namespace track.application.ReportViewModel
{
    public class EmployeesDataChangedHistoricReportViewModel
    {
        public Guid IdEmployee { get; set; }
        public string NameField { get; set; }
        public string NameType { get; set; }
        public string OldValue { get; set; }
        public string OldValueText { get; set; }
        public string Value { get; set; }
        public string ValueText { get; set; }
    }
}
