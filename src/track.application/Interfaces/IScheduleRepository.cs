/*
 * Declares schedule lookups: schedules for a list of departments; the departments and breaks of
 * one schedule id; the employees on one schedule at a given date; and per-date profile schedule
 * rows.
 */
using System;
using track.domain.Entities;
using track.application.ViewModels;
using System.Collections.Generic;
using track.application.Dtos.Helpers;

namespace track.application.Interfaces
{
    public interface IScheduleRepository
    {
        #region Schedules
        List<ScheduleDto> GetScheduleListDtos(List<Guid> idDepartmentList);
        List<DepartmentDto> GetDepartmentListDtoBySchedule(Guid idSchedules);
        List<BreakDto> GetBreakListDtoBySchedule(Guid idSchedules);
        List<EmployeViewModel> GetEmployeesOnScheduleOnDate(DateTime date, Guid idSchedule);
        /// <summary>
        /// Takes only a date, with no employee or schedule filter.
        /// </summary>
        List<ProfileScheduleForDateDto> GetDateIdSchedules(DateTime date);
        #endregion
    }
}
