using System;
using System.Collections.Generic;
using track.application.Models;

namespace track.application.Interfaces
{
	/// <summary>
	/// Interface genérica para operações de CRUD via Dapper.Contrib e Razor (Class Fragment).
	/// </summary>
	public interface ICrudService
	{
		/// <summary>
		/// Obter todos
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <returns></returns>
		IEnumerable<T> GetAll<T>() where T : class;
		/// <summary>
		/// Obter por Id
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="id"></param>
		/// <returns></returns>
		T Get<T>(object id) where T : class;
		/// <summary>
		/// Add, Update and the Delete methods report their outcome as a bool.
		/// </summary>
		bool Add<T>(T entity) where T : class;
		bool Update<T>(T entity) where T : class;
		/// <summary>
		/// Delete takes a Guid, while Get takes any object as the id.
		/// </summary>
		bool Delete<T>(Guid id) where T : class;
		bool DeleteByColumn<T>(object value, string columnName) where T : class;
		bool DeleteByColumns<T>(Dictionary<string, object> conditions) where T : class;
		/// <summary>
		/// The by-column and by-filter reads return List, while GetAll returns IEnumerable.
		/// </summary>
		List<T> GetByColumn<T>(object value, string columnName) where T : class;
		List<T> GetByColumns<T>(Dictionary<string, object> conditions) where T : class;
		/// <summary>
		/// Obter por Filter
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="filter"></param>
		/// <returns></returns>
		List<T> GetByFilter<T>(CrudFilter filter) where T : class;
		/// <summary>
		/// Obter por Filter list
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="filters"></param>
		/// <returns></returns>
		List<T> GetByFilters<T>(IEnumerable<CrudFilter> filters) where T : class;

		/// <summary>
		/// Obter todos ordenados
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="orderBy"></param>
		/// <returns></returns>
		IEnumerable<T> GetAll<T>(params CrudOrderBy[] orderBy) where T : class;
		/// <summary>
		/// These overloads take the sort orders as trailing params, so they can be omitted.
		/// </summary>
		List<T> GetByColumn<T>(object value, string columnName, params CrudOrderBy[] orderBy) where T : class;
		List<T> GetByColumns<T>(Dictionary<string, object> conditions, params CrudOrderBy[] orderBy) where T : class;
		List<T> GetByFilter<T>(CrudFilter filter, params CrudOrderBy[] orderBy) where T : class;
		List<T> GetByFilters<T>(IEnumerable<CrudFilter> filters, params CrudOrderBy[] orderBy) where T : class;
		/// <summary>
		/// A CrudFilter[] passed on its own binds here, because the array matches exactly. Add
		/// orderBy arguments to reach the IEnumerable overload.
		/// </summary>
		List<T> GetByFilters<T>(params CrudFilter[] filters) where T : class;
	}
}
