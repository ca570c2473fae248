/*
 * Runs the real services through RestHelper over HTTP against the server that SpeedyServerFixture
 * starts once for the class and exposes through SPEEDY_API_URL. xUnit builds a new instance per
 * test, so each test starts with an empty main database and a login service wrapped in its
 * exception-intercepting decorator. SignIn logs in with the password convention "<local
 * part>-pass" and stores the returned key in the configuration. The other services then read that
 * key from the configuration.
 */
using System;
using System.IO;
using System.Linq;
using EvvaZo.Speedy.Logic;
using EvvaZo.Speedy.Physical;
using EvvaZo.Speedy.Protocol.Logic;
using EvvaZo.Speedy.Protocol.Model.Data;
using Xunit;

namespace EvvaZo.Speedy.Tests
{
    /// <summary>
    /// The service jobs through the real services and RestHelper against the API stand-in.
    /// </summary>
    public class ServiceTests : IClassFixture<SpeedyServerFixture>
    {
        private readonly ConfigurationDataAccess configuration = new ConfigurationDataAccess();

        private readonly RestHelper rest = new RestHelper();

        private readonly ILoginService loginService;

        /// <summary>
        /// Asking for the fixture makes xUnit start the server before the first test of this class.
        /// </summary>
        public ServiceTests(SpeedyServerFixture server)
        {
            configuration.DeleteMainDb();
            loginService = new LoginServiceWithExceptionInterception(new LoginService(rest, configuration, null));
        }

        private string SignIn(string username)
        {
            // "name@host" logs in with "name-pass"; Value2 of the result is the session key.
            var key = loginService.Login(username, username.Split('@')[0] + "-pass", "token", "device").Value2;
            configuration.UpsertUserKey(key);
            return key;
        }

        [Fact]
        public void PasswordLoginGivesAKeyOrTheServersMessage()
        {
            var right = loginService.Login("amy@example.com", "amy-pass", "token", "device");
            var wrong = loginService.Login("amy@example.com", "nope", "token", "device");

            Assert.True(right.IsSuccess);
            // Value1 holds the HTTP status and Value2 the key.
            Assert.Equal(200, right.Value1);
            Assert.False(string.IsNullOrEmpty(right.Value2));
            Assert.True(wrong.IsFailure);
            Assert.Equal(401, wrong.Value1);
            // On failure the message is the server's text.
            Assert.Equal("wrong account, password or access token", wrong.Message);
        }

        [Fact]
        public void AuthorizeIsRefusedAfterASecondLoginOfTheSameAccount()
        {
            SignIn("amy@example.com");
            Assert.True(loginService.Authorize().IsSuccess);

            // A second login of the same account ends the first key on the server.
            loginService.Login("amy@example.com", "amy-pass", "other", "elsewhere");

            var refused = loginService.Authorize();
            Assert.False(refused.IsSuccess);
            // A refused key gives a result that is neither success nor failure, kept apart from an
            // error.
            Assert.False(refused.IsFailure);
        }

        [Fact]
        public void LogoutEndsTheKeyAndRemovesItAndSpeedyDb()
        {
            var key = SignIn("amy@example.com");
            // Writing a preference creates the main database file that logout must remove.
            new NoticePreferenceDataAccess().Upsert(new NoticePreference { ChannelType = "Club" });
            var speedyDb = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "speedy.db");
            Assert.True(File.Exists(speedyDb));

            Assert.True(loginService.Logout().IsSuccess);

            Assert.Null(configuration.ExtractUserKey());
            Assert.False(File.Exists(speedyDb));
            // Putting the old key back locally still fails, because logout ended it on the server.
            configuration.UpsertUserKey(key);
            Assert.False(loginService.Authorize().IsSuccess);
        }

        [Fact]
        public void NoticesComeUnreadOnceThenFromTheLocalStoreMarkedRead()
        {
            SignIn("bob@example.com");
            var channels = new ChannelServiceWithExceptionInterception(new ChannelService(configuration, rest, new NoticeDetailDataAccess()));
            var notices = new NoticeServiceWithExceptionInterception(new NoticeService(rest, configuration, new NoticeDetailDataAccess()));

            // Read online, all five channels come back in enum order.
            var online = channels.GetBy(false).Value;
            Assert.Equal(new[] { "Skyrocket", "Treasure", "Club", "LossAndProfit", "Goodies" }, online.Select(x => x.Type));
            var club = online.Single(x => x.Type == "Club");
            Assert.Equal(("社團 12/5", 3, new DateTime(2026, 12, 5, 20, 0, 0)), (club.Body, club.UnreadCount, club.UpdateTime));
            // Before any notices are fetched, the local store has no channels.
            Assert.Empty(channels.GetBy(true).Value);

            var unreads = notices.GetUnreadsBy(ChannelType.社團通知).Value;
            Assert.Equal(new[] { "社團 12/2", "社團 12/3", "社團 12/5" }, unreads.Select(x => x.Title));
            // Unreads are handed out once: a second call gets none.
            Assert.Empty(notices.GetUnreadsBy(ChannelType.社團通知).Value);
            // Fetching the unreads also cleared the server's unread count.
            Assert.Equal(0, channels.GetBy(false).Value.Single(x => x.Type == "Club").UnreadCount);

            // Locally only the club channel exists, with its newest body.
            var local = channels.GetBy(true).Value.Single();
            Assert.Equal(("Club", "社團 12/5"), (local.Type, local.Body));

            // With the local flag the stored notices come back with the same Ids, all marked read.
            var stored = notices.GetBy(ChannelType.社團通知, DateTime.Now, null, true).Value;
            Assert.Equal(unreads.Select(x => x.Id), stored.Select(x => x.Id));
            Assert.All(stored, x => Assert.True(x.IsRead));
            // The count is 3 both from the server and from the local store.
            Assert.Equal(3, notices.CountBy(ChannelType.社團通知).Value);
            Assert.Equal(3, notices.CountBy(ChannelType.社團通知, true).Value);

            var older = notices.GetBy(ChannelType.停損停利通知, DateTime.Now, null).Value;
            Assert.Equal(new[] { "停利 2330", "停損 2454" }, older.Select(x => x.Title));
            Assert.All(older, x => Assert.False(x.IsRead));
            // After the online read, the stored copies are marked read.
            Assert.All(notices.GetBy(ChannelType.停損停利通知, DateTime.Now, null, true).Value, x => Assert.True(x.IsRead));

            configuration.UpsertUserKey("not current");
            // The undecorated service still returns a failed result with the server's message
            // instead of throwing.
            var refused = new NoticeService(rest, configuration, new NoticeDetailDataAccess()).CountBy(ChannelType.社團通知);
            Assert.Equal((true, "key is not current"), (refused.IsFailure, refused.Message));
        }

        [Fact]
        public void PreferencesAreReadAndSwitchedOnTheServer()
        {
            var preferences = new PreferenceServiceWithExceptionInterception(new PreferenceService(rest, configuration, new NoticePreferenceDataAccess()));
            var key = SignIn("amy@example.com");

            // All five channels start active.
            Assert.Equal(5, preferences.GetBy().Value.Count(x => x.IsActive));
            Assert.True(preferences.Switch(ChannelType.好康通知, false).IsSuccess);
            Assert.False(preferences.GetBy(true).Value.Single(x => x.ChannelType == "Goodies").IsActive);
            configuration.DeleteMainDb();
            // The main database was wiped, so the online read shows the switch was saved on the
            // server.
            Assert.False(preferences.GetBy().Value.Single(x => x.ChannelType == "Goodies").IsActive);

            // A fresh sign-in makes the saved key stale.
            SignIn("amy@example.com");
            configuration.UpsertUserKey(key);
            var refused = preferences.Switch(ChannelType.好康通知, true);
            Assert.True(refused.IsFailure);
            Assert.Equal("key is not current", refused.Message);
            // A refused switch leaves the local preference unchanged.
            Assert.False(preferences.GetBy(true).Value.Single(x => x.ChannelType == "Goodies").IsActive);
        }

        [Fact]
        public void TokenIsModifiedForACurrentKeyOnly()
        {
            var tokens = new TokenServiceWithExceptionInterception(new TokenService(rest));
            var key = SignIn("amy@example.com");

            Assert.True(tokens.Modify("new-token", "device", key).IsSuccess);
            // A key that isn't current is refused.
            Assert.True(tokens.Modify("new-token", "device", "stale").IsFailure);
        }

        [Fact]
        public void ExpirationsAreTheAccountsOwn()
        {
            SignIn("amy@example.com");

            var expirations = new ExpirationServiceWithExceptionInterception(new ExpirationService(rest, configuration)).GetAll().Value;

            // Only the account's two channels have expirations, in this order; the second has no
            // date.
            Assert.Equal(new[] { "飆股通知", "好康通知" }, expirations.Select(x => x.Name));
            Assert.Equal(new DateTime(2027, 1, 31), expirations[0].Date);
            Assert.Null(expirations[1].Date);
        }

        [Fact]
        public void ADecoratorTurnsARefusedConnectionIntoAFailedResult()
        {
            var url = Environment.GetEnvironmentVariable("SPEEDY_API_URL");
            // Nothing listens on port 1, so the connection is refused and the decorator turns the
            // exception into a failure.
            Environment.SetEnvironmentVariable("SPEEDY_API_URL", "http://127.0.0.1:1");
            try
            {
                var result = new NoticeServiceWithExceptionInterception(new NoticeService(new RestHelper(), configuration, new NoticeDetailDataAccess())).CountBy(ChannelType.社團通知);

                Assert.True(result.IsFailure);
                Assert.False(string.IsNullOrEmpty(result.Message));
            }
            finally
            {
                // Restored in finally so later tests still reach the server; this works because
                // TestHome turns off parallel test runs.
                Environment.SetEnvironmentVariable("SPEEDY_API_URL", url);
            }
        }
    }
}
