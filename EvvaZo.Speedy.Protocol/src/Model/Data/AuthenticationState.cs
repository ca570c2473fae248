using Xamarin.Auth;

namespace EvvaZo.Speedy.Protocol.Model.Data
{
    // Helper class used to pass OAuth 2.0 authenticators around.
    public class AuthenticationState
    {
        /// <summary>
        /// Static and shared process-wide, so whichever authenticator was assigned last is the one
        /// every reader sees.
        /// </summary>
        public static OAuth2Authenticator Authenticator;
    }
}
