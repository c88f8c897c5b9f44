namespace track.application.Interfaces
{
	/// <summary>
	/// Space Repository Interface (named by ILogicContext; no code calls a member yet)
	/// </summary>
	public interface ISpaceRepository
	{
	}
}
