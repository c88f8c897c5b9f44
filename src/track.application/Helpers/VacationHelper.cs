using System;
using System.Collections.Generic;
using track.application.Dtos.Helpers;
using track.application.Interfaces;
using track.domain;
using track.domain.Entities;
using System.Linq;

namespace track.application.Helpers
{
    public static class VacationHelper
    {
        #region Calculos de dias de ferias



        /// <summary>
        /// Esta funcao calcula os dias de ferias se o tipo de ferias não for de um dia, recorrendo ao horario para sabe se teu que descontar
        /// </summary>
        public static double CalculateNumbDaysVacations(ILogicContext logic, string idEmployees, DateTime start, DateTime stop, string idVacType)
        {
            // Start and stop are both counted. If start is after stop, the loop never runs and 0
            // is returned. Example with scheduled days: Monday to Friday with a half-day holiday
            // on Wednesday gives 4 + 0.5 = 4.5.
            double numbDaysVacations = 0;

            //Percorre todos os dias desde o dia de inicio de ferias até ao dia de fim de ferias
            for (DateTime date = start; date <= stop; date = date.AddDays(1))
            {
                //Verifica se o parametro das ferias sem horario nao esta a 1
                if (!logic.Parameters.ParametersDto.VacationsWithoutSchedule)
                {
                    //Verifica se o funcionario tem horário no dia procurado
                    if (!logic.Core.GetScheduleFromDate(idEmployees, date).EmployeeHasSchedule)
                    {
                        // Days without a schedule cost no vacation when the parameter is off. When
                        // it is on, every day counts as 1.
                        continue;
                    }

                    //Verifica se a dador atual é feriado e tem meio dia de horario
                    var (isHoliday, halfDayWork) = logic.Core.VerifyHolidaysWithHalfDay(date, Guid.Parse(idEmployees));

                    //Se o dia for feriado
                    //Se tiver meio dia de horario, acrescenta meio dia e corta 1 ao ciclo for
                    //Se não simplesmente faz a continua e passa para o proximo dia
                    if (isHoliday == true)
                    {
                        if (halfDayWork == true)
                        {
                            numbDaysVacations += 0.5;
                        }
                        continue;
                    }
                }
                numbDaysVacations++;
            }


            //Se o calculo for 1 dia e o tipo de ferias não for de um dia, entao deve receber 0.5
            if (numbDaysVacations == 1 && idVacType != AppIdentifiers.idVacationsDay.ToString())
            {
                // Only an exact total of 1 is halved, so totals of 1.5 or 2 stay as they are.
                numbDaysVacations = 0.5;
            }

            //Se o total de dias for inferior a 0 é definido um mínimo de 0
            if (numbDaysVacations < 0)
            {
                return 0;
            }
            else
            {
                return numbDaysVacations;
            }



        }

        public static string BuildVacationsString(ILogicContext logic,
                                          Guid idEmployees,
                                          int month,
                                          int year,
                                          List<int> vacationsDays,
                                          bool showPeriodTotal,
                                          bool groupConsecutivePeriods)
        {
            // Runs are found by comparing each day with the one before it, so the days must be
            // ascending. Example with totals: [1,2,3,5,8] gives "1-3 [3]; 5 [1];8 [1]".
            if (vacationsDays.Count <= 0) return "";

            string finalString = string.Empty;
            int startingNumber = 0;
            int currentDay = vacationsDays[0];
            bool isConsecutive = false;
            int count = 0;

            for (int i = 1; i < vacationsDays.Count; i++)
            {
                if (currentDay + 1 == vacationsDays[i])
                {
                    count++;

                    if (!isConsecutive)
                    {
                        isConsecutive = true;
                        startingNumber = currentDay;
                    }

                    currentDay = vacationsDays[i];
                    continue;
                }

                if (isConsecutive)
                {
                    // Only an open run can bridge a gap. The gap must be fewer than 5 days, and
                    // none of the days in between may have a schedule. A null schedule counts as
                    // none.
                    if (groupConsecutivePeriods && (vacationsDays[i] - currentDay) < 5)
                    {
                        // Verifica os dias do horário dentro do intervalo
                        bool noDayHasSchedule = true;
                        // Gap days lie between two vacation days of the given month, so the date
                        // built here stays inside that month.
                        for (int j = currentDay + 1; j < vacationsDays[i]; j++)
                        {
                            var schedule = logic.Core.GetScheduleFromDate(
                                idEmployees,
                                new DateTime(year, month, j));

                            if (schedule != null && schedule.EmployeeHasSchedule)
                            {
                                noDayHasSchedule = false;
                                break;
                            }
                        }

                        if (noDayHasSchedule)
                        {
                            // Estende o intervalo e conta o dia de férias seguinte
                            count++;
                            // Bridged gap days are not counted. With days 4 and 5 unscheduled,
                            // [1,2,3,6] gives "1-6 [4]".
                            currentDay = vacationsDays[i];
                            continue;
                        }
                    }

                    // count holds the steps within the run, so one is added for its first day. The
                    // run 1-3 has two steps and shows [3].
                    count++;

                    finalString += showPeriodTotal
                        ? $"{startingNumber}-{currentDay} [{count}]; "
                        : $"{startingNumber}-{currentDay}; ";

                    isConsecutive = false;
                }
                else
                {
                    finalString += showPeriodTotal
                        ? currentDay + " [1];"
                        : currentDay + ";";
                }

                count = 0;
                currentDay = vacationsDays[i];
            }

            // Trata último elemento
            if (isConsecutive)
            {
                count++;

                finalString += showPeriodTotal
                    ? $"{startingNumber}-{currentDay} [{count}]"
                    : $"{startingNumber}-{currentDay}";
            }
            else
            {
                finalString += showPeriodTotal
                    ? currentDay + " [1]"
                    : currentDay.ToString();
            }

            return finalString;
        }

        #endregion
    }
}
