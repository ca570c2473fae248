/*
 * Drives the notification preference list: five fixed channel rows whose switches are loaded from
 * stored preferences and sent to the server when toggled, plus a logout flow. RefreshPreferences
 * applies the loaded states, attaches one shared toggled command to each row and reveals the rows.
 * The toggled command and the reverts it performs share the isProgrammingToggle flag, so a switch
 * flipped back by code is not sent again.
 */
namespace EvvaZo.Speedy.ViewModels
{
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;

    using Extensions;

    using Logic;

    using Model.Results;

    using Physical;

    using Protocol.Extensions;
    using Protocol.Logic;
    using Protocol.Model.Data;
    using Protocol.Physical;

    using Xamarin.Forms;

    internal class PreferencePageViewModel : BindableBase
    {
        private readonly IDeviceService deviceService;

        private readonly IPreferenceService preferenceService;

        private readonly ILoginService loginService;

        private ICommand toggledCommand;

        private ICommand logoutCommand;

        /// <summary>
        /// True between a programmatic revert of a row's IsActive and the next toggled command
        /// call, which it makes return without doing anything.
        /// </summary>
        private bool isProgrammingToggle;

        private bool isBusy;

        public PreferencePageViewModel()
        {
            this.deviceService = new DeviceService(DependencyService.Get<IDevice>());

            var restHelper = new RestHelper();
            var configurationDataAccess = new ConfigurationDataAccess();

            this.preferenceService = new PreferenceServiceWithExceptionInterception(
                new PreferenceService(restHelper, configurationDataAccess, new NoticePreferenceDataAccess()));

            this.loginService = new LoginServiceWithExceptionInterception(
                new LoginService(restHelper, configurationDataAccess, DependencyService.Get<IFirebaseInstanceId>()));

            this.Preferences = CreatePreferences();
        }

        public ObservableCollection<PreferenceViewModel> Preferences { get; }

        public bool IsBusy
        {
            get => this.isBusy;

            set => this.SetProperty(ref this.isBusy, value);
        }

        /// <summary>
        /// Both commands are created on first access and then reused.
        /// </summary>
        public ICommand LogoutCommand => this.logoutCommand ?? (this.logoutCommand = this.CreateLogoutCommand());

        private ICommand ToggledCommand => this.toggledCommand ?? (this.toggledCommand = this.CreateToggledCommand());

        public async Task RefreshPreferences()
        {
            var isNetworkAvailable = this.deviceService.NetworkConnection.IsSuccess;

            // Offline the preferences come from local data only; a null result leaves every row's
            // switch as it was.
            var preferences = await Task.Run(() => this.preferenceService.GetBy(localOnly: !isNetworkAvailable).Value);

            foreach (var item in this.Preferences)
            {
                var channelType = item.ChannelType.GetTypeName();

                // Matched by channel type name string; SingleOrDefault throws if two preferences
                // share a type.
                var preference = preferences?.SingleOrDefault(x => x.ChannelType.Equals(channelType));

                if (preference != null)
                {
                    item.IsActive = preference.IsActive;
                }

                // On the first refresh IsActive is applied while the row still has no command, so
                // loading stored states raises no toggled command; later refreshes keep the same
                // command.
                if (item.ToggledCommand == null)
                {
                    item.ToggledCommand = this.ToggledCommand;
                }

                // Rows start hidden and become visible once the first refresh has applied their
                // states.
                if (item.IsVisible == false)
                {
                    item.IsVisible = true;
                }
            }
        }

        private static ObservableCollection<PreferenceViewModel> CreatePreferences() => new ObservableCollection<PreferenceViewModel>
        {
            new PreferenceViewModel(ChannelType.飆股通知, "EvvaZo.Speedy.Resources.images.item-01.png"),
            new PreferenceViewModel(ChannelType.百寶箱通知, "EvvaZo.Speedy.Resources.images.item-02.png"),
            new PreferenceViewModel(ChannelType.社團通知, "EvvaZo.Speedy.Resources.images.item-03.png"),
            new PreferenceViewModel(ChannelType.停損停利通知, "EvvaZo.Speedy.Resources.images.item-04.png"),
            new PreferenceViewModel(ChannelType.好康通知, "EvvaZo.Speedy.Resources.images.item-05.png")
        };

        private ICommand CreateLogoutCommand()
        {
            return
                new Command(
                    async () =>
                    {
                        var decision = await this.page.DisplayAlertWithoutTitle(
                            message: "真的要登出？",
                            accept: "是的",
                            cancel: "不是");

                        if (!decision)
                        {
                            return;
                        }

                        // Logout needs the network; offline the user is told and Logout is not
                        // called.
                        if (!this.deviceService.NetworkConnection.IsSuccess)
                        {
                            await this.page.DisplayAlertWithoutTitle(
                                message: "未連接至網路",
                                cancel: "我知道了");

                            return;
                        }

                        await Task.Run(() => this.loginService.Logout(forcibly: false));

                        // Same page-stack reset as the forced logout in NoticePageViewModel: the
                        // login page goes before the root and the stack is popped to it.
                        var tabbedPage = (TabbedPage)this.page.Parent.Parent;
                        tabbedPage.Navigation.InsertPageBefore(new LoginPage(), tabbedPage.Navigation.NavigationStack[0]);
                        await tabbedPage.Navigation.PopToRootAsync();
                    });
        }

        private ICommand CreateToggledCommand()
            => new Command<PreferenceViewModel>(
                async item =>
                {
                    // This call comes from a revert below, so it only clears the flag.
                    if (this.isProgrammingToggle)
                    {
                        this.isProgrammingToggle = false;

                        return;
                    }

                    if (!this.deviceService.NetworkConnection.IsSuccess)
                    {
                        await this.page.DisplayAlertWithoutTitle(
                            message: "未連接至網路",
                            cancel: "我知道了");

                        // The flag is set before IsActive is flipped back, so the toggled command
                        // the flip is expected to raise is skipped rather than sent.
                        this.isProgrammingToggle = true;
                        item.IsActive = !item.IsActive;

                        return;
                    }

                    // item.IsActive already holds the new switch state, which is sent as is.
                    var serviceResult = await Task.Run(() => this.preferenceService.Switch(item.ChannelType, item.IsActive));

                    if (!serviceResult.IsSuccess)
                    {
                        await this.page.DisplayAlertWithoutTitle(
                            message: $"更新失敗（'{serviceResult.Message}'）",
                            cancel: "我知道了");

                        // A failed update restores the previous state the same way.
                        this.isProgrammingToggle = true;
                        item.IsActive = !item.IsActive;
                    }
                });
    }
}
