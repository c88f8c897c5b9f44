/*
 * Supplies a fixed lookup of six calculation kinds numbered 1 to 6 through GetData, keyed by the
 * CalcValues property instead of an Id. Each call builds a new list, so callers may sort or filter
 * it without affecting later calls.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace track.application.Dtos.Helpers
{
    public class ContingentCalcValuesDto
    {
        public static List<ContingentCalcValuesDto> GetData()
        {
            return new List<ContingentCalcValuesDto>()
            {
                new ContingentCalcValuesDto()
                {
                    CalcValues = 1,
                    Name = "Fixo"
                },
                new ContingentCalcValuesDto()
                {
                    CalcValues = 2,
                    Name = "Horas extra ao Domingo"
                },
                new ContingentCalcValuesDto()
                {
                    CalcValues = 3,
                    Name = "Horas extra em dias uteis e feriados"
                },
                new ContingentCalcValuesDto()
                {
                    CalcValues = 4,
                    Name = "Horas extra"
                },
                new ContingentCalcValuesDto()
                {
                    CalcValues = 5,
                    Name = "Saldo flexível"
                },
                new ContingentCalcValuesDto()
                {
                    CalcValues = 6,
                    Name = "Pausa de deslocação"
                },
            };
        }
        /// <summary>
        /// [Key] marks CalcValues as the identifier for consumers that read data annotations; its
        /// default of 1 equals the first GetData entry, so a new instance starts on that choice.
        /// </summary>
        [Key]
        public int CalcValues { get; set; } = 1;
        public string Name { get; set; } = string.Empty;
    }
}
