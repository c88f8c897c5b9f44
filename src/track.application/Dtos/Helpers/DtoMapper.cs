/*
 * Converts between three extra-hour DTO shapes by copying shared fields into a new object: the
 * general type, the per-employee form and the per-country form. Each single-item method has a list
 * counterpart that maps every element in order through it. The forms carry different extra fields,
 * so passing through another form can drop data: period fields survive only the employee path, and
 * the by-country id only the country path.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using track.domain.Entities;

namespace track.application.Dtos.Helpers
{
    public class DtoMapper
    {
        /// <summary>
        /// Copies the shared fields plus IsByPeriod, StartTime and EndTime; IdEmployees and IsNew
        /// are not copied.
        /// </summary>
        public static TypeExtraHourDto ToTypeExtraHourDto(EmployeeTypeExtraHourDto source)
        {
            return new TypeExtraHourDto
            {
                IdTypeExtraHours = source.IdTypeExtraHours,
                Code = source.Code,
                Description = source.Description,
                Factor = source.Factor,
                NumberHours = source.NumberHours,

                CreatedAt = source.CreatedAt,
                UpdatedAt = source.UpdatedAt,
                DeletedAt = source.DeletedAt,
                EndTime = source.EndTime,
                IsByPeriod = source.IsByPeriod,
                StartTime = source.StartTime,
              
            };
        }

        /// <summary>
        /// Select picks this overload by element type; a null list throws ArgumentNullException and
        /// an empty list yields an empty list.
        /// </summary>
        public static List<TypeExtraHourDto> ToTypeExtraHourDtoList(List<EmployeeTypeExtraHourDto> sourceList)
        {
            return sourceList.Select(ToTypeExtraHourDto).ToList();
        }

        /// <summary>
        /// Copies the shared fields and IdTypeExtraHoursByCountry; IdCountry and the period fields
        /// are not set by this method.
        /// </summary>
        public static TypeExtraHourDto ToTypeExtraHourDto(TypeExtraHourByCountryDto source)
        {
            return new TypeExtraHourDto
            {
                IdTypeExtraHours = source.IdTypeExtraHours,
                Code = source.Code,
                Description = source.Description,
                Factor = source.Factor,
                NumberHours = source.NumberHours,

                CreatedAt = source.CreatedAt,
                UpdatedAt = source.UpdatedAt,
                DeletedAt = source.DeletedAt,
                IdTypeExtraHoursByCountry = source.IdTypeExtraHoursByCountry
            };
        }

        public static List<TypeExtraHourDto> ToTypeExtraHourDtoList(List<TypeExtraHourByCountryDto> sourceList)
        {
            return sourceList.Select(ToTypeExtraHourDto).ToList();
        }


        /// <summary>
        /// Stamps every result with the given employee id and sets IsNew to true whatever the
        /// source holds; IdTypeExtraHoursByCountry is not carried over.
        /// </summary>
        public static EmployeeTypeExtraHourDto ToEmployeeTypeExtraHourDto(TypeExtraHourDto source, Guid idEmployees)
        {
            return new EmployeeTypeExtraHourDto
            {
                IdTypeExtraHours = source.IdTypeExtraHours,
                IdEmployees = idEmployees,
                Code = source.Code,
                Description = source.Description,
                Factor = source.Factor,
                NumberHours = source.NumberHours,

                IsByPeriod = source.IsByPeriod,
                StartTime = source.StartTime,
                EndTime = source.EndTime,

                CreatedAt = source.CreatedAt,
                UpdatedAt = source.UpdatedAt,
                DeletedAt = source.DeletedAt,
                IsNew = true


            };
        }

        /// <summary>
        /// All items share the one idEmployees value passed in.
        /// </summary>
        public static List<EmployeeTypeExtraHourDto> ToEmployeeTypeExtraHourDtoList(List<TypeExtraHourDto> sourceList, Guid idEmployees)
        {
            return sourceList.Select(item => ToEmployeeTypeExtraHourDto(item, idEmployees)).ToList();
        }

        /// <summary>
        /// Requires source.IdTypeExtraHoursByCountry to hold a value, since .Value is read and an
        /// empty nullable throws InvalidOperationException; the period fields are not copied.
        /// </summary>
        public static TypeExtraHourByCountryDto ToTypeExtraHourByCountryDto(TypeExtraHourDto source, Guid idCountry)
        {
            return new TypeExtraHourByCountryDto
            {
                IdTypeExtraHours = source.IdTypeExtraHours,
                Code = source.Code,
                Description = source.Description,
                Factor = source.Factor,
                NumberHours = source.NumberHours,
                CreatedAt = source.CreatedAt,
                UpdatedAt = source.UpdatedAt,
                DeletedAt = source.DeletedAt,
                IdTypeExtraHoursByCountry = source.IdTypeExtraHoursByCountry.Value,
                IdCountry = idCountry
            };
        }

        /// <summary>
        /// A single item without IdTypeExtraHoursByCountry stops the whole conversion with that
        /// exception, and no partial list is returned.
        /// </summary>
        public static List<TypeExtraHourByCountryDto> ToTypeExtraHourByCountryDtoList(List<TypeExtraHourDto> sourceList, Guid idCountry)
        {
            return sourceList.Select(item => ToTypeExtraHourByCountryDto(item, idCountry)).ToList();
        }
    }
}
