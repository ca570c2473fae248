/*
 * Shows expirations in a tab and refreshes them whenever the tab gains focus or is forced to
 * appear. If a click action value is pending, focus instead moves the parent tabbed page to its
 * first tab without refreshing.
 */
using System;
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
    public partial class ExpirationPage : ContentPage, ITabbedPageChild, IForcibleAppearing
    {
        private readonly IClickActionService clickActionService;

        public ExpirationPage()
        {
            clickActionService = new ClickActionService(DependencyService.Get<IClickActionValue>());

            InitializeComponent();
            // ViewModel casts BindingContext, so this call comes after InitializeComponent has
            // built the page.
            ViewModel.SetBindingPage(this);
        }

        private ExpirationPageViewModel ViewModel => (ExpirationPageViewModel)BindingContext;

        public async void OnFocus()
        {
            // A non-empty peeked value means a click action is waiting, so the first tab takes
            // over.
            if (!string.IsNullOrEmpty(clickActionService.PeekValue().Value))
            {
                // Assumes this page sits two levels below a TabbedPage; the cast throws otherwise.
                var tabbedPage = (TabbedPage)Parent.Parent;
                tabbedPage.CurrentPage = tabbedPage.Children[0];

                return;
            }

            var viewModel = ViewModel;
            // The busy indicator is shown only when the list is null or empty, so existing items
            // refresh quietly.
            if (viewModel.Expirations.IsNullOrEmpty())
            {
                await viewModel.RefreshExpirations().RunIntercepted(() => viewModel.IsBusy = true,
                    () => viewModel.IsBusy = false);
            }
            else
            {
                await viewModel.RefreshExpirations();
            }
        }

        /// <summary>
        /// Runs the async OnFocus without awaiting it.
        /// </summary>
        public void Appear() 
            => OnFocus();
    }
}
