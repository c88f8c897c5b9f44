namespace track.application.Interfaces
{
	/// <summary>
	/// Canteen Repository Interface (named by ILogicContext; no code calls a member yet)
	/// </summary>
	public interface ICanteenRepository
	{
	}
}
