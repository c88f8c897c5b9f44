using System;
using System.Collections.Generic;
using System.Linq;
using track.application.Dtos.Aggregates;
using track.application.Dtos.Helpers;
using track.application.Helpers;
using track.domain;
using track.domain.Entities;

namespace track.application.Logic
{
    public partial class Core
    {
        /// <summary>
        /// A clocking read from a device (or imported) enters the engine: finds the employee
        /// (or the task clocked as an employee), skips duplicates and clockings inside the minimum interval,
        /// sends task codes and classified work codes to their own processing, else adds (or updates)
        /// the movement as the next entry or exit of the day.
        /// </summary>
        public bool NewMoviment(string idDevice, int verifyMode, DateTime date, int enrollNumber, int inOutMode, bool offline, string workCode, bool update, int tnaEvent, string idEmployees, string nameEmployee, string photo = null, string motiveException = null)
        {
            // A null, empty or "0" id means the caller did not resolve the employee, so it is
            // looked up by the clocked number.
            if (String.IsNullOrEmpty(idEmployees) || idEmployees == "0")
            {
                var employee = _logic.EmployeeRepository.GetEmployeeByAnyNumber(enrollNumber, true);
                if (employee == null)
                {
                    // No employee owns the number, so it may be a task clocked as an employee;
                    // that check decides the result.
                    return CheckIfTaskAsEmployee(enrollNumber.ToString(), date);
                }

                idEmployees = employee.IdEmployees.ToString();
                nameEmployee = employee.Name;
            }

            AddLogInformation($"New movement of {nameEmployee} ({enrollNumber}) on {date} from device {idDevice}, verify {verifyMode}, state {inOutMode}{(offline ? ", offline" : "")}", 1);

            // Only new clockings are checked for duplicates, because an update resends a movement
            // that already exists.
            if (!update && IsDuplicatedMoviment(date, idEmployees, true))
            {
                return false;
            }

            var schedule = GetScheduleFromMovementDate(Guid.Parse(idEmployees), date);

            // Task work codes are handled before the classified-work-code branch, so a task code
            // never reaches that branch.
            if (DomainLogicHelper.IsWorkCodeMovement(workCode))
            {
                return ProcessTaskMovement(idEmployees, workCode, date, idDevice, nameEmployee, schedule, tnaEvent, update);
            }

            // "0" and "-1" count as no work code, like null or empty.
            if (_logic.Parameters.ParametersDto.TimeMovementsClassifiedWithWorkCode && !String.IsNullOrEmpty(workCode) && workCode != "0" && workCode != "-1")
            {
                return ProcessTimeMovementsClassifiedWithWorkCode(enrollNumber.ToString(), workCode, update, date, idEmployees, nameEmployee, schedule, idDevice, tnaEvent);
            }

            // Only earlier, non-ignored time movements are kept, so their count is the new
            // clocking's position in the day.
            var dayMovements = _logic.MovementRepository.GetList(new List<Guid> { Guid.Parse(idEmployees) }, schedule.StartOfDay, schedule.EndOfDay)
                .Where(m => m.Date < date && !m.Ignored && !DomainLogicHelper.IsTaskMovement(m.MovimentType)).OrderBy(m => m.Date).ToList();

            if (!update && _logic.Parameters.ParametersDto.TimeBetweenMovs > 0 && IgnoreMinInterval(idEmployees, date, dayMovements.LastOrDefault()))
            {
                AddLogInformation($"Movement of {nameEmployee} on {date} ignored: inside the minimum interval between movements", 1);
                return false;
            }

            if (_logic.Parameters.ParametersDto.AutomaticAnalyseMovs)
            {
                // The type follows from the schedule's windows and the day's last movement
                return ProccessAutomaticAnalyseMovements(schedule, IsEmployeeOnVacations(idEmployees, date, out _), VerifyHolidays(date, idEmployees),
                    idEmployees, date, dayMovements.LastOrDefault(), update, nameEmployee, idDevice, workCode ?? "0", tnaEvent, null);
            }

            // With 0 earlier movements it is an entry, with 1 an exit, with 2 an entry after break
            // and with 3 an exit. An odd count means the employee is inside.
            Guid moveType = dayMovements.Count % 2 == 1 ? AppIdentifiers.idMovimentsTypeExitWork
                : dayMovements.Count == 0 ? AppIdentifiers.idMovimentsTypeEntryWork : AppIdentifiers.idMovimentsTypeEntryAfterBreak;

            string res = update
                ? UpdateMovement(date, idEmployees, moveType, schedule)
                : AddMovement(date, idEmployees, nameEmployee, schedule.IdSchedules.ToString(), moveType, idDevice, photo ?? String.Empty, motiveException ?? String.Empty, workCode ?? "0", tnaEvent);

            // "-1", empty and "0" are failures; any other result counts as added or updated.
            return res != "-1" && res != "" && res != "0";
        }

        /// <summary>
        /// Classifies again the time movements of one day against its schedule: the first is the entry,
        /// the last (of an even count) the exit, the ones between are the exits for and entries after breaks.
        /// </summary>
        public void RecalcMovements(List<MovementDto> dayMovements, ScheduleDto schedule, DateTime day, EmployeeParameterSettings employeeParameters, List<AbsenceWithReasonDto> employeeAbsences, List<VacationDto> employeeVacations)
        {
            var timeMovements = dayMovements.Where(m => !m.Ignored && !DomainLogicHelper.IsTaskMovement(m.MovimentType)
                && m.MovimentType != AppIdentifiers.idMovimentsTypeAccessAllowed).OrderBy(m => m.Date).ToList();

            for (int i = 0; i < timeMovements.Count; i++)
            {
                Guid type;
                // Even positions are entries and odd positions are exits. With 4 movements the
                // order is entry, exit for break, entry after break, exit.
                if (i % 2 == 0)
                {
                    type = i == 0 ? AppIdentifiers.idMovimentsTypeEntryWork : AppIdentifiers.idMovimentsTypeEntryAfterBreak;
                }
                else
                {
                    // Only an odd position that is also the last one is the day's exit. With an
                    // odd count, the last movement stays an entry after break.
                    type = i == timeMovements.Count - 1 ? AppIdentifiers.idMovimentsTypeExitWork : AppIdentifiers.idMovimentsTypeExitForBreak;
                }

                UpdateMovementsDto(dayMovements, timeMovements[i], type, schedule, employeeParameters, null, employeeAbsences);

                // A clocking taken out of the day (refused, made access) moves the others: type them again by their new positions
                if (timeMovements.Any(m => !dayMovements.Contains(m)))
                {
                    timeMovements = timeMovements.Where(dayMovements.Contains).ToList();
                    // Setting -1 lets the loop's increment restart at 0. A restart only follows a
                    // removal that shrinks the list, so the loop ends.
                    i = -1;
                }
            }
        }
    }
}
