/*
 * Code-behind of the preferences tab, whose PreferencePageViewModel gets this page through
 * SetBindingPage. When the tab is focused or the app resumes with a click action pending, it
 * switches to the first tab instead. Otherwise it reloads the preferences with IsBusy set for the
 * duration.
 */
using EvvaZo.Speedy.Extensions;
using EvvaZo.Speedy.Logic;
using EvvaZo.Speedy.Protocol.Logic;
using EvvaZo.Speedy.Protocol.Physical;
using EvvaZo.Speedy.ViewModels;
using EvvaZo.Speedy.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvvaZo.Speedy
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PreferencePage : ContentPage, ITabbedPageChild, IForcibleAppearing
    {
        private readonly IClickActionService clickActionService;

        public PreferencePage()
        {
            clickActionService = new ClickActionService(DependencyService.Get<IClickActionValue>());

            InitializeComponent();
            // The binding context is set by InitializeComponent, so this call must come after it.
            ViewModel.SetBindingPage(this);
        }

        private PreferencePageViewModel ViewModel => (PreferencePageViewModel)BindingContext;

        public async void OnFocus()
        {
            // A pending click action belongs to the notice tab.
            if (!string.IsNullOrEmpty(clickActionService.PeekValue().Value))
            {
                // As MainTabbedPage builds the tabs, Parent is the wrapping NavigationPage and its
                // Parent is the TabbedPage. Children[0] is the notice tab.
                var tabbedPage = (TabbedPage)Parent.Parent;
                tabbedPage.CurrentPage = tabbedPage.Children[0];

                return;
            }

            var viewModel = ViewModel;
            // IsBusy is set before the refresh starts and cleared after it ends.
            await viewModel.RefreshPreferences().RunIntercepted(() => viewModel.IsBusy = true,
                () => viewModel.IsBusy = false);
        }

        public void Appear()
            => OnFocus();
    }
}
