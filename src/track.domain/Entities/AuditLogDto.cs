/*
 * One audit entry: who acted (IdEmployees), on which table and RecordId, the action and its date,
 * the old and new values as text, and the client's app, browser, device and IP address.
 */
using System;
using System.Collections.Generic;

namespace track.domain.Entities
{
    public class AuditLogDto
    {
        public string Action { get; set; }
        public DateTime ActionDate { get; set; }
        public string App { get; set; }
        public string Browser { get; set; }
        public string Device { get; set; }
        public Guid IdEmployees { get; set; }
        public string IpAddress { get; set; }
        public string NewValues { get; set; }
        public string OldValues { get; set; }
        public Guid RecordId { get; set; }
        public string TableName { get; set; }
    }
}
