/*
 * Records a device movement for an employee and returns the new movement's id as a string, or "-1"
 * when the same employee already has a movement at that date or a step throws. Before saving, a
 * work-code entry that arrives after the scheduled entry hour, or a work-code exit before the
 * scheduled exit hour, can first create an absence with a reason covering the gap. The device
 * record and its type then decide whether the movement counts for time, for access or for both. In
 * one mode this step also turns earlier movements of the same day into access-only ones. Finally,
 * the approval parameters and the schedule decide whether the movement is saved as approved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using track.application.Dtos.Aggregates;
using track.application.Helpers;
using track.application.Interfaces;
using track.domain;
using track.domain.Entities;
using track.domain.Enums;
using track.infrastructure.logging;

namespace track.application.Logic
{
    public partial class Core
    {
        /// <summary>
        /// idEmployee, idSchedule and idDevice are Guid strings read with Guid.Parse. A malformed
        /// value throws inside the try, and the method returns "-1". reasonDto is only read in the
        /// work-code absence branch, and that branch is skipped when it is null.
        /// </summary>
        public string AddMovement(DateTime date, string idEmployee, string employeeName, string idSchedule, Guid moveType, string idDevice, string photo, string infoString, string workCode, int tnaEvent, ReasonDto reasonDto = null, string justification = "")
        {
            try
            {
                // The duplicate check runs first. A duplicate skips everything, including absence
                // creation, and falls through to return "-1".
                if (!IsDuplicatedMoviment(date, idEmployee, true))
                {
                    bool addTimeMoviment = true;
                    bool addAccessMoviment = true;
                    bool allMovsTimeAndAccess = false;
                    bool isAccessDevice = true;
                    bool isTimeDevice = true;

                    // Automatic absence creation applies only to work-code movements that carry a
                    // reason and belong to a real schedule, meaning neither the generic schedule
                    // id nor "-1".
                    if (DomainLogicHelper.IsWorkCodeMovement(workCode))
                    {
                        if (idSchedule != AppIdentifiers.idSchedules.ToString() && idSchedule != "-1" && reasonDto != null)
                        {
                            ScheduleDto scheduleDto = _logic.CrudService.Get<ScheduleDto>(Guid.Parse(idSchedule));
                            DateTime limiteInferior = new DateTime(date.Year, date.Month, date.Day, 0, 0, 0);
                            limiteInferior = new DateTime(date.Year, date.Month, date.Day, 0, 0, 0);
                            // The working day starts at HourToChangeDay on the movement's calendar
                            // day, or a day earlier with StartPreviousDay. A change hour of 05:30
                            // gives a window from 05:30 to 05:29:59 the next day. With
                            // StartPreviousDay, the window runs from 05:30 the day before to
                            // 05:29:59 on the movement's day.
                            limiteInferior = limiteInferior.AddHours(scheduleDto.HourToChangeDay.Hour).AddMinutes(scheduleDto.HourToChangeDay.Minute);
                            if (scheduleDto.StartPreviousDay)
                            {
                                limiteInferior = limiteInferior.AddDays(-1);
                            }
                            DateTime limiteSuperior = limiteInferior.AddDays(1).AddSeconds(-1);
                            DateTime entryHour = new DateTime(date.Year, date.Month, date.Day, scheduleDto.EntryHour.Hour, scheduleDto.EntryHour.Minute, scheduleDto.EntryHour.Second);
                            DateTime startEntryHour = new DateTime(date.Year, date.Month, date.Day, scheduleDto.StartEntryHour.Hour, scheduleDto.StartEntryHour.Minute, scheduleDto.StartEntryHour.Second);
                            DateTime stopEntryHour = new DateTime(date.Year, date.Month, date.Day, scheduleDto.StopEntryHour.Hour, scheduleDto.StopEntryHour.Minute, scheduleDto.StopEntryHour.Second);
                            DateTime exitHour = new DateTime(date.Year, date.Month, date.Day, scheduleDto.ExitHour.Hour, scheduleDto.ExitHour.Minute, scheduleDto.ExitHour.Second);
                            DateTime startExitHour = new DateTime(date.Year, date.Month, date.Day, scheduleDto.StartExitHour.Hour, scheduleDto.StartExitHour.Minute, scheduleDto.StartExitHour.Second);
                            DateTime stopExitHour = new DateTime(date.Year, date.Month, date.Day, scheduleDto.StopExitHour.Hour, scheduleDto.StopExitHour.Minute, scheduleDto.StopExitHour.Second);

                            // An entry creates an absence only if it is the first non-task
                            // movement of the working day. That is checked from the window start
                            // up to one second before the movement.
                            if (DomainLogicHelper.IsEntryMovement(moveType, false))
                            {
                                List<MovementDto> movements = _logic.MovementRepository.GetList(new List<Guid> { Guid.Parse(idEmployee) }, limiteInferior, date.AddSeconds(-1), false, false, 1);
                                if (movements.Where(m => !DomainLogicHelper.IsTaskMovement(m.MovimentType)).ToList().Count == 0)
                                {
                                    DateTime limiteEntradaAutomatica = entryHour;
                                    // Only late entries create an absence. With entry hour 09:00
                                    // and a movement at 09:20, absences are searched from 08:50 to
                                    // 09:30. If none exist and the reason contingent check returns
                                    // an empty string, an absence from 09:00 to 09:20 is stored
                                    // with the reason.
                                    if (date > limiteEntradaAutomatica)
                                    {
                                        // Coloca tolerância de -10 até +10 para não duplicar caso tenha pego as 2 batidas no arquivo (entrada e anterior saída alguns minutos depois da entrada).
                                        DateTime tolerenciaInferior = limiteEntradaAutomatica.AddMinutes(-10);
                                        DateTime tolerenciaSuperior = date.AddMinutes(10);
                                        List<AbsenceWithReasonDto> UsersAbsencesList = _logic.AbsenceRepository.GetAbsencesWithReasonListDto(new List<Guid> { Guid.Parse(idEmployee) }, tolerenciaInferior, tolerenciaSuperior);

                                        // Any absence that already overlaps the widened range
                                        // blocks creation, so a re-imported pair of punches does
                                        // not produce a second absence.
                                        if (UsersAbsencesList == null || UsersAbsencesList.Count == 0)
                                        {
                                            if (CheckReasonsContingent(idEmployee, "", reasonDto.IdReasons.ToString(), limiteEntradaAutomatica, date, false, true, false) == "")
                                            {
                                                List<Guid> duplicatedAbsences;
                                                ProcessAbsencesToDB(Guid.Parse(idEmployee), limiteEntradaAutomatica, date, reasonDto.IdReasons, "", true, true, Guid.Empty, false, "", true, true, out duplicatedAbsences);
                                            }
                                        }
                                    }
                                }
                            }
                            else if (DomainLogicHelper.IsExitMovement(moveType, false))
                            {
                                List<MovementDto> movements = _logic.MovementRepository.GetList(new List<Guid> { Guid.Parse(idEmployee) }, date.AddSeconds(1), limiteSuperior, false, false, 1);
                                if (movements.Where(m => !DomainLogicHelper.IsTaskMovement(m.MovimentType)).ToList().Count == 0)
                                {
                                    DateTime limiteSaidaAutomatica = exitHour;
                                    if (date < limiteSaidaAutomatica)
                                    {
                                        // Coloca tolerância de -10 até +10 para não duplicar caso tenha pego as 2 batidas no arquivo (saída e anterior entrada alguns minutos depois da saída).
                                        DateTime tolerenciaInferior = date.AddMinutes(-10);
                                        DateTime tolerenciaSuperior = limiteSaidaAutomatica.AddMinutes(10);
                                        List<AbsenceWithReasonDto> UsersAbsencesList = _logic.AbsenceRepository.GetAbsencesWithReasonListDto(new List<Guid> { Guid.Parse(idEmployee) }, tolerenciaInferior, tolerenciaSuperior);

                                        if (UsersAbsencesList == null || UsersAbsencesList.Count == 0)
                                        {
                                            if (CheckReasonsContingent(idEmployee, "", reasonDto.IdReasons.ToString(), date, limiteSaidaAutomatica, false, true, false) == "")
                                            {
                                                List<Guid> duplicatedAbsences;
                                                ProcessAbsencesToDB(Guid.Parse(idEmployee), date, limiteSaidaAutomatica, reasonDto.IdReasons, "", true, true, Guid.Empty, false, "", true, true, out duplicatedAbsences);
                                            }
                                        }
                                    }
                                }
                            }

                        }
                    }

                    addTimeMoviment = true;
                    addAccessMoviment = true;
                    allMovsTimeAndAccess = false;
                    isAccessDevice = true;
                    isTimeDevice = true;

                    // When the device is not found, the defaults stand: generic device type, time
                    // and access flags both true, and AllMovsTimeAndAccess false. The general
                    // branch below then applies.
                    DeviceDto deviceDto = _logic.CrudService.Get<DeviceDto>(Guid.Parse(idDevice));

                    Guid idDeviceType = AppIdentifiers.idDevicesType;

                    if (deviceDto != null)
                    {
                        idDeviceType = deviceDto.Type;
                        isAccessDevice = deviceDto.IsAccessDevice;
                        isTimeDevice = deviceDto.IsTimeDevice;
                        allMovsTimeAndAccess = deviceDto.AllMovsTimeAndAccess;
                    }

                    // insertType stays 0 unless the general branch marks the movement as the
                    // current first or last of the working day, where it becomes 1.
                    int insertType = 0;

                    // Suprema
                    if (idDeviceType == AppIdentifiers.idDevicesTypeSuprema2 ||
                        idDeviceType == AppIdentifiers.idDevicesTypeSupremaBioEntry ||
                        idDeviceType == AppIdentifiers.idDevicesTypeSupremaBioEntryW ||
                        idDeviceType == AppIdentifiers.idDevicesTypeSupremaBiolite ||
                        idDeviceType == AppIdentifiers.idDevicesTypeSupremaBiostation ||
                        idDeviceType == AppIdentifiers.idDevicesTypeSupremaBiostation2 ||
                        idDeviceType == AppIdentifiers.idDevicesTypeSupremaDStation ||
                        idDeviceType == AppIdentifiers.idDevicesTypeSupremaFacestation ||
                        idDeviceType == AppIdentifiers.idDevicesTypeSupremaXPass ||
                        idDeviceType == AppIdentifiers.idDevicesTypeSupremaXPassSlim ||
                        idDeviceType == AppIdentifiers.idDevicesTypeSupremaXStation)
                    {
                        // For this device family the event code decides the kind. A negative code
                        // counts for both time and access. Codes 0 and 1, or a time-only device,
                        // count for time only. Any other code counts for access only.
                        if (tnaEvent < 0)
                        {
                            addTimeMoviment = true;
                            addAccessMoviment = true;
                        }
                        else if (tnaEvent == 0 || tnaEvent == 1 || (isTimeDevice && !isAccessDevice))
                        {
                            addTimeMoviment = true;
                            addAccessMoviment = false;
                        }
                        else
                        {
                            addTimeMoviment = false;
                            addAccessMoviment = true;
                        }
                    }
                    // General
                    else
                    {
                        // Other devices take the kinds straight from the device flags. The rules
                        // below only run when the device is both a time and an access device.
                        addTimeMoviment = isTimeDevice;
                        addAccessMoviment = isAccessDevice;

                        try
                        {
                            if (addTimeMoviment && addAccessMoviment)
                            {
                                if (_logic.Parameters.ParametersDto.AccessTimeMovimentWithWorkCode)
                                {
                                    // With the work-code parameter on, a work code other than "0",
                                    // "1", "" or "-1" turns the movement into an access-allowed
                                    // movement that does not count for time.
                                    if (workCode != "0" && workCode != "1" && workCode != "" && workCode != "-1")
                                    {
                                        addTimeMoviment = false;
                                        moveType = AppIdentifiers.idMovimentsTypeAccessAllowed;
                                    }
                                    else
                                    {
                                        addTimeMoviment = true;
                                    }
                                }
                                else
                                {
                                    // Without AllMovsTimeAndAccess, the movement starts as
                                    // access-only and becomes a time movement only if one of the
                                    // rules below allows it.
                                    if (!allMovsTimeAndAccess)
                                    {
                                        addTimeMoviment = false;
                                        // With no real schedule, the working day is the calendar
                                        // day from midnight to 23:59:59.
                                        DateTime limiteInferior = new DateTime(date.Year, date.Month, date.Day, 0, 0, 0);
                                        if (idSchedule != AppIdentifiers.idSchedules.ToString() && idSchedule != "-1")
                                        {
                                            ScheduleDto scheduleDto = _logic.CrudService.Get<ScheduleDto>(Guid.Parse(idSchedule));
                                            limiteInferior = new DateTime(date.Year, date.Month, date.Day, 0, 0, 0);
                                            limiteInferior = limiteInferior.AddHours(scheduleDto.HourToChangeDay.Hour).AddMinutes(scheduleDto.HourToChangeDay.Minute);
                                            if (scheduleDto.StartPreviousDay)
                                            {
                                                limiteInferior = limiteInferior.AddDays(-1);
                                            }
                                        }
                                        DateTime limiteSuperior = limiteInferior.AddDays(1).AddSeconds(-1);

                                        // TimeBetweenAccessMovs is a window in minutes. With 5 and
                                        // a movement at 10:00, the employee's movements from 09:55
                                        // to 10:05 on the same calendar date are read.
                                        if (_logic.Parameters.ParametersDto.TimeBetweenAccessMovs > 0)
                                        {
                                            List<MovementDto> movementsEmployeeList = _logic.MovementRepository.GetList(new List<Guid> { Guid.Parse(idEmployee) }, date.AddMinutes(-_logic.Parameters.ParametersDto.TimeBetweenAccessMovs), date.AddMinutes(_logic.Parameters.ParametersDto.TimeBetweenAccessMovs), false, false, 1)
                                                .Where(m => m.Date.Date == date.Date)
                                                .ToList();

                                            // If other movements fall in that window, each is
                                            // rewritten as an access-allowed, access-only movement
                                            // with InsertType 0, and the new one also stays
                                            // access-only. With none nearby, the new movement
                                            // counts for time.
                                            if (movementsEmployeeList.Count > 0)
                                            {
                                                foreach (var item in movementsEmployeeList)
                                                {
                                                    MovementDto movement = _logic.CrudService.Get<MovementDto>(item.IdMoviments);
                                                    if (movement != null)
                                                    {
                                                        movement.InsertType = 0;
                                                        movement.IsTimeMoviment = false;
                                                        movement.IsAccessMoviment = true;
                                                        movement.MovimentType = AppIdentifiers.idMovimentsTypeAccessAllowed;
                                                        _logic.CrudService.Update(movement);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                addTimeMoviment = true;
                                            }
                                        }
                                        else
                                        {
                                            // Apenas movimentos de entrada e saída
                                            List<MovementDto> movementsEmployeeList = _logic.MovementRepository.GetList(new List<Guid> { Guid.Parse(idEmployee) }, limiteInferior, limiteSuperior, true, false, 1).Where(m => !DomainLogicHelper.IsTaskMovement(m.MovimentType)).OrderBy(m => m.Date).ToList();
                                            // A movement between the current first and last
                                            // matches neither branch below, so it stays
                                            // access-only with insertType 0.
                                            if (movementsEmployeeList.Count > 0)
                                            {
                                                DateTime firstMovementDate = movementsEmployeeList[0].Date;
                                                DateTime lastMovementDate = movementsEmployeeList[movementsEmployeeList.Count - 1].Date;

                                                // A movement earlier than the current first becomes
                                                // the new first time movement with insertType 1. The
                                                // old first, if it was marked with InsertType 1, is
                                                // made access-only.
                                                if (date < firstMovementDate)
                                                {
                                                    addTimeMoviment = true;
                                                    insertType = 1;

                                                    // The first and last dates must differ. With a
                                                    // single movement, that movement is both boundaries,
                                                    // and changing it would drop the day's last time
                                                    // movement.
                                                    if (movementsEmployeeList[0].InsertType == 1 && firstMovementDate != lastMovementDate)
                                                    {
                                                        Guid id = movementsEmployeeList[0].IdMoviments;
                                                        MovementDto movement = _logic.CrudService.Get<MovementDto>(id);
                                                        if (movement != null)
                                                        {
                                                            movement.InsertType = 0;
                                                            movement.IsTimeMoviment = false;
                                                            movement.IsAccessMoviment = true;
                                                            movement.MovimentType = AppIdentifiers.idMovimentsTypeAccessAllowed;
                                                            _logic.CrudService.Update(movement);
                                                        }
                                                    }
                                                }
                                                else if (date > lastMovementDate)
                                                {
                                                    addTimeMoviment = true;
                                                    insertType = 1;

                                                    if (movementsEmployeeList[movementsEmployeeList.Count - 1].InsertType == 1 && firstMovementDate != lastMovementDate)
                                                    {
                                                        Guid id = movementsEmployeeList[movementsEmployeeList.Count - 1].IdMoviments;
                                                        MovementDto movement = _logic.CrudService.Get<MovementDto>(id);
                                                        if (movement != null)
                                                        {
                                                            movement.InsertType = 0;
                                                            movement.IsTimeMoviment = false;
                                                            movement.IsAccessMoviment = true;
                                                            movement.MovimentType = AppIdentifiers.idMovimentsTypeAccessAllowed;
                                                            _logic.CrudService.Update(movement);
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // With no movements yet in the working day, the new
                                                // movement is both first and last, so it counts for
                                                // time and is marked.
                                                addTimeMoviment = true;
                                                insertType = 1;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure while classifying is only logged. The flags keep the
                            // values they had when it failed, and the movement is still saved.
                            AppLog.Log.Error("", ex);
                        }
                    }

                    // Movements are approved by default. Approval is only checked against a
                    // schedule other than the generic schedule id.
                    bool approved = true;

                    if (idSchedule != AppIdentifiers.idSchedules.ToString())
                    {
                        bool requiredApprovalMovementsOutsideSchedule = _logic.Parameters.ParametersDto.RequiredApprovalMovementsOutsideSchedule;
                        EmployeeDto employee = _logic.AuxiliarTables.Employees.FirstOrDefault(x => x.IdEmployees == Guid.Parse(idEmployee));
                        if (employee != null)
                        {
                            // When the employee is found, their own parameters replace the global
                            // RequiredApprovalMovementsOutsideSchedule value.
                            requiredApprovalMovementsOutsideSchedule = GetEmployeeParametersDto(employee).RequiredApprovalMovementsOutsideSchedule;
                        }
                        if (requiredApprovalMovementsOutsideSchedule)
                        {
                            ScheduleDto scheduleDto = _logic.CrudService.Get<ScheduleDto>(Guid.Parse(idSchedule));
                            if (!scheduleDto.Isento) // No caso de Jornada Isenta, mesmo com o parâmetro do movimento fora do horário funciona "normalmente", por isto essa parte não é executada
                            {
                                DateTime movementDate = date;

                                DateTime limiteInferior = new DateTime(movementDate.Year, movementDate.Month, movementDate.Day, 0, 0, 0);
                                limiteInferior = new DateTime(movementDate.Year, movementDate.Month, movementDate.Day, 0, 0, 0);
                                limiteInferior = limiteInferior.AddHours(scheduleDto.HourToChangeDay.Hour).AddMinutes(scheduleDto.HourToChangeDay.Minute);
                                if (scheduleDto.StartPreviousDay)
                                {
                                    limiteInferior = limiteInferior.AddDays(-1);
                                }
                                DateTime limiteSuperior = limiteInferior.AddDays(1).AddSeconds(-1);

                                DateTime entryHourDate = new DateTime(movementDate.Year, movementDate.Month, movementDate.Day, scheduleDto.EntryHour.Hour, scheduleDto.EntryHour.Minute, scheduleDto.EntryHour.Second);
                                // The scheduled entry and exit hours are shifted by one day when
                                // needed so they fall inside the working-day window. This matters
                                // for schedules that cross midnight.
                                if (entryHourDate < limiteInferior)
                                {
                                    entryHourDate = entryHourDate.AddDays(1);
                                }

                                if (entryHourDate > limiteSuperior)
                                {
                                    entryHourDate = entryHourDate.AddDays(-1);
                                }

                                // Here StartEntryHour and StopExitHour are used as durations
                                // before entry and after exit. With entry 08:00, StartEntryHour
                                // 01:00, exit 17:00 and StopExitHour 02:00, movements from 07:00
                                // to 19:00 are accepted, and one at 19:30 is saved unapproved.
                                DateTime startEntryHourDate = entryHourDate.AddHours(-scheduleDto.StartEntryHour.Hour).AddMinutes(-scheduleDto.StartEntryHour.Minute).AddSeconds(-scheduleDto.StartEntryHour.Second);

                                DateTime exitHourDate = new DateTime(movementDate.Year, movementDate.Month, movementDate.Day, scheduleDto.ExitHour.Hour, scheduleDto.ExitHour.Minute, scheduleDto.ExitHour.Second);
                                if (exitHourDate < limiteInferior)
                                {
                                    exitHourDate = exitHourDate.AddDays(1);
                                }

                                if (exitHourDate > limiteSuperior)
                                {
                                    exitHourDate = exitHourDate.AddDays(-1);
                                }

                                DateTime stopExitHourDate = exitHourDate.AddHours(scheduleDto.StopExitHour.Hour).AddMinutes(scheduleDto.StopExitHour.Minute).AddSeconds(scheduleDto.StopExitHour.Second);

                                if (movementDate < startEntryHourDate || movementDate > stopExitHourDate)
                                {
                                    approved = false;
                                }
                                else if (moveType == AppIdentifiers.idMovimentsTypeEntryAfterBreak || moveType == AppIdentifiers.idMovimentsTypeExitForBreak)
                                {
                                    bool hasBreak = false;
                                    GetScheduleBreaks(scheduleDto);

                                    // Each break that does not contain the movement sets approved
                                    // false, and each one that does sets hasBreak. The movement
                                    // therefore ends approved when it falls in at least one break,
                                    // and also when the schedule has no breaks.
                                    foreach (BreakDto breakDto in scheduleDto.BreaksList)
                                    {
                                        if (movementDate < breakDto.StartEntryHourDate || movementDate > breakDto.StopExitHourDate)
                                        {
                                            approved = false;
                                        }
                                        else
                                        {
                                            hasBreak = true;
                                        }
                                    }

                                    if (hasBreak == true && approved == false)
                                    {
                                        approved = true;
                                    }
                                }
                            }
                        }
                    }

                    // The movement is saved with device as its source, attributed to the current
                    // user. It carries the work code, insert type, approval and time/access flags
                    // computed above, and the new record's id is returned.
                    Guid idMovement = AddMovementDto(date, Guid.Parse(idEmployee), MovementSource.Device, moveType, Guid.Parse(idDevice), photo, idUser: _logic.EmployeeDetails.User.IdUsers, workCode: workCode, infoString: infoString, insertType: insertType, approved: approved, isTimeMoviment: addTimeMoviment, isAccessMoviment: addAccessMoviment).Data.IdMoviments;

                    return idMovement.ToString();
                }
            }
            catch (Exception ex)
            {
                AppLog.Log.Error("", ex);
            }

            // This is reached after a duplicate or after any exception caught above.
            return "-1";
        }

    }
}
