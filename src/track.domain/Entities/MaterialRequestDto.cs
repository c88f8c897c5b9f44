/*
 * A material request by an employee, keyed by IdMaterialRequest, with description, optional
 * options link, size, quantity and an int status.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.domain.Entities
{
    public class MaterialRequestDto
    {
        [Key]
        public Guid IdMaterialRequest { get; set; }
        public DateTime? CreatedAt { get; set; }
        public string Description { get; set; }
        public Guid IdEmployees { get; set; }
        public Guid? IdMaterialRequestOptions { get; set; }
        /// <summary>
        /// Quantity is a string, so it is not held to a number here.
        /// </summary>
        public string Quantity { get; set; }
        public string Size { get; set; }
        public int Status { get; set; }
    }
}
