/*
 * Builds the day rows of a work resume report and a day-count grid per employee. AddDay turns one
 * day's values into a row and always adds it to the main day list. It also adds the row to the
 * absence, extra-hours, delay and fault lists when the matching flag is set. AddEmployee keeps
 * each selected-employee list unique by employee id. GetMovementLocation and GetFunction produce a
 * movement marker and a current function name. GetWorkingDaysReport returns fixed demo rows when
 * the portal demo parameter is on; otherwise it loads all work resumes in one query and counts
 * days per employee.
 */
using track.application.Dtos.Aggregates;
using track.application.Helpers;
using track.application.Models;
using track.application.ReportViewModel;
using track.domain;
using track.domain.Constants;
using track.domain.Entities;
using track.infrastructure.logging;
using track.resources.Resources.Localization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace track.application.Reporting
{
    public partial class WorkResumeReport : ReportBase
    {
        /// <summary>
        /// Returns a short marker for the movement whose Date equals movementDate exactly, time
        /// included. It returns an empty string when the list is null or no movement matches.
        /// </summary>
        public static string GetMovementLocation(List<MovementDto> listMovements, DateTime movementDate)
        {
            string retVal = "";

            if (listMovements != null)
            {
                // Equality is on the full DateTime, so a movement at a different second is not
                // found; if several movements share the time, the first one in list order decides
                // the marker.
                MovementDto movement = listMovements.FirstOrDefault(x => x.Date == movementDate);
                if (movement != null)
                {
                    // Movements whose type differs from AppIdentifiers.idDevices always get "(T)".
                    // Movements of that type are split further by their justification text.
                    if (movement.MovimentType != AppIdentifiers.idDevices)
                        retVal = "(T)";
                    else
                    {
                        // This is an exact, case-sensitive string comparison against the fixed
                        // automatic-marking justification, which gives "(A)". Any other text,
                        // including null, gives "(M)".
                        if (movement.Justification == "Marcação Automática")
                            retVal = "(A)";
                        else
                            retVal = "(M)";
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Returns the name of the career function whose period contains the current time. It
        /// returns an empty string when getResume is false, when the employee has no functions,
        /// when no period matches, or when the auxiliary tables do not hold that function id.
        /// </summary>
        private string GetFunction(Guid idEmployees, bool getResume)
        {
            string retVal = string.Empty;
            if (getResume)
            {
                // The repository takes a list of ids, so the single employee is wrapped in a
                // one-element list.
                List<EmployeeCareerFunctionDto> careerFunctionList = pLogic.EmployeeRepository.GetEmployeeCareerFunctionListDto(new List<Guid> { idEmployees });
                if (careerFunctionList != null && careerFunctionList.Count > 0)
                {
                    foreach (EmployeeCareerFunctionDto careerFunction in careerFunctionList)
                    {
                        // Both bounds are strict, so a function that starts or ends exactly at the
                        // current instant is not treated as current.
                        if (DateTime.Now > careerFunction.StartDate && DateTime.Now < careerFunction.EndDate)
                        {
                            // The null-conditional chain falls back to an empty string if
                            // AuxiliarTables, CareerFunctions or the matching entry is missing,
                            // instead of throwing.
                            retVal = pLogic.AuxiliarTables?.CareerFunctions?.FirstOrDefault(x => x.IdCareerFunction == careerFunction.IdCareerFunction)?.Name ??
                                     string.Empty;
                            // The first period that matches wins, so if periods overlap, the
                            // repository's list order decides which name is shown.
                            break;
                        }
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Every optional text value defaults to an empty string, every number to zero and every
        /// flag to false. Callers therefore pass only the values that exist for the day, usually as
        /// named arguments.
        /// </summary>
        private void AddDay(WorkResumeReportViewModel workResumeReportView, EmployeeDto employee, string departmentName, string function, DateTime date, Guid idWorkResume,
                            bool addToAbsence = false, bool AddToExtraHours = false, bool AddToDelay = false, bool AddToFault = false, string movEntry1 = "",
                            string movExit1 = "", string movEntry2 = "", string movExit2 = "", string movEntry3 = "", string movExit3 = "", string movEntry4 = "",
                            string movExit4 = "", string movEntry5 = "", string movExit5 = "", string expectedHours = "", string efectiveHoursOriginal = "",
                            string extraHours = "", string late = "", string extraInfo = "", string absenceInfo = "", bool hasErrors = false,
                            float hoursExpectedWork = 0, float hoursEfectiveWork = 0, float hoursLateTime = 0, float hoursExtra = 0, string textColor = "",
                            string backColor = "", string scheduleInfo = "", string packageHoursMonthBefore = "", string packageHoursBalanceDay = "",
                            string packageHoursBalanceMonth = "", string packageHoursBalanceMonthAccumulated = "", DateTime? m1 = null, DateTime? m2 = null,
                            DateTime? m3 = null, DateTime? m4 = null, DateTime? m5 = null, DateTime? m6 = null, DateTime? m7 = null, DateTime? m8 = null, DateTime? m9 = null, DateTime? m10 = null,
                            DateTime? startOfDay = null, DateTime? endOfDay = null, string nightWork = "", string extraHoursOriginalValue = "", string extraHoursManualValue = "",
                            string packageHoursBalanceDayManual = "", Guid? idHoursPackageResume = null, string packageHoursBalanceDayOriginal = "", bool closed = false,
                            string movementsDetails = "", bool exists = false, bool faults = false, string extraHoursDefault = "", string extraHoursFirstExtraHour = "",
                            string extraHoursSecondExtraHour = "", string extraHoursThirdExtraHour = "", string extraHoursSaturdays = "", string extraHoursSundays = "",
                            string extraHoursHolidays = "", string extraHoursDay = "", string extraHoursNight = "", string extraHoursNocturnal = "", string extraHoursUntilLimit = "",
                            string extraHoursAfterLimit = "", string extraHoursOnDayOff = "", string extraHoursWorkOnHolidays = "", string extraHoursWorkOnSundays = "",
                            string extraHoursWorkOnSaturdays = "", string extraHoursFirstExtraHourNight = "", string extraHoursSecondExtraHourNight = "", string extraHoursOnDayOffNight = "",
                            string zones = "", bool efectiveWorkHoursManual = false, string efectiveWorkHoursManualValue = "", string efectiveHours = "", string fullEfectiveWorkHours = "",
                            bool closedToEmployees = false, string observations = "", string diurnalWork = "", string hasVacations = "", string hasAbsences = "", string isDayOff = "")
        {
            // DateStr, WeekDayName and WeekCalc are derived from date here rather than passed in.
            // Unset movement times M1..M10 become AppConstants.GetMinimunDate(), so the row never
            // holds a null time. StartOfDay defaults to midnight of date, EndOfDay to
            // AppConstants.GetEndDay(date), and a missing IdHoursPackageResume to Guid.Empty.
            WorkResumeDayViewModel workResumeDayView = new WorkResumeDayViewModel
            {
                IdWorkResume = idWorkResume,
                IdEmployee = employee.IdEmployees,
                Number = employee.Number,
                Name = employee.Name,
                RhEmployeeNumber = employee.RhEmployeeNumber,
                Department = departmentName,
                Date = date,
                DateStr = DateTimeHelper.DateTimeToStringOnlyDate(date),
                WeekDayName = BusinessCalendarHelper.GetWeekDayName(date),
                WeekCalc = BusinessCalendarHelper.GetWeekCalc(date),
                MovEntry1 = movEntry1,
                MovExit1 = movExit1,
                MovEntry2 = movEntry2,
                MovExit2 = movExit2,
                MovEntry3 = movEntry3,
                MovExit3 = movExit3,
                MovEntry4 = movEntry4,
                MovExit4 = movExit4,
                MovEntry5 = movEntry5,
                MovExit5 = movExit5,
                ExpectedHours = expectedHours,
                EfectiveHoursOriginal = efectiveHoursOriginal,
                ExtraHours = extraHours,
                Late = late,
                ExtraInfo = extraInfo,
                AbsenceInfo = absenceInfo,
                HasErrors = hasErrors,
                HoursExpectedWork = hoursExpectedWork,
                HoursEfectiveWork = hoursEfectiveWork,
                HoursLateTime = hoursLateTime,
                HoursExtra = hoursExtra,
                TextColor = textColor,
                BackColor = backColor,
                ScheduleInfo = scheduleInfo,
                PackageHoursMonthBefore = packageHoursMonthBefore,
                PackageHoursBalanceDay = packageHoursBalanceDay,
                PackageHoursBalanceMonth = packageHoursBalanceMonth,
                PackageHoursBalanceMonthAccumulated = packageHoursBalanceMonthAccumulated,
                M1 = !m1.HasValue ? AppConstants.GetMinimunDate() : m1.Value,
                M2 = !m2.HasValue ? AppConstants.GetMinimunDate() : m2.Value,
                M3 = !m3.HasValue ? AppConstants.GetMinimunDate() : m3.Value,
                M4 = !m4.HasValue ? AppConstants.GetMinimunDate() : m4.Value,
                M5 = !m5.HasValue ? AppConstants.GetMinimunDate() : m5.Value,
                M6 = !m6.HasValue ? AppConstants.GetMinimunDate() : m6.Value,
                M7 = !m7.HasValue ? AppConstants.GetMinimunDate() : m7.Value,
                M8 = !m8.HasValue ? AppConstants.GetMinimunDate() : m8.Value,
                M9 = !m9.HasValue ? AppConstants.GetMinimunDate() : m9.Value,
                M10 = !m10.HasValue ? AppConstants.GetMinimunDate() : m10.Value,
                StartOfDay = startOfDay.HasValue ? startOfDay.GetValueOrDefault() : date.Date,
                EndOfDay = endOfDay.HasValue ? endOfDay.GetValueOrDefault() : AppConstants.GetEndDay(date),
                NightWork = nightWork,
                ExtraHoursOriginalValue = extraHoursOriginalValue,
                ExtraHoursManualValue = extraHoursManualValue,
                PackageHoursBalanceDayManual = packageHoursBalanceDayManual,
                IdHoursPackageResume = !idHoursPackageResume.HasValue ? Guid.Empty : idHoursPackageResume.Value,
                PackageHoursBalanceDayOriginal = packageHoursBalanceDayOriginal,
                Closed = closed,
                MovementsDetails = movementsDetails,
                Exists = exists,
                Faults = faults,
                ExtraHoursDefault = extraHoursDefault,
                ExtraHoursFirstExtraHour = extraHoursFirstExtraHour,
                ExtraHoursSecondExtraHour = extraHoursSecondExtraHour,
                ExtraHoursThirdExtraHour = extraHoursThirdExtraHour,
                ExtraHoursSaturdays = extraHoursSaturdays,
                ExtraHoursSundays = extraHoursSundays,
                ExtraHoursHolidays = extraHoursHolidays,
                ExtraHoursDay = extraHoursDay,
                ExtraHoursNight = extraHoursNight,
                ExtraHoursNocturnal = extraHoursNocturnal,
                ExtraHoursUntilLimit = extraHoursUntilLimit,
                ExtraHoursAfterLimit = extraHoursAfterLimit,
                ExtraHoursOnDayOff = extraHoursOnDayOff,
                ExtraHoursWorkOnHolidays = extraHoursWorkOnHolidays,
                ExtraHoursWorkOnSundays = extraHoursWorkOnSundays,
                ExtraHoursWorkOnSaturdays = extraHoursWorkOnSaturdays,
                ExtraHoursFirstExtraHourNight = extraHoursFirstExtraHourNight,
                ExtraHoursSecondExtraHourNight = extraHoursSecondExtraHourNight,
                ExtraHoursOnDayOffNight = extraHoursOnDayOffNight,
                Zones = zones,
                EfectiveWorkHoursManual = efectiveWorkHoursManual,
                EfectiveWorkHoursManualValue = efectiveWorkHoursManualValue,
                EfectiveHours = efectiveHours,
                FullEfectiveWorkHours = fullEfectiveWorkHours,
                ClosedToEmployees = closedToEmployees,
                Observations = observations,
                DiurnalWork = diurnalWork,
                HasVacations = hasVacations,
                HasAbsences = hasAbsences,
                IsDayOff = isDayOff,
            };

            workResumeReportView.DayViewModel.Add(workResumeDayView);
            // The employee is registered in SelectedEmployees for every day added, even when no
            // category flag is set; AddEmployee keeps one entry per employee.
            AddEmployee(workResumeReportView.SelectedEmployees, employee, departmentName, function);

            // The four category flags are independent, so one day can appear in several lists. For
            // example, addToAbsence and AddToFault both true put the row in the main, absence and
            // fault lists, and the employee in three selected-employee lists.
            if (addToAbsence)
            {
                workResumeReportView.DayAbsencesViewModel.Add(workResumeDayView);
                AddEmployee(workResumeReportView.SelectedEmployeesAbsences, employee, departmentName, function);
            }

            // Extra-hours days go to their own list and the employee to
            // SelectedEmployeesExtraHours, the same pattern as absences.
            if (AddToExtraHours)
            {
                workResumeReportView.DayExtraHoursViewModel.Add(workResumeDayView);
                AddEmployee(workResumeReportView.SelectedEmployeesExtraHours, employee, departmentName, function);
            }

            // Delay days follow the same pattern, using DayDelaysViewModel and
            // SelectedEmployeesDelays.
            if (AddToDelay)
            {
                workResumeReportView.DayDelaysViewModel.Add(workResumeDayView);
                AddEmployee(workResumeReportView.SelectedEmployeesDelays, employee, departmentName, function);
            }

            // Fault days follow the same pattern, using DayFaultsViewModel and
            // SelectedEmployeesFaults.
            if (AddToFault)
            {
                workResumeReportView.DayFaultsViewModel.Add(workResumeDayView);
                AddEmployee(workResumeReportView.SelectedEmployeesFaults, employee, departmentName, function);
            }
        }

        /// <summary>
        /// Adds the employee only if no entry with the same IdEmployees exists, found by a linear
        /// scan. Department and function therefore come from the first call for that employee;
        /// later calls with other values change nothing.
        /// </summary>
        private void AddEmployee(List<WorkResumeEmployeeViewModel> selectedEmployees, EmployeeDto employee, string departmentName, string function)
        {
            if (!selectedEmployees.Any(x => x.IdEmployee == employee.IdEmployees))
            {
                selectedEmployees.Add(new WorkResumeEmployeeViewModel
                {
                    IdEmployee = employee.IdEmployees,
                    Number = employee.Number,
                    Name = employee.Name,
                    Department = departmentName,
                    RhEmployeeNumber = employee.RhEmployeeNumber,
                    Function = function
                });
            }
        }

        /// <summary>
        /// Returns one row per employee with one cell per day from startDate to endDate. Each row
        /// also carries counts of expected days, worked days and approved extra-hours days.
        /// </summary>
        public List<DaysHoursReportViewModel> GetWorkingDaysReport(List<EmployeeReportDto> employeeReportList, DateTime startDate, DateTime endDate)
        {
            // In demo mode, employeeReportList and the passed dates are ignored. The period is
            // replaced by a fixed one-month range, and two hard-coded employees with fixed summary
            // texts are returned.
            if (pLogic.Parameters.ParametersDto.PortalUseDemo)
            {
                List<DaysHoursReportViewModel> usersDaysHours = new List<DaysHoursReportViewModel>();
                startDate = new DateTime(2025, 1, 1);
                endDate = new DateTime(2025, 1, 31);

                DaysHoursReportViewModel user1 = new DaysHoursReportViewModel
                {
                    IdEmployee = Guid.Parse("83af10a4-e22f-4436-bd5a-aa1357952787"),
                    Number = 1000,
                    Name = "Pedro Lopes",
                    Department = "Departamento Desenvolvimento Software",
                    RhEmployeeNumber = "1000",
                    MinWorkHours = "22 dias",
                    TotalWorkHours = "15 dias",
                    TotalExtraHours = "3 dias"
                };

                // One cell is produced for every day of the fixed month, both ends included. Each
                // cell starts empty with white background and black text before the day-of-month
                // switch sets its value.
                for (var day = startDate; day <= endDate; day = day.AddDays(1))
                {
                    DaysHoursReportViewModelDaysViewModel daysHoursReportViewModelDaysViewModel = new DaysHoursReportViewModelDaysViewModel
                    {
                        Day = day.Day,
                        DayOfWeek = day.DayOfWeek,
                        Value = string.Empty,
                        BackgroundColor = "#FFFFFF",
                        ForegroundColor = "#000000"
                    };

                    // There is no default branch, so days not listed keep an empty Value. Listed
                    // days get "W", "E" or "WE" by day of month, not by weekday.
                    switch (day.Day)
                    {
                        case 2:
                        case 3:
                        case 6:
                        case 7:
                        case 8:
                        case 9:
                        case 13:
                        case 14:
                        case 15:
                        case 17:
                        case 21:
                        case 23:
                        case 27:
                        case 28:
                            daysHoursReportViewModelDaysViewModel.Value = "W";
                            break;

                        case 4:
                        case 19:
                            daysHoursReportViewModelDaysViewModel.Value = "E";
                            break;

                        case 31:
                            daysHoursReportViewModelDaysViewModel.Value = "WE";
                            break;
                    }

                    user1.Days.Add(daysHoursReportViewModelDaysViewModel);
                }

                // The second demo row uses the same per-day loop, but only marks "W" days and has
                // a zero extra-days summary.
                DaysHoursReportViewModel user2 = new DaysHoursReportViewModel
                {
                    IdEmployee = Guid.Parse("4df8fc8c-585c-44bd-a972-e556c728e050"),
                    Number = 1001,
                    Name = "Carlos Sousa",
                    Department = "Departamento Desenvolvimento Software",
                    RhEmployeeNumber = "1001",
                    MinWorkHours = "22 dias",
                    TotalWorkHours = "10 dias",
                    TotalExtraHours = "0 dias"
                };

                for (var day = startDate; day <= endDate; day = day.AddDays(1))
                {
                    DaysHoursReportViewModelDaysViewModel daysHoursReportViewModelDaysViewModel = new DaysHoursReportViewModelDaysViewModel
                    {
                        Day = day.Day,
                        DayOfWeek = day.DayOfWeek,
                        Value = string.Empty,
                        BackgroundColor = "#FFFFFF",
                        ForegroundColor = "#000000"
                    };

                    // As in the first row, unlisted days stay empty; this row never sets "E".
                    switch (day.Day)
                    {
                        case 8:
                        case 9:
                        case 10:
                        case 16:
                        case 17:
                        case 22:
                        case 23:
                        case 27:
                        case 28:
                        case 30:
                            daysHoursReportViewModelDaysViewModel.Value = "W";
                            break;
                    }

                    user2.Days.Add(daysHoursReportViewModelDaysViewModel);
                }

                // The demo rows are returned in this fixed order, and the live branch below is
                // skipped entirely.
                usersDaysHours.Add(user1);
                usersDaysHours.Add(user2);
                return usersDaysHours;
            }
            else
            {
                // The start is cut to midnight and the end is stretched by GetEndDay. This lets
                // the Between filter include resumes stamped later on the last day.
                startDate = startDate.Date;
                endDate = AppConstants.GetEndDay(endDate);
                List<DaysHoursReportViewModel> retVal = new List<DaysHoursReportViewModel>();

                // An empty or null employee list returns an empty result before any query runs.
                if (employeeReportList == null || employeeReportList.Count == 0)
                    return retVal;

                List<Guid> idsEmployees = employeeReportList.Select(x => x.IdEmployees).ToList();
                // A single query fetches the resumes of all requested employees over the whole
                // range, ordered by employee then date. The rows are then split per employee in
                // memory instead of querying once per employee.
                List<WorkResumeDto> workResumeList = pLogic.CrudService.GetByFilters<WorkResumeDto>(new[]
                {
                    CrudFilter.In(nameof(WorkResumeDto.IdEmployee), idsEmployees),
                    CrudFilter.Between(nameof(WorkResumeDto.Date), startDate, endDate)
                }, new[]
                {
                    CrudOrderBy.Ascending(nameof(WorkResumeDto.IdEmployee)),
                    CrudOrderBy.Ascending(nameof(WorkResumeDto.Date))
                });

                foreach (EmployeeReportDto employee in employeeReportList)
                {
                    // These counters count days, not hours: each one rises by at most one per
                    // calendar day. They become the text summaries at the end.
                    int totalWorkHours = 0;
                    int totalEffetiveWorkHours = 0;
                    int totalExtraHours = 0;
                    // Each employee's resumes are filtered from the full list, so the cost grows
                    // with employees times resumes.
                    List<WorkResumeDto> employeeWorkResumeList = workResumeList.Where(x => x.IdEmployee == employee.IdEmployees).ToList();

                    DaysHoursReportViewModel employeeReport = new DaysHoursReportViewModel
                    {
                        IdEmployee = employee.IdEmployees,
                        Number = employee.Number,
                        Name = employee.Name,
                        Department = employee.DepartmentName,
                        RhEmployeeNumber = employee.RhEmployeeNumber
                    };

                    // currentDate starts at midnight and moves one day at a time, so there is one
                    // cell per calendar day whose midnight is not after endDate. Days without a
                    // resume still get an empty cell, keeping columns aligned across employees.
                    for (var currentDate = startDate; currentDate <= endDate; currentDate = currentDate.AddDays(1))
                    {
                        DaysHoursReportViewModelDaysViewModel daysHoursReportViewModelDaysViewModel = new DaysHoursReportViewModelDaysViewModel
                        {
                            Day = currentDate.Day,
                            DayOfWeek = currentDate.DayOfWeek,
                            Value = string.Empty,
                            BackgroundColor = "#FFFFFF",
                            ForegroundColor = "#000000"
                        };

                        // Matching is by calendar day only. If several resumes share a day, the
                        // first in the query's order is used; a day with none keeps an empty value
                        // and the default colours.
                        var workResume = employeeWorkResumeList.FirstOrDefault(x => x.Date.Date == currentDate.Date);
                        if (workResume != null)
                        {
                            // Any positive minimum work time counts the day as expected work,
                            // whether or not the employee actually worked.
                            if (workResume.MinWorkHoursTimeSpan.TotalMinutes > 0)
                                totalWorkHours++;

                            // "W" is set, and the day counted as worked, only when effective work
                            // time is positive.
                            if (workResume.EfectiveWorkHoursTimeSpan.TotalMinutes > 0)
                            {
                                daysHoursReportViewModelDaysViewModel.Value = "W";
                                totalEffetiveWorkHours++;
                            }

                            // "E" is appended only when extra hours are approved and the displayed
                            // extra time is positive. The cell can therefore read "", "W", "E" or
                            // "WE"; for example, 30 approved extra minutes with no effective work
                            // give "E".
                            if (workResume.ExtraHoursAproved && workResume.ExtraHoursToDisplayTimeSpan.TotalMinutes > 0)
                            {
                                totalExtraHours++;
                                daysHoursReportViewModelDaysViewModel.Value += "E";
                            }

                            // Colours come from the resume when set. Empty values fall back to the
                            // named colours White and Black, unlike the hex defaults used for
                            // cells without a resume.
                            daysHoursReportViewModelDaysViewModel.BackgroundColor = string.IsNullOrEmpty(workResume.BackColor) ? "White" : workResume.BackColor;
                            daysHoursReportViewModelDaysViewModel.ForegroundColor = string.IsNullOrEmpty(workResume.TextColor) ? "Black" : workResume.TextColor;
                        }

                        employeeReport.Days.Add(daysHoursReportViewModelDaysViewModel);
                    }

                    // Each summary is the count followed by the lower-cased localized Days text.
                    // For example, a count of 3 gives "3 " followed by that word.
                    employeeReport.MinWorkHours = $"{totalWorkHours} {Resx.Days.ToLower()}";
                    employeeReport.TotalWorkHours = $"{totalEffetiveWorkHours} {Resx.Days.ToLower()}";
                    employeeReport.TotalExtraHours = $"{totalExtraHours} {Resx.Days.ToLower()}";
                    retVal.Add(employeeReport);
                }

                // The list holds rows in the same order as employeeReportList.
                return retVal;
            }
        }
    }
}
