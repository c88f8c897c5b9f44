/*
 * Declares two queries over identical inputs, an employee id list and a date range. One returns
 * ScheduleChangeRequestDto rows and the other ScheduleChangeViewModel rows.
 */
using System;
using System.Collections.Generic;
using track.domain.Entities;
using track.application.ViewModels;

namespace track.application.Interfaces
{
    public interface IScheduleChangeRepository
    {
        List<ScheduleChangeRequestDto> GetScheduleChangeRequestListDto(List<Guid> idEmployeesList, DateTime startDate, DateTime endDate);
        List<ScheduleChangeViewModel> GetScheduleChangeViewModel(List<Guid> idEmployeesList, DateTime startDate, DateTime endDate);
    }
}
