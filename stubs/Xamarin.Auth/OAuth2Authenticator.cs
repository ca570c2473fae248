// Stand-in for the Xamarin.Auth library, which no registry here serves: only the members that the
// app calls. The sign-in service is not rebuilt: the redirect address that the platform hands to
// OnPageLoading is read for an access_token, and no code is exchanged at the access-token address.
using System;
using System.Collections.Generic;
using System.Web;

namespace Xamarin.Auth
{
    public class OAuth2Authenticator
    {
        public OAuth2Authenticator(string clientId, string clientSecret, string scope, Uri authorizeUrl, Uri redirectUrl, Uri accessTokenUrl, bool isUsingNativeUI = false)
        {
            ClientId = clientId;
            Scope = scope;
            AuthorizeUrl = authorizeUrl;
            RedirectUrl = redirectUrl;
        }

        public event EventHandler<AuthenticatorCompletedEventArgs> Completed;

        internal string ClientId { get; }

        internal string Scope { get; }

        internal Uri AuthorizeUrl { get; }

        internal Uri RedirectUrl { get; }

        /// <summary>
        /// Completes with the access_token that the address carries in its fragment or query, or
        /// unauthenticated when it carries none.
        /// </summary>
        public virtual void OnPageLoading(Uri url)
        {
            var parameters = HttpUtility.ParseQueryString(url.Fragment.TrimStart('#'));
            var accessToken = parameters["access_token"] ?? HttpUtility.ParseQueryString(url.Query)["access_token"];

            var account = accessToken == null ? null : new Account();
            account?.Properties.Add("access_token", accessToken);

            Completed?.Invoke(this, new AuthenticatorCompletedEventArgs(account));
        }
    }

    public class AuthenticatorCompletedEventArgs : EventArgs
    {
        public AuthenticatorCompletedEventArgs(Account account)
        {
            Account = account;
        }

        public bool IsAuthenticated => Account != null;

        public Account Account { get; }
    }

    public class Account
    {
        public Dictionary<string, string> Properties { get; } = new Dictionary<string, string>();
    }
}
