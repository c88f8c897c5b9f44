/*
 * Links a scale rule to a scale service, keyed by IdScalesServicesRules, with colors and
 * restrictions held as text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.domain.Entities
{
    public class ScaleServiceRuleDto
    {
        [Key]
        public Guid IdScalesServicesRules { get; set; }
        public string BackColor { get; set; }
        public Guid IdScalesRules { get; set; }
        public Guid IdScalesServices { get; set; }
        public string Restrictions { get; set; }
        public string TextColor { get; set; }
    }
}
