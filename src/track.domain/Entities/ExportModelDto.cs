/*
 * Settings for one export model: delimiter, decimal separator, encoding, line ending, quoting,
 * header flag and sheet name, each held as text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.domain.Entities
{
    public class ExportModelDto
    {
        [Key]
        public Guid Id { get; set; }
        /// <summary>
        /// Separator, delimiter and newline are strings, so multi-character values fit too.
        /// </summary>
        public string DecimalSeparator { get; set; }
        public string Delimiter { get; set; }
        public string Encoding { get; set; }
        public string EntityType { get; set; }
        public bool HasHeader { get; set; }
        public string NewLine { get; set; }
        public string QuoteMode { get; set; }
        public string SheetName { get; set; }
    }
}
