/*
 * Turns a day's schedule and time-clock movements into fault absences, rounded decimal extra-hour
 * values, and a split of extra hours into day and night parts, as one piece of the partial Core
 * class. addFaultToAbsences finds where missing time was lost (late arrival, long break, early
 * exit, or the whole shift) and records each span through CheckIfCanAddAbsence.
 * CheckIfCanAddAbsence skips spans that overlap absences already in the day's list, appends each
 * new absence to that list and adds its length to the caller's ref total, so state carries across
 * calls for the same day. GetExtraHours and GetExtraHoursForPeriod snap minutes to
 * MinTimeForExtraHours steps. CalculateNightWorkPeriods builds two night windows clamped to the
 * schedule's day, which CalculateNightHours and GetExtraHoursDayAndNight use to move the night
 * share of extra hours out of the day total.
 */
using track.domain.Entities;
using track.application;
using System;
using System.Linq;
using System.Collections.Generic;
using track.domain;
using track.application.Models;
using track.application.Helpers;
using track.application.Dtos.Aggregates;
using track.application.Dtos.Helpers;
using track.application.Dtos.Reports;
using track.application.Extensions;
using track.application.Interfaces;

namespace track.application.Logic
{
    public partial class Core
    {
        /// <summary>
        /// Records one absence for the span from startAbsenceDate to endAbsenceDate and returns the
        /// time it counted, so callers can subtract it from what they still have to place. The
        /// length is ts when given, otherwise the span itself, and the two break flags can shave
        /// break time from it first. The result is zero when the span touches any absence already
        /// in listAbsencesOfDay. A value under one minute is returned but neither saved nor added
        /// to tsTotalAbsences. Every call in this file passes false for both break flags.
        /// </summary>
        public TimeSpan CheckIfCanAddAbsence(Guid idEmployees, DateTime startAbsenceDate, DateTime endAbsenceDate, Guid idReason, bool checkBreakForLate, bool checkBreakForEarlyExit, ScheduleDto schedule, List<AbsenceWithReasonDto> listAbsencesOfDay,
            ref TimeSpan tsTotalAbsences, WorkResumeDto workResume, TimeSpan? ts = null)
        {
            // Quando o parametro 'Não regerar registros (Inconformidades) automaticamente' estiver habilitado, será feito o tratamento abaixo
            if (_logic.Parameters.ParametersDto.DoNotRegenerateSystemAbsencesAfterManualDeletion)
            {
                // With the parameter on and the day's system absences already deleted by the user,
                // zero is returned, tsTotalAbsences is untouched, and callers that subtract the
                // result keep their remaining time unchanged.
                if (workResume.SystemAbsencesDeleted) // verifica se o usuário excluiu os registros manualmente
                {
                    return TimeSpan.Zero;
                }
            }
            TimeSpan tsNewAbsences = TimeSpan.Zero;
            // An existing absence overlaps when it starts inside [start, end), ends inside (start,
            // end], or wraps the whole span; touching edges do not count. For a new 08:00–08:30
            // span, an absence from 08:20 to 09:00 blocks it, while one from 07:00 to 08:00 does
            // not.
            if (listAbsencesOfDay.Where(x => (x.Absence.StartDate >= startAbsenceDate && x.Absence.StartDate < endAbsenceDate) ||
                                        (x.Absence.EndDate > startAbsenceDate && x.Absence.EndDate <= endAbsenceDate) ||
                                        (x.Absence.StartDate < startAbsenceDate && x.Absence.EndDate > endAbsenceDate)).ToList().Count == 0)
            {
                // Without ts the span length is used; callers that work out the time elsewhere
                // pass ts, so the stored duration can differ from end minus start.
                if (ts == null)
                {
                    tsNewAbsences = endAbsenceDate - startAbsenceDate;
                }
                else
                {
                    tsNewAbsences = ts.Value;
                }

                #region Descontar os tempos de intervalo
                //como o intervalo tem um tempo fixo, se o mesmo for compreendido entre o horario de abono deve ser descontado do tempo de abono
                if (checkBreakForLate && !_logic.Parameters.ParametersDto.BreakCountToLateTime)
                {
                    // Late-arrival mode, skipped when breaks count toward late time. Only
                    // endAbsenceDate is compared with each break: a break the end has already
                    // passed loses its whole length, and a break the end falls inside loses the
                    // part up to the end. With a 12:00–13:00 break of one hour, a span ending at
                    // 14:00 loses 60 minutes and one ending at 12:30 loses 30.
                    foreach (var br in schedule.BreaksList)
                    {
                        if (endAbsenceDate > br.EntryHourDate && endAbsenceDate > br.ExitHourDate)
                        {
                            TimeSpan tsSubtract = br.ExitHourDate - br.EntryHourDate;

                            // The break's clock span is capped at TsDuration, so no more than that
                            // is removed per break.
                            if (tsSubtract > br.TsDuration)
                            {
                                tsSubtract = br.TsDuration;
                            }
                            tsNewAbsences -= tsSubtract;
                        }
                        else if (endAbsenceDate > br.EntryHourDate && endAbsenceDate < br.ExitHourDate)
                        {
                            TimeSpan tsSubtract = endAbsenceDate - br.EntryHourDate;

                            if (tsSubtract > br.TsDuration)
                            {
                                tsSubtract = br.TsDuration;
                            }
                            tsNewAbsences -= tsSubtract;
                        }
                    }
                }

                // Early-exit mode moves startAbsenceDate forward as it removes break time, so the
                // stored start reflects the shift. A break beginning after the start loses its
                // full TsDuration and pushes the start by that much (11:00 becomes 12:00 for a
                // one-hour break). A start of 12:20 inside a 12:00–13:00 one-hour break loses 40
                // minutes and jumps to 13:00.
                if (checkBreakForEarlyExit)
                {
                    //como o intervalo tem um tempo fixo, se o mesmo for compreendido entre o horario de abono deve ser descontado do tempo de abono
                    foreach (var br in schedule.BreaksList)
                    {
                        if (startAbsenceDate < br.EntryHourDate)
                        {
                            tsNewAbsences = tsNewAbsences.Subtract(br.TsDuration);
                            startAbsenceDate = startAbsenceDate.Add(br.TsDuration);
                        }
                        else if (startAbsenceDate < br.ExitHourDate)
                        {
                            // tsSubtract is what is left of the break after the start; above
                            // TsDuration only TsDuration is removed and the start moves by it,
                            // otherwise the rest of the break is removed and the start lands on
                            // the break's exit.
                            TimeSpan tsSubtract = br.ExitHourDate - startAbsenceDate;
                            if (tsSubtract > br.TsDuration)
                            {
                                tsNewAbsences = tsNewAbsences.Subtract(br.TsDuration);
                                startAbsenceDate = startAbsenceDate.Add(br.TsDuration);
                            }
                            else
                            {
                                tsNewAbsences = tsNewAbsences.Subtract(tsSubtract);
                                startAbsenceDate = br.ExitHourDate;
                            }
                        }
                    }
                }
                #endregion
                // Spans shorter than a minute are not saved; the value is still returned to the
                // caller.
                if (tsNewAbsences.TotalMinutes >= 1)
                {
                    // With automatic approval on, the flag stays true; otherwise it is true only
                    // when superior approval is not required.
                    var isAprovedRefused = true;
                    if(!_logic.Parameters.ParametersDto.AutomaticApproveSystemFaults)
                    {
                        isAprovedRefused = !_logic.Parameters.ParametersDto.NeedApprovedBySuperior;
                    }

                    // The schedule's date, not the date of startAbsenceDate, is passed to
                    // AddAbsence, together with the possibly shifted start and the computed
                    // length.
                    var newAbsence = this.AddAbsence(idEmployees, idReason, schedule.Date.Date, startAbsenceDate, endAbsenceDate, tsNewAbsences, "", _logic.Parameters.ParametersDto.AutomaticApproveSystemFaults, true, "", isAprovedRefused, "");

                    if (newAbsence != null)
                    {
                        // Appending the new absence lets later calls for the same day see it in
                        // the overlap test, so the same time is not recorded twice. The reason is
                        // looked up by id and is null when the auxiliary table has no match.
                        listAbsencesOfDay.Add(new AbsenceWithReasonDto
                        {
                            Absence = newAbsence,
                            Reason = _logic.AuxiliarTables.Reasons
                            .Where(x => x.IdReasons == idReason).FirstOrDefault()
                        });
                    }

                    // The running total is increased after the null check, whatever AddAbsence
                    // returned.
                    tsTotalAbsences = tsTotalAbsences.Add(tsNewAbsences);
                }
            }
            // Zero here means an overlap blocked the span or the deleted-absences rule applied.
            return tsNewAbsences;
        }

        /// <summary>
        /// Places ts of missing work, or the whole shift when full is true, as fault absences
        /// (reason idReasonsFault) at the points of the day where it was lost, each through
        /// CheckIfCanAddAbsence. tsOtherTime holds the time still to place; each recorded span is
        /// subtracted from it and placement stops once it reaches zero. Without a schedule nothing
        /// is recorded, because tsOtherTime stays zero and the final zero check returns.
        /// </summary>
        public void addFaultToAbsences(Guid idEmployee, DateTime date, bool full, TimeSpan ts, List<MovementDto> todayTimeMovementsList,
            ScheduleDto schedule, List<AbsenceWithReasonDto> listAbsencesOfDay, ref TimeSpan tsTotalAbsences, WorkResumeDto workResume)
        {
            TimeSpan tsOtherTime = TimeSpan.Zero;
            // Both temporaries start at date and are only replaced by branches that know the span;
            // the Isento path leaves dtEndTemp here and later sets the end from the start plus the
            // remaining time.
            DateTime dtStartTemp = date;
            DateTime dtEndTemp = date;

            if (schedule.EmployeeHasSchedule)
            {
                if (full)//possui apenas uma marcacao para o dia
                {
                    if (schedule.Isento)
                    {
                        //se for funcionario isento, o tratamento eh para todo o dia
                        dtStartTemp = schedule.StartOfDay;
                        dtEndTemp = schedule.EndOfDay;
                    }
                    else
                    {
                        dtStartTemp = schedule.EntryHourDate;
                        dtEndTemp = schedule.ExitHourDate;
                    }

                    // The duration comes from CalculateAbsenceTime for this span and is passed as
                    // ts, so the stored length is that result rather than the span length.
                    tsOtherTime = CalculateAbsenceTime(schedule, date.Date, dtStartTemp, dtEndTemp, TimeSpan.FromMinutes(0));

                    CheckIfCanAddAbsence(idEmployee, dtStartTemp, dtEndTemp, AppIdentifiers.idReasonsFault, false, false, schedule, listAbsencesOfDay, ref tsTotalAbsences, workResume, tsOtherTime);
                    // The full-shift case ends here and never reaches the date rebuilding at the
                    // end of the method.
                    return;
                }
                else
                {
                    // From here tsOtherTime is the part of ts not yet placed; each
                    // CheckIfCanAddAbsence result is subtracted from it.
                    tsOtherTime = ts;

                    //primeiro tempo
                    if (todayTimeMovementsList.Count == 0)
                    {
                        //caso seja funcionario isento
                        if (schedule.Isento)
                        {
                            // Isento with no movements: only the start is fixed, and the end
                            // becomes start plus the remaining time further down.
                            dtStartTemp = schedule.StartOfDay;
                        }
                        else if (listAbsencesOfDay.Count > 0)
                        {
                            // ToList takes a copy because CheckIfCanAddAbsence appends to
                            // listAbsencesOfDay while this loop runs. Each absence that starts
                            // after the scheduled entry leaves a gap before it, which is charged
                            // from the scheduled entry onward.
                            foreach (var timeAbsence in listAbsencesOfDay.ToList())
                            {
                                var dtEntryTemp = timeAbsence.Absence.StartDate;
                                if (dtEntryTemp > schedule.EntryHourDate)
                                {
                                    // Example: entry 08:00, an absence from 10:00, 30 minutes
                                    // remaining: 09:59 is capped to 08:30 and the span passed
                                    // below is 08:00 to 08:29, so 29 minutes are recorded and 1
                                    // minute remains.
                                    dtEntryTemp = dtEntryTemp.AddMinutes(-1);
                                    if ((dtEntryTemp - schedule.EntryHourDate) > tsOtherTime)
                                    {
                                        dtEntryTemp = schedule.EntryHourDate.Add(tsOtherTime);
                                    }

                                    // The call ends one more minute earlier, so an uncapped span
                                    // stops two minutes before the absence starts; no ts is
                                    // passed, so the span length is what gets counted and
                                    // subtracted.
                                    tsOtherTime = tsOtherTime.Add(-CheckIfCanAddAbsence(idEmployee, schedule.EntryHourDate, dtEntryTemp.AddMinutes(-1),
                                        AppIdentifiers.idReasonsFault, false, false, schedule, listAbsencesOfDay, ref tsTotalAbsences, workResume));
                                    // Only this absence loop stops; the remaining-time check below
                                    // decides whether anything else is placed.
                                    if (tsOtherTime.TotalMinutes <= 0) break;
                                }
                            }
                            //pode ser que o funcionario nao registre nenhuma entrada no dia
                            //entao o tratamento eh pelo horario de saida menos o tempo para desconto
                            if (tsOtherTime.TotalMinutes > 0)
                            {
                                // Whatever is still unplaced goes at the end of the shift, ending
                                // at the scheduled exit and reaching back by the remainder, and is
                                // then handed to the date rebuilding below.
                                dtEndTemp = schedule.ExitHourDate;
                                dtStartTemp = dtEndTemp.AddMinutes(-tsOtherTime.TotalMinutes);
                            }
                            else
                            {
                                // Nothing remains, so no further absence is recorded.
                                return;
                            }
                        }
                        else
                        {
                            //pode ser que o funcionario nao registre nenhuma entrada no dia
                            //entao o tratamento eh pelo horario de saida menos o tempo para desconto
                            dtEndTemp = schedule.ExitHourDate;
                            // Example: exit 17:00 and ts of two hours give 15:00–17:00.
                            dtStartTemp = dtEndTemp.AddMinutes(-ts.TotalMinutes);
                        }
                    }
                    else
                    {
                        if (schedule.Isento)
                        {
                            // Isento with movements: the start is fixed at StartOfDay and the end
                            // becomes start plus the remaining time further down.
                            dtStartTemp = schedule.StartOfDay;
                        }
                        else
                        {
                            // Walks the movements in order, charging lateness at the first entry,
                            // overlong or late returns from breaks at later entries, and early
                            // departures at exits, until the remaining time is used up.
                            for (int i = 0; i < todayTimeMovementsList.Count; i++)
                            {
                                MovementDto move = todayTimeMovementsList[i];

                                // Ignored movements are skipped, but they still count for the i ==
                                // 0 and last-index tests and for the look-back at i - 1.
                                if (!move.IgnoreMove)
                                {
                                    // Movement time as adjusted by the IgnoreSecondsOfMovements
                                    // parameter; the leftover span after the loop uses the raw
                                    // Date of the last movement instead.
                                    var dtMoveTemp = DomainLogicHelper.GetCorrectMovementDate(_logic.Parameters.ParametersDto.IgnoreSecondsOfMovements, move);

                                    if (DomainLogicHelper.IsEntryMovement(move.MovimentType, false))
                                    {
                                        if (i == 0)
                                        {
                                            // First movement is an entry after the scheduled
                                            // entry: the late part is charged from the scheduled
                                            // entry to the punch, capped at the remaining time.
                                            // Entry 08:00, punch 08:40 and 30 minutes remaining
                                            // give 08:00–08:30.
                                            if (dtMoveTemp > schedule.EntryHourDate)
                                            {
                                                if ((dtMoveTemp - schedule.EntryHourDate) > tsOtherTime)
                                                {
                                                    dtMoveTemp = schedule.EntryHourDate.Add(tsOtherTime);
                                                }

                                                tsOtherTime = tsOtherTime.Add(-CheckIfCanAddAbsence(idEmployee, schedule.EntryHourDate, dtMoveTemp, AppIdentifiers.idReasonsFault, false, false, schedule, listAbsencesOfDay, ref tsTotalAbsences, workResume));
                                                // This break is not nested in a break loop, so it
                                                // leaves the movement loop at once.
                                                if (tsOtherTime.TotalMinutes <= 0) break;
                                            }
                                        }
                                        else
                                        {
                                            // A later entry is compared with every break:
                                            // returning after a break's exit charges the late
                                            // return, and a return right after an ExitForBreak
                                            // movement also charges any time the break ran over
                                            // its configured Duration.
                                            foreach (var br in schedule.BreaksList)
                                            {
                                                var dtEntryTemp = dtMoveTemp;
                                                if (dtEntryTemp > br.ExitHourDate)
                                                {
                                                    if ((dtMoveTemp - br.ExitHourDate) > tsOtherTime)
                                                    {
                                                        dtEntryTemp = br.ExitHourDate.Add(tsOtherTime);
                                                    }

                                                    // Example: back at 13:20 from a break ending 13:00
                                                    // with an hour remaining, 13:00–13:20 is charged and
                                                    // 40 minutes remain.
                                                    tsOtherTime = tsOtherTime.Add(-CheckIfCanAddAbsence(idEmployee, br.ExitHourDate, dtEntryTemp, AppIdentifiers.idReasonsFault, false, false, schedule, listAbsencesOfDay, ref tsTotalAbsences, workResume));

                                                    // dtEntryTemp moves back by the late part, landing
                                                    // on the break's exit when no cap applied, so the
                                                    // overrun check below measures only up to the
                                                    // scheduled end of the break and does not charge the
                                                    // late return a second time.
                                                    dtEntryTemp = dtEntryTemp.Add(-(dtMoveTemp - br.ExitHourDate));
                                                    // Leaves only the break loop; the shared check after
                                                    // the movement branches ends the movement loop.
                                                    if (tsOtherTime.TotalMinutes <= 0) break;
                                                }

                                                //verifica se existe movimento de saida para break, caso exista e esteja contido entre dtMoveTemp e dtEntryTemp
                                                //subtrair o tempo de break e abonar o resto, caso o tempo de break seja maior que dtEntryTemp - dtMoveTemp
                                                //aumentar o tempo de break ate se adequar a dtEntryTemp - movimentação de saída para break anterior
                                                if (i > 0 && todayTimeMovementsList[i - 1].MovimentType == AppIdentifiers.idMovimentsTypeExitForBreak)
                                                {
                                                    // The time actually away runs from the preceding
                                                    // ExitForBreak movement to dtEntryTemp; whatever
                                                    // exceeds the break's Duration is charged, capped at
                                                    // the remaining time, as the span ending at
                                                    // dtEntryTemp.
                                                    var dtMoveBreakExit = DomainLogicHelper.GetCorrectMovementDate(_logic.Parameters.ParametersDto.IgnoreSecondsOfMovements, todayTimeMovementsList[i - 1]);
                                                    TimeSpan tsBetweenMovedates = dtEntryTemp - dtMoveBreakExit;
                                                    // Only the Hour, Minute and Second of Duration are
                                                    // copied into the TimeSpan, so any date part it
                                                    // carries is dropped.
                                                    var breakTimeDuration = new TimeSpan(br.Duration.Hour, br.Duration.Minute, br.Duration.Second);

                                                    // Example: one-hour break, out at 11:50, back at
                                                    // 12:55 with the break window ending 13:00. The
                                                    // late-return branch is skipped, the gap is 65
                                                    // minutes, and 12:50–12:55 is charged.
                                                    if (tsBetweenMovedates > breakTimeDuration)
                                                    {
                                                        TimeSpan tsAcquittanceTime = tsBetweenMovedates - breakTimeDuration;
                                                        if (tsAcquittanceTime > tsOtherTime)
                                                        {
                                                            tsAcquittanceTime = tsOtherTime;
                                                        }
                                                        DateTime dtTempEntryTime = dtEntryTemp.AddMinutes((-tsAcquittanceTime).TotalMinutes);

                                                        if ((dtEntryTemp - dtTempEntryTime) > tsOtherTime)
                                                        {
                                                            dtTempEntryTime = dtEntryTemp.Add(-tsOtherTime);
                                                        }

                                                        tsOtherTime = tsOtherTime.Add(-CheckIfCanAddAbsence(idEmployee, dtTempEntryTime, dtEntryTemp, AppIdentifiers.idReasonsFault, false, false, schedule, listAbsencesOfDay, ref tsTotalAbsences, workResume));

                                                        if (tsOtherTime.TotalMinutes <= 0) break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else if (DomainLogicHelper.IsExitMovement(move.MovimentType, false))
                                    {
                                        // The last movement is an exit, so everything between it
                                        // and the scheduled exit can be charged.
                                        if (i == todayTimeMovementsList.Count - 1)
                                        {
                                            foreach (var br in schedule.BreaksList)
                                            {
                                                // Leaving before a break starts: the time up to the
                                                // break is charged, then dtMoveTemp jumps past the
                                                // break by TsDuration so the break itself is never
                                                // charged.
                                                if (dtMoveTemp < br.EntryHourDate)
                                                {
                                                    if ((br.EntryHourDate - dtMoveTemp) > tsOtherTime)
                                                    {
                                                        // The cap is written into the break object in
                                                        // schedule.BreaksList, so later uses of that break
                                                        // on the same schedule see the shortened entry time.
                                                        br.EntryHourDate = dtMoveTemp.Add(tsOtherTime);
                                                    }

                                                    tsOtherTime = tsOtherTime.Add(-CheckIfCanAddAbsence(idEmployee, dtMoveTemp, br.EntryHourDate, AppIdentifiers.idReasonsFault, false, false, schedule, listAbsencesOfDay, ref tsTotalAbsences, workResume));

                                                    // Example: out at 11:00, break 12:00–13:00 of one
                                                    // hour, exit 17:00, 8 hours remaining: 11:00–12:00
                                                    // is charged, dtMoveTemp becomes 13:00, 13:00–17:00
                                                    // is charged next, and 3 hours remain.
                                                    dtMoveTemp = br.EntryHourDate.Add(br.TsDuration);

                                                    if (tsOtherTime.TotalMinutes <= 0) break;
                                                }
                                            }
                                            // The time between the adjusted exit and the scheduled
                                            // exit is charged, keeping only its last part when it
                                            // exceeds the remainder: with 30 minutes left and the
                                            // exit at 17:00 the span is 16:30–17:00.
                                            if (dtMoveTemp < schedule.ExitHourDate)
                                            {
                                                if ((schedule.ExitHourDate - dtMoveTemp) > tsOtherTime)
                                                {
                                                    dtMoveTemp = schedule.ExitHourDate.Add(-tsOtherTime);
                                                }

                                                tsOtherTime = tsOtherTime.Add(-CheckIfCanAddAbsence(idEmployee, dtMoveTemp, schedule.ExitHourDate, AppIdentifiers.idReasonsFault, false, false, schedule, listAbsencesOfDay, ref tsTotalAbsences, workResume));

                                                if (tsOtherTime.TotalMinutes <= 0) break;
                                            }
                                        }
                                        else
                                        {
                                            // An exit that is not the last movement is charged
                                            // only where it falls before a break's start, up to
                                            // that start.
                                            foreach (var br in schedule.BreaksList)
                                            {
                                                if (dtMoveTemp < br.EntryHourDate)
                                                {
                                                    if ((br.EntryHourDate - dtMoveTemp) > tsOtherTime)
                                                    {
                                                        br.EntryHourDate = dtMoveTemp.Add(tsOtherTime);
                                                    }
                                                    tsOtherTime = tsOtherTime.Add(-CheckIfCanAddAbsence(idEmployee, dtMoveTemp, br.EntryHourDate, AppIdentifiers.idReasonsFault, false, false, schedule, listAbsencesOfDay, ref tsTotalAbsences, workResume));
                                                    if (tsOtherTime.TotalMinutes <= 0) break;
                                                }
                                            }
                                        }
                                    }

                                    // Shared stop that ends the movement loop once all time is
                                    // placed, including after the inner break loops exit early.
                                    if (tsOtherTime.TotalMinutes <= 0) break;
                                }
                            }
                            // Time still unplaced after all movements becomes one more span
                            // starting one second after the last movement's raw Date. Both
                            // branches return, so a non-Isento day with movements never reaches
                            // the rebuilding below.
                            if (tsOtherTime.TotalMinutes > 0)
                            {
                                dtStartTemp = todayTimeMovementsList[todayTimeMovementsList.Count - 1].Date.AddSeconds(1);
                                dtEndTemp = dtStartTemp.Add(tsOtherTime);

                                CheckIfCanAddAbsence(idEmployee, dtStartTemp, dtEndTemp, AppIdentifiers.idReasonsFault, false, false, schedule, listAbsencesOfDay, ref tsTotalAbsences, workResume, tsOtherTime);
                                return; // como verificamos todas as datas possíveis se sobrar tempo devemos inserir o restante em um rocord a parte para não perder tempo
                            }
                            else
                            {
                                return;
                            }
                        }
                    }
                }
            }

            //força o preenchimento pela data
            var dateTempStart = new DateTime(date.Year, date.Month, date.Day, dtStartTemp.Hour, dtStartTemp.Minute, dtStartTemp.Second);
            // Start and end are rebuilt on date using only their time of day, so spans computed on
            // a neighbouring day are brought back onto date before the corrections below.
            var dateTempEnd = new DateTime(date.Year, date.Month, date.Day, dtEndTemp.Hour, dtEndTemp.Minute, dtEndTemp.Second);

            //caso seja funcionario isento, o tratamento eh vai partir de meia noite e terminar em meia noite
            //cada dia é tratado de forma independente
            if (schedule.Isento)
            {
                // Isento spans keep their computed start and run for the remaining time, replacing
                // the rebuilt values.
                dateTempStart = dtStartTemp;
                dateTempEnd = dateTempStart.Add(tsOtherTime);
            }

            //teoricamente essa verificação nao seria necessaria, mas nunca se sabe
            //esse if eh para caso o horario iniciar na escala noturna em que dia inicia 0 horas
            if (dateTempStart < schedule.StartOfDay)
            {
                // Night example: with StartOfDay at 22:00 on date and a span computed as
                // 05:00–06:00 the next day, the rebuild gives 05:00 and 06:00 on date. The start
                // is before StartOfDay, so it moves to the next day, and the end, now before the
                // start, follows it.
                dateTempStart = dateTempStart.AddDays(1);
            }

            //esse if eh para caso o horario terminar na escala noturna em que dia inicia 0 horas
            if (dateTempEnd < dateTempStart)
            {
                dateTempEnd = dateTempEnd.AddDays(1);
            }

            //para nao inserir dados desnecessarios ao banco, evita ficar inserindo registros tolerancia
            if (tsOtherTime.Hours == 0 && tsOtherTime.Minutes == 0)
            {
                // Only the Hours and Minutes components are checked, so a remainder under one
                // minute ends here without a call.
                return;
            }

            // The remaining time is passed as ts, so the stored length is the remainder even when
            // the rebuilt span's length differs.
            CheckIfCanAddAbsence(idEmployee, dateTempStart, dateTempEnd, AppIdentifiers.idReasonsFault, false, false, schedule, listAbsencesOfDay, ref tsTotalAbsences, workResume, tsOtherTime);
        }

        /// <summary>
        /// Converts an extra-hours TimeSpan to decimal hours with two places, first snapping the
        /// minute part to multiples of MinTimeForExtraHours when RoundParamExtraHours is on.
        /// Without RoundExtraHoursUp the minutes go down to the step below. With it, minutes at
        /// least half a step (MinTimeForExtraHours / 2) past the step below go up to the next step
        /// and the rest go down.
        /// </summary>
        public decimal GetExtraHours(TimeSpan extraHours)
        {

            // Drops the seconds component so both the rounding and the hour total ignore it;
            // 1:23:45 becomes 1:23:00.
            extraHours = extraHours.Subtract(TimeSpan.FromSeconds(extraHours.Seconds));

            decimal extraHoursForReturn;

            if (_logic.Parameters.ParametersDto.RoundParamExtraHours)
            {
                var roundValue = _logic.Parameters.ParametersDto.MinTimeForExtraHours;

                // Number of steps in an hour; pass i handles minutes strictly between step i and
                // step i + 1, so a value already on a step is left alone.
                var quantityRounded = 60 / roundValue;

                for (int i = 0; i < quantityRounded; i++)
                {
                    if (i == 0)
                    {
                        // First step: 1 to roundValue - 1 minutes go either up to roundValue or
                        // down to the whole hour.
                        if (extraHours.Minutes > 0 && extraHours.Minutes < roundValue)
                        {
                            if (_logic.Parameters.ParametersDto.RoundExtraHoursUp)
                            {
                                var middleRoundValueInDecimal = _logic.Parameters.ParametersDto.MinTimeForExtraHours / 2;

                                if (extraHours.Minutes >= middleRoundValueInDecimal)
                                {
                                    extraHours = extraHours.Add(TimeSpan.FromMinutes(roundValue - extraHours.Minutes));
                                }
                                else
                                {
                                    extraHours = extraHours.Subtract(TimeSpan.FromMinutes(extraHours.Minutes));
                                }
                            }
                            else
                            {
                                extraHours = extraHours.Subtract(TimeSpan.FromMinutes(extraHours.Minutes));
                            }
                        }
                    }
                    else
                    {
                        // Example with a 10-minute step and rounding up: 1:23 is 3 past 1:20,
                        // under the half step of 5, so it becomes 1:20 (1.33 hours); 1:26 is 6
                        // past, so 4 minutes are added for 1:30 (1.5 hours).
                        if (extraHours.Minutes > (roundValue * i) && extraHours.Minutes < (roundValue * (i + 1)))
                        {
                            if (_logic.Parameters.ParametersDto.RoundExtraHoursUp)
                            {
                                var middleRoundValueInDecimal = _logic.Parameters.ParametersDto.MinTimeForExtraHours / 2;
                                var valueMinutesToReal = extraHours.Minutes - (roundValue * i);

                                if (valueMinutesToReal >= middleRoundValueInDecimal)
                                {
                                    // Rounding up lands on the next step; at the last step this
                                    // carries into the hour, so 1:57 becomes 2:00. The new minutes
                                    // sit on a step boundary, which the strict comparisons skip in
                                    // later passes.
                                    extraHours = extraHours.Add(TimeSpan.FromMinutes(roundValue - valueMinutesToReal));
                                }
                                else
                                {
                                    var minutesParam = extraHours.Minutes;
                                    extraHours = extraHours.Add(TimeSpan.FromMinutes((roundValue * i) - minutesParam));
                                }
                            }
                            else
                            {
                                var minutesParam = extraHours.Minutes;
                                extraHours = extraHours.Add(TimeSpan.FromMinutes((roundValue * i) - minutesParam));
                            }
                        }
                    }
                }

                extraHoursForReturn = Math.Round(Convert.ToDecimal(extraHours.TotalHours), 2);
            }
            else
            {
                // With rounding off only the seconds are dropped; 1:23 gives 1.38.
                extraHoursForReturn = Math.Round(Convert.ToDecimal(extraHours.TotalHours), 2);
            }

            extraHoursForReturn = Math.Round(extraHoursForReturn, 2);

            return extraHoursForReturn;
        }

        /// <summary>
        /// Same snapping as GetExtraHours with the same MinTimeForExtraHours step, but switched by
        /// RoundExtraHoursPeriod and RoundExtraHoursPeriodUp, so this rounding is controlled
        /// separately from GetExtraHours.
        /// </summary>
        private decimal GetExtraHoursForPeriod(TimeSpan extraHours)
        {
            // Seconds are dropped before rounding, as in GetExtraHours.
            extraHours = extraHours.Subtract(TimeSpan.FromSeconds(extraHours.Seconds));

            decimal extraHoursForReturn;

            if (_logic.Parameters.ParametersDto.RoundExtraHoursPeriod)
            {
                var roundValue = _logic.Parameters.ParametersDto.MinTimeForExtraHours;

                // Steps per hour; the passes mirror GetExtraHours. With a 15-minute step and
                // rounding down, 2:44 becomes 2:30 (2.5 hours).
                var quantityRounded = 60 / roundValue;

                for (int i = 0; i < quantityRounded; i++)
                {
                    if (i == 0)
                    {
                        if (extraHours.Minutes > 0 && extraHours.Minutes < roundValue)
                        {
                            if (_logic.Parameters.ParametersDto.RoundExtraHoursPeriodUp)
                            {
                                var middleRoundValueInDecimal = _logic.Parameters.ParametersDto.MinTimeForExtraHours / 2;

                                if (extraHours.Minutes >= middleRoundValueInDecimal)
                                {
                                    extraHours = extraHours.Add(TimeSpan.FromMinutes(roundValue - extraHours.Minutes));
                                }
                                else
                                {
                                    extraHours = extraHours.Subtract(TimeSpan.FromMinutes(extraHours.Minutes));
                                }
                            }
                            else
                            {
                                extraHours = extraHours.Subtract(TimeSpan.FromMinutes(extraHours.Minutes));
                            }
                        }
                    }
                    else
                    {
                        if (extraHours.Minutes > (roundValue * i) && extraHours.Minutes < (roundValue * (i + 1)))
                        {
                            if (_logic.Parameters.ParametersDto.RoundExtraHoursPeriodUp)
                            {
                                // The up-rounding threshold is half of the same step used in
                                // GetExtraHours.
                                var middleRoundValueInDecimal = _logic.Parameters.ParametersDto.MinTimeForExtraHours / 2;
                                var valueMinutesToReal = extraHours.Minutes - (roundValue * i);

                                if (valueMinutesToReal >= middleRoundValueInDecimal)
                                {
                                    extraHours = extraHours.Add(TimeSpan.FromMinutes(roundValue - valueMinutesToReal));
                                }
                                else
                                {
                                    var minutesParam = extraHours.Minutes;
                                    extraHours = extraHours.Add(TimeSpan.FromMinutes((roundValue * i) - minutesParam));
                                }
                            }
                            else
                            {
                                var minutesParam = extraHours.Minutes;
                                extraHours = extraHours.Add(TimeSpan.FromMinutes((roundValue * i) - minutesParam));
                            }
                        }
                    }
                }

                extraHoursForReturn = Math.Round(Convert.ToDecimal(extraHours.TotalHours), 2);
            }
            else
            {
                // Without period rounding only the seconds are dropped before converting to hours.
                extraHoursForReturn = Math.Round(Convert.ToDecimal(extraHours.TotalHours), 2);
            }

            extraHoursForReturn = Math.Round(extraHoursForReturn, 2);

            return extraHoursForReturn;
        }

        //Desaprova automaticamente as horas extras do funcionário na data informada,
        //quando o parâmetro do pacote de horas estiver habilitado.
        public void DisapproveExtraHoursForEmployeeDate(Guid idEmployee, DateTime date)
        {
            if (!_logic.Parameters.ParametersDto.HourPackageAutoDisapproveExtraHoursOnApprove) //Esse if é para caso o pacote nao seja usado, assim o método nao precisa ser acionado
            {
                return;
            }

            // The filter range covers the whole calendar day of date, from 00:00:00 to 23:59:59,
            // whatever time date carries.
            var start = date.Date;
            var end = date.Date.AddDays(1).AddSeconds(-1);

            // Fetches the employee's work resumes in that range by IdEmployee and Date, ordered by
            // date.
            var workResumeList = _logic.CrudService.GetByFilters<WorkResumeDto>(new[]
               {
                    CrudFilter.In<Guid>("IdEmployee", new List<Guid> { idEmployee }),
                    CrudFilter.Between("Date", start, end)
                },
                    new[]
                    {
                        CrudOrderBy.Ascending("Date")
                    });

            if (workResumeList != null)
            {
                // Each resume is saved on its own with ExtraHoursAproved cleared; a null or empty
                // result changes nothing.
                foreach (var workResume in workResumeList) //desaprova a hora extra
                {
                    workResume.ExtraHoursAproved = false;
                    _logic.CrudService.Update<WorkResumeDto>(workResume);
                }
            }
        }

        // metodo criado para calcular os horarios de trabalho noturno
        public DateTime[] CalculateNightWorkPeriods(DateTime date, EmployeeParameterSettings employeeParameters, ScheduleDto schedule)
        {
            // Local function to adjust the time to be within the start and end of the day
            DateTime AdjustToDayBounds(DateTime time, DateTime startOfDay, DateTime endOfDay)
            {
                // Clamps a time into [startOfDay, endOfDay], so every night boundary falls inside
                // the schedule's day and a window lying wholly outside it collapses to a
                // zero-length span at one edge.
                if (time < startOfDay)
                    return startOfDay;
                if (time > endOfDay)
                    return endOfDay;
                return time;
            }

            // Builds two night windows around date: the first from the night start on the previous
            // day to the night end on date, the second from the night start on date to the night
            // end on the next day. Only the time of day of the two employee parameters is used.
            // With night 22:00–05:00 and a day running 00:00–23:59:59 on date, the windows are
            // [00:00, 05:00] and [22:00, 23:59:59].
            var nightStartTimePrevDay = new DateTime(date.Year, date.Month, date.Day);
            nightStartTimePrevDay = nightStartTimePrevDay.Add(employeeParameters.ExtraHourNightShift.TimeOfDay);
            nightStartTimePrevDay = nightStartTimePrevDay.AddDays(-1);
            nightStartTimePrevDay = AdjustToDayBounds(nightStartTimePrevDay, schedule.StartOfDay, schedule.EndOfDay);


            var nightEndTimePrevDay = new DateTime(date.Year, date.Month, date.Day);
            nightEndTimePrevDay = nightEndTimePrevDay.Add(employeeParameters.ExtraHourNightShiftEnd.TimeOfDay);
            nightEndTimePrevDay = AdjustToDayBounds(nightEndTimePrevDay, schedule.StartOfDay, schedule.EndOfDay);


            var nightStartTimeNextDay = new DateTime(date.Year, date.Month, date.Day);
            nightStartTimeNextDay = nightStartTimeNextDay.Add(employeeParameters.ExtraHourNightShift.TimeOfDay);
            // When the night start is earlier on the clock than its end (as for 00:00–05:00), the
            // second window's start moves to the next day so it follows the first window; the
            // comparison uses the already clamped first end.
            if (nightStartTimeNextDay < nightEndTimePrevDay)
                nightStartTimeNextDay = nightStartTimeNextDay.AddDays(1);
            nightStartTimeNextDay = AdjustToDayBounds(nightStartTimeNextDay, schedule.StartOfDay, schedule.EndOfDay);

            var nightEndTimeNextDay = new DateTime(date.Year, date.Month, date.Day);
            nightEndTimeNextDay = nightEndTimeNextDay.Add(employeeParameters.ExtraHourNightShiftEnd.TimeOfDay);
            nightEndTimeNextDay = nightEndTimeNextDay.AddDays(1);
            nightEndTimeNextDay = AdjustToDayBounds(nightEndTimeNextDay, schedule.StartOfDay, schedule.EndOfDay);

            // Array layout relied on by IsWithinNightPeriods and CalculateNightHours: [0] and [1]
            // bound the first window, [2] and [3] the second.
            return new DateTime[]
            {
                nightStartTimePrevDay,
                nightEndTimePrevDay,
                nightStartTimeNextDay,
                nightEndTimeNextDay
            };
        }

        /// <summary>
        /// True when the time lies in either window of the four-element array from
        /// CalculateNightWorkPeriods, both ends inclusive.
        /// </summary>
        public bool IsWithinNightPeriods(DateTime dateTimeToCheck, DateTime[] nightPeriods)
        {
            if (dateTimeToCheck >= nightPeriods[0] && dateTimeToCheck <= nightPeriods[1])
            {
                return true;
            }
            if (dateTimeToCheck >= nightPeriods[2] && dateTimeToCheck <= nightPeriods[3])
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sums the night time in the movement list: each entry is paired with the very next
        /// movement if that one is not an entry, and the part of that pair inside each window is
        /// added. Raw Date values are used, not the seconds-adjusted ones. An entry followed by
        /// another entry, or with nothing after it, adds nothing.
        /// </summary>
        public TimeSpan CalculateNightHours(List<MovementDto> todayTimeMovementsList, DateTime[] nightPeriods)
        {
            TimeSpan totalNightHours = TimeSpan.Zero;
            for (int i = 0; i < todayTimeMovementsList.Count; i = i + 1)
            {
                MovementDto movementEntry = todayTimeMovementsList[i];
                var timeEntry = movementEntry.Date;

                if (DomainLogicHelper.IsEntryMovement(movementEntry.MovimentType, false))
                {
                    if (i + 1 < todayTimeMovementsList.Count) {
                        MovementDto movementExit = todayTimeMovementsList[i + 1];
                        var timeExit = movementExit.Date;
                        if (!DomainLogicHelper.IsEntryMovement(movementExit.MovimentType, false))
                        {
                            // Ensure the entry and exit times are within the day's boundaries
                            if (timeEntry <= nightPeriods[1] && timeExit >= nightPeriods[0])
                            {
                                // The pair is clipped to the window; 21:00 to 23:30 against a
                                // 22:00–23:59:59 window adds 1.5 hours.
                                var effectiveEntryTime = timeEntry < nightPeriods[0] ? nightPeriods[0] : timeEntry;
                                var effectiveExitTime = timeExit > nightPeriods[1] ? nightPeriods[1] : timeExit;

                                if (effectiveExitTime > effectiveEntryTime)
                                {
                                    totalNightHours += (effectiveExitTime - effectiveEntryTime);
                                }
                            }

                            // The second window is tested separately, so a pair crossing both adds
                            // its time in each.
                            if (timeEntry <= nightPeriods[3] && timeExit >= nightPeriods[2])
                            {
                                var effectiveEntryTime = timeEntry < nightPeriods[2] ? nightPeriods[2] : timeEntry;
                                var effectiveExitTime = timeExit > nightPeriods[3] ? nightPeriods[3] : timeExit;

                                if (effectiveExitTime > effectiveEntryTime)
                                {
                                    totalNightHours += (effectiveExitTime - effectiveEntryTime);
                                }
                            }
                        }
                    }
                }

            }
            return totalNightHours;
        }

        /// <summary>
        /// Splits extraHours (decimal hours) into a day part and a night part, taking night time
        /// from the stretches that produce extra hours and moving it from the first value to the
        /// second. The two parts always add up to the given extraHours: once a stretch's night time
        /// reaches what is left, all of it becomes night and the method returns early. With a null
        /// or empty movement list all extra hours stay in the day part.
        /// </summary>
        public (decimal remainingExtraHours, decimal nightShiftExtraHours) GetExtraHoursDayAndNight(decimal extraHours, List<MovementDto> todayTimeMovementsList, ScheduleDto schedule, EmployeeParameterSettings employeeParameters)
        {

            if (todayTimeMovementsList == null || todayTimeMovementsList.Count == 0)
            {
                return (extraHours, 0);
            }

            var extraHoursNightShiftCalculated = 0m;

            // The windows come from the schedule's date and are clamped to its day.
            var nightPeriods = CalculateNightWorkPeriods(schedule.Date, employeeParameters, schedule);

            if (schedule.EmployeeHasSchedule)
            {

                #region Fazer verificações nos tempos em horarios antes da entrada e posterior a saida
                //Percorre a lista de movimentos verificando se existe tempo antes do horario normal de expediente ou
                //após o horário normal de expediente contabilizando e declarando dentro das horas extras.
                //Isso será subtraido ao final dos horarios extras que estiver caindo no intervalo de 
                //extraHourNightShift até extraHourNightShiftEnd devendo respeitar cada dia
                for (var i = 0; i < todayTimeMovementsList.Count; i++)
                {
                    MovementDto move = todayTimeMovementsList[i];

                    if (!move.IgnoreMove)
                    {
                        // Seconds-adjusted time of the movement, used for every comparison with
                        // the schedule below.
                        var dtMoveTemp = DomainLogicHelper.GetCorrectMovementDate(_logic.Parameters.ParametersDto.IgnoreSecondsOfMovements, move);

                        if (DomainLogicHelper.IsEntryMovement(move.MovimentType, false))
                        {
                            //verifica se existe tempo antes do horario normal de expediente, deve respeitar a regra de horas extras anterior
                            //caso o schedule esteja utilizando tempo de tolerancia deve contabilizar como se fosse hora extra
                            if (i + 1 < todayTimeMovementsList.Count && (dtMoveTemp < schedule.StartEntryHourDate || (dtMoveTemp < schedule.EntryHourDate && !_logic.Parameters.ParametersDto.ExtraHoursDiscountTolerancePeriod)))
                            {
                                // An entry counts as early when it is before StartEntryHourDate,
                                // or before EntryHourDate when ExtraHoursDiscountTolerancePeriod
                                // is off; it needs a following movement to close the stretch.
                                MovementDto movementExit = todayTimeMovementsList[i + 1];
                                var timeExit = DomainLogicHelper.GetCorrectMovementDate(_logic.Parameters.ParametersDto.IgnoreSecondsOfMovements, movementExit);

                                List<MovementDto> tempTodayTimeMovementsList = new List<MovementDto>();
                                // If the stretch runs past the scheduled entry only the early
                                // part, from the punch to EntryHourDate, is measured; a stretch
                                // that ended before the entry is measured whole, but only when the
                                // next movement is an exit.
                                if (timeExit > schedule.EntryHourDate)
                                {
                                    tempTodayTimeMovementsList.Add(new MovementDto()
                                    {
                                        Date = dtMoveTemp,
                                        MovimentType = AppIdentifiers.idMovimentsTypeEntryWork
                                    });
                                    tempTodayTimeMovementsList.Add(new MovementDto()
                                    {
                                        Date = schedule.EntryHourDate,
                                        MovimentType = AppIdentifiers.idMovimentsTypeExitWork
                                    });
                                }
                                else
                                {
                                    if (DomainLogicHelper.IsExitMovement(movementExit.MovimentType, false))
                                    {
                                        tempTodayTimeMovementsList.Add(new MovementDto()
                                        {
                                            Date = dtMoveTemp,
                                            MovimentType = AppIdentifiers.idMovimentsTypeEntryWork
                                        });
                                        tempTodayTimeMovementsList.Add(new MovementDto()
                                        {
                                            Date = timeExit,
                                            MovimentType = AppIdentifiers.idMovimentsTypeExitWork
                                        });
                                        // The closing exit is consumed here, so the loop does not
                                        // visit it again.
                                        i++;
                                    }
                                }
                                if (tempTodayTimeMovementsList != null && tempTodayTimeMovementsList.Count > 0)
                                {
                                    TimeSpan nightHours = CalculateNightHours(tempTodayTimeMovementsList, nightPeriods);
                                    // Night time is rounded to two decimal hours before it is
                                    // compared with the decimal extra hours.
                                    var addHours = Math.Round(Convert.ToDecimal(nightHours.TotalHours), 2);

                                    // When the stretch's night time covers what remains, all
                                    // remaining extra hours go to night along with what was
                                    // already moved; 0.5 remaining and 0.75 of night give (0, 0.5
                                    // plus the earlier night hours).
                                    if (addHours >= extraHours)
                                    {
                                        return (0, (extraHours + extraHoursNightShiftCalculated));
                                    }
                                    if (addHours > 0)
                                    {
                                        extraHoursNightShiftCalculated += addHours;
                                        extraHours -= addHours;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Any movement not treated as an entry lands here; the first movement
                            // has no earlier one to pair with, so it is skipped.
                            if (i > 0)
                            {
                                // The late-exit test mirrors the early-entry test: past
                                // StopExitHourDate, or past ExitHourDate when the tolerance
                                // discount is off.
                                if (dtMoveTemp > schedule.StopExitHourDate || (dtMoveTemp > schedule.ExitHourDate && !_logic.Parameters.ParametersDto.ExtraHoursDiscountTolerancePeriod))
                                {
                                    MovementDto movementEntry = todayTimeMovementsList[i - 1];
                                    var timeEntry = DomainLogicHelper.GetCorrectMovementDate(_logic.Parameters.ParametersDto.IgnoreSecondsOfMovements, movementEntry);

                                    List<MovementDto> tempTodayTimeMovementsList = new List<MovementDto>();
                                    // If the stretch began before the scheduled exit only the part
                                    // after ExitHourDate is measured; otherwise the whole stretch
                                    // from the preceding movement is measured, and nothing when
                                    // that movement is not an entry.
                                    if (timeEntry < schedule.ExitHourDate)
                                    {
                                        tempTodayTimeMovementsList.Add(new MovementDto()
                                        {
                                            Date = schedule.ExitHourDate,
                                            MovimentType = AppIdentifiers.idMovimentsTypeEntryWork
                                        });
                                        tempTodayTimeMovementsList.Add(new MovementDto()
                                        {
                                            Date = dtMoveTemp,
                                            MovimentType = AppIdentifiers.idMovimentsTypeExitWork
                                        });
                                    }
                                    else
                                    {
                                        if (DomainLogicHelper.IsEntryMovement(movementEntry.MovimentType, false))
                                        {
                                            tempTodayTimeMovementsList.Add(new MovementDto()
                                            {
                                                Date = timeEntry,
                                                MovimentType = AppIdentifiers.idMovimentsTypeEntryWork
                                            });
                                            tempTodayTimeMovementsList.Add(new MovementDto()
                                            {
                                                Date = dtMoveTemp,
                                                MovimentType = AppIdentifiers.idMovimentsTypeExitWork
                                            });
                                        }
                                    }
                                    if (tempTodayTimeMovementsList != null && tempTodayTimeMovementsList.Count > 0)
                                    {
                                        TimeSpan nightHours = CalculateNightHours(tempTodayTimeMovementsList, nightPeriods);
                                        var addHours = Math.Round(Convert.ToDecimal(nightHours.TotalHours), 2);

                                        if (addHours >= extraHours)
                                        {
                                            return (0, (extraHours + extraHoursNightShiftCalculated));
                                        }
                                        if (addHours > 0)
                                        {
                                            extraHoursNightShiftCalculated += addHours;
                                            extraHours -= addHours;
                                        }
                                    }
                                }
                                else
                                {
                                    if (i + 1 < todayTimeMovementsList.Count)
                                    {
                                        // An exit within normal hours with a movement after it is
                                        // checked as a break exit; GetCorrectBreak picks the break
                                        // for this time, and a null result means nothing is
                                        // measured.
                                        var brTemp = GetCorrectBreak(schedule, dtMoveTemp);

                                        if (brTemp != null)
                                        {
                                            MovementDto movementEntry = todayTimeMovementsList[i + 1];
                                            var timeEntry = DomainLogicHelper.GetCorrectMovementDate(_logic.Parameters.ParametersDto.IgnoreSecondsOfMovements, movementEntry);

                                            if (DomainLogicHelper.IsEntryMovement(movementEntry.MovimentType, false))
                                            {
                                                TimeSpan tsBetweenMovedates = timeEntry - dtMoveTemp;

                                                // Returning before TsDuration ran out turns the
                                                // unused break time into a stretch placed right
                                                // after the return: out 12:00, back 12:40 on a
                                                // one-hour break gives 12:40–13:00, whose night part
                                                // is moved.
                                                if (tsBetweenMovedates < brTemp.TsDuration)
                                                {
                                                    List<MovementDto> tempTodayTimeMovementsList = new List<MovementDto>()
                                                    {
                                                        new MovementDto()
                                                        {
                                                            Date = timeEntry,
                                                            MovimentType = AppIdentifiers.idMovimentsTypeEntryWork
                                                        },
                                                        new MovementDto()
                                                        {
                                                            Date = timeEntry.AddMinutes(((brTemp.TsDuration - tsBetweenMovedates).TotalMinutes)),
                                                            MovimentType = AppIdentifiers.idMovimentsTypeExitWork
                                                        }
                                                    };

                                                    TimeSpan nightHours = CalculateNightHours(tempTodayTimeMovementsList, nightPeriods);
                                                    var addHours = Math.Round(Convert.ToDecimal(nightHours.TotalHours), 2);

                                                    if (addHours >= extraHours)
                                                    {
                                                        return (0, extraHours + extraHoursNightShiftCalculated);
                                                    }
                                                    if (addHours > 0)
                                                    {
                                                        extraHoursNightShiftCalculated += addHours;
                                                        extraHours -= addHours;
                                                    }

                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                #endregion

            }
            else
            {
                // Calculate night hours for movements without schedules
                extraHoursNightShiftCalculated = Math.Round(Convert.ToDecimal(CalculateNightHours(todayTimeMovementsList, nightPeriods).TotalHours), 2);
                // Without a schedule all worked night time counts, capped at extraHours: 3.0 night
                // hours against 2.0 extra give (0, 2.0), and 1.0 against 2.0 give (1.0, 1.0).
                if (extraHoursNightShiftCalculated >= extraHours)
                {
                    extraHoursNightShiftCalculated = extraHours;
                    extraHours = 0;
                }
                else
                {
                    extraHours -= extraHoursNightShiftCalculated;
                }
            }

            // Day part first, night part second.
            return (extraHours, extraHoursNightShiftCalculated);
        }
    }
}
