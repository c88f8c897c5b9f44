/*
 * A report view model that declares no properties.
 */
using System;
using System.Collections.Generic;

namespace track.application.ReportViewModel
{
    public class TrainingReportViewModel
    {
    }
}
