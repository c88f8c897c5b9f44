using track.application.Dtos.Aggregates;

namespace track.application.Interfaces
{
	/// <summary>
	/// Authentication Service Interface
	/// </summary>
    public interface IAuthenticationService
    {
		/// <summary>
		/// Authenticate
		/// </summary>
		/// <param name="username"></param>
		/// <param name="password"></param>
		/// <param name="appName"></param>
		/// <param name="callerApp"></param>
		/// <returns></returns>
        AuthResult Authenticate(string username, string password, string appName, string callerApp = null);
		/// <summary>
		/// Authenticate By UserName
		/// </summary>
		/// <param name="username"></param>
		/// <param name="appName"></param>
		/// <param name="callerApp"></param>
		/// <returns></returns>
        AuthResult AuthenticateByUsername(string username, string appName, string callerApp = null);
    }
}
