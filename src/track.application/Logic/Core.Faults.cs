/*
 * Adjusts one employee's daily WorkResumeDto in place from the day's movements, schedule, absences
 * and the flags in _logic.Parameters.ParametersDto. It can trim extra hours (a dinner hour, or
 * daily, weekly, monthly and yearly caps checked against stored records) and recompute effective
 * hours without tolerance minutes. It sets the fault flag, late time and expected break time, with
 * GetLateTime relying on GetCurrentAbsence and GetLateAfterAbsence. For week-based schedules it
 * balances the whole week, first deleting generated fault absences and extra hours through
 * RemoveFaultToAbsences and then writing new ones. Exceptions in several methods are logged and
 * swallowed, leaving workResume as far as it had been changed.
 */
namespace track.application.Logic;

using System;
using System.Collections.Generic;
using System.Linq;
using track.application.Dtos.Aggregates;
using track.application.Helpers;
using track.application.Interfaces;
using track.application.Models;
using track.domain;
using track.domain.Constants;
using track.domain.Entities;
using track.infrastructure.logging;

public partial class Core
{
	/// <summary>
	/// Takes one hour off extra hours, at most once per day because of the break, when any movement
	/// is at or after 20:00 or falls on a different day than the first movement. Days with no
	/// positive extra time are left alone.
	/// </summary>
	public void HandleDiscountOneHourDinnerAfter20h(List<MovementDto> todayTimeMovementsList, WorkResumeDto workResume)
	{
		if (_logic.Parameters.ParametersDto.DiscountOneHourDinnerAfter20h)
		{
			if (workResume.ExtraHoursTimeSpan.TotalSeconds <= 0)
			{
				return;
			}
			try
			{
				// The DateTime.Now value is only a placeholder, because iteration 0 replaces it
				// with the first movement's date. For example, a first movement at 08:00 on the
				// 5th and a later one at 00:30 on the 6th differ in Day, so the hour is
				// discounted.
				var dateday = DateTime.Now;
				for (var i = 0; i < todayTimeMovementsList.Count; i++)
				{
					// Movement times go through the helper so the IgnoreSecondsOfMovements setting
					// applies to both the hour test and the day test.
					var movDate = DomainLogicHelper.GetCorrectMovementDate(_logic.Parameters.ParametersDto.IgnoreSecondsOfMovements, todayTimeMovementsList[i]);
					if (i == 0)
					{
						dateday = movDate;
					}
					// Only Day is compared, not month or year.
					if (movDate.Hour >= 20 ||
					    movDate.Day != dateday.Day)
					{
						workResume.ExtraHoursTimeSpan = workResume.ExtraHoursTimeSpan.Subtract(TimeSpan.FromHours(1));
						break;
					}
				}
			}
			catch (Exception e)
			{
				AppLog.Log.Error("", e);
			}
		}
	}

	/// <summary>
	/// Rebuilds effective hours from the full effective time minus early arrival and late departure
	/// that fall inside the schedule's tolerance windows, then caps the result at the expected work
	/// hours. Exempt schedules and days without a schedule keep their current value.
	/// </summary>
	public void HandleToleranceTimeDoesNotCountToEffectiveHours(WorkResumeDto workResume, ScheduleDto schedule, bool halfHoliday, List<MovementDto> todayTimeMovementsList, TimeSpan tsExpectedWorkHours)
	{
		if (!_logic.Parameters.ParametersDto.ToleranceTimeDoesNotCountToEffectiveHours || schedule.Isento)
		{
			return;
		}
		// Continues on a normal day, a half holiday, or a holiday treated as a normal day for an
		// employee with a schedule.
		if (!(!workResume.IsHoliday || halfHoliday || (workResume.IsHoliday && _logic.Parameters.ParametersDto.HolidayAsNormalDayIfEmployeeHasSchedule && schedule.EmployeeHasSchedule)))
		{
			return;
		}
		if (!schedule.EmployeeHasSchedule)
		{
			return;
		}
		try
		{
			var totalEfectiveTs = workResume.FullEfectiveWorkHoursTimeSpan;
			foreach (var mov in todayTimeMovementsList)
			{
				var movDate = DomainLogicHelper.GetCorrectMovementDate(_logic.Parameters.ParametersDto.IgnoreSecondsOfMovements, mov);

				// An entry in the window before EntryHourDate loses those minutes. With entry at
				// 09:00, a movement at 08:50 removes 10 minutes. A movement after EntryHourDate
				// gives a negative difference and is ignored.
				if (movDate >= schedule.StartEntryHourDate && movDate <= schedule.StopEntryHourDate)
				{
					var difference = (schedule.EntryHourDate - movDate).TotalMinutes;
					if (difference > 0)
					{
						totalEfectiveTs = totalEfectiveTs.Subtract(TimeSpan.FromMinutes(difference));
					}
				}
				// Checked independently of the entry window, so a movement in both windows is
				// deducted twice. With exit at 18:00, a movement at 18:07 removes 7 minutes.
				if (movDate >= schedule.StartExitHourDate && movDate <= schedule.StopExitHourDate)
				{
					var difference = (movDate - schedule.ExitHourDate).TotalMinutes;
					if (difference > 0)
					{
						totalEfectiveTs = totalEfectiveTs.Subtract(TimeSpan.FromMinutes(difference));
					}
				}
			}
			if (totalEfectiveTs > tsExpectedWorkHours)
			{
				totalEfectiveTs = tsExpectedWorkHours;
			}
			workResume.EfectiveWorkHoursTimeSpan = totalEfectiveTs;
		}
		catch (Exception e)
		{
			AppLog.Log.Error("", e);
		}
	}

	/// <summary>
	/// Applies five caps in this order: a workday cap, a non-workday cap, then week, month and year
	/// caps. Each cap is a parameter in hours, converted to minutes, and 0 disables it. Each cap
	/// reads the value left by the one before it, so the tightest cap wins.
	/// </summary>
	public void HandleExtraHoursLimits(DateTime date, WorkResumeDto workResume, ScheduleDto schedule, Guid idEmployees)
	{
		#region MaxExtraHoursWorkDays
		if (_logic.Parameters.ParametersDto.MaxExtraHoursWorkDays > 0 &&
		    schedule.EmployeeHasSchedule &&
		    (!workResume.IsHoliday || (workResume.IsHoliday && _logic.Parameters.ParametersDto.HolidayAsNormalDayIfEmployeeHasSchedule && schedule.EmployeeHasSchedule)) &&
		    workResume.ExtraHoursTimeSpan.TotalMinutes > 0)
		{
			var maxMinutes = _logic.Parameters.ParametersDto.MaxExtraHoursWorkDays * 60;
			if (workResume.ExtraHoursTimeSpan.TotalMinutes > maxMinutes)
			{
				workResume.ExtraHoursTimeSpan = TimeSpan.FromMinutes(maxMinutes);
			}
		}
		#endregion

		#region MaxExtraHoursNotWorkDays
		// Counts as a non-workday when the employee has no schedule or the day is a holiday.
		if (_logic.Parameters.ParametersDto.MaxExtraHoursNotWorkDays > 0 &&
		    (!schedule.EmployeeHasSchedule || workResume.IsHoliday) &&
		    (workResume.ExtraHoursTimeSpan.TotalMinutes > 0))
		{
			var maxMinutes = _logic.Parameters.ParametersDto.MaxExtraHoursNotWorkDays * 60;
			if (workResume.ExtraHoursTimeSpan.TotalMinutes > maxMinutes)
			{
				workResume.ExtraHoursTimeSpan = TimeSpan.FromMinutes(maxMinutes);
			}
		}
		#endregion

		#region MaxExtraHoursWeek
		// The period caps add up stored extra minutes from the period start to the end of the
		// previous day. Today's extra is then cut so that the total does not exceed the cap.
		if (_logic.Parameters.ParametersDto.MaxExtraHoursWeek > 0 &&
		    (workResume.ExtraHoursTimeSpan.TotalMinutes > 0))
		{
			var maxMinutes = _logic.Parameters.ParametersDto.MaxExtraHoursWeek * 60;
			// DayOfWeek.Sunday is 0, so this week starts on Sunday. A Wednesday the 10th gives 3,
			// and the start is Sunday the 7th at 00:00.
			var start = date.Date.AddDays(-(int)date.DayOfWeek);
			var end = start.AddDays(7).AddSeconds(-1);
			// For a current period, end moves to one second before midnight of date, so today's
			// own stored record is not counted twice. With date Wednesday the 10th, end becomes
			// Tuesday the 9th at 23:59:59.
			if (end > date)
			{
				end = date.Date.AddSeconds(-1);
			}
			var records = _logic.CrudService.GetByFilters<WorkResumeDto>(
				new[] { CrudFilter.In("IdEmployee", new List<Guid>() { idEmployees }),
				CrudFilter.Between("Date", start, end) }
				, new[] { CrudOrderBy.Ascending("IdEmployee"), CrudOrderBy.Ascending("Date") });
			var totalMinutesPeriodo = 0;
			foreach (var record in records)
			{
				// Each record's minutes are truncated to whole minutes before summing.
				totalMinutesPeriodo += (int)record.ExtraHoursTimeSpan.TotalMinutes;
			}
			// With a cap of 600, 540 already stored and 90 today, the total of 630 is over the
			// cap, so today keeps 60. With 620 stored, Max clamps the result to 0.
			if (totalMinutesPeriodo + workResume.ExtraHoursTimeSpan.TotalMinutes > maxMinutes)
			{
				var minutesToReceive = Math.Max(0, maxMinutes - totalMinutesPeriodo);
				workResume.ExtraHoursTimeSpan = TimeSpan.FromMinutes(minutesToReceive);
			}
		}
		#endregion

		#region MaxExtraHoursMonth
		if (_logic.Parameters.ParametersDto.MaxExtraHoursMonth > 0 && (workResume.ExtraHoursTimeSpan.TotalMinutes > 0))
		{
			var maxMinutes = _logic.Parameters.ParametersDto.MaxExtraHoursMonth * 60;
			// The month window runs from the 1st at 00:00 and is clamped the same way as the week.
			var start = new DateTime(date.Year, date.Month, 1, 0, 0, 0);
			var end = start.AddMonths(1).AddSeconds(-1);
			if (end > date)
			{
				end = date.Date.AddSeconds(-1);
			}
			var records = _logic.CrudService.GetByFilters<WorkResumeDto>(
				new[] { CrudFilter.In("IdEmployee", new List<Guid>() { idEmployees }),
				CrudFilter.Between("Date", start, end) }
				, new[] { CrudOrderBy.Ascending("IdEmployee"), CrudOrderBy.Ascending("Date") });
			var totalMinutesPeriodo = 0;
			foreach (var record in records)
			{
				totalMinutesPeriodo += (int)record.ExtraHoursTimeSpan.TotalMinutes;
			}
			if (totalMinutesPeriodo + workResume.ExtraHoursTimeSpan.TotalMinutes > maxMinutes)
			{
				var minutesToReceive = Math.Max(0, maxMinutes - totalMinutesPeriodo);
				workResume.ExtraHoursTimeSpan = TimeSpan.FromMinutes(minutesToReceive);
			}
		}
		#endregion

		if (_logic.Parameters.ParametersDto.MaxExtraHoursYear > 0 &&
		    (workResume.ExtraHoursTimeSpan.TotalMinutes > 0))
		{

			var maxMinutes = _logic.Parameters.ParametersDto.MaxExtraHoursYear * 60;
			// The year window starts on 1 January and uses the same clamping and trimming as the
			// week and month caps.
			var start = new DateTime(date.Year, 1, 1, 0, 0, 0);
			var end = start.AddYears(1).AddSeconds(-1);
			if (end > date)
			{
				end = date.Date.AddSeconds(-1);
			}
			var records = _logic.CrudService.GetByFilters<WorkResumeDto>(
				new[] { CrudFilter.In("IdEmployee", new List<Guid>() { idEmployees }),
				CrudFilter.Between("Date", start, end) }
				, new[] { CrudOrderBy.Ascending("IdEmployee"), CrudOrderBy.Ascending("Date") });
			var totalMinutesPeriodo = 0;
			foreach (var record in records)
			{
				totalMinutesPeriodo += (int)record.ExtraHoursTimeSpan.TotalMinutes;
			}
			if (totalMinutesPeriodo + workResume.ExtraHoursTimeSpan.TotalMinutes > maxMinutes)
			{
				var minutesToReceive = Math.Max(0, maxMinutes - totalMinutesPeriodo);
				workResume.ExtraHoursTimeSpan = TimeSpan.FromMinutes(minutesToReceive);
			}
		}
	}

	/// <summary>
	/// For week-based schedules, compares the week's worked minutes with the required weekly
	/// minimum. A past week's shortfall becomes fault absences, written backwards from Sunday. A
	/// surplus becomes extra hours on the latest scheduled day.
	/// </summary>
	public void CheckAbsencesAndExtraHoursOnWeekSchedule(EmployeesWorkResumeInformation employeesWorkResumeInformation, DateTime date, ScheduleDto scheduleDto, List<AbsenceWithReasonDto> listAbsencesOfDay, WorkResumeDto workResume)
	{
		if (!scheduleDto.WeekSchedule || !_logic.Parameters.ParametersDto.AddAbsencesAndExtraHoursInExemptSchedules)
		{
			return;
		}
		// The switch widens the day to a Monday–Sunday week, unlike the Sunday-start week in
		// HandleExtraHoursLimits. Thursday the 12th gives Monday the 9th at 00:00 through Sunday
		// the 15th at 23:59:59.
		var start = new DateTime(date.Year, date.Month, date.Day, 0, 0, 0);
		var end = new DateTime(date.Year, date.Month, date.Day, 23, 59, 59);
		switch (date.DayOfWeek)
		{
			case DayOfWeek.Monday:
				start = start.AddDays(0);
				end = end.AddDays(6);
				break;
			case DayOfWeek.Tuesday:
				start = start.AddDays(-1);
				end = end.AddDays(5);
				break;
			case DayOfWeek.Wednesday:
				start = start.AddDays(-2);
				end = end.AddDays(4);
				break;
			case DayOfWeek.Thursday:
				start = start.AddDays(-3);
				end = end.AddDays(3);
				break;
			case DayOfWeek.Friday:
				start = start.AddDays(-4);
				end = end.AddDays(2);
				break;
			case DayOfWeek.Saturday:
				start = start.AddDays(-5);
				end = end.AddDays(1);
				break;
			case DayOfWeek.Sunday:
				start = start.AddDays(-6);
				end = end.AddDays(0);
				break;
		}

		var sumTime = TimeSpan.FromMinutes(scheduleDto.MinutesMinWeekWorkHours);
		var tolerance = scheduleDto.ToleranceWeekIsento.TimeOfDay;
		// This is the share of one weekday in hours. A minimum of 2400 minutes (40 h) gives 8 h,
		// removed for each day that does not have to be worked.
		var fullDayWorkHoursToSubtract = sumTime.TotalHours / 5;
		// Schedules are loaded one day beyond each end of the week and keyed by date.
		var schedules = GetSchedulesDictionary(employeesWorkResumeInformation.Employee.IdEmployees,
			start.AddDays(-1), end.AddDays(1).GetEndDay(), false);

		// When the week began in the previous month, leading unscheduled days before date are
		// dropped from the week. Each dropped weekday lowers the requirement, and start moves past
		// it. The walk stops at the first scheduled day or at date.
		if (start.Month != date.Month)
		{
			foreach (var item in schedules)
			{
				if (item.Key >= date || item.Value.EmployeeHasSchedule)
				{
					break;
				}
				if ((item.Key.DayOfWeek == DayOfWeek.Monday) ||
				    (item.Key.DayOfWeek == DayOfWeek.Tuesday) ||
				    (item.Key.DayOfWeek == DayOfWeek.Wednesday) ||
				    (item.Key.DayOfWeek == DayOfWeek.Thursday) ||
				    (item.Key.DayOfWeek == DayOfWeek.Friday))
				{
					sumTime = sumTime.Subtract(TimeSpan.FromHours(fullDayWorkHoursToSubtract));
				}
				start = item.Key.AddDays(1);
			}
		}

		// Clearing generated fault absences and extra hours first lets the recount below replace
		// them instead of stacking on top. The date argument has no effect because isento is
		// false.
		RemoveFaultToAbsences(employeesWorkResumeInformation, start, end, start, false);
		_logic.EmployeeRepository.DeleteExtraHours(new List<Guid> { employeesWorkResumeInformation.Employee.IdEmployees }, start, end);

		for (var day = start; day < end; day = day.AddDays(1))
		{
			// Days on a different schedule subtract one daily share. Days on this schedule, or
			// with no entry, are checked for absences, vacation and holidays.
			if (!schedules.ContainsKey(day.Date) || schedules[day.Date].IdSchedules == scheduleDto.IdSchedules)
			{
				var absences = _logic.AbsenceRepository.GetAbsencesWithReasonListDto(new List<Guid>() { employeesWorkResumeInformation.Employee.IdEmployees }, day, day.AddDays(1).AddSeconds(-1), null, 0, 0, false);
				foreach (var absence in absences)
				{
					// Absences whose reason IsSystemFault(true) accepts are skipped, so the
					// system's own faults do not reduce the requirement.
					if (!absence.Reason.IdReasons.IsSystemFault(true))
					{
						var hours = absence.Absence.Hours;
						var minutes = absence.Absence.Minutes;
						sumTime = sumTime.Subtract(TimeSpan.FromHours(hours));
						sumTime = sumTime.Subtract(TimeSpan.FromMinutes(minutes));
					}
				}

				if (IsEmployeeOnVacations(employeesWorkResumeInformation.Employee.IdEmployees.ToString(), day, out var _))
				{
					sumTime = sumTime.Subtract(TimeSpan.FromHours(fullDayWorkHoursToSubtract));
				}
				// Holidays only reduce the requirement on weekdays, matching the five-day split of
				// the weekly minimum.
				if (day.DayOfWeek != DayOfWeek.Sunday && day.DayOfWeek != DayOfWeek.Saturday)
				{

					if (VerifyHolidays(day, employeesWorkResumeInformation.Employee.IdEmployees.ToString()))
					{
						sumTime = sumTime.Subtract(TimeSpan.FromHours(fullDayWorkHoursToSubtract));
					}
				}
			}
			else
			{
				sumTime = sumTime.Subtract(TimeSpan.FromHours(fullDayWorkHoursToSubtract));
				continue;
			}
		}
		var sum = 0;
		// Minutes are read from the hour and minute of the stored DateTime fields. Effective 07:30
		// plus extra 01:00 gives 450 + 60 = 510. With FullEffectiveHours on, extra is replaced by
		// midnight and adds 0.
		foreach (var row in _logic.WorkResumeRepository.GetWorkResumeAggregate(new List<Guid>() { employeesWorkResumeInformation.Employee.IdEmployees }, start, end))
		{
			DateTime efectiveDate = row.WorkResume.EfectiveWorkHours;
			DateTime extraHoursDate = row.WorkResume.ExtraHours;
			if (_logic.Parameters.ParametersDto.FullEffectiveHours)
			{
				extraHoursDate = DateTime.Now.Date;
			}
			sum += efectiveDate.Hour * 60 + efectiveDate.Minute + (extraHoursDate.Hour * 60 + extraHoursDate.Minute);
		}
		// A positive diff is surplus and a negative diff is shortfall. With a 00:30 tolerance, a
		// diff of -20 is treated as 0.
		var diff = (int)(sum - sumTime.TotalMinutes);
		if (tolerance.TotalMinutes > 0)
		{
			if ((diff < 0 ? diff * -1 : diff) < tolerance.TotalMinutes)
			{
				diff = 0;
			}
		}
		if (diff < 0)
		{
			//Se o dia selecionado já passou de concluído
			if (end < DateTime.Now)
			{
				diff *= -1;
				var fullDayWorkHours = (int)(fullDayWorkHoursToSubtract * 60);
				var tempDate = end.Date;
				// Walks back from Sunday, giving each scheduled day up to one daily share. A
				// 600-minute shortfall with an 8 h share gives 480 to the latest scheduled day and
				// 120 to the one before it.
				while (diff > 0 && tempDate >= start)
				{
					if (schedules.ContainsKey(tempDate.Date) && schedules[tempDate.Date].EmployeeHasSchedule)
					{
						var currentSchedule = schedules[tempDate.Date];
						int minsToRetire;
						if (diff > fullDayWorkHours)
						{
							minsToRetire = fullDayWorkHours;
							diff -= fullDayWorkHours;
						}
						else
						{
							minsToRetire = diff;
							diff = 0;
						}
						var employeeId = new List<Guid> { employeesWorkResumeInformation.Employee.IdEmployees };
						// For the day being computed, the caller's absence list and workResume are
						// used, and other days are loaded from storage.
						var absenceList = tempDate.Date == date.Date ? listAbsencesOfDay : _logic.AbsenceRepository.GetAbsencesWithReasonListDto(employeeId, currentSchedule.StartOfDay, currentSchedule.EndOfDay, null, 0, 1, false);
						TimeSpan tsTemp = new();
						WorkResumeDto workResumeTemp = tempDate.Date == date.Date ? workResume : _logic.CrudService.GetByFilters<WorkResumeDto>(
							new[] { CrudFilter.In("IdEmployee", new List<Guid> { employeesWorkResumeInformation.Employee.IdEmployees }),
							CrudFilter.Between("Date", tempDate, tempDate.GetEndDay()) })
							.OrderBy(x => x.IdEmployee)
							.ThenBy(x => x.Date)
							.FirstOrDefault();
						var minutesToRemaining = TimeSpan.Zero;

						if (workResumeTemp != null)
						{
							// The fault absence is placed at the end of that day, covering the
							// last minsToRetire minutes before EndOfDay.
							minutesToRemaining = CheckIfCanAddAbsence(employeesWorkResumeInformation.Employee.IdEmployees, currentSchedule.EndOfDay.AddMinutes(-minsToRetire), currentSchedule.EndOfDay, AppIdentifiers.idReasonsFault, false, false, currentSchedule, absenceList, ref tsTemp, workResumeTemp);
						}

						// Only other days get their stored resume refreshed. The current day's
						// changes remain in the caller's workResume.
						if (minutesToRemaining.TotalMinutes > 0 &&
							tempDate.Date != date.Date && workResumeTemp != null)
						{
							UpdateAbsencesInfo(workResumeTemp, tempDate, absenceList);
						}
					}
					tempDate = tempDate.AddDays(-1);
				}
			}
		}
		else if (diff > 0)
		{
			// The whole surplus goes to the latest scheduled day at or before Sunday.
			var tempDate = end.Date;
			while (diff > 0 && tempDate >= start)
			{
				if (schedules.ContainsKey(tempDate.Date) && schedules[tempDate.Date].EmployeeHasSchedule)
				{
					AddExtraHoursWeekSchedule(employeesWorkResumeInformation, tempDate, TimeSpan.FromMinutes(diff));
					break;
				}
				tempDate = tempDate.AddDays(-1);
			}
		}
	}

	/// <summary>
	/// Never a fault without a schedule. On an exempt schedule any movement clears the fault.
	/// Otherwise at least one movement's raw Date must lie between StartOfDay and EndOfDay.
	/// </summary>
	public void VerifyFault(ScheduleDto schedule, List<MovementDto> todayTimeMovementsList, WorkResumeDto workResume)
	{
		if (!schedule.EmployeeHasSchedule)
		{
			workResume.Fault = false;
			return;
		}
		if (schedule.Isento)
		{
			if (todayTimeMovementsList != null && todayTimeMovementsList.Count > 0)
			{
				workResume.Fault = false;
			}
			else
			{
				workResume.Fault = true;
			}
		}
		else
		{
			if (todayTimeMovementsList == null || todayTimeMovementsList.Count == 0)
			{
				workResume.Fault = true;
			}
			else
			{
				var todayMovementsWithinSchedule = todayTimeMovementsList.Where(row => row.Date >= schedule.StartOfDay && row.Date <= schedule.EndOfDay);
				workResume.Fault = !todayMovementsWithinSchedule.Any();
			}
		}
	}

	/// <summary>
	/// An entry at or before StopEntryHourDate stops the method without setting late time. Only an
	/// entry that is the first element of the list can produce late time. It is measured from
	/// EntryHourDate when ToleranceCountToLateEntry is set, otherwise from StopEntryHourDate. The
	/// loop keeps going afterwards.
	/// </summary>
	public void VerifyLate(List<AbsenceWithReasonDto> listAbsencesOfDay, List<MovementDto> todayTimeMovementsList, ScheduleDto schedule, WorkResumeDto workResume)
	{
		if (!schedule.EmployeeHasSchedule || schedule.Isento || todayTimeMovementsList == null || todayTimeMovementsList.Count == 0)
		{
			return;
		}

		foreach (var mov in todayTimeMovementsList)
		{
			try
			{
				if (mov.MovimentType.IsEntryMovement(false))
				{
					if (mov.Date <= schedule.StopEntryHourDate)
					{
						//ok, just exit
						return;
					}
					else if (mov.Date > schedule.StopEntryHourDate && todayTimeMovementsList.IndexOf(mov) == 0)
					{
						workResume.LateTimeTimeSpan = GetLateTime(mov.Date,
							_logic.Parameters.ParametersDto.ToleranceCountToLateEntry ? schedule.EntryHourDate : schedule.StopEntryHourDate,
							listAbsencesOfDay, schedule.BreaksList?.FirstOrDefault());
					}
				}
			}
			catch (Exception e)
			{
				AppLog.Log.Error("", e);
			}
		}
	}

	/// <summary>
	/// With no absences, or when the current absence has the late reason, late time is the gap from
	/// dateToCompare to the movement. If breakDto is present and BreakCountToLateTime is off, break
	/// time is taken out. With 09:00, a 12:00–13:00 break and a movement at 14:00, that is 5 h - 1
	/// h = 4 h. At 12:30 it is 3 h.
	/// </summary>
	public TimeSpan GetLateTime(DateTime movementDate, DateTime dateToCompare, List<AbsenceWithReasonDto> listAbsencesOfDay, BreakDto breakDto)
	{
		var allAbsencesAreLate = false;
		if (listAbsencesOfDay == null || listAbsencesOfDay.Count == 0)
		{
			allAbsencesAreLate = true;
		}
		AbsenceWithReasonDto absence = null;
		if (!allAbsencesAreLate)
		{
			absence = GetCurrentAbsence(listAbsencesOfDay, movementDate);
			if (absence != null && absence.Reason.IdReasons == AppIdentifiers.idReasonsLate)
			{
				allAbsencesAreLate = true;
			}
		}
		if (allAbsencesAreLate)
		{
			if (_logic.Parameters.ParametersDto.BreakCountToLateTime || breakDto == null)
			{
				return movementDate - dateToCompare;
			}
			else
			{
				if (movementDate > breakDto.EntryHourDate && movementDate < breakDto.ExitHourDate)
				{
					return movementDate - dateToCompare - (movementDate - breakDto.EntryHourDate);
				}
				else if (movementDate > breakDto.EntryHourDate && movementDate > breakDto.ExitHourDate)
				{
					return movementDate - dateToCompare - (breakDto.ExitHourDate - breakDto.EntryHourDate);
				}
				else
				{
					return movementDate - dateToCompare;
				}
			}
		}
		else
		{
			// Otherwise only the time outside the absence counts. With 09:00, an absence from
			// 09:30 to 10:30 and a movement at 11:00 with no break, the late time is 30 + 30 = 60
			// minutes.
			var lateTime = TimeSpan.Zero;
			var tempLateTime = TimeSpan.Zero;
			if (absence == null)
			{
				absence = GetCurrentAbsence(listAbsencesOfDay, movementDate);
			}
			if (absence == null)
			{
				return movementDate - dateToCompare;
			}
			if (absence.Absence.StartDate > dateToCompare)
			{
				tempLateTime = absence.Absence.StartDate.Subtract(dateToCompare);
			}
			if (movementDate >= absence.Absence.StartDate && movementDate <= absence.Absence.EndDate)
			{
				lateTime = lateTime.Add(tempLateTime);
			}
			if (movementDate > absence.Absence.EndDate)
			{
				if (breakDto == null)
				{
					var tempLateTimeAfterAbsence = movementDate.Subtract(absence.Absence.EndDate);
					if (tempLateTime >= TimeSpan.Zero)
					{
						lateTime = lateTime.Add(tempLateTime);
					}
					if (tempLateTimeAfterAbsence >= TimeSpan.Zero)
					{
						lateTime = lateTime.Add(tempLateTimeAfterAbsence);
					}
				}
				else
				{
					var tempLateTimeAfterAbsence = GetLateAfterAbsence(breakDto, movementDate, absence.Absence.EndDate);
					if (tempLateTime >= TimeSpan.Zero)
					{
						lateTime = lateTime.Add(tempLateTime);
					}
					if (tempLateTimeAfterAbsence >= TimeSpan.Zero)
					{
						lateTime = lateTime.Add(tempLateTimeAfterAbsence);
					}
				}
			}
			return lateTime;
		}
	}

	/// <summary>
	/// Returns the first absence in list order that has started by mov. Its end is not checked, so
	/// the result depends on how the list is ordered.
	/// </summary>
	public AbsenceWithReasonDto GetCurrentAbsence(List<AbsenceWithReasonDto> listAbsencesOfDay, DateTime mov)
	{
		foreach (AbsenceWithReasonDto absence in listAbsencesOfDay)
		{
			if (mov >= absence.Absence.StartDate)
			{
				return absence;
			}
		}
		return null;
	}

	/// <summary>
	/// Measures lateness from the end of an absence up to the movement, leaving out break time.
	/// With an absence ending at 10:00 and a 12:00–13:00 break, a movement at 11:00 gives 60 min,
	/// at 12:30 gives 120, and at 13:20 gives 20 + 120 = 140.
	/// </summary>
	public TimeSpan GetLateAfterAbsence(BreakDto brk, DateTime movDate, DateTime absenceStop)
	{
		if (movDate <= brk.EntryHourDate && movDate >= absenceStop)
		{
			//a pessoa bateu o ponto em um performed antes do intervalo.
			return movDate.Subtract(absenceStop);
		}
		else if (movDate >= brk.EntryHourDate && movDate <= brk.ExitHourDate && brk.EntryHourDate >= absenceStop)
		{
			return brk.EntryHourDate.Subtract(absenceStop);
		}
		else if (movDate >= brk.ExitHourDate)
		{
			var lateTime = TimeSpan.Zero;
			lateTime = lateTime.Add(movDate.Subtract(brk.ExitHourDate));
			if (brk.EntryHourDate >= absenceStop)
			{
				lateTime = lateTime.Add(brk.EntryHourDate.Subtract(absenceStop));
			}
			return lateTime;
		}
		return TimeSpan.Zero;
	}

	/// <summary>
	/// Both totals are reset first, so repeated calls do not accumulate. Exempt schedules use
	/// TsIsentoBreakTime for both totals. Otherwise all break durations are summed, and only breaks
	/// with CountToRemoveLunchHour enter the removal total. A counted 60-minute break and an
	/// uncounted 15-minute break give 75 expected and 60 to remove.
	/// </summary>
	public void GetExpectedBreakTimeFromSchedule(ScheduleDto schedule, WorkResumeDto workResume)
	{
		workResume.ExpectedBreakHoursTimeSpan = TimeSpan.Zero;
		workResume.BreakHoursToRemoveTimeSpan = TimeSpan.Zero;
		if (schedule.Isento)
		{
			workResume.ExpectedBreakHoursTimeSpan = schedule.TsIsentoBreakTime;
			workResume.BreakHoursToRemoveTimeSpan = schedule.TsIsentoBreakTime;
		}
		else if (schedule.BreaksList != null && schedule.BreaksList.Count > 0)
		{
			foreach (var b in schedule.BreaksList)
			{
				workResume.ExpectedBreakHoursTimeSpan += b.TsDuration;
				if (b.CountToRemoveLunchHour)
				{
					workResume.BreakHoursToRemoveTimeSpan += b.TsDuration;
				}
			}
		}
	}

	public void RemoveFaultToAbsences(EmployeesWorkResumeInformation employeesWorkResumeInformation, DateTime startDate, DateTime endDate, DateTime date, bool isento)
	{
		// Selects uncommented system-fault absences that lie inside the range or contain its start
		// or end. With isento set, absences lying within the day of date are also selected.
		// Absences with comments are always kept.
		var absencesToDelete = _logic.AbsenceRepository.GetAbsencesWithReasonListDto(new List<Guid>() { employeesWorkResumeInformation.Employee.IdEmployees }, startDate, endDate, null, 0, 0, false).Where(x =>
		{
			if (x.Reason.IdReasons.IsSystemFault(true) && string.IsNullOrEmpty(x.Absence.Comments))
			{
				if ((x.Absence.StartDate >= startDate && x.Absence.EndDate <= endDate) ||
					(startDate >= x.Absence.StartDate && startDate <= x.Absence.EndDate) ||
					(endDate >= x.Absence.StartDate && endDate <= x.Absence.EndDate) ||
					(isento && x.Absence.StartDate >= date.Date && x.Absence.EndDate <= date.GetEndDay()))
				{
					return true;
				}
			}
			return false;
		}).ToList();

		if (absencesToDelete.Count == 0)
		{
			return;
		}

		// Each selected absence is deleted separately by id.
		foreach (var absenceToDelete in absencesToDelete)
		{
			_logic.CrudService.Delete<AbsenceDto>(absenceToDelete.Absence.IdAbsences);
		}
	}

	/// <summary>
	/// When DoNotRegenerateSystemAbsencesAfterManualDeletion is set, this marks and saves the first
	/// resume of the employee on that day. Nothing is written if there is no such resume.
	/// </summary>
	public void SetWorkResumeSystemAbsencesDeleted(Guid idEmployee, DateTime date)
	{
		if (!_logic.Parameters.ParametersDto.DoNotRegenerateSystemAbsencesAfterManualDeletion)
		{
			return;
		}
		var workResume = _logic.CrudService.GetByFilters<WorkResumeDto>(
			new[] { CrudFilter.In("IdEmployee", new List<Guid>() { idEmployee }),
			CrudFilter.Between("Date", date.Date, date.Date.GetEndDay()) }, new[] { CrudOrderBy.Ascending("Date") }
		).FirstOrDefault();
		if (workResume == null)
		{
			return;
		}
		workResume.SystemAbsencesDeleted = true;
		_logic.CrudService.Update(workResume);
	}
}
