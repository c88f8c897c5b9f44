/*
 * Turns absences, extra hours, vacations and clock movements into flat report rows, then writes
 * those rows as delimited or fixed-width text, or as an Excel workbook, following stored export
 * model definitions. The row builders (BuildAbsenceRows, BuildExtraHoursRows, BuildVacationRows,
 * BuildMovementRows) read data through the logic context and return DynamicExportReportViewModel
 * lists. BuildValuesForExport then turns each row into a case-insensitive key/value dictionary.
 * The caller pairs each dictionary with an export model id and passes the list to
 * GenerateTxtFromModels or GenerateExcelFromModels. Both writers load each model and its field
 * list once per call. They pass every value through ApplyFormatting and then ApplyFixedWidth, so
 * the text and Excel outputs shape values in the same way.
 */
using ClosedXML.Excel;
using track.application.Dtos.Aggregates;
using track.application.Helpers;
using track.application.Interfaces;
using track.application.Models;
using track.application.ReportViewModel;
using track.domain;
using track.domain.Constants;
using track.domain.Entities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace track.application.Logic.ImportExport
{
    /// <summary>
    /// The formatting and resolving helpers are static and depend only on their arguments. Only the
    /// two writers, the row builders and CreateMovementRow reach data through the logic context.
    /// </summary>
    public class DynamicExportEngine
    {
        /// <summary>
        /// Supplies the CRUD service, repositories, core schedule logic, auxiliary lookup tables
        /// and parameters that the writers and row builders query.
        /// </summary>
        private readonly ILogicContext _logic;

        public DynamicExportEngine(ILogicContext logic)
        {
            _logic = logic;
        }

        /// <summary>TXT/CSV: lines with Item1 = export model id, Item2 = field values.</summary>
        public void GenerateTxtFromModels(List<(Guid ExportModelId, IDictionary<string, string> Values)> lines, string path)
        {
            if (lines == null) throw new ArgumentNullException(nameof(lines));
            if (string.IsNullOrWhiteSpace(path)) throw new ArgumentNullException(nameof(path));
            FileHelper.EnsureDirectoryExists(path);

            // This is a per-call cache keyed by model id. A model that is missing or has no fields
            // is never cached, so every line that refers to it triggers a new lookup and is then
            // skipped.
            var modelById = new Dictionary<Guid, (ExportModelDto model, List<ExportModelFieldDto> fields)>();
            Encoding fileEncoding = Encoding.UTF8;
            // The whole file uses the encoding of the first line's model, even when later lines
            // belong to models with a different Encoding setting. An empty list, a missing first
            // model or a blank or unknown encoding name all give UTF-8.
            if (lines.Count > 0)
            {
                var m0 = _logic.CrudService.Get<ExportModelDto>(lines[0].ExportModelId);
                fileEncoding = ResolveEncoding(m0?.Encoding);
            }

            // A header is written once per model, the first time a line of that model appears,
            // even when lines of several models are interleaved. A blank line follows each header.
            var headerWritten = new HashSet<Guid>();
            // Passing false truncates any existing file. An empty line list still leaves an empty
            // file behind.
            using (var sw = new StreamWriter(path, false, fileEncoding))
            {
                foreach (var (modelId, values) in lines)
                {
                    if (!modelById.TryGetValue(modelId, out var cached))
                    {
                        var model = _logic.CrudService.Get<ExportModelDto>(modelId);
                        if (model == null) continue;
                        var fields = _logic.ExportModelRepository.GetExportModelFieldWithCatalogDtoByModel(modelId);
                        if (fields == null || fields.Count == 0) continue;
                        cached = (model, fields);
                        modelById[modelId] = cached;
                    }

                    // The line terminator is reset for every line, so each record and its header
                    // end with the newline style of that line's own model.
                    sw.NewLine = ResolveNewLine(cached.model.NewLine);
                    if (cached.model.HasHeader && !headerWritten.Contains(cached.model.Id))
                    {
                        // Both the header and the record builders get statistics: true, so fields
                        // keyed "exclude_statistics" are written here like any other field.
                        var headerLine = BuildTxtHeaderLine(cached.model, cached.fields, statistics: true);
                        sw.WriteLine(headerLine);
                        sw.WriteLine(string.Empty);
                        headerWritten.Add(cached.model.Id);
                    }
                    var line = BuildTxtLine(values, cached.model, cached.fields, statistics: true);
                    // A record that builds to an empty string is dropped entirely rather than
                    // written as a blank line. This happens when there is no delimiter, no value,
                    // no default and no padding.
                    if (!string.IsNullOrEmpty(line))
                        sw.WriteLine(line);
                }
            }
        }

        /// <summary>Excel: one sheet per resolved sheet name.</summary>
        public void GenerateExcelFromModels(
            List<(Guid ExportModelId, IDictionary<string, string> Values)> lines,
            string path,
            DateTime? periodStart = null,
            DateTime? periodEnd = null,
            bool includePeriodHeader = false)
        {
            if (lines == null) throw new ArgumentNullException(nameof(lines));
            if (string.IsNullOrWhiteSpace(path)) throw new ArgumentNullException(nameof(path));
            FileHelper.EnsureDirectoryExists(path);

            // An empty line list returns before a workbook exists, so no file is created. The text
            // writer, by contrast, leaves an empty file.
            if (lines.Count == 0)
                return;

            var cache = new Dictionary<Guid, (ExportModelDto model, List<ExportModelFieldDto> fields)>();

            using (var workbook = new XLWorkbook())
            {
                // Sheet names are compared case-insensitively. Models whose names resolve to
                // "Hours" and "hours" therefore share one sheet, and the first spelling seen
                // becomes its name.
                var linesByWorksheetName = new Dictionary<string, List<(Guid ExportModelId, IDictionary<string, string> Values)>>(StringComparer.OrdinalIgnoreCase);

                foreach (var line in lines)
                {
                    if (!cache.TryGetValue(line.ExportModelId, out var cached))
                    {
                        var model = _logic.CrudService.Get<ExportModelDto>(line.ExportModelId);
                        if (model == null) continue;
                        var fields = _logic.ExportModelRepository.GetExportModelFieldWithCatalogDtoByModel(line.ExportModelId);
                        if (fields == null || fields.Count == 0) continue;
                        cached = (model, fields);
                        cache[line.ExportModelId] = cached;
                    }

                    // Lines are only bucketed after their model and fields loaded. Lines of
                    // unknown or field-less models never reach a sheet.
                    var worksheetName = ResolveSheetNameForExcel(cached.model);
                    if (!linesByWorksheetName.TryGetValue(worksheetName, out var bucket))
                    {
                        bucket = new List<(Guid ExportModelId, IDictionary<string, string> Values)>();
                        linesByWorksheetName[worksheetName] = bucket;
                    }
                    bucket.Add(line);
                }

                foreach (var kvp in linesByWorksheetName)
                {
                    var worksheetName = kvp.Key;
                    var worksheetBucket = kvp.Value;
                    if (worksheetBucket.Count == 0) continue;

                    // The sheet's columns are the union of the field lists of every model in the
                    // bucket, with one column per distinct FieldOrder. When two models share an
                    // order, the model seen first in the bucket supplies that column. For example,
                    // model A has orders 1 and 2 and model B has orders 2 and 3: columns 1 and 2
                    // come from A, and column 3 comes from B.
                    var orderedFields = worksheetBucket
                        .Select(x => x.ExportModelId)
                        .Distinct()
                        .Where(id => cache.ContainsKey(id))
                        .SelectMany(id => cache[id].fields)
                        .GroupBy(f => f.FieldOrder)
                        .Select(g => g.OrderBy(x => x.FieldOrder).First())
                        .OrderBy(f => f.FieldOrder)
                        .ToList();

                    var dataTable = new DataTable();
                    var columnKeys = new List<string>();
                    var usedColumnNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

                    foreach (var field in orderedFields)
                    {
                        // The column title is HeaderText, then FieldKey, then col_{FieldOrder}
                        // when both are blank. A FieldOrder of 4 with neither set gives "col_4".
                        var raw = !string.IsNullOrWhiteSpace(field.HeaderText)
                            ? field.HeaderText
                            : (field.FieldKey ?? string.Empty);
                        var colName = raw;
                        if (string.IsNullOrWhiteSpace(colName))
                            colName = $"col_{field.FieldOrder}";
                        var baseName = colName;
                        int idx = 2;
                        // Repeated titles get numeric suffixes, checked case-insensitively. Three
                        // fields titled "Hours" become "Hours", "Hours_2" and "Hours_3".
                        while (usedColumnNames.Contains(colName))
                        {
                            colName = $"{baseName}_{idx}";
                            idx++;
                        }
                        usedColumnNames.Add(colName);
                        columnKeys.Add(colName);
                        // Every column is typed as string, so numbers, times and dates reach the
                        // sheet as the formatted text built below.
                        dataTable.Columns.Add(colName, typeof(string));
                    }

                    foreach (var (modelId, values) in worksheetBucket)
                    {
                        // Every bucketed line was added only after its model was cached, so this
                        // lookup succeeds for them.
                        if (!cache.TryGetValue(modelId, out var cached))
                            continue;
                        var row = dataTable.NewRow();
                        for (var i = 0; i < orderedFields.Count; i++)
                        {
                            var col = orderedFields[i];
                            // A cell is matched to the line's own model by FieldOrder, not by key
                            // or title. The column header may therefore come from another model's
                            // field. If this model has no field at that order, the cell is empty.
                            var field = cached.fields.FirstOrDefault(x => x.FieldOrder == col.FieldOrder);
                            if (field == null) { row[i] = string.Empty; continue; }
                            var raw = string.Empty;
                            bool isDefaultValue = false;
                            // Unlike the text path, a FieldKey that is only whitespace is never
                            // looked up here, so such a field shows only its default value.
                            if (values != null && !string.IsNullOrWhiteSpace(field.FieldKey) && values.TryGetValue(field.FieldKey, out var v))
                            {
                                raw = v ?? string.Empty;
                            }
                            // The default replaces both a missing key and an empty value. The flag
                            // lets ApplyFormatting keep an exact-width default untrimmed.
                            if (string.IsNullOrEmpty(raw) && !string.IsNullOrEmpty(field.DefaultValue))
                            {
                                raw = field.DefaultValue;
                                isDefaultValue = true;
                            }
                            var formatted = ApplyFormatting(raw, field, cached.model, isDefaultValue);
                            // Fixed-width truncation and padding apply to Excel cells too, so
                            // padded text values keep their pad characters in the sheet.
                            row[i] = ApplyFixedWidth(formatted, field);
                        }
                        dataTable.Rows.Add(row);
                    }

                    // Inserting the DataTable puts its column titles in the sheet's first row and
                    // the data rows below them.
                    workbook.Worksheets.Add(dataTable, worksheetName);
                }

                foreach (var sheet in workbook.Worksheets)
                {
                    // Two rows are inserted above the table on every sheet, so the table header
                    // moves to row 3. Row 1 holds the label in column A, the start date in B and
                    // the end date in C, each cut to its date part. Row 2 is left empty as a
                    // spacer.
                    if (includePeriodHeader && (periodStart.HasValue || periodEnd.HasValue))
                    {
                        sheet.Row(1).InsertRowsAbove(2);
                        sheet.Row(1).Cell(1).Value = "Periodo";
                        if (periodStart.HasValue)
                            sheet.Row(1).Cell(2).Value = periodStart.Value.Date;
                        if (periodEnd.HasValue)
                            sheet.Row(1).Cell(3).Value = periodEnd.Value.Date;
                    }
                    // Column widths are fitted after the period rows are inserted, so the label
                    // and dates count toward the width.
                    sheet.Columns().AdjustToContents();
                }

                workbook.SaveAs(path);
            }
        }

        /// <summary>
        /// Falls back from SheetName to EntityType and then to "Export". A null model also ends at
        /// "Export".
        /// </summary>
        private static string ResolveSheetNameForExcel(ExportModelDto model)
        {
            var name = (model?.SheetName ?? string.Empty).Trim();
            if (string.IsNullOrWhiteSpace(name))
                name = (model?.EntityType ?? "Export").Trim();
            // Excel forbids : \ / ? * [ ] and names > 31 chars
            var forbidden = new[] { ':', '\\', '/', '?', '*', '[', ']' };
            // Characters Excel rejects are removed rather than replaced. "Hours/Week [A]" becomes
            // "HoursWeek A". A name made only of such characters falls back to "Export" on the
            // next line.
            var cleaned = new string(name.Where(c => !forbidden.Contains(c)).ToArray());
            if (string.IsNullOrWhiteSpace(cleaned)) cleaned = "Export";
            // The name is cut after trimming and cleaning, so a 40-character name keeps its first
            // 31 characters.
            if (cleaned.Length > 31) cleaned = cleaned.Substring(0, 31);
            return cleaned;
        }

        /// <summary>
        /// Builds one record. Fields are taken in FieldOrder, and the stable sort keeps list order
        /// for equal orders. When the model has a delimiter, it goes between values; otherwise
        /// values are simply concatenated and only the fixed widths separate them.
        /// </summary>
        private static string BuildTxtLine(IDictionary<string, string> values, ExportModelDto model, List<ExportModelFieldDto> fields, bool statistics)
        {
            var sb = new StringBuilder(128);

            // The raw setting is tested for whitespace before unescaping. A stored literal tab or
            // space therefore counts as no delimiter, while the escaped form "\t" becomes a tab in
            // ResolveDelimiter.
            var useDelimiter = !string.IsNullOrWhiteSpace(model.Delimiter);
            var delimiter = useDelimiter ? ResolveDelimiter(model.Delimiter) : string.Empty;

            var orderedFields = fields.OrderBy(f => f.FieldOrder).ToList();
            bool first = true;

            foreach (var field in orderedFields)
            {
                // A skipped statistics field does not touch the first flag, so no extra delimiter
                // appears in its place.
                if (!statistics && IsStatisticsField(field)) continue;

                if (useDelimiter && !first)
                    sb.Append(delimiter);
                first = false;

                var raw = string.Empty;
                bool isDefaultValue = false;
                // Lookup uses the dictionary's own comparer. Dictionaries from
                // BuildValuesForExport ignore case, so a FieldKey of "Employee_Number" still
                // matches "employee_number".
                if (values != null && !string.IsNullOrEmpty(field.FieldKey) && values.TryGetValue(field.FieldKey, out var v))
                {
                    raw = v ?? string.Empty;
                }
                if (string.IsNullOrEmpty(raw) && !string.IsNullOrEmpty(field.DefaultValue))
                {
                    raw = field.DefaultValue;
                    isDefaultValue = true;
                }

                var formatted = ApplyFormatting(raw, field, model, isDefaultValue);
                // Width is applied after formatting, so quote characters added for delimited
                // output count toward FixedWidth and MaxLength and can be cut off by truncation.
                var aligned = ApplyFixedWidth(formatted, field);
                sb.Append(aligned);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Produces the header in the same column layout as BuildTxtLine. HeaderText gets only
        /// fixed-width handling, with no formatting or quoting, so padded headers line up above
        /// padded values.
        /// </summary>
        private static string BuildTxtHeaderLine(ExportModelDto model, List<ExportModelFieldDto> fields, bool statistics)
        {
            var sb = new StringBuilder(128);

            var useDelimiter = !string.IsNullOrWhiteSpace(model.Delimiter);
            var delimiter = useDelimiter ? ResolveDelimiter(model.Delimiter) : string.Empty;

            var orderedFields = fields.OrderBy(f => f.FieldOrder).ToList();
            bool first = true;

            foreach (var field in orderedFields)
            {
                if (!statistics && IsStatisticsField(field)) continue;

                if (useDelimiter && !first)
                    sb.Append(delimiter);
                first = false;

                var value = field.HeaderText ?? string.Empty;
                var aligned = ApplyFixedWidth(value, field);
                sb.Append(aligned);
            }

            return sb.ToString();
        }

        private static bool IsStatisticsField(ExportModelFieldDto field)
        {
            return string.Equals(field.FieldKey, "exclude_statistics", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Runs a fixed pipeline: modifier tokens, trim, half-hour rounding, then at most one of
        /// duration, decimal or date formatting, then compacting, then quoting. Each step works on
        /// the previous step's output.
        /// </summary>
        private static string ApplyFormatting(string value, ExportModelFieldDto field, ExportModelDto model, bool isDefaultValue = false)
        {
            var result = value ?? string.Empty;
            // Use ONLY FormatString for parameters. FixedWidth is handled separately by ApplyFixedWidth.
            var formatString = field.FormatString ?? string.Empty;

            // 1) Extract modifier tokens (quote:, compact, round:) from FormatString
            bool forceCompact = false;       // compact
            bool roundToHalfHour = false;    // round:0.5
            string quoteMode = string.Empty; // quote:
            // Modifier tokens are consumed from the front of FormatString, split on '|', until a
            // head is not a modifier. The remainder, pipes included, is the real format.
            // "q:|compact|0.00" sets quote mode "always", turns on compacting and leaves "0.00".
            // "compact |0.00" stops at once, because the head keeps its trailing space and no
            // longer equals "compact".
            while (!string.IsNullOrWhiteSpace(formatString))
            {
                var token = formatString.Trim();
                int pipeIdx = token.IndexOf('|');
                string head = pipeIdx >= 0 ? token.Substring(0, pipeIdx) : token;
                string rest = pipeIdx >= 0 ? token.Substring(pipeIdx + 1) : string.Empty;

                if (head.StartsWith("quote:", StringComparison.OrdinalIgnoreCase) ||
                    head.StartsWith("q:", StringComparison.OrdinalIgnoreCase))
                {
                    var val = head.Substring(head.IndexOf(':') + 1).Trim();
                    if (string.IsNullOrWhiteSpace(val)) val = "always";
                    quoteMode = val;
                    formatString = rest;
                    continue;
                }
                if (string.Equals(head, "compact", StringComparison.OrdinalIgnoreCase))
                {
                    forceCompact = true;
                    formatString = rest;
                    continue;
                }
                // Any round: token is consumed, but only the value 0.5 switches rounding on.
                // "round:1" is silently dropped from the format.
                if (head.StartsWith("round:", StringComparison.OrdinalIgnoreCase))
                {
                    var val = head.Substring(head.IndexOf(':') + 1).Trim();
                    if (string.Equals(val, "0.5", StringComparison.OrdinalIgnoreCase))
                        roundToHalfHour = true;
                    formatString = rest;
                    continue;
                }

                break;
            }

            // 2) Apply trim only if field.Trim == true
            var shouldTrim = field.Trim;
            
            // A default value whose length already matches the fixed width (no padding) is not trimmed.
            if (isDefaultValue && field.FixedWidth.HasValue && field.FixedWidth.Value > 0)
            {
                var padDir = (field.PadDirection ?? "none").Trim().ToLowerInvariant();
                // Trimming here would undo the padding built into such a default. A default of "
                // 0" with width 4 would trim to "0", and ApplyFixedWidth would then left-pad it
                // with PadChar, giving "0000" when PadChar is '0'.
                if (padDir == "none" && result.Length == field.FixedWidth.Value)
                {
                    shouldTrim = false;
                }
            }

            if (shouldTrim)
                result = result.Trim();

            // 3) Apply half-hour rounding for time-like values
            if (roundToHalfHour && TimeSpan.TryParse(result, CultureInfo.InvariantCulture, out var ts))
            {
                result = RoundToHalfHour(ts).ToString("c", CultureInfo.InvariantCulture);
            }

            // 4) Try common number/date/duration formatting (Supports duration, minutes, decimal and DateTimes)
            if (!string.IsNullOrWhiteSpace(formatString))
            {
                // Duration is tried first, so any format containing ':', "min", "h'", "HH", "hh"
                // or "mm" is treated as a duration whenever the value parses as a time or a
                // number. Decimal comes next, then date, and the first success wins.
                if (TryFormatDuration(result, formatString, out var formattedDur))
                {
                    result = formattedDur;
                }
                else if (TryFormatDecimal(result, formatString, model.DecimalSeparator, out var formattedDec))
                {
                    result = formattedDec;
                }
                else if (TryFormatDate(result, formatString, out var formattedDate))
                {
                    result = formattedDate;
                }
            }

            // 5) Compact if requested (remove '.' and ',')
            if (forceCompact)
            {
                // Compacting runs after number formatting. A value of 7.5 with format "0.00" and
                // decimal separator "," becomes "7,50" and then "750".
                result = (result ?? string.Empty).Replace(".", string.Empty).Replace(",", string.Empty);
            }

            // 6) Apply quoting: if the value contains the delimiter (or quoting is forced by the quote mode),
            // wrap it in double quotes (") and escape any internal double quotes (") by doubling them ("").
            if (!string.IsNullOrWhiteSpace(model?.Delimiter))
            {
                // Quoting only happens for delimited models. A per-field quote mode overrides the
                // model's. Any mode other than "always" or "auto", including a blank one when the
                // model's QuoteMode is not "field", leaves the value unquoted.
                var delimiter = ResolveDelimiter(model.Delimiter);
                var qm = quoteMode;
                // If model QuoteMode is "field", the per-field default is smart (auto).
                if (string.IsNullOrWhiteSpace(qm) && string.Equals(model.QuoteMode, "field", StringComparison.OrdinalIgnoreCase))
                    qm = "auto";

                if (string.Equals(qm, "always", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(qm, "auto", StringComparison.OrdinalIgnoreCase))
                {
                    bool mustQuote = string.Equals(qm, "always", StringComparison.OrdinalIgnoreCase);
                    
                    if (!mustQuote)
                    {
                        // Smart quoting logic: does the value contain special characters?
                        // We check for the delimiter, double quotes, or line breaks, as these could break parsing if unquoted.
                        mustQuote = !string.IsNullOrEmpty(result) &&
                                     (result.Contains(delimiter) ||
                                      result.Contains("\"") ||
                                      result.Contains("\n") ||
                                      result.Contains("\r"));
                    }

                    if (mustQuote)
                    {
                        // With delimiter ";" and mode auto, the value a;b"c becomes "a;b""c": the
                        // inner quote is doubled and the whole value is wrapped.
                        var escaped = (result ?? string.Empty).Replace("\"", "\"\"");
                        result = "\"" + escaped + "\"";
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Rounds up to the next half hour or whole hour, and zero or negative spans become zero.
        /// 7:00 stays 7:00, 7:10 and 7:30 give 7:30, and 7:31 gives 8:00. Leftover seconds count,
        /// so 7:00:30 gives 7:30.
        /// </summary>
        private static TimeSpan RoundToHalfHour(TimeSpan ts)
        {
            if (ts.TotalMinutes <= 0) return TimeSpan.Zero;
            var wholeHours = Math.Floor(ts.TotalHours);
            var remainderMinutes = ts.TotalMinutes - wholeHours * 60.0;
            if (remainderMinutes <= 0)
                return TimeSpan.FromHours(wholeHours);
            if (remainderMinutes > 30.0)
                return TimeSpan.FromHours(wholeHours + 1.0);
            return TimeSpan.FromMinutes(wholeHours * 60.0 + 30.0);
        }

        private static bool TryFormatDate(string value, string format, out string formatted)
        {
            formatted = string.Empty;
            if (string.IsNullOrWhiteSpace(value))
                return false;
            if (string.IsNullOrWhiteSpace(format))
                return false;

            // Heuristic: if the format contains typical date/time tokens, treat it as a date/time format
            var looksLikeDate = format.IndexOf('y') >= 0 ||
                                format.IndexOf('M') >= 0 ||
                                format.IndexOf('d') >= 0 ||
                                format.IndexOf('H') >= 0 || format.IndexOf('h') >= 0 ||
                                format.IndexOf('m') >= 0 || format.IndexOf('s') >= 0;

            if (!looksLikeDate)
                return false;

            // Parsing tries the current culture first and the invariant culture second. Output
            // always uses the invariant culture, so the same format yields the same text on every
            // machine.
            if (!DateTime.TryParse(value, CultureInfo.CurrentCulture, DateTimeStyles.None, out var dt))
            {
                if (!DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
                    return false;
            }

            formatted = dt.ToString(format, CultureInfo.InvariantCulture);
            return true;
        }

        /// <summary>
        /// Reads the value as a time span converted to hours, or else as a number with ',' treated
        /// as '.'. It then applies a .NET numeric format and swaps in the model's decimal
        /// separator. "07:30:00" with "0.00" gives "7.50". A separator setting of "," gives "7,50";
        /// only its first character is used.
        /// </summary>
        private static bool TryFormatDecimal(string value, string format, string decimalSeparator, out string formatted)
        {
            formatted = string.Empty;
            if (string.IsNullOrWhiteSpace(value))
                return false;

            decimal num;
            // Try to parse as TimeSpan first to handle "HH:mm" style quantities if the format is numeric
            if (TimeSpan.TryParse(value.Trim(), CultureInfo.InvariantCulture, out var ts))
            {
                num = (decimal)ts.TotalHours;
            }
            else if (!decimal.TryParse(value.Trim().Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out num))
            {
                return false;
            }

            try
            {
                // An invalid numeric format throws FormatException, which is turned into a failed
                // attempt so the date step can still try.
                formatted = num.ToString(format, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                return false;
            }

            if (!string.IsNullOrWhiteSpace(decimalSeparator))
            {
                var ds = decimalSeparator.Trim()[0];
                // Both '.' and ',' in the formatted text are replaced with the chosen separator,
                // not just the decimal point.
                formatted = formatted.Replace('.', ds).Replace(',', ds);
            }
            return true;
        }

        /// <summary>
        /// Reads the value as a time span or as decimal hours, rounds it to whole minutes and
        /// writes it through a small placeholder template rather than a .NET format. "07:30:00"
        /// with "HH:mm" gives "07:30", and "7.5" with "HH:mm" also gives "07:30".
        /// </summary>
        private static bool TryFormatDuration(string value, string format, out string formatted)
        {
            formatted = string.Empty;
            if (string.IsNullOrWhiteSpace(value) || string.IsNullOrWhiteSpace(format))
                return false;

            // A format is considered a "duration format" if it's one of:
            // - contains ':' or 'min' or 'h' (e.g., HH:mm, hh:mm, 'HH'h'mm, 'hh'h'mm)
            // - explicit tokens: "minutes" or "total_minutes"
            var normalizedFormat = format.Replace("\\:", ":"); // Unescape colons so HH\:mm is recognized
            if (!(normalizedFormat.Contains(":") || normalizedFormat.Contains("min") || normalizedFormat.Contains("'h'") || normalizedFormat.Contains("h'")
                || normalizedFormat.IndexOf("HH", StringComparison.Ordinal) >= 0 || normalizedFormat.IndexOf("hh", StringComparison.Ordinal) >= 0 || normalizedFormat.IndexOf("mm", StringComparison.Ordinal) >= 0
                || string.Equals(normalizedFormat, "minutes", StringComparison.OrdinalIgnoreCase)
                || string.Equals(normalizedFormat, "total_minutes", StringComparison.OrdinalIgnoreCase)))
                return false;

            int totalMinutes;
            TimeSpan ts;

            // Preferred input: TimeSpan/time strings
            if (TimeSpan.TryParse(value.Trim(), CultureInfo.InvariantCulture, out ts))
            {
                // Seconds are rounded away from zero into minutes, so 7:29:30 counts as 450
                // minutes and prints as 07:30.
                totalMinutes = (int)Math.Round(ts.TotalMinutes, MidpointRounding.AwayFromZero);
            }
            else if (decimal.TryParse(value.Trim().Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out var decimalHours))
            {
                // Fallback: treat the value as decimal hours.
                totalMinutes = (int)Math.Round(decimalHours * 60m, MidpointRounding.AwayFromZero);
                ts = TimeSpan.FromMinutes(totalMinutes);
            }
            else
            {
                return false;
            }

            // Negative durations print as zero minutes.
            if (totalMinutes < 0) totalMinutes = 0;

            var hh = totalMinutes / 60;
            var mm = totalMinutes % 60;

            // Support simple explicit tokens
            if (string.Equals(normalizedFormat, "minutes", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(normalizedFormat, "total_minutes", StringComparison.OrdinalIgnoreCase))
            {
                formatted = totalMinutes.ToString(CultureInfo.InvariantCulture);
                return true;
            }

            // Replace placeholders: "HH" = total hours, "hh" = hours component, "mm" = minutes.
            var outStr = normalizedFormat.Replace("'", string.Empty); // quotes only mark literal characters such as 'h'
            var totalHoursStr = hh.ToString("00", CultureInfo.InvariantCulture);
            var hoursStr = ts.Hours.ToString("00", CultureInfo.InvariantCulture);
            var mmStr = mm.ToString("00", CultureInfo.InvariantCulture);

            outStr = outStr.Replace("HH", totalHoursStr)
                           .Replace("hh", hoursStr)
                           .Replace("mm", mmStr);

            formatted = outStr;
            return true;
        }

        /// <summary>
        /// FixedWidth takes precedence. When it is set, MinLength and MaxLength are ignored. Longer
        /// values keep their leftmost characters.
        /// </summary>
        private static string ApplyFixedWidth(string value, ExportModelFieldDto field)
        {
            var current = value ?? string.Empty;

            if (field.FixedWidth.HasValue && field.FixedWidth.Value > 0)
            {
                var width = field.FixedWidth.Value;
                if (current.Length > width)
                {
                    // Cut to avoid column overflow for fixed width text.
                    current = current.Substring(0, width);
                }

                if (current.Length == width)
                {
                    // Already matches exactly; skip padding
                    if ((field.PadDirection ?? "none").Trim().ToLowerInvariant() == "none")
                    {
                        return current;
                    }
                }

                // PadChar supplies only its first character, and an empty setting means a space.
                var pad = string.IsNullOrEmpty(field.PadChar)
                    ? ' '
                    : field.PadChar[0];

                // "left" and "none" both pad on the left with PadChar, and "right" pads on the
                // right. With width 5, PadChar '0' and "none", "42" becomes "00042". Any other
                // direction pads on the right with spaces and ignores PadChar.
                var direction = (field.PadDirection ?? "none").Trim().ToLowerInvariant();
                if (direction == "left")
                    return current.PadLeft(width, pad);
                if (direction == "right")
                    return current.PadRight(width, pad);
                if (direction == "none")
                    return current.PadLeft(width, pad);
                return current.PadRight(width, ' ');
            }

            // Without a fixed width, MaxLength truncates first and MinLength pads afterwards. Zero
            // or negative settings count as unset.
            var minLength = 0;
            if (field.MinLength.HasValue && field.MinLength.Value > 0)
            {
                minLength = field.MinLength.Value;
            }

            var maxLength = 0;
            if (field.MaxLength.HasValue && field.MaxLength.Value > 0)
            {
                maxLength = field.MaxLength.Value;
            }

            if (maxLength > 0 && current.Length > maxLength)
            {
                current = current.Substring(0, maxLength);
            }

            if (minLength > 0 && current.Length < minLength)
            {
                var pad = string.IsNullOrEmpty(field.PadChar)
                    ? ' '
                    : field.PadChar[0];
                // Unlike the fixed-width branch, "none" and unknown directions pad on the right
                // with spaces here. MinLength 4 turns "ab" into "ab  ", and only "left" and
                // "right" use PadChar.
                var direction = (field.PadDirection ?? "none").Trim().ToLowerInvariant();
                if (direction == "left")
                    return current.PadLeft(minLength, pad);
                if (direction == "right")
                    return current.PadRight(minLength, pad);
                return current.PadRight(minLength, ' ');
            }

            return current;
        }

        /// <summary>
        /// A blank name or any name that GetEncoding rejects gives UTF-8, so a misspelt encoding
        /// setting produces no error.
        /// </summary>
        private static Encoding ResolveEncoding(string encodingName)
        {
            if (string.IsNullOrWhiteSpace(encodingName))
                return Encoding.UTF8;

            try
            {
                return Encoding.GetEncoding(encodingName.Trim());
            }
            catch
            {
                return Encoding.UTF8;
            }
        }

        /// <summary>
        /// Only CRLF and LF are recognised, in any case and ignoring surrounding spaces. Anything
        /// else, or a blank setting, gives the running platform's newline.
        /// </summary>
        private static string ResolveNewLine(string newLine)
        {
            if (string.IsNullOrWhiteSpace(newLine))
                return Environment.NewLine;

            var key = newLine.Trim().ToUpperInvariant();
            if (key == "CRLF")
                return "\r\n";
            if (key == "LF")
                return "\n";
            return Environment.NewLine;
        }

        /// <summary>
        /// Converts escape sequences stored as text into real characters. The two stored characters
        /// backslash and t become a tab. The result may be whitespace, which is why callers test
        /// the raw setting and not this result.
        /// </summary>
        private static string ResolveDelimiter(string delimiter)
        {
            if (string.IsNullOrWhiteSpace(delimiter))
                return delimiter;

            // Support escaped tokens from UI/seed values.
            return delimiter
                .Replace("\\t", "\t")
                .Replace("\\n", "\n")
                .Replace("\\r", "\r")
                .Replace("\\\"", "\"")
                .Replace("\\\\", "\\");
        }

        /// <summary>
        /// Produces the dictionary that export fields read through their FieldKey. Its keys ignore
        /// case, and no entry is ever null, so a missing source value gives an empty string and the
        /// field's DefaultValue applies. A null row gives an empty dictionary, so every field uses
        /// its default.
        /// </summary>
        public static IDictionary<string, string> BuildValuesForExport(DynamicExportReportViewModel row)
        {
            if (row == null)
                return new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            // Movement rows keep the time down to milliseconds, while all other entity types
            // export the date only. DateTime.MinValue marks an unset date and becomes empty.
            var dateStr = row.Date == DateTime.MinValue
                ? string.Empty
                : (string.Equals(row.EntityType, "movements", StringComparison.OrdinalIgnoreCase)
                    ? row.Date.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)
                    : row.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
            var startDateStr = row.StartDate == DateTime.MinValue
                ? string.Empty
                : row.StartDate.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            var endDateStr = row.EndDate == DateTime.MinValue
                ? string.Empty
                : row.EndDate.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            // Quantity uses the invariant "c" time-span format. 7h30 gives "07:30:00" and 26 hours
            // gives "1.02:00:00". This is the text that the duration and decimal formatters parse
            // back.
            var qtyStr = row.Quantity.HasValue ? row.Quantity.Value.ToString("c", CultureInfo.InvariantCulture) : string.Empty;
            var entryDateTimeStr = row.EntryDateTime.HasValue ? row.EntryDateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) : string.Empty;
            var exitDateTimeStr = row.ExitDateTime.HasValue ? row.ExitDateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) : string.Empty;
            // An empty Guid exports as an empty string, so a field default can take its place.
            var movementTypeGuidStr = row.MovementType != Guid.Empty ? row.MovementType.ToString() : string.Empty;
            var entryMovementIdStr = row.EntryMovementId.HasValue ? row.EntryMovementId.Value.ToString() : string.Empty;
            var exitMovementIdStr = row.ExitMovementId.HasValue ? row.ExitMovementId.Value.ToString() : string.Empty;

            return new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                ["employee_number"] = row.EmployeeNumber ?? string.Empty,
                ["employee_name"] = row.EmployeeName ?? string.Empty,
                ["employee_department_name"] = row.EmployeeDepartmentName ?? string.Empty,
                ["employee_department_code"] = row.EmployeeDepartmentCode ?? string.Empty,
                ["employee_company_number"] = row.EmployeeCompanyNumber ?? string.Empty,
                ["employee_company_name"] = row.EmployeeCompanyName ?? string.Empty,
                ["date"] = dateStr,
                ["code"] = row.Code ?? string.Empty,
                ["quantity"] = qtyStr,
                ["start_date"] = startDateStr,
                ["end_date"] = endDateStr,
                ["abbreviation"] = row.Abbreviation ?? string.Empty,
                ["name"] = row.AbsenceName ?? string.Empty,
                ["description"] = row.Description ?? string.Empty,
                ["exported_in_days"] = row.ExportedInDays ? "1" : "0",
                ["absence_meal_allowance"] = row.AbsenceMealAllowance ?? string.Empty,
                ["absence_number_days"] = row.AbsenceNumberDays.ToString(),
                ["vacation_meal_allowance"] = row.VacationMealAllowance ?? string.Empty,
                ["device_code"] = row.DeviceCode ?? string.Empty,
                ["device_number"] = row.DeviceNumber ?? string.Empty,
                ["task_name"] = row.TaskName ?? string.Empty,
                ["task_number"] = row.TaskNumber ?? string.Empty,
                ["movement_type"] = movementTypeGuidStr,
                ["movement_type_sap"] = row.MovementTypeSap ?? string.Empty,
                ["movement_work_code"] = row.MovementWorkCode ?? string.Empty,
                ["movement_type_numeric"] = row.MovementTypeNumeric ?? string.Empty,
                ["movement_entry_datetime"] = entryDateTimeStr,
                ["movement_exit_datetime"] = exitDateTimeStr,
                ["movement_entry_id"] = entryMovementIdStr,
                ["movement_exit_id"] = exitMovementIdStr
            };
        }

        /// <summary>
        /// Returns one row per absence, in EndDate then ReasonCode order for each employee. After
        /// those rows come one summed row per reason marked GroupOnExport. Employees missing from
        /// employeesById or without absences produce nothing. Every emitted employee must have
        /// non-null Department and Employee, because their members are read without null checks.
        /// </summary>
        public List<DynamicExportReportViewModel> BuildAbsenceRows(List<Guid> idsEmployees, Dictionary<Guid, EmployeeAggregateDto> employeesById, DateTime startDate, DateTime endDate, bool exportAbsencesWithEndDate, bool roundAbsences = false, Guid? selectedGroupId = null)
        {
            var absencesList = _logic.AbsenceRepository.GetAbsencesWithReasonListDto(idsEmployees, startDate, endDate);
            if (absencesList == null)
                return new List<DynamicExportReportViewModel>();

            var absencesByEmployee = absencesList
                .GroupBy(x => x.IdEmployee)
                .ToDictionary(
                    g => g.Key,
                    g => g.OrderBy(a => a.EndDate).ThenBy(a => a.ReasonCode).ToList());

            var schedulesDict = new Dictionary<Guid, Dictionary<DateTime, ScheduleDto>>();
            var results = new List<DynamicExportReportViewModel>();

            foreach (var empId in idsEmployees)
            {
                if (!employeesById.TryGetValue(empId, out var emp))
                    continue;
                if (!absencesByEmployee.TryGetValue(empId, out var absences) || absences.Count == 0)
                    continue;

                var empNumber = (emp.RhEmployeeNumber ?? string.Empty).Trim();
                if (string.IsNullOrEmpty(empNumber))
                    empNumber = emp.Number.ToString(CultureInfo.InvariantCulture);

                var groupedTimeByReason = new Dictionary<Guid, (TimeSpan Time, string Code, string Abbreviation, string Name, string Description)>();

                // Export model group membership changes the quantities below. For this group,
                // day-based absences export as a one-minute marker, and other absences are rounded
                // to whole minutes instead of half hours.
                var isArtsoftGroup = (selectedGroupId.HasValue &&
                                    selectedGroupId.Value == AppIdentifiers.idExportModelGroupArtsoft);
                var anyAbsenceExportedInDays = absences.Any(a => a.Reason != null && a.Reason.ExportedInDays);
                Dictionary<DateTime, ScheduleDto> schedules = null;
                // Schedules are loaded only for employees with at least one day-based absence,
                // over a window from the day before the period to the end of the day after it, so
                // an absence on either edge still finds its day. The dictionary ensures each
                // employee's schedules are fetched once.
                if (anyAbsenceExportedInDays && !schedulesDict.TryGetValue(empId, out schedules))
                {
                    schedules = _logic.Core.GetSchedulesDictionary(empId, startDate.Date.AddDays(-1), AppConstants.GetEndDay(endDate.AddDays(1)), false);
                    schedulesDict[empId] = schedules;
                }

                foreach (var a in absences)
                {
                    var timeOfAbsence = new TimeSpan(a.Hours, a.Minutes, 0);

                    if (a.Reason != null && a.Reason.GroupOnExport)
                    {
                        var codeReason = a.ReasonCode ?? string.Empty;
                        var abbrevReason = a.Reason?.Abbreviation ?? string.Empty;
                        var nameReason = a.Reason?.Name ?? string.Empty;
                        var descriptionReason = a.Reason?.Description ?? string.Empty;

                        // Grouped absences sum their time per reason id. Code, abbreviation, name
                        // and description come from the first absence of that reason.
                        if (groupedTimeByReason.ContainsKey(a.IdReasons))
                        {
                            var group = groupedTimeByReason[a.IdReasons];
                            groupedTimeByReason[a.IdReasons] = (group.Time.Add(timeOfAbsence), group.Code, group.Abbreviation, group.Name, group.Description);
                        }
                        else
                        {
                            groupedTimeByReason.Add(a.IdReasons, (timeOfAbsence, codeReason, abbrevReason, nameReason, descriptionReason));
                        }
                        continue;
                    }

                    var exportedInDays = a.Reason != null && a.Reason.ExportedInDays;
                    var normalWorkDay = TimeSpan.FromHours(8); 
                    var exportTime = timeOfAbsence;
                    int absenceNumberDays = 0;

                    if (exportedInDays)
                    {
                        if (schedules != null)
                        {
                            // The work-day length comes from the schedule of the absence's end
                            // date when the employee has one that day, and is otherwise 8 hours.
                            var absenceDate = a.EndDate.Date;
                            if (schedules.ContainsKey(absenceDate) && schedules[absenceDate].EmployeeHasSchedule)
                            {
                                normalWorkDay = schedules[absenceDate].MinWorkHours.TimeOfDay;
                            }
                        }
                        absenceNumberDays = 1;

                        if (isArtsoftGroup)
                        {
                            exportTime = TimeSpan.FromMinutes(1);
                        }
                        else
                        {
                            // The absence's hours are multiplied by the work-day length, so each
                            // hour of absence counts as one work day. With a 7:30 work day, an
                            // absence of 1:00 exports as 450 minutes and one of 0:30 as 225
                            // minutes.
                            var decimal_hours = timeOfAbsence.TotalHours;
                            if (decimal_hours < 0) decimal_hours = 0;
                            exportTime = TimeSpan.FromMinutes(Math.Round(decimal_hours * normalWorkDay.TotalMinutes, 0, MidpointRounding.AwayFromZero));
                        }
                    }
                    else if (roundAbsences && !isArtsoftGroup)
                    {
                        // This is the same half-hour rule as RoundToHalfHour. 2:10 exports as
                        // 2:30, 2:40 as 3:00, and exact hours stay unchanged.
                        var horasCompletas = Math.Floor(timeOfAbsence.TotalHours);
                        var minutosRestantes = timeOfAbsence.TotalMinutes - (horasCompletas * 60);

                        if (minutosRestantes > 0)
                        {
                            if (minutosRestantes > 30)
                            {
                                exportTime = TimeSpan.FromHours(horasCompletas + 1);
                            }
                            else
                            {
                                exportTime = TimeSpan.FromMinutes((horasCompletas * 60) + 30);
                            }
                        }
                    }
                    else if (isArtsoftGroup)
                    {
                        exportTime = TimeSpan.FromMinutes(Math.Round(timeOfAbsence.TotalMinutes, 0, MidpointRounding.AwayFromZero));
                    }

                    // The meal flag is "1" when a day-based absence has at least one hour
                    // recorded, or when any other absence reaches eight hours.
                    var absenceMeal = exportedInDays
                        ? (timeOfAbsence.TotalHours >= 1 ? "1" : "0")
                        : (timeOfAbsence.TotalHours >= 8 ? "1" : "0");

                    results.Add(new DynamicExportReportViewModel
                    {
                        IdEmployee = emp.IdEmployees,
                        Number = emp.Number,
                        Name = emp.Name,
                        EmployeeNumber = empNumber,
                        EmployeeName = emp.Name ?? string.Empty,
                        EmployeeDepartmentName = emp.DepartmentName ?? string.Empty,
                        EmployeeDepartmentCode = emp.Department.Code ?? string.Empty,
                        EmployeeCompanyNumber = emp.Employee.CompanyNumber ?? string.Empty,
                        EmployeeCompanyName = emp.Employee.CompanyNameDecrypt ?? string.Empty,
                        EntityType = "absences",
                        EntityTypeText = "Absences",
                        Date = exportAbsencesWithEndDate ? endDate : a.Absence.StartDate,
                        StartDate = a.Absence.StartDate,
                        EndDate = a.EndDate,
                        Code = a.ReasonCode ?? string.Empty,
                        Quantity = exportTime,
                        Abbreviation = a.Reason?.Abbreviation ?? string.Empty,
                        AbsenceName = a.Reason?.Name ?? string.Empty,
                        Description = a.Reason?.Description ?? string.Empty,
                        ExportedInDays = exportedInDays,
                        AbsenceMealAllowance = absenceMeal,
                        AbsenceNumberDays = absenceNumberDays
                    });
                }


                // Summed rows come after the employee's individual rows, in reason-id order. They
                // are dated at the period end and carry no day count and no meal flag.
                foreach (var gg in groupedTimeByReason.OrderBy(x => x.Key))
                {
                    results.Add(new DynamicExportReportViewModel
                    {
                        IdEmployee = emp.IdEmployees,
                        Number = emp.Number,
                        Name = emp.Name,
                        EmployeeNumber = empNumber,
                        EmployeeName = emp.Name ?? string.Empty,
                        EmployeeDepartmentName = emp.DepartmentName ?? string.Empty,
                        EmployeeDepartmentCode = emp.Department.Code ?? string.Empty,
                        EmployeeCompanyNumber = emp.Employee.CompanyNumber ?? string.Empty,
                        EmployeeCompanyName = emp.Employee.CompanyNameDecrypt ?? string.Empty,
                        EntityType = "absences",
                        EntityTypeText = "Absences",
                        Date = endDate.Date,
                        StartDate = endDate,
                        EndDate = endDate,
                        Code = gg.Value.Code ?? string.Empty,
                        Quantity = gg.Value.Time,
                        Abbreviation = gg.Value.Abbreviation ?? string.Empty,
                        AbsenceName = gg.Value.Name ?? string.Empty,
                        Description = gg.Value.Description ?? string.Empty,
                        ExportedInDays = false,
                        AbsenceMealAllowance = "0",
                        AbsenceNumberDays = 0
                    });
                }
            }

            return results;
        }

        /// <summary>
        /// Returns one row per qualifying extra-hour record, with the employee's minimum threshold
        /// subtracted. When groupExtraHours is set, rows are then merged per employee, code and
        /// company number.
        /// </summary>
        public List<DynamicExportReportViewModel> BuildExtraHoursRows(List<Guid> idsEmployees, Dictionary<Guid, EmployeeAggregateDto> employeesById, DateTime startDate, DateTime endDate, bool groupExtraHours = false)
        {
            var extraHoursList = _logic.CrudService.GetByFilters<ExtraHourDto>(new[]
            {
                CrudFilter.In("IdEmployees", idsEmployees),
                CrudFilter.Between("Date", startDate, endDate)
            }).OrderBy(x => x.Date).ToList();
            if (extraHoursList == null)
                return new List<DynamicExportReportViewModel>();

            // Work summaries for the same employees and period decide which extra hours qualify
            // below. The boolean arguments select what the aggregate contains.
            var workResumes = _logic.WorkResumeRepository.GetWorkResumeAggregate(idsEmployees, startDate, endDate, false, false, true, true, false, false, false);
            var results = new List<DynamicExportReportViewModel>();

            foreach (var idEmployee in idsEmployees)
            {
                if (!employeesById.TryGetValue(idEmployee, out var emp))
                    continue;

                var minExtraHrsToExport = _logic.Core.GetMinExtraHoursToExport(emp.Employee);
                var empNumber = (emp.RhEmployeeNumber ?? string.Empty).Trim();
                if (string.IsNullOrEmpty(empNumber))
                    empNumber = emp.Number.ToString(CultureInfo.InvariantCulture);

                foreach (var extra in extraHoursList.Where(x => x.IdEmployees == idEmployee).ToList())
                {
                    // A record qualifies when its type is in the ignore-approved set, or when the
                    // employee has a work summary on the record's processing date.
                    if (DomainLogicHelper.IsTypeExtraHoursToIgnoreApproved(extra.IdTypeExtraHours)
                        || workResumes.FirstOrDefault(wr => wr.WorkResume.IdEmployee == idEmployee && wr.WorkResume.Date.Date == extra.DateOfProccess.Date) != null)
                    {
                        var quantity = decimal.Round(extra.Quantity, 2);
                        // The threshold works as an allowance. With a threshold of 1 and a
                        // quantity of 2.5, the row exports 1.5 hours as 01:30:00. A quantity equal
                        // to the threshold leaves zero and is skipped by the next check. A smaller
                        // one is skipped here.
                        if (minExtraHrsToExport > 0)
                        {
                            if (minExtraHrsToExport > extra.Quantity)
                                continue;
                            quantity = quantity - minExtraHrsToExport;
                        }
                        if (quantity <= decimal.Zero)
                            continue;

                        var type = _logic.AuxiliarTables.TypeExtraHours.FirstOrDefault(x => x.IdTypeExtraHours == extra.IdTypeExtraHours);
                        // The quantity is rounded to two decimals before conversion, so 1.333
                        // hours becomes 1.33 hours, or 79.8 minutes.
                        var ts = TimeSpan.FromHours((double)quantity);

                        results.Add(new DynamicExportReportViewModel
                        {
                            IdEmployee = emp.IdEmployees,
                            Number = emp.Number,
                            Name = emp.Name,
                            EmployeeNumber = empNumber,
                            EmployeeName = emp.Name ?? string.Empty,
                            EmployeeDepartmentName = emp.DepartmentName ?? string.Empty,
                            EmployeeDepartmentCode = emp.Department.Code ?? string.Empty,
                            EmployeeCompanyNumber = emp.Employee.CompanyNumber ?? string.Empty,
                            EmployeeCompanyName = emp.Employee.CompanyNameDecrypt ?? string.Empty,
                            EntityType = "extra_hours",
                            EntityTypeText = "Extra Hours",
                            Date = extra.DateOfProccess,
                            StartDate = extra.DateOfProccess,
                            EndDate = extra.DateOfProccess,
                            Code = type?.Code ?? string.Empty,
                            Quantity = ts,
                            Description = type?.Description ?? string.Empty
                        });
                    }
                }
            }

            if (groupExtraHours && results.Count > 0)
            {
                // Each group keeps the earliest row's fields, sets Quantity to the summed minutes
                // and sets EndDate to the latest row's end. Rows of 1:30 and 2:00 with the same
                // code become one row of 3:30. The grouped list is sorted by employee number and
                // code as strings, while the ungrouped list stays in employee and date order.
                results = results
                    .GroupBy(r => new { r.IdEmployee, Code = (r.Code ?? string.Empty).Trim(), Comp = (r.EmployeeCompanyNumber ?? string.Empty).Trim() })
                    .Select(g =>
                    {
                        var items = g.OrderBy(x => x.StartDate).ThenBy(x => x.EndDate).ThenBy(x => x.Date).ToList();
                        var first = items.First();
                        var last = items.Last();
                        var totalMinutes = items.Where(x => x.Quantity.HasValue).Sum(x => x.Quantity.Value.TotalMinutes);
                        var ts = TimeSpan.FromMinutes(totalMinutes);
                        var merged = first;
                        merged.Quantity = ts;
                        merged.EndDate = last.EndDate;
                        return merged;
                    })
                    .OrderBy(x => x.EmployeeNumber)
                    .ThenBy(x => x.Code)
                    .ToList();
            }

            return results;
        }

        /// <summary>
        /// Returns one row per vacation, in start-date order for each employee. Every row carries
        /// the vacation code from the parameters and the same meal flag passed in.
        /// </summary>
        public List<DynamicExportReportViewModel> BuildVacationRows(List<Guid> idsEmployees, Dictionary<Guid, EmployeeAggregateDto> employeesById, DateTime startDate, DateTime endDate, bool discountMealAllowance, bool exportInHours)
        {
            var vacationsList = _logic.VacationRepository.GetVacationListDto(idsEmployees, startDate, endDate, 1);
            if (vacationsList == null)
                return new List<DynamicExportReportViewModel>();

            var results = new List<DynamicExportReportViewModel>();
            var vacationCode = _logic.Parameters.ParametersDto.VacationsCode ?? string.Empty;
            var vacationsByEmployee = vacationsList
                .GroupBy(x => x.IdEmployees)
                .ToDictionary(
                    g => g.Key,
                    g => g.OrderBy(x => x.StartDate).ThenBy(x => x.EndDate).ToList());

            foreach (var idEmployee in idsEmployees)
            {
                if (!employeesById.TryGetValue(idEmployee, out var emp))
                    continue;
                if (!vacationsByEmployee.TryGetValue(idEmployee, out var vacations) || vacations.Count == 0)
                    continue;

                // Schedules span the day before the period to the end of the day after it, so a
                // vacation starting on either edge still finds its day.
                var schedule = _logic.Core.GetSchedulesDictionary(idEmployee, startDate.AddDays(-1), AppConstants.GetEndDay(endDate.AddDays(1)), false);
                var empNumber = (emp.RhEmployeeNumber ?? string.Empty).Trim();
                if (string.IsNullOrEmpty(empNumber))
                    empNumber = emp.Number.ToString(CultureInfo.InvariantCulture);

                foreach (var v in vacations)
                {
                    TimeSpan qty;
                    // In hours mode, the length of the start day's minimum work hours, or 8 hours
                    // without a schedule, is multiplied by the day count for the whole vacation.
                    // Three days at 7:30 give 22:30:00, and three days without a schedule give 24
                    // hours, exported as "1.00:00:00".
                    if (exportInHours)
                    {
                        double hoursFromSchedule;
                        if (schedule != null && schedule.ContainsKey(v.StartDate.Date))
                        {
                            var s = schedule[v.StartDate.Date];
                            hoursFromSchedule = s.EmployeeHasSchedule
                                ? s.MinWorkHours.TimeOfDay.TotalHours * v.NumberDays
                                : 8d * v.NumberDays;
                        }
                        else
                        {
                            hoursFromSchedule = 8d * v.NumberDays;
                        }
                        qty = TimeSpan.FromHours(hoursFromSchedule);
                    }
                    else
                    {
                        // Outside hours mode, the day count is stored as hours, so three days
                        // become 03:00:00. A "0.00" field format then prints "3.00".
                        qty = TimeSpan.FromHours(v.NumberDays);
                    }

                    results.Add(new DynamicExportReportViewModel
                    {
                        IdEmployee = emp.IdEmployees,
                        Number = emp.Number,
                        Name = emp.Name,
                        EmployeeNumber = empNumber,
                        EmployeeName = emp.Name ?? string.Empty,
                        EmployeeDepartmentName = emp.DepartmentName ?? string.Empty,
                        EmployeeDepartmentCode = emp.Department.Code ?? string.Empty,
                        EmployeeCompanyNumber = emp.Employee.CompanyNumber ?? string.Empty,
                        EmployeeCompanyName = emp.Employee.CompanyNameDecrypt ?? string.Empty,
                        EntityType = "vacations",
                        EntityTypeText = "Vacations",
                        Date = v.StartDate.Date,
                        StartDate = v.StartDate,
                        EndDate = v.EndDate,
                        Code = vacationCode,
                        Quantity = qty,
                        VacationMealAllowance = discountMealAllowance ? "1" : "0"
                    });
                }
            }

            return results;
        }

        /// <summary>
        /// Selects task movements or all other movements, depending on isTaskMovements. It returns
        /// one row per movement, or one row per employee and day when shouldGroupMovements is set.
        /// </summary>
        public List<DynamicExportReportViewModel> BuildMovementRows(List<Guid> idsEmployees, Dictionary<Guid, EmployeeAggregateDto> employeesById, DateTime startDate, DateTime endDate, bool isTaskMovements = false, bool shouldGroupMovements = false)
        {
            var movements = _logic.MovementRepository.GetAggregateList(new MovementAggregateFilter { EmployeeIds = idsEmployees, StartDate = startDate, EndDate = endDate });
            if (movements == null)
                return new List<DynamicExportReportViewModel>();

            var allMovementsOrdered = movements.Where(m => isTaskMovements
                    ? DomainLogicHelper.IsTaskMovement(m.Movement.MovimentType)
                    : !DomainLogicHelper.IsTaskMovement(m.Movement.MovimentType)).ToList();
            if (allMovementsOrdered.Count == 0)
                return new List<DynamicExportReportViewModel>();

            var movementsByEmployee = allMovementsOrdered
                .GroupBy(x => x.Employee.IdEmployees)
                .ToDictionary(g => g.Key, g => g.OrderBy(m => m.Movement.Date).ToList());

            var results = new List<DynamicExportReportViewModel>();
            foreach (var idEmployee in idsEmployees)
            {
                if (!employeesById.TryGetValue(idEmployee, out var emp))
                    continue;
                if (!movementsByEmployee.TryGetValue(idEmployee, out var empMovements) || empMovements.Count == 0)
                    continue;

                var empNumber = (emp.RhEmployeeNumber ?? string.Empty).Trim();
                if (string.IsNullOrEmpty(empNumber)) empNumber = emp.Number.ToString(CultureInfo.InvariantCulture);

                if (shouldGroupMovements)
                {
                    // Grouped mode keeps the earliest entry and the latest exit of each day. The
                    // row's core fields come from the entry, else the exit, else the day's first
                    // movement. Its dates are set to midnight, so the exported movement date
                    // prints with 00:00:00.000.
                    var movementsByDate = empMovements.GroupBy(m => m.Movement.Date.Date).OrderBy(g => g.Key).ToList();

                    foreach (var dateGroup in movementsByDate)
                    {
                        var ordered = dateGroup.OrderBy(m => m.Movement.Date).ToList();
                        MovementAggregateDto entryMov = null;
                        MovementAggregateDto exitMov = null;

                        foreach (var m in ordered)
                        {
                            if (DomainLogicHelper.IsEntryMovement(m.Movement.MovimentType, false))
                            {
                                if (entryMov == null || m.Movement.Date < entryMov.Movement.Date)
                                    entryMov = m;
                            }
                            else if (DomainLogicHelper.IsExitMovement(m.Movement.MovimentType, false))
                            {
                                if (exitMov == null || m.Movement.Date > exitMov.Movement.Date)
                                    exitMov = m;
                            }
                        }

                        var baseMovement = entryMov ?? exitMov ?? ordered.First();
                        var row = CreateMovementRow(emp, empNumber, baseMovement, isTaskMovements);

                        if (entryMov != null)
                        {
                            row.EntryDateTime = entryMov.Movement.Date;
                            row.EntryMovementId = entryMov.Movement.IdMoviments;
                        }
                        if (exitMov != null)
                        {
                            row.ExitDateTime = exitMov.Movement.Date;
                            row.ExitMovementId = exitMov.Movement.IdMoviments;
                        }

                        row.Date = dateGroup.Key;
                        row.StartDate = dateGroup.Key;
                        row.EndDate = dateGroup.Key;
                        results.Add(row);
                    }
                }
                else
                {
                    // Ungrouped rows follow each employee's movements in time order. The employees
                    // themselves follow the order of idsEmployees.
                    foreach (var m in empMovements)
                    {
                        results.Add(CreateMovementRow(emp, empNumber, m, isTaskMovements));
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Builds a row from a single movement. Quantity holds the time of day, and Code holds the
        /// raw work code, which may be null until BuildValuesForExport replaces it with an empty
        /// string. The movement's device must be non-null, because its code and number are read
        /// directly.
        /// </summary>
        private DynamicExportReportViewModel CreateMovementRow(EmployeeAggregateDto employee, string empNumber, MovementAggregateDto movement, bool isTaskMovements)
        {
            // Entry movements map to P10 and exit movements to P20. Any other type keeps P10.
            var mvt = "P10";
            var movType = movement.Movement.MovimentType.ToString();
            if (!string.IsNullOrEmpty(movType))
            {
                if (DomainLogicHelper.IsEntryMovement(movType, false)) mvt = "P10";
                else if (DomainLogicHelper.IsExitMovement(movType, false)) mvt = "P20";
            }

            var numericType = string.Empty;
            // Task movements of the two listed types get "3" and all other task movements get "2".
            // Non-task movements leave the value empty.
            if (isTaskMovements)
            {
                if (movement.Movement.MovimentType == AppIdentifiers.idMovimentsTypeEntryAfterExteriorWork ||
                    movement.Movement.MovimentType == AppIdentifiers.idMovimentsTypeTaskStop)
                {
                    numericType = "3";
                }
                else
                {
                    numericType = "2";
                }
            }

            var taskName = string.Empty;
            var taskNumber = string.Empty;
            var workCode = string.Empty;

            if (isTaskMovements)
            {
                workCode = movement.Movement.WorkCode ?? string.Empty;
                // The task is found by its id when the movement has one, and otherwise by matching
                // its code to the movement's work code.
                var task = movement.Movement.IdTaskManagement.HasValue
                    ? _logic.AuxiliarTables.TaskManagements.FirstOrDefault(t => t.IdTaskManagement == movement.Movement.IdTaskManagement.Value)
                    : _logic.AuxiliarTables.TaskManagements.FirstOrDefault(t => t.Code == movement.Movement.WorkCode);

                if (task != null)
                {
                    taskName = task.Name ?? string.Empty;
                    taskNumber = task.Code ?? string.Empty;
                    
                    // When a task has a parent with a non-empty code, the parent's code replaces
                    // the task number. The parent is loaded separately for each such movement.
                    if (task.IdParent.HasValue && task.IdParent.Value != Guid.Empty)
                    {
                        var parent = _logic.CrudService.Get<TaskManagementDto>(task.IdParent.Value);
                        if (parent != null && !string.IsNullOrEmpty(parent.Code))
                        {
                            taskNumber = parent.Code;
                        }
                    }
                }
            }

            return new DynamicExportReportViewModel
            {
                IdEmployee = employee.IdEmployees,
                Number = employee.Number,
                Name = employee.Name,
                EmployeeNumber = empNumber,
                EmployeeName = employee.Name ?? string.Empty,
                EmployeeDepartmentName = employee.DepartmentName ?? string.Empty,
                EmployeeDepartmentCode = employee.Department.Code ?? string.Empty,
                EmployeeCompanyNumber = employee.Employee.CompanyNumber ?? string.Empty,
                EmployeeCompanyName = employee.Employee.CompanyNameDecrypt ?? string.Empty,
                Code = movement.Movement.WorkCode,
                Quantity = movement.Movement.Date.TimeOfDay,
                EntityType = "movements",
                EntityTypeText = "Movements",
                Date = movement.Movement.Date,
                StartDate = movement.Movement.Date,
                EndDate = movement.Movement.Date,
                DeviceCode = movement.Device.Code ?? string.Empty,
                DeviceNumber = movement.Device.Number.ToString() ?? string.Empty,
                TaskName = taskName,
                TaskNumber = taskNumber,
                MovementType = movement.Movement.MovimentType,
                MovementTypeSap = mvt,
                MovementWorkCode = workCode,
                MovementTypeNumeric = numericType
            };
        }
    }
}
