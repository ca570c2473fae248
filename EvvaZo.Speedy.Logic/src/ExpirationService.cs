/*
 * Fetches the user's expiration entries from the server with GET /speedy/expirations,
 * authenticated by the stored user key.
 */
namespace EvvaZo.Speedy.Logic
{
    using Model.Results;
    using Protocol.Logic;
    using Protocol.Extensions;
    using Protocol.Model.Data;
    using Protocol.Physical;

    using System.Collections.Generic;

    using RestSharp;

    using Newtonsoft.Json;

    public class ExpirationService : IExpirationService
    {
        private readonly IRestHelper restHelper;
        private readonly IConfigurationDataAccess configurationDataAccess;

        public ExpirationService(IRestHelper restHelper, IConfigurationDataAccess configurationDataAccess)
        {
            this.restHelper = restHelper;
            this.configurationDataAccess = configurationDataAccess;
        }

        public ServiceResult<List<Expiration>> GetAll()
        {
            string key = configurationDataAccess.ExtractUserKey();
            #region speedy/expirations Get
            var response = restHelper.Get("/speedy/expirations?key=" + key);

            // The result is always marked successful; a non-200 status only shows up as a null
            // value, so callers must check the value and not just IsSuccess.
            return
                ServiceResult<List<Expiration>>.Success(
                    response.StatusCode == System.Net.HttpStatusCode.OK ?
                    JsonConvert.DeserializeObject<List<Expiration>>(response.Content) : null);
            #endregion
        }
    }
}
