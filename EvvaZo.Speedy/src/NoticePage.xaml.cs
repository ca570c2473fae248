/*
 * Code-behind of the notice tab. It shows a channel list and five panels, each with one channel's
 * title, HTML body and update time, and only one panel is visible at a time. The constructor
 * builds the view model and four parallel arrays of controls, all in the order of PanelNames and
 * of the view model's Channels, so ShowPanel can fill panel i from channel i. OnFocus runs when
 * the tab becomes current or the app resumes. It either opens the channel named by a pending click
 * action or refreshes the channels, and Refresh then redraws whichever panel is visible. The other
 * handlers switch panels and open or close the page's dialogs.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using EvvaZo.Speedy.Helpers;
using EvvaZo.Speedy.Logic;
using EvvaZo.Speedy.Protocol.Extensions;
using EvvaZo.Speedy.Protocol.Logic;
using EvvaZo.Speedy.Protocol.Physical;
using EvvaZo.Speedy.ViewModels;
using EvvaZo.Speedy.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvvaZo.Speedy
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NoticePage : ContentPage, ITabbedPageChild, IForcibleAppearing
    {
        /// <summary>
        /// The names that the panels' CommandParameters use, in the order of Channels.
        /// </summary>
        private static readonly string[] PanelNames = { "evvazo", "subscribe", "market", "class", "namebrief" };

        private readonly IClickActionService clickActionService;

        private readonly Grid[] panels;

        private readonly Label[] titles;

        private readonly WebView[] webViews;

        private readonly Label[] dateTimes;

        public NoticePage()
        {
            clickActionService = new ClickActionService(DependencyService.Get<IClickActionValue>());

            InitializeComponent();
            BindingContext = new NoticePageViewModel();
            // Gives the view model this page, so its commands can work with the page that shows
            // it.
            ViewModel.SetBindingPage(this);
            evvazoLV.ItemsSource = ViewModel.Channels;

            // These four arrays must list their controls in the same order as PanelNames and
            // Channels, because ShowPanel takes index i to mean the same channel in each.
            panels = new[] { evvazoTV, subscribeTV, marketTV, classTV, namebriefTV };
            titles = new[] { evvazoTitle, subscribeTitle, marketTitle, classTitle, namebriefTitle };
            webViews = new[] { evvazoWB, subscribeWB, marketWB, classWB, namebriefWB };
            dateTimes = new[] { evvazoDateTime, subscribeDateTime, marketDateTime, classDateTime, namebriefDateTime };
        }

        private NoticePageViewModel ViewModel => (NoticePageViewModel)BindingContext;

        /// <summary>
        /// A pending click action (a push topic key) opens its channel; otherwise the channels are
        /// refreshed.
        /// </summary>
        public async void OnFocus()
        {
            // The value is the pending topic key, or empty when no notice is waiting.
            var topic = clickActionService.GetValue().Value;
            if (!string.IsNullOrEmpty(topic))
            {
                var channelType = topic.GetChannelType();
                // The matching channel goes to the same command that a list tap runs, and the
                // refresh below is skipped in this case.
                ViewModel.ItemTappedCommand.Execute(ViewModel.Channels.Single(x => x.Type == channelType));

                return;
            }

            await Refresh();
        }

        public void Appear()
            => OnFocus();

        private async Task Refresh()
        {
            await ViewModel.RefreshChannels();

            updatetimeTV.Text = $"最後更新時間:{DateTime.Now:yyyy/MM/dd HH:mm:ss}";
            // The empty-state image shows only when every channel's body is null or empty.
            emptyIV.IsVisible = ViewModel.Channels.All(x => string.IsNullOrEmpty(x.Body));
            // Refills the panel that is visible now, so new content appears without changing the
            // selection. Example: if marketTV is visible, FindIndex gives 2 and panel 2 is filled
            // again from Channels[2].
            ShowPanel(Array.FindIndex(panels, x => x.IsVisible));
        }

        /// <summary>
        /// Shows the panel at index, filled from the channel at the same place in Channels, and
        /// hides the others.
        /// </summary>
        private void ShowPanel(int index)
        {
            var channel = ViewModel.Channels[index];
            titles[index].Text = channel.Name;
            // The body goes through the HTML repairman before the WebView gets it, as notice
            // content does in NoticeDetailViewModel.
            webViews[index].Source = new HtmlWebViewSource { Html = HtmlRepairman.Instance.Repair(channel.Body) };
            dateTimes[index].Text = channel.UpdateTime.ToString("yyyy/MM/dd HH:mm");

            // Exactly one panel is left visible, and Refresh relies on this to find the current
            // index.
            for (var i = 0; i < panels.Length; i++)
            {
                panels[i].IsVisible = i == index;
            }
        }

        private void OnItemTapped(object sender, ItemTappedEventArgs e)
            => ViewModel.ItemTappedCommand.Execute(e.Item);

        private void EvvazoClick(object sender, EventArgs e) => ShowPanel(0);

        private void SubscribeClick(object sender, EventArgs e) => ShowPanel(1);

        private void MarketClick(object sender, EventArgs e) => ShowPanel(2);

        private void ClassClick(object sender, EventArgs e) => ShowPanel(3);

        private void NamebriefClick(object sender, EventArgs e) => ShowPanel(4);

        /// <summary>
        /// The tap's parameter is a panel name, and its position in PanelNames picks the panel:
        /// "market" gives 2.
        /// </summary>
        private void NextSubscribe(object sender, EventArgs e)
            => ShowPanel(Array.IndexOf(PanelNames, ((TappedEventArgs)e).Parameter));

        private void NextMarket(object sender, EventArgs e)
            => NextSubscribe(sender, e);

        private async void RefreshClick(object sender, EventArgs e)
            => await Refresh();

        /// <summary>
        /// "market" names the dialog of the trading signals; the others the subscription dialog.
        /// </summary>
        private void PrefereceVisible(object sender, EventArgs e)
        {
            // Calling Equals on the literal compares it with the parameter object, so a null or
            // non-string parameter counts as not market.
            var isMarket = "market".Equals(((TappedEventArgs)e).Parameter);
            prefereceDialog.IsVisible = isMarket;
            listDialog.IsVisible = !isMarket;
        }

        /// <summary>
        /// The chained assignment closes both dialogs.
        /// </summary>
        private void PreferenceClose(object sender, EventArgs e)
            => listDialog.IsVisible = prefereceDialog.IsVisible = false;

        private void ShareOpen(object sender, EventArgs e)
            => shareDialog.IsVisible = true;

        private void ShareClose(object sender, EventArgs e)
            => shareDialog.IsVisible = false;

        private void AddSubscribe(object sender, EventArgs e)
            => addsubDialog.IsVisible = true;

        private void EvvazoAlways(object sender, EventArgs e)
            => addsubDialog.IsVisible = false;
    }
}
