/*
 * Logs in to a remote token endpoint by posting credentials as JSON and reading the access and
 * refresh tokens from the response's userDto object into an AiLoginResult. FromConfig builds the
 * endpoint URL from a base address, and the constructor stores it as is. LoginAsync does the HTTP
 * call and the parsing, and Login blocks on it for synchronous callers. Failures are not thrown: a
 * missing URL, a non-success status, an empty body, bad JSON, a missing userDto or any exception
 * during the call each come back as a result with Success false and an ErrorMessage.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace track.application.Logic
{
    /// <summary>
    /// Result of an AI login attempt.
    /// </summary>
    public class AiLoginResult
    {
        /// <summary>
        /// True only when the response held a userDto with a non-blank accessToken.
        /// </summary>
        public bool Success { get; set; }
        /// <summary>
        /// Set to the same value as AccessToken on the parsing path.
        /// </summary>
        public string Token { get; set; }
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        public string ErrorMessage { get; set; }
        /// <summary>
        /// Response body as received; it is set on every path after the body is read, and left null
        /// for the not-configured and exception results.
        /// </summary>
        public string RawJson { get; set; }
    }

    /// <summary>
    /// Handles the AI login against /api/TokenAuth/Login and parses the userDto section.
    /// </summary>
    public class AiLoginService
    {
        /// <summary>
        /// Full Login endpoint URL, or null when FromConfig got a blank base URL.
        /// </summary>
        private readonly string _apiUrl;

        public AiLoginService(string apiUrl)
        {
            _apiUrl = apiUrl;
        }

        /// <summary>
        /// Creates an instance from a base integration URL.
        /// The Login endpoint is built as {baseUrl}/api/TokenAuth/Login.
        /// </summary>
        /// <param name="baseUrl">Base URL of the AI server</param>
        public static AiLoginService FromConfig(string baseUrl)
        {
            // A blank base URL still yields an instance, so the missing configuration is reported
            // by LoginAsync's result rather than by an exception here.
            if (string.IsNullOrWhiteSpace(baseUrl))
            {
                return new AiLoginService(null);
            }

            // Trailing slashes are removed so the joined path has a single separator, e.g. a base
            // ending in "/" still gives ".../api/TokenAuth/Login".
            baseUrl = baseUrl.TrimEnd('/');
            string endpoint = baseUrl + "/api/TokenAuth/Login";
            return new AiLoginService(endpoint);
        }

        /// <summary>
        /// Blocks the calling thread until LoginAsync completes and returns its result unchanged.
        /// </summary>
        public AiLoginResult Login(string login, string password, string clientId, string appName = "time.track")
        {
            // Use synchronous wrapper over async implementation
            return LoginAsync(login, password, clientId, appName).GetAwaiter().GetResult();
        }

        public async Task<AiLoginResult> LoginAsync(string login, string password, string clientId, string appName = "time.track")
        {
            if (string.IsNullOrWhiteSpace(_apiUrl))
            {
                return new AiLoginResult
                {
                    Success = false,
                    ErrorMessage = "AI login API URL is not configured.",
                };
            }

            try
            {
                // ServicePointManager.SecurityProtocol is a process-wide setting, so assigning it
                // here on each call also applies to other HTTP connections the process opens
                // afterwards.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls
                                                       | SecurityProtocolType.Tls11
                                                       | SecurityProtocolType.Tls12;

                using (HttpClient httpClient = new HttpClient())
                {
                    // The anonymous type's property names become the JSON keys; clientId is sent
                    // as tenancyName, and appName takes its key from the parameter name.
                    string jsonPost = JsonConvert.SerializeObject(new
                    {
                        tenancyName = clientId,
                        usernameOrEmailAddress = login,
                        password = password,
                        appName,
                    });

                    using (StringContent requestContent = new StringContent(jsonPost, Encoding.UTF8, "application/json"))
                    {
                        // PostAsync does not throw for error status codes; those are handled by
                        // the status check below, so only transport failures reach the outer
                        // catch.
                        HttpResponseMessage httpResponse = await httpClient.PostAsync(_apiUrl, requestContent).ConfigureAwait(false);
                        string rawJson = await httpResponse.Content.ReadAsStringAsync().ConfigureAwait(false);

                        // A 2xx response with a blank body is also treated as a failure; the
                        // numeric status code goes into the message.
                        if (!httpResponse.IsSuccessStatusCode || string.IsNullOrWhiteSpace(rawJson))
                        {
                            return new AiLoginResult
                            {
                                Success = false,
                                ErrorMessage = $"AI login API call failed with status code {(int)httpResponse.StatusCode}.",
                                RawJson = rawJson,
                            };
                        }

                        try
                        {
                            // JObject.Parse throws a JsonReaderException, caught below as
                            // JsonException, when the body is not valid JSON or its root is not an
                            // object, e.g. a JSON array.
                            var root = JObject.Parse(rawJson);
                            var userDto = root["userDto"];
                            if (userDto != null)
                            {
                                // An explicit JSON null for accessToken becomes an empty string
                                // here and therefore fails the success check.
                                string accessToken = userDto["accessToken"]?.ToString();
                                string refreshToken = userDto["refreshToken"]?.ToString();

                                bool success = !string.IsNullOrWhiteSpace(accessToken);

                                return new AiLoginResult
                                {
                                    Success = success,
                                    AccessToken = accessToken,
                                    RefreshToken = refreshToken,
                                    Token = accessToken,
                                    ErrorMessage = success ? null : "Access token not found in API response.",
                                    RawJson = rawJson,
                                };
                            }

                            // Reached when the root object has no userDto property.
                            return new AiLoginResult
                            {
                                Success = false,
                                ErrorMessage = "userDto not found in API response.",
                                RawJson = rawJson,
                            };
                        }
                        catch (JsonException ex)
                        {
                            return new AiLoginResult
                            {
                                Success = false,
                                ErrorMessage = "Failed to parse API response: " + ex.Message,
                                RawJson = rawJson,
                            };
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Covers network errors, timeouts and anything else thrown before or during the
                // call; RawJson stays null because the body may never have been read.
                return new AiLoginResult
                {
                    Success = false,
                    ErrorMessage = "Exception while calling AI login API: " + ex.Message,
                };
            }
        }
    }
}
