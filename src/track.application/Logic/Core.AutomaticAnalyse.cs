/*
 * Decides which kind of attendance movement an incoming punch becomes, then either adds it with
 * AddMovement or, when the update flag is set, hands the chosen type to UpdateMovement. The choice
 * rests on three things: the previous movement's type and date, where the punch time falls against
 * the schedule's entry and exit windows, and two switches read from
 * _logic.Parameters.ParametersDto. On a working day with a schedule, Isento schedules are handled
 * first and the punch is then placed in one of five time windows; on any other day a simpler
 * toggle records extra hours. The method returns true when a movement was passed on for writing.
 * It returns false, after logging through AddLogInformation, when the previous type is not
 * recognised or a fixed-hour rule refuses the punch.
 */
using System;
using System.Linq;
using track.domain.Entities;
using track.application.Helpers;
using track.domain;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Net.Http;

namespace track.application.Logic
{
    public partial class Core
    {

        /// <summary>
        /// Each branch does one of two things: it calls one of UpdateMovement or AddMovement and
        /// returns true, or it logs and returns false with no movement passed on. schedule must not
        /// be null, because EmployeeHasSchedule is read first and IdSchedules is passed on every
        /// add, even on days without a schedule. Once a previous movement exists on a scheduled
        /// day, idEmployees must be a GUID string, since Guid.Parse throws FormatException
        /// otherwise. The update path always receives movementDate, while some add paths substitute
        /// the schedule's fixed entry or exit hour.
        /// </summary>
        private bool ProccessAutomaticAnalyseMovements(ScheduleDto schedule, bool isEmployeeOnVacations, bool isHoliday, string idEmployees,
            DateTime movementDate, MovementDto lastMovement, bool update, string nameEmployee, string idDevice, string workCode, int tnaEvent, ReasonDto reasonDto)
        {

            // The scheduled-day rules apply only when the schedule reports one for this employee
            // and the day is neither a vacation nor a holiday. Isento is tested before the
            // windows. The five window tests below (before entry, entry window, between windows,
            // exit window, after exit) cover every possible DateTime between them, so this block
            // always returns. The code after it therefore runs only when this condition is false.
            if (schedule.EmployeeHasSchedule && !isEmployeeOnVacations && !isHoliday)
            {
                
                    // With no previous movement the punch is always taken as the start of work,
                    // whatever the time of day and whatever the fixed-hour parameter says. This
                    // check comes before the repository query, so a first punch triggers no
                    // lookup.
                    if (lastMovement == null)
                    {

                        // The update flag selects between the two writers used throughout.
                        // UpdateMovement receives only the date, employee, type, schedule and
                        // reason. AddMovement also takes the employee name, the schedule id as
                        // text, the device, work code, event number and a readable description
                        // built from the punch.
                        if (update)
                        {
                            // UpdateMovement is never given the previous movement, the device or
                            // the work code in this method; it works only from these five
                            // arguments.
                            UpdateMovement(movementDate, idEmployees, AppIdentifiers.idMovimentsTypeEntryWork, schedule, reasonDto);
                        }
                        else
                        {
                            AddMovement(movementDate, idEmployees, nameEmployee, schedule.IdSchedules.ToString(), AppIdentifiers.idMovimentsTypeEntryWork, idDevice, string.Empty
                                , $"Employee -{nameEmployee} SCHEDULE IN on date: {movementDate}", workCode, tnaEvent, reasonDto,"");
                        }

                        return true;
                    }

                    // The previous movement's type drives every branch below. Its date is read
                    // only in the entry window, the between-windows span and the exit window, to
                    // tell whether that movement happened on or after the opening of the entry
                    // window.
                    var analyseEmployeeLastMovementType = lastMovement.MovimentType;
                    var analyseEmployeeLastMovementDate = lastMovement.Date;

                    // Asks the repository for this employee's movements from one second after the
                    // punch up to schedule.EndOfDay, so a movement at the punch's own second is
                    // not counted. The query runs before the window is known. Its result is used
                    // only to compute onlyThisMovement, and the remaining flag and number
                    // arguments are passed through unchanged.
                    var movementsToday = _logic.MovementRepository.GetList(new List<Guid>() { Guid.Parse(idEmployees) }
                                                           , movementDate.AddSeconds(1),schedule.EndOfDay
                                                           , false,false, 1
                                                           , false);

                    // DomainLogicHelper.IsTaskMovement filters out task movements, so
                    // onlyThisMovement is true when nothing, or nothing but task movements, lies
                    // after the punch. It is read only in the entry-window and between-windows
                    // branches. There, with no later attendance movement the exit is recorded as
                    // ExitWork; with a later one it is recorded as ExitForBreak.
                    bool onlyThisMovement = (movementsToday.Where(m => !DomainLogicHelper.IsTaskMovement(m.MovimentType)).ToList().Count == 0);

                    // An Isento schedule ignores every time window and both parameters, and the
                    // punch simply alternates with the previous movement, always dated at
                    // movementDate. This test comes first in the chain, so an Isento schedule
                    // never reaches the window rules below.
                    if (schedule.Isento)
                    {
                        // All three entry types are treated alike here, EntryExtraHours included;
                        // each of them becomes ExitWork, and no extra-hour exit type is produced.
                        if (analyseEmployeeLastMovementType == AppIdentifiers.idMovimentsTypeEntryWork
                            || analyseEmployeeLastMovementType == AppIdentifiers.idMovimentsTypeEntryAfterBreak
                            || analyseEmployeeLastMovementType == AppIdentifiers.idMovimentsTypeEntryExtraHours)
                        {
                            if (update)
                            {
                                UpdateMovement(movementDate, idEmployees, AppIdentifiers.idMovimentsTypeExitWork, schedule, reasonDto);
                            }
                            else
                            {
                                AddMovement(movementDate, idEmployees, nameEmployee, schedule.IdSchedules.ToString(), AppIdentifiers.idMovimentsTypeExitWork, idDevice
                                    , string.Empty, $"Employee -{nameEmployee} SCHEDULE OUT on date: {movementDate}",
                                    workCode, tnaEvent, reasonDto,"");
                            }

                            return true;
                        }
                        else if (analyseEmployeeLastMovementType == AppIdentifiers.idMovimentsTypeExitWork
                            || analyseEmployeeLastMovementType == AppIdentifiers.idMovimentsTypeExitForBreak
                            || analyseEmployeeLastMovementType == AppIdentifiers.idMovimentsTypeExitExtraHours)
                        {
                            // The three exit types, ExitForBreak included, all reopen the day with
                            // EntryWork, so neither EntryAfterBreak nor an extra-hour entry is
                            // ever produced on an Isento schedule.
                            if (update)
                            {
                                UpdateMovement(movementDate, idEmployees, AppIdentifiers.idMovimentsTypeEntryWork, schedule, reasonDto);
                            }
                            else
                            {
                                AddMovement(movementDate, idEmployees, nameEmployee, schedule.IdSchedules.ToString(), AppIdentifiers.idMovimentsTypeEntryWork, idDevice, string.Empty
                                        , $"Employee -{nameEmployee} SCHEDULE IN on date: {movementDate}"
                                        , workCode, tnaEvent, reasonDto,"");
                            }
                            return true;
                        }
                        else
                        {
                            // Any previous type outside these six is logged together with the
                            // employee id, and nothing is written; the caller receives false.
                            AddLogInformation($"UNABLE TO IDENTIFY MOVIMENT TYPE ({analyseEmployeeLastMovementType}) line 1773 . {idEmployees}", 1);
                            return false;
                        }
                    }
                    else if (movementDate < schedule.StartEntryHourDate)
                    {//Hora antes do entrada

                        // Punch earlier than schedule.StartEntryHourDate. Neither the fixed-hour
                        // parameter nor onlyThisMovement is read in this window, so every movement
                        // here is dated at the punch time on both paths. A previous plain or
                        // after-break entry is closed with ExitWork.
                        if (analyseEmployeeLastMovementType == AppIdentifiers.idMovimentsTypeEntryWork
                            || analyseEmployeeLastMovementType == AppIdentifiers.idMovimentsTypeEntryAfterBreak)
                        {

                            //Se for último registo de entrada, insere registo saida
                            if (update)
                            {
                                UpdateMovement(movementDate, idEmployees, AppIdentifiers.idMovimentsTypeExitWork, schedule, reasonDto);
                            }
                            else
                            {
                                AddMovement(movementDate, idEmployees, nameEmployee, schedule.IdSchedules.ToString(), AppIdentifiers.idMovimentsTypeExitWork, idDevice, string.Empty
                                    , $"Employee -{nameEmployee} work IN on date: {movementDate}", workCode, tnaEvent, reasonDto, "");
                            }

                            return true;

                        }
                        else if (DomainLogicHelper.IsExitMovement(analyseEmployeeLastMovementType))
                        {
                            // Which previous types count as exits is decided here by
                            // DomainLogicHelper.IsExitMovement, not by the explicit type lists
                            // used elsewhere, and this test runs before the EntryExtraHours check.
                            // After an exit, an early punch opens extra hours.
                            if (update)
                            {
                                // TypologyExtraHoursOnlyOnDaysWithoutSchedule is consulted
                                // wherever the scheduled-day block would produce an extra-hour
                                // type. When it is true the plain work type is used instead:
                                // EntryWork replaces EntryExtraHours and ExitWork replaces
                                // ExitExtraHours.
                                UpdateMovement(movementDate, idEmployees, _logic.Parameters.ParametersDto.TypologyExtraHoursOnlyOnDaysWithoutSchedule
                                    ? AppIdentifiers.idMovimentsTypeEntryWork : AppIdentifiers.idMovimentsTypeEntryExtraHours, schedule, reasonDto);
                            }
                            else
                            {
                                AddMovement(movementDate, idEmployees, nameEmployee, schedule.IdSchedules.ToString(), _logic.Parameters.ParametersDto.TypologyExtraHoursOnlyOnDaysWithoutSchedule
                                    ? AppIdentifiers.idMovimentsTypeEntryWork : AppIdentifiers.idMovimentsTypeEntryExtraHours, idDevice, string.Empty
                                    , $"Employee -{nameEmployee} ExtraHours IN on date: {movementDate}", workCode, tnaEvent, reasonDto, "");
                            }
                            return true;
                        }
                        else if (analyseEmployeeLastMovementType == AppIdentifiers.idMovimentsTypeEntryExtraHours)
                        {

                            //Se for último registo de entrada, insere registo saida extra hours
                            if (update)
                            {
                                // An open extra-hours entry before the window is closed with
                                // ExitExtraHours, or with ExitWork when the typology parameter is
                                // on. For example, with the entry window opening at 08:00, a
                                // previous EntryExtraHours at 06:00 and a punch at 07:30 give
                                // ExitExtraHours.
                                if (_logic.Parameters.ParametersDto.TypologyExtraHoursOnlyOnDaysWithoutSchedule)
                                {
                                    UpdateMovement(movementDate, idEmployees, AppIdentifiers.idMovimentsTypeExitWork, schedule, reasonDto);
                                }
                                else
                                {
                                    UpdateMovement(movementDate, idEmployees, AppIdentifiers.idMovimentsTypeExitExtraHours, schedule, reasonDto);
                                }
                            }
                            else
                            {
                                if (_logic.Parameters.ParametersDto.TypologyExtraHoursOnlyOnDaysWithoutSchedule)
                                {
                                    AddMovement(movementDate, idEmployees, nameEmployee, schedule.IdSchedules.ToString()
                                        , AppIdentifiers.idMovimentsTypeExitWork, idDevice, string.Empty
                                        , $"Employee -{nameEmployee} ExtraHours OUT on date: {movementDate}", workCode, tnaEvent, reasonDto, "");
                                }
                                else
                                {
                                    AddMovement(movementDate, idEmployees, nameEmployee, schedule.IdSchedules.ToString()
                                        , AppIdentifiers.idMovimentsTypeExitExtraHours, idDevice, string.Empty
                                        , $"Employee -{nameEmployee} ExtraHours OUT on date: {movementDate}", workCode, tnaEvent, reasonDto, "");
                                }
                            }
                            return true;
                        }
                        else
                        {
                            //mensagem log erro deve ser registo de saida uma vez que é o unico antes da entrada
                            AddLogInformation($"UNABLE TO IDENTIFY MOVIMENT TYPE ({analyseEmployeeLastMovementType}) line 1802 . {idEmployees}", 1);
                            // Reached only for a previous type that is neither a plain or
                            // after-break entry, nor accepted by IsExitMovement, nor
                            // EntryExtraHours; nothing is written.
                            return false;
                        }

                    }
                    else if (schedule.StartEntryHourDate <= movementDate && movementDate <= schedule.StopEntryHourDate)
                    {//Entre horario de entrada

                        // Punch inside the entry window, both ends inclusive. Here
                        // ScheduleEntryAndExitHourFixed matters: depending on the branch, an added
                        // movement is dated at schedule.EntryHourDate instead of the punch time,
                        // or the punch is refused outright.
                        if (analyseEmployeeLastMovementType == AppIdentifiers.idMovimentsTypeEntryWork
                            || analyseEmployeeLastMovementType == AppIdentifiers.idMovimentsTypeEntryAfterBreak)
                        {

                            // If the previous entry also fell inside this same window, the
                            // employee is already in, so the new punch is read as leaving rather
                            // than as another entry. Example: entry window 08:00–09:30, previous
                            // EntryWork at 08:02, punch at 08:40. Without fixed hours this becomes
                            // ExitWork or ExitForBreak, by onlyThisMovement; with fixed hours the
                            // punch is ignored.
                            if (schedule.StartEntryHourDate <= analyseEmployeeLastMovementDate && analyseEmployeeLastMovementDate <= schedule.StopEntryHourDate)
                            {
                                //Já se encontra dentro no interior do horario de trabalho e regista para a pausa
                                if (!_logic.Parameters.ParametersDto.ScheduleEntryAndExitHourFixed)
                                {
                                    if (update)
                                    {
                                        // onlyThisMovement chooses the exit kind here just as in
                                        // the between-windows rule: ExitWork when no later
                                        // attendance movement exists, ExitForBreak otherwise.
                                        if (onlyThisMovement)
                                            UpdateMovement(movementDate, idEmployees, AppIdentifiers.idMovimentsTypeExitWork, schedule, reasonDto);
                                        else
                                            UpdateMovement(movementDate, idEmployees, AppIdentifiers.idMovimentsTypeExitForBreak, schedule, reasonDto);
                                    }
                                    else
                                    {
                                        // On the add path both exit kinds carry the same
                                        // description text, so only the type argument
                                        // distinguishes them.
                                        if (onlyThisMovement)
                                        {
                                            AddMovement(movementDate, idEmployees, nameEmployee, schedule.IdSchedules.ToString(), AppIdentifiers.idMovimentsTypeExitWork
                                                , idDevice, string.Empty, $"Employee -{nameEmployee} Break OUT on date: {movementDate}",
                                                workCode, tnaEvent, reasonDto, "");
                                        }
                                        else
                                        {
                                            AddMovement(movementDate, idEmployees, nameEmployee, schedule.IdSchedules.ToString()
                                                , AppIdentifiers.idMovimentsTypeExitForBreak, idDevice, string.Empty, $"Employee -{nameEmployee} Break OUT on date: {movementDate}",
                                                workCode, tnaEvent, reasonDto, "");
                                        }

                                        // This log entry is written only on the add path, after
                                        // either kind of exit; the update path logs nothing here.
                                        AddLogInformation($"Break, out of break time.{idEmployees}", 1);
                                    }
                                    return true;
                                }
                                else
                                {
                                    // With fixed entry and exit hours, a second punch inside the
                                    // entry window is discarded. It is logged and false is
                                    // returned, and nothing is added or updated.
                                    AddLogInformation($"Application Core (NewMoviment) - Moviment ignored because parameter ScheduleEntryHourFixed is active and the employee already entry and can exit on the schedule entry hour. Employee({idEmployees})", -1);
                                    return false;
                                }
                            }
                            else
                            {
                                // The previous entry lies outside this window, before or after it,
                                // so a fresh EntryWork is recorded even though the previous
                                // movement was itself an entry.
                                if (_logic.Parameters.ParametersDto.ScheduleEntryAndExitHourFixed)
                                {
                                    if (update)
                                    {
                                        UpdateMovement(movementDate, idEmployees, AppIdentifiers.idMovimentsTypeEntryWork, schedule, reasonDto);
                                    }
                                    else
                                    {
                                        // With fixed hours the added entry is dated at
                                        // schedule.EntryHourDate instead of the punch time, and
                                        // its description shows that hour; UpdateMovement above
                                        // still receives movementDate. Example: a punch at 08:17
                                        // with EntryHourDate 08:00 is added at 08:00.
                                        AddMovement(schedule.EntryHourDate, idEmployees, nameEmployee, schedule.IdSchedules.ToString()
                                            , AppIdentifiers.idMovimentsTypeEntryWork, idDevice, string.Empty, $"Employee -{nameEmployee} Schedule IN on date: {schedule.EntryHourDate}",
                                            workCode, tnaEvent, reasonDto, "");
                                    }
                                }
                                else
                                {
                                    // Without fixed hours the entry keeps the punch time on both
                                    // paths.
                                    if (update)
                                    {
                                        UpdateMovement(movementDate, idEmployees, AppIdentifiers.idMovimentsTypeEntryWork, schedule, reasonDto);
                                    }
                                    else
                                    {
                                        AddMovement(movementDate, idEmployees, nameEmployee, schedule.IdSchedules.ToString()
                                            , AppIdentifiers.idMovimentsTypeEntryWork, idDevice, string.Empty, $"Employee -{nameEmployee} Schedule IN on date: {movementDate}",
                                            workCode, tnaEvent, reasonDto, "");
                                    }
                                }
                                return true;
                            }
                        }
                        else if (analyseEmployeeLastMovementType == AppIdentifiers.idMovimentsTypeExitWork
                            || analyseEmployeeLastMovementType == AppIdentifiers.idMovimentsTypeExitExtraHours)
                        {
                            // After a plain or extra-hours exit, a punch in the entry window
                            // starts work again with EntryWork. ExitForBreak is handled separately
                            // below, because its outcome depends on where the break began.
                            if (_logic.Parameters.ParametersDto.ScheduleEntryAndExitHourFixed)
                            {
                                if (update)
                                {
                                    UpdateMovement(movementDate, idEmployees, AppIdentifiers.idMovimentsTypeEntryWork, schedule, reasonDto);
                                }
                                else
                                {
                                    // The same dating at schedule.EntryHourDate on the add path as
                                    // in the branch above.
                                    AddMovement(schedule.EntryHourDate, idEmployees, nameEmployee, schedule.IdSchedules.ToString()
                                        , AppIdentifiers.idMovimentsTypeEntryWork, idDevice, string.Empty,
                                        $"Employee -{nameEmployee} Schedule IN on date: {schedule.EntryHourDate}", workCode, tnaEvent, reasonDto, "");
                                }
                            }
                            else
                            {
                                if (update)
                                {
                                    UpdateMovement(movementDate, idEmployees, AppIdentifiers.idMovimentsTypeEntryWork, schedule, reasonDto);
                                }
                                else
                                {
                                    AddMovement(movementDate, idEmployees, nameEmployee, schedule.IdSchedules.ToString()
                                        , AppIdentifiers.idMovimentsTypeEntryWork, idDevice, string.Empty
                                        , $"Employee -{nameEmployee} Schedule IN on date: {movementDate}",
                                        workCode, tnaEvent, reasonDto, "");
                                }
                            }
                            return true;
                        }
                        else if (analyseEmployeeLastMovementType == AppIdentifiers.idMovimentsTypeExitForBreak)
                        {
                            //regista para pausa
                            if (schedule.StartEntryHourDate <= analyseEmployeeLastMovementDate && analyseEmployeeLastMovementDate <= schedule.StopEntryHourDate)
                            {
                                // A break that began inside this same entry window is ended with
                                // EntryAfterBreak at the punch time, unless fixed hours are on, in
                                // which case the punch is refused.
                                if (!_logic.Parameters.ParametersDto.ScheduleEntryAndExitHourFixed)
                                {
                                    if (update)
                                    {
                                        UpdateMovement(movementDate, idEmployees, AppIdentifiers.idMovimentsTypeEntryAfterBreak, schedule, reasonDto);
                                    }
                                    else
                                    {
                                        AddMovement(movementDate, idEmployees, nameEmployee, schedule.IdSchedules.ToString()
                                            , AppIdentifiers.idMovimentsTypeEntryAfterBreak, idDevice, string.Empty,
                                            $"Employee -{nameEmployee} Schedule IN on date: {movementDate}", workCode, tnaEvent, reasonDto, "");
                                    }
                                    return true;
                                }
                                else
                                {
                                    // The refusal writes two log entries, the fixed-hour notice
                                    // and the unidentified-type message, then returns false; no
                                    // movement is written.
                                    AddLogInformation($"Application Core (NewMoviment) - Moviment ignored because parameter ScheduleEntryHourFixed is active and the employee already entry and can exit on the schedule entry hour. Employee({idEmployees})", -1);
                                    AddLogInformation($"UNABLE TO IDENTIFY MOVIMENT TYPE ({analyseEmployeeLastMovementType}) line 1871 . {idEmployees}", 1);
                                    return false;
                                }
                            }
                            else
                            {
                                // A break exit from outside the entry window is not paired with
                                // EntryAfterBreak. The punch starts work afresh with EntryWork,
                                // and with fixed hours the add path dates it at
                                // schedule.EntryHourDate.
                                if (_logic.Parameters.ParametersDto.ScheduleEntryAndExitHourFixed)
                                {
                                    if (update)
                                    {
                                        UpdateMovement(movementDate, idEmployees, AppIdentifiers.idMovimentsTypeEntryWork, schedule, reasonDto);
                                    }
                                    else
                                    {
                                        AddMovement(schedule.EntryHourDate, idEmployees, nameEmployee, schedule.IdSchedules.ToString()
                                            , AppIdentifiers.idMovimentsTypeEntryWork, idDevice, string.Empty, $"Employee -{nameEmployee} Schedule IN on date: {schedule.EntryHourDate}",
                                            workCode, tnaEvent, reasonDto, "");
                                    }
                                }
                                else
                                {
                                    if (update)
                                    {
                                        UpdateMovement(movementDate, idEmployees, AppIdentifiers.idMovimentsTypeEntryWork, schedule, reasonDto);
                                    }
                                    else
                                    {
                                        AddMovement(movementDate, idEmployees, nameEmployee, schedule.IdSchedules.ToString()
                                            , AppIdentifiers.idMovimentsTypeEntryWork, idDevice, string.Empty, $"Employee -{nameEmployee} Schedule IN on date: {movementDate}",
                                            workCode, tnaEvent, reasonDto, "");
                                    }
                                }
                                return true;
                            }
                        }
                        else if (analyseEmployeeLastMovementType == AppIdentifiers.idMovimentsTypeEntryExtraHours)
                        {
                            // An open extra-hours entry is closed here with ExitWork, never
                            // ExitExtraHours, so the typology parameter is not read. With fixed
                            // hours the add path dates that exit at schedule.EntryHourDate, so the
                            // recorded exit falls on the scheduled entry hour.
                            if (_logic.Parameters.ParametersDto.ScheduleEntryAndExitHourFixed)
                            {
                                if (update)
                                {
                                    UpdateMovement(movementDate, idEmployees, AppIdentifiers.idMovimentsTypeExitWork, schedule, reasonDto);
                                }
                                else
                                {
                                    AddMovement(schedule.EntryHourDate, idEmployees, nameEmployee, schedule.IdSchedules.ToString()
                                        , AppIdentifiers.idMovimentsTypeExitWork, idDevice, string.Empty,
                                        $"Employee -{nameEmployee} Schedule IN on date: {schedule.EntryHourDate}", workCode, tnaEvent, reasonDto, "");
                                }
                            }
                            else
                            {
                                if (update)
                                {
                                    UpdateMovement(movementDate, idEmployees, AppIdentifiers.idMovimentsTypeExitWork, schedule, reasonDto);
                                }
                                else
                                {
                                    AddMovement(movementDate, idEmployees, nameEmployee, schedule.IdSchedules.ToString()
                                        , AppIdentifiers.idMovimentsTypeExitWork, idDevice, string.Empty,
                                        $"Employee -{nameEmployee} Schedule IN on date: {movementDate}", workCode, tnaEvent, reasonDto, "");
                                }
                            }
                            return true;
                        }
                        else
                        {
                            // Any previous type other than the five named in this window ends here
                            // without writing.
                            AddLogInformation($"UNABLE TO IDENTIFY MOVIMENT TYPE ({analyseEmployeeLastMovementType}) line 1871 . {idEmployees}", 1);
                            return false;
                        }
                    }
                    else if (movementDate > schedule.StopEntryHourDate && movementDate < schedule.StartExitHourDate)
                    {//Entre horario de entrada e saida (pausa)

                        // Punch strictly after the entry window closes and strictly before the
                        // exit window opens. The fixed-hour parameter is not read anywhere in this
                        // span, so every movement is dated at the punch time. Any open entry,
                        // extra-hours included, is closed as ExitWork or ExitForBreak according to
                        // onlyThisMovement.
                        if (analyseEmployeeLastMovementType == AppIdentifiers.idMovimentsTypeEntryWork
                            || analyseEmployeeLastMovementType == AppIdentifiers.idMovimentsTypeEntryAfterBreak
                            || analyseEmployeeLastMovementType == AppIdentifiers.idMovimentsTypeEntryExtraHours)


                        {

                            //Se for último registo de entrada, insere registo break saida procedente de break obrigatório
                            //Ou insere registo de regime livre(pausa)

                            if (update)
                            {
                                // Example: previous EntryWork at 08:05, punch at 12:30 and a
                                // movement already stored at 13:30 give ExitForBreak. With nothing
                                // stored after 12:30, the result is ExitWork.
                                if (onlyThisMovement)
                                    UpdateMovement(movementDate, idEmployees, AppIdentifiers.idMovimentsTypeExitWork, schedule, reasonDto);
                                else
                                    UpdateMovement(movementDate, idEmployees, AppIdentifiers.idMovimentsTypeExitForBreak, schedule, reasonDto);
                            }
                            else
                            {
                                if (onlyThisMovement)
                                {
                                    AddMovement(movementDate, idEmployees, nameEmployee, schedule.IdSchedules.ToString()
                                        , AppIdentifiers.idMovimentsTypeExitWork, idDevice, string.Empty, $"Employee -{nameEmployee} Break OUT on date: {movementDate}",
                                        workCode, tnaEvent, reasonDto, "");
                                }
                                else
                                {
                                    AddMovement(movementDate, idEmployees, nameEmployee, schedule.IdSchedules.ToString()
                                        , AppIdentifiers.idMovimentsTypeExitForBreak, idDevice, string.Empty, $"Employee -{nameEmployee} Break OUT on date: {movementDate}",
                                        workCode, tnaEvent, reasonDto, "");
                                }

                            }
                            return true;
                        }
                        else if (analyseEmployeeLastMovementType == AppIdentifiers.idMovimentsTypeExitWork
                            || analyseEmployeeLastMovementType == AppIdentifiers.idMovimentsTypeExitExtraHours)
                        {

                            // After a plain or extra-hours exit, a punch in this span reopens work
                            // with EntryWork, not with a return from break.
                            if (update)
                            {
                                UpdateMovement(movementDate, idEmployees, AppIdentifiers.idMovimentsTypeEntryWork, schedule, reasonDto);
                            }
                            else
                            {
                                AddMovement(movementDate, idEmployees, nameEmployee, schedule.IdSchedules.ToString(), AppIdentifiers.idMovimentsTypeEntryWork
                                    , idDevice, string.Empty, $"Employee -{nameEmployee} Schedule IN on date: {movementDate}", workCode, tnaEvent, reasonDto, "");
                            }

                            return true;
                        }
                        else if (analyseEmployeeLastMovementType == AppIdentifiers.idMovimentsTypeExitForBreak)
                        {

                            //Se for último registo de saida de pausa, insere registo de entrada de trabalho ou entrada de pausa
                            if (schedule.StartEntryHourDate <= analyseEmployeeLastMovementDate)
                            {
                                // A break exit on or after the opening of the entry window is
                                // paired with EntryAfterBreak. One from before that point is
                                // treated in the else branch as a fresh start.
                                if (update)
                                {
                                    UpdateMovement(movementDate, idEmployees, AppIdentifiers.idMovimentsTypeEntryAfterBreak, schedule, reasonDto);
                                }
                                else
                                {
                                    AddMovement(movementDate, idEmployees, nameEmployee, schedule.IdSchedules.ToString()
                                        , AppIdentifiers.idMovimentsTypeEntryAfterBreak, idDevice, string.Empty, $"Employee -{nameEmployee} Break IN on date: {movementDate}", workCode, tnaEvent, reasonDto, "");
                                }

                                return true;
                            }
                            else
                            {
                                // Example: entry window opening at 08:00, previous ExitForBreak at
                                // 07:40 and a punch at 12:00. The break exit predates the window,
                                // so EntryWork is recorded instead of EntryAfterBreak.
                                if (update)
                                {
                                    UpdateMovement(movementDate, idEmployees, AppIdentifiers.idMovimentsTypeEntryWork, schedule, reasonDto);
                                }
                                else
                                {
                                    AddMovement(movementDate, idEmployees, nameEmployee, schedule.IdSchedules.ToString(), AppIdentifiers.idMovimentsTypeEntryWork
                                        , idDevice, string.Empty, $"Employee -{nameEmployee} Schedule IN on date: {movementDate}", workCode, tnaEvent, reasonDto, "");
                                }

                                return true;
                            }
                        }
                        else
                        {
                            // Unlisted previous types are logged and the punch is not recorded.
                            AddLogInformation($"UNABLE TO IDENTIFY MOVIMENT TYPE ({analyseEmployeeLastMovementType}) line 1925 . {idEmployees}", 1);
                            return false;
                        }
                    }
                    else if (schedule.StartExitHourDate <= movementDate && movementDate <= schedule.StopExitHourDate)
                    {//Entre horario de saida

                        // Punch inside the exit window, both ends inclusive. A previous plain or
                        // after-break entry is closed with ExitWork whether or not it happened
                        // after the entry window opened, because the two sub-branches below make
                        // identical calls. With fixed hours the add path dates the exit at
                        // schedule.ExitHourDate.
                        if (analyseEmployeeLastMovementType == AppIdentifiers.idMovimentsTypeEntryWork
                            || analyseEmployeeLastMovementType == AppIdentifiers.idMovimentsTypeEntryAfterBreak)
                        {

                            if (schedule.StartEntryHourDate <= analyseEmployeeLastMovementDate)
                            {
                                //Regista para sair
                                if (_logic.Parameters.ParametersDto.ScheduleEntryAndExitHourFixed)
                                {
                                    if (update)
                                    {
                                        UpdateMovement(movementDate, idEmployees, AppIdentifiers.idMovimentsTypeExitWork, schedule, reasonDto);
                                    }
                                    else
                                    {
                                        // Example: exit hour 17:00, punch at 17:12, fixed hours
                                        // on. The added ExitWork is stored at 17:00, while
                                        // UpdateMovement would still receive 17:12.
                                        AddMovement(schedule.ExitHourDate, idEmployees, nameEmployee, schedule.IdSchedules.ToString()
                                            , AppIdentifiers.idMovimentsTypeExitWork, idDevice, string.Empty, $"Employee -{nameEmployee} Schedule OUT on date: {schedule.ExitHourDate}",
                                            workCode, tnaEvent, reasonDto, "");
                                    }
                                }
                                else
                                {
                                    if (update)
                                    {
                                        UpdateMovement(movementDate, idEmployees, AppIdentifiers.idMovimentsTypeExitWork, schedule, reasonDto);
                                    }
                                    else
                                    {
                                        AddMovement(movementDate, idEmployees, nameEmployee, schedule.IdSchedules.ToString()
                                            , AppIdentifiers.idMovimentsTypeExitWork, idDevice, string.Empty, $"Employee -{nameEmployee} Schedule OUT on date: {movementDate}",
                                            workCode, tnaEvent, reasonDto, "");
                                    }
                                }
                                return true;

                            }
                            else
                            {
                                //É entrada fora do horário
                                if (_logic.Parameters.ParametersDto.ScheduleEntryAndExitHourFixed)
                                {
                                    // The same outcome as the branch above: ExitWork, with the add
                                    // path using schedule.ExitHourDate when fixed hours are on.
                                    if (update)
                                    {
                                        UpdateMovement(movementDate, idEmployees, AppIdentifiers.idMovimentsTypeExitWork, schedule, reasonDto);
                                    }
                                    else
                                    {
                                        AddMovement(schedule.ExitHourDate, idEmployees, nameEmployee, schedule.IdSchedules.ToString()
                                            , AppIdentifiers.idMovimentsTypeExitWork, idDevice, string.Empty, $"Employee -{nameEmployee} Schedule OUT on date: {schedule.ExitHourDate}",
                                            workCode, tnaEvent, reasonDto, "");
                                    }
                                }
                                else
                                {
                                    if (update)
                                    {
                                        UpdateMovement(movementDate, idEmployees, AppIdentifiers.idMovimentsTypeExitWork, schedule, reasonDto);
                                    }
                                    else
                                    {
                                        AddMovement(movementDate, idEmployees, nameEmployee, schedule.IdSchedules.ToString()
                                            , AppIdentifiers.idMovimentsTypeExitWork, idDevice, string.Empty, $"Employee -{nameEmployee} Schedule OUT on date: {movementDate}",
                                            workCode, tnaEvent, reasonDto, "");
                                    }
                                }
                                return true;
                            }
                        }
                        else if (analyseEmployeeLastMovementType == AppIdentifiers.idMovimentsTypeExitForBreak)
                        {
                            //Saida em pausa, insere regime entrada pausa
                            if (_logic.Parameters.ParametersDto.ScheduleEntryAndExitHourFixed)
                            {

                                // A break exit followed by a punch in the exit window becomes
                                // EntryAfterBreak at the punch time. Both fixed-hour branches make
                                // the same call, so the parameter has no effect here.
                                if (update)
                                {
                                    UpdateMovement(movementDate, idEmployees, AppIdentifiers.idMovimentsTypeEntryAfterBreak, schedule, reasonDto);
                                }
                                else
                                {
                                    AddMovement(movementDate, idEmployees, nameEmployee, schedule.IdSchedules.ToString()
                                        , AppIdentifiers.idMovimentsTypeEntryAfterBreak, idDevice, string.Empty, $"Employee -{nameEmployee} Schedule OUT on date: {movementDate}",
                                        workCode, tnaEvent, reasonDto, "");
                                }
                            }
                            else
                            {
                                if (update)
                                {
                                    UpdateMovement(movementDate, idEmployees, AppIdentifiers.idMovimentsTypeEntryAfterBreak, schedule, reasonDto);
                                }
                                else
                                {
                                    AddMovement(movementDate, idEmployees, nameEmployee, schedule.IdSchedules.ToString()
                                        , AppIdentifiers.idMovimentsTypeEntryAfterBreak, idDevice, string.Empty, $"Employee -{nameEmployee} Schedule OUT on date: {movementDate}",
                                        workCode, tnaEvent, reasonDto, "");
                                }
                            }

                            return true;
                        }
                        else if (analyseEmployeeLastMovementType == AppIdentifiers.idMovimentsTypeExitWork
                            || analyseEmployeeLastMovementType == AppIdentifiers.idMovimentsTypeExitExtraHours)
                        {
                            // After an exit, the outcome depends on two things: whether that exit
                            // happened on or after the opening of the entry window, and which of
                            // the two exit types it was.
                            if (schedule.StartEntryHourDate <= analyseEmployeeLastMovementDate)
                            {
                                //Caso tenha saido pela manha novamente
                                if (analyseEmployeeLastMovementType == AppIdentifiers.idMovimentsTypeExitWork)
                                {
                                    // An ExitWork on or after the window opening, followed by a
                                    // punch here, opens extra hours: EntryExtraHours, or EntryWork
                                    // under the typology parameter. With fixed hours the punch is
                                    // refused instead.
                                    if (!_logic.Parameters.ParametersDto.ScheduleEntryAndExitHourFixed)
                                    {
                                        if (update)
                                        {
                                            // Update and add choose the type the same way; only
                                            // the fixed-hour check above can stop the punch.
                                            if (_logic.Parameters.ParametersDto.TypologyExtraHoursOnlyOnDaysWithoutSchedule)
                                            {
                                                UpdateMovement(movementDate, idEmployees, AppIdentifiers.idMovimentsTypeEntryWork, schedule, reasonDto);
                                            }
                                            else
                                            {
                                                UpdateMovement(movementDate, idEmployees, AppIdentifiers.idMovimentsTypeEntryExtraHours, schedule, reasonDto);
                                            }
                                        }
                                        else
                                        {
                                            if (_logic.Parameters.ParametersDto.TypologyExtraHoursOnlyOnDaysWithoutSchedule)
                                            {
                                                AddMovement(movementDate, idEmployees, nameEmployee, schedule.IdSchedules.ToString()
                                                    , AppIdentifiers.idMovimentsTypeEntryWork, idDevice, string.Empty, $"Employee -{nameEmployee} EXTRA HOURS IN on date: {movementDate}",
                                                    workCode, tnaEvent, reasonDto, "");
                                            }
                                            else
                                            {
                                                AddMovement(movementDate, idEmployees, nameEmployee, schedule.IdSchedules.ToString()
                                                    , AppIdentifiers.idMovimentsTypeEntryExtraHours, idDevice, string.Empty, $"Employee -{nameEmployee} EXTRA HOURS IN on date: {movementDate}",
                                                    workCode, tnaEvent, reasonDto, "");
                                            }
                                        }
                                        return true;
                                    }
                                    else
                                    {
                                        // Refused without writing; the notice is logged and the
                                        // caller receives false.
                                        AddLogInformation($"Application Core (NewMoviment) - Moviment ignored because parameter ScheduleEntryHourFixed is active and the employee already exit and can entry on the schedule entry hour. Employee({idEmployees})", -1);
                                        return false;

                                    }
                                }
                                else
                                {
                                    // After ExitExtraHours the punch re-enters as extra hours
                                    // whatever the fixed-hour parameter says, since that parameter
                                    // is not read in this branch.
                                    if (update)
                                    {
                                        if (_logic.Parameters.ParametersDto.TypologyExtraHoursOnlyOnDaysWithoutSchedule)
                                        {
                                            UpdateMovement(movementDate, idEmployees, AppIdentifiers.idMovimentsTypeEntryWork, schedule, reasonDto);
                                        }
                                        else
                                        {
                                            UpdateMovement(movementDate, idEmployees, AppIdentifiers.idMovimentsTypeEntryExtraHours, schedule, reasonDto);
                                        }
                                    }
                                    else
                                    {
                                        if (_logic.Parameters.ParametersDto.TypologyExtraHoursOnlyOnDaysWithoutSchedule)
                                        {
                                            AddMovement(movementDate, idEmployees, nameEmployee, schedule.IdSchedules.ToString()
                                                , AppIdentifiers.idMovimentsTypeEntryWork, idDevice, string.Empty, $"Employee -{nameEmployee} EXTRA HOURS IN on date: {movementDate}",
                                                workCode, tnaEvent, reasonDto, "");
                                        }
                                        else
                                        {
                                            AddMovement(movementDate, idEmployees, nameEmployee, schedule.IdSchedules.ToString()
                                                , AppIdentifiers.idMovimentsTypeEntryExtraHours, idDevice, string.Empty, $"Employee -{nameEmployee} EXTRA HOURS IN on date: {movementDate}",
                                                workCode, tnaEvent, reasonDto, "");
                                        }
                                    }
                                    return true;
                                }
                            }
                            else
                            {
                                // An exit from before the entry window opened is followed here by
                                // another exit, ExitWork. With fixed hours the add path dates it
                                // at schedule.ExitHourDate.
                                if (_logic.Parameters.ParametersDto.ScheduleEntryAndExitHourFixed)
                                {
                                    if (update)
                                    {
                                        UpdateMovement(movementDate, idEmployees, AppIdentifiers.idMovimentsTypeExitWork, schedule, reasonDto);
                                    }
                                    else
                                    {
                                        AddMovement(schedule.ExitHourDate, idEmployees, nameEmployee, schedule.IdSchedules.ToString()
                                            , AppIdentifiers.idMovimentsTypeExitWork, idDevice, string.Empty, $"Employee -{nameEmployee} Schedule OUT on date: {schedule.ExitHourDate}",
                                            workCode, tnaEvent, reasonDto, "");
                                    }
                                }
                                else
                                {
                                    if (update)
                                    {
                                        UpdateMovement(movementDate, idEmployees, AppIdentifiers.idMovimentsTypeExitWork, schedule, reasonDto);
                                    }
                                    else
                                    {
                                        AddMovement(movementDate, idEmployees, nameEmployee, schedule.IdSchedules.ToString()
                                            , AppIdentifiers.idMovimentsTypeExitWork, idDevice, string.Empty, $"Employee -{nameEmployee} Schedule OUT on date: {movementDate}",
                                            workCode, tnaEvent, reasonDto, "");
                                    }
                                }
                                return true;
                            }

                        }
                        else if (analyseEmployeeLastMovementType == AppIdentifiers.idMovimentsTypeEntryExtraHours)
                        {

                            // An extra-hours entry made on or after the entry window opened is
                            // closed as extra hours, ExitExtraHours or ExitWork under the typology
                            // parameter, at the punch time; fixed hours are not read here.
                            if (schedule.StartEntryHourDate <= analyseEmployeeLastMovementDate)
                            {
                                //Caso tenha saido pela manha novamente
                                if (update)
                                {
                                    if (_logic.Parameters.ParametersDto.TypologyExtraHoursOnlyOnDaysWithoutSchedule)
                                    {
                                        UpdateMovement(movementDate, idEmployees, AppIdentifiers.idMovimentsTypeExitWork, schedule, reasonDto);
                                    }
                                    else
                                    {
                                        UpdateMovement(movementDate, idEmployees, AppIdentifiers.idMovimentsTypeExitExtraHours, schedule, reasonDto);
                                    }
                                }
                                else
                                {
                                    if (_logic.Parameters.ParametersDto.TypologyExtraHoursOnlyOnDaysWithoutSchedule)
                                    {
                                        AddMovement(movementDate, idEmployees, nameEmployee, schedule.IdSchedules.ToString()
                                            , AppIdentifiers.idMovimentsTypeExitWork, idDevice, string.Empty, $"Employee -{nameEmployee} extra hours OUT on date: {movementDate}",
                                            workCode, tnaEvent, reasonDto, "");
                                    }
                                    else
                                    {
                                        AddMovement(movementDate, idEmployees, nameEmployee, schedule.IdSchedules.ToString()
                                            , AppIdentifiers.idMovimentsTypeExitExtraHours, idDevice, string.Empty, $"Employee -{nameEmployee} extra hours OUT on date: {movementDate}",
                                            workCode, tnaEvent, reasonDto, "");
                                    }
                                }
                                return true;
                            }
                            else
                            {
                                // An extra-hours entry from before the entry window is closed as
                                // ordinary ExitWork. With fixed hours the add path dates it at
                                // schedule.ExitHourDate.
                                if (_logic.Parameters.ParametersDto.ScheduleEntryAndExitHourFixed)
                                {
                                    if (update)
                                    {
                                        UpdateMovement(movementDate, idEmployees, AppIdentifiers.idMovimentsTypeExitWork, schedule, reasonDto);
                                    }
                                    else
                                    {
                                        AddMovement(schedule.ExitHourDate, idEmployees, nameEmployee, schedule.IdSchedules.ToString()
                                            , AppIdentifiers.idMovimentsTypeExitWork, idDevice, string.Empty,
                                            $"Employee -{nameEmployee} Schedule OUT on date: {schedule.ExitHourDate}", workCode, tnaEvent, reasonDto, "");
                                    }
                                }
                                else
                                {
                                    if (update)
                                    {
                                        UpdateMovement(movementDate, idEmployees, AppIdentifiers.idMovimentsTypeExitWork, schedule, reasonDto);
                                    }
                                    else
                                    {
                                        AddMovement(movementDate, idEmployees, nameEmployee, schedule.IdSchedules.ToString()
                                            , AppIdentifiers.idMovimentsTypeExitWork, idDevice, string.Empty, $"Employee -{nameEmployee} Schedule OUT on date: {movementDate}",
                                            workCode, tnaEvent, reasonDto, "");
                                    }
                                }
                                return true;
                            }
                        }
                        else
                        {
                            // Unlisted previous types are logged and nothing is written.
                            AddLogInformation($"UNABLE TO IDENTIFY MOVIMENT TYPE ({analyseEmployeeLastMovementType}) line 2215 . {idEmployees}", 1);
                            return false;
                        }
                    }
                    else if (movementDate > schedule.StopExitHourDate)
                    {//Depois do horario de saida

                        // Punch after the exit window closes. Neither the fixed-hour parameter nor
                        // the previous movement's date is read here, so everything is dated at the
                        // punch time and only the previous type matters. Plain entries close with
                        // ExitWork, any exit opens extra hours, and an open extra-hours entry
                        // closes as extra hours.
                        if (analyseEmployeeLastMovementType == AppIdentifiers.idMovimentsTypeEntryWork
                            || analyseEmployeeLastMovementType == AppIdentifiers.idMovimentsTypeEntryAfterBreak)
                        {
                            //Se for último registo de entrada, insere registo saida
                            if (update)
                            {
                                UpdateMovement(movementDate, idEmployees, AppIdentifiers.idMovimentsTypeExitWork, schedule, reasonDto);
                            }
                            else
                            {
                                AddMovement(movementDate, idEmployees, nameEmployee, schedule.IdSchedules.ToString()
                                    , AppIdentifiers.idMovimentsTypeExitWork, idDevice, string.Empty, $"Employee -{nameEmployee} Schedule OUT on date: {movementDate}",
                                    workCode, tnaEvent, reasonDto, "");
                            }

                            return true;



                        }
                        else if (analyseEmployeeLastMovementType == AppIdentifiers.idMovimentsTypeExitForBreak
                            || analyseEmployeeLastMovementType == AppIdentifiers.idMovimentsTypeExitWork
                            || analyseEmployeeLastMovementType == AppIdentifiers.idMovimentsTypeExitExtraHours)
                        {

                            //Se for último registo de saida de trabalho ou pausa, insere registo entrada extra hours

                            if (update)
                            {
                                // ExitForBreak is grouped with the other exits, so coming back
                                // from a break after the exit window counts as extra hours, not as
                                // EntryAfterBreak. Example: exit window 17:00–18:30, break exit at
                                // 16:00, punch at 19:00 give EntryExtraHours, or EntryWork with
                                // the typology parameter on.
                                if (_logic.Parameters.ParametersDto.TypologyExtraHoursOnlyOnDaysWithoutSchedule)
                                {
                                    UpdateMovement(movementDate, idEmployees, AppIdentifiers.idMovimentsTypeEntryWork, schedule, reasonDto);
                                }
                                else
                                {
                                    UpdateMovement(movementDate, idEmployees, AppIdentifiers.idMovimentsTypeEntryExtraHours, schedule, reasonDto);
                                }
                            }
                            else
                            {
                                if (_logic.Parameters.ParametersDto.TypologyExtraHoursOnlyOnDaysWithoutSchedule)
                                {
                                    AddMovement(movementDate, idEmployees, nameEmployee, schedule.IdSchedules.ToString()
                                        , AppIdentifiers.idMovimentsTypeEntryWork, idDevice, string.Empty, $"Employee -{nameEmployee} ExtraHours IN on date: {movementDate}",
                                        workCode, tnaEvent, reasonDto, "");
                                }
                                else
                                {
                                    AddMovement(movementDate, idEmployees, nameEmployee, schedule.IdSchedules.ToString()
                                        , AppIdentifiers.idMovimentsTypeEntryExtraHours, idDevice, string.Empty, $"Employee -{nameEmployee} ExtraHours IN on date: {movementDate}",
                                        workCode, tnaEvent, reasonDto, "");
                                }

                            }
                            return true;
                        }
                        else if (analyseEmployeeLastMovementType == AppIdentifiers.idMovimentsTypeEntryExtraHours)
                        {

                            //Se for último registo de entrada, insere registo saida extra hours
                            if (update)
                            {
                                // Closing an extra-hours entry after the exit window:
                                // ExitExtraHours, or ExitWork under the typology parameter.
                                if (_logic.Parameters.ParametersDto.TypologyExtraHoursOnlyOnDaysWithoutSchedule)
                                {
                                    UpdateMovement(movementDate, idEmployees, AppIdentifiers.idMovimentsTypeExitWork, schedule, reasonDto);
                                }
                                else
                                {
                                    UpdateMovement(movementDate, idEmployees, AppIdentifiers.idMovimentsTypeExitExtraHours, schedule, reasonDto);
                                }
                            }
                            else
                            {
                                if (_logic.Parameters.ParametersDto.TypologyExtraHoursOnlyOnDaysWithoutSchedule)
                                {
                                    AddMovement(movementDate, idEmployees, nameEmployee, schedule.IdSchedules.ToString()
                                        , AppIdentifiers.idMovimentsTypeExitWork, idDevice, string.Empty, $"Employee -{nameEmployee} ExtraHours OUT on date: {movementDate}",
                                        workCode, tnaEvent, reasonDto, "");
                                }
                                else
                                {
                                    AddMovement(movementDate, idEmployees, nameEmployee, schedule.IdSchedules.ToString()
                                        , AppIdentifiers.idMovimentsTypeExitExtraHours, idDevice, string.Empty, $"Employee -{nameEmployee} ExtraHours OUT on date: {movementDate}",
                                        workCode, tnaEvent, reasonDto, "");
                                }

                            }
                            return true;
                        }
                        else
                        {
                            AddLogInformation($"UNABLE TO IDENTIFY MOVIMENT TYPE ({analyseEmployeeLastMovementType}) line 2047 . {idEmployees}", 1);
                            // Any other previous type is logged and the punch is dropped.
                            return false;
                        }

                    }
                }
                

                // Reached only when the employee has no schedule that day, is on vacation, or the
                // day is a holiday. These rules read no parameter and no time window; the punch
                // toggles against the previous movement, and every opening punch is
                // EntryExtraHours. schedule.IdSchedules is still passed to AddMovement, so
                // schedule must be non-null here too.
                if (lastMovement == null)
                {
                    //Se noa existir movimentos, insere registo de entrada extra hours
                    if (update)
                    {
                        // A first punch on such a day opens extra hours.
                        UpdateMovement(movementDate, idEmployees, AppIdentifiers.idMovimentsTypeEntryExtraHours, schedule, reasonDto);
                    }
                    else
                    {
                        AddMovement(movementDate, idEmployees, nameEmployee, schedule.IdSchedules.ToString(),
                            AppIdentifiers.idMovimentsTypeEntryExtraHours, idDevice, string.Empty, $"Employee -{nameEmployee} EXTRA HOURS IN  on date: {movementDate}",
                            workCode, tnaEvent, reasonDto, "");
                    }
                    return true;
                }

                // Only the type of the previous movement is read on this path; its date is never
                // compared, so a previous movement from any earlier time counts.
                var analyseEmployeeLastMovement = lastMovement.MovimentType;

                // A still-open plain or after-break entry is closed with ExitWork, not
                // ExitExtraHours, even on a day without a schedule.
                if (analyseEmployeeLastMovement == AppIdentifiers.idMovimentsTypeEntryWork
                    || analyseEmployeeLastMovement == AppIdentifiers.idMovimentsTypeEntryAfterBreak)
                {
                    //Se for último registo de entrada, insere registo SAIDA SCHEDULE
                    if (update)
                    {
                        UpdateMovement(movementDate, idEmployees, AppIdentifiers.idMovimentsTypeExitWork, schedule, reasonDto);
                    }
                    else
                    {
                        AddMovement(movementDate, idEmployees, nameEmployee, schedule.IdSchedules.ToString(), AppIdentifiers.idMovimentsTypeExitWork, idDevice, string.Empty
                            , $"Employee -{nameEmployee} SCHEDULE OUT  on date: {movementDate}", workCode, tnaEvent, reasonDto, "");
                    }
                    return true;
                }
                else if (analyseEmployeeLastMovement == AppIdentifiers.idMovimentsTypeEntryExtraHours)
                {
                    //Se for último registo de entrada, insere registo 
                    if (update)
                    {
                        // An open extra-hours entry is closed with its matching ExitExtraHours.
                        UpdateMovement(movementDate, idEmployees, AppIdentifiers.idMovimentsTypeExitExtraHours, schedule, reasonDto);
                    }
                    else
                    {
                        AddMovement(movementDate, idEmployees, nameEmployee, schedule.IdSchedules.ToString(),
                            AppIdentifiers.idMovimentsTypeExitExtraHours, idDevice, string.Empty, $"Employee -{nameEmployee} EXTRA HOURS OUT  on date: {movementDate}",
                            workCode, tnaEvent, reasonDto, "");
                    }
                    return true;
                }
                else if (analyseEmployeeLastMovement == AppIdentifiers.idMovimentsTypeExitWork
                    || analyseEmployeeLastMovement == AppIdentifiers.idMovimentsTypeExitForBreak
                    || analyseEmployeeLastMovement == AppIdentifiers.idMovimentsTypeExitExtraHours)
                {
                    // All three exit types, ExitForBreak included, are followed by
                    // EntryExtraHours, so no EntryAfterBreak is produced on this path.
                    if (update)
                    {
                        UpdateMovement(movementDate, idEmployees, AppIdentifiers.idMovimentsTypeEntryExtraHours, schedule, reasonDto);
                    }
                    else
                    {
                        AddMovement(movementDate, idEmployees, nameEmployee, schedule.IdSchedules.ToString()
                        , AppIdentifiers.idMovimentsTypeEntryExtraHours, idDevice, string.Empty, $"Employee -{nameEmployee} EXTRA HOURS IN  on date: {movementDate}",
                        workCode, tnaEvent, reasonDto, "");
                    }
                    return true;
                }
                else
                {
                    //devia ser sempre registo de saida, mensagem log erro e return
                    AddLogInformation($"UNABLE TO IDENTIFY MOVIMENT TYPE ({analyseEmployeeLastMovement}) line 2779 . {idEmployees}", 1);
                    // Unrecognised previous types are logged with the employee id, and false is
                    // returned without writing.
                    return false;
                }
           
            
        }
    }
}
