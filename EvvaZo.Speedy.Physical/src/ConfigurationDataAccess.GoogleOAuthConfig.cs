/*
 * Holds the fixed Google OAuth endpoints, scope, redirect and per-platform client ids in one
 * shared instance, which ConfigurationDataAccess.GoogleOAuth copies into an OAuth object.
 */
namespace EvvaZo.Speedy.Physical
{
    internal class GoogleOAuthConfig
    {
        /// <summary>
        /// The private constructor leaves Instance as the only object of this class.
        /// </summary>
        private GoogleOAuthConfig() { }

        public static readonly GoogleOAuthConfig Instance = new GoogleOAuthConfig();

        public string AndroidClientId => "<GOOGLE_ANDROID_CLIENT_ID>";

        public string IOSClientId => "<GOOGLE_IOS_CLIENT_ID>";

        public string AuthorizeUrl => "https://accounts.google.com/o/oauth2/auth";

        public string AccessTokenUrl => "https://www.googleapis.com/oauth2/v4/token";

        public string Scope => "https://www.googleapis.com/auth/userinfo.email";

        public string RedirectUrl => "com.evvazo.speedy:/oauth2redirect";
    }
}
