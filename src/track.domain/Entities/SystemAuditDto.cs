/*
 * An audit entry with a date, app name, type id, the user concerned and the creator, plus four
 * description strings suffixed EN, ES, FR and PT.
 */
using System;
using System.Collections.Generic;

namespace track.domain.Entities
{
    public class SystemAuditDto
    {
        public string App { get; set; }
        public Guid CreatedBy { get; set; }
        public DateTime Date { get; set; }
        public string DescriptionEN { get; set; }
        public string DescriptionES { get; set; }
        public string DescriptionFR { get; set; }
        public string DescriptionPT { get; set; }
        public Guid IdSystemAuditType { get; set; }
        public Guid IdUsers { get; set; }
    }
}
