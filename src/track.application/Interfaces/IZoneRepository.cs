/*
 * Declares zone lookups: zones for one employee, employee-zone rows for a list of employees, and
 * access-zone device rows for one access zone id.
 */
using System;
using System.Collections.Generic;
using track.domain.Entities;

namespace track.application.Interfaces
{
    public interface IZoneRepository
    {
        #region Zone
        List<ZoneDto> GetZoneListDtoByEmployee(Guid idEmployees);
        #endregion
        #region EmployeeZone
        List<EmployeeZoneDto> GetEmployeeZoneListDto(List<Guid> idEmployeesList);

        #endregion

        List<AccessZoneDeviceDto> GetAccessZoneDeviceListDtoByAccessZone(Guid idAccessZone);
    }
}
