using System;
using System.IO;
using System.Linq;
using EvvaZo.Speedy.Logic;
using EvvaZo.Speedy.Physical;
using EvvaZo.Speedy.Protocol.Model.Data;
using Xunit;

namespace EvvaZo.Speedy.Tests
{
    public class ExpirationAndPreferenceTests : AppTest
    {
        /// <summary>
        /// Shares the test's configuration, so its calls carry the same stored key as the app.
        /// </summary>
        private PreferenceService Preferences => new PreferenceService(new RestHelper(), configuration, new NoticePreferenceDataAccess());

        [Fact]
        public void TheExpirationTabListsTheSubscriptionsWithTheirDaysLeft()
        {
            SignIn("amy@example.com");
            Start();
            Run("tab 1");

            var screen = Screen;
            // The days left depend on today: on 2027/01/01 the line reads 剩餘 30 天.
            Assert.Contains($"飆股通知\n到期日：2027/01/31\n剩餘 {(new DateTime(2027, 1, 31) - DateTime.Today).Days} 天\n", screen);
            Assert.Contains("好康通知\n[", screen);

            Tap("button", 1);
            Assert.Contains("open: https://www.evvazo.com/product/goodies", output.ToString());
        }

        [Fact]
        public void SwitchesShowTheServersPreferencesAndATogglePatchesIt()
        {
            SignIn("bob@example.com");
            Preferences.Switch(ChannelType.社團通知, false);
            // Each empty line answers one alert; an empty answer never accepts.
            Start(string.Empty, string.Empty);
            Run("tab 2");
            // The switches follow the server's channel order, Skyrocket, Treasure, Club,
            // LossAndProfit, Goodies, so Club, switched off above, is the third.
            Assert.Equal(new[] { "on", "on", "off", "on", "on" }, Switches());

            Tap("switch");
            Assert.Equal("off", Switches()[0]);
            Assert.False(Preferences.GetBy().Value.Single(x => x.ChannelType == "Skyrocket").IsActive);

            Run("network off");
            Tap("switch", 1);
            Assert.Contains("alert:  未連接至網路 [我知道了]", output.ToString());
            Assert.Equal("on", Switches()[1]);
            Run("network on");

            // Signing in again gives bob a new key, so the key the app holds is refused with 403
            // and the text "key is not current".
            new LoginService(new RestHelper(), new ConfigurationDataAccess(), null).Login("bob@example.com", "bob-pass", "other", "elsewhere");
            Tap("switch", 3);
            Assert.Contains("alert:  更新失敗（'key is not current'） [我知道了]", output.ToString());
            Assert.Equal("on", Switches()[3]);
        }

        [Fact]
        public void SignOutAsksThenEndsTheKeyOnTheServerAndHere()
        {
            var key = SignIn("amy@example.com");
            Start("不是", "是的", string.Empty, "是的");
            Run("tab 2");
            // Writes a row so the local database file exists before sign-out, which must remove
            // it.
            new NoticePreferenceDataAccess().Upsert(new NoticePreference { ChannelType = "Club" });

            Tap("登出");
            Assert.Contains("alert:  真的要登出？ [是的 / 不是]", output.ToString());
            Assert.Contains("== PreferencePage", Screen);

            Run("network off");
            Tap("登出");
            Assert.Contains("alert:  未連接至網路", output.ToString());
            Assert.Equal(key, configuration.ExtractUserKey());
            Run("network on");

            Tap("登出");
            Assert.Contains("== LoginPage", Screen);
            Assert.Null(configuration.ExtractUserKey());
            Assert.False(File.Exists(SpeedyDb));
            configuration.UpsertUserKey(key);
            // Sign-out cleared the key on the server, so the old key no longer authorizes.
            Assert.False(new LoginService(new RestHelper(), configuration, null).Authorize().IsSuccess);
        }

        private string[] Switches()
            => Screen.Split('\n').Where(x => x.Contains("] switch ")).Select(x => x.Substring(x.LastIndexOf(' ') + 1)).ToArray();
    }
}
