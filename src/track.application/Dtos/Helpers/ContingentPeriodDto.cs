/*
 * Supplies a fixed lookup of seven period choices numbered 1 to 7 through GetData, keyed by
 * Period. Each call builds a new list, and the numbers run in list order, so in the returned list
 * the index plus one equals Period.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.application.Dtos.Helpers
{
    public class ContingentPeriodDto
    {
        public static List<ContingentPeriodDto> GetData()
        {
            return new List<ContingentPeriodDto>()
            {
                new ContingentPeriodDto()
                {
                    Period = 1,
                    Name = "Mensal"
                },
                new ContingentPeriodDto()
                {
                    Period = 2,
                    Name = "Bimestral"
                },
                new ContingentPeriodDto()
                {
                    Period = 3,
                    Name = "Trimestral"
                },
                new ContingentPeriodDto()
                {
                    Period = 4,
                    Name = "Semestral"
                },
                new ContingentPeriodDto()
                {
                    Period = 5,
                    Name = "Anual"
                },
                new ContingentPeriodDto()
                {
                    Period = 6,
                    Name = "Ano civil"
                },
                new ContingentPeriodDto()
                {
                    Period = 7,
                    Name = "Sem limite"
                }
            };
        }
        /// <summary>
        /// Period defaults to 1, the first entry; a value outside 1 to 7 has no matching GetData
        /// entry, so matching it against that list finds nothing.
        /// </summary>
        [Key]
        public int Period { get; set; } = 1;
        public string Name { get; set; } = string.Empty;
    }
}
