/*
 * Talks to the server's login endpoints and manages the local session. Login, FbLogin and
 * GoogleLogin each POST their arguments as a JSON-like anonymous object. They share GetLoginResult
 * to turn the reply into a status code plus key. Logout optionally notifies the server, then
 * clears the stored user key and the main database. Authorize checks the stored key against the
 * server and treats only a 403 reply as a failure.
 */
namespace EvvaZo.Speedy.Logic
{
    using Extensions;
    using Model.Results;
    using Protocol.Logic;
    using Protocol.Physical;

    using System.Net;

    using RestSharp;

    using Newtonsoft.Json;

    public class LoginService : ILoginService
    {
        private readonly IRestHelper restHelper;
        private readonly IConfigurationDataAccess configurationDataAccess;
        private readonly IFirebaseInstanceId firebaseInstanceId;

        public LoginService(
            IRestHelper restHelper,
            IConfigurationDataAccess configurationDataAccess,
            IFirebaseInstanceId firebaseInstanceId)
        {
            this.restHelper = restHelper;
            this.configurationDataAccess = configurationDataAccess;
            this.firebaseInstanceId = firebaseInstanceId;
        }

        public ServiceResult<int, string> Login(string username, string password, string token, string deviceId)
        {
            #region speedy/login Post
            // The anonymous object's property names (username, password, token, deviceId) become
            // the field names sent in the request body.
            var response = restHelper.Post("/speedy/login", new { username, password, token, deviceId });

            return GetLoginResult(response);
            #endregion
        }

        public ServiceResult<int, string> FbLogin(string accessToken, string firebaseToken, string deviceId)
        {
            #region speedy/fblogin Post
            var response = restHelper.Post("/speedy/fblogin", new { accessToken, firebaseToken, deviceId });

            return GetLoginResult(response);
            #endregion
        }

        public ServiceResult<int, string> GoogleLogin(string accessToken, string firebaseToken, string deviceId)
        {
            #region speedy/googlelogin Post
            var response = restHelper.Post("/speedy/googlelogin", new { accessToken, firebaseToken, deviceId });

            return GetLoginResult(response);
            #endregion
        }

        public ServiceResult Logout(bool forcibly = false)
        {
            // A forced logout skips the server call, so it still works offline; the key has to be
            // read here because DeleteUserKey below removes it.
            if (!forcibly)
            {
                var key = configurationDataAccess.ExtractUserKey();
                restHelper.Delete("/speedy/logout?key=" + key);
            }

            // Local data is cleared whatever the DELETE returned, so a failed server logout still
            // ends the session on this device.
            configurationDataAccess.DeleteUserKey();
            configurationDataAccess.DeleteMainDb();
            return ServiceResult.Success();
        }

        public ServiceResult Authorize()
        {
            var key = configurationDataAccess.ExtractUserKey();
            #region speedy/authorization Get
            var response = restHelper.Get("/speedy/authorization?key=" + key);

            // Only 403 Forbidden yields a non-Success result; any other status, including server
            // errors, is reported as authorized.
            return response.StatusCode == HttpStatusCode.Forbidden ? new ServiceResult() : ServiceResult.Success();
            #endregion
        }

        /// <summary>
        /// Turns a login reply into a status code and key, treating both 200 and 203 as success.
        /// </summary>
        private static ServiceResult<int, string> GetLoginResult(IRestResponse response)
        {
            if (response.StatusCode != HttpStatusCode.OK && response.StatusCode != HttpStatusCode.NonAuthoritativeInformation)
            {
                // On failure the HTTP status code is still returned in Value1, so callers can tell
                // which rejection occurred alongside the server's error message.
                return new ServiceResult<int, string>
                {
                    IsFailure = true,
                    Message = response.GetErrorMessage(),
                    Value1 = (int)response.StatusCode
                };
            }

            // The template tells Json.NET the expected shape: the body must carry a Key property,
            // and its value becomes the returned string.
            var template = new { Key = string.Empty };
            var loginKeyValue = JsonConvert.DeserializeAnonymousType(response.Content, template);

            return ServiceResult<int, string>.Success((int)response.StatusCode, loginKeyValue.Key);
        }
    }
}
