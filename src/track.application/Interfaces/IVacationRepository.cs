/*
 * Declares vacation reads and writes: a filtered list query, adding a vacation, linking an
 * employee to a vacation through a separate junction call, and two delete variants, the second
 * also taking a justification text.
 */
using System;
using System.Collections.Generic;

using track.domain.Entities;


namespace track.application.Interfaces
{
    public interface IVacationRepository
    {
        #region Vacations

        /// <summary>
        /// Both dates default to null and approvedFilter defaults to 1, as resolved by any caller
        /// that binds through this interface.
        /// </summary>
        List<VacationDto> GetVacationListDto(
            List<Guid> idEmployeesList,
            DateTime? startDate = default,
            DateTime? endDate = default,
            int approvedFilter = 1);

        /// <summary>
        /// numberDays is a double, so it can carry fractional day counts such as 0.5.
        /// </summary>
        string AddVacation(Guid idEmployees, DateTime startDate, DateTime endDate, double numberDays, string observations, bool approved, Guid typeVacation, bool approvedBySuperior);
        void AddEmployeeVacationsJunction(Guid idEmployees, Guid idVacations);
        bool DeleteVacation(Guid idEmployees, Guid idVacations);
        bool DeleteVacationWithJustification(Guid idEmployees, Guid idVacations, string justification);
        #endregion
    }
}
