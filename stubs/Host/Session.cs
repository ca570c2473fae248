// Part of the phone-platform stand-in: starts the app, carries out the typed commands and prints
// what the current page shows, each thing that can be acted on numbered.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using EvvaZo.Speedy.Helpers;
using EvvaZo.Speedy.Protocol.Model.Data;
using EvvaZo.Speedy.Protocol.Physical;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace EvvaZo.Speedy.Host
{
    public class Session
    {
        private readonly TextReader input;

        private readonly TextWriter output;

        private readonly MainLoop mainLoop = new MainLoop();

        private readonly Queue<AlertArguments> alerts = new Queue<AlertArguments>();

        private readonly List<Action<string>> actions = new List<Action<string>>();

        public Session(TextReader input, TextWriter output)
        {
            this.input = input;
            this.output = output;

            // The app keeps its databases in the documents folder, which a phone always has.
            Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.Create);
            SynchronizationContext.SetSynchronizationContext(mainLoop);
            Device.PlatformServices = new PlatformServices(mainLoop, uri => output.WriteLine($"open: {uri}"));
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            DependencyService.RegisterSingleton<IDevice>(PhoneDevice);
            DependencyService.RegisterSingleton<IFirebaseInstanceId>(new HostFirebaseInstanceId());
            DependencyService.RegisterSingleton<IClickActionValue>(ClickAction);
            DependencyService.RegisterSingleton<IHtmlRepairman>(new HostHtmlRepairman());

            MessagingCenter.Instance.Unsubscribe<Page, AlertArguments>(typeof(Session), Page.AlertSignalName);
            MessagingCenter.Instance.Subscribe<Page, AlertArguments>(typeof(Session), Page.AlertSignalName, (page, alert) => alerts.Enqueue(alert));
        }

        public HostDevice PhoneDevice { get; } = new HostDevice();

        public HostClickActionValue ClickAction { get; } = new HostClickActionValue();

        public App App { get; private set; }

        /// <summary>
        /// Creates the app and sends it Start, as the platform does when the app is launched.
        /// </summary>
        public void Start()
        {
            App = new App();
            App.SendStart();
            Settle();
        }

        /// <summary>
        /// The page that the person sees: the top of the navigation, inside the current tab.
        /// </summary>
        public Page CurrentPage => PagePath().Last();

        private TabbedPage Tabs => PagePath().OfType<TabbedPage>().LastOrDefault();

        /// <summary>
        /// The shown pages from the top one down to the page that the person sees.
        /// </summary>
        private IEnumerable<Page> PagePath()
        {
            var page = App.MainPage.Navigation.ModalStack.LastOrDefault() ?? App.MainPage;
            yield return page;
            while (page is IPageContainer<Page> container)
            {
                page = container.CurrentPage;
                yield return page;
            }
        }

        public void Execute(string line)
        {
            var page = CurrentPage;
            var tabs = Tabs;
            var words = line.Trim().Split(' ', 3);
            var number = words.Length > 1 && int.TryParse(words[1], out var n) ? n : -1;
            switch (words[0])
            {
                case "tap" when number >= 0 && number < actions.Count:
                    actions[number](null);
                    break;
                case "type" when number >= 0 && number < actions.Count:
                    actions[number](words.Length > 2 ? words[2] : string.Empty);
                    break;
                case "tab" when tabs != null && number >= 0 && number < tabs.Children.Count:
                    tabs.CurrentPage = tabs.Children[number];
                    break;
                case "back":
                    var navigation = page.Navigation;
                    if (navigation.NavigationStack.Count > 1)
                    {
                        navigation.PopAsync();
                    }

                    break;
                case "open" when words.Length > 1:
                    Open(page, line.Trim().Substring(5).Trim());
                    break;
                case "push" when words.Length > 1:
                    ClickAction.Set(words[1]);
                    // A tapped push notice is imitated by setting its topic and resuming the app;
                    // no notice is ever shown.
                    App.SendResume();
                    break;
                case "network" when words.Length > 1:
                    // Switching off only changes what IsNetworkAvailable reports; any request the
                    // app still makes reaches the server.
                    PhoneDevice.IsSwitchedOff = words[1] == "off";
                    break;
                default:
                    output.WriteLine("commands: tap N | type N TEXT | tab I | back | open URL | push VALUE | network on|off | quit");
                    break;
            }

            Settle();
        }

        /// <summary>
        /// A WebView on the page goes to the address; without one, the address is the redirect
        /// that the app's URL scheme hands to the authenticator.
        /// </summary>
        private void Open(Page page, string url)
        {
            var webView = Descendants(page).OfType<WebView>().FirstOrDefault();
            if (webView == null)
            {
                AuthenticationState.Authenticator?.OnPageLoading(new Uri(url));
                return;
            }

            var source = new UrlWebViewSource { Url = url };
            webView.Source = source;
            webView.SendNavigating(new WebNavigatingEventArgs(WebNavigationEvent.NewPage, source, url));
            webView.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, source, url, WebNavigationResult.Success));
        }

        /// <summary>
        /// Runs the app's work until it is idle; each alert is printed and answered from the next
        /// line: the accept text or "y" accepts, anything else cancels.
        /// </summary>
        public void Settle()
        {
            while (true)
            {
                try
                {
                    if (!mainLoop.RunUntilSettled(() =>
                    {
                        EnablePages();
                        return alerts.Count > 0;
                    }))
                    {
                        output.WriteLine("(still busy)");
                        return;
                    }
                }
                catch (Exception e)
                {
                    // An exception from posted work is printed and settling goes on, where on a
                    // phone an unhandled exception ends the app.
                    output.WriteLine($"error: {e.GetBaseException().Message}");
                    continue;
                }

                if (alerts.Count == 0)
                {
                    return;
                }

                var alert = alerts.Dequeue();
                output.WriteLine($"alert: {alert.Title} {alert.Message} [{string.Join(" / ", new[] { alert.Accept, alert.Cancel }.Where(x => x != null))}]");
                var answer = input.ReadLine()?.Trim();
                // The typed line stands in for the person's tap: an alert without accept text
                // always gets false, as does end of input, where ReadLine gives null.
                alert.SetResult(alert.Accept != null && (answer == alert.Accept || answer == "y"));
            }
        }

        /// <summary>
        /// Pages on a phone are shown by the platform; only then do their alerts reach it.
        /// </summary>
        private void EnablePages()
        {
            foreach (var page in Descendants(App).OfType<Page>().Concat(App.MainPage.Navigation.ModalStack))
            {
                // Every page in the logical tree and every modal page is enabled, unselected tabs
                // included, where a phone enables a page once its renderer is made.
                page.IsPlatformEnabled = true;
            }
        }

        public static IEnumerable<Element> Descendants(Element element)
            => ((IElementController)element).LogicalChildren.SelectMany(x => new[] { x }.Concat(Descendants(x)));

        public string Render()
        {
            var screen = new StringBuilder();
            actions.Clear();
            var page = CurrentPage;
            var tabs = Tabs;
            if (tabs != null)
            {
                screen.AppendLine("tabs: " + string.Join(" | ", tabs.Children.Select((x, i) => $"{(x == tabs.CurrentPage ? "*" : string.Empty)}{i} {x.Title}")));
            }

            screen.AppendLine($"== {page.GetType().Name} {page.Title}");
            Render(page, screen);
            return screen.ToString();
        }

        private void Render(Element element, StringBuilder screen)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }

            void Add(string text, Action<string> action)
            {
                screen.AppendLine($"[{actions.Count}] {text}");
                actions.Add(action);
            }

            // Only these kinds of element are printed or numbered; any other view shows just its
            // logical children, so a control of another kind can't be acted on here.
            switch (element)
            {
                case Label label when !string.IsNullOrEmpty(label.Text):
                    screen.AppendLine(label.Text);
                    break;
                case Entry entry:
                    Add($"entry {entry.Placeholder}: {(entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text)}", text => entry.Text = text);
                    break;
                case Button button:
                    Add($"button {button.Text}", text => button.SendClicked());
                    break;
                case Switch toggle:
                    Add($"switch {(toggle.IsToggled ? "on" : "off")}", text => toggle.IsToggled = !toggle.IsToggled);
                    break;
                case Image image when image.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
                    var tap = image.GestureRecognizers.OfType<TapGestureRecognizer>().First();
                    Add($"image {(image.Source as FileImageSource)?.File ?? image.Source?.ToString()} {tap.CommandParameter}", text => tap.SendTapped(image));
                    break;
                case WebView webView:
                    screen.AppendLine($"web: {(webView.Source as HtmlWebViewSource)?.Html ?? (webView.Source as UrlWebViewSource)?.Url}");
                    break;
                case ListView list:
                    for (var i = 0; i < list.TemplatedItems.Count; i++)
                    {
                        var index = i;
                        var cell = list.TemplatedItems[i];
                        Add($"row {(cell as TextCell)?.Text} {(cell as TextCell)?.Detail}", text => list.NotifyRowTapped(index, cell));
                        Render(cell, screen);
                    }

                    return;
            }

            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                Render(child, screen);
            }
        }
    }
}
