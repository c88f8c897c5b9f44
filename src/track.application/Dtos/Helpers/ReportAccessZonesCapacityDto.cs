/*
 * Flat report row holding a zone's name, status and capacity counts; CreatedAt and UpdatedAt each
 * take a separate DateTime.Now local-time read when the object is constructed.
 */
using System;

namespace track.application.Dtos.Helpers
{
    public class ReportAccessZonesCapacityDto
    {
        public string Name { get; set; } = "";
        public int Status { get; set; }
        public string StatusText { get; set; } = "";
        public int ActualCapacity { get; set; }
        public int ActualMaxCapacity { get; set; }
        public DateTime CreatedAt { get; set; } = DateTime.Now;
        public DateTime UpdatedAt { get; set; } = DateTime.Now;
    }
}
