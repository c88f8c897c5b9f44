/*
 * Turns stored audit log entries into a list of readable change reports. GetData loads the
 * filtered logs, resolves each employee name, decodes the old and new JSON snapshots into
 * dictionaries and emits one AuditReportItem per field that was added, removed or changed. A field
 * is dropped when it is in fieldsToIgnore or carries NotMappedAttribute on the DTO type that
 * GetEntityTypeByTableName links to the log's table. GetNotMappedProperties and GetProperties
 * build that set. Logs left with no field changes are not returned.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Reflection;
using track.application.Dtos.Aggregates;
using track.application.Helpers;
using track.application.Interfaces;
using track.domain.Entities;
using Newtonsoft.Json;

namespace track.application.Reporting
{
    public class GenerateAuditReportList
    {
        // Multiple values not mapped in Entities ( ignoring these fields )
        private static readonly List<string> fieldsToIgnore = new List<string>
        {
            "CreatedAt",
            "UpdatedAt",
            "DeletedAt"
        };

        /// <summary>
        /// The optional filters go unchanged to the repository query. Reports keep the order in
        /// which the logs are enumerated, and each log yields at most one report.
        /// </summary>
        public static List<AuditReport> GetData(ILogicContext pLogic,
                                               DateTime?       startDate   = null,
                                               DateTime?       endDate     = null,
                                               string          actionFilter = null)
        {
            var auditLogs = pLogic.AuditRepository.GetAuditLogDto(startDate, endDate, actionFilter);
            var result = new List<AuditReport>();

            foreach (var auditLog in auditLogs)
            {
                // The employee is looked up by id in the in-memory employee table. When none
                // matches, the report shows "Unknown" instead of failing.
                var user = pLogic.AuxiliarTables.Employees.FirstOrDefault(e => e.IdEmployees == auditLog.IdEmployees);

                var report = new AuditReport
                {
                    Action   = StringHelper.GetTranslatedName(auditLog.Action),
                    User     = user?.Name ?? "Unknown",
                    App      = auditLog.App,
                    IpAddress = auditLog.IpAddress,
                    Browser  = auditLog.Browser,
                    Device   = auditLog.Device,
                    Date     = auditLog.ActionDate,
                    Table    = StringHelper.GetTranslatedName(auditLog.TableName),
                    RecordId = auditLog.RecordId,
                };

                // An empty or null JSON column becomes a null dictionary. That null selects the
                // new-only or old-only branch below instead of the comparison.
                var oldValues = !string.IsNullOrEmpty(auditLog.OldValues) ?
                              JsonConvert.DeserializeObject<Dictionary<string, object>>(auditLog.OldValues) : null;

                var newValues = !string.IsNullOrEmpty(auditLog.NewValues) ?
                              JsonConvert.DeserializeObject<Dictionary<string, object>>(auditLog.NewValues) : null;

                // The first key enumerated is dropped when it starts with "Id", so the record's
                // key column is not listed as a change, while other Id-prefixed keys stay.
                // Example: {"IdAbsences":3,"Reason":"x"} keeps only Reason.
                if (oldValues?.Count > 0 && oldValues.Keys.First().StartsWith("Id"))
                {
                    oldValues.Remove(oldValues.Keys.First());
                }

                if (newValues?.Count > 0 && newValues.Keys.First().StartsWith("Id"))
                {
                    newValues.Remove(newValues.Keys.First());
                }

                // Holds the names of NotMapped DTO properties for this table. An unlisted table
                // name gives an empty set, so nothing extra is filtered.
                var notMappedFields = GetNotMappedProperties(auditLog.TableName);

                // With both snapshots present, the union of keys also covers fields found on only
                // one side, and the missing side reads as an empty string.
                if (oldValues != null && newValues != null)
                {
                    foreach (var key in oldValues.Keys.Union(newValues.Keys).Where(k => !notMappedFields.Contains(k)))
                    {
                        if (!fieldsToIgnore.Contains(key))
                        {
                            var oldValue = oldValues.ContainsKey(key) ? oldValues[key]?.ToString() ?? string.Empty : string.Empty;
                            var newValue = newValues.ContainsKey(key) ? newValues[key]?.ToString() ?? string.Empty : string.Empty;

                            // Values are compared by their string form, so null and empty string
                            // count as equal. Example: old {Name:"A", Phone:null} against new
                            // {Name:"B", Phone:""} gives one item, Name from A to B.
                            if (oldValue != newValue)
                            {
                                report.Changes.Add(new AuditReportItem
                                {
                                    FieldName = StringHelper.GetTranslatedName(key),
                                    OldValue  = oldValue,
                                    NewValue  = newValue
                                });
                            }
                        }
                    }
                }
                else if (newValues != null)
                {
                    // Only a new snapshot exists, so every remaining field is listed with an empty
                    // old value.
                    foreach (var key in newValues.Keys.Where(k => !notMappedFields.Contains(k)))
                    {
                        if (!fieldsToIgnore.Contains(key))
                        {
                            report.Changes.Add(new AuditReportItem
                            {
                                FieldName = StringHelper.GetTranslatedName(key),
                                OldValue  = string.Empty,
                                NewValue  = newValues[key]?.ToString() ?? string.Empty
                            });
                        }
                    }
                }
                else if (oldValues != null)
                {
                    // Only an old snapshot exists, so every remaining field is listed with an
                    // empty new value.
                    foreach (var key in oldValues.Keys.Where(k => !notMappedFields.Contains(k)))
                    {
                        if (!fieldsToIgnore.Contains(key))
                        {
                            report.Changes.Add(new AuditReportItem
                            {
                                FieldName = StringHelper.GetTranslatedName(key),
                                OldValue  = oldValues[key]?.ToString() ?? string.Empty,
                                NewValue  = string.Empty
                            });
                        }
                    }
                }

                // A report with no change is discarded, including one whose fields were all
                // filtered out.
                if (report.Changes.Count > 0)
                {
                    result.Add(report);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns only the properties that carry NotMappedAttribute, as a list. A null type gives
        /// an empty sequence.
        /// </summary>
        private static IEnumerable<PropertyInfo> GetProperties(Type entityType)
        {
            if (entityType == null)
                return Enumerable.Empty<PropertyInfo>();

            return entityType.GetProperties()
                .Where(p => p.GetCustomAttribute<NotMappedAttribute>() != null)
                .ToList();
        }

        private static Type GetEntityTypeByTableName(string tableName)
        {
            // The lookup ignores case, so "employees" and "Employees" map to the same DTO, and a
            // table that is not listed returns null. The dictionary is rebuilt on every call.
            var mapping = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
            {
                { "Employees",   typeof(EmployeeDto)   },
                { "AuditLogs",   typeof(AuditLogDto)   },
                { "Absences",    typeof(AbsenceDto)    },
                { "Schedules",   typeof(ScheduleDto)   }
            };

            return mapping.TryGetValue(tableName, out var type) ? type : null;
        }

        private static HashSet<string> GetNotMappedProperties(string tableName)
        {
            var notMapped = new HashSet<string>();
            var entityType = GetEntityTypeByTableName(tableName);
            if (entityType == null)
                return notMapped;

            notMapped = new HashSet<string>(GetProperties(entityType).Select(p => p.Name));
            return notMapped;
        }

    }
}
