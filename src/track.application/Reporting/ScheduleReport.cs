/*
 * Builds the data for three schedule reports (a weekly grid, a monthly sheet with hour totals, and
 * a yearly sheet split by month) for a list of employees. Each public method first loads, in bulk
 * for every employee id, the profiles, approved schedule changes, change requests, scales,
 * absences with reasons, vacations and AI schedules. It then filters absences and vacations per
 * employee and passes all of these lists to pLogic.Core.GetSchedulesDictionary to get one schedule
 * per date. Each day's cell is then labelled and coloured with the precedence vacation, then
 * absence, then holiday, then weekend. The monthly report can also read last month's stored
 * balance and write the current month's balance back, so months are meant to be run in calendar
 * order.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using track.application.Models;
using track.application.Helpers;
using track.application.Interfaces;
using track.application.ReportViewModel;
using track.application.Dtos.Aggregates;
using track.domain.Constants;
using track.domain.Entities;
using track.resources.Resources.Localization;

namespace track.application.Reporting {
    /// <summary>
    /// Report builder whose three methods share the same bulk-load-then-per-employee pattern; all
    /// data access goes through pLogic, which the base class holds.
    /// </summary>
    public class ScheduleReport : ReportBase {

        /// <summary>
        /// Passes the logic context to ReportBase, which exposes it to the report methods as
        /// pLogic.
        /// </summary>
        public ScheduleReport(ILogicContext logic) : base(logic) { }

        /// <summary>
        /// Returns one row per employee with seven weekday columns (Monday to Sunday), each holding
        /// a description and text and background colours, plus a header with the date label of each
        /// weekday. An empty or null employee list returns the empty header and data list without
        /// querying anything.
        /// </summary>
        public ScheduleByWeekViewModel GetScheduleByWeekReport(List<EmployeeReportDto> employeeReportList, DateTime startDate, DateTime endDate) {

            // Truncates any time part so the day loops start at midnight and compare cleanly
            // against the dictionary keys, which are looked up by Date.
            startDate = startDate.Date;
            // AppConstants.GetEndDay supplies the inclusive end bound used by both the header loop
            // and the per-employee loop below.
            endDate = AppConstants.GetEndDay(endDate);

            // The header and data list are created before the empty-input check so callers always
            // get non-null collections.
            ScheduleByWeekViewModel retorno = new ScheduleByWeekViewModel() {
                ScheduleByWeekHeader = new ScheduleByWeekHeaderViewModel(),
                ScheduleByWeekData = new List<ScheduleByWeekDataViewModel>()
            };

            // Returning here skips every repository query when there is nobody to report on.
            if (employeeReportList == null || employeeReportList.Count == 0) {
                return retorno;
            }

            // Fills one header label per weekday, as the short day name, day number and month
            // text. A range longer than seven days makes later dates overwrite earlier ones with
            // the same weekday; for example, from Monday the 1st to Monday the 8th the Monday
            // label ends up showing the 8th. Weekdays outside the range keep their default value.
            for (DateTime dt = startDate; dt <= endDate; dt = dt.AddDays(1)) {
                switch (dt.DayOfWeek) {
                    case DayOfWeek.Monday:
                        retorno.ScheduleByWeekHeader.MondayValue = string.Format("{0} {1} {2}", Resx.Monday3, dt.Day, BusinessCalendarHelper.GetMonthText(dt.Month));
                        break;
                    case DayOfWeek.Tuesday:
                        retorno.ScheduleByWeekHeader.TuesdayValue = string.Format("{0} {1} {2}", Resx.Tuesday3, dt.Day, BusinessCalendarHelper.GetMonthText(dt.Month));
                        break;
                    case DayOfWeek.Wednesday:
                        retorno.ScheduleByWeekHeader.WednesdayValue = string.Format("{0} {1} {2}", Resx.Wednesday3, dt.Day, BusinessCalendarHelper.GetMonthText(dt.Month));
                        break;
                    case DayOfWeek.Thursday:
                        retorno.ScheduleByWeekHeader.ThursdayValue = string.Format("{0} {1} {2}", Resx.Thursday3, dt.Day, BusinessCalendarHelper.GetMonthText(dt.Month));
                        break;
                    case DayOfWeek.Friday:
                        retorno.ScheduleByWeekHeader.FridayValue = string.Format("{0} {1} {2}", Resx.Friday3, dt.Day, BusinessCalendarHelper.GetMonthText(dt.Month));
                        break;
                    case DayOfWeek.Saturday:
                        retorno.ScheduleByWeekHeader.SaturdayValue = string.Format("{0} {1} {2}", Resx.Saturday3, dt.Day, BusinessCalendarHelper.GetMonthText(dt.Month));
                        break;
                    case DayOfWeek.Sunday:
                        retorno.ScheduleByWeekHeader.SundayValue = string.Format("{0} {1} {2}", Resx.Sunday3, dt.Day, BusinessCalendarHelper.GetMonthText(dt.Month));
                        break;
                }
            }

            // Ids used to load every related record in one query per data type, instead of one
            // query per employee.
            List<Guid> idEmployeeList = employeeReportList.Select(x => x.IdEmployees).ToList();

            // Profile schedules for all employees in the range; the full list is handed to
            // GetSchedulesDictionary for each employee.
            List<EmployeeProfileSchedulesDto> employeeProfileList = pLogic.ProfileRepository.GetEmployeeProfileSchedulesListDto(idEmployeeList, startDate, endDate);

            // Only approved schedule changes inside the date range are loaded, ordered by employee
            // and date.
            List<ScheduleChangeDto> employeeSchedueChangeList = pLogic.CrudService.GetByFilters<ScheduleChangeDto>(new[] {
                CrudFilter.In("IdEmployee", idEmployeeList),
                CrudFilter.Between("Date", startDate, endDate),
                CrudFilter.Equal("Status", (int)track.domain.SchedulesChangeStatusEnum.Approved)
            }, new[] {
                CrudOrderBy.Ascending("IdEmployee"),
                CrudOrderBy.Ascending("Date")
            });

            List<ScheduleChangeRequestDto> employeeScheduleChangeRequestList = pLogic.ScheduleChangeRepository.GetScheduleChangeRequestListDto(idEmployeeList, startDate, endDate);

            // Scales are filtered on "IdEmployees", while schedule changes use "IdEmployee"; each
            // filter names the column of its own DTO.
            List<ScaleDto> employeeScaleList = pLogic.CrudService.GetByFilters<ScaleDto>(new[] {
                CrudFilter.In("IdEmployees", idEmployeeList),
                CrudFilter.Between("Date", startDate, endDate)
            }, new[] {
                CrudOrderBy.Ascending("IdEmployees"),
                CrudOrderBy.Ascending("Date")
            });

            // Absences with their reasons for the whole range; they are split per employee in the
            // loop below.
            List<AbsenceWithReasonDto> employeeAbsenceList = pLogic.AbsenceRepository.GetAbsencesWithReasonListDto(idEmployeeList, startDate, endDate);

            List<VacationDto> employeeVacationList = pLogic.VacationRepository.GetVacationListDto(idEmployeeList, startDate, endDate, 1);

            // AI schedules are filtered only by employee, not by date, and are ordered by employee
            // and date.
            List<AiScheduleDto> employeeAiScheduleList = pLogic.CrudService.GetByFilter<AiScheduleDto>(CrudFilter.In("IdEmployee", idEmployeeList), new[] {
                CrudOrderBy.Ascending("IdEmployee"),
                CrudOrderBy.Ascending("Date")
            });

            // Builds one grid row per employee, in the order of the input list.
            foreach (EmployeeReportDto employee in employeeReportList) {

                // Keeps this employee's absences and drops those whose reason id
                // DomainLogicHelper.IsSystemFault reports as true, so those never label a day or
                // feed the schedule dictionary.
                List<AbsenceWithReasonDto> employeeAbsences = employeeAbsenceList.Where(x => x.Absence.IdEmployees == employee.IdEmployees && !DomainLogicHelper.IsSystemFault(x.Reason.IdReasons)).ToList();

                // Vacations are narrowed to this employee here, while the other lists are passed
                // to GetSchedulesDictionary unfiltered together with the employee id.
                List<VacationDto> employeeVacations = employeeVacationList.Where(x => x.IdEmployees == employee.IdEmployees).ToList();

                // Resolves one ScheduleDto per date for this employee from all the loaded sources;
                // a date may be missing from the dictionary, which is handled with ContainsKey
                // below.
                var schedules = pLogic.Core.GetSchedulesDictionary(employee.IdEmployees, startDate, endDate, false, employeeProfileList, scheduleChanges: employeeSchedueChangeList, scales: employeeScaleList, employeeAbsences: employeeAbsences, employeeVacations: employeeVacations, scheduleChangeRequests: employeeScheduleChangeRequestList, aiScheduleDto: employeeAiScheduleList);


                var model = new ScheduleByWeekDataViewModel() {
                    IdEmployee = employee.IdEmployees,
                    Number = employee.Number,
                    Name = employee.Name,
                    Department = employee.DepartmentName,
                    Observations = employee.DepartmentName,
                    RhEmployeeNumber = employee.RhEmployeeNumber
                };

                // Same day loop as the header, so a range of more than seven days leaves each
                // weekday column with the last matching date's values.
                for (DateTime currentDate = startDate; currentDate <= endDate; currentDate = currentDate.AddDays(1)) {

                    // Defaults for a day with no schedule and no vacation, absence or holiday: the
                    // WithoutSchedule text in black on white.
                    string textColor = "Black";
                    string backColor = "White";

                    string description = Resx.WithoutSchedule;

                    // A date missing from the dictionary is treated the same as a schedule without
                    // EmployeeHasSchedule.
                    ScheduleDto scheduleForDay = schedules.ContainsKey(currentDate.Date) ? schedules[currentDate.Date] : null;

                    // Shows abbreviation and entry and exit time, for example "M - 08:00 - 17:00",
                    // with the schedule's own colours.
                    if (scheduleForDay != null && scheduleForDay.EmployeeHasSchedule) {
                        description = string.Format("{0} - {1:HH:mm} - {2:HH:mm}", scheduleForDay.Abbreviation, scheduleForDay.EntryHourDate, scheduleForDay.ExitHourDate);
                        textColor = scheduleForDay.TextColor;
                        backColor = scheduleForDay.Color;
                    }

                    // A vacation counts for this day when either its processing date or its start
                    // date falls on it.
                    List<VacationDto> dayVacation = employeeVacations.Where(x => x.DateOfProccess.Date == currentDate.Date || x.StartDate.Date == currentDate.Date).ToList();

                    // Absences are matched only on the absence's processing date.
                    List<AbsenceWithReasonDto> dayAbsences = employeeAbsences.Where(x => x.Absence.DateOfProccess.Date == currentDate.Date).ToList();

                    // Vacation wins over absence, and absence over holiday; the chosen marker is
                    // prefixed to the schedule text, so a vacation day with schedule M reads "F -
                    // M - 08:00 - 17:00".
                    if (dayVacation.Count > 0) {
                        description = "F - " + description;
                        textColor = pLogic.Parameters.ParametersDto.VacationsTextColor;
                        backColor = pLogic.Parameters.ParametersDto.VacationsBackColor;
                    } else if (dayAbsences.Count > 0) {
                        // With several absences on one day only the first in the list decides the
                        // abbreviation and colours.
                        AbsenceWithReasonDto item = dayAbsences[0];
                        description = item.Reason.Abbreviation + " - " + description;
                        textColor = item.Reason.TextColor;
                        backColor = item.Reason.BackColor;
                    } else if (pLogic.Core.VerifyHolidays(currentDate, employee.IdEmployees)) {
                        description = "H - " + description;
                        textColor = pLogic.Parameters.ParametersDto.HolidaysTextColor;
                        backColor = pLogic.Parameters.ParametersDto.HolidaysBackColor;
                    }

                    // Copies the day's text and colours into the column for its weekday; the Seg
                    // to Dom suffixes map Monday to Sunday.
                    switch (currentDate.DayOfWeek) {
                        case DayOfWeek.Monday:
                            model.GridColumnEmployeeWeekSeg = description;
                            model.GridColumnEmployeeWeekSegTextColor = textColor;
                            model.GridColumnEmployeeWeekSegBackColor = backColor;
                            break;
                        case DayOfWeek.Tuesday:
                            model.GridColumnEmployeeWeekTer = description;
                            model.GridColumnEmployeeWeekTerTextColor = textColor;
                            model.GridColumnEmployeeWeekTerBackColor = backColor;
                            break;
                        case DayOfWeek.Wednesday:
                            model.GridColumnEmployeeWeekQua = description;
                            model.GridColumnEmployeeWeekQuaTextColor = textColor;
                            model.GridColumnEmployeeWeekQuaBackColor = backColor;
                            break;
                        case DayOfWeek.Thursday:
                            model.GridColumnEmployeeWeekQui = description;
                            model.GridColumnEmployeeWeekQuiTextColor = textColor;
                            model.GridColumnEmployeeWeekQuiBackColor = backColor;
                            break;
                        case DayOfWeek.Friday:
                            model.GridColumnEmployeeWeekSex = description;
                            model.GridColumnEmployeeWeekSexTextColor = textColor;
                            model.GridColumnEmployeeWeekSexBackColor = backColor;
                            break;
                        case DayOfWeek.Saturday:
                            model.GridColumnEmployeeWeekSab = description;
                            model.GridColumnEmployeeWeekSabTextColor = textColor;
                            model.GridColumnEmployeeWeekSabBackColor = backColor;
                            break;
                        case DayOfWeek.Sunday:
                            model.GridColumnEmployeeWeekDom = description;
                            model.GridColumnEmployeeWeekDomTextColor = textColor;
                            model.GridColumnEmployeeWeekDomBackColor = backColor;
                            break;
                    }
                }

                // The row is added after all days are filled, so the columns for weekdays outside
                // the range keep their default values.
                retorno.ScheduleByWeekData.Add(model);
            }

            return retorno;
        }

        /// <summary>
        /// Returns one row per employee for a calendar month with a cell per day, hour totals, and
        /// legends of used schedules and absence reasons. When checkMonthBalance is true it also
        /// reads the previous month's stored balance and saves this month's balance through
        /// CrudService.
        /// </summary>
        public ScheduleByMonthReportViewModel GetScheduleByMonthReport(List<EmployeeReportDto> employeeReportList, int year, int month, bool showScheduleOnVacationsDays, bool checkMonthBalance = false) {

            // The month runs from the first at midnight to one second before the next month
            // starts; for example, February 2024 ends at 29/02/2024 23:59:59, so the day loop
            // yields 29 days.
            DateTime startDate = new DateTime(year, month, 1);
            DateTime endDate = startDate.AddMonths(1).AddSeconds(-1);

            ScheduleByMonthReportViewModel retorno = new ScheduleByMonthReportViewModel() {
                Month = startDate.Month,
                Year = startDate.Year,
                Employees = new List<ScheduleByMonthReportEmployeeViewModel>(),
                Reasons = new List<SchedulesReportReasonViewModel>(),
                Schedules = new List<SchedulesReportScheduleViewModel>()
            };

            // No employees returns the empty model without any query or balance write.
            if (employeeReportList == null || employeeReportList.Count == 0) {
                return retorno;
            }

            List<Guid> idEmployeeList = employeeReportList.Select(x => x.IdEmployees).ToList();

            List<EmployeeProfileSchedulesDto> employeeProfileList = pLogic.ProfileRepository.GetEmployeeProfileSchedulesListDto(idEmployeeList, startDate, endDate);

            List<ScheduleChangeDto> employeeSchedueChangeList = pLogic.CrudService.GetByFilters<ScheduleChangeDto>(new[] {
                CrudFilter.In("IdEmployee", idEmployeeList),
                CrudFilter.Between("Date", startDate, endDate),
                CrudFilter.Equal("Status", (int)track.domain.SchedulesChangeStatusEnum.Approved)
            }, new[] { CrudOrderBy.Ascending("IdEmployee"), CrudOrderBy.Ascending("Date") });

            List<ScheduleChangeRequestDto> employeeScheduleChangeRequestList = pLogic.ScheduleChangeRepository.GetScheduleChangeRequestListDto(idEmployeeList, startDate, endDate);

            List<ScaleDto> employeeScaleList = pLogic.CrudService.GetByFilters<ScaleDto>(new[] {
                CrudFilter.In("IdEmployees", idEmployeeList),
                CrudFilter.Between("Date", startDate, endDate)
            }, new[] { CrudOrderBy.Ascending("IdEmployees"), CrudOrderBy.Ascending("Date") });

            List<AbsenceWithReasonDto> employeeAbsenceList = pLogic.AbsenceRepository.GetAbsencesWithReasonListDto(idEmployeeList, startDate, endDate);

            List<VacationDto> employeeVacationList = pLogic.VacationRepository.GetVacationListDto(idEmployeeList, startDate, endDate, 1);

            List<AiScheduleDto> employeeAiScheduleList = pLogic.CrudService.GetByFilter<AiScheduleDto>(CrudFilter.In("IdEmployee", idEmployeeList), new[] {
                CrudOrderBy.Ascending("IdEmployee"),
                CrudOrderBy.Ascending("Date")
            });

            // Stored monthly balances for all the employees are loaded only when balances are
            // checked; otherwise an empty list keeps the later lookups harmless.
            List<EmployeeMonthBalanceDto> employeeMonthBalances = checkMonthBalance ? pLogic.CrudService.GetByFilter<EmployeeMonthBalanceDto>(CrudFilter.In("idEmployees", idEmployeeList), new[] {
                CrudOrderBy.Ascending("Year"),
                CrudOrderBy.Ascending("Month")
            }) : new List<EmployeeMonthBalanceDto>();

            foreach (EmployeeReportDto employee in employeeReportList) {

                List<AbsenceWithReasonDto> employeeAbsences = employeeAbsenceList.Where(x => x.Absence.IdEmployees == employee.IdEmployees && !DomainLogicHelper.IsSystemFault(x.Reason.IdReasons)).ToList();

                List<VacationDto> employeeVacations = employeeVacationList.Where(x => x.IdEmployees == employee.IdEmployees).ToList();

                Dictionary<DateTime, ScheduleDto> schedules = pLogic.Core.GetSchedulesDictionary(employee.IdEmployees, startDate, endDate, false, employeeProfileList, scheduleChanges: employeeSchedueChangeList, scales: employeeScaleList, employeeAbsences: employeeAbsences, employeeVacations: employeeVacations, scheduleChangeRequests: employeeScheduleChangeRequestList, aiScheduleDto: employeeAiScheduleList);

                // Every total starts as the text "0"; Dep is the first character of the department
                // name, or empty when the name is blank.
                var employeeData = new ScheduleByMonthReportEmployeeViewModel() {
                    IdEmployee = employee.IdEmployees,
                    Number = employee.Number,
                    Name = employee.Name,
                    Department = employee.DepartmentName,
                    Dep = string.IsNullOrWhiteSpace(employee.DepartmentName) ? string.Empty : employee.DepartmentName.Substring(0, 1),
                    RhEmployeeNumber = employee.RhEmployeeNumber,
                    Days = new List<ScheduleByMonthReportDaysViewModel>(),
                    DayOff = "0",
                    Vacations = "0",
                    Balance = "0",
                    NumberHoursVacations = "0",
                    BalanceMonthBefore = "0",
                    NumberHoursExpected = "0",
                    NumberHoursSchedule = "0",
                    NumberSchedules = "0"
                };

                // leaveAbsDays is a float because a vacation day can have NumberDays other than 1;
                // the totals are summed as vacation days, day-off days, required weekdays,
                // scheduled days, scheduled minutes and vacation hours.
                float leaveAbsDays = 0;
                // sysHoursPerDay is the fixed 8 hours used both for the expected hours per
                // required day and for the hours credited per vacation day.
                int workDayOff = 0, workRequired = 0, numberSchedules = 0, numberOfHoursSchedule = 0, numberOfHoursVacation = 0, sysHoursPerDay = 8, numberOfHoursExpected, numberOfHoursBalance;

                // Remains 0 when checkMonthBalance is false or no record exists for the previous
                // month.
                int balanceMonthBefore = 0;

                // The previous month is derived with AddMonths(-1), so January 2024 looks up month
                // 12 of year 2023.
                if (checkMonthBalance) {
                    DateTime dateMonthBefore = startDate.AddMonths(-1);
                    EmployeeMonthBalanceDto monthBalanceLastMonth = employeeMonthBalances.FirstOrDefault(x => x.IdEmployees == employee.IdEmployees
                                                                                                && x.Month == dateMonthBefore.Month && x.Year == dateMonthBefore.Year);
                    if (monthBalanceLastMonth != null) {
                        balanceMonthBefore = monthBalanceLastMonth.Balance;
                    }
                }

                // Walks each day of the month once per employee, filling the day cell and the
                // running totals together.
                for (DateTime currentDate = startDate; currentDate <= endDate; currentDate = currentDate.AddDays(1)) {

                    // Default cell is blank text in black on white; later branches override it in
                    // order.
                    var reportDay = new ScheduleByMonthReportDaysViewModel() {
                        Day = currentDate.Day,
                        DayOfWeek = currentDate.DayOfWeek,
                        Value = string.Empty,
                        BackgroundColor = "#FFFFFF",
                        ForegroundColor = "#000000"
                    };

                    // The holiday check is needed on every day because it affects both the
                    // required-day count and the cell label.
                    bool isHoliday = pLogic.Core.VerifyHolidays(currentDate, employee.IdEmployees);

                    // Only the first vacation whose processing or start date falls on this day is
                    // used.
                    VacationDto dayVacation = employeeVacations.FirstOrDefault(x => x.DateOfProccess.Date == currentDate.Date || x.StartDate.Date == currentDate.Date);

                    AbsenceWithReasonDto dayAbsences = employeeAbsences.FirstOrDefault(x => x.Absence.DateOfProccess.Date == currentDate.Date);

                    // A required working day is any Monday to Friday that is not a holiday for
                    // this employee, whether or not the employee has a schedule.
                    if (currentDate.DayOfWeek != DayOfWeek.Saturday && currentDate.DayOfWeek != DayOfWeek.Sunday && !isHoliday) {
                        workRequired++;
                    }

                    // A date missing from the dictionary counts as having no schedule and adds to
                    // workDayOff below.
                    ScheduleDto scheduleForDay = schedules.ContainsKey(currentDate.Date) ? schedules[currentDate.Date] : null;

                    // With a schedule, the cell starts with its abbreviation, or empty if it is
                    // null, and the schedule's colours.
                    if (scheduleForDay != null && scheduleForDay.EmployeeHasSchedule) {
                        reportDay.Value = scheduleForDay.Abbreviation ?? "";
                        reportDay.ForegroundColor = scheduleForDay.TextColor;
                        reportDay.BackgroundColor = scheduleForDay.Color;

                        // Adds the schedule to the report legend once by id across all employees;
                        // the first employee seen fixes its name and colours.
                        if (retorno.Schedules.FirstOrDefault(x => x.IdSchedule == scheduleForDay.IdSchedules) == null) {
                            retorno.Schedules.Add(new SchedulesReportScheduleViewModel() {
                                IdSchedule = scheduleForDay.IdSchedules,
                                Name = scheduleForDay.Name,
                                Abbreviation = scheduleForDay.Abbreviation,
                                ForegroundColor = scheduleForDay.TextColor,
                                BackgroundColor = scheduleForDay.Color,
                                EntryExitDescription = string.Format("{0:HH:mm} - {1:HH:mm}", scheduleForDay.EntryHourDate, scheduleForDay.ExitHourDate)
                            });
                        }

                        // Scheduled days on a holiday or on a vacation day add to neither the
                        // scheduled-day count nor the scheduled minutes.
                        if (!isHoliday && dayVacation == null) {
                            numberSchedules++;
                            // Adds the schedule's minimum work time in minutes; for example, a
                            // MinWorkHours of 08:30 adds 510.
                            numberOfHoursSchedule += (scheduleForDay.MinWorkHours.Hour * 60) + scheduleForDay.MinWorkHours.Minute;
                        }
                    } else {
                        // Every date without an active schedule, weekends included, counts as a
                        // day off.
                        workDayOff++;
                    }

                    // The label and colour precedence is vacation, then absence, then holiday,
                    // then weekend.
                    if (dayVacation != null) {
                        // "F" marks a full vacation day (NumberDays of 1); any other value, such
                        // as 0.5, is shown as "F1/2".
                        string daysVacation = dayVacation.NumberDays == 1 ? "F" : "F1/2";
                        if (showScheduleOnVacationsDays) {
                            reportDay.Value = daysVacation + "-" + reportDay.Value;
                        } else {
                            reportDay.Value = daysVacation;
                        }

                        reportDay.ForegroundColor = pLogic.Parameters.ParametersDto.VacationsTextColor;
                        reportDay.BackgroundColor = pLogic.Parameters.ParametersDto.VacationsBackColor;

                        // A half day adds 0.5 to the vacation days, while the next line still
                        // credits the full 8 hours.
                        leaveAbsDays += dayVacation.NumberDays;
                        numberOfHoursVacation += sysHoursPerDay;

                    } else if (dayAbsences != null) {
                        // Prefixes the reason abbreviation, or "A-" when it is blank; for example,
                        // reason "D" on schedule "M" gives "D-M".
                        reportDay.Value = (string.IsNullOrWhiteSpace(dayAbsences.Reason.Abbreviation) ? "A-" : (dayAbsences.Reason.Abbreviation + "-")) + reportDay.Value;
                        reportDay.ForegroundColor = dayAbsences.Reason.TextColor;
                        reportDay.BackgroundColor = dayAbsences.Reason.BackColor;

                        // An absence whose reason counts as a day off adds one more day off only
                        // when the employee had a schedule that day, because unscheduled days were
                        // already counted above.
                        if (dayAbsences.Reason.CountAsDayOff && scheduleForDay != null && scheduleForDay.EmployeeHasSchedule) {
                            workDayOff++;
                        }

                        // The reason legend is deduplicated by IdReasons across all employees, in
                        // the same way as the schedule legend.
                        if (retorno.Reasons.FirstOrDefault(x => x.IdReason == dayAbsences.IdReasons) == null) {
                            retorno.Reasons.Add(new SchedulesReportReasonViewModel() {
                                IdReason = dayAbsences.IdReasons,
                                Name = dayAbsences.ReasonName,
                                Abbreviation = dayAbsences.Reason.Abbreviation,
                                ForegroundColor = dayAbsences.Reason.TextColor,
                                BackgroundColor = dayAbsences.Reason.BackColor
                            });
                        }

                    } else if (isHoliday) {
                        // Holidays without a vacation or absence get the "H-" prefix and the
                        // holiday colours from the parameters.
                        reportDay.Value = "H-" + reportDay.Value;
                        reportDay.ForegroundColor = pLogic.Parameters.ParametersDto.HolidaysTextColor;
                        reportDay.BackgroundColor = pLogic.Parameters.ParametersDto.HolidaysBackColor;
                    } else if (scheduleForDay == null || !scheduleForDay.EmployeeHasSchedule) {
                        //Define fundo dos finais de semana
                        if (currentDate.Date.DayOfWeek == DayOfWeek.Sunday || currentDate.Date.DayOfWeek == DayOfWeek.Saturday) {
                            // Only unscheduled weekend days with no vacation, absence or holiday
                            // get the weekend colours.
                            reportDay.ForegroundColor = pLogic.Parameters.ParametersDto.WeekendsTextColor;
                            reportDay.BackgroundColor = pLogic.Parameters.ParametersDto.WeekendsBackColor;
                        }
                    }

                    employeeData.Days.Add(reportDay);
                }

                // Expected hours are the required days times 8, less last month's balance and the
                // vacation hours; for example, 21 required days, a balance of 4 and one vacation
                // day give 168 - 4 - 8 = 156.
                numberOfHoursExpected = (workRequired * sysHoursPerDay) - balanceMonthBefore - numberOfHoursVacation;

                // Integer division turns minutes into whole hours and drops the remainder; for
                // example, 10230 minutes gives 170 hours.
                numberOfHoursSchedule = numberOfHoursSchedule / 60;

                // A positive balance means more scheduled hours than expected; for example, 170 -
                // 156 = 14.
                numberOfHoursBalance = numberOfHoursSchedule - numberOfHoursExpected;

                // The totals are stored as text; the float vacation days use the current culture's
                // decimal separator.
                employeeData.Vacations = leaveAbsDays.ToString();
                employeeData.DayOff = workDayOff.ToString();
                employeeData.Balance = numberOfHoursBalance.ToString();
                employeeData.NumberHoursVacations = numberOfHoursVacation.ToString();
                employeeData.BalanceMonthBefore = balanceMonthBefore.ToString();
                employeeData.NumberHoursExpected = numberOfHoursExpected.ToString();
                employeeData.NumberHoursSchedule = numberOfHoursSchedule.ToString();
                employeeData.NumberSchedules = numberSchedules.ToString();

                // Stores the computed balance for this month, updating an existing record or
                // adding a new one. That record becomes balanceMonthBefore when the next month's
                // report runs with checkMonthBalance.
                if (checkMonthBalance) {
                    EmployeeMonthBalanceDto monthBalanceCurrent = employeeMonthBalances.FirstOrDefault(x => x.IdEmployees == employee.IdEmployees && x.Month == startDate.Month && x.Year == startDate.Year);
                    // The loaded DTO is changed in place and then saved through
                    // CrudService.Update.
                    if (monthBalanceCurrent != null) {
                        monthBalanceCurrent.Balance = numberOfHoursBalance;
                        pLogic.CrudService.Update(monthBalanceCurrent);
                    } else {
                        pLogic.CrudService.Add(new EmployeeMonthBalanceDto() {
                            IdEmployees = employee.IdEmployees,
                            Month = startDate.Month,
                            Year = startDate.Year,
                            Balance = numberOfHoursBalance
                        });
                    }
                }

                // Copies each day's text into the Day01 to DayNN properties by reflection, so the
                // view model needs a property for each day up to 31. A missing name makes
                // GetProperty return null, and the SetValue call then throws.
                for (int i = 0; i < employeeData.Days.Count; i++) {
                    // The "00" format pads the index to two digits, so day 1 gives "Day01" and day
                    // 31 gives "Day31".
                    string propertyName = $"Day{i + 1:00}";
                    typeof(ScheduleByMonthReportEmployeeViewModel)
                        .GetProperty(propertyName)
                        .SetValue(employeeData, employeeData.Days[i].Value);
                }

                // The row is added only after its totals and the optional balance save are done.
                retorno.Employees.Add(employeeData);
            }

            return retorno;
        }

        /// <summary>
        /// Returns twelve rows per employee, one per month, with day cells labelled like the
        /// monthly report but without totals or balances, plus shared schedule and reason legends.
        /// </summary>
        public ScheduleByYearReportViewModel GetScheduleByYearReport(List<EmployeeReportDto> employeeReportList, int year, bool showScheduleOnVacationsDays) {

            // Covers the whole year from 1 January at midnight to 31 December at 23:59:59.
            DateTime startDate = new DateTime(year, 1, 1);
            DateTime endDate = startDate.AddYears(1).AddSeconds(-1);

            ScheduleByYearReportViewModel retorno = new ScheduleByYearReportViewModel() {
                Year = startDate.Year,
                Employees = new List<ScheduleByYearReportEmployeeViewModel>(),
                Reasons = new List<SchedulesReportReasonViewModel>(),
                Schedules = new List<SchedulesReportScheduleViewModel>()
            };

            // No employees returns the empty model without querying.
            if (employeeReportList == null || employeeReportList.Count == 0) {
                return retorno;
            }

            List<Guid> idEmployeeList = employeeReportList.Select(x => x.IdEmployees).ToList();

            List<EmployeeProfileSchedulesDto> employeeProfileList = pLogic.ProfileRepository.GetEmployeeProfileSchedulesListDto(idEmployeeList, startDate, endDate);

            List<ScheduleChangeDto> employeeSchedueChangeList = pLogic.CrudService.GetByFilters<ScheduleChangeDto>(new[] {
                CrudFilter.In("IdEmployee", idEmployeeList),
                CrudFilter.Between("Date", startDate, endDate),
                CrudFilter.Equal("Status", (int)track.domain.SchedulesChangeStatusEnum.Approved)
            }, new[] { CrudOrderBy.Ascending("IdEmployee"), CrudOrderBy.Ascending("Date") });

            List<ScheduleChangeRequestDto> employeeScheduleChangeRequestList = pLogic.ScheduleChangeRepository.GetScheduleChangeRequestListDto(idEmployeeList, startDate, endDate);

            List<ScaleDto> employeeScaleList = pLogic.CrudService.GetByFilters<ScaleDto>(new[] {
                CrudFilter.In("IdEmployees", idEmployeeList),
                CrudFilter.Between("Date", startDate, endDate)
            }, new[] { CrudOrderBy.Ascending("IdEmployees"), CrudOrderBy.Ascending("Date") });

            List<AbsenceWithReasonDto> employeeAbsenceList = pLogic.AbsenceRepository.GetAbsencesWithReasonListDto(idEmployeeList, startDate, endDate);

            List<VacationDto> employeeVacationList = pLogic.VacationRepository.GetVacationListDto(idEmployeeList, startDate, endDate, 1);

            List<AiScheduleDto> employeeAiScheduleList = pLogic.CrudService.GetByFilter<AiScheduleDto>(CrudFilter.In("IdEmployee", idEmployeeList), new[] {
                CrudOrderBy.Ascending("IdEmployee"),
                CrudOrderBy.Ascending("Date")
            });

            foreach (EmployeeReportDto employee in employeeReportList) {

                List<AbsenceWithReasonDto> employeeAbsences = employeeAbsenceList.Where(x => x.Absence.IdEmployees == employee.IdEmployees && !DomainLogicHelper.IsSystemFault(x.Reason.IdReasons)).ToList();

                List<VacationDto> employeeVacations = employeeVacationList.Where(x => x.IdEmployees == employee.IdEmployees).ToList();

                // The schedule dictionary is built once for the whole year and reused for each of
                // the twelve months.
                Dictionary<DateTime, ScheduleDto> scheduleYear = pLogic.Core.GetSchedulesDictionary(employee.IdEmployees, startDate, endDate, false, employeeProfileList, scheduleChanges: employeeSchedueChangeList, scales: employeeScaleList, employeeAbsences: employeeAbsences, employeeVacations: employeeVacations, scheduleChangeRequests: employeeScheduleChangeRequestList, aiScheduleDto: employeeAiScheduleList);

                // Each month becomes its own row for the same employee, so Employees holds twelve
                // entries per input employee.
                for (int month = 1; month <= 12; month++) {

                    // The employee fields are copied into every month row so each row can be shown
                    // on its own.
                    var monthModel = new ScheduleByYearReportEmployeeViewModel() {
                        IdEmployee = employee.IdEmployees,
                        Number = employee.Number,
                        Name = employee.Name,
                        Department = employee.DepartmentName,
                        RhEmployeeNumber = employee.RhEmployeeNumber,
                        Days = new List<ScheduleByYearReportDaysViewModel>(),
                        Month = month
                    };

                    // Month bounds are worked out the same way as in the monthly report, so each
                    // month yields 28 to 31 day cells.
                    DateTime startDateMonth = new DateTime(startDate.Year, month, 1);
                    DateTime endDateMonth = startDateMonth.AddMonths(1).AddSeconds(-1);

                    // Unlike the monthly report, this loop keeps no counters; it only labels and
                    // colours each day.
                    for (DateTime currentDate = startDateMonth; currentDate <= endDateMonth; currentDate = currentDate.AddDays(1)) {

                        var reportDay = new ScheduleByYearReportDaysViewModel() {
                            Day = currentDate.Day,
                            DayOfWeek = currentDate.DayOfWeek,
                            Value = string.Empty,
                            BackgroundColor = "#FFFFFF",
                            ForegroundColor = "#000000"
                        };

                        bool isHoliday = pLogic.Core.VerifyHolidays(currentDate, employee.IdEmployees);

                        VacationDto dayVacation = employeeVacations.FirstOrDefault(x => x.DateOfProccess.Date == currentDate.Date || x.StartDate.Date == currentDate.Date);

                        AbsenceWithReasonDto dayAbsences = employeeAbsences.FirstOrDefault(x => x.Absence.DateOfProccess.Date == currentDate.Date);

                        ScheduleDto scheduleForDay = scheduleYear.ContainsKey(currentDate.Date) ? scheduleYear[currentDate.Date] : null;

                        // The schedule abbreviation and colours are set first, so the vacation,
                        // absence or holiday branches below can prefix or replace them.
                        if (scheduleForDay != null && scheduleForDay.EmployeeHasSchedule) {
                            reportDay.Value = scheduleForDay.Abbreviation ?? "";
                            reportDay.ForegroundColor = scheduleForDay.TextColor;
                            reportDay.BackgroundColor = scheduleForDay.Color;

                            if (retorno.Schedules.FirstOrDefault(x => x.IdSchedule == scheduleForDay.IdSchedules) == null) {
                                retorno.Schedules.Add(new SchedulesReportScheduleViewModel() {
                                    IdSchedule = scheduleForDay.IdSchedules,
                                    Name = scheduleForDay.Name,
                                    Abbreviation = scheduleForDay.Abbreviation,
                                    ForegroundColor = scheduleForDay.TextColor,
                                    BackgroundColor = scheduleForDay.Color,
                                    EntryExitDescription = string.Format("{0:HH:mm} - {1:HH:mm}", scheduleForDay.EntryHourDate, scheduleForDay.ExitHourDate)
                                });
                            }
                        }

                        // Same vacation rule as the monthly report: "F" or "F1/2", with or without
                        // the schedule text depending on showScheduleOnVacationsDays.
                        if (dayVacation != null) {
                            string daysVacation = dayVacation.NumberDays == 1 ? "F" : "F1/2";
                            if (showScheduleOnVacationsDays) {
                                reportDay.Value = daysVacation + "-" + reportDay.Value;
                            } else {
                                reportDay.Value = daysVacation;
                            }

                            reportDay.ForegroundColor = pLogic.Parameters.ParametersDto.VacationsTextColor;
                            reportDay.BackgroundColor = pLogic.Parameters.ParametersDto.VacationsBackColor;
                        } else if (dayAbsences != null) {
                            // A blank reason abbreviation falls back to "A-" in front of the
                            // schedule text.
                            reportDay.Value = (string.IsNullOrWhiteSpace(dayAbsences.Reason.Abbreviation) ? "A-" : (dayAbsences.Reason.Abbreviation + "-")) + reportDay.Value;
                            reportDay.ForegroundColor = dayAbsences.Reason.TextColor;
                            reportDay.BackgroundColor = dayAbsences.Reason.BackColor;

                            // Reasons are added to the legend once by id across all employees and
                            // months.
                            if (retorno.Reasons.FirstOrDefault(x => x.IdReason == dayAbsences.IdReasons) == null) {
                                retorno.Reasons.Add(new SchedulesReportReasonViewModel() {
                                    IdReason = dayAbsences.IdReasons,
                                    Name = dayAbsences.ReasonName,
                                    Abbreviation = dayAbsences.Reason.Abbreviation,
                                    ForegroundColor = dayAbsences.Reason.TextColor,
                                    BackgroundColor = dayAbsences.Reason.BackColor
                                });
                            }

                        } else if (isHoliday) {
                            // Holiday marking is reached only when the day has neither a vacation
                            // nor an absence.
                            reportDay.Value = "H-" + reportDay.Value;
                            reportDay.ForegroundColor = pLogic.Parameters.ParametersDto.HolidaysTextColor;
                            reportDay.BackgroundColor = pLogic.Parameters.ParametersDto.HolidaysBackColor;
                        } else if (scheduleForDay == null || !scheduleForDay.EmployeeHasSchedule) {
                            //Define fundo dos finais de semana
                            if (currentDate.Date.DayOfWeek == DayOfWeek.Sunday || currentDate.Date.DayOfWeek == DayOfWeek.Saturday) {
                                // Weekend colours apply only to unscheduled weekend days not
                                // already marked by an earlier branch.
                                reportDay.ForegroundColor = pLogic.Parameters.ParametersDto.WeekendsTextColor;
                                reportDay.BackgroundColor = pLogic.Parameters.ParametersDto.WeekendsBackColor;
                            }
                        }

                        monthModel.Days.Add(reportDay);
                    }

                    // Each month row is added after all its days are filled.
                    retorno.Employees.Add(monthModel);
                }
            }

            // Month rows come grouped by employee, in input order, and by month from 1 to 12.
            return retorno;

        }
    }
}
