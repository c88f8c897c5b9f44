/*
 * Builds three task-time reports from clock movements that carry work codes, and each returns a
 * view model with rows plus a summary list. GetTaskManagementReport works per task: it gathers the
 * codes of the selected tasks and their direct subtasks, then loads the matching movements and the
 * employees' work resumes. It then walks each day and each employee's resume intervals, pairing
 * sorted movement times as start and stop to get rounded net time per employee, day and task.
 * GetEmployeeTaskManagementReport works per employee over work-resume intervals, and
 * GetEmployeeTaskManagementWithoutScheduleReport works over calendar days, using movement types in
 * a small state machine and possibly borrowing a closing stop from the next day; both give one row
 * per work code with up to five entry/exit pairs. All three read data and parameters through
 * pLogic, round with TimeRoundingHelper.RoundTaskTime and add a summary only when its total is
 * above zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using track.application.Dtos.Aggregates;
using track.application.Helpers;
using track.application.Interfaces;
using track.application.Models;
using track.application.ReportViewModel;
using track.domain;
using track.domain.Constants;
using track.domain.Entities;
using track.domain.Helpers;

namespace track.application.Reporting
{
    public class TaskManagementReport : ReportBase
    {
        /// <summary>
        /// Hands the logic context to ReportBase; the report methods below read pLogic for movement
        /// queries, CRUD queries, parameters and employee tables.
        /// </summary>
        public TaskManagementReport(ILogicContext? logic) : base(logic)
        {
        }



        /// <summary>
        /// Gera relatorio que mostra as horas de cada tarefa.
        /// </summary>
        /// <param name="idTaskManagementList">Lista de ids das tarefas</param>
        /// <param name="startDate">Data do inicio do relatorio</param>
        /// <param name="endDate">Data do fim do relatorio</param>
        /// <param name="includeEmployeeDetails">Indica se deve incluir detalhes por funcionario (relatorio detalhado)</param>
        /// <returns>ViewMoldel contendo o relatorio</returns>
        public TaskManagementReportViewModel GetTaskManagementReport(List<Guid> idTaskManagementList,
                                                                     DateTime startDate,
                                                                     DateTime endDate,
                                                                     bool includeEmployeeDetails = false)
        {
            // Truncates the start to midnight and passes the end through AppConstants.GetEndDay,
            // so the day loop below, which compares dates only, covers every calendar day from
            // startDate to endDate inclusive; for example, 3 to 5 March gives three iterations.
            startDate = startDate.Date;
            endDate = AppConstants.GetEndDay(endDate);

            // Returned unchanged when no ids are given, so callers get non-null TaskManagement and
            // Rows lists.
            TaskManagementReportViewModel result = new()
            {
                TaskManagement = new List<TaskManagementReportTaskViewModel>(),
                Rows = new List<TaskManagementReportRowsViewModel>()
            };

            // valida se foram informadas tarefas
            if (idTaskManagementList == null || idTaskManagementList.Count == 0) return result;

            // carrega as tarefas selecionadas e suas subtarefas
            var arr = pLogic.CrudService.GetByFilter<TaskManagementDto>(
                CrudFilter.In("IdTaskManagement", idTaskManagementList),
                CrudOrderBy.Ascending("Name"));
            // Loads only direct children, whose IdParent is one of the selected ids; a subtask's
            // own children are not loaded, so their codes never count toward the selected task.
            var subTasksVector = pLogic.CrudService.GetByFilter<TaskManagementDto>(
                CrudFilter.In("IdParent", idTaskManagementList),
                CrudOrderBy.Ascending("Name"));

            // lista de codigos de trabalho a serem considerados no relatorio
            // sao os codigos de tarefas selecionadas e das suas subtarefas
            var workCodes = arr.Select(x => x.Code)
                               .Concat(subTasksVector.Select(x => x.Code))
                               .Where(x => !string.IsNullOrWhiteSpace(x))
                               .Select(x => x.Trim())
                               .Distinct(StringComparer.OrdinalIgnoreCase)
                               .ToList();

            // No selected task or subtask has a usable code, so no movement could match; an empty
            // model like result is returned without querying movements.
            if (workCodes.Count == 0)
            {
                return new TaskManagementReportViewModel
                {
                    TaskManagement = new List<TaskManagementReportTaskViewModel>(),
                    Rows = new List<TaskManagementReportRowsViewModel>()
                };
            }

            // carrega todas as marcacoes do periodo
            var movementsVector = pLogic.MovementRepository.GetListByWorkCodes(workCodes, startDate: startDate, endDate: endDate);

            // identifica os funcionarios relacionados as marcacoes
            var employeeIds  = movementsVector.Select(x => x.IdEmployee).Distinct().ToList();

            // carrega os workresumes dos funcionarios do periodo para conhecer seus intervalos de trabalho
            var workResumes = pLogic.CrudService.GetByFilters<WorkResumeDto>(new[] { CrudFilter.In("IdEmployee", employeeIds),
                                                                             CrudFilter.Between("Date", startDate, endDate) },
                                                                             CrudOrderBy.Ascending("IdEmployee"), CrudOrderBy.Ascending("Date"));

            // Tasks are processed in the Name order of the query, which becomes the order of
            // headers and rows in the result.
            foreach (var task in arr)
            {
                // Codes of this task's own subtasks only, trimmed and with blanks removed; the
                // subtask query above holds the children of every selected task.
                var subTasksCodes = subTasksVector
                                        .Where(c => c.IdParent == task.IdTaskManagement)
                                        .Select(c => c.Code)
                                        .Where(x => !string.IsNullOrWhiteSpace(x))
                                        .Select(x => x.Trim());

                // Case-insensitive set of the task's code plus its subtask codes, so a movement
                // coded "ab1" matches a task coded "AB1".
                var codesForTask = new HashSet<string>(
                    new[] { task.Code }.Concat(subTasksCodes).Where(x => !string.IsNullOrWhiteSpace(x)),
                    StringComparer.OrdinalIgnoreCase);

                // A task with no work-code movement anywhere in the period is skipped before the
                // per-day loop, so it produces neither rows nor a header.
                var taskMovementsCheck = movementsVector.Where(m => codesForTask.Contains(m.WorkCode) && DomainLogicHelper.IsWorkCodeMovement(m.WorkCode)).ToList();

                if (taskMovementsCheck.Count == 0) continue;

                // taskTotal sums the day totals, and hasAnyData becomes true once any employee
                // gives positive time for this task; both guard the header at the end.
                TimeSpan taskTotal = TimeSpan.Zero;
                bool hasAnyData = false;

                var currentDate = startDate.Date;
                // Steps whole days; endDate.Date drops any time part of the normalized end.
                while(currentDate <= endDate.Date)
                {
                    // employees working this day
                    var employeesOnDay =  workResumes.Where(w => w.Date.Date == currentDate.Date)
                                                     .Select(w => w.IdEmployee)
                                                     .Distinct()
                                                     .ToList();

                    // Days on which nobody has a work resume are skipped, so movements on those
                    // days are never counted, even if they carry this task's codes.
                    if (employeesOnDay.Count == 0)
                    {
                        currentDate = currentDate.AddDays(1);
                        continue;
                    }

                    // dayTotal collects the rounded per-employee time for this task on this day;
                    // dayRows holds the optional per-employee rows until the day total is known.
                    TimeSpan dayTotal = TimeSpan.Zero;
                    var dayRows = new List<TaskManagementReportRowsViewModel>();

                    // calculate for each employee
                    foreach (var employeeId in employeesOnDay)
                    {
                        // All of this employee's work resumes on this day, ordered by StartOfDay;
                        // each resume contributes the movements that fall within its own window.
                        var employeeWorkResumes = workResumes.Where(w => w.IdEmployee == employeeId && w.Date.Date == currentDate.Date).OrderBy(w => w.StartOfDay).ToList();

                        if (employeeWorkResumes.Count == 0) continue;

                        // Net task time for this employee across all of the day's resumes, before
                        // rounding.
                        TimeSpan employeeNetTime = TimeSpan.Zero;

                        // process each workresume for this employee
                        foreach (var workResume in employeeWorkResumes)
                        {
                            // Both bounds are inclusive in the movement filter below.
                            var intervalStart = workResume.StartOfDay;
                            var intervalEnd = workResume.EndOfDay;

                            // get movements for this employee In this task    
                            var movements = movementsVector.Where(m =>
                                    m.IdEmployee == employeeId &&
                                    codesForTask.Contains(m.WorkCode) &&
                                    DomainLogicHelper.IsWorkCodeMovement(m.WorkCode) &&
                                    m.Date >= intervalStart &&
                                    m.Date <= intervalEnd)
                                .Select(m => m.Date.GetDateTime(pLogic.Parameters.ParametersDto.IgnoreSecondsOfMovements))
                                .OrderBy(d => d)
                                .ToList();

                            if (movements.Count == 0) continue;

                            // Sorted times are read as alternating start and stop: even positions
                            // open a span and odd positions close it. For example, 08:00, 10:00,
                            // 11:00 and 12:30 add 2h plus 1h30, giving 3h30; with an odd count,
                            // the last start has no stop and adds nothing.
                            var working = false;  // considera que não estava trabalhando
                            for (int i = 0; i < movements.Count; i++)
                            {
                                if (working)
                                {
                                    // When working is true, i is at least 1, so movements[i - 1]
                                    // is the start of the span that this time closes.
                                    employeeNetTime = employeeNetTime.Add(movements[i] - movements[i - 1]);
                                }
                                working = !working;
                            }
                        }

                        // Employees with no positive time for this task contribute nothing: no
                        // rounding, no detail row and no change to hasAnyData.
                        if (employeeNetTime.TotalMinutes > 0)
                        {
                            // Rounding is applied per employee per day, so the day total is a sum
                            // of already rounded values, and the task total is a sum of those day
                            // totals.
                            employeeNetTime = TimeRoundingHelper.RoundTaskTime(pLogic, employeeNetTime);
                            dayTotal = dayTotal.Add(employeeNetTime);
                            hasAnyData = true;

                            // if detailed report, we save the employee row details to build rows later
                            // but the aggregator daily row must be added first
                            if (includeEmployeeDetails)
                            {
                                // Looks up the employee in the auxiliary tables; if the employee
                                // is absent, the detail row gets an empty Code and Name instead of
                                // failing.
                                var employee = pLogic.AuxiliarTables.Employees.FirstOrDefault(e => e.IdEmployees == employeeId);
                                // Detail rows reuse the row model, with the employee number as
                                // Code and the employee name as Name; EfectiveMinutes is the whole
                                // span in minutes, for example "90" for 1h30 and "05" for 5
                                // minutes.
                                dayRows.Add(new TaskManagementReportRowsViewModel()
                                {
                                    IdTaskManagement = task.IdTaskManagement,
                                    Code = employee?.Number.ToString() ?? string.Empty,
                                    Name = employee?.Name ?? string.Empty,
                                    Date = currentDate,
                                    EfectiveHours = employeeNetTime.TimeSpanToHourFormat(),
                                    EfectiveMinutes = employeeNetTime.TotalMinutes.ToString("00"),
                                    ExtraInfo = string.Empty
                                });
                            }
                        }
                    }

                    // Only days with positive time produce rows; the aggregate row carries the
                    // task's own code and name.
                    if (dayTotal.TotalMinutes > 0)
                    {
                        result.Rows.Add(new TaskManagementReportRowsViewModel()
                        {
                            IdTaskManagement = task.IdTaskManagement,
                            Code = task.Code,
                            Name = task.Name,
                            Date = currentDate,
                            EfectiveHours = dayTotal.TimeSpanToHourFormat(),
                            EfectiveMinutes = dayTotal.TotalMinutes.ToString("00"),
                            ExtraInfo = string.Empty
                        });

                        // Detail rows are appended right after their day's aggregate row, so for
                        // each task Rows reads: day total, that day's employees, next day total,
                        // and so on.
                        if (includeEmployeeDetails && dayRows.Count > 0)
                        {
                            foreach (var r in dayRows)
                            {
                                result.Rows.Add(r);
                            }
                        }

                        // add to task total
                        taskTotal = taskTotal.Add(dayTotal);
                    }

                    // Reached on every day that has resumes; days without any resume advance in
                    // the early branch above.
                    currentDate = currentDate.AddDays(1);
                }

                // only add task header if there is time in period
                if (!hasAnyData || !(taskTotal.TotalMinutes > 0)) continue;
                {
                    // The header carries the task total as a TimeSpan, while rows carry formatted
                    // strings; the continue above leaves tasks with no positive total without a
                    // header.
                    result.TaskManagement.Add(new TaskManagementReportTaskViewModel
                    {
                        IdTaskManagement = task.IdTaskManagement,
                        Name = task.Name,
                        TotalEfectiveHours = taskTotal
                    });
                }
            }

            // Rows of all tasks share one flat list; each row is linked to its header through
            // IdTaskManagement.
            return result;
        }

        /// <summary>
        /// Gera relatorio de marcacoes por tarefa e funcionario.
        /// 
        /// Estrutura do ViewModel de saida:
        /// - Rows: uma linha por funcionario por tarefa
        /// - MovEntry1 .. EntryN: horarios de entrada (formato HH*) na ordem que aparecem no intervalo
        /// - MovExit1 .. ExitN : horarios de saida (formato HH*) na ordem que aparecem no intervalo
        /// - TotalEfectiveHours: soma das horas efetivas no intervalo (ex: "8.00")
        /// - ExtraInfo: informação extra (nome/etiqueta da tarefa)
        /// - TaskManagement: sumario por funcionario na tarefa (opcional, usado para exibir total por funcionario + um subreport com as horas e as marcacoes)
        /// </summary>
        /// <param name="idEmployeeList">Lista de IDs dos funcionarios (campo IdEmployee em Employee table)</param>
        /// <param name="startDate">Data inicial do relatorio</param>
        /// <param name="endDate">Data final do relatorio</param>
        /// <returns>EmployeeTaskManagementReportViewModel contendo o relatorio</returns>
        public EmployeeTaskManagementReportViewModel GetEmployeeTaskManagementReport(List<Guid> idEmployeeList, DateTime startDate, DateTime endDate)
        {
            // Same date normalization as the task report; work resumes are filtered between these
            // bounds, and each resume then defines its own interval.
            startDate = startDate.Date;
            endDate = AppConstants.GetEndDay(endDate);

            var result = new EmployeeTaskManagementReportViewModel
            {
                TaskManagement = new List<EmployeeTaskManagementReportTaskViewModel>(),
                Rows = new List<EmployeeTaskManagementReportRowsViewModel>()
            };

            // A null or empty employee list gives the empty model without running any query.
            if (idEmployeeList == null || idEmployeeList.Count == 0) return result;

            // carrega todos os movimentos dos funcionários selecionados dentro do intervalo
            var movements = pLogic.MovementRepository.GetList(idEmployeeList, startDate, endDate);

            // carrega workResumes dos funcionários para conhecer os intervalos de cada registro de trabalho
            var workResumes = pLogic.CrudService.GetByFilters<WorkResumeDto>(
                    CrudFilter.In("IdEmployee", idEmployeeList),
                    CrudFilter.Between("Date", startDate, endDate))
                .OrderBy(w => w.IdEmployee)
                .ThenBy(w => w.Date)
                .ToList();

            // pre-carfga todos os codigos de tarefa utilizados no periodo (codigos presentes nos movimentos)
            var usedWorkCodes = movements.Where(x => !string.IsNullOrWhiteSpace(x.WorkCode))
                                         .Where(x => DomainLogicHelper.IsWorkCodeMovement(x.WorkCode))
                                         .Select(x => x.WorkCode.Trim())
                                         .Distinct(StringComparer.OrdinalIgnoreCase)
                                         .ToList();

            // Task names are loaded once for every work code seen in the period, so the per-group
            // lookup below needs no further query; a code with no matching task gets an empty
            // ExtraInfo.
            var taskList = pLogic.CrudService.GetByFilter<TaskManagementDto>(CrudFilter.In("Code", usedWorkCodes), CrudOrderBy.Ascending("Name"));

            // Employees are processed in the caller's order, so rows come grouped by employee in
            // that order; ids absent from EmployeeDetails.EmployeeList get no rows and no summary.
            foreach (var idEmployee in idEmployeeList)
            {
                var employeeAggregate = pLogic.EmployeeDetails.EmployeeList.FirstOrDefault(x => x.IdEmployees == idEmployee);
                if (employeeAggregate == null) continue;

                // Sum of rounded net time over all of this employee's intervals and codes.
                var employeeTotal = TimeSpan.Zero;

                // process each workresume for this employee in chronological order (by date)
                foreach (var workResume in workResumes.Where(x => x.IdEmployee == idEmployee).OrderBy(w => w.Date))
                {
                    // Each work resume supplies an inclusive StartOfDay to EndOfDay window;
                    // movements outside every window are not reported.
                    var intervalStart = workResume.StartOfDay;
                    var intervalEnd = workResume.EndOfDay;
                    // The row date is the resume's Date, whatever day the window's movements fall
                    // on.
                    var date = workResume.Date;

                    // get movements for this employee and this interval
                    var movementsInPeriod = movements.Where(x =>
                                                         x.IdEmployee == idEmployee &&
                                                         DomainLogicHelper.IsWorkCodeMovement(x.WorkCode) &&
                                                         x.Date >= intervalStart &&
                                                         x.Date <= intervalEnd)
                                                     .OrderBy(x => x.Date)
                                                     .ToList();

                    // Resumes without work-code movements in their window add no row.
                    if (movementsInPeriod.Count == 0) continue;

                    // group by workcode present in movements
                    foreach (var g in movementsInPeriod.GroupBy(x => x.WorkCode))
                    {
                        // GroupBy uses the default case-sensitive string comparison, so codes that
                        // differ only in case form separate rows; the name lookup below ignores
                        // case.
                        var workCode = g.Key;

                        // find task description for this code
                        var taskDescription = taskList.FirstOrDefault(t => string.Equals(t.Code, workCode, StringComparison.OrdinalIgnoreCase))?.Name ?? string.Empty;

                        // get list of importasnts times for this work code on this employee
                        var times = g.Select(m => m.Date.GetDateTime(pLogic.Parameters.ParametersDto.IgnoreSecondsOfMovements)).OrderBy(x => x).ToList();
                        
                        if (times.Count == 0) continue;

                        // working alternates start and stop as in the task report, and net sums
                        // the closed spans; movIndex counts closed pairs and picks the display
                        // slot.
                        var working = false;
                        TimeSpan net = TimeSpan.Zero;
                        // Five slots match the MovEntry1..5 and MovExit1..5 columns; slots left
                        // unfilled stay null and become empty strings in the row.
                        var entries = new string[5];
                        var exits = new string[5];
                        int movIndex = 0;

                        // marcacoes alternadas: entrada, saida, entrada, saida... (apenas os 5 primeiros pares sao exibidos)
                        for (int i = 0; i < times.Count; i++)
                        {
                            if (working)
                            {
                                // Time after the fifth pair is still added to net, even though it
                                // gets no column. For example, 08:00, 12:00, 13:00 and 17:00 fill
                                // entries[0]=08:00, exits[0]=12:00, entries[1]=13:00 and
                                // exits[1]=17:00, giving 8h.
                                net = net.Add(times[i] - times[i - 1]);
                                if (movIndex < 5)
                                {
                                    exits[movIndex] = times[i].DateTimeToStringOnlyHourAbbreviated();
                                }
                                // movIndex keeps growing past five when there are more pairs; the
                                // slot checks then leave the arrays untouched.
                                movIndex++;
                            }
                            else if (movIndex < 5)
                            {
                                // A start takes the slot of the pair it opens; a trailing start
                                // with no stop is shown but adds no time.
                                entries[movIndex] = times[i].DateTimeToStringOnlyHourAbbreviated();
                            }
                            working = !working;
                        }

                        // Rounded per row, so the employee total is the sum of rounded row values.
                        net = TimeRoundingHelper.RoundTaskTime(pLogic, net);

                        // add row to report (une marcações em linha. Marcações continuam até a 5a)
                        result.Rows.Add(new EmployeeTaskManagementReportRowsViewModel
                        {
                            IdEmployee = idEmployee,
                            Date = date,
                            WeekDayName = BusinessCalendarHelper.GetWeekDayName(date),
                            MovEntry1 = entries[0] ?? string.Empty,
                            MovExit1 = exits[0] ?? string.Empty,
                            MovEntry2 = entries[1] ?? string.Empty,
                            MovExit2 = exits[1] ?? string.Empty,
                            MovEntry3 = entries[2] ?? string.Empty,
                            MovExit3 = exits[2] ?? string.Empty,
                            MovEntry4 = entries[3] ?? string.Empty,
                            MovExit4 = exits[3] ?? string.Empty,
                            MovEntry5 = entries[4] ?? string.Empty,
                            MovExit5 = exits[4] ?? string.Empty,
                            EfectiveHours = net.TimeSpanToHourFormat(),
                            ExtraInfo = taskDescription
                        });

                        // The row has already been added, even when net is zero.
                        employeeTotal = employeeTotal.Add(net);
                    }

                } // end foreach intervals

                // add employee summary to TaskManagement list for optional subreport
                if (employeeTotal.TotalMinutes > 0)
                {
                    // A summary is added only for employees with positive total time; it copies
                    // number, name, department and HR number from EmployeeDetails for the
                    // subreport.
                    result.TaskManagement.Add(new EmployeeTaskManagementReportTaskViewModel
                    {
                        IdEmployee = idEmployee,
                        Number = employeeAggregate.Number,
                        Name = employeeAggregate.Name,
                        DepName = employeeAggregate.DepartmentName,
                        RhEmployeeNumber = employeeAggregate.RhEmployeeNumber,
                        TotalEfectiveHours = employeeTotal
                    });
                }

            } // foreach employee

            // Rows follow employee order, then resume date, then the order in which GroupBy first
            // meets each code.
            return result;
        }

        /// <summary>
        /// Gera relatorio de marcacoes por tarefa e funcionario dentro de um período.
        /// 
        /// Estrutura do ViewModel de saida:
        /// - Rows: uma linha por funcionario por tarefa por dia
        /// - MovEntry1 .. EntryN: horarios de entrada (formato HH*) na ordem que aparecem no dia
        /// - MovExit1 .. ExitN : horarios de saida (formato HH*) na ordem que aparecem no dia
        /// - TotalEfectiveHours: soma das horas efetivas no dia (ex: "8.00")
        /// - ExtraInfo: informação extra (nome/etiqueta da tarefa)
        /// - TaskManagement: sumario por funcionario na tarefa (opcional, usado para exibir total por funcionario + um subreport com as horas e as marcacoes)
        /// </summary>
        /// <param name="idEmployeeList">Lista de IDs dos funcionarios</param>
        /// <param name="startDate">Data inicial do relatorio</param>
        /// <param name="endDate">Data final do relatorio</param>
        /// <returns>EmployeeTaskManagementReportViewModel contendo relatorio</returns>
        public EmployeeTaskManagementReportViewModel GetEmployeeTaskManagementWithoutScheduleReport(List<Guid> idEmployeeList, DateTime startDate, DateTime endDate)
        {
            // Same normalization; here the day loop itself defines the intervals, so no work
            // resumes are read.
            startDate = startDate.Date;
            endDate = AppConstants.GetEndDay(endDate);

            var result = new EmployeeTaskManagementReportViewModel
            {
                TaskManagement = new List<EmployeeTaskManagementReportTaskViewModel>(),
                Rows = new List<EmployeeTaskManagementReportRowsViewModel>()
            };

            // A null or empty employee list gives the empty model without running any query.
            if (idEmployeeList == null || idEmployeeList.Count == 0) return result;

            // Movements are loaded once for all selected employees within the period bounds; both
            // the per-day filter and the open-pair lookup below read from this list.
            var movements = pLogic.MovementRepository.GetList(idEmployeeList, startDate, endDate);

            // preload codes used in period
            var usedWorkCodes = movements.Where(x => !string.IsNullOrWhiteSpace(x.WorkCode))
                                          .Where(x => DomainLogicHelper.IsWorkCodeMovement(x.WorkCode))
                                          .Select(x => x.WorkCode.Trim())
                                          .Distinct(StringComparer.OrdinalIgnoreCase)
                                          .ToList();
            // Same single name lookup as in the interval report.
            var taskList = pLogic.CrudService.GetByFilter<TaskManagementDto>(CrudFilter.In("Code", usedWorkCodes), CrudOrderBy.Ascending("Name"));

            foreach (var idEmployee in idEmployeeList)
            {
                // Ids missing from EmployeeDetails.EmployeeList are skipped entirely, including
                // the empty rows added for AllDaysInReports.
                var employeeAggregate = pLogic.EmployeeDetails.EmployeeList.FirstOrDefault(x => x.IdEmployees == idEmployee);
                if (employeeAggregate == null) continue;
                var employeeTotal = TimeSpan.Zero;

                // date starts at midnight and steps a whole day each time, so each iteration is
                // one calendar day up to and including the last day of the range.
                for (var date = startDate; date <= endDate; date = date.AddDays(1))
                {
                    var intervalStart = date.Date;
                    // The day's window runs from midnight to the bound returned by GetEndDay.
                    var intervalEnd = AppConstants.GetEndDay(date);

                    var movementsInDay = movements.Where(x => x.IdEmployee == idEmployee &&
                                                              DomainLogicHelper.IsWorkCodeMovement(x.WorkCode) &&
                                                              x.Date >= intervalStart && x.Date <= intervalEnd)
                                                  .OrderBy(x => x.Date).ToList();
                    // Only days with work-code movements build timed rows; the else branch handles
                    // days without any.
                    if (movementsInDay.Count > 0)
                    {
                        // One row per distinct work code in the day, using the same case-sensitive
                        // grouping as the interval report.
                        foreach (var g in movementsInDay.GroupBy(x => x.WorkCode))
                        {
                            var workCode = g.Key;
                            // find taskname
                            var taskDescription = taskList.FirstOrDefault(t => string.Equals(t.Code, workCode, StringComparison.OrdinalIgnoreCase))?.Name ?? string.Empty;

                            // get times
                            var times = g.Select(x => x.Date.GetDateTime(pLogic.Parameters.ParametersDto.IgnoreSecondsOfMovements)).OrderBy(x => x).ToList();

                            // Loop abaixo insere-se nos arrays string[] de entradas e saidas, na ordem em que aparecem.Primeira, segunda, so em MovEntry1, MovExit1, MovEntry2, MovExit2
                            var entries = new string[5];
                            var exits = new string[5];

                            // state tracks progress through five start/stop pairs. An even value
                            // 2k means k pairs have used their stop slot, an odd value 2k+1 means
                            // pair k+1 has a start waiting for its stop, and 10 means all five
                            // stop slots are used.
                            int state = 0;
                            // times3 holds the real times behind the display slots: even indexes
                            // hold starts and odd indexes hold stops, so pair k uses indexes 2k-2
                            // and 2k-1.
                            DateTime[] times3 = new DateTime[10];
                            for (int i2 = 0; i2 < 10; i2++)
                            {
                                // Every slot starts at a year-2000 placeholder; the sums below
                                // treat a slot still in year 2000 as never filled.
                                times3[i2] = new DateTime(2000, 1, 1);
                            }
                            // times is sorted from the group, which keeps movementsInDay's date
                            // order, so position i in times and g.ElementAt(i) refer to the same
                            // movement.
                            for (int i = 0; i < times.Count; i++)
                            {
                                // The movement's type decides whether it opens or closes a pair;
                                // types other than the four handled below change nothing.
                                var movementType = g.ElementAt(i).MovimentType;

                                // A task start or an exit to exterior work opens a pair. When a
                                // pair is still open (odd state), a second start does not replace
                                // it but opens the next pair, leaving the earlier one without a
                                // stop. In state 9 or 10 no case matches, so starts beyond the
                                // fifth pair are dropped.
                                if (movementType == AppIdentifiers.idMovimentsTypeTaskStart || movementType == AppIdentifiers.idMovimentsTypeExitToExteriorWork)
                                {
                                    switch (state)
                                    {
                                        // The first start of the day fills pair 1.
                                        case 0:
                                            times3[0] = times[i];
                                            entries[0] = times[i].DateTimeToStringOnlyHourAbbreviated();
                                            state = 1;
                                            break;
                                        case 1:
                                        case 2:
                                            times3[2] = times[i];
                                            entries[1] = times[i].DateTimeToStringOnlyHourAbbreviated();
                                            state = 3;
                                            break;
                                        case 3:
                                        case 4:
                                            times3[4] = times[i];
                                            entries[2] = times[i].DateTimeToStringOnlyHourAbbreviated();
                                            state = 5;
                                            break;
                                        case 5:
                                        case 6:
                                            times3[6] = times[i];
                                            entries[3] = times[i].DateTimeToStringOnlyHourAbbreviated();
                                            state = 7;
                                            break;
                                        case 7:
                                        case 8:
                                            times3[8] = times[i];
                                            entries[4] = times[i].DateTimeToStringOnlyHourAbbreviated();
                                            state = 9;
                                            break;
                                    }
                                }

                                // A task stop or an entry after exterior work closes a pair. A
                                // stop with no open start (even state) still takes the next stop
                                // slot and leaves that pair without a start. For example, stop
                                // 07:00, start 08:00 and stop 12:00 give MovExit1 07:00, MovEntry2
                                // 08:00 and MovExit2 12:00, and count only 4h. In state 10,
                                // further stops are ignored.
                                if (movementType == AppIdentifiers.idMovimentsTypeTaskStop || movementType == AppIdentifiers.idMovimentsTypeEntryAfterExteriorWork)
                                {
                                    switch (state)
                                    {
                                        case 0:
                                        case 1:
                                            times3[1] = times[i];
                                            exits[0] = times[i].DateTimeToStringOnlyHourAbbreviated();
                                            state= 2;
                                            break;
                                        case 2:
                                        case 3:
                                            times3[3] = times[i];
                                            exits[1] = times[i].DateTimeToStringOnlyHourAbbreviated();
                                            state = 4;
                                            break;
                                        case 4:
                                        case 5:
                                            times3[5] = times[i];
                                            exits[2] = times[i].DateTimeToStringOnlyHourAbbreviated();
                                            state = 6;
                                            break;
                                        case 6:
                                        case 7:
                                            times3[7] = times[i];
                                            exits[3] = times[i].DateTimeToStringOnlyHourAbbreviated();
                                            state = 8;
                                            break;
                                        case 8:
                                        case 9:
                                            times3[9] = times[i];
                                            exits[4] = times[i].DateTimeToStringOnlyHourAbbreviated();
                                            state = 10;
                                            break;
                                    }
                                }
                            }

                            // Possível marcação aberta
                            if (state == 1 || state == 3 || state == 5 || state == 7 || state == 9)
                            {
                                // The day ended with a pair still open, so the first stop of the
                                // same code within the 24 hours after intervalEnd is taken from
                                // the loaded movements to close it.
                                var mLast = movements.Where(x => x.IdEmployee == idEmployee
                                                                    && DomainLogicHelper.IsWorkCodeMovement(x.WorkCode)
                                                                    && x.WorkCode.Equals(workCode, StringComparison.OrdinalIgnoreCase)
                                                                    && x.Date > intervalEnd && x.Date <= intervalEnd.AddDays(1)
                                                                    && (x.MovimentType == AppIdentifiers.idMovimentsTypeTaskStop || x.MovimentType == AppIdentifiers.idMovimentsTypeEntryAfterExteriorWork)).OrderBy(x => x.Date).FirstOrDefault();

                                // Without such a stop, the pair stays open and adds no time.
                                if (mLast != null)
                                {
                                    DateTime aux = mLast.Date.GetDateTime(pLogic.Parameters.ParametersDto.IgnoreSecondsOfMovements);
                                    // The borrowed stop gets a trailing "*" so it can be told
                                    // apart from stops on the row's own day.
                                    string auxE = $"{aux.DateTimeToStringOnlyHourAbbreviated()}*";

                                    // state is odd here, so only the odd cases apply, and they
                                    // close exactly the open pair. For example, start 08:00, stop
                                    // 12:00 and start 13:00 leave state 3; a stop at 01:00 the
                                    // next day fills times3[3] and sets exits[1] to "01:00*",
                                    // giving 4h plus 12h, 16h in total.
                                    switch (state)
                                    {
                                        case 0:
                                        case 1:
                                            times3[1] = aux;
                                            exits[0] = auxE;
                                            state = 2;
                                            break;
                                        case 2:
                                        case 3:
                                            times3[3] = aux;
                                            exits[1] = auxE;
                                            state = 4;
                                            break;
                                        case 4:
                                        case 5:
                                            times3[5] = aux;
                                            exits[2] = auxE;
                                            state = 6;
                                            break;
                                        case 6:
                                        case 7:
                                            times3[7] = aux;
                                            exits[3] = auxE;
                                            state = 8;
                                            break;
                                        case 8:
                                        case 9:
                                            times3[9] = aux;
                                            exits[4] = auxE;
                                            state = 10;
                                            break;
                                    }
                                }
                            }

                            // calculo das horas efetivas
                            TimeSpan result2 = TimeSpan.Zero;
                            // A pair counts only when state has passed its stop slot and both its
                            // start and its stop were filled; a pair missing either side adds
                            // nothing.
                            if (state >= 2 && times3[0].Year != 2000 && times3[1].Year != 2000) result2 += times3[1] - times3[0];
                            if (state >= 4 && times3[2].Year != 2000 && times3[3].Year != 2000) result2 += times3[3] - times3[2];
                            if (state >= 6 && times3[4].Year != 2000 && times3[5].Year != 2000) result2 += times3[5] - times3[4];
                            if (state >= 8 && times3[6].Year != 2000 && times3[7].Year != 2000) result2 += times3[7] - times3[6];
                            if (state >= 10 && times3[8].Year != 2000 && times3[9].Year != 2000) result2 += times3[9] - times3[8];

                            // Rounded per day and code before it reaches the row and the employee
                            // total.
                            result2 = TimeRoundingHelper.RoundTaskTime(pLogic, result2);

                            // The row is added even when result2 is zero, for example on a day
                            // with only a lone start.
                            result.Rows.Add(new EmployeeTaskManagementReportRowsViewModel
                            {
                                IdEmployee = idEmployee,
                                Date = date,
                                WeekDayName = BusinessCalendarHelper.GetWeekDayName(date),
                                MovEntry1 = entries[0] ?? string.Empty,
                                MovExit1 = exits[0] ?? string.Empty,
                                MovEntry2 = entries[1] ?? string.Empty,
                                MovExit2 = exits[1] ?? string.Empty,
                                MovEntry3 = entries[2] ?? string.Empty,
                                MovExit3 = exits[2] ?? string.Empty,
                                MovEntry4 = entries[3] ?? string.Empty,
                                MovExit4 = exits[3] ?? string.Empty,
                                MovEntry5 = entries[4] ?? string.Empty,
                                MovExit5 = exits[4] ?? string.Empty,
                                EfectiveHours = result2.TimeSpanToHourFormat(),
                                ExtraInfo = taskDescription
                            });

                            // The employee total sums the rounded row values across days and
                            // codes.
                            employeeTotal = employeeTotal.Add(result2);
                        }
                    }
                    else if (pLogic.Parameters.ParametersDto.AllDaysInReports)
                    {
                        // Add date row with no times
                        result.Rows.Add(new EmployeeTaskManagementReportRowsViewModel
                        {
                            IdEmployee = idEmployee,
                            Date = date,
                            WeekDayName = BusinessCalendarHelper.GetWeekDayName(date),
                            MovEntry1 = string.Empty,
                            MovExit1 = string.Empty,
                            MovEntry2 = string.Empty,
                            MovExit2 = string.Empty,
                            MovEntry3 = string.Empty,
                            MovExit3 = string.Empty,
                            MovEntry4 = string.Empty,
                            MovExit4 = string.Empty,
                            MovEntry5 = string.Empty,
                            MovExit5 = string.Empty,
                            EfectiveHours = "00:00",
                            ExtraInfo = string.Empty
                        });
                    }
                }

                // after all days
                if (employeeTotal.TotalMinutes > 0)
                {
                    // A summary is added only when the employee had positive time; the empty
                    // AllDaysInReports rows never add time.
                    result.TaskManagement.Add(new EmployeeTaskManagementReportTaskViewModel
                    {
                        IdEmployee = idEmployee,
                        Number = employeeAggregate.Number,
                        Name = employeeAggregate.Name,
                        DepName = employeeAggregate.DepartmentName,
                        RhEmployeeNumber = employeeAggregate.RhEmployeeNumber,
                        TotalEfectiveHours = employeeTotal
                    });
                }
            }
            // Rows run employee by employee and day by day, with one row per code on each day, or
            // one empty row when AllDaysInReports is set and the day had no work-code movements.
            return result;
        }
    }
}
