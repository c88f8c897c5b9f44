using System;

namespace track.application.Interfaces
{
	/// <summary>
	/// Interface para campos comuns de informações do Colaborador.
	/// Usada para aceder a propriedades de um DTO quando sabemos que ele contém informações de colaboradores.
	/// </summary>
	public interface IHasEmployeeDisplayInfo
	{
		Guid IdEmployee { get; set; }
		/// <summary>
		/// Number is an int and is separate from the Guid IdEmployee.
		/// </summary>
		int Number { get; set; }
		string Name { get; set; }
		string PhotoUrl { get; set; }
		string DepartmentName { get; set; }
	}
}
