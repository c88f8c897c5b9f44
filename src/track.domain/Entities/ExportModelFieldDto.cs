/*
 * One output column of an export model, linked by ExportModelId and placed by FieldOrder, with
 * header text, formatting, padding and length limits.
 */
using System;
using System.Collections.Generic;

namespace track.domain.Entities
{
    public class ExportModelFieldDto
    {
        public string DefaultValue { get; set; }
        public Guid ExportModelId { get; set; }
        public string FieldKey { get; set; }
        public int FieldOrder { get; set; }
        /// <summary>
        /// FixedWidth, MaxLength and MinLength are nullable, so null leaves that limit unset rather
        /// than zero.
        /// </summary>
        public int? FixedWidth { get; set; }
        public string FormatString { get; set; }
        public string HeaderText { get; set; }
        public bool IsActive { get; set; }
        public int? MaxLength { get; set; }
        public int? MinLength { get; set; }
        public string PadChar { get; set; }
        public string PadDirection { get; set; }
        public bool Trim { get; set; }
    }
}
