/*
 * UI tests of the notice tab run through AppTest's helpers. A test signs in, starts the app
 * session, drives it with text commands such as Tap and Run, then reads the rendered Screen text
 * and the output log. Channel data comes from the test server's sample data. The local
 * NoticeDetailDataAccess store is used to seed extra notices before start and to check read flags
 * afterwards. Row builds the text a channel row renders, so assertions can match a row by its
 * update time and unread count.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EvvaZo.Speedy.Logic;
using EvvaZo.Speedy.Physical;
using EvvaZo.Speedy.Protocol.Model.Data;
using Xamarin.Forms;
using Xunit;

namespace EvvaZo.Speedy.Tests
{
    public class NoticeTabTests : AppTest
    {
        /// <summary>
        /// Local notice store shared with the app, read and written directly by the tests.
        /// </summary>
        private readonly NoticeDetailDataAccess notices = new NoticeDetailDataAccess();

        /// <summary>
        /// The time text follows the current culture's DateTime format, with the year fixed and
        /// minutes zero; for example Row(12, 5, 20, 3) matches a channel last updated at 20:00 with
        /// 3 unread.
        /// </summary>
        private static string Row(int month, int day, int hour, int unread) => $"row {new DateTime(2026, month, day, hour, 0, 0)} {unread}";

        [Fact]
        public void ChannelsShowTheLatestBodyUnreadCountAndTimeAndANewPushTokenIsSent()
        {
            SignIn("bob@example.com");
            Start();

            // Captured once so every assertion checks the same render.
            var screen = Screen;
            // Three channel rows with their update times and unread counts.
            Assert.Contains(Row(12, 3, 9, 3), screen);
            Assert.Contains(Row(12, 5, 20, 3), screen);
            Assert.Contains(Row(12, 6, 12, 1), screen);
            Assert.Contains("<body>飆股 12/3</body>", screen);
            // The last-update label carries today's date, so the list was refreshed at start.
            Assert.Contains($"最後更新時間:{DateTime.Now:yyyy/MM/dd}", screen);
            // The empty image stays hidden because at least one channel has a body.
            Assert.False(((ContentPage)session.CurrentPage).FindByName<Image>("emptyIV").IsVisible);
            // Starting the app stores the device push token in the configuration database.
            Assert.Equal(FirebaseToken, configuration.ExtractToken().Value);
        }

        [Fact]
        public void AChannelOpensOnItsUnreadsThenOnTheNewerOnesPaddedWithOlderOnes()
        {
            SignIn("bob@example.com");
            // Seeded before start with a time earlier than the server's notices, so it must be
            // listed first.
            notices.BatchInsertIfNotExist("Club", new List<NoticeDetail> { new NoticeDetail { Id = 6, Header = "老師", Content = "社團早報", Time = new DateTime(2026, 12, 2, 8, 0, 0) } });
            Start();

            // Rows follow channel order, so index 4 is the goodies channel and index 2 is the club
            // channel.
            Tap("row", 4);
            Assert.Contains("== NoticeDetailPage 好康通知", Screen);
            Assert.Contains("共 1 則", Screen);
            Assert.Contains("速報好康報", Screen);
            // Opening a channel marks its notices read in the local store.
            Assert.True(notices.QueryBy("Goodies", DateTime.Now, null, 10).Single().IsRead);

            Run("back");
            Tap("row", 2);
            var screen = Screen;
            Assert.Contains("== NoticeDetailPage 社團通知", screen);
            Assert.Contains("共 3 則", screen);
            var early = screen.IndexOf("社團早報");
            var middle = screen.IndexOf("盤中提醒");
            // The early >= 0 check stops a missing notice (IndexOf -1) from passing; the rest
            // checks oldest-first order.
            Assert.True(early >= 0 && early < middle && middle < screen.IndexOf("週末講座"));
            Assert.All(notices.QueryBy("Club", DateTime.Now, null, 10), x => Assert.True(x.IsRead));
            // Opening the club channel stores the teacher image in an Images folder next to the
            // main database.
            Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(SpeedyDb), "Images", "club-teacher.png")));
        }

        [Fact]
        public void WithoutNetworkChannelsAndNoticesComeFromTheLocalStore()
        {
            SignIn("bob@example.com");
            Start();
            // Opening the club channel while online stores its notices locally for the offline
            // part.
            Tap("row", 2);
            Run("back");

            Run("network off");
            // The server would refuse this key, so the missing alert below shows no server call
            // was made.
            configuration.UpsertUserKey("not current");
            Tap("list_refresh");
            // The club row now shows 0 unread because its notices were read online.
            Assert.Contains(Row(12, 5, 20, 0), Screen);
            Tap("row", 2);
            Assert.Contains("共 3 則", Screen);
            Assert.Contains("週末講座", Screen);
            // No alert at all, not even a forced sign-out for the stale key.
            Assert.DoesNotContain("alert:", output.ToString());
        }

        [Fact]
        public void ASecondSignInElsewhereForcesASignOutAtTheNextRefresh()
        {
            SignIn("amy@example.com");
            Start(string.Empty);
            Tap("row", 2);
            Run("back");
            // Visiting a channel creates the main database, which sign-out must remove.
            Assert.True(File.Exists(SpeedyDb));

            // Signing in to the same account with another token and device ends this session's key
            // on the server.
            new LoginService(new RestHelper(), configuration, null).Login("amy@example.com", "amy-pass", "other", "elsewhere");
            Tap("list_refresh");

            Assert.Contains("alert:  此帳號已在其他裝置登入，即將強制登出。 [我知道了]", output.ToString());
            Assert.Contains("== LoginPage", Screen);
            // The forced sign-out deletes the key and the main database.
            Assert.Null(configuration.ExtractUserKey());
            Assert.False(File.Exists(SpeedyDb));
        }

        [Fact]
        public void ATappedPushNoticeOpensItsChannelFromEitherTab()
        {
            SignIn("amy@example.com");
            Start();

            // The push arrives while another tab is selected; handling it switches back to tab 0.
            Run("tab 1");
            Run("push com.evvazo.speedy.club");
            Assert.StartsWith("tabs: *0 通知", Screen);
            Assert.Contains("== NoticeDetailPage 社團通知", Screen);

            Run("back");
            Run("tab 2");
            Run("push com.evvazo.speedy.lossandprofit");
            Assert.Contains("== NoticeDetailPage 停損停利通知", Screen);
            // Peek giving null shows that no click action is left queued after the push was
            // handled.
            Assert.Null(session.ClickAction.Peek());
        }

        [Fact]
        public void PanelsShowTheirChannelAndDialogsOpenAndClose()
        {
            SignIn("amy@example.com");
            Start();
            var page = (ContentPage)session.CurrentPage;
            bool Visible(string name) => page.FindByName<VisualElement>(name).IsVisible;

            // This button shows the club panel; only marketTV among the five panels becomes
            // visible.
            Tap("evvazo_s03");
            Assert.Equal(new[] { false, false, true, false, false }, new[] { "evvazoTV", "subscribeTV", "marketTV", "classTV", "namebriefTV" }.Select(Visible));
            Assert.Equal("社團通知", page.FindByName<Label>("marketTitle").Text);
            Assert.Contains("<body>社團 12/5</body>", ((HtmlWebViewSource)page.FindByName<WebView>("marketWB").Source).Html);
            // The panel time is formatted as year/month/day hour:minute.
            Assert.Equal("2026/12/05 20:00", page.FindByName<Label>("marketDateTime").Text);

            Tap("news_listitem_btn class");
            Assert.True(Visible("classTV"));
            Assert.False(Visible("marketTV"));
            Assert.Equal("停損停利通知", page.FindByName<Label>("classTitle").Text);
            Tap("news_listitem_btn namebrief");
            Assert.Equal("好康通知", page.FindByName<Label>("namebriefTitle").Text);

            // Finds the images under the dialog whose tap recognizer has the given
            // CommandParameter, takes the nth match and sends it a tap; ElementAt throws if there
            // are fewer matches.
            void TapIn(string dialog, string handlerParameter, int nth = 0)
            {
                var recognizer = Host.Session.Descendants(page.FindByName<Element>(dialog)).OfType<Image>()
                    .SelectMany(x => x.GestureRecognizers.OfType<TapGestureRecognizer>().Select(t => (Image: x, Tap: t)))
                    .Where(x => (string)x.Tap.CommandParameter == handlerParameter).ElementAt(nth);
                recognizer.Tap.SendTapped(recognizer.Image);
            }

            // Opening one of the two dialogs hides the other, and a tap with a null parameter
            // closes both.
            TapIn("prefereceDialog", "market");
            Assert.True(Visible("prefereceDialog"));
            Assert.False(Visible("listDialog"));
            TapIn("listDialog", "subscribe");
            Assert.True(Visible("listDialog"));
            Assert.False(Visible("prefereceDialog"));
            TapIn("listDialog", null);
            Assert.False(Visible("listDialog") || Visible("prefereceDialog"));

            // In shareDialog the first null-parameter image opens it and the second closes it.
            TapIn("shareDialog", null);
            Assert.True(Visible("shareDialog"));
            TapIn("shareDialog", null, 1);
            Assert.False(Visible("shareDialog"));

            // The third matching "evvazo" image opens addsubDialog and the first one closes it.
            TapIn("addsubDialog", "evvazo", 2);
            Assert.True(Visible("addsubDialog"));
            TapIn("addsubDialog", "evvazo");
            Assert.False(Visible("addsubDialog"));
        }

        [Fact]
        public void TheEmptyImageShowsWhileNoChannelHasABody()
        {
            SignIn("amy@example.com");
            // The session is built directly, not through Start, so the device can be switched off
            // before the session starts; no channel then gets a body.
            session = new Host.Session(new StringReader(string.Empty), output);
            session.PhoneDevice.IsSwitchedOff = true;
            session.Start();

            Assert.True(((ContentPage)session.CurrentPage).FindByName<Image>("emptyIV").IsVisible);
        }
    }
}
