/*
 * Returns an employee's zones through the CRUD service in two queries: first the EmployeeZone rows
 * with the employee's id, reduced to distinct zone ids, then the zones with those ids. The other
 * two interface methods throw NotSupportedException on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using track.application.Interfaces;
using track.application.Models;
using track.domain.Entities;

namespace track.infrastructure.Repositories
{
    /// <summary>
    /// Geographic zones.
    /// </summary>
    public class ZoneRepository : IZoneRepository
    {
        private readonly ILogicContext _logic;

        public ZoneRepository(ILogicContext logic)
        {
            _logic = logic;
        }

        /// <summary>
        /// The zones the employee is allowed in (EmployeeZone rows), by name.
        /// </summary>
        public List<ZoneDto> GetZoneListDtoByEmployee(Guid idEmployees)
        {
            var idZones = _logic.CrudService.GetByFilter<EmployeeZoneDto>(CrudFilter.Equal("IdEmployees", idEmployees))
                .Select(x => x.IdZones).Distinct().ToList();
            // An employee with no links gets an empty list at once, so no In filter is built over
            // an empty id list.
            if (idZones.Count == 0)
                return new List<ZoneDto>();

            // A linked id whose zone row is missing simply drops out of the result, and the sort
            // by Name runs in memory after the query.
            return _logic.CrudService.GetByFilter<ZoneDto>(CrudFilter.In("IdZones", idZones))
                .OrderBy(x => x.Name).ToList();
        }

        public List<EmployeeZoneDto> GetEmployeeZoneListDto(List<Guid> idEmployeesList)
            => throw new NotSupportedException("GetEmployeeZoneListDto is not used by the program");

        public List<AccessZoneDeviceDto> GetAccessZoneDeviceListDtoByAccessZone(Guid idAccessZone)
            => throw new NotSupportedException("GetAccessZoneDeviceListDtoByAccessZone is not used by the program");
    }
}
