/*
 * Supplies a fixed two-entry lookup, values 1 and 2, through GetData, returning a new list on
 * every call.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.application.Dtos.Helpers
{
    public class ContingentDaysOrHoursDto
    {
        public static List<ContingentDaysOrHoursDto> GetData()
        {
            return new List<ContingentDaysOrHoursDto>()
            {
                new ContingentDaysOrHoursDto()
                {
                    DaysOrHours = 1,
                    Name = "Dias"
                },
                new ContingentDaysOrHoursDto()
                {
                    DaysOrHours = 2,
                    Name = "Horas"
                }
            };
        }
        /// <summary>
        /// Defaults to 1, so an unset instance matches the first GetData entry; there is no entry
        /// 0.
        /// </summary>
        [Key]
        public int DaysOrHours { get; set; } = 1;
        public string Name { get; set; } = string.Empty;
    }
}
