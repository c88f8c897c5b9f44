/*
 * Builds the monthly resume report with extra hours: one row per employee plus grand totals for
 * the period. It loads work-day summaries for the period and for the whole Monday-to-Sunday weeks
 * around it, approved vacations and approved absences, all through the pLogic repositories. For
 * each employee it sums minimum, effective, extra and late time, vacation days, justified and
 * unjustified absence time, and a tally of absence reasons, and formats them as text such as "40h
 * 15min". Hour and minute totals are kept as separate integers across employees and carried into
 * hours only at the end, followed by the absenteeism percentage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using track.application.Dtos;
using track.application.Dtos.Aggregates;
using track.application.Helpers;
using track.application.ReportViewModel;
using track.domain.Constants;
using track.domain.Entities;
using track.resources.Resources.Localization;

namespace track.application.Reporting
{
    public partial class WorkResumeReport : ReportBase
    {
        public MonthResumeReportViewModel GetMonthResumeWithExtraHoursReport(List<EmployeeReportDto> employeeReportList, DateTime startDate, DateTime endDate)
        {
            // Truncating startDate to midnight makes the ">= startDate" filters below include the
            // whole first day; endDate is normalized through AppConstants.GetEndDay before any
            // query uses it.
            startDate = startDate.Date;
            endDate = AppConstants.GetEndDay(endDate);


            MonthResumeReportViewModel model = new MonthResumeReportViewModel()
            {
                StartDate = startDate,
                EndDate = endDate,
            };
            model.Employees = new List<MonthResumeWithExtraHoursEmployeeViewModel>();

            // A null or empty list returns a model with an empty Employees list and no totals set.
            if (employeeReportList == null || employeeReportList.Count == 0)
            {
                return model;
            }

            List<Guid> idsEmployees = employeeReportList.Select(x => x.IdEmployees).ToList();

            // used for general totals
            double totalHolidays = 0;
            
            // Grand totals are kept as whole hours plus leftover minutes per category; the minute
            // parts can pass 59 here and are carried into hours after the loop.
            int minWorkHours = 0;
            int minWorkMinutes = 0;
            int totalWorkHours = 0;
            int totalWorkMinutes = 0;
            int totalNoticeHours = 0;
            int totalNoticeMinutes = 0;
            int totalJustifyHours = 0;
            int totalJustifyMinutes = 0;
            int totalExtraHours = 0;
            int totalExtraMinutes = 0;
            int totalLateHours = 0;
            int totalLateMinutes = 0;


            // The boolean arguments are passed exactly as the repository expects and decide which
            // parts of each aggregate it fills.
            List<WorkResumeAggregateDto> workResumes = pLogic.WorkResumeRepository.GetWorkResumeAggregate(idsEmployees, startDate, endDate, false, false, false, false, false, false, true);
            // whole weeks around the period, used to spread weekly minimums over every work day of the week
            DateTime weekStartDate = startDate.AddDays(-(((int)startDate.DayOfWeek + 6) % 7));
            // ((int)DayOfWeek + 6) % 7 numbers Monday 0 through Sunday 6, so the end moves forward
            // to Sunday; e.g. a Wednesday gives 2, and 6 - 2 = 4 days later is Sunday, while the
            // time of day from GetEndDay is kept.
            DateTime weekEndDate = endDate.AddDays(6 - (((int)endDate.DayOfWeek + 6) % 7));
            // A null result becomes an empty list, so the weekly day count below can query it
            // without a null check.
            List<WorkResumeAggregateDto> weekWorkResumes = pLogic.WorkResumeRepository.GetWorkResumeAggregate(idsEmployees, weekStartDate, weekEndDate, false, false, false, false, false, false, true) ?? new List<WorkResumeAggregateDto>();
            List<VacationDto> vacations = pLogic.VacationRepository.GetVacationListDto(idsEmployees, startDate, endDate, (int)EnumApprovalStatus.Approved);
            List<AbsenceWithReasonDto> absences = pLogic.AbsenceRepository.GetAbsencesWithReasonListDto(idsEmployees, startDate, endDate, null, (int)EnumDayPeriod.Both, (int)EnumApprovalStatus.Approved);


            // With no work summaries at all, the model is returned with no employee rows, even
            // when employees have vacations or absences.
            if (workResumes == null || workResumes.Count == 0)
            {
                return model;
            }

            
            // Each employee gets a row, even one with no work summaries, whose times then show as
            // "0h 0min".
            foreach (var employee in employeeReportList)
            {
                MonthResumeWithExtraHoursEmployeeViewModel employeeModel = new MonthResumeWithExtraHoursEmployeeViewModel()
                {
                    IdEmployee = employee.IdEmployees,
                    Number = employee.Number,
                    Name = employee.Name,
                    Department = employee.DepartmentName ?? string.Empty,
                    RhEmployeeNumber = employee.RhEmployeeNumber ?? string.Empty,                    
                };

                #region Calculate Values

                TimeSpan minWorkHoursEmployee = new TimeSpan();
                TimeSpan totalWorkHoursEmployee = new TimeSpan();
                TimeSpan totalExtraHoursEmployee = new TimeSpan();
                TimeSpan totalLateHoursEmployee = new TimeSpan();

                int numberWorkDays = 0;
                string justifyString = "";
                int numberInconsistenciesDays = 0;

                List<string> justifyList = new List<string>();
                List<int> countReasonList = new List<int>();

                employeeModel.InjustifiedAbsences = "0h 0min";
                employeeModel.JustifiedAbsences = "0h 0min";
                employeeModel.Holidays = "0 dias";
                employeeModel.DaysWork = "0 dia(s)";

                #region Holidays

                // Vacations are matched to the employee by id and counted only when they start
                // inside the period.
                List<VacationDto> employeeVacations = vacations.Where(x => x.IdEmployees == employee.IdEmployees).ToList();
                double numberHolidaysEmployee = 0;         


                foreach (VacationDto vacation in employeeVacations)
                {
                    // A vacation is counted whole or not at all, so one that starts before
                    // startDate adds nothing, while one that starts on the last day adds all its
                    // NumberDays.
                    if (vacation.StartDate >= startDate && vacation.StartDate <= endDate)
                    {
                        numberHolidaysEmployee += vacation.NumberDays;
                    }
                }

                // E.g. 1.5 days gives "1.5" plus the plural day word, because GetStringDay uses
                // the singular only for exactly 1.
                employeeModel.Holidays = numberHolidaysEmployee + GetStringDay(numberHolidaysEmployee);
                totalHolidays += numberHolidaysEmployee;

                #endregion

                #region Work
                // Selects this employee's work-day summaries by the aggregate's employee id.
                List<WorkResumeAggregateDto> employeeWorkResumes = workResumes.Where(x => x.Employee.IdEmployees == employee.IdEmployees).ToList();

                if (employeeWorkResumes != null && employeeWorkResumes.Count > 0)
                {
                    numberWorkDays = 0;
                    foreach (WorkResumeAggregateDto workResumeAggregate in employeeWorkResumes)
                    {
                        WorkResumeDto workResume = workResumeAggregate.WorkResume;

                        // Aggregates without a WorkResume add no time and do not count as work
                        // days or inconsistencies.
                        if (workResume == null)
                        {
                            continue;
                        }

                        // Days with untreated exceptions are only counted here, and the count ends
                        // up in the Observations text.
                        if (workResume.NotTratedExceptions)
                        {
                            numberInconsistenciesDays++;
                        }

                        // Only the calendar date is kept, so the weekday switch and the week
                        // boundaries below are based on midnight.
                        DateTime currentDate = workResume.Date.Date;

                        //MIN WORK HOURS
                        TimeSpan currentDayMinWorkHours = TimeSpan.FromHours(workResume.MinWorkHours.Hour)
                                                            .Add(TimeSpan.FromMinutes(workResume.MinWorkHours.Minute));

                        //TOTAL WORK HOURS
                        TimeSpan currentDayTotalWorkHours = TimeSpan.FromHours(workResume.EfectiveWorkHours.Hour)
                                                            .Add(TimeSpan.FromMinutes(workResume.EfectiveWorkHours.Minute));

                        //LATE TIME
                        TimeSpan currentDayLateHours = TimeSpan.FromHours(workResume.LateTime.Hour)
                                                            .Add(TimeSpan.FromMinutes(workResume.LateTime.Minute));

                        // Extra time comes from the display string; an empty or unparsable value
                        // counts as zero, and e.g. "02:30" parses to 2h 30min.
                        TimeSpan currentExtraHours = TimeSpan.Zero;
                        if (!string.IsNullOrEmpty(workResume.ExtraHoursToDisplay) && TimeSpan.TryParse(workResume.ExtraHoursToDisplay, out TimeSpan ts))
                        {
                            currentExtraHours = ts;
                        }

                        // MIN WORK HOURS BY WEEK SCHEDULE
                        ScheduleDto schedule = workResumeAggregate.Schedule;

                        // For a weekly schedule, the day's own minimum is replaced by the week's
                        // minimum divided evenly among the employee's work days in that week.
                        if (schedule != null && schedule.WeekSchedule)
                        {
                            DateTime filterStartDate = currentDate;
                            DateTime filterEndDate = currentDate;
                            // Each case yields Monday 00:00 to Sunday 23:59:59 of currentDate's
                            // week; e.g. a Wednesday goes back 2 days to Monday and forward 5 days
                            // less one second to the end of Sunday.
                            switch (currentDate.DayOfWeek)
                            {
                                case DayOfWeek.Monday:
                                    filterStartDate = currentDate;
                                    filterEndDate = currentDate.AddDays(7).AddSeconds(-1);
                                    break;
                                case DayOfWeek.Tuesday:
                                    filterStartDate = currentDate.AddDays(-1);
                                    filterEndDate = currentDate.AddDays(6).AddSeconds(-1);
                                    break;
                                case DayOfWeek.Wednesday:
                                    filterStartDate = currentDate.AddDays(-2);
                                    filterEndDate = currentDate.AddDays(5).AddSeconds(-1);
                                    break;
                                case DayOfWeek.Thursday:
                                    filterStartDate = currentDate.AddDays(-3);
                                    filterEndDate = currentDate.AddDays(4).AddSeconds(-1);
                                    break;
                                case DayOfWeek.Friday:
                                    filterStartDate = currentDate.AddDays(-4);
                                    filterEndDate = currentDate.AddDays(3).AddSeconds(-1);
                                    break;
                                case DayOfWeek.Saturday:
                                    filterStartDate = currentDate.AddDays(-5);
                                    filterEndDate = currentDate.AddDays(2).AddSeconds(-1);
                                    break;
                                case DayOfWeek.Sunday:
                                    filterStartDate = currentDate.AddDays(-6);
                                    filterEndDate = currentDate.AddDays(1).AddSeconds(-1);
                                    break;
                            }
                            // The count uses weekWorkResumes, fetched over whole weeks, so days of
                            // a week that fall outside the report period still share its weekly
                            // minimum; each matching record counts as one day.
                            int numberOfWorkDaysInWeek = weekWorkResumes.Where(x => x.Employee != null && x.Employee.IdEmployees == employee.IdEmployees && x.WorkResume != null && x.WorkResume.Date >= filterStartDate && x.WorkResume.Date <= filterEndDate).Count();
                            // MinWeekWorkHours holds a duration as a DateTime: each day beyond Day
                            // 1 adds 1440 minutes, then hour and minute are added; e.g. Day 2 at
                            // 16:00 gives 1440 + 960 = 2400 minutes, or 40h.
                            int minWeekWorkTime = 0;
                            DateTime minWeekWorkHours = schedule.MinWeekWorkHours;
                            while (minWeekWorkHours.Day > 1)
                            {
                                minWeekWorkTime += 1440;
                                minWeekWorkHours = minWeekWorkHours.AddDays(-1);
                            }
                            minWeekWorkTime += minWeekWorkHours.Hour * 60;
                            minWeekWorkTime += minWeekWorkHours.Minute;

                            // Integer division drops the remainder: 2400 minutes over 5 days gives
                            // 480 (8h), over 7 days gives 342; with no days found the minimum is
                            // zero.
                            currentDayMinWorkHours = TimeSpan.FromMinutes(numberOfWorkDaysInWeek > 0 ? minWeekWorkTime / numberOfWorkDaysInWeek : 0);
                        }

                        minWorkHoursEmployee += currentDayMinWorkHours;
                        totalWorkHoursEmployee += currentDayTotalWorkHours;
                        totalExtraHoursEmployee += currentExtraHours;
                        totalLateHoursEmployee += currentDayLateHours;

                        // Only days with a positive minimum count as work days, so a worked day
                        // whose minimum is zero is not included in DaysWork.
                        if (currentDayMinWorkHours.TotalMinutes > 0)
                        {
                            numberWorkDays++;
                        }
                    }
                }

                // WORK RESUME
                #region Aggregate worktime values

                // MIN WORK HOURS
                int totalHoursMinWorkTime = minWorkHoursEmployee.Hours + (minWorkHoursEmployee.Days * 24);
                // TimeSpan.Hours is only the 0-23 part, so whole days are added back as 24 hours
                // each; e.g. 1 day 3h 20min gives 27 and then "27h 20min".
                int totalHoursTotalWorkTime = totalWorkHoursEmployee.Hours + (totalWorkHoursEmployee.Days * 24);
                int totalHoursExtraWorkTime = totalExtraHoursEmployee.Hours + (totalExtraHoursEmployee.Days * 24);
                int totalHoursLateTime = totalLateHoursEmployee.Hours + (totalLateHoursEmployee.Days * 24);

                employeeModel.DaysWork = numberWorkDays + " dia(s)";
                employeeModel.MinWorkHours = totalHoursMinWorkTime + "h " + minWorkHoursEmployee.Minutes + "min";
                employeeModel.TotalWorkHours = totalHoursTotalWorkTime + "h " + totalWorkHoursEmployee.Minutes + "min";
                employeeModel.TotalExtraHours = totalHoursExtraWorkTime + "h " + totalExtraHoursEmployee.Minutes + "min";
                employeeModel.TotalLate = totalHoursLateTime + "h " + totalLateHoursEmployee.Minutes + "min";
                #endregion

                #endregion

                #region Absences

                TimeSpan totalJustifyHoursEmployee = new TimeSpan();
                TimeSpan totalNoticeHoursEmployee = new TimeSpan();

                // Absences are matched to the employee by id and counted only when they start
                // inside the period.
                List<AbsenceWithReasonDto> absencesWithReasonList = absences.Where(x => x.Absence.IdEmployees == employee.IdEmployees
                                                                                        && x.Absence.StartDate >= startDate
                                                                                        && x.Absence.StartDate <= endDate).ToList();
                if (absencesWithReasonList != null && absencesWithReasonList.Count > 0)
                {
                    foreach (AbsenceWithReasonDto absenceWithReason in absencesWithReasonList)
                    {
                        int hours = absenceWithReason.Absence.Hours;
                        int minutes = absenceWithReason.Absence.Minutes;

                        // Reasons that DomainLogicHelper.IsSystemFault accepts are totalled as
                        // unjustified (notice) time; all others count as justified.
                        if (DomainLogicHelper.IsSystemFault(absenceWithReason.Reason.IdReasons))
                        {
                            // The TimeSpan constructor carries minutes above 59 into hours, so
                            // stored minute values of any size add correctly.
                            totalNoticeHoursEmployee = totalNoticeHoursEmployee.Add(new TimeSpan(hours, minutes, 0));
                        }
                        else
                        {
                            totalJustifyHoursEmployee = totalJustifyHoursEmployee.Add(new TimeSpan(hours, minutes, 0));
                        }

                        //for balance table in report
                        string reasonKey = absenceWithReason.Reason.Code + " - " + absenceWithReason.Reason.Name;
                        // justifyList and countReasonList run in parallel: the same index holds a
                        // "Code - Name" key and how many absence records used it, in order of
                        // first appearance.
                        if (justifyList.Contains(reasonKey))
                        {
                            int index = justifyList.IndexOf(reasonKey);
                            countReasonList[index] = countReasonList[index] + 1;
                        }
                        else
                        {
                            justifyList.Add(reasonKey);
                            countReasonList.Add(1);
                        }
                    }
                }

                #region Set string totals
                
                // Days in the summed span are folded into hours by BuildTotalAbsenceTime.
                employeeModel.JustifiedAbsences = BuildTotalAbsenceTime(totalJustifyHoursEmployee.Days, totalJustifyHoursEmployee.Hours, totalJustifyHoursEmployee.Minutes);
                employeeModel.InjustifiedAbsences = BuildTotalAbsenceTime(totalNoticeHoursEmployee.Days, totalNoticeHoursEmployee.Hours, totalNoticeHoursEmployee.Minutes);

                #endregion
                #region Build Justify String

                // Produces text like "A1 - Name (2); B2 - Other (1);" with entries separated by
                // one space; it stays empty when the employee has no absences.
                StringBuilder justifyDescBuilder = new StringBuilder();
                for(var index = 0; index < justifyList.Count; index++)
                {
                    if (index > 0)
                    {
                        justifyDescBuilder.Append(" ");
                    }
                    justifyDescBuilder.Append(justifyList[index]);
                    justifyDescBuilder.Append(" (");
                    justifyDescBuilder.Append(countReasonList[index]);
                    justifyDescBuilder.Append(");");
                }
                justifyString = justifyDescBuilder.ToString();

                #endregion
                #endregion

                #region Set general array total values

                // Each employee's minute part is always 0-59, but their sum across employees is
                // carried into hours only after the loop.
                minWorkHours += totalHoursMinWorkTime;
                minWorkMinutes += minWorkHoursEmployee.Minutes;

                totalWorkHours += totalHoursTotalWorkTime;
                totalWorkMinutes += totalWorkHoursEmployee.Minutes;

                totalExtraHours += totalHoursExtraWorkTime;
                totalExtraMinutes += totalExtraHoursEmployee.Minutes;

                totalLateHours += totalHoursLateTime;
                totalLateMinutes += totalLateHoursEmployee.Minutes;

                totalJustifyHours += (totalJustifyHoursEmployee.Days * 24) + totalJustifyHoursEmployee.Hours;
                totalJustifyMinutes += totalJustifyHoursEmployee.Minutes;

                totalNoticeHours += (totalNoticeHoursEmployee.Days * 24) + totalNoticeHoursEmployee.Hours;
                totalNoticeMinutes += totalNoticeHoursEmployee.Minutes;
                

                #endregion
                #endregion

                employeeModel.JustifyString = justifyString;
                employeeModel.Observations = "";
                // Observations stays empty unless at least one day had untreated exceptions.
                if (numberInconsistenciesDays > 0)
                {
                    employeeModel.Observations = numberInconsistenciesDays + " " + Resx.Inconsistencies;
                }

                #region AddEmployee
                model.Employees.Add(employeeModel);

                // Count is the 1-based row number, read after the row is added.
                employeeModel.Count = model.Employees.Count.ToString();
                #endregion
            }


            #region Aggregate global totals

            // Carries excess minutes into hours; e.g. 130 minutes becomes 10 minutes and adds 2
            // hours.
            while (minWorkMinutes >= 60)
            {
                minWorkMinutes -= 60;
                minWorkHours++;
            }
            model.TotalMinWorkHours = minWorkHours + "h " + minWorkMinutes + "min";

            while (totalWorkMinutes >= 60)
            {
                totalWorkMinutes -= 60;
                totalWorkHours++;
            }
            model.TotalWorkHours = totalWorkHours + "h " + totalWorkMinutes + "min";


            while(totalNoticeMinutes >= 60)
            {
                totalNoticeMinutes -= 60;
                totalNoticeHours++;
            }
            model.TotalUnjustifiedAbsences = totalNoticeHours + "h " + totalNoticeMinutes + "min";

            while(totalJustifyMinutes >= 60)
            {
                totalJustifyMinutes -= 60;
                totalJustifyHours++;
            }
            model.TotalJustifiedAbsences = totalJustifyHours + "h " + totalJustifyMinutes + "min";


            while (totalExtraMinutes >= 60)
            {
                totalExtraMinutes -= 60;
                totalExtraHours++;
            }
            model.TotalExtraHours = totalExtraHours + "h " + totalExtraMinutes + "min";

            while (totalLateMinutes >= 60)
            {
                totalLateMinutes -= 60;
                totalLateHours++;
            }
            model.TotalLate = totalLateHours + "h " + totalLateMinutes + "min";


            model.TotalVacations = totalHolidays;

            // Both spans are built from the carried totals; the TimeSpan constructor accepts hour
            // counts above 23.
            TimeSpan t1 = new TimeSpan(minWorkHours, minWorkMinutes, 0);
            TimeSpan t2 = new TimeSpan(totalWorkHours, totalWorkMinutes, 0);

            if (t1.TotalMinutes > 0)
            {
                // Absenteeism is 100 minus the truncated percentage of minimum time worked; e.g.
                // 150h worked of 160h gives 93.75, truncated to 93, so 7; working more than the
                // minimum gives a negative value, e.g. 170h of 160h gives -6.
                model.Absenteeism = 100 - (int)(((t2.TotalMinutes / t1.TotalMinutes) * 100));
            }
            else
            {
                // With no minimum time at all, absenteeism is reported as zero instead of dividing
                // by zero.
                model.Absenteeism = 0;
            }

            #endregion

            return model;
        }

        /// <summary>
        /// Returns the lower-cased singular day word only for exactly 1, and the plural for 0, 0.5,
        /// 2 and any other value, each with a leading space.
        /// </summary>
        private string GetStringDay(double nrDays)
        {
            if (nrDays == 1)
            {
                return " " + Resx.Day.ToLower();
            }
            else
            {
                return " " + Resx.Days.ToLower();
            }
        }

        /// <summary>
        /// Folds whole days into hours and formats as "Xh Ymin"; e.g. 1 day, 2 hours, 30 minutes
        /// gives "26h 30min". Minutes are written unchanged, since they come from TimeSpan
        /// components that are already below 60.
        /// </summary>
        private string BuildTotalAbsenceTime (int days, int hours, int minutes)
        {
            StringBuilder builderString = new StringBuilder();

            if (days > 0)
            {
                hours += days * 24;
            }

            builderString.Append(hours);
            builderString.Append("h ");
            builderString.Append(minutes);
            builderString.Append("min");
            return builderString.ToString();
        }


    }
}
