/*
 * Reads movement rows through the CRUD service and narrows them in memory. Find turns the optional
 * employee list and date bounds into CRUD filters. Each list query then applies kind, approval,
 * work code or coordinate tests through Approval and Codes before sorting by date.
 * GetAggregateList adds one batched Load per related table for the movements that remain and joins
 * them by id. The class keeps no state beyond the logic context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using track.application.Dtos.Aggregates;
using track.application.Interfaces;
using track.application.Models;
using track.domain.Entities;

namespace track.infrastructure.Repositories
{
    /// <summary>
    /// Movements (table Moviments) read over the CRUD service.
    /// approvedFilter everywhere: 0 any, 1 approved, 2 waiting for approval.
    /// </summary>
    public class MovementRepository : IMovementRepository
    {
        private readonly ILogicContext _logic;

        public MovementRepository(ILogicContext logic)
        {
            _logic = logic;
        }

        /// <summary>
        /// Movements of the employees (null: all) between the dates, by date.
        /// </summary>
        public List<MovementDto> GetList(List<Guid> employeeIds = null, DateTime? startDate = null, DateTime? endDate = null, bool onlyTimeMovements = true, bool onlyAccessMovements = false, int approvedFilter = 1, bool onlyDrive = false)
        {
            // An empty list means no employees and returns at once; only null widens the query to
            // every employee.
            if (employeeIds != null && employeeIds.Count == 0) return new List<MovementDto>();

            // With the defaults only approved time movements pass, so GetList() returns every
            // employee's approved time movements over all dates; access-only movements need
            // onlyTimeMovements set to false.
            return Find(employeeIds, startDate, endDate)
                .Where(m => (!onlyTimeMovements || m.IsTimeMoviment) && (!onlyAccessMovements || m.IsAccessMoviment)
                    && (!onlyDrive || m.DriveMovement) && Approval(m.Approved, approvedFilter))
                .OrderBy(m => m.Date)
                .ToList();
        }

        /// <summary>
        /// Approved movements with one of the work codes (trimmed, any case) between the dates, by date.
        /// </summary>
        public List<MovementDto> GetListByWorkCodes(List<string> workCodes, DateTime startDate, DateTime endDate)
        {
            // Blank or null codes are dropped and the rest trimmed, so [" ab ", "", null] becomes
            // {"ab"}; with nothing usable the method returns empty instead of every movement.
            var codes = Codes(workCodes);
            if (codes.Count == 0) return new List<MovementDto>();

            // Row codes are trimmed and compared ignoring case, so a stored " AB" matches "ab".
            return Find(null, startDate, endDate)
                .Where(m => m.Approved && m.WorkCode != null && codes.Contains(m.WorkCode.Trim()))
                .OrderBy(m => m.Date)
                .ToList();
        }

        /// <summary>
        /// Movements of any kind still waiting for approval between the dates.
        /// </summary>
        public List<MovementDto> GetListNotApproved(List<Guid> employeeIds, DateTime startDate, DateTime endDate)
        {
            // Both kind flags are false so time and access movements pass alike, and 2 keeps only
            // rows whose Approved is false.
            return GetList(employeeIds, startDate, endDate, false, false, 2);
        }

        /// <summary>
        /// The employee's movement at exactly that date (the last one if several).
        /// </summary>
        public MovementDto GetByEmployeeAndDate(Guid employeeId, DateTime date, bool onlyApproved = false)
        {
            // Date must match exactly, time included; with several matches the last in the CRUD
            // service's order wins, and null comes back when none match.
            return _logic.CrudService.GetByFilters<MovementDto>(CrudFilter.Equal("IdEmployee", employeeId), CrudFilter.Equal("Date", date))
                .Where(m => !onlyApproved || m.Approved)
                .LastOrDefault();
        }

        /// <summary>
        /// Movements that pass the filter with their employee, device, department, type, user and zone.
        /// Movements whose employee is not found are left out.
        /// </summary>
        public List<MovementAggregateDto> GetAggregateList(MovementAggregateFilter filter)
        {
            // Unlike GetList, an empty employee list here means all employees, not none.
            var employeeIds = filter.EmployeeIds != null && filter.EmployeeIds.Count > 0 ? filter.EmployeeIds : null;
            var rows = Find(employeeIds, filter.StartDate, filter.EndDate)
                .Where(m => (!filter.OnlyTimeMovements || m.IsTimeMoviment) && (!filter.OnlyAccessMovements || m.IsAccessMoviment)
                    && Approval(m.Approved, filter.ApprovedFilter));

            // Device, work code, coordinate and creation filters apply only when set.
            if (filter.DeviceIds != null && filter.DeviceIds.Count > 0)
                rows = rows.Where(m => filter.DeviceIds.Contains(m.Device));
            if (filter.WorkCodes != null && filter.WorkCodes.Count > 0)
            {
                var codes = Codes(filter.WorkCodes);
                rows = rows.Where(m => m.WorkCode != null && codes.Contains(m.WorkCode.Trim()));
            }
            // Both coordinates must be present and not both zero: (0, 5) passes, (0, 0) does not.
            if (filter.OnlyWithCoordinates)
                rows = rows.Where(m => m.Latitude.HasValue && m.Longitude.HasValue && (m.Latitude != 0 || m.Longitude != 0));
            if (filter.CreatedAtStart.HasValue)
                rows = rows.Where(m => m.CreatedAt >= filter.CreatedAtStart.Value);

            // Any order other than "DESC" in any case, null included, sorts by date ascending.
            var movements = string.Equals(filter.Order, "DESC", StringComparison.OrdinalIgnoreCase)
                ? rows.OrderByDescending(m => m.Date).ToList()
                : rows.OrderBy(m => m.Date).ToList();

            // Related rows are loaded once per table for the filtered movements only; departments
            // are taken from the loaded employees, so a movement whose employee is missing adds no
            // department.
            var employees = Load<EmployeeDto>("IdEmployees", movements.Select(m => m.IdEmployee), e => e.IdEmployees);
            var departments = Load<DepartmentDto>("IdDepartment", employees.Values.Select(e => e.IdDepartment), d => d.IdDepartment);
            var devices = Load<DeviceDto>("IdDevices", movements.Select(m => m.Device), d => d.IdDevices);
            var types = Load<MovimentTypeDto>("IdMovimentsType", movements.Select(m => m.MovimentType), t => t.IdMovimentsType);
            var users = Load<UserDto>("IdUsers", movements.Select(m => m.IdUser), u => u.IdUsers);
            var zones = Load<ZoneDto>("IdZones", movements.Where(m => m.IdZones.HasValue).Select(m => m.IdZones.Value), z => z.IdZones);

            var result = new List<MovementAggregateDto>();
            foreach (var m in movements)
            {
                // A movement whose employee row is missing is skipped and does not count toward
                // Top.
                if (!employees.TryGetValue(m.IdEmployee, out var employee)) continue;

                // The other lookups are null when their row is not found.
                result.Add(new MovementAggregateDto
                {
                    Movement = m,
                    Employee = employee,
                    Department = departments.GetValueOrDefault(employee.IdDepartment),
                    Device = devices.GetValueOrDefault(m.Device),
                    MovimentType = types.GetValueOrDefault(m.MovimentType),
                    User = users.GetValueOrDefault(m.IdUser),
                    Zone = m.IdZones.HasValue ? zones.GetValueOrDefault(m.IdZones.Value) : null
                });
                // Top counts built rows over the sorted list, so with "DESC" and Top 10 the ten
                // newest joined movements come back; 0 or less means no limit.
                if (filter.Top > 0 && result.Count == filter.Top) break;
            }
            return result;
        }

        /// <summary>
        /// Throws NotSupportedException for any input.
        /// </summary>
        public int AddMovimentFromDeviceDtoWithIf(MovimentFromDeviceDto dto)
        {
            throw new NotSupportedException("AddMovimentFromDeviceDtoWithIf is not used by the program");
        }

        // Movement rows of the employees (null: all) with Date between the bounds given.
        private List<MovementDto> Find(List<Guid> employeeIds, DateTime? startDate, DateTime? endDate)
        {
            // Each bound is inclusive and only the given ones become filters.
            var filters = new List<CrudFilter>();
            if (employeeIds != null) filters.Add(CrudFilter.In("IdEmployee", employeeIds));
            if (startDate.HasValue) filters.Add(CrudFilter.GreaterThanOrEqual("Date", startDate.Value));
            if (endDate.HasValue) filters.Add(CrudFilter.LessThanOrEqual("Date", endDate.Value));

            // With no employee list and no dates the whole table is read through GetAll.
            return filters.Count > 0 ? _logic.CrudService.GetByFilters<MovementDto>(filters) : _logic.CrudService.GetAll<MovementDto>().ToList();
        }

        // Rows of T whose column is one of the ids, by key.
        private Dictionary<Guid, T> Load<T>(string column, IEnumerable<Guid> ids, Func<T, Guid> key) where T : class
        {
            // Distinct keeps each id once in the In filter; no ids means no query and an empty
            // dictionary.
            var list = ids.Distinct().ToList();
            if (list.Count == 0) return new Dictionary<Guid, T>();

            // Rows sharing a key keep the first, so duplicate keys cannot make ToDictionary throw.
            return _logic.CrudService.GetByFilter<T>(CrudFilter.In(column, list))
                .GroupBy(key)
                .ToDictionary(g => g.Key, g => g.First());
        }

        private static HashSet<string> Codes(IEnumerable<string> workCodes)
        {
            // A null list is treated as empty; the set ignores case, matching how row codes are
            // compared.
            return new HashSet<string>((workCodes ?? Enumerable.Empty<string>()).Where(c => !string.IsNullOrWhiteSpace(c)).Select(c => c.Trim()),
                StringComparer.OrdinalIgnoreCase);
        }

        private static bool Approval(bool approved, int approvedFilter)
        {
            // 1 keeps approved rows, 2 keeps unapproved ones, and any other value, such as 0 or 3,
            // keeps all.
            return approvedFilter == 1 ? approved : approvedFilter == 2 ? !approved : true;
        }
    }
}
