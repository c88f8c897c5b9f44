/*
 * These Core methods generate automatic clock movements for employees and maintain the balance and
 * usage rows of employee contingents. CheckAutomaticInsOuts walks each automatic in/out rule one
 * day at a time, from the day after its last run up to now or its end date. It skips holidays,
 * vacations and days not listed in the rule, and adds movements through
 * CheckAddMovementAutomaticInsOuts, optionally followed by RecalcData. It then stores the last
 * processed day back on the rule. CalcEmployeeContingent finds or builds the value row that covers
 * a date and fills in its balance. DeleteEmployeeContingent and RecalcEmployeeContingentValues
 * adjust the used days or hours after absences change. Every method catches and logs its own
 * exceptions.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using track.application.Dtos.Aggregates;
using track.application.Helpers;
using track.application.Interfaces;
using track.application.Models;
using track.application.ViewModels;
using track.domain;
using track.domain.Constants;
using track.domain.Entities;
using track.infrastructure.logging;

namespace track.application.Logic
{
    public partial class Core
    {
        /// <summary>
        /// Processes the automatic in/out rules from the repository. When an employee id is given,
        /// it is the only entry in the id list; otherwise an empty list is passed. The result is
        /// true even when an exception was caught and logged.
        /// </summary>
        public bool CheckAutomaticInsOuts(Guid? idEmployees = null)
        {
            try
            {
                List<Guid> idEmployeesList = new List<Guid>();
                if (idEmployees != null) idEmployeesList.Add((Guid)idEmployees);
                // Each returned record is changed in memory while it is processed and then written
                // back with its new LastRun, so the next call resumes where this one stopped.
                List<EmployeeAutomaticInOutDto> records = _logic.EmployeeRepository.GetEmployeeAutomaticInOutListDtoToProcess(idEmployeesList);
                if (records != null)
                {
                    foreach (EmployeeAutomaticInOutDto record in records)
                    {
                        AppLog.Log.Debug(JsonConvert.SerializeObject(record));

                        // LastRun holds the last day already handled, so processing starts one day
                        // later, normalised with AppConstants.GetEndDay. EndDate is normalised the
                        // same way, so the rule's final day still passes the <= test below.
                        record.LastRun = AppConstants.GetEndDay(record.LastRun.AddDays(1.0));
                        record.EndDate = AppConstants.GetEndDay(record.EndDate);
                        while (record.LastRun < record.BeginDate.AddDays(-1.0)) record.LastRun = record.LastRun.AddDays(1.0);
                        // Handles one calendar day per pass. It stops at the first day whose
                        // LastRun value is not yet earlier than DateTime.Now, or that lies past
                        // EndDate.
                        while (record.LastRun < DateTime.Now && record.LastRun <= record.EndDate)
                        {
                            // Days that are holidays for this employee, or that fall within a
                            // vacation, get no automatic movements. The vacation id output is not
                            // used here.
                            bool verifyHolidays = VerifyHolidays(record.LastRun, record.IdEmployee.ToString());
                            bool isOnVacations = IsEmployeeOnVacations(record.IdEmployee.ToString(), record.LastRun, out int idEmployeeVacation);

                            if (!verifyHolidays && !isOnVacations)
                            {
                                //Verify if today should run
                                string dayOfTheWeekRecord = String.Empty;
                                string thisDayOfWeek = record.LastRun.DayOfWeek.ToString();

                                // Turns the weekday into the one-character code used by
                                // DaysToRepeat, with Sunday as "1" and Saturday as "7". For
                                // example, a Wednesday becomes "4".
                                switch (thisDayOfWeek)
                                {
                                    case "Sunday":
                                        dayOfTheWeekRecord = "1";
                                        break;
                                    case "Monday":
                                        dayOfTheWeekRecord = "2";
                                        break;
                                    case "Tuesday":
                                        dayOfTheWeekRecord = "3";
                                        break;
                                    case "Wednesday":
                                        dayOfTheWeekRecord = "4";
                                        break;
                                    case "Thursday":
                                        dayOfTheWeekRecord = "5";
                                        break;
                                    case "Friday":
                                        dayOfTheWeekRecord = "6";
                                        break;
                                    case "Saturday":
                                        dayOfTheWeekRecord = "7";
                                        break;
                                }

                                bool runToday = false;
                                // This is a substring test on the DaysToRepeat string, so the day
                                // runs whenever its digit appears anywhere in it.
                                if (record.DaysToRepeat.Contains(dayOfTheWeekRecord))
                                {
                                    runToday = true;
                                }

                                AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "runToday: " + runToday.ToString());
                                if (runToday)
                                {
                                    //Verificar se tem movimentos
                                    bool proceedToRun = true;
                                    // With this option, movements are added only if the employee
                                    // already has a movement that day, from the start of the day
                                    // up to LastRun. That movement must come from a device other
                                    // than AppIdentifiers.idDevices.
                                    if (record.OnlyAddIfHaveMovements == true)
                                    {
                                        proceedToRun = false;
                                        List<MovementDto> records1 = _logic.MovementRepository.GetList(new List<Guid>() { record.IdEmployee }, record.LastRun.Date, record.LastRun, true, false, 1, false);
                                        if (records1 != null && records1.Count > 0)
                                        {
                                            foreach (MovementDto item in records1)
                                            {
                                                // Movements from AppIdentifiers.idDevices do not
                                                // count as evidence of presence. Only one movement
                                                // from another device is needed.
                                                if (item.Device != AppIdentifiers.idDevices)
                                                {
                                                    proceedToRun = true; break;
                                                }
                                            }
                                        }
                                    }

                                    if (proceedToRun == true)
                                    {
                                        AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "Run today");

                                        //Se por horário
                                        if (record.AccordingToSchedule == 1)
                                        {
                                            AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "accordingToSchedule");
                                            // Schedules come back keyed by date, and the entry for
                                            // the processed day is read directly by its date key.
                                            Dictionary<DateTime, ScheduleDto> schedules = GetSchedulesDictionary(record.IdEmployee, record.LastRun.Date, record.LastRun, false);
                                            ScheduleDto scheduleDto = schedules[record.LastRun.Date];
                                            if (scheduleDto != null)
                                            {
                                                // Nothing is added when the employee has no schedule
                                                // that day or when Isento is true. In that case the
                                                // recalculation below is skipped as well.
                                                if (scheduleDto.EmployeeHasSchedule == true && scheduleDto.Isento == false)
                                                {
                                                    AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "has schedule: " + scheduleDto.IdSchedules.ToString());

                                                    if (record.AddEntryExitMovements)
                                                    {
                                                        // The entry movement goes at the schedule's entry
                                                        // hour and the exit movement at its exit hour.
                                                        // RandomTime and the two flags are passed on
                                                        // unchanged, so any time spreading happens in
                                                        // CheckAddMovementAutomaticInsOuts.
                                                        CheckAddMovementAutomaticInsOuts(record.IdEmployee, scheduleDto.EntryHourDate, record.RandomTime, AppIdentifiers.idMovimentsTypeEntryWork, true, true);
                                                        CheckAddMovementAutomaticInsOuts(record.IdEmployee, scheduleDto.ExitHourDate, record.RandomTime, AppIdentifiers.idMovimentsTypeExitWork, false, true);
                                                    }

                                                    if (record.AddBreakMovements)
                                                    {
                                                        // Breaks with ProccessTimeAndMovs set are left
                                                        // alone. Every other break gets an exit-for-break
                                                        // movement and a matching entry-after-break
                                                        // movement.
                                                        foreach (BreakDto _break in scheduleDto.BreaksList)
                                                        {
                                                            if (_break.ProccessTimeAndMovs == false)
                                                            {
                                                                DateTime dtBreakEntryHour = _break.EntryHourDate;
                                                                DateTime dtBreakExitHour = _break.ExitHourDate;
                                                                // When the break lasts less than its window, the
                                                                // break is placed at a random point inside the
                                                                // window. Example: window 12:00–14:00 and a duration
                                                                // of 1 h leave 60 minutes of slack. An offset of 25
                                                                // puts the break from 12:25 to 13:25.
                                                                if (_break.TsDuration < _break.TsInterval)
                                                                {
                                                                    double minutes = MathHelper.RandomInt(0, (int)(_break.ExitHourDate - _break.EntryHourDate - _break.TsDuration).TotalMinutes);
                                                                    dtBreakEntryHour = _break.EntryHourDate.AddMinutes(minutes);
                                                                    dtBreakExitHour = dtBreakEntryHour.Add(_break.TsDuration);
                                                                }

                                                                // The break's own entry hour is when the employee
                                                                // leaves work, so it is stored as ExitForBreak with
                                                                // the entry flag false. The break's exit hour
                                                                // becomes EntryAfterBreak.
                                                                CheckAddMovementAutomaticInsOuts(record.IdEmployee, dtBreakEntryHour, record.RandomTime, AppIdentifiers.idMovimentsTypeExitForBreak, false, false);
                                                                CheckAddMovementAutomaticInsOuts(record.IdEmployee, dtBreakExitHour, record.RandomTime, AppIdentifiers.idMovimentsTypeEntryAfterBreak, true, false);
                                                            }
                                                        }
                                                    }

                                                    // When the AutomaticRecalcData parameter is on, the
                                                    // processed day for this employee is recalculated
                                                    // right away, using an empty journey type.
                                                    if (_logic.Parameters.ParametersDto.AutomaticRecalcData)
                                                    {
                                                        string idJourneyType = String.Empty;
                                                        RecalcData(null, idJourneyType, record.LastRun.Date, record.LastRun, true, null, new List<Guid>() { record.IdEmployee });
                                                    }
                                                }
                                            }
                                        }
                                        //Se por horas do dia
                                        else
                                        {
                                            AppLog.Log.Debug((_logic.UseCloud ? _logic.ClientId + " " : "") + "not accordingToSchedule");
                                            // Fixed-time mode reads Time as "HH:mm" or "HH:mm:ss".
                                            // For example, "08:30" gives h=8, m=30, s=0, and the
                                            // movement is placed at LastRun's date plus 08:30.
                                            // Values with fewer than two parts add nothing.
                                            string[] sTime = record.Time.Split(':');
                                            if (sTime.Length >= 2)
                                            {
                                                int h = Convert.ToInt32(sTime[0]);
                                                int m = Convert.ToInt32(sTime[1]);
                                                int s = (sTime.Length > 2) ? Convert.ToInt32(sTime[2]) : 0;
                                                DateTime dtMovement = (record.LastRun.Date).Add(new TimeSpan(h, m, s));
                                                // Whether the movement counts as an entry is taken
                                                // from its movement type through
                                                // DomainLogicHelper.IsEntryMovement.
                                                CheckAddMovementAutomaticInsOuts(record.IdEmployee, dtMovement, record.RandomTime, record.MovimentType, DomainLogicHelper.IsEntryMovement(record.MovimentType, false), false);

                                                if (_logic.Parameters.ParametersDto.AutomaticRecalcData)
                                                {
                                                    string idJourneyType = String.Empty;
                                                    RecalcData(null, idJourneyType, record.LastRun.Date, record.LastRun, true, null, new List<Guid>() { record.IdEmployee });
                                                }
                                            }
                                        }
                                    }

                                }
                            }

                            // Moves on to the next day whether or not anything was added.
                            record.LastRun = record.LastRun.AddDays(1.0);
                        }
                        // The loop exits one day past the last handled day, so one day is taken
                        // back before saving. Example: days 4–6 processed, loop ends at 7, and 6
                        // is stored. The next call then starts again at 7.
                        record.LastRun = record.LastRun.AddDays(-1.0);
                        // The record is saved even when no day was processed. This keeps any
                        // LastRun advance made for BeginDate.
                        _logic.CrudService.Update<EmployeeAutomaticInOutDto>(record);
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged, and the records after the failing one are not
                // processed.
                AppLog.Log.Error("", ex);
            }
            return true;
        }

        /// <summary>
        /// Convenience overload that parses the string id with Guid.Parse, which throws on a
        /// malformed value.
        /// </summary>
        public void CalcVacationsResume(string idEmployee, int year)
        {
            CalcVacationsResume(Guid.Parse(idEmployee), year);
        }

        /// <summary>
        /// For every contingent that is active at dateCalc, finds the value row covering that date
        /// or works out the period a new row should cover. It then computes the balance with the
        /// contingent's CalcValues mode and updates or adds the row. When no list is passed, the
        /// employee's contingents are loaded from the repository.
        /// </summary>
        public void CalcEmployeeContingent(EmployeeDto employee, List<EmployeeContingentDto> employeeContingents, DateTime dateCalc)
        {
            try
            {
                if (employeeContingents == null)
                {
                    employeeContingents = _logic.EmployeeRepository.GetEmployeeContingentListDto(new List<Guid>() { employee.IdEmployees });
                }

                foreach (EmployeeContingentDto item in employeeContingents)
                {
                    DateTime startDateEmployeeContingent = item.StartDate;
                    DateTime endDateEmployeeContingent = item.EndDate;
                    int calcValues = item.CalcValues;
                    float fixedValue = item.FixedValue;
                    int period = item.Period;
                    int daysOrHours = item.DaysOrHours;
                    Guid idEmployeeContingent = item.IdEmployeesContingent;
                    Guid idContingent = item.IdContingent;


                    // Both bounds are exclusive, so a dateCalc equal to the contingent's start or
                    // end date is skipped.
                    if (!(dateCalc > startDateEmployeeContingent && dateCalc < endDateEmployeeContingent)) continue;

                    bool dateToUpdate = true;
                    EmployeeContingentValueDto dateTmp = null;
                    DateTime startDate = new DateTime();
                    DateTime endDate = new DateTime();
                    // Looks for an existing value row for this assignment. dateToUpdate stays true
                    // when none matches, which means a new row will be created.
                    List<EmployeeContingentValueDto> employeeContingentValue = _logic.EmployeeRepository.GetEmployeeContingentDtoByEmployeesContingent(idEmployeeContingent);
                    if (employeeContingentValue != null && employeeContingentValue.Count > 0)
                    {
                        foreach (EmployeeContingentValueDto item1 in employeeContingentValue)
                        {
                            startDate = item1.StartDate;
                            endDate = item1.EndDate;
                            // Mode 6 keeps one row per calculation date, so a row matches only
                            // when its StartDate equals dateCalc exactly, time included. The other
                            // modes match any row whose range contains dateCalc.
                            if (calcValues == 6)
                            {
                                if (dateCalc != startDate) continue;
                                else
                                {
                                    dateTmp = item1;
                                    dateToUpdate = false;
                                    break;
                                }
                            }
                            else
                            {
                                if (dateCalc >= startDate && dateCalc <= endDate)
                                {
                                    dateTmp = item1;
                                    dateToUpdate = false;
                                    break;
                                }
                            }
                        }
                    }

                    float balanceValue = 0f;

                    if (dateToUpdate == true)
                    {
                        DateTime startDatePeriod = startDateEmployeeContingent;
                        DateTime endDatePeriod = endDateEmployeeContingent;
                        int monthsToAdd = -1;
                        // Maps the period code to a length in months: 1, 2, 3, 6 or 12 months for
                        // codes 1–5. Code 6 and unknown codes keep -1, and code 7 keeps the
                        // contingent's own range.
                        switch (period)
                        {
                            case 1:
                                monthsToAdd = 1;
                                break;
                            case 2:
                                monthsToAdd = 2;
                                break;
                            case 3:
                                monthsToAdd = 3;
                                break;
                            case 4:
                                monthsToAdd = 6;
                                break;
                            case 5:
                                monthsToAdd = 12;
                                break;
                            case 6: //Anual
                                break;
                        }
                        if (period != 7) //Fixo
                        {
                            // Steps the start forward in whole periods until the period that holds
                            // dateCalc is reached. Example: start 1 Jan, quarterly, dateCalc 15
                            // May. 31 Mar 23:59:59 is before 15 May, so the start moves to 1 Apr.
                            // 30 Jun 23:59:59 is not, so the loop stops.
                            while (startDatePeriod.AddMonths(monthsToAdd).AddSeconds(-1) < dateCalc && monthsToAdd != -1)
                            {
                                startDatePeriod = startDatePeriod.AddMonths(monthsToAdd);
                            }

                            // The period ends one period after its start, or at the contingent's
                            // end if that comes earlier. One second is then removed, so the
                            // example above ends at 30 Jun 23:59:59.
                            endDatePeriod = startDatePeriod.AddMonths(monthsToAdd);
                            if (endDatePeriod > endDateEmployeeContingent)
                            {
                                endDatePeriod = endDateEmployeeContingent;
                            }
                            endDatePeriod = endDatePeriod.AddSeconds(-1);

                            // With no month length (annual or unknown code), the period becomes
                            // the calendar year of dateCalc. It runs from 1 Jan to 31 Dec at 00:00
                            // and replaces the values computed just above.
                            if (monthsToAdd == -1)
                            {
                                startDatePeriod = new DateTime(dateCalc.Year, 1, 1);
                                endDatePeriod = new DateTime(dateCalc.Year, 12, 31);
                            }

                        }
                        startDate = startDatePeriod;
                        endDate = endDatePeriod;
                    }

                    // Mode 1 credits the contingent's fixed value for the period, with no lookup.
                    if (calcValues == 1) //Quantidade fixa
                    {
                        //Verificar se existe um período que englobe a data calculada, caso não, calcula o período
                        balanceValue = fixedValue;
                    }
                    else if (calcValues == 2) //Horas extras do fim de semana
                    {
                        // Mode 2 adds up the extra-hour minutes of every Sunday in the period and
                        // converts them to hours. Example: Sundays with 90 and 30 minutes give 120
                        // minutes, so the balance is 2.
                        List<WorkResumeDto> records1 = _logic.CrudService.GetByFilters<WorkResumeDto>(new CrudFilter[]
                        {
                            CrudFilter.In("IdEmployee",new List<Guid>(){employee.IdEmployees }),
                            CrudFilter.Between("Date",startDate,endDate)
                        },
                        CrudOrderBy.Ascending("IdEmployee"),
                        CrudOrderBy.Ascending("Date")
                        );
                        if (records1 != null)
                        {
                            foreach (WorkResumeDto item2 in records1)
                            {
                                if (item2.Date.DayOfWeek == DayOfWeek.Sunday)
                                {
                                    balanceValue += Convert.ToSingle(item2.ExtraHoursTimeSpan.TotalMinutes);
                                }
                            }
                        }
                        if (balanceValue > 0) balanceValue = balanceValue / 60;
                    }
                    else if (calcValues == 3) //Horas extras de dias úteis
                    {
                        List<WorkResumeDto> records11 = _logic.CrudService.GetByFilters<WorkResumeDto>(new CrudFilter[]
                        {
                            CrudFilter.In("IdEmployee",new List<Guid>(){employee.IdEmployees }),
                            CrudFilter.Between("Date",startDate,endDate)
                        },
                        CrudOrderBy.Ascending("IdEmployee"),
                        CrudOrderBy.Ascending("Date")
                        );
                        if (records11 != null)
                        {
                            foreach (WorkResumeDto item3 in records11)
                            {
                                // Mode 3 counts Monday to Friday, plus any day flagged IsHoliday,
                                // so a holiday that falls on a weekend also counts.
                                if (item3.Date.DayOfWeek == DayOfWeek.Monday
                                    || item3.Date.DayOfWeek == DayOfWeek.Tuesday
                                    || item3.Date.DayOfWeek == DayOfWeek.Wednesday
                                    || item3.Date.DayOfWeek == DayOfWeek.Thursday
                                    || item3.Date.DayOfWeek == DayOfWeek.Friday
                                    || item3.IsHoliday == true)
                                {
                                    balanceValue += Convert.ToSingle(item3.ExtraHoursTimeSpan.TotalMinutes);
                                }
                            }
                        }
                        if (balanceValue > 0) balanceValue = balanceValue / 60;
                    }
                    else if (calcValues == 4) //Todas horas extras
                    {
                        // Mode 4 adds the extra minutes of every day in the period, converted to
                        // hours.
                        List<WorkResumeDto> records12 = _logic.CrudService.GetByFilters<WorkResumeDto>(new CrudFilter[]
                        {
                            CrudFilter.In("IdEmployee",new List<Guid>(){employee.IdEmployees }),
                            CrudFilter.Between("Date",startDate,endDate)
                        },
                        CrudOrderBy.Ascending("IdEmployee"),
                        CrudOrderBy.Ascending("Date")
                        );
                        if (records12 != null)
                        {
                            foreach (WorkResumeDto item31 in records12)
                            {
                                balanceValue += Convert.ToSingle(item31.ExtraHoursTimeSpan.TotalMinutes);
                            }
                        }
                        if (balanceValue > 0) balanceValue = balanceValue / 60;
                    }
                    else if (calcValues == 5) //Banco de horas de um mês anterior
                    {
                        // Mode 5 looks at the whole calendar month before the period's start
                        // month. Example: a start of 15 Apr gives a range of 1 Mar 00:00 to 31 Mar
                        // 23:59:59.
                        DateTime dateToFilter = startDate.AddMonths(-1);
                        dateToFilter = new DateTime(dateToFilter.Year, dateToFilter.Month, 1);
                        List<WorkResumeDto> records13 = _logic.CrudService.GetByFilters<WorkResumeDto>(new CrudFilter[]
                        {
                            CrudFilter.In("IdEmployee",new List<Guid>(){employee.IdEmployees }),
                            CrudFilter.Between("Date",dateToFilter,dateToFilter.AddMonths(1).AddSeconds(-1))
                        },
                        CrudOrderBy.Ascending("IdEmployee"),
                        CrudOrderBy.Ascending("Date")
                        );
                        int totalMinHours = 0;
                        int totalEfecHours = 0;
                        if (records13 != null)
                        {
                            foreach (WorkResumeDto item4 in records13)
                            {
                                // Unapproved extra minutes are added to the effective minutes, and
                                // then the required minutes are taken away.
                                totalMinHours += (int)item4.MinWorkHoursTimeSpan.TotalMinutes;
                                totalEfecHours += (int)item4.EfectiveWorkHoursTimeSpan.TotalMinutes;
                                if (!item4.ExtraHoursAproved)
                                {
                                    totalEfecHours += (int)item4.ExtraHoursTimeSpan.TotalMinutes;
                                }
                            }
                        }
                        // The monthly surplus is kept between 0 and 420 minutes before it is
                        // converted to hours. Example: 500 minutes is capped to 420 and gives 7. A
                        // deficit of 30 minutes gives 0.
                        balanceValue = (totalEfecHours - totalMinHours);
                        if (balanceValue < 0) balanceValue = 0;
                        if (balanceValue > 420) balanceValue = 420;
                        if (balanceValue > 0) balanceValue = balanceValue / 60;
                    }
                    else if (calcValues == 6)//Banco de horas do centro de atribuição do colaborador (antigo banco de horas estritamente obrigatório)
                    {
                        // Mode 6 grants the fixed value for dateCalc only if the employee had no
                        // movement at any device tied to one of their cost centres in the
                        // look-back window.
                        if (employee != null)
                        {
                            List<Guid> listCostCenters = new List<Guid>();
                            bool fixedCostCenter = employee.FixedCostCenter;
                            // A fixed cost centre is the only one used. Otherwise, all cost
                            // centres assigned to the employee are collected.
                            if (fixedCostCenter)
                            {
                                listCostCenters.Add((Guid)employee.IdCostCenter);
                            }
                            else
                            {
                                List<EmployeeCostCenterDto> records = _logic.EmployeeRepository.GetEmployeeCostCenterListDto(new List<Guid>() { employee.IdEmployees });
                                if (records != null && records.Count > 0)
                                {
                                    foreach (EmployeeCostCenterDto item5 in records)
                                    {
                                        listCostCenters.Add(item5.IdCostCenter);
                                    }
                                }
                            }

                            if (listCostCenters.Count > 0)
                            {
                                // The look-back window covers the 90 days before dateCalc, but
                                // never starts before the contingent's start date.
                                DateTime datePeriod = dateCalc.Date.AddDays(-90);
                                if (datePeriod < startDateEmployeeContingent) datePeriod = startDateEmployeeContingent;

                                // Returning leaves the whole method, so no later contingent in the
                                // list is processed for this date.
                                if(employeeContingents.Any(x => x.StartDate >= datePeriod && x.StartDate <= dateCalc))
                                {
                                    //Se existir um registo com a mesma data haverá apenas um registo a somar na contagem, por isso return em vez de continue
                                    return;
                                }

                                List<MovementAggregateDto> movements = _logic.MovementRepository.GetAggregateList(new MovementAggregateFilter()
                                {
                                    EmployeeIds = new List<Guid>() { employee.IdEmployees },
                                    StartDate = datePeriod,
                                    EndDate = AppConstants.GetEndDay(dateCalc)
                                });
                                // All of these must hold: there are movements in the window, none
                                // of them were made at a device affected to one of the employee's
                                // cost centres, and the first returned movement falls before the
                                // end of the window's first day.
                                if (movements != null && movements.Count > 0 && movements.Where(m => listCostCenters.Contains(m.Device.IdCostCenterAffectation)).ToList().Count == 0 && movements[0].Movement.Date < datePeriod.AddDays(1D))
                                {
                                    balanceValue = fixedValue;
                                    // An existing row for this exact date is updated. Otherwise a
                                    // new row is added that starts at dateCalc and ends at the
                                    // period end worked out above.
                                    if (dateToUpdate == false)
                                    {
                                        dateTmp.BalanceDays = balanceValue;
                                        dateTmp.BalanceHours = balanceValue;
                                        _logic.CrudService.Update(dateTmp);
                                    }
                                    else
                                    {
                                        dateTmp = new EmployeeContingentValueDto()
                                        {
                                            IdContingent = idContingent,
                                            IdEmployees = employee.IdEmployees,
                                            IdEmployeesContingent = idEmployeeContingent,
                                            StartDate = dateCalc,
                                            EndDate = endDate,
                                            BalanceDays = balanceValue,
                                            BalanceHours = balanceValue
                                        };
                                        _logic.CrudService.Add(dateTmp);
                                    }
                                }
                            }
                        }
                        // If no balance was earned and a row already exists for this date, that
                        // row is deleted. Mode 6 therefore keeps rows only for dates that earned
                        // the fixed value.
                        if (balanceValue == 0 && dateToUpdate == false)
                        {
                            _logic.CrudService.Delete<EmployeeContingentValueDto>(dateTmp.IdEmployeesContingentValues);
                        }
                    }

                    // Every mode except 6 always writes its result, even a zero one. BalanceDays
                    // and BalanceHours get the same number whatever DaysOrHours says.
                    if (calcValues != 6)
                    {
                        if (dateToUpdate == false)
                        {
                            dateTmp.BalanceDays = balanceValue;
                            dateTmp.BalanceHours = balanceValue;
                            _logic.CrudService.Update(dateTmp);
                        }
                        else
                        {
                            // The new row covers the period found earlier, or the matched row's
                            // range cannot apply here because none was matched.
                            dateTmp = new EmployeeContingentValueDto()
                            {
                                IdContingent = idContingent,
                                IdEmployees = employee.IdEmployees,
                                IdEmployeesContingent = idEmployeeContingent,
                                StartDate = startDate,
                                EndDate = endDate,
                                BalanceDays = balanceValue,
                                BalanceHours = balanceValue
                            };
                            _logic.CrudService.Add(dateTmp);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged, and the remaining contingents are skipped.
                AppLog.Log.Error("", ex);
            }
        }

        /// <summary>
        /// Takes back the usage an absence had added to the contingents linked to its reason. Only
        /// reasons with NeedContingent equal to 1 are handled. The value rows are chosen by the
        /// absence's start date.
        /// </summary>
        public void DeleteEmployeeContingent(string idReasons, string idEmployee, DateTime startDate, DateTime endDate, bool diasSeguidos)
        {
            try
            {
                ReasonDto reason = _logic.AuxiliarTables.Reasons.Where(x => x.IdReasons == Guid.Parse(idReasons)).FirstOrDefault();
                if(reason != null && reason.NeedContingent == 1)
                {
                    // Only value rows that apply at startDate are affected, even when the absence
                    // runs past the end of that row's period.
                    List<EmployeeContingentValueViewModel> dataEmployeeContingent = _logic.EmployeeRepository.GetEmployeeContingentValuesByDate(Guid.Parse(idEmployee), startDate);

                    List<ReasonContingentDto> reasonContingents = _logic.CrudService.GetByColumn<ReasonContingentDto>(Guid.Parse(idReasons), "idReasons");

                    // A reason can be linked to several contingents, and each linked contingent's
                    // rows are adjusted.
                    foreach(ReasonContingentDto reasonContingent in reasonContingents)
                    {
                        List<EmployeeContingentValueViewModel> employeeContingentFiltered = dataEmployeeContingent.Where(x => x.IdContingent == reasonContingent.IdContingent).ToList();

                        if(employeeContingentFiltered.Count > 0)
                        {
                            foreach(EmployeeContingentValueViewModel employeeContingent in employeeContingentFiltered)
                            {
                                // For day-based contingents, exactly one day is removed, whatever
                                // the length of the startDate–endDate range.
                                if(employeeContingent.DaysOrHours == 1)
                                {
                                    EmployeeContingentValueDto employeeContingentToUpdate = _logic.CrudService.Get<EmployeeContingentValueDto>(employeeContingent.IdEmployeesContingentValues);
                                    if (employeeContingentToUpdate != null)
                                    {
                                        float value = employeeContingentToUpdate.UsedDays - 1;
                                        employeeContingentToUpdate.UsedDays = value;
                                        _logic.CrudService.Update(employeeContingentToUpdate);
                                    }
                                }
                                else
                                {
                                    double hoursToRemove = 0;
                                    DateTime dtTmp = startDate;

                                    // In consecutive-days mode (diasSeguidos), each calendar day
                                    // counts as 7 hours, and no schedule or holiday test is
                                    // applied.
                                    TimeSpan timeToRemoveDiasSeguidos = new TimeSpan(7, 0, 0);

                                    // Walks each day from startDate to endDate, ending day
                                    // included, and adds up the hours to give back.
                                    while (dtTmp <= endDate)
                                    {
                                        ScheduleDto schedule = GetScheduleFromDate(idEmployee, dtTmp);
                                        // Without diasSeguidos, only days on which the employee
                                        // has a schedule and that are not holidays count.
                                        if (schedule.EmployeeHasSchedule == true || diasSeguidos == true)
                                        {
                                            if (VerifyHolidays(dtTmp, idEmployee) == true && diasSeguidos == false)
                                            {
                                                dtTmp = dtTmp.AddDays(1);
                                                continue;
                                            }

                                            DateTime inicioData_ = startDate;
                                            DateTime finalData_ = endDate;
                                            TimeSpan time = new TimeSpan(0, 0, 0, 0);

                                            if (diasSeguidos == false)
                                            {
                                                // The absence time for this day is worked out from
                                                // the day's schedule and the full absence range,
                                                // with zero tolerance.
                                                time = CalculateAbsenceTime(schedule, dtTmp, inicioData_, finalData_, TimeSpan.FromSeconds(0));
                                            }
                                            else
                                            {
                                                time = timeToRemoveDiasSeguidos;
                                            }

                                            //Para apagar alguma horas extras feitas no dia
                                            if (time.Days >= 1)
                                            {
                                                // Drops any whole days from the computed time and
                                                // keeps only the part below 24 h, so extra hours
                                                // that push it past a day are not removed. Example:
                                                // 1.02:00 becomes 2 h.
                                                time = time.Subtract(new TimeSpan(time.Days, 0, 0, 0));
                                            }

                                            
                                            // Example: in consecutive-days mode, a three-day
                                            // absence removes 21 hours.
                                            hoursToRemove += time.TotalHours;
                                        }

                                        dtTmp = dtTmp.AddDays(1);
                                    }

                                    // The row is read again just before the update, and the hours
                                    // are taken off its current UsedHours.
                                    EmployeeContingentValueDto employeeContingentValueDto = _logic.CrudService.Get<EmployeeContingentValueDto>(employeeContingent.IdEmployeesContingentValues);
                                    if (employeeContingentValueDto != null)
                                    {
                                        float value = (float)(employeeContingentValueDto.UsedHours - hoursToRemove);
                                        employeeContingentValueDto.UsedHours = value;
                                        _logic.CrudService.Update(employeeContingentValueDto);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged, and any rows not yet adjusted stay unchanged.
                AppLog.Log.Error("", ex);
            }
        }

        /// <summary>
        /// Recomputes the used amount of each contingent value row linked to the reason and active
        /// at date. The total is rebuilt from the absences in the row's period rather than adjusted
        /// step by step.
        /// </summary>
        public void RecalcEmployeeContingentValues(Guid idEmployees, DateTime date, Guid idReasons)
        {
            try
            {
                List<EmployeeContingentValueViewModel> dataEmployeeContingent = _logic.EmployeeRepository.GetEmployeeContingentValuesByDate(idEmployees, date);

                // The column name comes from the DTO property name through nameof.
                List<ReasonContingentDto> reasonContingents = _logic.CrudService.GetByColumn<ReasonContingentDto>(idReasons, nameof(ReasonContingentDto.IdReasons));

                foreach(ReasonContingentDto reasonContingent in reasonContingents)
                {
                    List<EmployeeContingentValueViewModel> employeeContingentFiltered = dataEmployeeContingent.Where(x => x.IdContingent == reasonContingent.IdContingent).ToList();

                    if(employeeContingentFiltered.Count > 0)
                    {
                        foreach(EmployeeContingentValueViewModel employeeContingent in employeeContingentFiltered)
                        {
                            DateTime startDate = employeeContingent.StartDate;
                            DateTime endDate = employeeContingent.EndDate;

                            // Both bounds are exclusive, so a date on the row's start or end
                            // leaves it unchanged.
                            if (date > startDate && date < endDate)
                            {
                                double totalDaysOrHours = 0;
                                bool days = employeeContingent.DaysOrHours == 1;

                                // All absences of the employee in the row's period are loaded,
                                // then filtered in memory to this reason. Absences with other
                                // reasons linked to the same contingent are not counted.
                                List<AbsenceWithReasonDto> absences = _logic.AbsenceRepository.GetAbsencesWithReasonListDto(new List<Guid>() { idEmployees }, startDate, endDate, null, 0, 0, false);
                                List<AbsenceWithReasonDto> absencesFiltered = absences.Where(x => x.Absence.Reason == idReasons).ToList();
                        
                                if(absencesFiltered.Count > 0)
                                {
                                    foreach(AbsenceWithReasonDto absence in absencesFiltered)
                                    {
                                        // For day-based rows, each absence record counts as one
                                        // day. Otherwise Hours plus Minutes/60 is added. Example:
                                        // 2 h 30 and 1 h 15 give 2.5 + 1.25 = 3.75.
                                        if(days == true)
                                        {
                                            totalDaysOrHours += 1;
                                        }
                                        else
                                        {
                                            int hours = absence.Absence.Hours;
                                            int minutes = absence.Absence.Minutes;

                                            totalDaysOrHours += hours;
                                            totalDaysOrHours += minutes / 60.0;
                                        }
                                    }
                                }

                                // The total is rounded to two decimals. For example, 20 minutes
                                // gives 0.333… and is stored as 0.33.
                                totalDaysOrHours = Math.Round(totalDaysOrHours, 2);

                                EmployeeContingentValueDto employeeContingentValueDto = _logic.CrudService.Get<EmployeeContingentValueDto>(employeeContingent.IdEmployeesContingentValues);
                                if (employeeContingentValueDto != null)
                                {
                                    // The same total replaces both UsedDays and UsedHours,
                                    // overwriting earlier usage instead of adding to it.
                                    employeeContingentValueDto.UsedDays = (float)totalDaysOrHours;
                                    employeeContingentValueDto.UsedHours = (float)totalDaysOrHours;
                                    _logic.CrudService.Update(employeeContingentValueDto);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged, and rows not yet handled keep their old used values.
                AppLog.Log.Error("", ex);
            }
        }
    }
}
