/*
 * View model of the sign-in page. Password, Facebook and Google sign-ins all end in SignIn. SignIn
 * reads the Firebase token and the device id on a background thread and passes them to the chosen
 * login call. On success it saves the returned user key and the token, then swaps LoginPage for
 * MainTabbedPage in the navigation stack. Facebook sign-in runs in a pushed web page whose loads
 * NavigatingCommand and NavigatedCommand follow. Google sign-in uses the Xamarin.Auth presenter.
 * Each path first checks the network and shows an alert when offline.
 */
namespace EvvaZo.Speedy.ViewModels
{
    using System;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;
    using System.Windows.Input;

    using Extensions;

    using Logic;

    using Model.Results;

    using Physical;

    using Protocol.Logic;
    using Protocol.Model.Data;
    using Protocol.Physical;

    using Xamarin.Auth;
    using Xamarin.Auth.Presenters;
    using Xamarin.Forms;

    /// <summary>
    /// Signs in by password, Facebook or Google, then puts the main tabs in LoginPage's place.
    /// </summary>
    internal class LoginPageViewModel : BindableBase
    {
        private const string FacebookRedirectUrl = "https://www.facebook.com/connect/login_success.html";

        /// <summary>
        /// Captures everything after access_token= up to the next ampersand. The capture is still
        /// escaped and is unescaped before use.
        /// </summary>
        private static readonly Regex AccessTokenRegex = new Regex("access_token=([^&]+)");

        private readonly ILoginService loginService;

        private readonly IConfigurationService configurationService;

        private readonly IFirebaseService firebaseService;

        private readonly IDeviceService deviceService;

        private string username;

        private string password;

        private string oAuthUrl;

        private bool isBusy;

        private ICommand loginCommand;

        private ICommand facebookLoginCommand;

        private ICommand googleLoginCommand;

        private ICommand navigatingCommand;

        private ICommand navigatedCommand;

        public LoginPageViewModel()
        {
            var restHelper = new RestHelper();
            var configurationDataAccess = new ConfigurationDataAccess();
            var firebaseInstanceId = DependencyService.Get<IFirebaseInstanceId>();

            this.loginService = new LoginServiceWithExceptionInterception(
                new LoginService(restHelper, configurationDataAccess, firebaseInstanceId));

            this.configurationService = new ConfigurationService(configurationDataAccess);

            this.firebaseService = new FirebaseService(firebaseInstanceId);

            this.deviceService = new DeviceService(DependencyService.Get<IDevice>());
        }

        public string Username
        {
            get => this.username;

            set => this.SetProperty(ref this.username, value);
        }

        public string Password
        {
            get => this.password;

            set => this.SetProperty(ref this.password, value);
        }

        public string OAuthUrl
        {
            get => this.oAuthUrl;

            set => this.SetProperty(ref this.oAuthUrl, value);
        }

        public bool IsBusy
        {
            get => this.isBusy;

            set => this.SetProperty(ref this.isBusy, value);
        }

        /// <summary>
        /// Each command is created the first time it is read and reused after that.
        /// </summary>
        public ICommand LoginCommand => this.loginCommand ?? (this.loginCommand = new Command(async () =>
            await this.SignIn((token, deviceId) => this.loginService.Login(this.Username, this.Password, token, deviceId))));

        /// <summary>
        /// Opens the Facebook dialog in FacebookLoginPage; NavigatedCommand reads its redirect.
        /// </summary>
        public ICommand FacebookLoginCommand => this.facebookLoginCommand ?? (this.facebookLoginCommand = new Command(async () =>
        {
            if (await this.AlertIfOffline())
            {
                return;
            }

            var clientId = this.configurationService.GetFacebookClientId().Value;
            // response_type=token asks for the token itself in the redirect address, which
            // NavigatedCommand then reads.
            this.OAuthUrl = "https://www.facebook.com/dialog/oauth?response_type=token"
                + $"&client_id={Uri.EscapeDataString(clientId)}&redirect_uri={Uri.EscapeDataString(FacebookRedirectUrl)}";

            await this.page.Navigation.PushAsync(new FacebookLoginPage(this));
        }));

        public ICommand NavigatingCommand => this.navigatingCommand ?? (this.navigatingCommand = new Command(() => this.IsBusy = true));

        /// <summary>
        /// A navigated address that carries access_token ends the Facebook dialog and signs in with it.
        /// </summary>
        public ICommand NavigatedCommand => this.navigatedCommand ?? (this.navigatedCommand = new Command<string>(async url =>
        {
            this.IsBusy = false;

            // Addresses without access_token leave the dialog open and do nothing.
            if (!AccessTokenRegex.Match(url, out var match))
            {
                return;
            }

            // FacebookLoginPage took over the binding page; LoginPage is the one beneath it.
            var facebookLoginPage = this.page;
            var navigation = facebookLoginPage.Navigation;
            // The binding page goes back to LoginPage before the pop, because SignIn's alerts and
            // navigation use this.page. Example: for the stack [LoginPage, FacebookLoginPage],
            // Count is 2 and index 0 is chosen.
            this.SetBindingPage(navigation.NavigationStack[navigation.NavigationStack.Count - 2]);
            await navigation.PopAsync();

            var accessToken = Uri.UnescapeDataString(match.Groups[1].Value);
            await this.SignIn((token, deviceId) => this.loginService.FbLogin(accessToken, token, deviceId));
        }));

        /// <summary>
        /// Presents Google's sign-in; the authenticator completes with the account's access token.
        /// </summary>
        public ICommand GoogleLoginCommand => this.googleLoginCommand ?? (this.googleLoginCommand = new Command(async () =>
        {
            if (await this.AlertIfOffline())
            {
                return;
            }

            var oAuth = this.configurationService.GetGoogleOAuth(Device.RuntimePlatform).Value;
            // The authenticator is created with no client secret and with the native UI flag set.
            var authenticator = new OAuth2Authenticator(oAuth.ClientId, null, oAuth.Scope, new Uri(oAuth.AuthorizeUrl),
                new Uri(oAuth.RedirectUrl), new Uri(oAuth.AccessTokenUrl), isUsingNativeUI: true);

            authenticator.Completed += async (sender, e) =>
            {
                // A sign-in that is cancelled or not authenticated does nothing.
                if (e.IsAuthenticated)
                {
                    var accessToken = e.Account.Properties["access_token"];
                    await this.SignIn((token, deviceId) => this.loginService.GoogleLogin(accessToken, token, deviceId));
                }
            };

            AuthenticationState.Authenticator = authenticator;
            new OAuthLoginPresenter().Login(authenticator);
        }));

        private async Task<bool> AlertIfOffline()
        {
            // Returns false when connected, so callers go on. It returns true after showing the
            // alert, so callers stop.
            if (this.deviceService.NetworkConnection.IsSuccess)
            {
                return false;
            }

            await this.page.DisplayAlertWithoutTitle(
                message: "未連接至網路",
                cancel: "我知道了");

            return true;
        }

        /// <summary>
        /// Signs in with the push token and device id, keeps the key and token, and puts the main
        /// tabs in LoginPage's place; a failure shows the result's message.
        /// </summary>
        private async Task SignIn(Func<string, string, ServiceResult<int, string>> login)
        {
            if (await this.AlertIfOffline())
            {
                return;
            }

            // Declared outside the lambda, so the token fetched on the background thread can be
            // saved after success.
            var token = string.Empty;
            // IsBusy is set before the background work starts and cleared after it ends.
            var serviceResult = await Task.Run(() =>
            {
                token = this.firebaseService.GetToken().Value;
                return login(token, this.deviceService.DeviceId.Value);
            }).RunIntercepted(before: () => this.IsBusy = true, after: () => this.IsBusy = false);

            // The key and token are saved only on success. A failure shows the result's Message.
            if (!serviceResult.IsSuccess)
            {
                await this.page.DisplayAlertWithoutTitle(
                    message: serviceResult.Message,
                    cancel: "我知道了");

                return;
            }

            // Value2 of the login result is saved as the user key, and Value1 is not used here.
            this.configurationService.SaveUserKey(serviceResult.Value2);
            this.configurationService.SaveToken(new Token(token, DateTime.Now));

            // The main tabs go in beneath LoginPage and LoginPage is popped, so the stack no
            // longer holds the sign-in page.
            this.page.Navigation.InsertPageBefore(new MainTabbedPage(), this.page);
            await this.page.Navigation.PopAsync();
        }
    }
}
