/*
 * Projects employees, aggregate employees, visitors and groups into one Id, Code and Name row
 * shape. Each mapper copies the source id, turns its number or code into the string Code, and
 * replaces a null name with an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using track.application.Dtos.Aggregates;
using track.domain.Entities;

namespace track.application.Dtos.Helpers;

public sealed class GridRowDto
{
    public Guid Id     { get; set; } = Guid.Empty;
    public string Code  { get; set; } = "";
    public string Name  { get; set; } = "";

    /// <summary>
    /// Number becomes Code through ToString, so 42 gives "42". ToList runs the projection at once,
    /// and a null source throws rather than returning an empty list.
    /// </summary>
    public static List<GridRowDto> MapEmployees (IEnumerable<EmployeeDto> source) =>
        source.Select(x => new GridRowDto { Id = x.IdEmployees, Code = x.Number.ToString(), Name = x.Name ?? "" }).ToList ();

    public static List<GridRowDto> MapEmployeesAggregate(IEnumerable<EmployeeAggregateDto> source) =>
    source.Select(x => new GridRowDto { Id = x.IdEmployees, Code = x.Number.ToString(), Name = x.Name ?? "" }).ToList();

    public static List<GridRowDto> MapVisitors(IEnumerable<VisitorDto> source) =>
        source.Select(x => new GridRowDto { Id = x.IdVisitors, Code = x.Number.ToString(), Name = x.Name ?? "" }).ToList();

    /// <summary>
    /// Groups already have a string Code, so it is copied as is, with a null falling back to ""
    /// instead of a number being formatted.
    /// </summary>
    public static List<GridRowDto> MapGroups(IEnumerable<GroupDto> source) =>
        source.Select(x => new GridRowDto { Id = x.IdGroups, Code = x.Code ?? "", Name = x.Name ?? "" }).ToList();
}
