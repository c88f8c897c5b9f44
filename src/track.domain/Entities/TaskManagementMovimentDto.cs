/*
 * A task movement keyed by IdTaskManagementMoviments, holding card and task numbers as text, an Ip
 * string, a date and an int Imported.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.domain.Entities
{
    public class TaskManagementMovimentDto
    {
        [Key]
        public Guid IdTaskManagementMoviments { get; set; }
        public string CardNumber { get; set; }
        public DateTime Date { get; set; }
        public int Imported { get; set; }
        public string Ip { get; set; }
        public string TaskNumber { get; set; }
    }
}
