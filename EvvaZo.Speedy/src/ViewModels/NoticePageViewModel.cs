/*
 * Drives the notice channel list: five fixed channel rows whose summary text, unread counts and
 * update times are refreshed, and a detail page opened on tap. RefreshChannels checks
 * authorization when online and forces a logout to the login page on failure, then syncs the push
 * token and loads channel summaries, local-only when offline. A tap runs under IsBusy, counts the
 * channel's notices, loads a first batch and pushes the detail page.
 */
namespace EvvaZo.Speedy.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;

    using Extensions;

    using Logic;

    using Model;
    using Model.Results;

    using Physical;

    using Protocol.Extensions;
    using Protocol.Logic;
    using Protocol.Model.Data;
    using Protocol.Physical;

    using Xamarin.Forms;

    internal class NoticePageViewModel : BindableBase
    {
        /// <summary>
        /// Target number of notices shown when a detail page first opens; GetNoticeDetails tops up
        /// short lists to this size.
        /// </summary>
        private static readonly int Limit = 10;

        private readonly INoticeService noticeService;

        private readonly IChannelService channelService;

        private readonly IDeviceService deviceService;

        private readonly IConfigurationService configurationService;

        private readonly IFirebaseService firebaseService;

        private readonly ITokenService tokenService;

        private readonly ILoginService loginService;

        private ICommand itemTappedCommand;

        private bool isBusy;

        public NoticePageViewModel()
        {
            // One RestHelper and one set of data-access objects are shared by the services built
            // below.
            var restHelper = new RestHelper();
            var configurationDataAccess = new ConfigurationDataAccess();
            var noticeDetailDataAccess = new NoticeDetailDataAccess();
            var firebaseInstanceId = DependencyService.Get<IFirebaseInstanceId>();

            this.noticeService = new NoticeServiceWithExceptionInterception(
                new NoticeService(restHelper, configurationDataAccess, noticeDetailDataAccess));

            this.channelService = new ChannelServiceWithExceptionInterception(
                new ChannelService(configurationDataAccess, restHelper, noticeDetailDataAccess));

            this.deviceService = new DeviceService(DependencyService.Get<IDevice>());

            this.configurationService = new ConfigurationService(configurationDataAccess);

            this.firebaseService = new FirebaseService(firebaseInstanceId);

            this.tokenService = new TokenServiceWithExceptionInterception(
                new TokenService(restHelper));

            this.loginService = new LoginServiceWithExceptionInterception(
                new LoginService(restHelper, configurationDataAccess, firebaseInstanceId));

            this.Channels = CreateChannels();
        }

        public ObservableCollection<NoticeChannelViewModel> Channels { get; }

        public bool IsBusy
        {
            get => this.isBusy;

            set => this.SetProperty(ref this.isBusy, value);
        }

        /// <summary>
        /// Created once on first access; the IsBusy check drops taps arriving while a previous tap
        /// is still being handled.
        /// </summary>
        public ICommand ItemTappedCommand => this.itemTappedCommand ?? (this.itemTappedCommand = new Command<NoticeChannelViewModel>(async item =>
        {
            if (this.IsBusy)
            {
                return;
            }

            await this.ItemTappedCommandAction(item).RunIntercepted(before: () => this.IsBusy = true, after: () => this.IsBusy = false);
        }));

        public async Task RefreshChannels()
        {
            // Network state is read once; the same value decides the authorization check and
            // whether channels are read locally only.
            var isNetworkAvailable = this.deviceService.NetworkConnection.IsSuccess;

            // Authorization is only checked online; offline the refresh goes straight on with
            // local data.
            if (isNetworkAvailable && !await Task.Run(() => this.loginService.Authorize().IsSuccess))
            {
                await this.page.DisplayAlertWithoutTitle(
                    message: "此帳號已在其他裝置登入，即將強制登出。",
                    cancel: "我知道了");

                this.loginService.Logout(forcibly: true);

                // Expects the page's grandparent to be a TabbedPage; the cast throws otherwise.
                var tabbedPage = (TabbedPage)this.page.Parent.Parent;
                // Putting the login page before the current root and then popping to root leaves
                // it as the only page on the stack.
                tabbedPage.Navigation.InsertPageBefore(new LoginPage(), tabbedPage.Navigation.NavigationStack[0]);
                await tabbedPage.Navigation.PopToRootAsync();

                return;
            }

            // Runs before channels are loaded; it returns at once when offline.
            await Task.Run(() => this.RefreshTokenIfNecessary());

            var activeChannels = await Task.Run(() => this.channelService.GetBy(localOnly: !isNetworkAvailable).Value);

            foreach (var item in this.Channels)
            {
                // Rows are matched by type name string; a null result skips every row, keeping its
                // previous values, and SingleOrDefault throws if two summaries share a type.
                var noticeChannel = activeChannels != null
                    ? activeChannels.SingleOrDefault(x => x.Type.Equals(item.Type.GetTypeName()))
                    : null;

                if (noticeChannel == null)
                {
                    continue;
                }

                item.Body = noticeChannel.Body;
                item.UnreadCount = noticeChannel.UnreadCount;
                item.UpdateTime = noticeChannel.UpdateTime;
            }
        }

        /// <summary>
        /// Fixed order with one embedded icon per channel type; PreferencePageViewModel builds the
        /// same list.
        /// </summary>
        private static ObservableCollection<NoticeChannelViewModel> CreateChannels()
            => new ObservableCollection<NoticeChannelViewModel>
            {
                new NoticeChannelViewModel(ChannelType.飆股通知, "EvvaZo.Speedy.Resources.images.item-01.png"),
                new NoticeChannelViewModel(ChannelType.百寶箱通知, "EvvaZo.Speedy.Resources.images.item-02.png"),
                new NoticeChannelViewModel(ChannelType.社團通知, "EvvaZo.Speedy.Resources.images.item-03.png"),
                new NoticeChannelViewModel(ChannelType.停損停利通知, "EvvaZo.Speedy.Resources.images.item-04.png"),
                new NoticeChannelViewModel(ChannelType.好康通知, "EvvaZo.Speedy.Resources.images.item-05.png")
            };

        private async Task ItemTappedCommandAction(NoticeChannelViewModel channel)
        {
            var noticeDetailPage = new NoticeDetailPage();

            // noticeDetailPage.BindingContext 基於業務邏輯做一些處理之後才可以初始化
            var viewModel = new NoticeDetailPageViewModel(channel)
            {
                TotalCount = await this.GetNoticeDetailCount(channel)
            };

            noticeDetailPage.BindingContext = viewModel;

            // Details are fetched after the binding context is set; Initialize runs only for a
            // non-empty list, so an empty result leaves the page with just its count.
            var serviceResult = await this.GetNoticeDetails(channel);

            if (!serviceResult.Value.IsNullOrEmpty())
            {
                noticeDetailPage.Initialize(serviceResult.Value.GenerateNoticeDetailViewModels(channel));
            }

            await this.page.Navigation.PushAsync(noticeDetailPage);
        }

        private void RefreshTokenIfNecessary()
        {
            if (!this.deviceService.NetworkConnection.IsSuccess)
            {
                return;
            }

            var token = this.configurationService.GetToken().Value;

            var firebaseToken = this.firebaseService.GetToken().Value;

            // The server is updated only when Firebase reports a non-empty token that differs from
            // the stored one. Example: stored A, Firebase B sends B and stores it; stored B,
            // Firebase B does nothing.
            if (!string.IsNullOrEmpty(firebaseToken) && token.Value != firebaseToken)
            {
                this.UpdateToken(firebaseToken);
            }
        }

        private void UpdateToken(string firebaseToken)
        {
            var deviceId = this.deviceService.DeviceId.Value;
            var memberKey = this.configurationService.GetUserKey().Value;

            this.tokenService.Modify(token: firebaseToken, deviceId: deviceId, key: memberKey);

            // Stores the new token with the current local time after sending it with the device ID
            // and user key.
            this.configurationService.SaveToken(new Token(firebaseToken, DateTime.Now));
        }

        private async Task<int> GetNoticeDetailCount(NoticeChannelViewModel channel)
        {
            var isNetworkAvailable = this.deviceService.NetworkConnection.IsSuccess;

            return await Task.Run(() => this.noticeService.CountBy(channel.Type, localOnly: !isNetworkAvailable).Value);
        }

        /// <summary>
        /// Online, with no last notice it fetches unread ones, otherwise those after the last
        /// notice's time, and a non-empty list shorter than Limit is topped up with earlier
        /// notices. An empty online result, or being offline, falls through to everything before
        /// now, local-only when offline.
        /// </summary>
        private async Task<ServiceResult<List<NoticeDetail>>> GetNoticeDetails(NoticeChannelViewModel channel)
        {
            var isNetworkAvailable = this.deviceService.NetworkConnection.IsSuccess;

            if (isNetworkAvailable)
            {
                var last = this.noticeService.GetLastBy(channel.Type).Value;

                var serviceResult = await Task.Run(() => last == null
                    ? this.noticeService.GetUnreadsBy(channel.Type)
                    : this.noticeService.GetBy(channel.Type, after: last.Time, before: null, localOnly: false));

                if (!serviceResult.Value.IsNullOrEmpty())
                {
                    // Earlier notices are fetched only when the new list is shorter than Limit,
                    // bounded above by the first item's time.
                    var previousServiceResult = serviceResult.Value.Count < Limit
                        ? this.noticeService.GetBy(channel.Type, after: null, before: serviceResult.Value.First().Time, localOnly: false)
                        : null;

                    if (
                        previousServiceResult != null
                        && !previousServiceResult.Value.IsNullOrEmpty())
                    {
                        var index = 0;
                        while (
                            index < previousServiceResult.Value.Count
                            && serviceResult.Value.Count < Limit)
                        {
                            // The prefix increment takes items from the end of the earlier list
                            // first, each inserted at the front. Example: 3 new and 20 earlier
                            // notices insert earlier[19], then earlier[18], down to earlier[13],
                            // stopping at 10; if the earlier list is ascending by time, the result
                            // stays in time order.
                            serviceResult.Value.Insert(0, previousServiceResult.Value[previousServiceResult.Value.Count - ++index]);
                        }
                    }

                    return serviceResult;
                }
            }

            // Online this is reached only when the new-notice query returned nothing.
            return await Task.Run(() => this.noticeService.GetBy(channel.Type, after: null, before: DateTime.Now, localOnly: !isNetworkAvailable));
        }
    }
}
