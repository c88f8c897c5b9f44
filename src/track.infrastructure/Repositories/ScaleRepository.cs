/*
 * Implements IScaleRepository only as refusals: each of its three queries throws
 * NotSupportedException naming itself, so a caller fails at once instead of getting an empty list.
 * The constructor only stores the ILogicContext it is given.
 */
using System;
using System.Collections.Generic;
using track.application.Interfaces;
using track.domain.Entities;

namespace track.infrastructure.Repositories
{
    /// <summary>
    /// Scale queries; no code calls them yet.
    /// </summary>
    public class ScaleRepository : IScaleRepository
    {
        private readonly ILogicContext _logic;

        public ScaleRepository(ILogicContext logic)
        {
            _logic = logic;
        }

        public List<ScaleServiceDto> GetScaleServiceListDtoByUser(Guid idUsers)
            => throw new NotSupportedException("GetScaleServiceListDtoByUser is not used by the program");

        public List<EmployeeScaleServiceDto> GetEmployeeScaleServiceListDto(List<Guid> idEmployeesList)
            => throw new NotSupportedException("GetEmployeeScaleServiceListDto is not used by the program");

        public int GetNumberOfHoursCompensation(Guid idScalesServices, Guid idEmployees, DateTime startDate, DateTime endDate)
            => throw new NotSupportedException("GetNumberOfHoursCompensation is not used by the program");
    }
}
