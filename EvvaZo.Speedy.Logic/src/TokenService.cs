/*
 * Sends a token and device id to the remote token endpoint for the given key, and reports success
 * only on an OK status.
 */
using RestSharp;
using EvvaZo.Speedy.Logic.Extensions;
using EvvaZo.Speedy.Model.Results;
using EvvaZo.Speedy.Protocol.Logic;
using EvvaZo.Speedy.Protocol.Physical;

namespace EvvaZo.Speedy.Logic
{
    public class TokenService : ITokenService
    {
        private readonly IRestHelper restHelper;

        public TokenService(IRestHelper restHelper)
        {
            this.restHelper = restHelper;
        }

        public ServiceResult Modify(string token, string deviceId, string key)
        {
            IRestResponse response = this.restHelper.Patch($"/speedy/token?key={key}", new { token, deviceId });

            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                return ServiceResult.Success();
            }

            // Any other status becomes a failure carrying the raw response body as its message.
            return ServiceResult.Failure(response.Content);
        }
    }
}
