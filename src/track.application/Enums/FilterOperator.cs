namespace track.application.Enums
{
	/// <summary>
	/// Operadores possíveis para injeção dinâmica no WHERE.
	/// </summary>
	public enum FilterOperator
	{
		/// <summary>
		/// Values are implicit, Equal = 0 through IsNotNull = 9, so reordering members renumbers
		/// them.
		/// </summary>
		Equal,
		Like,
		In,
		Between,
		GreaterThan,
		GreaterThanOrEqual,
		LessThan,
		LessThanOrEqual,
		IsNull,
		IsNotNull
	}
}
