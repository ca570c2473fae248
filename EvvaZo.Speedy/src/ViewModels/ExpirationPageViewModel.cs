/*
 * View model of the expiration tab. RefreshExpirations fetches every subscription through the
 * exception-intercepting expiration service on a background thread and wraps each in an
 * ExpirationViewModel. It then replaces the contents of Expirations after the await. Each item
 * gets an avatar URL built from the configured base image URL, a text with the expiry date, and a
 * count of days left that never goes below zero.
 */
namespace EvvaZo.Speedy.ViewModels
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;

    using Helpers;

    using Logic;

    using Physical;

    using Protocol.Logic;
    using Protocol.Model.Data;

    using Xamarin.Forms;

    /// <summary>
    /// Lists the account's subscriptions with their expiry date and the days left.
    /// </summary>
    internal class ExpirationPageViewModel : BindableBase
    {
        private readonly IExpirationService expirationService;

        private readonly IConfigurationService configurationService;

        private bool isBusy;

        public ExpirationPageViewModel()
        {
            var configurationDataAccess = new ConfigurationDataAccess();

            this.expirationService = new ExpirationServiceWithExceptionInterception(
                new ExpirationService(new RestHelper(), configurationDataAccess));

            this.configurationService = new ConfigurationService(configurationDataAccess);
        }

        public ObservableCollection<ExpirationViewModel> Expirations { get; } = new ObservableCollection<ExpirationViewModel>();

        public bool IsBusy
        {
            get => this.isBusy;

            set => this.SetProperty(ref this.isBusy, value);
        }

        public async Task RefreshExpirations()
        {
            var baseImageUrl = this.configurationService.GetBaseImageUrl().Value;

            // Task.Run keeps the request off the calling thread, and ?. turns a missing Value into
            // a null list. Example: base B and avatar a.png give B/EvvaZoFiles/uploadfiles/a.png.
            var expirations = await Task.Run(() => this.expirationService.GetAll().Value?
                .Select(x => new ExpirationViewModel(x, baseImageUrl + "/EvvaZoFiles/uploadfiles/" + x.Avatar))
                .ToList());

            // A failed request keeps what is listed.
            if (expirations == null)
            {
                return;
            }

            // The list is cleared only once a new one exists, so Expirations is never left
            // half-filled by a failure.
            this.Expirations.Clear();
            expirations.ForEach(this.Expirations.Add);
        }
    }

    /// <summary>
    /// One subscription; BrowseCommand opens its page.
    /// </summary>
    internal class ExpirationViewModel
    {
        public ExpirationViewModel(Expiration expiration, string avatarUrl)
        {
            this.Name = expiration.Name;
            this.Avatar = AvatarHelper.GetAvatarImage(avatarUrl, "EvvaZo.Speedy.Resources.images.app-logo.png");
            this.Text = expiration.Date.HasValue ? $"到期日：{expiration.Date:yyyy/MM/dd}" : string.Empty;
            // Only dates are compared, and the result is clamped at zero: yesterday shows 0, and
            // two days ahead shows 2.
            this.LeftDaysText = expiration.Date.HasValue ? $"剩餘 {Math.Max(0, (expiration.Date.Value.Date - DateTime.Today).Days)} 天" : string.Empty;
            // The URL is parsed only when the command runs, not when the item is built.
            this.BrowseCommand = new Command(() => Device.OpenUri(new Uri(expiration.Url)));
        }

        public string Name { get; }

        public ImageSource Avatar { get; }

        public string Text { get; }

        public string LeftDaysText { get; }

        public ICommand BrowseCommand { get; }
    }
}
