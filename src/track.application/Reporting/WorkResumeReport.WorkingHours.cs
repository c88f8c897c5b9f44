/*
 * Builds three per-employee reports over a date range from daily work-resume records. The first is
 * a day-by-day worked-hours grid with required, worked and approved-extra totals. The second is a
 * day-by-day extra-hours grid. The third is a grid keyed by weekday. Each method trims the start
 * to midnight and passes the end through AppConstants.GetEndDay. It returns an empty result for a
 * null or empty employee list. Otherwise it loads every record for all listed employees in one
 * query, then filters per employee in memory and walks each calendar day, emitting a cell and
 * adding to TimeSpan totals. The worked-hours report can instead return fixed demo data when a
 * portal parameter is set.
 */
using ClosedXML.Excel;
using System;
using System.Collections.Generic;
using System.Linq;
using track.application.Dtos.Aggregates;
using track.application.Helpers;
using track.application.Models;
using track.application.ReportViewModel;
using track.domain.Constants;
using track.domain.Entities;
using track.resources.Resources.Localization;

namespace track.application.Reporting
{
  public partial class WorkResumeReport : ReportBase
  {
    /// <summary>
    /// Required hours per day come from one of two sources. For a record flagged Isento with a
    /// positive minimum, on a weekday that is not a holiday or vacation, the minimum comes from the
    /// employee's schedule. Every other record adds its own minimum. Worked hours follow the
    /// FullEffectiveHours parameter, and extra hours count only when approved at record level.
    /// </summary>
    public List<DaysHoursReportViewModel> GetWorkingHoursReport(List<EmployeeReportDto> employeeReportList, DateTime startDate, DateTime endDate)
    {
      #region Portal Demo data

      // When the demo flag is on, both the employee list and the date arguments are ignored, and
      // the same two-employee result is returned every time.
      if (pLogic.Parameters.ParametersDto.PortalUseDemo)
      {
        List<DaysHoursReportViewModel> listTest = new List<DaysHoursReportViewModel>();

        // Overwrites both bounds with a fixed one-month range, so the demo grid always has one
        // cell per day of that month.
        startDate = new DateTime(2025, 1, 1);
        endDate = new DateTime(2025, 1, 31);

        DaysHoursReportViewModel employee1 = new DaysHoursReportViewModel
        {
          IdEmployee = Guid.Parse("83af10a4-e22f-4436-bd5a-aa1357952787"),
          Number = 1000,
          Name = "Pedro Costa",
          Department = "Departamento Desenvolvimento Software",
          RhEmployeeNumber = "1000",
          MinWorkHours = "176:00",
          TotalWorkHours = "120:00",
          TotalExtraHours = "18:00"
        };

        // Every day gets a cell with a blank value and white/black hex colors. Only the days
        // matched in the switch below receive a value.
        for (var currentDate = startDate; currentDate <= endDate; currentDate = currentDate.AddDays(1))
        {
          DaysHoursReportViewModelDaysViewModel dayModel = new DaysHoursReportViewModelDaysViewModel
          {
            Day = currentDate.Day,
            DayOfWeek = currentDate.DayOfWeek,
            Value = String.Empty,
            BackgroundColor = "#FFFFFF",
            ForegroundColor = "#000000",
          };

          // The value is chosen by day of month alone. Unmatched days keep the empty string. The
          // totals above are literal strings and are not summed from these cells.
          switch (currentDate.Day)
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
              dayModel.Value = "08:00";
              break;
            case 4:
            case 19:
              dayModel.Value = "08:00";
              break;
            case 31:
              dayModel.Value = "02:00";
              break;
          }

          employee1.Days.Add(dayModel);
        }

        DaysHoursReportViewModel employee2 = new DaysHoursReportViewModel
        {
          IdEmployee = Guid.Parse("4df8fc8c-585c-44bd-a972-e556c728e050"),
          Number = 1001,
          Name = "Rui Lopes",
          Department = "Departamento Desenvolvimento Software",
          RhEmployeeNumber = "1001",
          MinWorkHours = "176:00",
          TotalWorkHours = "80:00",
          TotalExtraHours = "00:00"
        };

        // Same construction as the first demo employee, with a different set of filled days.
        for (var currentDate = startDate; currentDate <= endDate; currentDate = currentDate.AddDays(1))
        {
          DaysHoursReportViewModelDaysViewModel dayModel = new DaysHoursReportViewModelDaysViewModel
          {
            Day = currentDate.Day,
            DayOfWeek = currentDate.DayOfWeek,
            Value = String.Empty,
            BackgroundColor = "#FFFFFF",
            ForegroundColor = "#000000",
          };

          switch (currentDate.Day)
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
              dayModel.Value = "08:00";
              break;
          }

          employee2.Days.Add(dayModel);
        }

        // List order is the display order, first demo employee then second.
        listTest.Add(employee1);
        listTest.Add(employee2);

        return listTest;
      }

      #endregion

      // Stripping the time makes every loop step land on midnight. Because the loops test
      // currentDate <= endDate, the end day is still included as long as GetEndDay returns a time
      // on that same day or later.
      startDate = startDate.Date;
      endDate = AppConstants.GetEndDay(endDate);

      List<DaysHoursReportViewModel> daysHoursList = new List<DaysHoursReportViewModel>();
      // The check comes after date normalisation but before any query, so an empty selection costs
      // no database call.
      if(employeeReportList == null || employeeReportList.Count == 0)
      {
        return daysHoursList;
      }      

      #region Dados

      // IDs are collected so one IN filter fetches records for all employees at once, instead of
      // one query per employee.
      List<Guid> listIdEmployee = employeeReportList.Select(x => x.IdEmployees).ToList();

      // Sorted by employee then date. Because of this order, the FirstOrDefault per day below
      // picks the first record stored for that date when more than one exists.
      var workResumeList = pLogic.CrudService.GetByFilters<WorkResumeDto>(filters: new CrudFilter[]
      {
        CrudFilter.In(nameof(WorkResumeDto.IdEmployee), listIdEmployee),
        CrudFilter.Between(nameof(WorkResumeDto.Date), startDate, endDate),
      }, orderBy: new[]
    {
        CrudOrderBy.Ascending(nameof(WorkResumeDto.IdEmployee)),
        CrudOrderBy.Ascending(nameof(WorkResumeDto.Date))
    });

      #endregion

      foreach (EmployeeReportDto employee in employeeReportList)
      {
        // Totals are reset per employee, so each report row sums only its own days.
        TimeSpan minTotalTime = TimeSpan.Zero;
        TimeSpan effectiveTotalTime = TimeSpan.Zero;
        TimeSpan totalApprovedExtraHours = TimeSpan.Zero;

        //Horarios do funcionario por dia, carregados apenas quando necessario
        Dictionary<DateTime, ScheduleDto> schedulesByDate = null;

        #region Dados do Funcionario

        //Filtra os registros do funcionario
        List<WorkResumeDto> employeeWorkResume = workResumeList.Where(x => x.IdEmployee == employee.IdEmployees).ToList();

        //Adiciona o funcionario ao retorno
        DaysHoursReportViewModel reportEmployee = new DaysHoursReportViewModel
        {
          IdEmployee = employee.IdEmployees,
          Number = employee.Number,
          Name = employee.Name,
          Department = employee.DepartmentName,
          RhEmployeeNumber = employee.RhEmployeeNumber
        };

        #endregion

        // Emits exactly one cell per calendar day, even when there is no record. A day without a
        // record stays blank with the hex default colors and adds nothing to any total.
        for (var currentDate = startDate; currentDate <= endDate; currentDate = currentDate.AddDays(1))
        {
          DaysHoursReportViewModelDaysViewModel dayModel = new DaysHoursReportViewModelDaysViewModel
          {
            Day = currentDate.Day,
            DayOfWeek = currentDate.DayOfWeek,
            Value = string.Empty,
            BackgroundColor = "#FFFFFF",
            ForegroundColor = "#000000",
          };

          // Matching is by calendar date, ignoring the time stored on the record.
          var resume = employeeWorkResume.FirstOrDefault(x => x.Date.Date == currentDate.Date);
          if (resume != null)
          {
            #region Considera o agendamento do funcionario para a escala 5x2

            // This branch requires all of the following: an Isento record, a positive minimum, no
            // holiday, a day from Monday to Friday, and no vacation. Weekends, holidays and
            // vacation days fall to the else branch and add the record's own minimum, which may be
            // zero.
            if (resume.Isento && resume.MinWorkHoursTimeSpan.TotalMinutes > 0 && !resume.IsHoliday && currentDate.DayOfWeek != DayOfWeek.Saturday && currentDate.DayOfWeek != DayOfWeek.Sunday && !resume.IsOnVacancies)
            {
              // The schedules are loaded once per employee, and only when the first qualifying day
              // appears. The range is widened by one day on each side of the report period.
              // Employees with no qualifying day never trigger this call.
              if (schedulesByDate == null)
              {
                schedulesByDate = pLogic.Core.GetSchedulesDictionary(employee.IdEmployees, startDate.AddDays(-1), AppConstants.GetEndDay(endDate.AddDays(1)), false, null, null, null, null, null, null, null, null, null, null, null, false, null, null);
              }

              // If the date has no schedule entry, or the employee has no schedule on it, nothing
              // is added to the minimum for this day, and the record's own minimum is not used
              // either.
              if (schedulesByDate.ContainsKey(currentDate.Date) && schedulesByDate[currentDate.Date].EmployeeHasSchedule)
              {
                var schedule = schedulesByDate[currentDate.Date];
                if (schedule.WeekSchedule)
                {
                  // Only schedules with WeekSchedule set contribute, and each qualifying day adds
                  // the schedule's MinWeekWorkHoursTimeSpan.
                  minTotalTime = minTotalTime.Add(schedule.MinWeekWorkHoursTimeSpan);
                }
              }
            }
            else
            {
              // Non-qualifying days take the minimum stored on the resume record itself.
              minTotalTime = minTotalTime.Add(resume.MinWorkHoursTimeSpan); //Tempo de trabalho do funcionario
            }

            #endregion

            #region Horario de trabalho efetivamente cumprido


            // Both the running total and the cell use the same source in each branch, so the day
            // cells of a row add up to TotalWorkHours. For example, three records of 8 hours give
            // a 24-hour total.
            if (pLogic.Parameters.ParametersDto.FullEffectiveHours) //Total de horas efetivas
            {
              effectiveTotalTime = effectiveTotalTime.Add(resume.FullEfectiveWorkHoursTimeSpan);
              dayModel.Value = DateTimeHelper.TimeSpanToHourFormat(resume.FullEfectiveWorkHoursTimeSpan);
            }
            else //Horas efetivas preenchidas na entrada
            {
              TimeSpan registerEffectiveTime = resume.EfectiveWorkHoursTimeSpan;
              effectiveTotalTime = effectiveTotalTime.Add(registerEffectiveTime);
              dayModel.Value = DateTimeHelper.TimeSpanToHourFormat(registerEffectiveTime);
            }

            #endregion

            #region Extra approved hours

            // Extra hours approved
            if (resume.ExtraHoursAproved)
            {
              // Zero or negative displayed extra time is not added, even when the record is
              // approved.
              if (resume.ExtraHoursToDisplayTimeSpan.TotalMinutes > 0)
              {
                totalApprovedExtraHours = totalApprovedExtraHours.Add(resume.ExtraHoursToDisplayTimeSpan); // Add to total approved extra hours
              }
            }

            #endregion

            //Cor do texto da célula
            dayModel.BackgroundColor = (string.IsNullOrEmpty(resume.BackColor)) ? "White" : resume.BackColor;
            // A record with empty colors falls back to the named colors "White"/"Black", not the
            // hex defaults used for days without records.
            dayModel.ForegroundColor = (string.IsNullOrEmpty(resume.TextColor)) ? "Black" : resume.TextColor;
          }

          // Added whether or not a record was found, keeping the cell count equal to the number of
          // days in the range.
          reportEmployee.Days.Add(dayModel);
        }

        //Total de horas que o funcionario precisa trabalhar
        reportEmployee.MinWorkHours = DateTimeHelper.TimeSpanToHourFormat(minTotalTime);
        //Total de horas que o funcionario efetivamente trabalhou
        reportEmployee.TotalWorkHours = DateTimeHelper.TimeSpanToHourFormat(effectiveTotalTime);
        //Total de horas extras que o funcionario trabalhou
        reportEmployee.TotalExtraHours = DateTimeHelper.TimeSpanToHourFormat(totalApprovedExtraHours);


        // Each employee becomes one row, in the order of the input list.
        daysHoursList.Add(reportEmployee);
      }

      return daysHoursList;
    }

    /// <summary>
    /// For each employee and day, shows the extra time as "XhYYmin" and totals it the same way. A
    /// record approved as a whole uses its ExtraHoursToDisplay. A record that is not approved shows
    /// the sum of its individually approved extra-hour entries. Days marked Fault and non-positive
    /// times are left blank and excluded from the total.
    /// </summary>
    public List<ExtraHoursReportViewModel> GetExtraHoursReport(List<EmployeeReportDto> employeeReportList, DateTime startDate, DateTime endDate)
    {
      startDate = startDate.Date;
      endDate = AppConstants.GetEndDay(endDate);

      List<ExtraHoursReportViewModel> extraHoursList = new List<ExtraHoursReportViewModel>();
      if(employeeReportList == null || employeeReportList.Count == 0)
      {
        return extraHoursList;
      }

      #region Dados

      List<Guid> listIdEmployee = employeeReportList.Select(x => x.IdEmployees).ToList();

      // The aggregate rows carry the employee, the work resume and its extra-hour entries. That is
      // why the per-day logic below can read the entries without another query.
      var listWorkResumeAggregate = pLogic.WorkResumeRepository.GetWorkResumeAggregate(listIdEmployee, startDate, endDate);

      #endregion

      foreach (EmployeeReportDto employee in employeeReportList)
      {
        TimeSpan totalTime = TimeSpan.Zero;

        #region Dados do funcionario

        // Filtered through the nested Employee, so each aggregate row is assumed to have a
        // non-null Employee.
        List<WorkResumeAggregateDto> employeeWorkResume = listWorkResumeAggregate.Where(x => x.Employee.IdEmployees == employee.IdEmployees).ToList();

        ExtraHoursReportViewModel reportEmployee = new ExtraHoursReportViewModel
        {
          IdEmployee = employee.IdEmployees,
          Number = employee.Number,
          Name = employee.Name,
          Department = employee.DepartmentName,
          RhEmployeeNumber = employee.RhEmployeeNumber
        };

        #endregion

        for (var currentDate = startDate; currentDate <= endDate; currentDate = currentDate.AddDays(1))
        {
          ExtraHoursReportViewModelDaysViewModel extraHours = new ExtraHoursReportViewModelDaysViewModel
          {
            Day = currentDate.Day,
            DayOfWeek = currentDate.DayOfWeek,
            Value = string.Empty,
            BackgroundColor = "#FFFFFF",
            ForegroundColor = "#000000",
          };

          // Rows without a WorkResume are skipped when searching, so they never produce a cell
          // value.
          var resume = employeeWorkResume.FirstOrDefault(x => x.WorkResume != null && x.WorkResume.Date.Date == currentDate.Date);
          if (resume != null && resume.WorkResume != null)
          {
            var register = resume.WorkResume;

            bool isToAddTotalTime = false;
            TimeSpan registerTimeSpan = TimeSpan.Zero;

            //Hora extra já preenchida
            var extraTimeFilled = register.ExtraHoursToDisplay;

            // Without record-level approval, the displayed value is rebuilt from entries approved
            // one by one. If no entry of this record exists, it stays "00:00", which later counts
            // as zero.
            if (!register.ExtraHoursAproved) //Se a hora extra não foi aprovada, reseta o total
            {
              extraTimeFilled = "00:00";

              //Soma o tempo extra aprovado de todo o dia
              var extraHoursApproved = resume.WorkResumeExtraHours.Where(x => x.IdWorkResume == register.IdWorkResume).ToList();
              // The Where never returns null, so only the Count test decides whether the entries
              // are summed.
              if (extraHoursApproved != null && extraHoursApproved.Count > 0)
              {
                // Today's midnight serves as a zero clock. Each approved entry adds the hour,
                // minute and second of its ExtraHours time of day, and only the resulting Hour and
                // Minute are read. The sum therefore stays within 0–23 hours. For example, 20:00
                // plus 05:30 reads back as 01:30.
                DateTime workTotalApproved = DateTime.Now.Date;
                foreach (WorkResumeExtraHourDto extraHourResume in extraHoursApproved)
                {
                  // Entries not approved individually are skipped, so a record with only
                  // unapproved entries yields "00:00".
                  if (extraHourResume.ExtraHoursApproved)
                  {
                    var workResumeTime = workTotalApproved.AddHours(extraHourResume.ExtraHours.Hour);
                    workResumeTime = workResumeTime.AddMinutes(extraHourResume.ExtraHours.Minute);
                    workTotalApproved = workResumeTime.AddSeconds(extraHourResume.ExtraHours.Second);
                  }
                }

                string hourTimeZero = string.Empty;
                string minuteTimeZero = string.Empty;

                // Both parts are zero-padded to two digits so the string parses below. For
                // example, 7 hours and 5 minutes becomes "07:05".
                if (workTotalApproved.Hour >= 10)
                {
                  hourTimeZero = workTotalApproved.Hour.ToString();
                }
                else
                {
                  hourTimeZero = "0" + workTotalApproved.Hour.ToString();
                }

                minuteTimeZero = workTotalApproved.Minute >= 10 ? workTotalApproved.Minute.ToString() : "0" + workTotalApproved.Minute.ToString();

                extraTimeFilled = hourTimeZero + ":" + minuteTimeZero;
              }
            }

            // A null or unparsable string leaves registerTimeSpan at zero, so the day shows blank
            // and adds nothing. "08:30" parses as 8 hours 30 minutes.
            if (!string.IsNullOrEmpty(extraTimeFilled))
            {
              if (TimeSpan.TryParse(extraTimeFilled, out var timeSpan))
              {
                registerTimeSpan = timeSpan;
              }
            }

            // The expression reads as (!Fault) == true, so any day marked Fault is excluded even
            // when it has extra time.
            if(!register.Fault == true && registerTimeSpan > TimeSpan.Zero)
            {
              // Whole days are folded into hours so spans of 24 hours or more stay readable, and
              // seconds are dropped. For example, 1 day 2 h 5 min becomes "26h05min".
              var hours = registerTimeSpan.Hours;
              hours = hours + (registerTimeSpan.Days * 24);

              var minutes = registerTimeSpan.Minutes.ToString();
              if (minutes.Length < 2)
              {
                minutes = "0" + minutes;
              }

              extraHours.Value = hours.ToString() + "h" + minutes + "min";
              isToAddTotalTime = true;
            }


            //Soma o total de tempo extra no total
            if (isToAddTotalTime)
            {
              // Only values that were displayed are summed, so the row total equals the sum of the
              // visible cells, seconds included.
              totalTime += registerTimeSpan;
            }

            // Colors come from the record whenever one exists, even when the value cell is blank.
            extraHours.BackgroundColor = (string.IsNullOrEmpty(register.BackColor)) ? "White" : register.BackColor;
            extraHours.ForegroundColor = (string.IsNullOrEmpty(register.TextColor)) ? "Black" : register.TextColor;
          }

          reportEmployee.Days.Add(extraHours);
        }

        //Total de horas extra
        var hoursTotalExtrta = totalTime.Hours;
        // The total uses the same hours-plus-days formatting as the cells. A total of 30 h 15 min
        // becomes "30h15min", and an employee with no extra time gets "0h00min".
        hoursTotalExtrta = hoursTotalExtrta + (totalTime.Days * 24);

        var minutesTotalExtra = totalTime.Minutes.ToString();
        if (minutesTotalExtra.Length < 2)
        {
          minutesTotalExtra = "0" + minutesTotalExtra;
        }

        // The total is always filled, so rows without extra time still show a zero total.
        reportEmployee.TotalExtraHours = hoursTotalExtrta.ToString() + "h" + minutesTotalExtra + "min";

        extraHoursList.Add(reportEmployee);
      }

      return extraHoursList;
    }

    #region Relatório Resumo de trabalho semanal

    /// <summary>
    /// Fills one column per weekday from the records in the range, with labels and per-employee
    /// values. If the range spans more than seven days, the last date with a given weekday
    /// overwrites earlier ones in both the header and the cells. The minimum and worked totals
    /// still sum every day in the range.
    /// </summary>
    public WorkResumeByWeekViewModel GetWorkResumeWeekReport(List<EmployeeReportDto> employeeReportList, DateTime startDate, DateTime endDate)
    {
      startDate = startDate.Date;
      endDate = AppConstants.GetEndDay(endDate);

      WorkResumeByWeekViewModel workResumeByWeek = new WorkResumeByWeekViewModel
      {
        WorkResumeByWeekHeader = new WorkResumeByWeekHeaderViewModel(),
        WorkResumeByWeekData = new List<WorkResumeByWeekDataViewModel>(),
      };

      // The empty result still carries a non-null header and an empty data list, so callers can
      // bind it without null checks.
      if(employeeReportList == null || employeeReportList.Count == 0)
      {
        return workResumeByWeek;
      }

      #region Dados

      // Same single-query pattern as the worked-hours report: one IN filter over all employee IDs,
      // ordered by employee then date.
      List<Guid> listIdEmployee = employeeReportList.Select(x => x.IdEmployees).ToList();

      var workResumeList = pLogic.CrudService.GetByFilters<WorkResumeDto>(filters: new CrudFilter[]
      {
        CrudFilter.In(nameof(WorkResumeDto.IdEmployee), listIdEmployee),
        CrudFilter.Between(nameof(WorkResumeDto.Date), startDate, endDate),
      },
      orderBy: new[]
      {
        CrudOrderBy.Ascending(nameof(WorkResumeDto.IdEmployee)),
        CrudOrderBy.Ascending(nameof(WorkResumeDto.Date))
      });

      #endregion

      #region Cabeçalho

      // A label is built from the localised three-letter weekday, the day number and the month
      // text. Weekdays not present in a short range keep the header's initial values.
      for (var currentDate = startDate; currentDate <= endDate; currentDate = currentDate.AddDays(1))
      {
        //Calcula cada coluna (dia da semana)
        switch (currentDate.DayOfWeek)
        {
          case DayOfWeek.Monday:
            workResumeByWeek.WorkResumeByWeekHeader.MondayValue = string.Format("{0} {1} {2}", Resx.Monday3, currentDate.Day, BusinessCalendarHelper.GetMonthText(currentDate.Month));
            break;
          case DayOfWeek.Tuesday:
            workResumeByWeek.WorkResumeByWeekHeader.TuesdayValue = string.Format("{0} {1} {2}", Resx.Tuesday3, currentDate.Day, BusinessCalendarHelper.GetMonthText(currentDate.Month));
            break;
          case DayOfWeek.Wednesday:
            workResumeByWeek.WorkResumeByWeekHeader.WednesdayValue = string.Format("{0} {1} {2}", Resx.Wednesday3, currentDate.Day, BusinessCalendarHelper.GetMonthText(currentDate.Month));
            break;
          case DayOfWeek.Thursday:
            workResumeByWeek.WorkResumeByWeekHeader.ThursdayValue = string.Format("{0} {1} {2}", Resx.Thursday3, currentDate.Day, BusinessCalendarHelper.GetMonthText(currentDate.Month));
            break;
          case DayOfWeek.Friday:
            workResumeByWeek.WorkResumeByWeekHeader.FridayValue = string.Format("{0} {1} {2}", Resx.Friday3, currentDate.Day, BusinessCalendarHelper.GetMonthText(currentDate.Month));
            break;
          case DayOfWeek.Saturday:
            workResumeByWeek.WorkResumeByWeekHeader.SaturdayValue = string.Format("{0} {1} {2}", Resx.Saturday3, currentDate.Day, BusinessCalendarHelper.GetMonthText(currentDate.Month));
            break;
          case DayOfWeek.Sunday:
            workResumeByWeek.WorkResumeByWeekHeader.SundayValue = string.Format("{0} {1} {2}", Resx.Sunday3, currentDate.Day, BusinessCalendarHelper.GetMonthText(currentDate.Month));
            break;
          default:
            break;
        }
      }

      #endregion

      // Each employee's two totals are reset here and feed the Difference, Observations and
      // WeekWork fields after the day loop.
      foreach (EmployeeReportDto employee in employeeReportList)
      {
        TimeSpan minTotalTime = TimeSpan.Zero;
        TimeSpan effectiveTotalTime = TimeSpan.Zero;

        #region Dados do funcionario

        List<WorkResumeDto> employeeWorkResume = workResumeList.Where(x => x.IdEmployee == employee.IdEmployees).ToList();


        WorkResumeByWeekDataViewModel reportEmployee = new WorkResumeByWeekDataViewModel
        {
          IdEmployee = employee.IdEmployees,
          Number = employee.Number,
          Name = employee.Name,
          Department = employee.DepartmentName,
          RhEmployeeNumber = employee.RhEmployeeNumber
        };

        #endregion

        // Unlike the daily reports, this grid does not copy record colors. Every cell gets fixed
        // "Black" text on "White".
        for (var currentDate = startDate; currentDate <= endDate; currentDate = currentDate.AddDays(1))
        {
          //Horas que o funcionario trabalhou
          string effectiveTimeForeColor = "Black";
          // These fixed colors are assigned to every weekday column below, whether or not a record
          // exists.
          string effectiveTimeBackColor = "White";
          TimeSpan effectiveTime = TimeSpan.Zero;

          // Only the first record on each date is read. A day without a record leaves
          // effectiveTime at zero, which is formatted into that weekday's cell.
          var resume = employeeWorkResume.FirstOrDefault(x => x.Date.Date == currentDate.Date);
          if (resume != null)
          {
            // Only the entry-registered effective hours are used here. The FullEffectiveHours
            // parameter applied in the worked-hours report is not consulted.
            effectiveTime = resume.EfectiveWorkHoursTimeSpan;

            //Calcula Tempo semanal do funcionario
            minTotalTime = minTotalTime.Add(resume.MinWorkHoursTimeSpan); //Tempo de trabalho

            //Considera as horas efetivas preenchidas na entrada
            effectiveTotalTime = effectiveTotalTime.Add(resume.EfectiveWorkHoursTimeSpan);
          }

          //Calcula cada coluna (dia da semana)
          switch (currentDate.DayOfWeek)
          {
            // Each case writes the value and both colors of one weekday column, so a later date
            // with the same weekday replaces them.
            case DayOfWeek.Monday:
              reportEmployee.GridColumnEmployeeWeekSeg = DateTimeHelper.TimeSpanToHourFormat(effectiveTime);           
              reportEmployee.GridColumnEmployeeWeekSegTextColor = effectiveTimeForeColor;
              reportEmployee.GridColumnEmployeeWeekSegBackColor = effectiveTimeBackColor;
              break;
            case DayOfWeek.Tuesday:
              reportEmployee.GridColumnEmployeeWeekTer = DateTimeHelper.TimeSpanToHourFormat(effectiveTime);
              reportEmployee.GridColumnEmployeeWeekTerTextColor = effectiveTimeForeColor;
              reportEmployee.GridColumnEmployeeWeekTerBackColor = effectiveTimeBackColor;
              break;
            case DayOfWeek.Wednesday:
              reportEmployee.GridColumnEmployeeWeekQua = DateTimeHelper.TimeSpanToHourFormat(effectiveTime);
              reportEmployee.GridColumnEmployeeWeekQuaTextColor = effectiveTimeForeColor;
              reportEmployee.GridColumnEmployeeWeekQuaBackColor = effectiveTimeBackColor;
              break;
            case DayOfWeek.Thursday:
              reportEmployee.GridColumnEmployeeWeekQui = DateTimeHelper.TimeSpanToHourFormat(effectiveTime);
              reportEmployee.GridColumnEmployeeWeekQuiTextColor = effectiveTimeForeColor;
              reportEmployee.GridColumnEmployeeWeekQuiBackColor = effectiveTimeBackColor;
              break;
            case DayOfWeek.Friday:
              reportEmployee.GridColumnEmployeeWeekSex = DateTimeHelper.TimeSpanToHourFormat(effectiveTime);
              reportEmployee.GridColumnEmployeeWeekSexTextColor = effectiveTimeForeColor;
              reportEmployee.GridColumnEmployeeWeekSexBackColor = effectiveTimeBackColor;
              break;
            case DayOfWeek.Saturday:
              reportEmployee.GridColumnEmployeeWeekSab = DateTimeHelper.TimeSpanToHourFormat(effectiveTime);
              reportEmployee.GridColumnEmployeeWeekSabTextColor = effectiveTimeForeColor;
              reportEmployee.GridColumnEmployeeWeekSabBackColor = effectiveTimeBackColor;
              break;
            case DayOfWeek.Sunday:
              reportEmployee.GridColumnEmployeeWeekDom = DateTimeHelper.TimeSpanToHourFormat(effectiveTime);
              reportEmployee.GridColumnEmployeeWeekDomTextColor = effectiveTimeForeColor;
              reportEmployee.GridColumnEmployeeWeekDomBackColor = effectiveTimeBackColor;
              break;
            default:
              break;
          }
        }

        //Calcula diferença entre o total de horas trabalhado pelo funcionario e o efetivo
        var difference = effectiveTotalTime.Subtract(minTotalTime);
        // Worked minus required, so the result is negative when the employee is short. For
        // example, 38 hours worked against 40 required gives minus 2 hours, shown as
        // TimeSpanToHourFormat renders negatives.
        reportEmployee.Difference = DateTimeHelper.TimeSpanToHourFormat(difference);

        //Total de horas que o funcionario trabalhou
        reportEmployee.Observations = DateTimeHelper.TimeSpanToHourFormat(effectiveTotalTime);

        //Total de horas da semana
        reportEmployee.WeekWork = DateTimeHelper.TimeSpanToHourFormat(minTotalTime);

        // Rows follow the order of the input employee list.
        workResumeByWeek.WorkResumeByWeekData.Add(reportEmployee);
      }

      // The header and data rows are returned together, the header built once and shared by all
      // rows.
      return workResumeByWeek;
    }

    #endregion
  }
}
