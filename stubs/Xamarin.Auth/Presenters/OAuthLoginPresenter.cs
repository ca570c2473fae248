// Part of the Xamarin.Auth stand-in (see OAuth2Authenticator.cs): asks the platform to open the
// authorize address; the platform hands the redirect back to OAuth2Authenticator.OnPageLoading.
using System;
using System.Web;
using Xamarin.Forms;

namespace Xamarin.Auth.Presenters
{
    public class OAuthLoginPresenter
    {
        public void Login(OAuth2Authenticator authenticator)
        {
            var query = HttpUtility.ParseQueryString(string.Empty);
            query.Add("client_id", authenticator.ClientId);
            query.Add("redirect_uri", authenticator.RedirectUrl.ToString());
            query.Add("response_type", "token");
            query.Add("scope", authenticator.Scope);

            Device.OpenUri(new Uri($"{authenticator.AuthorizeUrl}?{query}"));
        }
    }
}
