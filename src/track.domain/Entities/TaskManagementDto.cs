/*
 * A task keyed by IdTaskManagement with codes, barcode, names, cost center, profile, units,
 * expected hours and an index type and value; IdParent is nullable, so a task may have no parent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.domain.Entities
{
    public class TaskManagementDto
    {
        [Key]
        public Guid IdTaskManagement { get; set; }
        /// <summary>
        /// Active is an int, not a bool, so values other than 0 and 1 fit.
        /// </summary>
        public int Active { get; set; }
        public string BarcodeNumber { get; set; }
        public string Code { get; set; }
        public string CodeAuxiliar { get; set; }
        public DateTime ExpectedHours { get; set; }
        public Guid IdCostCenter { get; set; }
        public Guid? IdParent { get; set; }
        public Guid IdTaskManagementProfile { get; set; }
        public Guid IdTaskManagementUnits { get; set; }
        public string Name { get; set; }
        public string NameDevice { get; set; }
        public int TaskManagementIndexType { get; set; }
        public double TaskManagementIndexValue { get; set; }
    }
}
