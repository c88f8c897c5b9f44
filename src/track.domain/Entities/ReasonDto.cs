/*
 * Configuration of one reason, keyed by IdReasons: its code, names and colors, duration limits,
 * approval needs, and how its time counts toward effective hours, balances, package hours,
 * vacations and exports.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.domain.Entities
{
    public class ReasonDto
    {
        [Key]
        public Guid IdReasons { get; set; }
        public string Abbreviation { get; set; }
        public bool AbsenceTimeIsAddedToTheEffectiveHoursColumn { get; set; }
        public bool AddAbsencesOnHolidaysIfHaveSchedule { get; set; }
        /// <summary>
        /// Some switches are bool and some are int, as AddToEffectiveHours beside
        /// CountToEffectiveHours; the int ones accept values beyond 0 and 1, and nothing here
        /// restricts them.
        /// </summary>
        public int AddToEffectiveHours { get; set; }
        public int AdjustFixedPeriod { get; set; }
        public bool AllSuperiorLevels { get; set; }
        /// <summary>
        /// Colors are plain strings; no format is enforced.
        /// </summary>
        public string BackColor { get; set; }
        public string BackColorWhenMovements { get; set; }
        public string Code { get; set; }
        public int CountAbsenteeism { get; set; }
        public bool CountAsDayOff { get; set; }
        public bool CountBalanceReport { get; set; }
        public bool CountToEffectiveHours { get; set; }
        public string CustomApprovalLevels { get; set; }
        public bool DeleteVacationDay { get; set; }
        public string Description { get; set; }
        public int DifferentColorsWhenMovements { get; set; }
        public bool DiscountBalanceReport { get; set; }
        public bool DiscountFromCompensatoryBreak { get; set; }
        public int DiscountFromExpectedHours { get; set; }
        public int DiscountFromPackageHours { get; set; }
        public int DiscountFromVacations { get; set; }
        public int DiscountFromVacationsNextYear { get; set; }
        public bool ExportedInDays { get; set; }
        public bool GroupOnExport { get; set; }
        public bool IsUnjustifiedAbsence { get; set; }
        /// <summary>
        /// Durations come as MaxDuration and MinDuration plus their Minutes forms; nothing here
        /// checks that Min stays at or below Max or that each pair agrees.
        /// </summary>
        public int MaxDuration { get; set; }
        public int MaxDurationMinutes { get; set; }
        public int MinDuration { get; set; }
        public int MinDurationMinutes { get; set; }
        public string Name { get; set; }
        public int NeedContingent { get; set; }
        public int NumberOfApprovalsRequired { get; set; }
        public int SeparateFixedPeriod { get; set; }
        public int ShowInVacations { get; set; }
        public string TextColor { get; set; }
        public string TextColorWhenMovements { get; set; }
    }
}
