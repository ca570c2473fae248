/*
 * Holds the settings of an OAuth client: the client id, the authorize and access-token URLs, the
 * scope and the redirect URL.
 */
namespace EvvaZo.Speedy.Protocol.Model.Data
{
    public class OAuth
    {
        public string ClientId { get; set; }

        public string AuthorizeUrl { get; set; }

        public string AccessTokenUrl { get; set; }

        public string Scope { get; set; }

        public string RedirectUrl { get; set; }
    }
}
