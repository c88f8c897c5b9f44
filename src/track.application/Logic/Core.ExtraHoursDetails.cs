/*
 * Splits an employee's daily extra time into dated intervals and keeps the stored extra-hour rows
 * of a work resume in line with them. It also trims that extra time for the tolerance windows
 * around the scheduled entry and exit. SaveWorkResumeExtraHoursDetails reads
 * workResume.ExtraHoursTimeSpan as a minute budget and walks the day's movements in list order. It
 * places each interval where the budget is spent: early entries, late exits and over-long breaks
 * on scheduled days, or entry–exit pairs otherwise. Through _logic.CrudService it then reuses,
 * adds or deletes rows. The two private methods only change ExtraHoursTimeSpan in memory, so they
 * shape the rows only when they run before the save.
 */
using track.application.Helpers;
using track.domain;
using track.domain.Constants;
using track.domain.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace track.application.Logic
{
    public partial class Core
    {
        /// <summary>
        /// Rebuilds the extra-hour detail rows of one work resume and does nothing when haveInfo is
        /// false or workResume is null. Loaded rows whose start and end exactly equal a recomputed
        /// interval are kept. Intervals without such a row are added. Loaded rows that no interval
        /// matched are deleted at the end.
        /// </summary>
        public void SaveWorkResumeExtraHoursDetails(bool haveInfo, WorkResumeDto workResume, ScheduleDto schedule,
            List<MovementDto> todayTimeMovementsList)
        {
            // Both checks guard everything below, including the deletions, so a call without
            // information never removes rows.
            if (haveInfo && workResume != null)
            {
                // Rows already saved for this work resume. They are matched by exact ExtraStart
                // and ExtraEnd, so an interval that moves by one minute gets a new row and the old
                // row is deleted by the final loop.
                var workResumeExtraHoursList =
                    _logic.WorkResumeRepository.GetWorkResumeExtraHoursListDto(new List<Guid> { workResume.IdWorkResume });
                // Ids of loaded rows matched again in this run. Every loaded row whose id is not
                // here is deleted afterwards; rows added in this run never enter the set.
                var activeIds = new HashSet<Guid>();
                // Minute budget still to be placed. The cast drops the fraction toward zero, so 90
                // minutes 40 seconds gives 90. A full interval subtracts its length, and a partial
                // interval uses up the rest and ends the walk.
                var extraMinutesDoneToday = (int)workResume.ExtraHoursTimeSpan.TotalMinutes;

                // Only a positive budget produces intervals. Zero or negative extra time takes the
                // else branch at the end, which removes all rows of the work resume.
                if (extraMinutesDoneToday > 0)
                {
                    // A new work resume is approved unless the parameters require approval of
                    // extra hours, while an existing one passes on its own flag. Every row added
                    // in this call gets this flag.
                    var extraHoursApproved = workResume.IsNew
                        ? !_logic.Parameters.ParametersDto.ApprovalExtraHoursRequired
                        : workResume.ExtraHoursAproved;
                    
                    // On a scheduled working day, extra time is looked for before the scheduled
                    // entry, after the scheduled exit and in over-long breaks. Holidays and days
                    // without a schedule use the pairing branch further down.
                    if (schedule.EmployeeHasSchedule && !workResume.IsHoliday)
                    {
                        // With no movement list, no interval is placed and activeIds stays empty,
                        // so the final loop deletes every loaded row.
                        if (todayTimeMovementsList != null)
                        {
                            // Time of the last movement in the list, read even when that movement
                            // has IgnoreMove set. It anchors the leftover interval after the walk.
                            // The list is indexed at Count - 1, so this branch expects at least
                            // one movement.
                            var lastMovementDate = DomainLogicHelper.GetCorrectMovementDate(
                                    _logic.Parameters.ParametersDto.IgnoreSecondsOfMovements, todayTimeMovementsList[todayTimeMovementsList.Count - 1]);
                            
                            // Movements are paired with their neighbours by list position. Some
                            // branches advance i one extra step to pass over the movement they
                            // used as a partner.
                            for (var i = 0; i < todayTimeMovementsList.Count; i++)
                            {
                                var timeMovement = todayTimeMovementsList[i];
                                var movementDate =
                                    DomainLogicHelper.GetCorrectMovementDate(
                                        _logic.Parameters.ParametersDto.IgnoreSecondsOfMovements, timeMovement);

                                // An ignored movement is not examined in its own turn, but it can
                                // still be read as the next or previous partner of another
                                // movement.
                                if (timeMovement.IgnoreMove)
                                {
                                    continue;
                                }

                                // Lets the exit branch put all remaining budget right before the
                                // list's final movement.
                                var isLastMovOfList = i == todayTimeMovementsList.Count - 1;

                                // Entry branch, for extra time worked before the scheduled entry
                                // hour.
                                if (DomainLogicHelper.IsEntryMovement(timeMovement.MovimentType, false))
                                {
                                    // Because && binds tighter than ||, any entry before
                                    // StartEntryHourDate counts. An entry before EntryHourDate
                                    // counts only while ExtraHoursDiscountTolerancePeriod is off,
                                    // so with it on an entry inside the tolerance window gives no
                                    // early interval. A following movement must exist.
                                    if (i + 1 < todayTimeMovementsList.Count &&
                                        (movementDate < schedule.StartEntryHourDate ||
                                         movementDate < schedule.EntryHourDate &&
                                         !_logic.Parameters.ParametersDto.ExtraHoursDiscountTolerancePeriod))
                                    {
                                        // The following movement tells whether the stay reaches
                                        // the scheduled entry or ends before it.
                                        var nextTimeMovement = todayTimeMovementsList[i + 1];
                                        var nextMovementDate =
                                            DomainLogicHelper.GetCorrectMovementDate(
                                                _logic.Parameters.ParametersDto.IgnoreSecondsOfMovements, nextTimeMovement);
                                        
                                        // The stay runs past EntryHourDate, so the extra interval
                                        // runs from this entry up to the scheduled entry hour.
                                        // Example: entry 07:30, EntryHourDate 08:00 and next
                                        // movement 12:00 give a 30-minute span.
                                        if (nextMovementDate > schedule.EntryHourDate)
                                        {
                                            var fromMovToEntryHourTimeSpan = (int)(schedule.EntryHourDate - movementDate).TotalMinutes;

                                            // The budget covers the whole span. Example: a budget
                                            // of 45 with a 30-minute span writes 07:30–08:00 and
                                            // leaves 15 for later movements.
                                            if (extraMinutesDoneToday >= fromMovToEntryHourTimeSpan)
                                            {
                                                // ExtraHours holds the length as a DateTime: the
                                                // minimum date from AppConstants with the span's
                                                // minutes added to it.
                                                var extraHour = AppConstants.GetMinimunDate();
                                                extraHour = extraHour.AddMinutes(fromMovToEntryHourTimeSpan);

                                                // A loaded row with exactly this start and end is
                                                // reused instead of adding a second one.
                                                var wrdEntryWork = workResumeExtraHoursList.FirstOrDefault(x =>
                                                    x.ExtraStart == movementDate &&
                                                    x.ExtraEnd == schedule.EntryHourDate);

                                                if (wrdEntryWork == null)
                                                {
                                                    _logic.CrudService.Add(new WorkResumeExtraHourDto
                                                    {
                                                        IdWorkResume = workResume.IdWorkResume,
                                                        ExtraStart = movementDate,
                                                        ExtraEnd = schedule.EntryHourDate,
                                                        ExtraHours = extraHour,
                                                        ExtraHoursApproved = extraHoursApproved
                                                    });
                                                }
                                                else
                                                {
                                                    // Matched rows are kept as they are, with their
                                                    // stored ExtraHours and approval flag, because
                                                    // nothing updates them here.
                                                    activeIds.Add(wrdEntryWork.IdWorkResumeExtraHours);
                                                }

                                                extraMinutesDoneToday -= fromMovToEntryHourTimeSpan;
                                            }
                                            else
                                            {
                                                // The budget is shorter than the span, so the row
                                                // starts at the entry and lasts only the budget.
                                                // Example: entry 07:30 with 20 minutes left gives
                                                // 07:30–07:50. newMov and extraHourValue are the
                                                // same instant, so ExtraHours is those 20 minutes.
                                                var newMov = movementDate.AddMinutes(extraMinutesDoneToday);
                                                var extraHourValue = movementDate.AddMinutes(extraMinutesDoneToday);
                                                var extraHour = AppConstants.GetMinimunDate();
                                                extraHour = extraHour.Add(extraHourValue - movementDate);

                                                var wrdEntryWork = workResumeExtraHoursList.FirstOrDefault(x =>
                                                    x.ExtraStart == movementDate &&
                                                    x.ExtraEnd == newMov);

                                                if (wrdEntryWork == null)
                                                {
                                                    _logic.CrudService.Add(new WorkResumeExtraHourDto
                                                    {
                                                        IdWorkResume = workResume.IdWorkResume,
                                                        ExtraStart = movementDate,
                                                        ExtraEnd = newMov,
                                                        ExtraHours = extraHour,
                                                        ExtraHoursApproved = extraHoursApproved
                                                    });
                                                }
                                                else
                                                {
                                                    activeIds.Add(wrdEntryWork.IdWorkResumeExtraHours);
                                                }
                                                extraMinutesDoneToday = 0;

                                                // The budget is spent, so the walk ends and the
                                                // leftover step after it finds nothing to place.
                                                break;
                                            }
                                        }
                                        else if (DomainLogicHelper.IsExitMovement(nextTimeMovement.MovimentType, false))
                                        {
                                            // The next movement is an exit no later than
                                            // EntryHourDate, so the whole entry–exit stay lies
                                            // before the scheduled entry and its full length is
                                            // extra time.
                                            var fromMovToNextMovTimeSpan =
                                                (int)(nextMovementDate - movementDate).TotalMinutes;
                                            // Example: stay 06:00–07:00 with 90 minutes of budget
                                            // writes 06:00–07:00 and leaves 30.
                                            if (extraMinutesDoneToday >= fromMovToNextMovTimeSpan)
                                            {
                                                var extraHour = AppConstants.GetMinimunDate();
                                                extraHour = extraHour.AddMinutes(fromMovToNextMovTimeSpan);

                                                var wrdEntryWork = workResumeExtraHoursList.FirstOrDefault(x =>
                                                    x.ExtraStart == movementDate &&
                                                    x.ExtraEnd == nextMovementDate);

                                                if (wrdEntryWork == null)
                                                {
                                                    _logic.CrudService.Add(new WorkResumeExtraHourDto
                                                    {
                                                        IdWorkResume = workResume.IdWorkResume,
                                                        ExtraStart = movementDate,
                                                        ExtraEnd = nextMovementDate,
                                                        ExtraHours = extraHour,
                                                        ExtraHoursApproved = extraHoursApproved
                                                    });
                                                }
                                                else
                                                {
                                                    activeIds.Add(wrdEntryWork.IdWorkResumeExtraHours);
                                                }

                                                extraMinutesDoneToday -= fromMovToNextMovTimeSpan;
                                            }
                                            else
                                            {
                                                // Partial case of a stay before the entry hour: the
                                                // row starts at the entry and covers only the
                                                // remaining budget.
                                                var newMov = movementDate.AddMinutes(extraMinutesDoneToday);
                                                var extraHourValue = movementDate.AddMinutes(extraMinutesDoneToday);
                                                var extraHour = AppConstants.GetMinimunDate();
                                                extraHour = extraHour.Add(extraHourValue - movementDate);

                                                var wrdEntryWork = workResumeExtraHoursList.FirstOrDefault(x =>
                                                    x.ExtraStart == movementDate &&
                                                    x.ExtraEnd == newMov);

                                                if (wrdEntryWork == null)
                                                {
                                                    _logic.CrudService.Add(new WorkResumeExtraHourDto
                                                    {
                                                        IdWorkResume = workResume.IdWorkResume,
                                                        ExtraStart = movementDate,
                                                        ExtraEnd = newMov,
                                                        ExtraHours = extraHour,
                                                        ExtraHoursApproved = extraHoursApproved
                                                    });
                                                }
                                                else
                                                {
                                                    activeIds.Add(wrdEntryWork.IdWorkResumeExtraHours);
                                                }
                                                extraMinutesDoneToday = 0;
                                                break;
                                            }
                                        
                                            // The exit was used as this entry's partner. Together
                                            // with the loop's own increment this passes over it.
                                            i++;
                                        }
                                    }
                                }
                                else if (timeMovement.MovimentType == AppIdentifiers.idMovimentsTypeExitWork ||
                                         timeMovement.MovimentType == AppIdentifiers.idMovimentsTypeExitExtraHours)
                                {
                                    // Only ExitWork and ExitExtraHours movements take this branch;
                                    // break exits go to the next one. It mirrors the entry rule:
                                    // any exit after StopExitHourDate counts, and an exit after
                                    // ExitHourDate counts only while
                                    // ExtraHoursDiscountTolerancePeriod is off. A previous
                                    // movement must exist.
                                    if (i > 0 &&
                                        (movementDate > schedule.StopExitHourDate || movementDate > schedule.ExitHourDate &&
                                         !_logic.Parameters.ParametersDto.ExtraHoursDiscountTolerancePeriod))
                                    {
                                        // The previous movement tells whether the stay started
                                        // before the scheduled exit hour.
                                        var prevTimeMovement = todayTimeMovementsList[i - 1];
                                        var prevMovementDate =
                                            DomainLogicHelper.GetCorrectMovementDate(
                                                _logic.Parameters.ParametersDto.IgnoreSecondsOfMovements, prevTimeMovement);
                                        
                                        // The stay crosses ExitHourDate, so extra time is measured
                                        // from the exit hour. For the list's last movement it is
                                        // measured back from that movement by the whole remaining
                                        // budget.
                                        if (prevMovementDate < schedule.ExitHourDate)
                                        {
                                            // At the final movement, all remaining budget goes
                                            // into one row ending at this exit, whatever
                                            // ExitHourDate is.
                                            if (isLastMovOfList)
                                            {
                                                // Here the span always equals the remaining budget,
                                                // so the first branch applies and the budget drops
                                                // to 0. Example: an exit at 18:10 with 50 minutes
                                                // left gives 17:20–18:10.
                                                var dateStartExtra = movementDate.AddMinutes(-extraMinutesDoneToday);
                                                var fromMovToEntryHourTimeSpan = (int) (movementDate - dateStartExtra).TotalMinutes;

                                                if (extraMinutesDoneToday >= fromMovToEntryHourTimeSpan)
                                                {
                                                    var extraHour = AppConstants.GetMinimunDate();
                                                    extraHour = extraHour.AddMinutes(fromMovToEntryHourTimeSpan);

                                                    var wrdEntryWork = workResumeExtraHoursList.FirstOrDefault(x =>
                                                        x.ExtraStart == dateStartExtra &&
                                                        x.ExtraEnd == movementDate);

                                                    if (wrdEntryWork == null)
                                                    {
                                                        _logic.CrudService.Add(new WorkResumeExtraHourDto
                                                        {
                                                            IdWorkResume = workResume.IdWorkResume,
                                                            ExtraStart = dateStartExtra,
                                                            ExtraEnd = movementDate,
                                                            ExtraHours = extraHour,
                                                            ExtraHoursApproved = extraHoursApproved
                                                        });
                                                    }
                                                    else
                                                    {
                                                        activeIds.Add(wrdEntryWork.IdWorkResumeExtraHours);
                                                    }

                                                    extraMinutesDoneToday -= fromMovToEntryHourTimeSpan;
                                                }
                                                else
                                                {
                                                    var newMov = movementDate.AddMinutes(-extraMinutesDoneToday);
                                                    var extraHour = AppConstants.GetMinimunDate();
                                                    extraHour = extraHour.AddMinutes(extraMinutesDoneToday);

                                                    var wrdEntryWork = workResumeExtraHoursList.FirstOrDefault(x =>
                                                        x.ExtraStart == newMov &&
                                                        x.ExtraEnd == movementDate);

                                                    if (wrdEntryWork == null)
                                                    {
                                                        _logic.CrudService.Add(new WorkResumeExtraHourDto
                                                        {
                                                            IdWorkResume = workResume.IdWorkResume,
                                                            ExtraStart = newMov,
                                                            ExtraEnd = movementDate,
                                                            ExtraHours = extraHour,
                                                            ExtraHoursApproved = extraHoursApproved
                                                        });
                                                    }
                                                    else
                                                    {
                                                        activeIds.Add(wrdEntryWork.IdWorkResumeExtraHours);
                                                    }

                                                    extraMinutesDoneToday = 0;
                                                }

                                                // Nothing can follow the final movement, so the walk
                                                // stops.
                                                break;
                                            }

                                            // For an exit that is not the last movement, extra
                                            // time runs from ExitHourDate to this exit. Example:
                                            // 17:00 to 17:40 gives 40 minutes.
                                            var fromExitHourToMov = (int)(movementDate - schedule.ExitHourDate).TotalMinutes;

                                            // The full span fits the budget; what remains stays
                                            // for later movements.
                                            if (extraMinutesDoneToday >= fromExitHourToMov)
                                            {
                                                var extraHour = AppConstants.GetMinimunDate();
                                                extraHour = extraHour.AddMinutes(fromExitHourToMov);

                                                var wrdEntryWork = workResumeExtraHoursList.FirstOrDefault(x =>
                                                    x.ExtraStart == schedule.ExitHourDate &&
                                                    x.ExtraEnd == movementDate);

                                                if (wrdEntryWork == null)
                                                {
                                                    _logic.CrudService.Add(new WorkResumeExtraHourDto
                                                    {
                                                        IdWorkResume = workResume.IdWorkResume,
                                                        ExtraStart = schedule.ExitHourDate,
                                                        ExtraEnd = movementDate,
                                                        ExtraHours = extraHour,
                                                        ExtraHoursApproved = extraHoursApproved
                                                    });
                                                }
                                                else
                                                {
                                                    activeIds.Add(wrdEntryWork.IdWorkResumeExtraHours);
                                                }

                                                extraMinutesDoneToday -= fromExitHourToMov;
                                            }
                                            else
                                            {
                                                // The budget is short, so the row ends at the exit
                                                // and starts the budget's minutes before it.
                                                // Example: an exit at 17:40 with 25 minutes left
                                                // gives 17:15–17:40.
                                                var newMov = movementDate.AddMinutes(-extraMinutesDoneToday);
                                                var extraHour = AppConstants.GetMinimunDate();
                                                extraHour = extraHour.AddMinutes(extraMinutesDoneToday);

                                                var wrdEntryWork = workResumeExtraHoursList.FirstOrDefault(x =>
                                                    x.ExtraStart == newMov &&
                                                    x.ExtraEnd == movementDate);

                                                if (wrdEntryWork == null)
                                                {
                                                    _logic.CrudService.Add(new WorkResumeExtraHourDto
                                                    {
                                                        IdWorkResume = workResume.IdWorkResume,
                                                        ExtraStart = newMov,
                                                        ExtraEnd = movementDate,
                                                        ExtraHours = extraHour,
                                                        ExtraHoursApproved = extraHoursApproved
                                                    });
                                                }
                                                else
                                                {
                                                    activeIds.Add(wrdEntryWork.IdWorkResumeExtraHours);
                                                }

                                                extraMinutesDoneToday = 0;

                                                break;
                                            }
                                        }
                                        else if (DomainLogicHelper.IsEntryMovement(prevTimeMovement.MovimentType, false))
                                        {
                                            // The previous movement is an entry at or after
                                            // ExitHourDate, so the whole entry–exit stay lies
                                            // after the scheduled exit and its full length is
                                            // extra time.
                                            var fromMovToPrevMovTimeSpan =
                                                (int)(movementDate - prevMovementDate).TotalMinutes;

                                            if (extraMinutesDoneToday >= fromMovToPrevMovTimeSpan)
                                            {
                                                var extraHour = AppConstants.GetMinimunDate();
                                                extraHour = extraHour.AddMinutes(fromMovToPrevMovTimeSpan);

                                                var wrdEntryWork = workResumeExtraHoursList.FirstOrDefault(x =>
                                                    x.ExtraStart == prevMovementDate &&
                                                    x.ExtraEnd == movementDate);

                                                if (wrdEntryWork == null)
                                                {
                                                    _logic.CrudService.Add(new WorkResumeExtraHourDto
                                                    {
                                                        IdWorkResume = workResume.IdWorkResume,
                                                        ExtraStart = prevMovementDate,
                                                        ExtraEnd = movementDate,
                                                        ExtraHours = extraHour,
                                                        ExtraHoursApproved = extraHoursApproved
                                                    });
                                                }
                                                else
                                                {
                                                    activeIds.Add(wrdEntryWork.IdWorkResumeExtraHours);
                                                }

                                                extraMinutesDoneToday -= fromMovToPrevMovTimeSpan;
                                            }
                                            else
                                            {
                                                // Partial case of a stay after the exit hour: the
                                                // row ends at this exit and covers only the
                                                // remaining budget.
                                                var newMov = movementDate.AddMinutes(-extraMinutesDoneToday);
                                                var extraHour = AppConstants.GetMinimunDate();
                                                extraHour = extraHour.AddMinutes(extraMinutesDoneToday);

                                                var wrdEntryWork = workResumeExtraHoursList.FirstOrDefault(x =>
                                                    x.ExtraStart == newMov &&
                                                    x.ExtraEnd == movementDate);

                                                if (wrdEntryWork == null)
                                                {
                                                    _logic.CrudService.Add(new WorkResumeExtraHourDto
                                                    {
                                                        IdWorkResume = workResume.IdWorkResume,
                                                        ExtraStart = newMov,
                                                        ExtraEnd = movementDate,
                                                        ExtraHours = extraHour,
                                                        ExtraHoursApproved = extraHoursApproved
                                                    });
                                                }
                                                else
                                                {
                                                    activeIds.Add(wrdEntryWork.IdWorkResumeExtraHours);
                                                }

                                                extraMinutesDoneToday = 0;

                                                break;
                                            }
                                        
                                            // Together with the loop's own increment this moves
                                            // two places on, so the movement right after this exit
                                            // is not visited.
                                            i++;
                                        }
                                    }
                                }
                                else if (timeMovement.MovimentType == AppIdentifiers.idMovimentsTypeExitForBreak && !workResume.RemoveBreakHour && (i + 1) < todayTimeMovementsList.Count)
                                {
                                    // This runs for a break exit when RemoveBreakHour is off and a
                                    // return movement follows. GetCorrectBreak picks the schedule
                                    // break for this time. When it gives null, nothing is placed,
                                    // but the return movement is still passed over below.
                                    var breakSc = GetCorrectBreak(schedule, movementDate);
                                    
                                    if (breakSc != null)
                                    {
                                        var nextTimeMovement = todayTimeMovementsList[i + 1];
                                        var nextMovementDate = DomainLogicHelper.GetCorrectMovementDate(_logic.Parameters.ParametersDto.IgnoreSecondsOfMovements, nextTimeMovement);

                                        // Actual break length, from the break exit to the next
                                        // movement.
                                        var breakInterval = nextMovementDate - movementDate;
                                        // The allowed length is built from the hour, minute and
                                        // second of Duration; its date part plays no role.
                                        var breakIntervalSpec = new TimeSpan(breakSc.Duration.Hour, breakSc.Duration.Minute, breakSc.Duration.Second);

                                        // Only a break longer than allowed yields extra intervals;
                                        // an equal or shorter break yields none.
                                        if (breakInterval > breakIntervalSpec)
                                        {
                                            // The break exit came after the break's EntryHourDate,
                                            // so the time from that hour up to the exit counts as
                                            // extra. Example: break window 12:00–14:00 with
                                            // Duration 1:00, exit 12:30 and return 13:50 (80
                                            // minutes) gives 12:00–12:30 here.
                                            if (movementDate > breakSc.EntryHourDate)
                                            {
                                                var fromMovToEntryHourTimeSpan = (int)(movementDate - breakSc.EntryHourDate).TotalMinutes;
                                                
                                                if (extraMinutesDoneToday >= fromMovToEntryHourTimeSpan)
                                                {
                                                    var extraHour = AppConstants.GetMinimunDate();
                                                    extraHour = extraHour.AddMinutes(fromMovToEntryHourTimeSpan);

                                                    var wrdEntryWork = workResumeExtraHoursList.FirstOrDefault(x =>
                                                        x.ExtraStart == breakSc.EntryHourDate &&
                                                        x.ExtraEnd == movementDate);

                                                    if (wrdEntryWork == null)
                                                    {
                                                        _logic.CrudService.Add(new WorkResumeExtraHourDto
                                                        {
                                                            IdWorkResume = workResume.IdWorkResume,
                                                            ExtraStart = breakSc.EntryHourDate,
                                                            ExtraEnd = movementDate,
                                                            ExtraHours = extraHour,
                                                            ExtraHoursApproved = extraHoursApproved
                                                        });
                                                    }
                                                    else
                                                    {
                                                        activeIds.Add(wrdEntryWork.IdWorkResumeExtraHours);
                                                    }

                                                    extraMinutesDoneToday -= fromMovToEntryHourTimeSpan;
                                                }
                                                else
                                                {
                                                    // Partial case: the row ends at the break exit and
                                                    // starts the budget's minutes before it.
                                                    var newMov = movementDate.AddMinutes(-extraMinutesDoneToday);
                                                    var extraHour = AppConstants.GetMinimunDate();
                                                    extraHour = extraHour.AddMinutes(extraMinutesDoneToday);

                                                    var wrdEntryWork = workResumeExtraHoursList.FirstOrDefault(x =>
                                                        x.ExtraStart == newMov &&
                                                        x.ExtraEnd == movementDate);

                                                    if (wrdEntryWork == null)
                                                    {
                                                        _logic.CrudService.Add(new WorkResumeExtraHourDto
                                                        {
                                                            IdWorkResume = workResume.IdWorkResume,
                                                            ExtraStart = newMov,
                                                            ExtraEnd = movementDate,
                                                            ExtraHours = extraHour,
                                                            ExtraHoursApproved = extraHoursApproved
                                                        });
                                                    }
                                                    else
                                                    {
                                                        activeIds.Add(wrdEntryWork.IdWorkResumeExtraHours);
                                                    }

                                                    extraMinutesDoneToday = 0;
                                                    break;
                                                }
                                            }

                                            // The return came before the break's ExitHourDate, so
                                            // the time from the return up to that hour counts as
                                            // extra; in the example above that is 13:50–14:00, 10
                                            // minutes. This step runs whether or not the first one
                                            // applied.
                                            if (nextMovementDate < breakSc.ExitHourDate)
                                            {
                                                var fromMovToEntryHourTimeSpan = (int)(breakSc.ExitHourDate - nextMovementDate).TotalMinutes;

                                                if (extraMinutesDoneToday >= fromMovToEntryHourTimeSpan)
                                                {
                                                    var extraHour = AppConstants.GetMinimunDate();
                                                    extraHour = extraHour.AddMinutes(fromMovToEntryHourTimeSpan);

                                                    var wrdEntryWork = workResumeExtraHoursList.FirstOrDefault(x =>
                                                        x.ExtraStart == nextMovementDate &&
                                                        x.ExtraEnd == breakSc.ExitHourDate);

                                                    if (wrdEntryWork == null)
                                                    {
                                                        _logic.CrudService.Add(new WorkResumeExtraHourDto
                                                        {
                                                            IdWorkResume = workResume.IdWorkResume,
                                                            ExtraStart = nextMovementDate,
                                                            ExtraEnd = breakSc.ExitHourDate,
                                                            ExtraHours = extraHour,
                                                            ExtraHoursApproved = extraHoursApproved
                                                        });
                                                    }
                                                    else
                                                    {
                                                        activeIds.Add(wrdEntryWork.IdWorkResumeExtraHours);
                                                    }

                                                    extraMinutesDoneToday -= fromMovToEntryHourTimeSpan;
                                                }
                                                else
                                                {
                                                    // Partial case: the row starts at the return and
                                                    // covers only the remaining budget.
                                                    var newMov = nextMovementDate.AddMinutes(extraMinutesDoneToday);
                                                    var extraHour = AppConstants.GetMinimunDate();
                                                    extraHour = extraHour.AddMinutes(extraMinutesDoneToday);

                                                    var wrdEntryWork = workResumeExtraHoursList.FirstOrDefault(x =>
                                                        x.ExtraStart == nextMovementDate &&
                                                        x.ExtraEnd == newMov);

                                                    if (wrdEntryWork == null)
                                                    {
                                                        _logic.CrudService.Add(new WorkResumeExtraHourDto
                                                        {
                                                            IdWorkResume = workResume.IdWorkResume,
                                                            ExtraStart = nextMovementDate,
                                                            ExtraEnd = newMov,
                                                            ExtraHours = extraHour,
                                                            ExtraHoursApproved = extraHoursApproved
                                                        });
                                                    }
                                                    else
                                                    {
                                                        activeIds.Add(wrdEntryWork.IdWorkResumeExtraHours);
                                                    }

                                                    extraMinutesDoneToday = 0;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                            
                                    // The return movement was read as the break's partner, so it
                                    // is passed over even when no break was found or nothing was
                                    // placed.
                                    i++;
                                }
                            
                                // Stop as soon as the budget is spent.
                                if (extraMinutesDoneToday <= 0) break;
                            }

                            // Budget that no rule placed goes into one row ending at the last
                            // movement's time. Example: 15 minutes left with a last movement at
                            // 18:40 gives 18:25–18:40.
                            if (extraMinutesDoneToday > 0)
                            {
                                var newMov = lastMovementDate.AddMinutes(-extraMinutesDoneToday);
                                var extraHour = AppConstants.GetMinimunDate();
                                extraHour = extraHour.AddMinutes(extraMinutesDoneToday);

                                var wrdEntryWork = workResumeExtraHoursList.FirstOrDefault(x =>
                                    x.ExtraStart == newMov &&
                                    x.ExtraEnd == lastMovementDate);

                                if (wrdEntryWork == null)
                                {
                                    _logic.CrudService.Add(new WorkResumeExtraHourDto
                                    {
                                        IdWorkResume = workResume.IdWorkResume,
                                        ExtraStart = newMov,
                                        ExtraEnd = lastMovementDate,
                                        ExtraHours = extraHour,
                                        ExtraHoursApproved = extraHoursApproved
                                    });
                                }
                                else
                                {
                                    activeIds.Add(wrdEntryWork.IdWorkResumeExtraHours);
                                }
                            }
                        }
                    }
                    else
                    {
                        // On a holiday or a day without schedule every recorded stay counts. Extra
                        // time is laid over entry–exit pairs in list order until the budget is
                        // spent, and IgnoreMove is not checked here.
                        if (todayTimeMovementsList != null)
                        {
                            for (var i = 0; i < todayTimeMovementsList.Count; i++)
                            {
                                var timeMovement = todayTimeMovementsList[i];
                                var movementDate =
                                    DomainLogicHelper.GetCorrectMovementDate(
                                        _logic.Parameters.ParametersDto.IgnoreSecondsOfMovements, timeMovement);

                                // An entry followed by an exit forms a stay; any other movement is
                                // passed over by the loop.
                                if (DomainLogicHelper.IsEntryMovement(timeMovement.MovimentType, false) &&
                                    i + 1 < todayTimeMovementsList.Count)
                                {
                                    var nextTimeMovement = todayTimeMovementsList[i + 1];
                                    var nextMovementDate =
                                        DomainLogicHelper.GetCorrectMovementDate(
                                            _logic.Parameters.ParametersDto.IgnoreSecondsOfMovements, nextTimeMovement);

                                    if (DomainLogicHelper.IsExitMovement(nextTimeMovement.MovimentType, false))
                                    {
                                        var fromMovToNextMovTimeSpan =
                                            (int)(nextMovementDate - movementDate).TotalMinutes;
                                        // Example: a budget of 300 with stays 08:00–12:00 and
                                        // 13:00–17:00 writes 08:00–12:00 (240 minutes) and then
                                        // 13:00–14:00 (60 minutes).
                                        if (extraMinutesDoneToday >= fromMovToNextMovTimeSpan)
                                        {
                                            var extraHour = AppConstants.GetMinimunDate();
                                            extraHour = extraHour.AddMinutes(fromMovToNextMovTimeSpan);

                                            var wrdEntryWork = workResumeExtraHoursList.FirstOrDefault(x =>
                                                x.ExtraStart == movementDate &&
                                                x.ExtraEnd == nextMovementDate);

                                            if (wrdEntryWork == null)
                                            {
                                                _logic.CrudService.Add(new WorkResumeExtraHourDto
                                                {
                                                    IdWorkResume = workResume.IdWorkResume,
                                                    ExtraStart = movementDate,
                                                    ExtraEnd = nextMovementDate,
                                                    ExtraHours = extraHour,
                                                    ExtraHoursApproved = extraHoursApproved
                                                });
                                            }
                                            else
                                            {
                                                activeIds.Add(wrdEntryWork.IdWorkResumeExtraHours);
                                            }

                                            extraMinutesDoneToday -= fromMovToNextMovTimeSpan;
                                        }
                                        else
                                        {
                                            // The budget is shorter than the stay, so the row
                                            // starts at the entry and lasts only the remaining
                                            // minutes.
                                            var newMov = movementDate.AddMinutes(extraMinutesDoneToday);
                                            var extraHourValue = movementDate.AddMinutes(extraMinutesDoneToday);
                                            var extraHour = AppConstants.GetMinimunDate();
                                            extraHour = extraHour.Add(extraHourValue - movementDate);

                                            var wrdEntryWork = workResumeExtraHoursList.FirstOrDefault(x =>
                                                x.ExtraStart == movementDate &&
                                                x.ExtraEnd == newMov);

                                            if (wrdEntryWork == null)
                                            {
                                                _logic.CrudService.Add(new WorkResumeExtraHourDto
                                                {
                                                    IdWorkResume = workResume.IdWorkResume,
                                                    ExtraStart = movementDate,
                                                    ExtraEnd = newMov,
                                                    ExtraHours = extraHour,
                                                    ExtraHoursApproved = extraHoursApproved
                                                });
                                            }
                                            else
                                            {
                                                activeIds.Add(wrdEntryWork.IdWorkResumeExtraHours);
                                            }

                                            // The loop ends here without zeroing the budget;
                                            // nothing after it reads the budget.
                                            break;
                                        }

                                        // The exit was used as this entry's partner, so the loop
                                        // moves past it.
                                        i++;
                                    }
                                }

                                // Stop once full stays have used up the budget exactly.
                                if (extraMinutesDoneToday <= 0) break;
                            }
                        }
                    }
                    
                    // Deletes loaded rows that no interval matched, such as rows for intervals
                    // that shifted or disappeared since the last run.
                    foreach (var tmpWre in workResumeExtraHoursList)
                    {
                        if (!activeIds.Contains(tmpWre.IdWorkResumeExtraHours))
                        {
                            _logic.CrudService.Delete<WorkResumeExtraHourDto>(tmpWre.IdWorkResumeExtraHours);
                        }
                    }
                }
                else
                {
                    // With no extra time, every row of this work resume is deleted by its
                    // IdWorkResume column, but only when some were loaded.
                    if (workResumeExtraHoursList.Count > 0)
                    {
                        _logic.CrudService.DeleteByColumn<WorkResumeExtraHourDto>(workResume.IdWorkResume, "IdWorkResume");
                    }
                }
            }
        }
        
        /// <summary>
        /// Lowers workResume.ExtraHoursTimeSpan by the time movements spent inside the entry and
        /// exit tolerance windows of the schedule. It works only when
        /// ExtraHoursDiscountTolerancePeriod is on; it changes only the in-memory value and saves
        /// nothing.
        /// </summary>
        private void ApplyExtraHoursDiscountTolerance(WorkResumeDto workResume, bool halfHoliday, ScheduleDto schedule, List<MovementDto> todayTimeMovementsList)
        {
            // The method returns early when the option is off, the schedule is Isento or extra
            // time is exactly zero. It also returns on a full holiday (not halfHoliday) unless
            // HolidayAsNormalDayIfEmployeeHasSchedule is on and the employee has a schedule.
            if (!_logic.Parameters.ParametersDto.ExtraHoursDiscountTolerancePeriod || schedule.Isento ||
                workResume.ExtraHoursTimeSpan.TotalSeconds == 0 ||
                workResume.IsHoliday && !halfHoliday &&
                (!_logic.Parameters.ParametersDto.HolidayAsNormalDayIfEmployeeHasSchedule ||
                 !schedule.EmployeeHasSchedule)) return;

            // The windows come from the schedule, so without one the extra time is left as it is.
            if (schedule.EmployeeHasSchedule)
            {
                // Each movement inside a window subtracts, so two movements in the same window
                // both subtract. IgnoreMove is not checked here.
                foreach (var time in todayTimeMovementsList)
                {
                    var movementTime =
                        DomainLogicHelper.GetCorrectMovementDate(
                            _logic.Parameters.ParametersDto.IgnoreSecondsOfMovements, time);

                    // A movement inside the entry tolerance window (both bounds exclusive) removes
                    // the minutes up to EntryHourDate. Example: StartEntryHourDate 07:45,
                    // EntryHourDate 08:00 and a movement at 07:50 remove 10 minutes.
                    if (schedule.StartEntryHourDate < movementTime && movementTime < schedule.EntryHourDate)
                    {
                        workResume.ExtraHoursTimeSpan =
                            workResume.ExtraHoursTimeSpan.Subtract(schedule.EntryHourDate - movementTime);
                    }

                    // A movement inside the exit tolerance window removes the minutes after
                    // ExitHourDate. Example: ExitHourDate 17:00, StopExitHourDate 17:15 and a
                    // movement at 17:05 remove 5 minutes.
                    if (schedule.ExitHourDate < movementTime && movementTime < schedule.StopExitHourDate)
                    {
                        workResume.ExtraHoursTimeSpan =
                            workResume.ExtraHoursTimeSpan.Subtract(movementTime - schedule.ExitHourDate);
                    }
                }
            }
        }
        
        /// <summary>
        /// Lowers workResume.ExtraHoursTimeSpan by the full width of each tolerance window that a
        /// movement reached beyond. It works only when RemoveToleranceTimeFromExtraHours is on and
        /// changes only the in-memory value.
        /// </summary>
        private void RemoveToleranceTimeFromExtraHours(WorkResumeDto workResume, bool halfHoliday, ScheduleDto schedule, List<MovementDto> todayTimeMovementsList)
        {
            // Same early return as the discount method: the option is off, the schedule is Isento,
            // or it is a full holiday that is not treated as a normal scheduled day. Zero extra
            // time is checked further down.
            if (!_logic.Parameters.ParametersDto.RemoveToleranceTimeFromExtraHours || schedule.Isento ||
                workResume.IsHoliday && !halfHoliday &&
                (!_logic.Parameters.ParametersDto.HolidayAsNormalDayIfEmployeeHasSchedule ||
                 !schedule.EmployeeHasSchedule)) return;

            if (schedule.EmployeeHasSchedule)
            {
                // Only positive extra time is reduced; zero or negative values stay as they are.
                if (workResume.ExtraHoursTimeSpan.TotalSeconds > 0)
                {
                    // Each window's width is removed at most once, however many movements fall
                    // beyond it.
                    var entryToleranceRemoved = false;
                    var exitToleranceRemoved = false;
                    foreach (var time in todayTimeMovementsList)
                    {
                        var movementTime =
                            DomainLogicHelper.GetCorrectMovementDate(
                                _logic.Parameters.ParametersDto.IgnoreSecondsOfMovements, time);

                        // The first movement at or before StartEntryHourDate removes the whole
                        // entry window. Example: StartEntryHourDate 07:45 and EntryHourDate 08:00
                        // with a movement at 07:30 remove 15 minutes.
                        if (movementTime <= schedule.StartEntryHourDate && !entryToleranceRemoved)
                        {
                            entryToleranceRemoved = true;
                            workResume.ExtraHoursTimeSpan =
                                workResume.ExtraHoursTimeSpan.Subtract(schedule.EntryHourDate -
                                                                       schedule.StartEntryHourDate);
                        }

                        // The first movement at or after StopExitHourDate removes the whole exit
                        // window. Example: ExitHourDate 17:00 and StopExitHourDate 17:15 with a
                        // movement at 17:40 remove another 15 minutes, 30 in all with the entry
                        // example.
                        if (movementTime >= schedule.StopExitHourDate && !exitToleranceRemoved)
                        {
                            exitToleranceRemoved = true;
                            workResume.ExtraHoursTimeSpan =
                                workResume.ExtraHoursTimeSpan.Subtract(schedule.StopExitHourDate -
                                                                       schedule.ExitHourDate);
                        }
                    }
                }
            }
        }
    }
}
