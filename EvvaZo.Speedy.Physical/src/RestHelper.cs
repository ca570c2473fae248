/*
 * Sends GET, POST, PATCH and DELETE requests to the base API URL, each built by CreateRequest with
 * the same timeout; POST and PATCH send the body as JSON. The RestClient is created on first use
 * and then reused, so the base URL is read once per RestHelper instance.
 */
using RestSharp;
using EvvaZo.Speedy.Protocol.Physical;

namespace EvvaZo.Speedy.Physical
{
    public class RestHelper : IRestHelper
    {
        /// <summary>
        /// In milliseconds: 15000 ms is 15 seconds per request.
        /// </summary>
        private static readonly int Timeout = 15000;

        private RestClient client;

        /// <summary>
        /// Created lazily, so SPEEDY_API_URL is read at the first request, not at construction.
        /// </summary>
        private RestClient Client => this.client ?? (this.client = new RestClient(EvvaZoSpeedyConfig.Instance.BaseApiUrl));

        public IRestResponse Get(string resource)
        {
            var request = CreateRequest(resource, Method.GET);

            return this.Client.Execute(request);
        }

        public IRestResponse Post(string resource, object body)
        {
            var request = CreateRequest(resource, Method.POST);

            request.AddJsonBody(body);

            return this.Client.Execute(request);
        }

        public IRestResponse Patch(string resource, object body)
        {
            var request = CreateRequest(resource, Method.PATCH);

            request.AddJsonBody(body);

            return this.Client.Execute(request);
        }

        public IRestResponse Delete(string resource)
        {
            var request = CreateRequest(resource, Method.DELETE);

            return this.Client.Execute(request);
        }

        private static RestRequest CreateRequest(string resource, Method method)
        {
            return new RestRequest(resource, method)
            {
                Timeout = RestHelper.Timeout
            };
        }
    }
}
