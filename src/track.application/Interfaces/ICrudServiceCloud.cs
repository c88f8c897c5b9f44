using System.Collections.Generic;

namespace track.application.Interfaces
{
	/// <summary>
	/// Interface genérica para operações de leitura por documentdb
	/// </summary>
	public interface ICrudServiceCloud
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
		T Get<T>(string id) where T : class;
	}
}
