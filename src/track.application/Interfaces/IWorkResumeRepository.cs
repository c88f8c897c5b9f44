/*
 * Declares work-resume queries: aggregate rows and treatment view models for an employee list and
 * date range, extra-hour rows for a list of work-resume ids, and an int compensatory-break total
 * for one employee.
 */
using System;
using System.Collections.Generic;
using track.application.Dtos.Aggregates;
using track.application.ViewModels;
using track.domain.Entities;

namespace track.application.Interfaces
{
    public interface IWorkResumeRepository
    {
        /// <summary>
        /// Every filter flag defaults to false except loadAditionalData, which defaults to true.
        /// Because C# applies these defaults at the call site, interface callers get them whatever
        /// defaults an implementation declares.
        /// </summary>
        List<WorkResumeAggregateDto> GetWorkResumeAggregate(List<Guid> idEmployeesList, DateTime startDate,
            DateTime endDate, bool onlyWithErrors = false, bool orderDesc = false, bool onlyExtraHoursApproved = false, bool onlyExtraHoursGreaterThan0 = false, bool errorsAndNotApproved = false, bool onlyValidated = false, bool loadAditionalData = true);
        List<EmployeeTreatmentViewModel> GetWorkResumeEmployeeTreatmentViewModel(List<Guid> idEmployeesList, DateTime startDate, DateTime endDate);

        //ExtraHours
        List<WorkResumeExtraHourDto> GetWorkResumeExtraHoursListDto(List<Guid> idWorkResumeList);
        int GetTotalCompensatoryBreakFromEmployeeAndDate(Guid idEmployee, DateTime startDate, DateTime endDate,int option, bool includeManual, bool onlyManual);
    }
}
