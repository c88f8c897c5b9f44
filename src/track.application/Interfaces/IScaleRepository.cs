/*
 * Declares scale-service queries: services visible to one user, scale-service rows for a list of
 * employees, and a whole-number compensation count for one employee and service within a date
 * range.
 */
using System;
using System.Collections.Generic;
using track.domain.Entities;

namespace track.application.Interfaces
{
    public interface IScaleRepository
    {
        #region ScaleService
        List<ScaleServiceDto> GetScaleServiceListDtoByUser(Guid idUsers);
        #endregion

        #region EmployeeScaleService
        List<EmployeeScaleServiceDto> GetEmployeeScaleServiceListDto(List<Guid> idEmployeesList);
        #endregion

        /// <summary>
        /// The result is an int, so the count carries no fractional part.
        /// </summary>
        int GetNumberOfHoursCompensation(Guid idScalesServices, Guid idEmployees, DateTime startDate, DateTime endDate);
    }
}
