using System;
using System.Collections.Generic;
using System.Linq;
using track.application.Dtos.Aggregates;
using track.application.Helpers;
using track.application.Models;
using track.domain;
using track.domain.Constants;
using track.domain.Entities;

namespace track.application.Logic
{
    public partial class Core
    {
        #region Nova funcionalidade: Calendar escaler ai ---

        /// <summary>
        /// Converte DayOfWeek (C#) para o código do banco
        /// 1=Domingo, 2=Segunda, 3=Terça, 4=Quarta, 5=Quinta, 6=Sexta, 7=Sábado
        /// </summary>
        private int DayOfWeekToCode(DateTime day)
        {
            // All seven enum values are mapped; the default arm is reached only for values outside
            // the enum.
            return day.DayOfWeek switch
            {
                DayOfWeek.Sunday    => 1,  // Domingo = 1
                DayOfWeek.Monday    => 2,  // Segunda = 2
                DayOfWeek.Tuesday   => 3,  // Terça   = 3
                DayOfWeek.Wednesday => 4,  // Quarta  = 4
                DayOfWeek.Thursday  => 5,  // Quinta  = 5
                DayOfWeek.Friday    => 6,  // Sexta   = 6
                DayOfWeek.Saturday  => 7,  // Sábado  = 7
                _ => 7
            };
        }

        /// <summary>
        /// Calcula o streak (sequência) de escala existente ANTES do dia informado.
        /// Olha para trás na baseline existente.
        /// </summary>
        private int GetStreakSoFar(Dictionary<DateTime, ScheduleDto> baseline, DateTime day)
        {
            // Counts only the days before the given day, walking back until a date is missing from
            // the baseline or is a day off. For example, work on the two previous days and off on
            // the third gives 2. Lookups need keys with the same time of day as the given day.
            int streak = 0;
            var check = day.AddDays(-1);
            while (true)
            {
                if (baseline.TryGetValue(check, out var s) && s != null && s.EmployeeHasSchedule)
                {
                    streak++;
                    check = check.AddDays(-1);
                }
                else
                {
                    break;
                }
            }
            return streak;
        }

        /// <summary>
        /// Tenta escolher a melhor escala entre os candidatos para um dia.
        /// Compara os movimentos reais com cada opção e escolhe a que mais combina.
        /// Retorna Guid.Empty se nenhum candidato tiver compatibilidade razoável.
        ///    
        /// Lógica de compatibilidade:
        ///   - Para cada candidato, pega os movimentos dentro da janela
        ///     entry/exit da escala com tolerância
        ///   - Calcula quanto os movimentos "se encaixam" nessa escala
        ///   - A escala com menor pontuação vence
        ///   - Se a melhor pontuação for muito ruim (nenhum bateu), retorna vazio
        /// </summary>
        private Guid ChooseBestScheduleId(List<Guid> candidateIds, DateTime day, Guid idEmployee, List<MovementDto> allMovements)
        {
            // Carregar as escalas candidatas
            var candidates = candidateIds
                .Select(GetSchedule)
                .Where(s => s != null && s.IdSchedules != Guid.Empty)
                .ToList();

            if (candidates.Count == 0)
                return Guid.Empty;

            Guid bestId = Guid.Empty;
            double bestScore = double.MaxValue;

            foreach (var s in candidates)
            {
                // The candidate's window dates must be recalculated for this day before filtering.
                // Otherwise the movement window below would use whatever dates the object last
                // held.
                GetCorrectSchedule(day, s);

                var movs = allMovements
                    .Where(x => x.IdEmployee == idEmployee
                             && x.Date >= s.StartEntryHourDate
                             && x.Date <= s.StopExitHourDate)
                    .OrderBy(x => x.Date)
                    .ToList();

                double score = ScoreScheduleAgainstMovements(s, movs);

                // The comparison is strict, so on equal scores the candidate that appears first in
                // candidateIds wins.
                if (score < bestScore)
                {
                    bestScore = score;
                    bestId    = s.IdSchedules;
                }
            }

            // Se o melhor score for pior que 400 (sem nenhum match razoável), retorna vazio
            // Nesse caso não força nada e deixa o sistema tratar o dia normalmente
            return bestScore < 400 ? bestId : Guid.Empty;
        }

        /// <summary>
        /// Atualiza os campos calculados da escala para um dia específico
        /// (usado para candidatos que ainda não foram processados)
        /// </summary>
        private void GetCorrectSchedule(DateTime day, ScheduleDto s)
        {
            // The day starts at the schedule's change hour, moved back one day when
            // StartPreviousDay is set. For example, day 10 with change hour 05:00 and
            // StartPreviousDay set runs from day 9 05:00 to day 10 04:59:59.
            s.StartOfDay = (day + s.HourToChangeDay.TimeOfDay).AddDays(s.StartPreviousDay ? -1 : 0);
            s.EndOfDay   = s.StartOfDay.Add(new TimeSpan(23, 59, 59));

            s.EntryHourDate       = DomainLogicHelper.CorrectDate(s.EntryHour, s.StartOfDay, s.EndOfDay);
            // StartEntryHour and StopEntryHour are used as durations, opening the window before
            // the entry hour and closing it after. The same applies to the exit window.
            s.StartEntryHourDate  = s.EntryHourDate.Add(-s.StartEntryHour.TimeOfDay);
            s.StopEntryHourDate   = s.EntryHourDate.Add(s.StopEntryHour.TimeOfDay);

            s.ExitHourDate        = DomainLogicHelper.CorrectDate(s.ExitHour, s.StartOfDay, s.EndOfDay);
            s.StartExitHourDate   = s.ExitHourDate.Add(-s.StartExitHour.TimeOfDay);
            s.StopExitHourDate    = s.ExitHourDate.Add(s.StopExitHour.TimeOfDay);
        }

        /// <summary>
        /// Calcula uma pontuação de compatibilidade entre uma escala e os movimentos reais.
        /// Score menor = melhor compatibilidade.
        /// 
        /// Critérios:
        ///   1. Diferença entre o 1º movimento e a hora de entrada da escala (em minutos)
        ///   2. Diferença entre o último movimento e a hora de saída da escala (em minutos)
        ///   3. Qtd de movimentos vs qtd esperada para a escala (par = ok, ímpar = penaliza)
        ///   4. Duração: se o dia tem pelo menos 2 movimentos, penaliza a diferença
        ///      entre a duração da escala e o período coberto pelos movimentos
        /// </summary>
        private double ScoreScheduleAgainstMovements(ScheduleDto s, List<MovementDto> movs)
        {
            // Any single movement is taken only as the entry. The exit stays unmatched unless
            // there are at least two movements.
            DateTime? firstMov = movs.Count > 0  ? movs.First().Date : (DateTime?)null;
            DateTime? lastMov  = movs.Count > 1  ? movs.Last().Date  : (DateTime?)null;

            // Penalidade por diferença de entrada/saída
            double entryDiff = firstMov.HasValue
                ? Math.Abs((s.EntryHourDate - firstMov.Value).TotalMinutes)
                : 180;

            double exitDiff = lastMov.HasValue
                ? Math.Abs((s.ExitHourDate - lastMov.Value).TotalMinutes)
                : 180;

            // Penalidade por duração total do dia
            double scheduleDayLength = (s.ExitHourDate - s.EntryHourDate).TotalMinutes;
            // Overnight schedules can have exit before entry on the clock; adding one day gives
            // the real length. For example, entry 22:00 and exit 06:00 give -960 minutes,
            // corrected to 480.
            if (scheduleDayLength < 0) scheduleDayLength += TimeSpan.FromDays(1).TotalMinutes;

            double movementsDayLength = 0;
            if (movs.Count >= 2)
            {
                var first = movs.First().Date;
                var last  = movs.Last().Date;
                movementsDayLength = (last - first).TotalMinutes;
                if (movementsDayLength < 0) movementsDayLength += TimeSpan.FromDays(1).TotalMinutes;
            }

            // Se a duração da escala difere muito do total de movimentos → penaliza
            double lengthPenalty = movs.Count >= 2
                ? Math.Abs(scheduleDayLength - movementsDayLength) * 0.25
                : 90;

            // Penalidade por qtd de movimentos ímpar (sugere que algum período foi esquecido)
            double parityPenalty = movs.Count % 2 == 0 ? 0 : 120;

            // Penalidade extra por gaps muito longos dentro dos próprios movimentos
            double gapPenalty = 0;
            for (int i = 1; i < movs.Count; i++)
            {
                var gap = (movs[i].Date - movs[i - 1].Date).TotalMinutes;
                // Only the part of a gap beyond 8 hours counts, at 0.05 per minute. For example, a
                // 600-minute gap adds 6.
                if (gap > 480) // gap maior que 8h dentro do mesmo dia → suspeito
                    gapPenalty += (gap - 480) * 0.05;
            }

            // A day with no movements always scores 180 + 180 + 90 = 450, above the 400 cut-off,
            // so it never picks a schedule. With one movement the floor is 180 + 90 + 120 = 390
            // plus the entry difference, so it passes only if that movement is within 10 minutes
            // of the entry hour. Two movements exactly on entry and exit with a matching length
            // score 0.
            return entryDiff + exitDiff + lengthPenalty + parityPenalty + gapPenalty;
        }

        /// <summary>
        /// Constrói o ScheduleDto completo para um dia (equivalente a GetSchedulesList_AI2 para um único dia).
        /// </summary>
        private ScheduleDto BuildScheduleForDay(Guid idEmployee, DateTime day, Guid scheduleId)
        {
            var s = GetSchedule(scheduleId == Guid.Empty ? AppIdentifiers.idSchedules : scheduleId);
            s.IdEmployees = idEmployee;
            s.Date        = day;

            // A day counts as work only when the resolved schedule is not the default one. This
            // includes the case where GetSchedule fell back to the default because the id was not
            // found.
            s.EmployeeHasSchedule = s.IdSchedules != AppIdentifiers.idSchedules;
            s.IsEmpty             = !s.EmployeeHasSchedule;
            s.TsExpectedWorkHours = s.MinWorkHours.TimeOfDay;
            s.TsIsentoBreakTime   = s.IsentoBreakTime.TimeOfDay;
            // The time of day is converted to whole minutes. For example, 01:30 becomes 90.
            s.NotDiscountBreakIfWorkLessThanMinutes =
                s.NotDiscountBreakIfWorkLessThan.Hour * 60 + s.NotDiscountBreakIfWorkLessThan.Minute;

            s.ChangedSchedule = false;
            s.SchoolSchedule  = false;
            s.StartOfDay = (day + s.HourToChangeDay.TimeOfDay)
                           .AddDays(s.StartPreviousDay ? -1 : 0);
            s.EndOfDay = s.StartOfDay.Add(new TimeSpan(23, 59, 59));

            // An exempt schedule has no fixed hours, so every entry and exit window spans the
            // whole day.
            if (s.Isento)
            {
                s.EntryHourDate = s.StartOfDay;
                s.StartEntryHourDate = s.StartOfDay;
                s.StopEntryHourDate  = s.StartOfDay;
                s.ExitHourDate       = s.EndOfDay;
                s.StartExitHourDate  = s.EndOfDay;
                s.StopExitHourDate   = s.EndOfDay;
            }
            else
            {
                s.EntryHourDate      = DomainLogicHelper.CorrectDate(s.EntryHour, s.StartOfDay, s.EndOfDay);
                s.StartEntryHourDate = s.EntryHourDate.Add(-s.StartEntryHour.TimeOfDay);
                s.StopEntryHourDate  = s.EntryHourDate.Add(s.StopEntryHour.TimeOfDay);

                s.ExitHourDate      = DomainLogicHelper.CorrectDate(s.ExitHour, s.StartOfDay, s.EndOfDay);
                s.StartExitHourDate = s.ExitHourDate.Add(-s.StartExitHour.TimeOfDay);
                s.StopExitHourDate  = s.ExitHourDate.Add(s.StopExitHour.TimeOfDay);

                s.FixedStart1Date = DomainLogicHelper.CorrectDate(s.FixedStart1, s.StartOfDay, s.EndOfDay);
                s.FixedStop1Date  = DomainLogicHelper.CorrectDate(s.FixedStop1,  s.StartOfDay, s.EndOfDay);
                s.FixedStart2Date = DomainLogicHelper.CorrectDate(s.FixedStart2, s.StartOfDay, s.EndOfDay);
                s.FixedStop2Date  = DomainLogicHelper.CorrectDate(s.FixedStop2,  s.StartOfDay, s.EndOfDay);
            }

            s.BreaksList = GetScheduleBreaks(s);

            return track.domain.Helpers.Conversions.DeepClone(s);
        }

        /// <summary>
        /// Varre todos os dias do período verificando os blocos de consecutivos
        /// e aplica a escala manual escolhida pelo usuário para corrigir violações.
        /// </summary>
        private void ApplyConsecutiveDaysRules(
            Dictionary<DateTime, track.domain.Entities.ScheduleDto> baseline,
            List<DateTime> days,
            List<track.domain.Entities.AiEmployeeParameterDto> aiParamsAll,
            Guid idEmployee,
            Dictionary<DateTime, track.domain.Entities.AiScheduleDto> aiByDate,
            List<track.domain.Entities.AiEmployeeAllowedScheduleDto> aiAllowedAll)
        {
            // The baseline is changed in place as the loop runs. With ascending days, a day forced
            // here is already visible when later days count back, so a forced day off ends the
            // work run.
            for (int i = 0; i < days.Count; i++)
            {
                var day = days[i];
                if (!baseline.TryGetValue(day, out var s)) continue;

                // Pegar os parâmetros vigentes para este dia
                var param = GetActiveParameters(aiParamsAll, day);
                if (param == null) continue;

                // Explicito existente → respeitar (fixed / segunda regra)
                if (aiByDate.TryGetValue(day, out var existing) && existing.IsManual) continue;

                // ✅ Verificar se este dia é feriado via CalendarDay
                bool isHoliday = VerifyHolidays(day, idEmployee);

                if (isHoliday)
                {
                    // ✅ Se for feriado e o colaborador trabalha → converter para DSR
                    if (s.EmployeeHasSchedule)
                    {
                        var offSchedule = BuildScheduleForDay(idEmployee, day, AppIdentifiers.idSchedules);
                        baseline[day] = offSchedule;
                        SaveConsecutiveDaysChange(aiByDate, day, AppIdentifiers.idSchedules, idEmployee);
                    }
                    // A holiday is never checked for consecutive-day limits, whether it was
                    // converted or was already a day off.
                    continue; // ✅ não continua verificando consecutivos neste dia
                }

                // Verificar violação de dias consecutivos de TRABALHO
                if (s.EmployeeHasSchedule && param.MaxConsecutiveWorkDays > 0)
                {
                    // The count includes the current day. With a maximum of 6, the seventh working
                    // day in a row counts 7 and is turned into a day off.
                    int consecutiveWork = CountConsecutiveWorkDays(baseline, day, true);
                    if (consecutiveWork > param.MaxConsecutiveWorkDays)
                    {
                        // Forçar DSR
                        var offSchedule = BuildScheduleForDay(idEmployee, day, AppIdentifiers.idSchedules);
                        baseline[day] = offSchedule;
                        SaveConsecutiveDaysChange(aiByDate, day, AppIdentifiers.idSchedules, idEmployee);
                    }
                }
                // Verificar violação de dias consecutivos de FOLGA
                else if (!s.EmployeeHasSchedule && param.MaxConsecutiveOffDays > 0)
                {
                    int consecutiveOff = CountConsecutiveWorkDays(baseline, day, false);
                    if (consecutiveOff > param.MaxConsecutiveOffDays)
                    {
                        // Forçar escala de trabalho — preferir último dia de trabalho, senão primeiro permitido
                        var lastWork = FindLastWorkSchedule(baseline, day, aiAllowedAll);
                        var workSchedule = BuildScheduleForDay(idEmployee, day, lastWork);
                        baseline[day] = workSchedule;
                        SaveConsecutiveDaysChange(aiByDate, day, lastWork, idEmployee);
                    }
                }
            }
        }

        private void SaveConsecutiveDaysChange(
            Dictionary<DateTime, track.domain.Entities.AiScheduleDto> aiByDate,
            DateTime day, Guid newScheduleId, Guid idEmployee)
        {
            if (aiByDate.TryGetValue(day, out var ai))
            {
                // Manual rows are never overwritten, and a row that already holds the same
                // schedule is not written again.
                if (!ai.IsManual && ai.IdSchedule != newScheduleId)
                {
                    ai.IdSchedule = newScheduleId;
                    ai.UpdatedAt  = DateTime.Now;
                    _logic.CrudService.Update(ai);
                }
            }
            else
            {
                // não existe registro: criar
                var row = new track.domain.Entities.AiScheduleDto
                {
                    IdEmployee = idEmployee,
                    Date       = day,
                    IdSchedule = newScheduleId,
                    IsManual   = false,
                    CreatedAt  = DateTime.Now
                };
                _logic.CrudService.Add(row);
                // The new row is also put into aiByDate, so a second change on the same day
                // updates this row instead of adding another.
                aiByDate[day] = row;
            }
        }

        private int CountConsecutiveWorkDays(
            Dictionary<DateTime, track.domain.Entities.ScheduleDto> baseline,
            DateTime fromDay, bool countWorkDays)
        {
            int count = 0;
            var check = fromDay;
            while (true)
            {
                // Counting stops at the first date missing from the baseline, so a gap in the keys
                // ends the run.
                if (!baseline.TryGetValue(check, out var s)) break;
                bool isWork = s.EmployeeHasSchedule;
                if (countWorkDays && !isWork) break;
                if (!countWorkDays && isWork) break;
                count++;
                check = check.AddDays(-1);
            }
            return count;
        }

        private Guid FindLastWorkSchedule(
            Dictionary<DateTime, track.domain.Entities.ScheduleDto> baseline,
            DateTime fromDay,
            List<track.domain.Entities.AiEmployeeAllowedScheduleDto> aiAllowedAll)
        {
            // Procura o dia de trabalho mais próximo antes de fromDay
            var check = fromDay.AddDays(-1);
            // The baseline cannot be empty here, because the caller has already found the day in
            // it. The walk stops at the earliest key, stepping over dates with no entry.
            while (check >= baseline.Keys.Min())
            {
                if (baseline.TryGetValue(check, out var s) && s.EmployeeHasSchedule)
                    return s.IdSchedules;
                check = check.AddDays(-1);
            }
            // Fallback: primeira escala permitida na tabela
            if (aiAllowedAll != null && aiAllowedAll.Count > 0)
                return aiAllowedAll.First().IdSchedule;
            // Guid.Empty is returned only when there is no earlier work day and no allowed
            // schedule rows.
            return Guid.Empty;
        }

        /// <summary>
        /// Após gerar a escala AI final, verifica se algum dia ainda gera sobreposição
        /// e aplica as regras de sobreposição como segunda passagem.
        /// </summary>
        private void ApplyOverlapRulesToAiSchedules(
            Dictionary<DateTime, track.domain.Entities.ScheduleDto> baseline,
            List<DateTime> days)
        {
            ScheduleDto prev = null;
            for (int i = 0; i < days.Count; i++)
            {
                var day = days[i];
                if (!baseline.TryGetValue(day, out var cur)) continue;

                // Sobreposição com dia anterior
                if (prev != null && cur.StartOfDay < prev.EndOfDay)
                {
                    // A working day that follows a day off keeps its own start even when it
                    // overlaps. In every other overlap the current day starts one second after the
                    // previous one ends.
                    if (prev.EmployeeHasSchedule || !cur.EmployeeHasSchedule)
                        cur.StartOfDay = prev.EndOfDay.AddSeconds(1);
                }

                // Se ficou com intervalo inválido (End < Start) → corrigir
                if (cur.EndOfDay < cur.StartOfDay)
                    cur.EndOfDay = cur.StartOfDay;

                // Dia de folga no meio de dois dias de escala → end = início do próximo - 1s
                if (!cur.EmployeeHasSchedule && i < days.Count - 1)
                {
                    var next = days[i + 1];
                    if (baseline.TryGetValue(next, out var nextS) && nextS.EmployeeHasSchedule)
                    {
                        // A day off before a working day ends one second before the next day's
                        // computed start. For example, a next day of 11 with change hour 06:00
                        // ends the day off at 11 05:59:59.
                        cur.EndOfDay = (next + nextS.HourToChangeDay.TimeOfDay)
                                       .AddDays(nextS.StartPreviousDay ? -1 : 0)
                                       .AddSeconds(-1);

                        // Se prev não tem escala e o dia de folga ficou com 24h ou mais → start = end - 23:59:59
                        if (prev == null || !prev.EmployeeHasSchedule)
                        {
                            // When the day off is not preceded by a working day, it is limited to
                            // 23:59:59 counted back from its new end.
                            if ((cur.EndOfDay - cur.StartOfDay).TotalHours >= 24)
                                cur.StartOfDay = cur.EndOfDay.Add(-new TimeSpan(23, 59, 59));
                        }
                    }
                }

                // prev holds the adjusted object, so each correction carries into the next day's
                // overlap check.
                prev = cur;
            }
        }

        public List<EmployeesWorkResumeInformation> BuildEmployeesDataToWorkResume(List<Guid> idEmployeesList, DateTime startDate, DateTime endDate, Boolean recalcMovements)
        {
            var totalList = new List<EmployeesWorkResumeInformation>();

            try
            {
                // Data is loaded from ten days before startDate to the end of the day after
                // endDate. The requested startDate and endDate are passed on separately to
                // GetSchedulesDictionary.
                var startDateWide = startDate.Date.AddDays(-10);
                var endDateWide = AppConstants.GetEndDay(endDate.AddDays(1));

                // --- Novo sistema de escalas: colaboradores com perfil ---
                var employeesSchedulesWithProfileList = _logic.ProfileRepository.GetEmployeeProfileSchedulesListDto(idEmployeesList, startDateWide, endDateWide);

                // --- Antigo sistema de escalas: colaboradores dinâmicos e provisórios ---
                var changesList = _logic.CrudService.GetByFilters<ScheduleChangeDto>(new []
                {
                    CrudFilter.In(nameof(ScheduleChangeDto.IdEmployee), idEmployeesList),
                    CrudFilter.Between(nameof(ScheduleChangeDto.Date), startDateWide, endDateWide),
                    CrudFilter.Equal(nameof(ScheduleChangeDto.Status), (int)SchedulesChangeStatusEnum.Approved)
                },
                new []
                {
                    CrudOrderBy.Ascending(nameof(ScheduleChangeDto.IdEmployee)),
                    CrudOrderBy.Ascending(nameof(ScheduleChangeDto.Date))
                });

                var changesRequestList = _logic.ScheduleChangeRepository.GetScheduleChangeRequestListDto(idEmployeesList, startDateWide, endDateWide);
                var scaleList = _logic.CrudService.GetByFilters<ScaleDto>(new []
                    {
                        CrudFilter.In(nameof(ScaleDto.IdEmployees), idEmployeesList),
                        CrudFilter.Between(nameof(ScaleDto.Date), startDateWide, endDateWide)
                    },
                    new []
                    {
                        CrudOrderBy.Ascending(nameof(ScaleDto.IdEmployees)),
                        CrudOrderBy.Ascending(nameof(ScaleDto.Date))
                    });

                var employeesList = _logic.CrudService.GetByFilter<EmployeeDto>(CrudFilter.In("idEmployees", idEmployeesList), new []
                {
                    CrudOrderBy.Ascending(nameof(EmployeeDto.Number))
                });

                // --- Ausências e Férias ---
                var absencesList = _logic.AbsenceRepository.GetAbsencesWithReasonListDto(idEmployeesList, startDateWide, endDateWide, null, 0, _logic.Parameters.ParametersDto.AbsenceInNotApprove ? 1 : 0);

                var vacationsList = _logic.VacationRepository.GetVacationListDto(idEmployeesList, startDateWide, endDateWide, 1);

                // --- Movimentos ---
                var movementsList = _logic.MovementRepository.GetList(idEmployeesList, startDateWide, endDateWide);

                // --- WorkResumes existentes ---
                var workResumes = _logic.CrudService.GetByFilters<WorkResumeDto>(new []
                    {
                        CrudFilter.In(nameof(WorkResumeDto.IdEmployee), idEmployeesList),
                        CrudFilter.Between(nameof(WorkResumeDto.Date), startDateWide, endDateWide)
                    },
                    new []
                    {
                        CrudOrderBy.Ascending(nameof(WorkResumeDto.IdEmployee)),
                        CrudOrderBy.Ascending(nameof(WorkResumeDto.Date))
                    });

                // --- EmployeeContingent ---
                var employeesContingentList = _logic.EmployeeRepository.GetEmployeeContingentListDto(idEmployeesList);

                // ✅ NOVO: Carregar dados do AI UMA vez aqui (fora do loop)
                var aiEmployeeAllowedScheduleAll = _logic.CrudService.GetByFilter<track.domain.Entities.AiEmployeeAllowedScheduleDto>(
                    CrudFilter.In(nameof(track.domain.Entities.AiEmployeeAllowedScheduleDto.IdEmployee), idEmployeesList),
                    new[] { CrudOrderBy.Ascending("StartDate") });

                // The AI tables are read once for all employees in the list, and the full lists
                // are handed to each employee's call.
                var aiParamsAll = _logic.CrudService.GetByFilter<track.domain.Entities.AiEmployeeParameterDto>(
                    CrudFilter.In(nameof(track.domain.Entities.AiEmployeeParameterDto.IdEmployee), idEmployeesList),
                    new[] { CrudOrderBy.Ascending("StartDate") });

                var aiSchedules = _logic.CrudService.GetByFilter<track.domain.Entities.AiScheduleDto>(
                    CrudFilter.In(nameof(track.domain.Entities.AiScheduleDto.IdEmployee), idEmployeesList),
                    new[]
                    {
                        CrudOrderBy.Ascending(nameof(track.domain.Entities.AiScheduleDto.IdEmployee)),
                        CrudOrderBy.Ascending(nameof(track.domain.Entities.AiScheduleDto.Date))
                    });

                // Para cada colaborador, montar o EmployeesWorkResumeInformation
                foreach (var employee in employeesList)
                {
                    // --- Ausências e Férias do colaborador ---
                    var absencesWithReasonList = absencesList.Where(x => x.Absence.IdEmployees == employee.IdEmployees).ToList();
                    var vacationsBasicList = vacationsList.Where(x => x.IdEmployees == employee.IdEmployees).ToList();

                    // --- Parâmetros ---
                    var employeeParameters = GetEmployeeParametersDto(employee);

                    // ✅ NOVO: Passar os dados AI já carregados
                    var schedulesDictionary = GetSchedulesDictionary(
                        employee.IdEmployees, startDateWide, endDateWide,
                        recalcMovements,
                        employeesSchedulesWithProfileList, employeeParameters,
                        movementsList, changesList,
                        scaleList, absencesWithReasonList, vacationsBasicList,
                        changesRequestList,
                        aiEmployeeAllowedScheduleAll,
                        aiParamsAll,
                        aiSchedules,
                        true,
                        startDate,
                        endDate
                    );

                    // Adicionar ao resultado
                    var existing = totalList.FirstOrDefault(x => x.Employee.IdEmployees == employee.IdEmployees);
                    // If an employee appears twice, only the schedules dictionary is replaced. The
                    // other lists stay as they were first built.
                    if (existing != null)
                    {
                        existing.SchedulesDictionary = schedulesDictionary;
                    }
                    else
                    {
                        totalList.Add(new EmployeesWorkResumeInformation
                        {
                            Employee = employee,
                            SchedulesDictionary = schedulesDictionary,
                            EmployeeParameters = employeeParameters,
                            AbsencesList = absencesWithReasonList,
                            VacationsList = vacationsBasicList,
                            MovementsList = movementsList.Where(x => x.IdEmployee == employee.IdEmployees).ToList(),
                            WorkResumesList = workResumes.Where(x => x.IdEmployee == employee.IdEmployees).ToList(),
                            EmployeeContingentList = employeesContingentList.Where(x => x.IdEmployees == employee.IdEmployees).ToList()
                        });
                    }
                }

                // Recarregar os movimentos
                if (recalcMovements)
                {
                    // Movements are read again only after every employee's schedules are built,
                    // and each employee's list is replaced with the new read.
                    movementsList = _logic.MovementRepository.GetList(idEmployeesList, startDateWide, endDateWide);

                    foreach (var employeesWorkResumeInformation in totalList)
                    {
                        employeesWorkResumeInformation.MovementsList = movementsList
                            .Where(x => x.IdEmployee == employeesWorkResumeInformation.Employee.IdEmployees)
                            .ToList();
                    }
                }
            }
            catch (Exception ex)
            {
                // On any exception the error is logged and the employees built so far are
                // returned, so a failure can look like a shorter result.
                track.infrastructure.logging.AppLog.Log.Error("", ex);
            }

            return totalList;
        }

        /// <summary>
        /// Obtém os dados de uma escala
        /// </summary>
        private ScheduleDto GetSchedule(Guid scheduleId)
        {
            ScheduleDto schedule;

            if (scheduleId != Guid.Empty)
                schedule = _logic.AuxiliarTables.Schedules.FirstOrDefault(x => x.IdSchedules == scheduleId);
            else
                schedule = _logic.AuxiliarTables.Schedules.FirstOrDefault(x => x.IdSchedules == AppIdentifiers.idSchedules);

            // An id that is not in the table falls back to the default schedule, the same as
            // Guid.Empty.
            if (schedule == null)
                schedule = _logic.AuxiliarTables.Schedules.FirstOrDefault(x => x.IdSchedules == AppIdentifiers.idSchedules);

            return track.domain.Helpers.Conversions.DeepClone(schedule);
        }
        #endregion
    }
}
