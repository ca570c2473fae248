/*
 * Covers app start-up and the three sign-in paths, using AppTest's commands against the test
 * server. Without a stored key the login page shows; with one the three tabs do. Password,
 * Facebook and Google sign-in are driven by tapping buttons and by "open" commands that feed the
 * app a redirect URL. A run succeeds when the tabs appear and a key is stored, and fails when the
 * login page stays up with an alert.
 */
using Xunit;

namespace EvvaZo.Speedy.Tests
{
    public class StartAndLoginTests : AppTest
    {
        [Fact]
        public void SignedOutShowsLoginPageAndWithAKeyTheThreeTabs()
        {
            Start();
            Assert.Contains("== LoginPage", Screen);

            SignIn("amy@example.com");
            Start();
            // The asterisk marks the selected tab.
            Assert.StartsWith("tabs: *0 通知 | 1 閃電通 | 2 設定", Screen);

            Run("tab 1");
            Assert.Contains("== ExpirationPage", Screen);
            Run("tab 2");
            Assert.Contains("tabs: 0 通知 | 1 閃電通 | *2 設定", Screen);
            Assert.Contains("== PreferencePage", Screen);
        }

        [Fact]
        public void PasswordSignInShowsTheServersMessageOrTheTabs()
        {
            Start(string.Empty, string.Empty);
            // With the network off, tapping sign-in gives the no-network alert before any
            // credentials are sent.
            Run("network off");
            Tap("button 登入");
            Assert.Contains("alert:  未連接至網路 [我知道了]", output.ToString());
            Run("network on");

            // "type 0" fills the first entry field and "type 1" the second.
            Run("type 0 amy@example.com");
            Run("type 1 wrong");
            Tap("button 登入");
            Assert.Contains("alert:  wrong account, password or access token [我知道了]", output.ToString());
            Assert.Contains("== LoginPage", Screen);
            // A failed sign-in stores no key.
            Assert.Null(configuration.ExtractUserKey());

            Run("type 1 amy-pass");
            Tap("button 登入");
            Assert.StartsWith("tabs: *0 通知", Screen);
            Assert.NotNull(configuration.ExtractUserKey());
            // A successful sign-in also stores the device push token.
            Assert.Equal(FirebaseToken, configuration.ExtractToken().Value);
        }

        [Fact]
        public void FacebookSignInTakesTheAccessTokenFromTheRedirect()
        {
            Start();
            Tap("Facebook");
            Assert.Contains("== FacebookLoginPage", Screen);
            Assert.Contains("web: https://www.facebook.com/dialog/oauth?response_type=token&client_id=", Screen);

            // The access token is taken from the fragment after "#" of the redirect.
            Run("open https://www.facebook.com/connect/login_success.html#access_token=fb-token-bob&expires_in=3600");

            Assert.StartsWith("tabs: *0 通知", Screen);
            Assert.NotNull(configuration.ExtractUserKey());
        }

        [Fact]
        public void GoogleSignInCompletesWithTheRedirectsAccessToken()
        {
            Start(string.Empty);
            Tap("Google");
            Assert.Contains("open: https://accounts.google.com/o/oauth2/auth?client_id=", output.ToString());

            // An unknown token gets the server's error message and leaves the login page showing.
            Run("open com.evvazo.speedy:/oauth2redirect#access_token=unknown");
            Assert.Contains("alert:  wrong account, password or access token", output.ToString());
            Assert.Contains("== LoginPage", Screen);

            // The sign-in can be retried after a failure.
            Tap("Google");
            Run("open com.evvazo.speedy:/oauth2redirect#access_token=google-token-amy&token_type=Bearer");
            Assert.StartsWith("tabs: *0 通知", Screen);
        }
    }
}
