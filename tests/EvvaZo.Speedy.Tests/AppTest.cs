using System;
using System.IO;
using System.Linq;
using EvvaZo.Speedy.Host;
using EvvaZo.Speedy.Logic;
using EvvaZo.Speedy.Physical;
using EvvaZo.Speedy.Protocol.Model.Data;
using EvvaZo.Speedy.Protocol.Physical;
using Xamarin.Forms;

namespace EvvaZo.Speedy.Tests
{
    /// <summary>
    /// Starts the app through the phone-platform stand-in, against a fresh API stand-in.
    /// </summary>
    public abstract class AppTest : IDisposable
    {
        protected readonly SpeedyServerFixture server = new SpeedyServerFixture();

        protected readonly ConfigurationDataAccess configuration = new ConfigurationDataAccess();

        protected readonly StringWriter output = new StringWriter();

        protected Session session;

        protected AppTest()
        {
            configuration.DeleteUserKey();
            configuration.DeleteMainDb();
        }

        public void Dispose() => server.Dispose();

        protected static string SpeedyDb => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "speedy.db");

        protected string Screen => session.Render();

        /// <summary>
        /// Starts the app; answers are the lines that answer its alerts, in turn.
        /// </summary>
        protected void Start(params string[] answers)
        {
            session = new Session(new StringReader(string.Join("\n", answers)), output);
            session.Start();
        }

        protected void Run(string command) => session.Execute(command);

        /// <summary>
        /// Taps the nth thing on screen whose line holds text.
        /// </summary>
        protected void Tap(string text, int nth = 0)
        {
            var line = Screen.Split('\n').Where(x => x.StartsWith("[") && x.Contains(text)).ElementAt(nth);
            Run($"tap {line.Substring(1, line.IndexOf(']') - 1)}");
        }

        /// <summary>
        /// Signs in as a password sign-in does, so the app starts on its tabs.
        /// </summary>
        protected string SignIn(string username)
        {
            var key = new LoginService(new RestHelper(), configuration, null).Login(username, username.Split('@')[0] + "-pass", "token", "device").Value2;
            configuration.UpsertUserKey(key);
            configuration.UpsertToken(new Token("token", DateTime.Now));
            return key;
        }

        protected static string FirebaseToken => DependencyService.Get<IFirebaseInstanceId>().Token;
    }
}
