// Part of the phone-platform stand-in: Device.PlatformServices and the DependencyService
// services that a phone's platform project would register. It does the platform's part, no more.
using System;
using System.IO;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using EvvaZo.Speedy.Helpers;
using EvvaZo.Speedy.Protocol.Physical;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace EvvaZo.Speedy.Host
{
    public class PlatformServices : IPlatformServices
    {
        private readonly MainLoop mainLoop;

        private readonly Action<Uri> openUri;

        public PlatformServices(MainLoop mainLoop, Action<Uri> openUri)
        {
            this.mainLoop = mainLoop;
            this.openUri = openUri;
        }

        public bool IsInvokeRequired => Thread.CurrentThread != mainLoop.Thread;

        /// <summary>
        /// Always Unspecified here, where a platform reports the system's light or dark setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => mainLoop.Post(s => action(), null);

        public Ticker CreateTicker() => new NoTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));

        public string GetMD5Hash(string input) => GetHash(input);

        /// <summary>
        /// Any named size gives 14 here, whatever the element, where a platform's services scale
        /// the value by the named size.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);

        /// <summary>
        /// Throws here, where the Android platform services hand back the app's isolated storage.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

        public void OpenUriAction(Uri uri) => openUri(uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(s => mainLoop.Post(t => { if (!callback()) timer.Dispose(); }, null), null, interval, interval);
        }

        public void QuitApplication() => Environment.Exit(0);

        /// <summary>
        /// Every view measures 100 by 20 here, whatever its content or constraints, where a
        /// platform measures the native view.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 20));

        /// <summary>
        /// Nothing is drawn, so no animation ticks.
        /// </summary>
        private class NoTicker : Ticker
        {
            protected override void EnableTimer()
            {
            }

            protected override void DisableTimer()
            {
            }
        }
    }

    public class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>
    /// The device: a device id made once and kept in a file; the network as the machine has it,
    /// unless switched off.
    /// </summary>
    public class HostDevice : IDevice
    {
        public string RuntimePlatform => Device.Android;

        public string DeviceId
        {
            get
            {
                var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "device-id");
                if (!File.Exists(path))
                {
                    File.WriteAllText(path, Guid.NewGuid().ToString());
                }

                return File.ReadAllText(path);
            }
        }

        public bool IsSwitchedOff { get; set; }

        public bool IsNetworkAvailable => !IsSwitchedOff && NetworkInterface.GetIsNetworkAvailable();
    }

    /// <summary>
    /// The push service's instance id: a random token, kept until the id is deleted.
    /// </summary>
    public class HostFirebaseInstanceId : IFirebaseInstanceId
    {
        private string token;

        public string Token => token ?? (token = Guid.NewGuid().ToString("N"));

        public void DeleteInstanceId() => token = null;
    }

    /// <summary>
    /// The topic of the push notice that was tapped.
    /// </summary>
    public class HostClickActionValue : IClickActionValue
    {
        private string value;

        public void Set(string value) => this.value = value;

        public string Get()
        {
            var result = value;
            value = null;
            return result;
        }

        public string Peek() => value;
    }

    public class HostHtmlRepairman : IHtmlRepairman
    {
        public string Repair(string html) => $"<!DOCTYPE html><html><head><meta charset=\"utf-8\"></head><body>{html}</body></html>";
    }
}
