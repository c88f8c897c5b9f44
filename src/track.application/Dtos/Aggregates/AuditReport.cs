/*
 * Holds one audit entry (who acted, from which app, address, browser and device, when, on which
 * table and record) and its per-field changes, and builds a one-line text summary of those changes
 * whose format depends on the action.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace track.application.Dtos.Aggregates;

public class AuditReport
{
    public string Action { get; set; }
    public string User { get; set; }
    public string App { get; set; }
    public string IpAddress { get; set; }
    public string Browser { get; set; }
    public string Device { get; set; }
    public DateTime Date { get; set; }
    public string Table { get; set; }
    public Guid RecordId { get; set; }
    
    public List<AuditReportItem> Changes { get; set; } = new List<AuditReportItem>();
    
    public string ChangesSummary
    {
        get
        {
            if (Changes == null || Changes.Count == 0)
                return string.Empty;
                
            // Insert shows new values, Delete shows old values and Update shows both, e.g. "Name:
            // Ann -> Anna"; entries are joined with "; ", and any other action gives an empty
            // string.
            return Action switch
            {
                "Insert" => string.Join("; ", Changes.Select(c => $"{c.FieldName}: {c.NewValue}")),
                "Update" => string.Join("; ", Changes.Select(c => $"{c.FieldName}: {c.OldValue} -> {c.NewValue}")),
                "Delete" => string.Join("; ", Changes.Select(c => $"{c.FieldName}: {c.OldValue}")),
                _ => string.Empty
            };
        }
    }
}

public class AuditReportItem
{
    public string FieldName { get; set; }
    public string OldValue { get; set; }
    public string NewValue { get; set; }
}
