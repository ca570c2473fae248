/*
 * Bindable row for one channel's notification preference, holding its switch state, its visibility
 * and the command raised on toggling.
 */
namespace EvvaZo.Speedy.ViewModels
{
    using System.Windows.Input;

    using Protocol.Model.Data;

    using Xamarin.Forms;

    internal class PreferenceViewModel : BindableBase
    {
        private bool isActive;

        private ICommand toggledCommand;

        private bool isVisible;

        public PreferenceViewModel(ChannelType channelType, string imageResource)
        {
            this.ChannelType = channelType;
            this.Image = ImageSource.FromResource(imageResource);

            // A channel counts as active until a refresh finds a stored preference for it.
            this.IsActive = true;
        }

        public ChannelType ChannelType { get; }

        public string Name => this.ChannelType.ToString();

        public ImageSource Image { get; set; }

        public bool IsActive
        {
            get => this.isActive;

            set => this.SetProperty(ref this.isActive, value);
        }

        /// <summary>
        /// Starts false, since the constructor never sets it; PreferencePageViewModel turns it on
        /// during a refresh.
        /// </summary>
        public bool IsVisible
        {
            get => this.isVisible;

            set => this.SetProperty(ref this.isVisible, value);
        }

        public ICommand ToggledCommand
        {
            get => this.toggledCommand;

            set => this.SetProperty(ref this.toggledCommand, value);
        }
    }
}
