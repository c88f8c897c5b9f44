/*
 * Turns punches from devices into time and task movements for employees. CheckIfTaskAsEmployee
 * handles an enroll number that matches a task code: it finds the latest approved punch on an
 * exclusive task device inside a tolerance window, tags it with that code and replays it through
 * NewMoviment. ProcessTimeMovementsClassifiedWithWorkCode maps a work code to a work entry or
 * exit. ProcessTaskMovement chooses between task start and task stop from the employee's last task
 * movement. All shared state (parameters, CrudService, MovementRepository, client id) is reached
 * through _logic.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using track.infrastructure.logging;
using Newtonsoft.Json;

using track.domain;
using track.domain.Entities;
using track.application.Models;
using track.application.Helpers;
using track.application.Interfaces;

namespace track.application.Logic
{
    public partial class Core
    {
        /// <summary>
        /// Returns true only when task export is enabled, the number matches a task code, a
        /// qualifying punch exists and its row can be reloaded and updated.
        /// </summary>
        private bool CheckIfTaskAsEmployee(string enrollNumber, DateTime movementDate)
        {
            // The type pattern also rejects a null FirstOrDefault result, so an unknown code falls
            // through to the false path.
            if (_logic.Parameters.ParametersDto.TasksAreExportedAsEmployees
                && _logic.CrudService.GetByFilters<TaskManagementDto>(CrudFilter.Equal("Code", enrollNumber)).FirstOrDefault() is TaskManagementDto taskEmployee)
            {
                // The window runs from movementDate minus ToleranceForAssigningTasksToEmployees
                // seconds up to movementDate. For example, a tolerance of 30 and a punch at
                // 10:00:30 search 10:00:00 to 10:00:30. DATEFORMAT ymd makes SQL Server read the
                // interpolated strings as year-month-day, and TOP 1 with ORDER BY date DESC picks
                // the most recent match.
                string query = $@"SET DATEFORMAT ymd; SELECT TOP 1 m.* FROM Moviments m
                        JOIN Devices d ON m.device = d.idDevices
                        WHERE (m.isTimeMoviment = 'True' OR m.isTimeMoviment IS NULL) AND m.deletedAt IS NULL AND m.ignored = 0
                        AND d.deletedAt IS NULL AND d.exclusiveTaskDevice = 1
                        AND m.date BETWEEN '{DateTimeHelper.DateTimeToString(movementDate.AddSeconds(-_logic.Parameters.ParametersDto.ToleranceForAssigningTasksToEmployees))}' AND '{DateTimeHelper.DateTimeToString(movementDate)}'
                        AND (m.approved IS NULL OR m.approved = 'True') AND m.approvedBySuperior = 1
                        ORDER BY m.date DESC";
                // The raw query result is only used for its ids; the movement itself is reloaded
                // through CrudService before it is changed.
                var previousMovement = _logic.QueryCustom<MovementDto>(query).FirstOrDefault();

                if (previousMovement != null)
                {
                    // Update Moviment for Employee
                    var movement = _logic.CrudService.Get<MovementDto>(previousMovement.IdMoviments);
                    // update and the next check test the same condition, so the replay below runs
                    // only after the work code has been saved.
                    bool update = movement != null;
                    if (movement != null)
                    {
                        movement.WorkCode = enrollNumber;
                        _logic.CrudService.Update(movement);
                    }
                    if (update)
                    {
                        var employee = _logic.CrudService.Get<EmployeeDto>(previousMovement.IdEmployee);
                        // Replays the earlier punch with the enroll number as its work code, using
                        // 0 and an empty name when the employee row is not found.
                        NewMoviment(previousMovement.Device.ToString(), 0, previousMovement.Date, employee?.Number ?? 0, 0, false, enrollNumber, true, -1, previousMovement.IdEmployee.ToString(), employee?.Name ?? "");
                        return true;
                    }
                }
            }

            // Reached on every false path, including when the parameter is off, and logged at
            // debug level because type 1 is used.
            AddLogInformation("Error selecting employee id from database in enrollNumber: " + enrollNumber, 1);
            return false;
        }
        /// <summary>
        /// Returns true when AddMovement or UpdateMovement reports a usable id, whether or not the
        /// classification flag could be set.
        /// </summary>
        public bool ProcessTimeMovementsClassifiedWithWorkCode(string enrollNumber, string workCode, bool update, DateTime movementDate, string idEmployees, string nameEmployee, ScheduleDto schedule, string idDevice, int tnaEvent)
        {
            string res;
            // An exact string match, so only "1", "3", "5", "7" and "9" give an entry; any other
            // value, such as "11" or "", gives an exit.
            if (workCode == "1" || workCode == "3" || workCode == "5" || workCode == "7" || workCode == "9")
            {
                if (update)
                    res = UpdateMovement(movementDate, idEmployees, AppIdentifiers.idMovimentsTypeEntryWork, schedule);
                else
                    res = AddMovement(movementDate, idEmployees, nameEmployee, schedule.IdSchedules.ToString(), AppIdentifiers.idMovimentsTypeEntryWork, idDevice, String.Empty, "Employee -" + nameEmployee + " task classified: " + movementDate, workCode, tnaEvent);
            }
            else
            {
                if (update)
                    res = UpdateMovement(movementDate, idEmployees, AppIdentifiers.idMovimentsTypeExitWork, schedule);
                else
                    res = AddMovement(movementDate, idEmployees, nameEmployee, schedule.IdSchedules.ToString(), AppIdentifiers.idMovimentsTypeExitWork, idDevice, String.Empty, "Employee -" + nameEmployee + " task classified: " + movementDate, workCode, tnaEvent);
            }
            // "-1", "" and "0" mean failure. Any other value must parse as a Guid, or Guid.Parse
            // throws.
            if (res != "-1" && res != "" && res != "0")
            {
                var id = Guid.Parse(res);
                var mov = _logic.CrudService.Get<MovementDto>(id);
                if (mov != null)
                {
                    mov.ManualyClassified = true;
                    _logic.CrudService.Update<MovementDto>(mov);
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Always returns true; the results of AddMovement and UpdateMovement are not checked here.
        /// </summary>
        public bool ProcessTaskMovement(string idEmployees, string workCode, DateTime movementDate, string idDevice, string nameEmployee, ScheduleDto schedule, int tnaEvent, bool update)
        {
            // Looks back one day from the new punch. Guid.Parse throws if idEmployees is not a
            // Guid.
            var lastMovements = _logic.MovementRepository.GetList(new List<Guid> { Guid.Parse(idEmployees) }, movementDate.AddDays(-1), movementDate);

            var lastMovement = lastMovements.Where(m => DomainLogicHelper.IsTaskMovement(m.MovimentType)).OrderByDescending(m => m.Date).FirstOrDefault();
            if (lastMovement != null)
            {
                var lastMovementTime = lastMovement.Date;
                // A last task movement outside the schedule's day bounds counts as belonging to an
                // earlier day when the new punch is after StartOfDay, so the sequence starts
                // again. For example, StartOfDay 06:00, last movement 23:00 the day before and a
                // punch at 08:00 give a Task Start.
                if (lastMovementTime < schedule.StartOfDay || lastMovementTime > schedule.EndOfDay)
                {
                    if (movementDate > schedule.StartOfDay) // is in Schedule day but next day
                    {
                        lastMovement = null;
                    }
                }
            }

            if (lastMovement == null)
            { // Caso seja o primeiro mov e da tarefa, add Task Start.
                if (update)
                    UpdateMovement(movementDate, idEmployees, AppIdentifiers.idMovimentsTypeTaskStart, schedule);
                else
                    AddMovement(movementDate, idEmployees, nameEmployee, schedule.IdSchedules.ToString(), AppIdentifiers.idMovimentsTypeTaskStart, idDevice, String.Empty, "Employee -" + nameEmployee + " Work exterior IN on date: " + movementDate, workCode, tnaEvent);
                return true;
            }

            var lastWorkCode = lastMovement.MovimentType;
            var lastTaskMovWorkCode = lastMovement.WorkCode ?? "";
            bool isSameWorkCode = lastTaskMovWorkCode == workCode;
            // When the last task movement was an exit to exterior work or a task start, a repeated
            // code closes the task with a stop.
            bool isTaskStop = lastWorkCode == AppIdentifiers.idMovimentsTypeExitToExteriorWork || lastWorkCode == AppIdentifiers.idMovimentsTypeTaskStart;

            // The same code toggles: after a start or exterior exit it writes a stop, otherwise a
            // start.
            if (isSameWorkCode)
            {
                // Caso tenha sida da tarefa deve ser marcado em IN
                // Caso tenha entrado na tarefa deve ser marcado em OUT

                if (update)
                    UpdateMovement(movementDate, idEmployees, isTaskStop ? AppIdentifiers.idMovimentsTypeTaskStop : AppIdentifiers.idMovimentsTypeTaskStart, schedule);
                else
                    AddMovement(movementDate, idEmployees, nameEmployee, schedule.IdSchedules.ToString(), isTaskStop ? AppIdentifiers.idMovimentsTypeTaskStop : AppIdentifiers.idMovimentsTypeTaskStart, idDevice, String.Empty, $"Employee - {nameEmployee} Work exterior {(isTaskStop ? "OUT" : "IN")} on date: {movementDate}", workCode, tnaEvent);

                // After writing, if more than one task movement falls within the last
                // TimeIgnoreTaskMovs minutes, all of them are marked Ignored, including the new
                // one. For example, with 2 minutes, a start at 10:00 and a repeat at 10:01 are
                // both ignored.
                if (_logic.Parameters.ParametersDto.TimeIgnoreTaskMovs > 0) // Verifica intervalos curtos entre movimentos
                {
                    var checkDuplicateds = _logic.MovementRepository.GetList(new List<Guid> { Guid.Parse(idEmployees) }, movementDate.AddMinutes(-_logic.Parameters.ParametersDto.TimeIgnoreTaskMovs), movementDate);
                    var duplicatedsMovs = checkDuplicateds.Where(m => DomainLogicHelper.IsTaskMovement(m.MovimentType)).ToList();
                    if (duplicatedsMovs.Count > 1)
                    {
                        foreach (var item in duplicatedsMovs)
                        {
                            var mov = _logic.CrudService.Get<MovementDto>(item.IdMoviments);
                            if (mov != null)
                            {
                                mov.Ignored = true;
                                _logic.CrudService.Update(mov);
                            }
                        }
                    }
                }
                return true;
            }
            // A different code while a task is open closes the previous task first, with its own
            // work code, unless simultaneous tasks are allowed.
            if (isTaskStop)
            {
                // The stop is stamped one second before the punch so it sorts before the new start
                // written below.
                var movementTime = movementDate.AddSeconds(-1);
                if (!_logic.Parameters.ParametersDto.AllowMultipleTasksSimultaneously)
                {
                    // This stop is always added, even when update is true.
                    AddMovement(movementTime, idEmployees, nameEmployee, schedule.IdSchedules.ToString(), AppIdentifiers.idMovimentsTypeTaskStop, idDevice, String.Empty, $"Employee - {nameEmployee} Work exterior OUT on date: {movementDate}", lastTaskMovWorkCode, tnaEvent);

                }

                // The window ends at the stop time, so the new start at movementDate is not yet
                // counted.
                if (_logic.Parameters.ParametersDto.TimeIgnoreTaskMovs > 0) // Verifica intervalos curtos entre movimentos
                {
                    var checkDuplicateds = _logic.MovementRepository.GetList(new List<Guid> { Guid.Parse(idEmployees) }, movementTime.AddMinutes(-_logic.Parameters.ParametersDto.TimeIgnoreTaskMovs), movementTime);
                    var duplicatedsMovs = checkDuplicateds.Where(m => DomainLogicHelper.IsTaskMovement(m.MovimentType)).ToList();
                    if (duplicatedsMovs.Count > 1)
                    {
                        foreach (var item in duplicatedsMovs)
                        {
                            var mov = _logic.CrudService.Get<MovementDto>(item.IdMoviments);
                            if (mov != null)
                            {
                                mov.Ignored = true;
                                _logic.CrudService.Update(mov);
                            }
                        }
                    }
                }

            }

            // Reached when the code differs, either with no open task or after closing the
            // previous one; it starts the new task.
            if (update)
                UpdateMovement(movementDate, idEmployees, AppIdentifiers.idMovimentsTypeTaskStart, schedule);
            else
                AddMovement(movementDate, idEmployees, nameEmployee, schedule.IdSchedules.ToString(), AppIdentifiers.idMovimentsTypeTaskStart, idDevice, String.Empty, $"Employee - {nameEmployee} Work exterior IN on date: {movementDate}", workCode, tnaEvent);

            return true;
        }
        /// <summary>
        /// Type 0 logs as info, 2 as warning, and 1 or any other value as debug. The client id is
        /// prefixed when it is not empty.
        /// </summary>
        public void AddLogInformation(string text, int type)
        {
            switch (type)
            {
                case 0: AppLog.Log.Info((_logic.ClientId != "" ? _logic.ClientId + " " : "") + text); break;
                case 1: AppLog.Log.Debug((_logic.ClientId != "" ? _logic.ClientId + " " : "") + text); break;
                case 2: AppLog.Log.Warn((_logic.ClientId != "" ? _logic.ClientId + " " : "") + text); break;
                default: AppLog.Log.Debug((_logic.ClientId != "" ? _logic.ClientId + " " : "") + text); break;
            }
        }
        /// <summary>
        /// Returns true when the date falls within TimeBetweenMovs minutes after lastMov, or within
        /// that many minutes before the earliest movement in the following seven days. For example,
        /// with 5 minutes and lastMov at 09:00, a date of 09:04 returns true.
        /// </summary>
        public bool IgnoreMinInterval(string idEmployee, DateTime date, MovementDto lastMov)
        {
            var list = _logic.MovementRepository.GetList(new List<Guid> { Guid.Parse(idEmployee) }, date, date.AddDays(7));

            // The earliest movement returned for the seven-day range is treated as the next one.
            MovementDto nextMovement = list.OrderBy(m => m.Date).FirstOrDefault();
            if (lastMov != null)
            {
                var minTimeAfter = lastMov.Date.AddMinutes(_logic.Parameters.ParametersDto.TimeBetweenMovs);
                if (date <= minTimeAfter)
                {
                    return true;
                }
            }

            if (nextMovement != null)
            {
                var minTimeBefore = nextMovement.Date.AddMinutes(-_logic.Parameters.ParametersDto.TimeBetweenMovs);
                if (date >= minTimeBefore)
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// True when the repository finds a movement for this employee and date; the third argument
        /// passed is the negation of checkAll.
        /// </summary>
        public bool IsDuplicatedMoviment(DateTime date, string idEmployee, bool checkAll)
        {
            // "0" is treated as having no employee, so it is never a duplicate and is never parsed
            // as a Guid.
            if (idEmployee == "0")
            {
                return false;
            }

            if (_logic.MovementRepository.GetByEmployeeAndDate(Guid.Parse(idEmployee), date, !checkAll) != null)
            {
                return true;
            }

            return false;
        }
    }
}
