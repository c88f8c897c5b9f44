namespace track.application.Interfaces
{
	/// <summary>
	/// Sport Repository Interface (named by ILogicContext; no code calls a member yet)
	/// </summary>
	public interface ISportRepository
	{
	}
}
