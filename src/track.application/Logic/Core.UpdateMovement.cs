/*
 * Updates stored clock movements for one employee and time, then reclassifies them. The movement
 * is read through the movement repository, and every change is written back through the CRUD
 * service. Each row is re-read by id just before it is updated, so later writes start from earlier
 * ones. Along the way it sets approval against the schedule window and its breaks, records
 * reason-backed absences for a late first entry or an early last exit, and decides whether
 * automatic movements stay time movements or become access-only. Other methods build the day's
 * movement list from schedule bounds, insert automatic start-of-attendance and task-stop
 * movements, close open task records, and gather month or day data for hour-package calculations.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using track.application.Dtos;
using track.application.Dtos.Aggregates;
using track.application.Dtos.Helpers;
using track.application;
using track.application.Extensions;
using track.application.Helpers;
using track.application.Interfaces;
using track.application.Logic;
using track.application.Models;
using track.application.Services;
using track.domain;
using track.domain.Constants;
using track.domain.Entities;
using track.domain.Enums;
using track.domain.Helpers;
using static track.infrastructure.logging.AppLog;

namespace track.application.Logic
{
    public partial class Core
    {
        /// <summary>
        /// Processes the movement update for the given employee and date.
        /// </summary>
        /// <param name="movementDate">Date of the movement.</param>
        /// <param name="idEmployees">ID of the employee.</param>
        /// <param name="movementType">Type of the movement</param>
        /// <param name="schedule">Schedule of the employee</param>
        /// <param name="reasonDto">ReasonDto, optional</param>
        /// <returns>Returns the ID of the movement as a string, or "-1" if movement is not found..</returns>
        public string UpdateMovement(DateTime movementDate, string idEmployees, Guid movementType, ScheduleDto schedule, ReasonDto? reasonDto = null)
        {
            // idEmployees must parse as a Guid; this call sits outside every try block, so a bad
            // value throws to the caller before anything is written.
            MovementDto movement = _logic.MovementRepository.GetByEmployeeAndDate(Guid.Parse(idEmployees), movementDate, true);

            if (movement == null)
            {
                // When no stored movement matches, the sentinel "-1" is returned and nothing is
                // changed.
                return "-1";
            }

            // These values are copied into locals before any update, so every branch below decides
            // on the movement as it was loaded, not on what the later updates write; for example,
            // InsertType and AprovmentLevel become strings compared with "1" and "0".
            string idMovement = movement.IdMoviments.ToString();
            string aprovmentLevel = movement.AprovmentLevel.ToString();
            string workCode = movement.WorkCode ?? "";
            bool manualyClassified = movement.ManualyClassified;
            bool isTimeMoviment = movement.IsTimeMoviment;
            bool isAccessMoviment = movement.IsAccessMoviment;
            string insertType = movement.InsertType.ToString();

            // The type change is written on a row re-read by id; if that read returns null the new
            // type is not persisted, but the method still goes on.
            MovementDto? movementDbCrud = _logic.CrudService.Get<MovementDto>(movement.IdMoviments);
            if (movementDbCrud is not null)
            {
                movementDbCrud.MovimentType = movementType;
                _logic.CrudService.Update<MovementDto>(movementDbCrud);
            }

            // Approval is only recomputed for level-0 movements of employees with a schedule; in
            // any other case the stored Approved value is left as it is.
            if (aprovmentLevel == "0" && schedule.EmployeeHasSchedule) //Check if has parameter to validate movements without schedule
            {
                bool approved = true;

                // The global parameter is the default, and the employee-level setting replaces it
                // when the employee is found in the cached auxiliary employee list.
                bool requiredApprovalMovementsOutsideSchedule = _logic.Parameters.ParametersDto.RequiredApprovalMovementsOutsideSchedule;

                //Check parameter is set to employee, if it is, then uses it
                EmployeeDto? emp = _logic.AuxiliarTables.Employees.FirstOrDefault(x => x.IdEmployees == Guid.Parse(idEmployees));

                if (emp is not null)
                {
                    EmployeeParameterSettings parameters = GetEmployeeParametersDto(emp);

                    requiredApprovalMovementsOutsideSchedule = parameters.RequiredApprovalMovementsOutsideSchedule;
                }

                //Se movimento esta fora da janela de horario, esta dentro de uma rodada e esta parametrizado a necessitar aprovacao... 
                if (requiredApprovalMovementsOutsideSchedule && !schedule.Isento)
                {
                    // A movement outside the schedule window is unapproved; e.g. a window of
                    // 08:00–18:00 and a movement at 07:45 gives approved = false. Break checks run
                    // only for movements inside the window.
                    if (movementDate < schedule.StartEntryHourDate || movementDate > schedule.StopExitHourDate)
                    {
                        approved = false;
                    }
                    else if (movementType == AppIdentifiers.idMovimentsTypeEntryAfterBreak || movementType == AppIdentifiers.idMovimentsTypeExitForBreak) //Caso seja um movimento de Pausa
                    {
                        bool movementFitInAnyBreak = false;

                        // Breaks are loaded lazily and stored on the passed-in schedule, so the
                        // caller's ScheduleDto also holds the list afterwards.
                        if (schedule.BreaksList.Count == 0)
                        {
                            schedule.BreaksList = GetScheduleBreaks(schedule);
                        }

                        // Every break that does not contain the movement sets approved to false,
                        // even if another break does; e.g. breaks 10:00–10:15 and 13:00–14:00 with
                        // a movement at 13:30: the first sets false, the second sets the fit flag,
                        // and the block below restores true. With no breaks, approved stays true.
                        foreach (BreakDto br in schedule.BreaksList)
                        {
                            if (movementDate < br.StartEntryHourDate || movementDate > br.StopExitHourDate)
                            {
                                approved = false;
                            }
                            else
                            {
                                movementFitInAnyBreak = true;
                            }
                        }

                        //Caso movimento nao sajeito a aprovacao pois esteja dentro de uma pausa, valida movimento
                        if (movementFitInAnyBreak && !approved)
                        {
                            approved = true;
                        }
                    }

                    // This re-read also picks up the type written at the start of the method, so
                    // both changes end up on the row.
                    MovementDto? movementDb = _logic.CrudService.Get<MovementDto>(Guid.Parse(idMovement));

                    if (movementDb is not null)
                    {
                        movementDb.Approved = approved;
                        _logic.CrudService.Update<MovementDto>(movementDb);
                    }
                }
            }

            // Absences are only created for work-code movements that carry a reason and belong to
            // an employee with a schedule.
            if (DomainLogicHelper.IsWorkCodeMovement(workCode) && reasonDto is not null && schedule.EmployeeHasSchedule)
            {
                Guid idReason = reasonDto.IdReasons;
                //check if is an Entry Movement, if yes, look for absences (between schedule.StartOfDay and movementDate)
                if (DomainLogicHelper.IsEntryMovement(movementType, false))
                {
                    // The window ends one second before the movement so the movement itself is
                    // excluded; only when no non-task movement precedes it and it comes after the
                    // scheduled entry hour is the gap treated as an absence, e.g. entry hour 09:00
                    // and a first movement at 09:20 give an absence from 09:00 to 09:20.
                    List<MovementDto> movementsBeforeDate = _logic.MovementRepository.GetList(new List<Guid>() { Guid.Parse(idEmployees) }, schedule.StartOfDay, movementDate.AddSeconds(-1), false, false, 1, false);
                    if (movementsBeforeDate.Where(m => !DomainLogicHelper.IsTaskMovement(m.MovimentType)).ToList().Count == 0
                        && movementDate > schedule.EntryHourDate)
                    {
#pragma warning disable CS1998
                        // If the repository returns any absence for that interval, nothing new is
                        // created.
                        List<AbsenceWithReasonDto>? absences = _logic.AbsenceRepository.GetAbsencesWithReasonListDto(new List<Guid>() { Guid.Parse(idEmployees) }, schedule.EntryHourDate, movementDate, null, 0, 1, false);
#pragma warning restore CS1998
                        // An empty string from CheckReasonsContingent is taken as the reason being
                        // allowed for this interval; any other result skips the absence.
                        if ((absences == null || absences.Count == 0)
                            && CheckReasonsContingent(idEmployees, "", idReason.ToString(), schedule.EntryHourDate, movementDate, false, true, false, string.Empty) == "")
                        {
                            // Writes the absence with the movement's reason; the returned
                            // idDayChange list is not used here.
                            ProcessAbsencesToDB(Guid.Parse(idEmployees), schedule.EntryHourDate, movementDate, idReason, "", true, true, Guid.Empty, false, "", true, true, out List<Guid> idDayChange, "", "");
                        }
                    }
                }
                else if (DomainLogicHelper.IsExitMovement(movementType, false))//check if is an Exit Movement, if yes, look for absences (between movementDate and schedule.ExitHourDate)
                {
                    // This mirrors the entry case: only movements from one second after this one
                    // to the end of the day count, so it must be the day's last non-task movement
                    // and earlier than the exit hour; e.g. exit hour 18:00 and a movement at 16:30
                    // give an absence from 16:30 to 18:00.
                    var movementsAfterDate = _logic.MovementRepository.GetList(new List<Guid>() { Guid.Parse(idEmployees) }, movementDate.AddSeconds(1), schedule.EndOfDay, false, false, 1, false);

                    if (movementsAfterDate.Where(m => !DomainLogicHelper.IsTaskMovement(m.MovimentType)).ToList().Count == 0
                        && movementDate < schedule.ExitHourDate)
                    {
#pragma warning disable CS1998
                        List<AbsenceWithReasonDto>? absences = _logic.AbsenceRepository.GetAbsencesWithReasonListDto(new List<Guid>() { Guid.Parse(idEmployees) }, movementDate, schedule.ExitHourDate, null, 0, 1, false);
#pragma warning restore CS1998
                        if (absences == null || absences.Count == 0)
                        {
                            if (CheckReasonsContingent(idEmployees, "", idReason.ToString(), movementDate, schedule.ExitHourDate, false, true, false, string.Empty) == "")
                            {
                                ProcessAbsencesToDB(Guid.Parse(idEmployees), movementDate, schedule.ExitHourDate, idReason, "", true, true, Guid.Empty, false, "", true, true, out List<Guid> idDayChange, "", "");
                            }
                        }

                    }
                }
            }

            // Errors during reclassification are logged and swallowed, so the movement id is still
            // returned.
            try
            {
                // Becomes the stored InsertType only in the third branch: 1 when the movement
                // stays a time movement, 0 otherwise.
                int newMovementType = 0;
                /*Back Ofice Movements are not suject to Entry/Exit/Renew Ticket movements validation when parameter is set*/
                if (!manualyClassified && isTimeMoviment && isAccessMoviment && _logic.Parameters.ParametersDto.AccessTimeMovimentWithWorkCode)
                {
                    // Work codes "0", "1", "" and "-1" leave the movement untouched; any other
                    // code turns it into an access-allowed, non-time movement with InsertType 0.
                    if (workCode != "0" && workCode != "1" && workCode != "" && workCode != "-1")
                    {
                        Guid idMov = Guid.Parse(idMovement);
                        MovementDto? movementDb = _logic.CrudService.Get<MovementDto>(idMov);

                        if (movementDb is not null)
                        {
                            movementDb.InsertType = 0;
                            movementDb.IsTimeMoviment = false;
                            movementDb.IsAccessMoviment = true;
                            movementDb.MovimentType = AppIdentifiers.idMovimentsTypeAccessAllowed;
                            _logic.CrudService.Update<MovementDto>(movementDb);
                        }
                    }
                }
                else if (!manualyClassified && isTimeMoviment && isAccessMoviment && _logic.Parameters.ParametersDto.TimeBetweenAccessMovs > 0)
                {
                    if (DomainLogicHelper.IsExitMovement(movementType, false))
                    {
                        // For a 5-minute setting and an exit at 12:00:00, the window is 12:00:01
                        // to 12:05:00; the extra Date filter drops anything not strictly after the
                        // exit.
                        List<MovementDto> nextMovements = _logic.MovementRepository.GetList(new List<Guid>() { Guid.Parse(idEmployees) }, movementDate.AddSeconds(1), movementDate.AddMinutes(_logic.Parameters.ParametersDto.TimeBetweenAccessMovs), false, false, 1, false).Where(m => m.Date > movementDate)?.ToList();

                        if (nextMovements.Count > 0)
                        {
                            bool foundAutomaticMovement = false;
                            // Only the first automatic movement in the returned order is
                            // converted, and the loop stops there; manually classified ones are
                            // skipped.
                            foreach (MovementDto mov in nextMovements)
                            {
                                if (!mov.ManualyClassified)
                                {
                                    foundAutomaticMovement = true;

                                    MovementDto? movementDbNmd = _logic.CrudService.Get<MovementDto>(mov.IdMoviments);
                                    if (movementDbNmd is not null)
                                    {
                                        movementDbNmd.InsertType = 0;
                                        movementDbNmd.IsTimeMoviment = false;
                                        movementDbNmd.IsAccessMoviment = true;
                                        movementDbNmd.MovimentType = AppIdentifiers.idMovimentsTypeAccessAllowed;
                                        _logic.CrudService.Update<MovementDto>(movementDbNmd);
                                    }

                                    break;
                                }
                            }

                            // The exit itself is converted only when an automatic follower was
                            // found, so a window holding only manual movements leaves both
                            // unchanged.
                            if (foundAutomaticMovement)
                            {
                                Guid idMovement2 = Guid.Parse(idMovement);
                                MovementDto? movementDb2 = _logic.CrudService.Get<MovementDto>(idMovement2);

                                if (movementDb2 is not null)
                                {
                                    movementDb2.InsertType = 0;
                                    movementDb2.IsTimeMoviment = false;
                                    movementDb2.IsAccessMoviment = true;
                                    movementDb2.MovimentType = AppIdentifiers.idMovimentsTypeAccessAllowed;
                                    _logic.CrudService.Update<MovementDto>(movementDb2);
                                }
                            }
                        }
                    }
                }
                else if ((insertType == "1" || aprovmentLevel == "0") && !manualyClassified && isTimeMoviment && isAccessMoviment)
                {
                    try
                    {
                        if (isTimeMoviment && isAccessMoviment)
                        {
                            isTimeMoviment = false;
                            // isTimeMoviment is reset first and set back only at the ends of the
                            // day; e.g. movements at 08:00, 12:00 and 17:00 with this one at 12:00
                            // match neither end, so it becomes access-allowed.
                            List<MovementDto> all = _logic.MovementRepository.GetList(new List<Guid>() { Guid.Parse(idEmployees) }, schedule.StartOfDay, schedule.EndOfDay, false, false, 1, false).Where(m => !DomainLogicHelper.IsTaskMovement(m.MovimentType)).OrderBy(m => m.Date).ToList();
                            if (all.Count > 0)
                            {
                                DateTime firstDate = all[0].Date;
                                DateTime lastDate = all[all.Count - 1].Date;

                                if (movementDate <= firstDate)
                                {
                                    isTimeMoviment = true;
                                    newMovementType = 1;

                                    // When this movement takes the first position, the previous
                                    // first movement is demoted if it had InsertType 1. firstDate
                                    // != lastDate keeps a day with a single time from losing it,
                                    // and movementDate != firstDate keeps the movement from
                                    // demoting a same-instant entry.
                                    if (all[0].InsertType == 1 && firstDate != lastDate && movementDate != firstDate)
                                    {
                                        Guid id = all[0].IdMoviments;
                                        MovementDto? movementDb = _logic.CrudService.Get<MovementDto>(id);

                                        if (movementDb is not null)
                                        {
                                            movementDb.InsertType = 0;
                                            movementDb.IsTimeMoviment = false;
                                            movementDb.IsAccessMoviment = true;
                                            movementDb.MovimentType = AppIdentifiers.idMovimentsTypeAccessAllowed;
                                            _logic.CrudService.Update<MovementDto>(movementDb);
                                        }

                                    }
                                }
                                else if (movementDate >= lastDate)
                                {
                                    // This mirrors the first-position case for the last movement
                                    // of the day, demoting the previous last one under the same
                                    // conditions.
                                    isTimeMoviment = true;
                                    newMovementType = 1;

                                    if (all[all.Count - 1].InsertType == 1 && firstDate != lastDate && movementDate != lastDate)
                                    {
                                        Guid id2 = all[all.Count - 1].IdMoviments;
                                        MovementDto? movementDb2 = _logic.CrudService.Get<MovementDto>(id2);

                                        if (movementDb2 is not null)
                                        {
                                            movementDb2.InsertType = 0;
                                            movementDb2.IsTimeMoviment = false;
                                            movementDb2.IsAccessMoviment = true;
                                            movementDb2.MovimentType = AppIdentifiers.idMovimentsTypeAccessAllowed;
                                            _logic.CrudService.Update<MovementDto>(movementDb2);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // With no movements found for the day, this one is kept as a time
                                // movement with InsertType 1.
                                isTimeMoviment = true;
                                newMovementType = 1;
                            }

                            if (!isTimeMoviment)
                            {
                                // Access-only movements get the access-allowed type; time
                                // movements keep the type passed in.
                                movementType = AppIdentifiers.idMovimentsTypeAccessAllowed;
                            }

                            // The final classification is written in one update: InsertType, both
                            // flags and the type.
                            Guid idMovement3 = Guid.Parse(idMovement);
                            MovementDto? movementDb3 = _logic.CrudService.Get<MovementDto>(idMovement3);

                            if (movementDb3 is not null)
                            {
                                movementDb3.InsertType = newMovementType;
                                movementDb3.IsTimeMoviment = isTimeMoviment;
                                movementDb3.IsAccessMoviment = isAccessMoviment;
                                movementDb3.MovimentType = movementType;
                                _logic.CrudService.Update<MovementDto>(movementDb3);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The inner catch logs and swallows, so the outer catch never sees errors
                        // from this branch.
                        Log.Error("", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("", ex);
            }

            // The id is returned even when a later step failed and was only logged.
            return idMovement;
        }
        /// <summary>
        /// Returns the employee's non-task movements for the schedule day of date, ordered by time;
        /// the given start and stop are used only when no schedule exists for that day, and an
        /// empty list is returned on any error.
        /// </summary>
        public List<MovementDto> GetMovimentsFromDate(DateTime date, string idEmployees, bool needCheckSchedule, DateTime hourToChangeDaySchedule, DateTime start, DateTime stop, bool startPreviousDay, ref DataTable dtSchedule)
        {
            List<MovementDto> movimentsList = null;

            try
            {
                // Schedules are loaded from two days before to the end of two days after, but only
                // the entry keyed by date.Date is used.
                Dictionary<DateTime, ScheduleDto> dictSchedule = GetSchedulesDictionary(Guid.Parse(idEmployees), date.AddDays(-2), AppConstants.GetEndDay(date.AddDays(2)));

                if (dictSchedule.ContainsKey(date.Date))
                {
                    // The schedule's own day bounds replace the start and stop given by the
                    // caller.
                    start = dictSchedule[date.Date].StartOfDay;
                    stop = dictSchedule[date.Date].EndOfDay;
                }

                var listMoviements = _logic.MovementRepository.GetList(new List<Guid>() { Guid.Parse(idEmployees) }, start, stop, false, false, 1, false);

                movimentsList = listMoviements.Where(m => !DomainLogicHelper.IsTaskMovement(m.MovimentType)).OrderBy(m => m.Date).ToList();
            }
            catch (Exception ex)
            {
                Log.Error("", ex);
            }

            // movimentsList is null only if an exception happened before the assignment; callers
            // then get an empty list.
            return movimentsList ?? new List<MovementDto>();
        }
        /// <summary>
        /// Checks movements parameters and performs corrective actions if necessary.
        /// </summary>
        /// <param name="idEmployees">The ID of the employee</param>
        /// <param name="workCode">The work code</param>
        /// <param name="date">The date</param>
        /// <param name="idDevices">The ID of the device</param>
        /// <param name="latitude">The latitude coordinate</param>
        /// <param name="longitude">The longitude coordinate</param>
        /// <param name="schedule">The schedule</param>
        /// <param name="approved">Indicates whether the movement is approved</param>
        public void CheckMovementsParameters(string idEmployees, string workCode, DateTime date, string idDevices, string latitude, string longitude, ScheduleDto schedule, bool approved)
        {
            try
            {
                // Nothing is done for movements that are not approved.
                if (!approved)
                {
                    return;
                }

                if (schedule is null)
                {
                    // Without a schedule, one is resolved from the movement's employee and date; a
                    // non-Guid idEmployees lands in the catch below.
                    schedule = GetScheduleFromMovementDate(Guid.Parse(idEmployees), date);
                }

                List<MovementDto> allFromDay = _logic.MovementRepository.GetList(new List<Guid>() { Guid.Parse(idEmployees) }, schedule.StartOfDay, schedule.EndOfDay, true, false, 1, false);


                /* Checks controlo inicio assiduidade before first code work code */
                if (_logic.Parameters.ParametersDto.AutomaticStartAssiduity && DomainLogicHelper.IsWorkCodeMovement(workCode))
                {
                    // Work codes that parse to an integer from -1 to 10 count here, while the next
                    // filter takes non-numeric codes or codes above 10; an integer below -1, e.g.
                    // -5, matches neither filter.
                    List<MovementDto>? allFromDayWorkCodeBeforeDate = allFromDay.Where(x => (int.TryParse(x.WorkCode, out int outInt) && outInt >= -1 && outInt <= 10) && x.Date >= schedule.StartOfDay && x.Date < date).ToList();

                    // Only when the day has no earlier movement of either kind is an automatic
                    // start inserted one second before, e.g. a work-code movement at 09:00:00 with
                    // nothing before it gives a start at 08:59:59.
                    if (allFromDayWorkCodeBeforeDate is not null && allFromDayWorkCodeBeforeDate.Count == 0)
                    {
                        List<MovementDto>? allFromDayBackOfficeCodeBeforeDate = allFromDay.Where(x => (!int.TryParse(x.WorkCode, out int outInt) || outInt > 10) && x.Date >= schedule.StartOfDay && x.Date < date).ToList();

                        if (allFromDayBackOfficeCodeBeforeDate is not null && allFromDayBackOfficeCodeBeforeDate.Count == 0)
                        {
                            DateTime startWordDayMovDate = date.AddSeconds(-1);
                            
                            // The duplicate check keeps a second start from being inserted at the
                            // same second when this runs again.
                            if (!IsDuplicatedMoviment(startWordDayMovDate, idEmployees, false))
                            {
                                AddMovementDto(startWordDayMovDate, Guid.Parse(idEmployees), MovementSource.App, null, null, "", false, true, "Inicio de assiduidade automático", null, "0", 1, null, "", 0, Conversions.GetDouble(latitude, 0), Conversions.GetDouble(longitude, 0), 0, true, "", null, null, -1, true, false, true, -1, "", "", "", "", "", false, "", false, null, false, false, null, false);
                            }
                        }
                    }
                    else
                    {
                        // Here the earlier list has at least one entry, so LastOrDefault is not
                        // null; "last" follows the order of allFromDay as returned.
                        MovementDto lastWorkCodeMovementBeforeDate = allFromDayWorkCodeBeforeDate.LastOrDefault();
                        
                        // After an exit, a new automatic start is inserted unless a back-office
                        // movement already lies between that exit and this movement.
                        if (DomainLogicHelper.IsExitMovement(lastWorkCodeMovementBeforeDate.MovimentType, false))
                        {
                            DateTime lastMovimentDate = lastWorkCodeMovementBeforeDate.Date;

                            List<MovementDto>? allFromDayBackOfficeCodeBeforeDate = allFromDay.Where(x => (!int.TryParse(x.WorkCode, out int outInt) || outInt > 10) && x.Date > lastMovimentDate && x.Date < date).ToList();

                            if (allFromDayBackOfficeCodeBeforeDate is not null && allFromDayBackOfficeCodeBeforeDate.Count == 0)
                            {
                                DateTime startDateMovement = date.AddSeconds(-1);
                                
                                if (!IsDuplicatedMoviment(startDateMovement, idEmployees, false))
                                {
                                    AddMovementDto(startDateMovement, Guid.Parse(idEmployees), MovementSource.App, null, null, "", false, true, "Inicio de assiduidade automático", null, "0", 1, null, "", 0, Conversions.GetDouble(latitude, 0), Conversions.GetDouble(longitude, 0), 0, true, "", null, null, -1, true, false, true, -1, "", "", "", "", "", false, "", false, null, false, false, null, false);
                                }
                            }
                        }
                    }
                }

                /* Checks fecho tarefa automatico */
                if (_logic.Parameters.ParametersDto.AutomaticCloseTask && !DomainLogicHelper.IsWorkCodeMovement(workCode))
                {
                    DeviceDto device = _logic.CrudService.Get<DeviceDto>(Guid.Parse(idDevices));

                    if (device != null && device.IsTimeDevice)
                    {
                        // When the last movement before this one opened a task or an exterior-work
                        // exit, a task stop with the same work code is inserted one second
                        // earlier; this insert has no duplicate check.
                        MovementDto lastMovimentBeforeDate = allFromDay.LastOrDefault(m => m.Date < date);

                        if (lastMovimentBeforeDate is not null && DomainLogicHelper.IsWorkCodeMovement(lastMovimentBeforeDate.WorkCode))
                        {
                            if (lastMovimentBeforeDate.MovimentType == AppIdentifiers.idMovimentsTypeTaskStart ||
                                lastMovimentBeforeDate.MovimentType == AppIdentifiers.idMovimentsTypeExitToExteriorWork)
                            {
                                DateTime stopMovDate = date.AddSeconds(-1);
                                
                                AddMovementDto(stopMovDate, Guid.Parse(idEmployees), MovementSource.App, AppIdentifiers.idMovimentsTypeTaskStop, null, "", false, true, "Fecho de tarefa automático com movimento de assiduidade", null, lastMovimentBeforeDate.WorkCode, 1, null, "", 0, Conversions.GetDouble(latitude, 0), Conversions.GetDouble(longitude, 0), 0, true, "", null, null, -1, true, false, true, -1, "", "", "", "", "", false, "", false, null, false, false, null, false);
                            }
                        }

                        // Open task records are gathered both by who started them and by
                        // IdEmployees; the union is de-duplicated by record id.
                        List<TaskManagementEmployeeOrMachineMovementDto> managementEmployeeMovements = _logic.CrudService.GetByFilters<TaskManagementEmployeeOrMachineMovementDto>(new List<CrudFilter>()
                            {
                                CrudFilter.Equal("IdEmployeesThatStarted", Guid.Parse(idEmployees)),
                                CrudFilter.Equal("Done", false)
                            }).ToList();

                        List<TaskManagementEmployeeOrMachineMovementDto> managementMachineMovements = _logic.CrudService.GetByFilters<TaskManagementEmployeeOrMachineMovementDto>(new List<CrudFilter>()
                            {
                                CrudFilter.Equal("IdEmployees", Guid.Parse(idEmployees)),
                                CrudFilter.Equal("Done", false)
                            }).ToList();

                        List<Guid> ids = managementEmployeeMovements.Select(x => x.IdTaskManagementEmployeesOrMachinesMovements).Union(managementMachineMovements.Select(x => x.IdTaskManagementEmployeesOrMachinesMovements)).Distinct().ToList();

                        foreach (Guid mov in ids)
                        {
                            TaskManagementEmployeeOrMachineMovementDto update = _logic.CrudService.Get<TaskManagementEmployeeOrMachineMovementDto>(mov);

                            if (update is not null)
                            {
                                // Each open record is closed one second before this movement and
                                // stamped with local time, with this employee as finisher.
                                update.EndDate = date.AddSeconds(-1);
                                update.UpdatedAt = DateTime.Now;
                                update.Done = true;
                                update.IdEmployeesThatFinished = Guid.Parse(idEmployees);
                                update.OnBreak = false;

                                _logic.CrudService.Update(update);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string info = MethodBase.GetCurrentMethod().Name;

                // Errors are logged with the client id prefix when one is set, and are not
                // rethrown.
                Log.Error((_logic.ClientId != "" ? _logic.ClientId + " " : "") + "Error on " + info + ": " + ex.Message + " | StackTrace: " + ex.StackTrace);
            }
        }
        /// <summary>
        /// Calculates the total package hours for an employee on a specific date.
        /// </summary>
        /// <param name="idEmployee">The ID of the employee.</param>
        /// <param name="date">The date for which to calculate the total package hours.</param>
        /// <returns>The total package hours for the employee on the specified date.</returns>
        public int GetTotalPackageHours(Guid idEmployee, DateTime date)
        {
            EmployeeDto employeeDto = _logic.CrudService.Get<EmployeeDto>(idEmployee);

            var parameters = GetEmployeeParametersDto(employeeDto);

            DateTime firstDayOfMonth = new(date.Year, date.Month, 1);
            // The window runs from the first day of the month at midnight to the month's last
            // second, e.g. any date in a 30-day month gives day 1 00:00:00 to day 30 23:59:59.
            DateTime lastDayOfMonth = firstDayOfMonth.AddMonths(1).AddSeconds(-1);

            List<HourPackageResumeDto> listHourPackages = _logic.HourPackageRepository.GetHourPackageResumeListDto(new List<Guid>() { employeeDto.IdEmployees }, firstDayOfMonth, lastDayOfMonth);

            // Negative limits are passed as -Math.Abs, so a stored 120 or -120 both become -120.
            return GetTotalHourPackage(employeeDto, date, listHourPackages, parameters.HourPackageMaxMonthMinutes, parameters.HourPackageMaxMonthPass, parameters.HourPackageMaxQuarterPass, -Math.Abs(parameters.HourPackageMaxMonthMinutesNegative), parameters.HourPackageMaxYearMinutes, parameters.HourPackageYearTransitionMinutes, -Math.Abs(parameters.HourPackageMaxYearMinutesNegative));
        }
        /// <summary>
        /// Gathers the employee, their parameters, the schedule of the date, the day's first work
        /// resume and the absences, then passes them to the overload that does the calculation.
        /// </summary>
        public bool ResumePackageHours(Guid idEmployee, DateTime date)
        {
            EmployeeDto employeeDto = _logic.CrudService.Get<EmployeeDto>(idEmployee);

            var parameters = GetEmployeeParametersDto(employeeDto);
            List<Guid> listIdEmployees = new() { idEmployee };
            
            ScheduleDto schedInfoFromDate = GetScheduleFromDate(idEmployee, date);

            // The work resume filter uses calendar-day bounds, from date.Date to one second before
            // the next day; FirstOrDefault yields null when no resume exists.
            WorkResumeDto FirstWorkResume = _logic.CrudService.GetByFilters<WorkResumeDto>(new List<CrudFilter>()
            {
                CrudFilter.In(nameof(WorkResumeDto.IdEmployee), listIdEmployees),
                CrudFilter.Between(nameof(WorkResumeDto.Date), date.Date, date.Date.AddDays(1).AddSeconds(-1))
            }).OrderBy(x=>x.IdEmployee).ThenBy(x=>x.Date).FirstOrDefault();

#pragma warning disable CS1998
            // Absences use the schedule's day bounds, which can differ from the calendar-day
            // bounds used for the work resume above.
            List<AbsenceWithReasonDto>? absences = _logic.AbsenceRepository.GetAbsencesWithReasonListDto(listIdEmployees, schedInfoFromDate.StartOfDay, schedInfoFromDate.EndOfDay, null, 0, 1, false);
#pragma warning restore CS1998
            return ResumePackageHours(date, employeeDto, schedInfoFromDate, FirstWorkResume, parameters, absences);
        }
    }
}
