/*
 * Assembles a per-employee, per-day work report from a single bulk fetch of daily work-resume
 * aggregates, plus extra-hour entries and hour-package data loaded up front for all requested
 * employees. For each employee that has aggregate rows, it walks every calendar day of the range.
 * Days with a record get formatted punches, hour figures, approved and rounded extra hours,
 * hour-package balances and per-type extra-hour columns. Days without one may get a placeholder
 * row built from the expected schedule, absences, vacations and holiday or weekend colours. Header
 * and day rows go into the shared model through AddEmployee and AddDay, and running hour sums feed
 * an optional per-employee totals line when getResume is set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using track.application.ReportViewModel;
using track.domain.Constants;
using track.domain.Entities;
using track.application.Models;
using track.application.Helpers;
using track.domain;
using track.domain.Helpers;

namespace track.application.Reporting
{
    public partial class WorkResumeReport : ReportBase
    {
        // "randomId" significa que para os dias sem registro, ao invés do id do work resume ser vazio, será preenchido com um número aleatório, para criar o link do detalhamento nas linhas sem marcação existente.
        public WorkResumeReportViewModel GetWorkResumeReport(List<Guid> idEmployeeList, DateTime startDate, DateTime endDate, bool showColor = true, bool showAbsenceDetails = false, bool showAbsenceCode = false, bool showAbsenceOnlyName = false, 
            bool showMovementsDetails = false, bool showMovementsDetailsInObservations = false, bool randomId = false, bool getParamExtraHours = false, bool showMovementsOrigin = false, bool showZones = false, bool includeLateOnFault = false, bool paramExtraHoursFormatHHmm = false, bool extraHoursSaturdaySundayHolidayHasDayOff = false, bool getResume = false)
        {
            // The start is cut to midnight and the end goes through AppConstants.GetEndDay. The
            // day loop below compares against endDate.Date, so only the end's calendar day decides
            // which day gets the last row.
            startDate = startDate.Date;
            endDate = AppConstants.GetEndDay(endDate);

            // Every list is created before any early return, so callers can enumerate each
            // collection even when no employee is given or none yields data.
            WorkResumeReportViewModel model = new WorkResumeReportViewModel
            {
                DayAbsencesViewModel = new List<WorkResumeDayViewModel>(),
                DayDelaysViewModel = new List<WorkResumeDayViewModel>(),
                DayExtraHoursViewModel = new List<WorkResumeDayViewModel>(),
                DayFaultsViewModel = new List<WorkResumeDayViewModel>(),
                DayViewModel = new List<WorkResumeDayViewModel>(),
                SelectedEmployees = new List<WorkResumeEmployeeViewModel>(),
                SelectedEmployeesAbsences = new List<WorkResumeEmployeeViewModel>(),
                SelectedEmployeesDelays = new List<WorkResumeEmployeeViewModel>(),
                SelectedEmployeesExtraHours = new List<WorkResumeEmployeeViewModel>(),
                SelectedEmployeesFaults = new List<WorkResumeEmployeeViewModel>(),
                Totals = new List<WorkResumeTotalViewModel>()
            };

            // A null or empty employee list returns the empty model without querying any
            // repository.
            if (idEmployeeList == null || idEmployeeList.Count == 0)
            {
                return model;
            }

            // These widened bounds run from ten days before the report start to the end pushed one
            // more day through GetEndDay. They are used only for the schedule lookup below; every
            // other query uses startDate and endDate.
            var startOfDate = startDate.Date;
            var start = startOfDate.AddDays(-10);
            var end = AppConstants.GetEndDay(endDate.AddDays(1));

            // One aggregate query covers all employees and the whole range. Each row carries a
            // day's work resume with its employee, schedule, hour-package resume and work
            // information, plus lists of absences, movements and vacations and the department. The
            // rows are split per employee in memory below.
            var workResumeList = pLogic.WorkResumeRepository.GetWorkResumeAggregate(idEmployeeList, startDate, endDate, false, false, false, false, false, false, true);
            // Extra-hour entries are loaded only when per-day extra columns or the totals line are
            // requested. Otherwise an empty list keeps the later Where calls and loops valid
            // without a query. Loaded entries are limited to startDate..endDate and sorted by
            // date.
            List<ExtraHourDto> extraHoursList = (getParamExtraHours || getResume) ? pLogic.CrudService.GetByFilters<ExtraHourDto>(new CrudFilter[] { CrudFilter.In("IdEmployees", idEmployeeList), CrudFilter.Between("Date", startDate, endDate) }, new CrudOrderBy[] { CrudOrderBy.Ascending("Date") }) : new List<ExtraHourDto>();
            // Hour packages are loaded with no date filter, ordered by employee and then newest
            // date first. The later FirstOrDefault matches on month and year, so if several
            // packages share the previous month, the newest one supplies the balance.
            List<HourPackageDto> hoursPackages = pLogic.CrudService.GetByFilter<HourPackageDto>(CrudFilter.In("IdEmployee", idEmployeeList), CrudOrderBy.Ascending("IdEmployee"), CrudOrderBy.Desc("Date"));
            // The range starts on the first of startDate's month because the lookup below accepts
            // only rows whose Date is exactly the first day of the current day's month.
            List<HourPackageResumeDto> hourPackageResumeDTOs = pLogic.HourPackageRepository.GetHourPackageResumeListDto(idEmployeeList, new DateTime(startDate.Year, startDate.Month, 1), endDate);

            // Employees are processed in the order given, and that order decides the order of
            // headers, day rows and totals in the model.
            foreach (var idEmployee in idEmployeeList)
            {
                // The bulk results are filtered per employee in memory, both the aggregate rows
                // and the extra-hour entries.
                var workResumesForCurrentEmployee = workResumeList.Where(x => x.Employee.IdEmployee.Equals(idEmployee)).ToList();
                var extraHoursListForCurrentEmployee = extraHoursList.Where(x => x.IdEmployees.Equals(idEmployee)).ToList();
                // The employee's display data comes from the cached auxiliary table, not from the
                // aggregate rows.
                var employeeAux = pLogic.AuxiliarTables.Employees.FirstOrDefault(a => a.IdEmployee.Equals(idEmployee));

                // An employee missing from the auxiliary table, or without any aggregate row in
                // the range, is skipped entirely: no header, no day rows and no totals line.
                if (employeeAux != null && workResumesForCurrentEmployee != null && workResumesForCurrentEmployee.Count > 0)
                {
                    // Absences, movements, vacations and department are read from the first row
                    // only and reused for every day of this employee; the same lists on later rows
                    // are never consulted.
                    var workResumesFirstItem = workResumesForCurrentEmployee.FirstOrDefault();
                    var absences = workResumesFirstItem.Absences;
                    var moviments = workResumesFirstItem.Moviments;
                    var vacations =  workResumesFirstItem.Vacations;
                    var department = workResumesFirstItem.Department;
                    // The function text is computed once and repeated in the header, every day row
                    // and the totals line.
                    var function = GetFunction(idEmployee, getResume);

                    //Inserir a linha do Employee que irá agrupar a lista dos WorkResume
                    AddEmployee(model.SelectedEmployees, employeeAux, department.Name, function);

                    //  Carregar os parametros do funcionario
                    var employeesParams = pLogic.Core.GetEmployeeParametersDto(employeeAux);

                    // Expected schedules are fetched only when the parameter to show expected
                    // hours on all days is on. Otherwise the empty dictionary makes every
                    // ContainsKey check below fail, so placeholder rows get no schedule data.
                    Dictionary<DateTime, ScheduleDto> schedulesDictionary = pLogic.Parameters.ParametersDto.ShowExpectedHoursInAllReportDays ? pLogic.Core.GetSchedulesDictionary(idEmployee, start, end, false) : new Dictionary<DateTime, ScheduleDto>();

                    //Inserir a linha do WorkResume que irá compor a listagem principal
                    TimeSpan totalHoursExpected = new TimeSpan();
                    // These sums grow only on days that have a record, and only the getResume
                    // totals line uses them. Days without a record add nothing.
                    TimeSpan totalHoursWorked = new TimeSpan();
                    TimeSpan totalHoursOverTime = new TimeSpan();

                    // Tratar os dias que não existirem workResume
                    var currentDate = startDate.Date;
                    // This is an inclusive walk over each calendar day. currentDate advances by
                    // one day at the bottom of the loop whichever branch ran, including when no
                    // row is added.
                    while (currentDate <= endDate.Date)
                    {
                        // Rows are matched by calendar date. If the aggregate holds more than one
                        // row for the same date, only the first is used.
                        var currentWorkResume = workResumesForCurrentEmployee.FirstOrDefault(x => x.WorkResume.Date.Equals(currentDate.Date));
                        if (currentWorkResume != null)
                        {
                            var workResume = currentWorkResume.WorkResume;
                            var hoursPackageResume = currentWorkResume.HoursPackageResume;
                            var schedule = currentWorkResume.Schedule;
                            var workInformation = currentWorkResume.WorkInformation;
                            // Extra-hour entries with a DeletedAt value are dropped, so they don't
                            // count toward the approved sum built below.
                            var workResumeExtraHoursList = currentWorkResume.WorkResumeExtraHours.Where(x => x.DeletedAt.HasValue == false).ToList();
                            // These are the movements for this day only, matched on the date part.
                            // The same list feeds the observation text, the punch origin suffixes
                            // and the zone names.
                            var movementsCurrentDay = moviments.Where(x => x.Date.Date == workResume.Date.Date).ToList();
                            string movementsDetailsInObservations = string.Empty;
                            // Justification text is collected when either flag is set, but only
                            // showMovementsDetailsInObservations moves it into the observations
                            // column. The collected string is also passed to AddDay on its own.
                            if (showMovementsDetails || showMovementsDetailsInObservations)
                            {
                                if (movementsCurrentDay != null && movementsCurrentDay.Count > 0)
                                {
                                    foreach (var movement in movementsCurrentDay)
                                    {
                                        // Stock phrases are removed before the text is kept.
                                        // "Marcação Mobile" and "Mobile (Offline)" go before plain
                                        // "Mobile", because removing "Mobile" first would leave
                                        // fragments such as "Marcação " or " (Offline)". A
                                        // justification made only of stock phrases trims to empty
                                        // and is dropped.
                                        string addToObservations = movement.Justification.Replace("Marcação Mobile", string.Empty).Replace("Mobile (Offline)", string.Empty).Replace("Mobile", string.Empty).Replace("Saída automática de horário", string.Empty).Replace(("Marcação Automática"), string.Empty).Replace("Portal, Página de marcação", string.Empty).Trim();

                                        if (!string.IsNullOrEmpty(addToObservations))
                                        {
                                            // Kept texts are joined with "; ", including after the
                                            // last one, so two movements give "a; b; ".
                                            movementsDetailsInObservations += addToObservations + "; ";
                                        }
                                    }
                                }
                            }

                            // This is the default row id. It is replaced by the hour-package
                            // resume's id when the day has one; otherwise Guid.Empty goes to
                            // AddDay.
                            var Id = Guid.Empty;
                            // These are the ten punch display slots. A slot left empty means the
                            // record has no accepted punch in that position.
                            var m01 = string.Empty;
                            var m02 = string.Empty;
                            var m03 = string.Empty;
                            var m04 = string.Empty;
                            var m05 = string.Empty;
                            var m06 = string.Empty;
                            var m07 = string.Empty;
                            var m08 = string.Empty;
                            var m09 = string.Empty;
                            var m10 = string.Empty;
                            // Each slot's DateTime starts at a fixed placeholder so AddDay always
                            // receives a value. It is replaced only when the matching punch is
                            // accepted below.
                            DateTime dateTimeMovement01 = new DateTime(2000, 01, 01);
                            DateTime dateTimeMovement02 = new DateTime(2000, 01, 01);
                            DateTime dateTimeMovement03 = new DateTime(2000, 01, 01);
                            DateTime dateTimeMovement04 = new DateTime(2000, 01, 01);
                            DateTime dateTimeMovement05 = new DateTime(2000, 01, 01);
                            DateTime dateTimeMovement06 = new DateTime(2000, 01, 01);
                            DateTime dateTimeMovement07 = new DateTime(2000, 01, 01);
                            DateTime dateTimeMovement08 = new DateTime(2000, 01, 01);
                            DateTime dateTimeMovement09 = new DateTime(2000, 01, 01);
                            DateTime dateTimeMovement10 = new DateTime(2000, 01, 01);
                            // A punch counts only if its year is after 2007; older values, such as
                            // a default DateTime, leave the slot blank. A punch on or after
                            // midnight following the record's date gets a trailing "*", so an exit
                            // in the early hours of the next morning is marked.
                            if (workResume.M1.Year > 2007)
                            {
                                dateTimeMovement01 = workResume.M1;
                                m01 = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(dateTimeMovement01);
                                if (dateTimeMovement01 >= currentDate.Date.AddDays(1))
                                {
                                    m01 += "*";
                                }

                                // When requested, the text from GetMovementLocation for this punch
                                // time is appended after the time and after any "*".
                                if (showMovementsOrigin)
                                {
                                    m01 += GetMovementLocation(movementsCurrentDay, dateTimeMovement01);
                                }
                            }
                            // Slots 2 to 10 repeat the slot 1 rules: the year check, the "*" for
                            // next-day punches and the optional origin suffix.
                            if (workResume.M2.Year > 2007)
                            {
                                dateTimeMovement02 = workResume.M2;
                                m02 = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(dateTimeMovement02);
                                if (dateTimeMovement02 >= currentDate.Date.AddDays(1))
                                {
                                    m02 += "*";
                                }

                                if (showMovementsOrigin)
                                {
                                    m02 += GetMovementLocation(movementsCurrentDay, dateTimeMovement02);
                                }
                            }
                            if (workResume.M3.Year > 2007)
                            {
                                dateTimeMovement03 = workResume.M3;
                                m03 = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(dateTimeMovement03);
                                if (dateTimeMovement03 >= currentDate.Date.AddDays(1))
                                {
                                    m03 += "*";
                                }

                                if (showMovementsOrigin)
                                {
                                    m03 += GetMovementLocation(movementsCurrentDay, dateTimeMovement03);
                                }
                            }
                            if (workResume.M4.Year > 2007)
                            {
                                dateTimeMovement04 = workResume.M4;
                                m04 = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(dateTimeMovement04);
                                if (dateTimeMovement04 >= currentDate.Date.AddDays(1))
                                {
                                    m04 += "*";
                                }

                                if (showMovementsOrigin)
                                {
                                    m04 += GetMovementLocation(movementsCurrentDay, dateTimeMovement04);
                                }
                            }
                            if (workResume.M5.Year > 2007)
                            {
                                dateTimeMovement05 = workResume.M5;
                                m05 = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(dateTimeMovement05);
                                if (dateTimeMovement05 >= currentDate.Date.AddDays(1))
                                {
                                    m05 += "*";
                                }

                                if (showMovementsOrigin)
                                {
                                    m05 += GetMovementLocation(movementsCurrentDay, dateTimeMovement05);
                                }
                            }
                            if (workResume.M6.Year > 2007)
                            {
                                dateTimeMovement06 = workResume.M6;
                                m06 = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(dateTimeMovement06);
                                if (dateTimeMovement06 >= currentDate.Date.AddDays(1))
                                {
                                    m06 += "*";
                                }

                                if (showMovementsOrigin)
                                {
                                    m06 += GetMovementLocation(movementsCurrentDay, dateTimeMovement06);
                                }
                            }
                            if (workResume.M7.Year > 2007)
                            {
                                dateTimeMovement07 = workResume.M7;
                                m07 = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(dateTimeMovement07);
                                if(dateTimeMovement07 >= currentDate.Date.AddDays(1))
                                {
                                    m07 += "*";
                                }

                                if(showMovementsOrigin)
                                {
                                    m07 += GetMovementLocation(movementsCurrentDay, dateTimeMovement07);
                                }
                            }
                            if (workResume.M8.Year > 2007)
                            {
                                dateTimeMovement08 = workResume.M8;
                                m08 = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(dateTimeMovement08);
                                if(dateTimeMovement08 >= currentDate.Date.AddDays(1))
                                {
                                    m08 += "*";
                                }

                                if(showMovementsOrigin)
                                {
                                    m08 += GetMovementLocation(movementsCurrentDay, dateTimeMovement08);
                                }
                            }
                            if (workResume.M9.Year > 2007)
                            {
                                dateTimeMovement09 = workResume.M9;
                                m09 = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(dateTimeMovement09);
                                if(dateTimeMovement09 >= currentDate.Date.AddDays(1))
                                {
                                    m09 += "*";
                                }

                                if(showMovementsOrigin)
                                {
                                    m09 += GetMovementLocation(movementsCurrentDay, dateTimeMovement09);
                                }
                            }
                            if (workResume.M10.Year > 2007)
                            {
                                dateTimeMovement10 = workResume.M10;
                                m10 = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(dateTimeMovement10);
                                if(dateTimeMovement10 >= currentDate.Date.AddDays(1))
                                {
                                    m10 += "*";
                                }

                                if(showMovementsOrigin)
                                {
                                    m10 += GetMovementLocation(movementsCurrentDay, dateTimeMovement10);
                                }
                            }

                            // Hours are turned into text here, and the totals further down
                            // re-parse these strings, so their format decides what gets summed.
                            var minWorkHours = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(workResume.MinWorkHours);
                            var fullEfectiveWorkHours = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(workResume.FullEfectiveWorkHours, true);
                            // The FullEffectiveHours parameter chooses whether the effective
                            // column shows full effective hours or plain effective hours.
                            var efectiveWorkHours = pLogic.Parameters.ParametersDto.FullEffectiveHours ? fullEfectiveWorkHours : DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(workResume.EfectiveWorkHours, true);

                            var efectiveWorkHoursManual = workResume.EfectiveWorkHoursManual;
                            var manualValue = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(workResume.EfectiveWorkHoursManualValue);
                            // When the manual flag is on, the manual value replaces the effective
                            // hours in the combined column, in the worked-hours total and in
                            // hoursEfectiveWork below. The separate efectiveWorkHours column keeps
                            // the computed value.
                            var efectiveWorkHoursManualOrEfectiveHours = efectiveWorkHoursManual ? manualValue : efectiveWorkHours;
                            // Approved records keep their display value. Unapproved records reset
                            // to "00:00" and, if they have entries, are rebuilt from only the
                            // entries individually flagged as approved.
                            var extraHours = workResume.ExtraHoursToDisplay;

                            if (!workResume.ExtraHoursAproved)
                            {
                                extraHours = "00:00";
                                if (workResumeExtraHoursList != null && workResumeExtraHoursList.Count > 0)
                                {
                                    // Today's date at midnight is only a zero base for adding
                                    // durations. Only the hour and minute of the result are read
                                    // afterwards, so approved entries of 01:20 and 00:50 give
                                    // 02:10.
                                    var extraHoursApproved = DateTime.Now.Date;
                                    foreach (var extraHourApproved in workResumeExtraHoursList)
                                    {
                                        if (extraHourApproved.ExtraHoursApproved)
                                        {
                                            extraHoursApproved = extraHoursApproved.AddHours(extraHourApproved.ExtraHours.Hour).AddMinutes(extraHourApproved.ExtraHours.Minute).AddSeconds(extraHourApproved.ExtraHours.Second);
                                        }
                                    }

                                    var extraHoursApprovedDate = extraHoursApproved;

                                    // This rounds the approved sum to blocks of
                                    // MinTimeForExtraHours minutes within the hour. blocksInHour
                                    // is 60 integer-divided by the block size, so 15 gives four
                                    // blocks starting at 0, 15, 30 and 45. Minutes exactly on a
                                    // block boundary match no branch and stay unchanged.
                                    if (pLogic.Parameters.ParametersDto.RoundExtraHours)
                                    {
                                        int timeMaxIncrement = pLogic.Parameters.ParametersDto.MinTimeForExtraHours;
                                        var blocksInHour = 60 / timeMaxIncrement;
                                        for (int idx = 0; idx < blocksInHour; idx++)
                                        {
                                            // The first block has its own test because its lower
                                            // bound is 0. A minute value of 0 must stay as is,
                                            // while values strictly between 0 and the block size
                                            // are rounded.
                                            if (idx == 0)
                                            {
                                                if (extraHoursApprovedDate.Minute > 0 && extraHoursApprovedDate.Minute < timeMaxIncrement)
                                                {
                                                    // In round-up mode, minutes that reach half a block
                                                    // go up to the block size; otherwise they go down to
                                                    // the full hour. With 15-minute blocks, 10 minutes
                                                    // (≥ 7.5) become 15 and 5 minutes become 0, and
                                                    // seconds are cleared in both cases.
                                                    if (pLogic.Parameters.ParametersDto.RoundExtraHoursUp)
                                                    {
                                                        var halfTimeForExtraHours = (pLogic.Parameters.ParametersDto.MinTimeForExtraHours / 2.0);

                                                        if (extraHoursApprovedDate.Minute >= halfTimeForExtraHours)
                                                        {//Se valor da hora estiver superior a 30 = 45 >= (60 / 2) && <= 60
                                                            extraHoursApprovedDate = extraHoursApprovedDate.AddMinutes(timeMaxIncrement - extraHoursApprovedDate.Minute);
                                                            extraHoursApprovedDate = extraHoursApprovedDate.AddSeconds(-extraHoursApprovedDate.Second);
                                                        }
                                                        else
                                                        {//Se valor da hora estiver abaixo de 30 = 17 > 0  && < (60 / 2)
                                                            extraHoursApprovedDate = extraHoursApprovedDate.AddMinutes(-extraHoursApprovedDate.Minute);
                                                            extraHoursApprovedDate = extraHoursApprovedDate.AddSeconds(-extraHoursApprovedDate.Second);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Without round-up mode, minutes inside the first
                                                        // block are always cut to the full hour, so 14
                                                        // becomes 0.
                                                        extraHoursApprovedDate = extraHoursApprovedDate.AddMinutes(-extraHoursApprovedDate.Minute);
                                                        extraHoursApprovedDate = extraHoursApprovedDate.AddSeconds(-extraHoursApprovedDate.Second);
                                                    }
                                                }
                                            }// Validar do primeiro "bloco"
                                            else
                                            {
                                                // For later blocks, minutes strictly inside block
                                                // idx are measured from the block start. With
                                                // 15-minute blocks, 38 minutes fall in idx 2 (30 to
                                                // 45) and give an offset of 8.
                                                if (extraHoursApprovedDate.Minute > (timeMaxIncrement * idx) && extraHoursApprovedDate.Minute < (timeMaxIncrement * (idx + 1)))
                                                {
                                                    if (pLogic.Parameters.ParametersDto.RoundExtraHoursUp)
                                                    {
                                                        var halfTimeForExtraHours = (pLogic.Parameters.ParametersDto.MinTimeForExtraHours / 2.0);
                                                        var verifyMinutes = extraHoursApprovedDate.Minute - (timeMaxIncrement * idx);
                                                        // An offset of at least half a block moves the time
                                                        // to the next boundary: 38 with offset 8 gains 7
                                                        // minutes and becomes 45. In the last block this
                                                        // carries into the next hour, so 53 becomes the next
                                                        // hour's 00. Later iterations test only strictly
                                                        // inside a block, so a rounded value is never
                                                        // rounded again.
                                                        if (verifyMinutes >= halfTimeForExtraHours)
                                                        {
                                                            extraHoursApprovedDate = extraHoursApprovedDate.AddMinutes(timeMaxIncrement - verifyMinutes);
                                                            extraHoursApprovedDate = extraHoursApprovedDate.AddSeconds(-extraHoursApprovedDate.Second);
                                                        }
                                                        else
                                                        {
                                                            // An offset below half a block drops back to the
                                                            // block start, so 33 becomes 30.
                                                            var minutes = extraHoursApprovedDate.Minute;
                                                            extraHoursApprovedDate = extraHoursApprovedDate.AddMinutes((timeMaxIncrement * idx) - minutes);
                                                            extraHoursApprovedDate = extraHoursApprovedDate.AddSeconds(-extraHoursApprovedDate.Second);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Without round-up mode, minutes inside a later
                                                        // block are always cut to its start, so 44 becomes
                                                        // 30.
                                                        var minutes = extraHoursApprovedDate.Minute;
                                                        extraHoursApprovedDate = extraHoursApprovedDate.AddMinutes((timeMaxIncrement * idx) - minutes);
                                                        extraHoursApprovedDate = extraHoursApprovedDate.AddSeconds(-extraHoursApprovedDate.Second);
                                                    }
                                                }
                                            }
                                        }//FIN FOR
                                    }

                                    // Hour and minute are zero-padded to two digits so the text
                                    // fits the hh:mm parsing below; 2 h 5 min becomes "02:05".
                                    var hour = extraHoursApprovedDate.Hour >= 10 ? $"{extraHoursApprovedDate.Hour}" : $"0{extraHoursApprovedDate.Hour}";
                                    var minute = extraHoursApprovedDate.Minute >= 10 ? $"{extraHoursApprovedDate.Minute}" : $"0{extraHoursApprovedDate.Minute}";
                                    extraHours = $"{hour}:{minute}";
                                }
                            }

                            TimeSpan workHoursTimeSpan;
                            // Each day's text is parsed with the exact two-digit hh:mm pattern.
                            // Text that doesn't fit, such as an empty string, adds nothing to the
                            // running total instead of throwing.
                            if (TimeSpan.TryParseExact(minWorkHours, @"hh\:mm", CultureInfo.InvariantCulture, out workHoursTimeSpan))
                            {
                                totalHoursExpected = totalHoursExpected.Add(workHoursTimeSpan);
                            }

                            TimeSpan efectiveWorkHoursTimeSpan;
                            if (TimeSpan.TryParseExact(efectiveWorkHoursManualOrEfectiveHours, @"hh\:mm", CultureInfo.InvariantCulture, out efectiveWorkHoursTimeSpan))
                            {
                                totalHoursWorked = totalHoursWorked.Add(efectiveWorkHoursTimeSpan);
                            }

                            TimeSpan extraHoursTimeSpan;
                            if (TimeSpan.TryParseExact(extraHours, @"hh\:mm", CultureInfo.InvariantCulture, out extraHoursTimeSpan))
                            {
                                totalHoursOverTime = totalHoursOverTime.Add(extraHoursTimeSpan);
                            }

                            // The record's computed extra hours are formatted separately from the
                            // approved display value and sent to AddDay as their own column.
                            var roundedExtraHours = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(workResume.ExtraHours, true);
                            var lateTime = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(workResume.LateTime);
                            // Observations default to the work information name. With the
                            // justification option they are replaced by the collected text, even
                            // when that text is empty.
                            var observations = workInformation.Name;
                            if (showMovementsDetailsInObservations)
                            {
                                observations = movementsDetailsInObservations;
                            }
                            // Absence text is chosen by priority: details, then code, then name
                            // only, then the default description. Only the first flag that is set
                            // counts.
                            var absenceDescription = workResume.AbsenceDescription;
                            if (showAbsenceDetails)
                            {
                                absenceDescription = workResume.AbsenceDescriptionDetails;
                            }
                            else if (showAbsenceCode)
                            {
                                absenceDescription = workResume.AbsenceDescriptionCode;
                            }
                            else if (showAbsenceOnlyName)
                            {
                                absenceDescription = workResume.AbsenceDescriptionOnlyName;
                            }
                            // HasExceptions is numeric on the record, and only the value 1 counts
                            // as having exceptions.
                            bool hasExceptions = workResume.HasExceptions == 1;
                            bool hasFaults = workResume.Fault;
                            float hoursExpectedWork = workResume.HoursExpectedWork;
                            float hoursEfectiveWork = efectiveWorkHoursManual ? workResume.HoursEfectiveWorkManualValue : workResume.HoursEfectiveWork;
                            float hoursLateTime = workResume.HoursLateTime;
                            float hoursExtra = workResume.HoursExtra;
                            var fontColor = workResume.TextColor;
                            var backColorCell = workResume.BackColor;
                            // hoursExtra is rebuilt from the final extraHours text as total
                            // minutes, overriding the record's HoursExtra, so "01:30" becomes 90.
                            // Text without a colon, or with non-numeric parts, makes the
                            // conversion throw, and the value falls back to 0.
                            try
                            {
                                var hoursAndMinutes = extraHours.Split(':');
                                hoursExtra = (Convert.ToInt32(hoursAndMinutes[0]) * 60) + Convert.ToInt32(hoursAndMinutes[1]);
                            }
                            catch
                            {
                                hoursExtra = 0;
                            }

                            // Hour-package columns start at "00:00" and keep it when no matching
                            // data is found below.
                            var hourPackageBalanceForMonth = "00:00";
                            var hourPackageBalanceForYear = "00:00";
                            var hourPackageTotal = "00:00";
                            var hourPackageExtraHours = "00:00";
                            var hourPackageDebit = "00:00";
                            var hourPackageCompensate = "00:00";
                            #region GetData
                            // The carried balance comes from the package dated in the month before
                            // the current day, so a day in March reads February's package. For
                            // January, AddMonths(-1) lands in December of the year before, so the
                            // year check still matches.
                            var currentDateAux = currentDate.AddMonths(-1);
                            var balanceTotalMinute = 0;
                            var balance = hoursPackages.FirstOrDefault(a => a.IdEmployee.Equals(currentWorkResume.Employee.IdEmployee) && a.Date.Month.Equals(currentDateAux.Month) && a.Date.Year.Equals(currentDateAux.Year));
                            if (balance != null)
                            {
                                // The balance is cast to an int minute count before any cap is
                                // applied.
                                balanceTotalMinute = (int)balance.Balance;

                                // Caps apply in sequence and only when positive: a quarterly cap
                                // in January, April, July and October, then the monthly cap, then
                                // a January year-transition cap. Each cap only lowers a balance
                                // above it, and negative balances pass through untouched. For
                                // example, 600 minutes in April with a quarter cap of 480 and a
                                // month cap of 300 ends at 300.
                                if (employeesParams.HourPackageMaxQuarterPass > 0)
                                {
                                    if (currentDate.Month == 1 || currentDate.Month == 4 || currentDate.Month == 7 || currentDate.Month == 10)
                                    {
                                        if (balanceTotalMinute > employeesParams.HourPackageMaxQuarterPass && employeesParams.HourPackageMaxQuarterPass > 0)
                                            balanceTotalMinute = employeesParams.HourPackageMaxQuarterPass;
                                    }
                                }
                                if (balanceTotalMinute > employeesParams.HourPackageMaxMonthPass && employeesParams.HourPackageMaxMonthPass > 0)
                                    balanceTotalMinute = employeesParams.HourPackageMaxMonthPass;

                                if (currentDate.Month == 1 && balanceTotalMinute > employeesParams.HourPackageYearTransitionMinutes && employeesParams.HourPackageYearTransitionMinutes > 0)
                                    balanceTotalMinute = employeesParams.HourPackageYearTransitionMinutes;

                                // The sign is written separately because TotalHours and Minutes
                                // both carry it. -90 minutes give "-01:30", and -30 minutes give
                                // "-00:30", where (int)TotalHours alone would have lost the sign.
                                // Hours are not capped at 24, so 1500 minutes show as "25:00".
                                var balanceTotaTimeSpan = TimeSpan.FromMinutes(balanceTotalMinute);
                                var hourAux = "";
                                if (balanceTotaTimeSpan.TotalHours < 0) hourAux = "-";
                                var balanceHour = ((int)balanceTotaTimeSpan.TotalHours).ToString().Replace("-", "");
                                if (balanceHour.Length < 2) balanceHour = "0" + balanceHour;
                                var balanceMin = balanceTotaTimeSpan.Minutes.ToString().Replace("-", "");
                                if (balanceMin.Length < 2) balanceMin = "0" + balanceMin;
                                hourPackageBalanceForMonth = $"{hourAux}{balanceHour}:{balanceMin}";
                            }

                            // These are the employee's package resume rows dated exactly on the
                            // first of the current day's month. The Where result is never null,
                            // and Count() and the foreach each enumerate it.
                            var hourPackageList = hourPackageResumeDTOs.Where(x => x.IdEmployee.Equals(currentWorkResume.Employee.IdEmployee) && x.Date == new DateTime(currentDate.Year, currentDate.Month, 1));
                            if (hourPackageList != null && hourPackageList.Count() > 0)
                            {
                                var totalMinute = 0;
                                // Each row contributes its manual total when flagged manual,
                                // otherwise its computed total, cast to whole minutes.
                                foreach (var hourPackage in hourPackageList)
                                {
                                    if (hourPackage.Manual)
                                    {
                                        totalMinute += (int)hourPackage.TotalManual;
                                    }
                                    else
                                    {
                                        totalMinute += (int)hourPackage.Total;
                                    }
                                }
                                var totalTimeSpan = TimeSpan.FromMinutes(totalMinute);
                                var hourAux = "";
                                if (totalTimeSpan.TotalHours < 0) hourAux = "-";
                                var totalHour = ((int)totalTimeSpan.TotalHours).ToString().Replace("-", "");
                                if (totalHour.Length < 2) totalHour = "0" + totalHour;
                                var totalMin = totalTimeSpan.Minutes.ToString().Replace("-", "");
                                if (totalMin.Length < 2) totalMin = "0" + totalMin;
                                // The month's summed minutes become the extra-hour package column,
                                // formatted with the same sign rules as the balance.
                                hourPackageExtraHours = $"{hourAux}{totalHour}:{totalMin}";

                                // Adding the carried, capped balance gives the year balance: 90
                                // minutes for the month plus a balance of 480 gives 570, shown as
                                // "09:30". When the month has no rows, this column stays "00:00"
                                // even if a balance exists.
                                totalMinute += balanceTotalMinute;
                                totalTimeSpan = TimeSpan.FromMinutes(totalMinute);
                                hourAux = "";
                                if (totalTimeSpan.TotalHours < 0) hourAux = "-";
                                totalHour = ((int)totalTimeSpan.TotalHours).ToString().Replace("-", "");
                                if (totalHour.Length < 2) totalHour = "0" + totalHour;
                                totalMin = totalTimeSpan.Minutes.ToString().Replace("-", "");
                                if (totalMin.Length < 2) totalMin = "0" + totalMin;
                                hourPackageBalanceForYear = $"{hourAux}{totalHour}:{totalMin}";
                            }

                            // The day's own package resume supplies the row id and both the
                            // computed and manual totals, each formatted with the same sign
                            // handling as above.
                            if (hoursPackageResume != null)
                            {
                                Id = hoursPackageResume.IdHoursPackageResume;

                                var timeSpanHourPackage = TimeSpan.FromMinutes(hoursPackageResume.Total);
                                var affecAux = "";
                                if (timeSpanHourPackage.TotalHours < 0) affecAux = "-";
                                var hourPackageTotalHour = ((int)timeSpanHourPackage.TotalHours).ToString().Replace("-", "");
                                if (hourPackageTotalHour.Length < 2) hourPackageTotalHour = "0" + hourPackageTotalHour;
                                var hourPackageTotalMin = timeSpanHourPackage.Minutes.ToString().Replace("-", "");
                                if (hourPackageTotalMin.Length < 2) hourPackageTotalMin = "0" + hourPackageTotalMin;
                                hourPackageTotal = $"{affecAux}{hourPackageTotalHour}:{hourPackageTotalMin}";

                                var hoursPackageResumeTotalManual = TimeSpan.FromMinutes(hoursPackageResume.TotalManual);
                                affecAux = "";
                                if (hoursPackageResumeTotalManual.TotalHours < 0) affecAux = "-";
                                var hoursPackageResumeTotalManualHour = ((int)hoursPackageResumeTotalManual.TotalHours).ToString().Replace("-", "");
                                if (hoursPackageResumeTotalManualHour.Length < 2) hoursPackageResumeTotalManualHour = "0" + hoursPackageResumeTotalManualHour;
                                var hoursPackageResumeTotalManualMin = hoursPackageResumeTotalManual.Minutes.ToString().Replace("-", "");
                                if (hoursPackageResumeTotalManualMin.Length < 2) hoursPackageResumeTotalManualMin = "0" + hoursPackageResumeTotalManualMin;
                                hourPackageCompensate = $"{affecAux}{hoursPackageResumeTotalManualHour}:{hoursPackageResumeTotalManualMin}";

                                //hourPackageDebit
                                if (hoursPackageResume.Approved)
                                {
                                    // The debit column is filled only for approved resumes, taking
                                    // the manual figure when flagged manual and the computed one
                                    // otherwise. Unapproved resumes leave it at "00:00".
                                    if (hoursPackageResume.Manual)
                                    {
                                        hourPackageDebit = hourPackageCompensate;
                                    }
                                    else
                                    {
                                        hourPackageDebit = hourPackageTotal;
                                    }
                                }
                            }
                            #endregion

                            // Night work is formatted directly with the 24-hour "HH:mm" pattern
                            // rather than through DateTimeHelper.
                            var nightWork = workResume.NightWork.ToString("HH:mm");
                            var manualValueOvertime = DateTimeHelper.DateTimeToStringOnlyHourAbbreviated(workResume.ExtraHoursManualValue);

                            var closed = workResume.Closed;
                            var closedToEmployees = workResume.ClosedToEmployees;
                            var observationsWorkResume = workResume.Observations;
                            #region Extra Hours
                            // Per-type extra columns start at "00:00" in hour-format mode and as
                            // empty text otherwise, so types with no entry read as zero or blank.
                            var paramsExtrasAux = paramExtraHoursFormatHHmm ? "00:00" : "";
                            var extra1 = paramsExtrasAux;
                            var extra2 = paramsExtrasAux;
                            var extra3 = paramsExtrasAux;
                            var extra4 = paramsExtrasAux;
                            var extraSaturday = paramsExtrasAux;
                            var extraSunday = paramsExtrasAux;
                            var extraHoliday = paramsExtrasAux;
                            var extraDay = paramsExtrasAux;
                            var extraNight = paramsExtrasAux;
                            var extraNocturnal = paramsExtrasAux;
                            var extraRangeOne = paramsExtrasAux;
                            var extraGreater = paramsExtrasAux;
                            var extraDayOff = paramsExtrasAux;
                            var extraHolidayWork = paramsExtrasAux;
                            var extraSundayWork = paramsExtrasAux;
                            var extraSaturdayWork = paramsExtrasAux;
                            var extraOneNight = paramsExtrasAux;
                            var extraTwoNight = paramsExtrasAux;
                            var extraDayOffNight = paramsExtrasAux;
                            var zones = "";

                            // Zone names of the day's movements are joined with " | ", skipping
                            // movements for which GetZoneName returns no name. This is tried only
                            // when the zone table has entries.
                            if (showZones)
                            {
                                if (movementsCurrentDay != null && pLogic.AuxiliarTables.Zones != null && pLogic.AuxiliarTables.Zones.Count > 0)
                                {
                                    foreach (var movement in movementsCurrentDay)
                                    {
                                        var zoneName = pLogic.Core.GetZoneName(movement);
                                        if (!string.IsNullOrEmpty(zoneName)){
                                            zones += (zones == "" ? zoneName : " | " + zoneName);
                                        }
                                    }
                                }
                            }
                            // Per-type columns for the day are filled from the entries loaded
                            // earlier, but only when getParamExtraHours is set, even though
                            // getResume alone also loads them.
                            if (getParamExtraHours && extraHoursList != null && extraHoursList.Count > 0)
                            {
                                var extraHoursBaseList = extraHoursList.Where(x => x.IdEmployees.Equals(idEmployee) && x.Date.Date.Equals(currentDate.Date)).ToList();
                                if (extraHoursBaseList != null && extraHoursBaseList.Count > 0)
                                {
                                    var extraHoursPaydaysOff = (decimal)0;
                                    foreach (var extraHoursBase in extraHoursBaseList)
                                    {
                                        var quantity = extraHoursBase.Quantity;
                                        // Each quantity is scaled by the factor of its extra-hour
                                        // type; an unknown type or a missing table gives factor 0
                                        // and a zero value. For example, 2 hours with factor 1.5
                                        // become 3.
                                        quantity = quantity * (pLogic.AuxiliarTables.TypeExtraHours?.FirstOrDefault(x => x.IdTypeExtraHours.Equals(extraHoursBase.IdTypeExtraHours))?.Factor ?? 0);
                                        // Hour-format mode converts decimal hours through
                                        // Conversions.HoursToHourFormat. Otherwise the value is
                                        // rounded to two decimals and printed with the current
                                        // culture's decimal separator.
                                        var quantityAux = paramExtraHoursFormatHHmm ? Conversions.HoursToHourFormat((double)quantity) : Math.Round(quantity, 2).ToString();
                                        // Each known type id sets its own column, and unlisted
                                        // type ids are ignored. A second entry of the same type on
                                        // the same day overwrites the first instead of adding to
                                        // it.
                                        if (extraHoursBase.IdTypeExtraHours == AppIdentifiers.idTypeExtraHoursDefault)
                                        {
                                            extra1 = quantityAux;
                                        }
                                        else if (extraHoursBase.IdTypeExtraHours == AppIdentifiers.idTypeExtraHoursFirstExtraHour)
                                        {
                                            extra2 = quantityAux;
                                        }
                                        else if (extraHoursBase.IdTypeExtraHours == AppIdentifiers.idTypeExtraHoursSecondExtraHour)
                                        {
                                            extra3 = quantityAux;
                                        }
                                        else if (extraHoursBase.IdTypeExtraHours == AppIdentifiers.idTypeExtraHoursThirdExtraHour)
                                        {
                                            extra4 = quantityAux;
                                        }
                                        else if (extraHoursBase.IdTypeExtraHours == AppIdentifiers.idTypeExtraHoursSaturdays)
                                        {
                                            extraSaturday = quantityAux;
                                            // With the day-off option on, Saturday, Sunday and
                                            // holiday quantities also add to the day-off sum,
                                            // besides filling their own columns.
                                            if (extraHoursSaturdaySundayHolidayHasDayOff)
                                            {
                                                extraHoursPaydaysOff += quantity;
                                            }
                                        }
                                        else if (extraHoursBase.IdTypeExtraHours == AppIdentifiers.idTypeExtraHoursSundays)
                                        {
                                            extraSunday = quantityAux;
                                            if (extraHoursSaturdaySundayHolidayHasDayOff)
                                            {
                                                extraHoursPaydaysOff += quantity;
                                            }
                                        }
                                        else if (extraHoursBase.IdTypeExtraHours == AppIdentifiers.idTypeExtraHoursHolidays)
                                        {
                                            extraHoliday = quantityAux;
                                            if (extraHoursSaturdaySundayHolidayHasDayOff)
                                            {
                                                extraHoursPaydaysOff += quantity;
                                            }
                                        }
                                        else if (extraHoursBase.IdTypeExtraHours == AppIdentifiers.idTypeExtraHoursDay)
                                        {
                                            extraDay = quantityAux;
                                        }
                                        else if (extraHoursBase.IdTypeExtraHours == AppIdentifiers.idTypeExtraHoursNight)
                                        {
                                            extraNight = quantityAux;
                                        }
                                        else if (extraHoursBase.IdTypeExtraHours == AppIdentifiers.idTypeExtraHoursNocturnal)
                                        {
                                            extraNocturnal = quantityAux;
                                        }
                                        else if (extraHoursBase.IdTypeExtraHours == AppIdentifiers.idTypeExtraHoursUntilLimit)
                                        {
                                            extraRangeOne = quantityAux;
                                        }
                                        else if (extraHoursBase.IdTypeExtraHours == AppIdentifiers.idTypeExtraHoursAfterLimit)
                                        {
                                            extraGreater = quantityAux;
                                        }
                                        else if (extraHoursBase.IdTypeExtraHours == AppIdentifiers.idTypeExtraHoursOnDayOff)
                                        {
                                            // Day-off entries have no column of their own; they
                                            // only feed the day-off sum, whatever the day-off
                                            // option says.
                                            extraHoursPaydaysOff += quantity;
                                        }
                                        else if (extraHoursBase.IdTypeExtraHours == AppIdentifiers.idTypeExtraHoursWorkOnHolidays)
                                        {
                                            extraHolidayWork = quantityAux;
                                        }
                                        else if (extraHoursBase.IdTypeExtraHours == AppIdentifiers.idTypeExtraHoursWorkOnSundays)
                                        {
                                            extraSundayWork = quantityAux;
                                        }
                                        else if (extraHoursBase.IdTypeExtraHours == AppIdentifiers.idTypeExtraHoursWorkOnSaturdays)
                                        {
                                            extraSaturdayWork = quantityAux;
                                        }
                                        else if (extraHoursBase.IdTypeExtraHours == AppIdentifiers.idTypeExtraHoursFirstExtraHourNight)
                                        {
                                            extraOneNight = quantityAux;
                                        }
                                        else if (extraHoursBase.IdTypeExtraHours == AppIdentifiers.idTypeExtraHoursSecondExtraHourNight)
                                        {
                                            extraTwoNight = quantityAux;
                                        }
                                        else if (extraHoursBase.IdTypeExtraHours == AppIdentifiers.idTypeExtraHoursOnDayOffNight)
                                        {
                                            extraDayOffNight = quantityAux;
                                        }
                                    }//fim foreach

                                    // The day-off column is the sum of the scaled quantities
                                    // gathered above, so Saturday 3 plus day-off 2 gives 5. It
                                    // keeps its default when the day has no entries.
                                    extraDayOff = paramExtraHoursFormatHHmm ? Conversions.HoursToHourFormat((double)extraHoursPaydaysOff) : Math.Round(extraHoursPaydaysOff, 2).ToString();
                                }
                            }
                            #endregion
                            // Turning colours off forces black text on white for rows that have a
                            // record. Placeholder rows are coloured separately below and ignore
                            // this flag.
                            if (!showColor)
                            {
                                fontColor = "Black";
                                backColorCell = "White";
                            }

                            // Normal hours are full effective time minus night work, passed to
                            // AddDay in hour format.
                            TimeSpan normalHoursWorked = workResume.FullEfectiveWorkHoursTimeSpan - workResume.NightWorkTimeSpan;

                            var isOnVacancies = workResume.IsOnVacancies;
                            var isOnAbsences = workResume.IsOnAbsences;

                            // A user whose role has the OnlyIsData flag, combined with the
                            // parameter that limits such roles to days with errors, sees only days
                            // with exceptions. Everyone else sees every recorded day.
                            if(!pLogic.EmployeeDetails.Role.OnlyIsDataBool || !pLogic.Parameters.ParametersDto.OnlyShowToRolesOnlyIsDataDaysWithErrors || hasExceptions)
                            {
                                // The three booleans after isOnAbsences cover extra hours,
                                // lateness and fault. The first two are true when the extra-hours
                                // or late text differs from "00:00". The fault flag is true on
                                // exceptions or faults, or on lateness when includeLateOnFault is
                                // set. The last argument is "S" when the schedule id equals
                                // AppIdentifiers.idSchedules, else "N".
                                AddDay(model, employeeAux, department.Name, function, workResume.Date, workResume.IdWorkResume, isOnAbsences, extraHours != "00:00", lateTime != "00:00", hasExceptions || hasFaults || (includeLateOnFault && lateTime != "00:00"), m01, m02, m03, m04, m05, m06, m07, m08, m09,
                                    m10, minWorkHours, efectiveWorkHours, extraHours, lateTime, observations, absenceDescription, hasExceptions, hoursExpectedWork, hoursEfectiveWork, hoursLateTime,
                                    hoursExtra, fontColor, backColorCell, schedule.Name, hourPackageBalanceForMonth, hourPackageDebit, hourPackageExtraHours, hourPackageBalanceForYear, dateTimeMovement01, dateTimeMovement02,
                                    dateTimeMovement03, dateTimeMovement04, dateTimeMovement05, dateTimeMovement06, dateTimeMovement07, dateTimeMovement08, dateTimeMovement09, dateTimeMovement10, workResume.StartOfDay, workResume.EndOfDay, nightWork, roundedExtraHours, manualValueOvertime, hourPackageCompensate, Id, hourPackageTotal, 
                                    closed, movementsDetailsInObservations, true, hasFaults, extra1, extra2, extra3, extra4, extraSaturday, extraSunday, extraHoliday, extraDay, extraNight, extraNocturnal, extraRangeOne, extraGreater, extraDayOff, extraHolidayWork, extraSundayWork, extraSaturdayWork, extraOneNight, extraTwoNight, extraDayOffNight, zones, efectiveWorkHoursManual, manualValue, efectiveWorkHoursManualOrEfectiveHours, fullEfectiveWorkHours, closedToEmployees, observationsWorkResume, DateTimeHelper.TimeSpanToHourFormat(normalHoursWorked), isOnVacancies ? "S" : "N", isOnAbsences ? "S" : "N",  schedule.IdSchedules == AppIdentifiers.idSchedules ? "S" : "N");
                            }
                        }
                        else if(pLogic.Parameters.ParametersDto.AllDaysInReports || pLogic.Parameters.ParametersDto.ShowExpectedHoursInAllReportDays)
                        {
                            //Inserir as linhas "vazias" mostrando os dias que não existe registro

                            var startDay = currentDate.Date;
                            // Placeholder rows are considered only when either all-days parameter
                            // is on. The window defaults to the calendar day and is replaced by
                            // the schedule's start and end when one applies.
                            var endDay = AppConstants.GetEndDay(startDay);

                            // Everything for the placeholder row starts blank. With only
                            // AllDaysInReports on, the block below is skipped and the row has no
                            // schedule, absence or vacation data.
                            var textColor = "";
                            var backColor = "";
                            var expectedHours = "";
                            var name = "";
                            var observations = ""; 
                            var descriptionToAppear = "";
                            bool isAbsenceDay = false;
                            bool isVacationDay = false;
                            if (pLogic.Parameters.ParametersDto.ShowExpectedHoursInAllReportDays)
                            {
                                ScheduleDto scheduleresult = null;
                                // A schedule is used only when the dictionary has the date, the
                                // employee has a schedule that day and the day is not a holiday
                                // for the employee. Only then does expectedHours become non-empty.
                                if (schedulesDictionary.ContainsKey(currentDate.Date) && schedulesDictionary[currentDate.Date].EmployeeHasSchedule && !pLogic.Core.VerifyHolidays(currentDate, idEmployee))
                                {
                                    scheduleresult = schedulesDictionary[currentDate.Date];
                                    name = scheduleresult.Name;
                                    expectedHours = scheduleresult.MinWorkHours.ToString("HH:mm");
                                    startDay = scheduleresult.StartOfDay;
                                    endDay = scheduleresult.EndOfDay;
                                }

                                // Absences whose date span includes the day are compared by date
                                // only. The first one supplies the colours, while all of them go
                                // into the observation text.
                                var dayAbsences = absences.Where(x => x.StartDate.Date <= currentDate.Date && x.EndDate.Date >= currentDate.Date).ToList();

                                if (dayAbsences != null && dayAbsences.Count > 0)
                                {
                                    var absence = dayAbsences.First();
                                    isAbsenceDay = true;
                                    // The employee is added to the absences group on every absence
                                    // day found here.
                                    AddEmployee(model.SelectedEmployeesAbsences, employeeAux, department.Name, function);

                                    backColor = absence.Reason.BackColor;
                                    textColor = absence.Reason.TextColor;
                                    // The observation text uses the same flag priority as absence
                                    // descriptions on recorded days: details, then code, then name
                                    // only, then the default.
                                    if (showAbsenceDetails)
                                    {
                                        observations = AbsenceHelper.BuildAbsenceInfo(dayAbsences, true, false, false);
                                    }
                                    else if (showAbsenceCode)
                                    {
                                        observations = AbsenceHelper.BuildAbsenceInfo(dayAbsences, false, true, false);
                                    }
                                    else if (showAbsenceOnlyName)
                                    {
                                        observations = AbsenceHelper.BuildAbsenceInfo(dayAbsences, false, false, true);
                                    }
                                    else
                                    {
                                        observations = AbsenceHelper.BuildAbsenceInfo(dayAbsences, false, false, false);
                                    }
                                }

                                // Vacations covering the day mark it as a vacation day. The
                                // localized vacation label is then appended to any absence text
                                // with " | ", or used alone when there is none.
                                var vacation = vacations.Where(x => x.StartDate.Date <= currentDate.Date && x.EndDate.Date >= currentDate.Date).ToList();

                                if (vacation != null && vacation.Count > 0)
                                {
                                    isVacationDay = true;
                                }
                                if (isVacationDay)
                                {
                                    observations = observations.Trim() == "" ? track.resources.Resources.Localization.Resx.Vacations : $"{observations} | {track.resources.Resources.Localization.Resx.Vacations}";
                                }
                            }


                            // The row is emitted when all days are requested or when a schedule
                            // gave expected hours. With only the expected-hours option, days
                            // without a schedule, including holidays, produce no row.
                            if (pLogic.Parameters.ParametersDto.AllDaysInReports || !(expectedHours == ""))
                            {
                                var fontColor = string.Empty;
                                var backColorLine = string.Empty;

                                //Descricao a ser incluida no dia, não é somente referente a feriados
                                descriptionToAppear = pLogic.Parameters.ParametersDto.DescriptionToAppearInDaysWithoutSchedule;
                                 
                                                                                       
                                // Colours apply only when the absence-colour parameter is on, by
                                // priority: absence reason colours, vacation, holiday, then
                                // weekend. Only the holiday case changes the description,
                                // appending " - " and the localized holiday label to the
                                // configured text.
                                if (pLogic.Parameters.ParametersDto.ShowAbsencesColor)
                                {
                                    if (isAbsenceDay)
                                    {
                                        fontColor = textColor;
                                        backColorLine = backColor;
                                    }
                                    else if (isVacationDay)
                                    {
                                        backColorLine = pLogic.Parameters.ParametersDto.VacationsBackColor;
                                        fontColor = pLogic.Parameters.ParametersDto.VacationsTextColor;
                                    }
                                    else if (pLogic.Core.VerifyHolidays(currentDate, idEmployee))
                                    {
                                        backColorLine = pLogic.Parameters.ParametersDto.HolidaysBackColor;
                                        fontColor = pLogic.Parameters.ParametersDto.HolidaysTextColor;
                                        descriptionToAppear += " - " + track.resources.Resources.Localization.Resx.Holiday;
                                    }
                                    else if (BusinessCalendarHelper.IsWeekend(currentDate))
                                    {
                                        backColorLine = pLogic.Parameters.ParametersDto.WeekendsBackColor;
                                        fontColor = pLogic.Parameters.ParametersDto.WeekendsTextColor;
                                    }
                                }

                                // All punch, lateness, package and note texts are blank for
                                // placeholder rows.
                                string m01, m02, m03, m04, m05, m06, m07, m08, m09, m10, lateTime, roundedExtraTime, observationsWorkResume, nightWork, manualValueOvertime, hourPackageCompensate, hourPackageBalanceForMonth, hourPackageBalanceForYear, hourPackageDebit;
                                m01 = m02 = m03 = m04 = m05 = m06 = m07 = m08 = m09 = m10 = lateTime ="";
                                roundedExtraTime = observationsWorkResume = nightWork = manualValueOvertime = hourPackageCompensate = hourPackageBalanceForMonth = hourPackageBalanceForYear = hourPackageDebit = "";

                                // Extra-type columns are blank here regardless of the hour-format
                                // option, unlike recorded days, where that option gives "00:00".
                                var paramsExtrasAux = "";
                                var extra1 = paramsExtrasAux;
                                var extra2 = paramsExtrasAux;
                                var extra3 = paramsExtrasAux;
                                var extra4 = paramsExtrasAux;
                                var extraSaturday = paramsExtrasAux;
                                var extraSunday = paramsExtrasAux;
                                var extraHoliday = paramsExtrasAux;
                                var extraDay = paramsExtrasAux;
                                var extraNight = paramsExtrasAux;
                                var extraNocturnal = paramsExtrasAux;
                                var extraRangeOne = paramsExtrasAux;
                                var extraGreater = paramsExtrasAux;
                                var extraDayOff = paramsExtrasAux;
                                var extraHolidayWork = paramsExtrasAux;
                                var extraSundayWork = paramsExtrasAux;
                                var extraSaturdayWork = paramsExtrasAux;
                                var extraOneNight = paramsExtrasAux;
                                var extraTwoNight = paramsExtrasAux;
                                var extraDayOffNight = paramsExtrasAux;
                                var zones = "";

                                // This is the same role filter as for recorded days. Placeholder
                                // rows never have exceptions, so restricted roles never see them.
                                if (!pLogic.EmployeeDetails.Role.OnlyIsDataBool || !pLogic.Parameters.ParametersDto.OnlyShowToRolesOnlyIsDataDaysWithErrors)
                                {
                                    // With randomId, each placeholder row gets its own fresh Guid,
                                    // so no two such rows share an id.
                                    var newId = randomId ? Guid.NewGuid() : Guid.Empty;
                                    // Punch times are passed as null and hour figures as zero, and
                                    // the last argument is always "S".
                                    AddDay(model, employeeAux, department.Name, function, currentDate, newId, isAbsenceDay, false, false, false, m01, m02, m03, m04, m05, m06, m07, m08, m09,
                                        m10, expectedHours, "", "", lateTime, descriptionToAppear, observations, false, 0, 0, 0,
                                        0, fontColor, backColorLine, name, hourPackageBalanceForMonth, hourPackageDebit, hourPackageCompensate, hourPackageBalanceForYear, null, null, null, null, null, null, null, null, null, null, startDay,
                                        endDay, nightWork, roundedExtraTime, manualValueOvertime, hourPackageDebit, null, hourPackageCompensate, false, observationsWorkResume, false, false, extra1, extra2, extra3, extra4, extraSaturday,
                                        extraSunday, extraHoliday, extraDay, extraNight, extraNocturnal, extraRangeOne, extraGreater, extraDayOff, extraHolidayWork, extraSundayWork, extraSaturdayWork, extraOneNight, extraTwoNight, extraDayOffNight, zones, false, "", "", "", false, "", "", isVacationDay ? "S" : "N", isAbsenceDay ? "S" : "N", "S");
                                }
                            }
                        }
                        //Próximo dia
                        currentDate = currentDate.AddDays(1);
                    }

                    // The totals line is built only when getResume is set, after every day of the
                    // employee has been processed.
                    if (getResume)
                    {
                        decimal totalManual = 0;
                        decimal total50 = 0;
                        decimal totalSunday = 0;
                        decimal totalHoliday = 0;
                        decimal totalNocturnal = 0;
                        TimeSpan totalInjustified = new TimeSpan();
                        TimeSpan totalLate = new TimeSpan();

                        // The employee's loaded absences are summed by reason, using each
                        // absence's hours and minutes. The fault reason adds to the unjustified
                        // total and the late reason to the late total; any other reason adds
                        // nothing.
                        foreach(var absence in absences)
                        {
                            if(absence.Reason.IdReasons == AppIdentifiers.idReasonsFault)
                            {
                                totalInjustified += new TimeSpan(absence.Absence.Hours, absence.Absence.Minutes, 0);
                            }
                            if(absence.Reason.IdReasons == AppIdentifiers.idReasonsLate)
                            {
                                totalLate += new TimeSpan(absence.Absence.Hours, absence.Absence.Minutes, 0);
                            }
                        }

                        // Entries are classified first by their type's factor (0.5, then 0.75) and
                        // only then by type id for Sunday, holiday and nocturnal; entries matching
                        // none are left out. Unlike the per-day columns, quantities are not
                        // multiplied by the factor, and each is rounded to two decimals before
                        // adding.
                        foreach (var extraHourDto in extraHoursListForCurrentEmployee)
                        {
                            var quantity = extraHourDto.Quantity;

                            var factor = pLogic.AuxiliarTables.TypeExtraHours?.FirstOrDefault(x => x.IdTypeExtraHours.Equals(extraHourDto.IdTypeExtraHours))?.Factor;
                            if (factor == 0.5m)
                            {
                                totalManual += Math.Round(quantity, 2);
                            }
                            else if(factor == 0.75m)
                            {
                                total50 += Math.Round(quantity, 2);
                            }
                            else if(extraHourDto.IdTypeExtraHours == AppIdentifiers.idTypeExtraHoursSundays)
                            {
                                totalSunday += Math.Round(quantity, 2);
                            }
                            else if(extraHourDto.IdTypeExtraHours == AppIdentifiers.idTypeExtraHoursHolidays)
                            {
                                totalHoliday += Math.Round(quantity, 2);
                            }
                            else if(extraHourDto.IdTypeExtraHours == AppIdentifiers.idTypeExtraHoursNocturnal)
                            {
                                totalNocturnal += Math.Round(quantity, 2);
                            }
                        }


                        // Decimal totals print with up to two decimals and a dot, so 7.50 shows
                        // "7.5" and 8 shows "8". Unjustified and late totals print as decimal
                        // hours, so 1 h 30 min shows "1.5". The expected, effective and extra
                        // figures come from the per-day sums built during the loop.
                        model.Totals.Add(new WorkResumeTotalViewModel()
                        {
                            IdEmployee = idEmployee,
                            Number = employeeAux.Number,
                            Name = employeeAux.Name,
                            Function = function,
                            Department = department.Name,
                            TotalExtraHours1 = totalManual.ToString("0.##", CultureInfo.InvariantCulture),
                            TotalExtraHours2 = total50.ToString("0.##", CultureInfo.InvariantCulture),
                            TotalExtraHoursSunday = totalSunday.ToString("0.##", CultureInfo.InvariantCulture),
                            TotalExtraHoursHoliday = totalHoliday.ToString("0.##", CultureInfo.InvariantCulture),
                            TotalNocturnal = totalNocturnal.ToString("0.##", CultureInfo.InvariantCulture),
                            TotalInjustified = totalInjustified.TotalHours.ToString("0.##", CultureInfo.InvariantCulture),
                            TotalLate = totalLate.TotalHours.ToString("0.##", CultureInfo.InvariantCulture),
                            Expected = DateTimeHelper.TimeSpanToHourFormat(totalHoursExpected),
                            Efective = DateTimeHelper.TimeSpanToHourFormat(totalHoursWorked),
                            Extra = DateTimeHelper.TimeSpanToHourFormat(totalHoursOverTime)
                        });
                    }
                }
            }

            // Employees skipped by the checks above leave nothing in the returned model.
            return model;
        }
    }
}
