using EvvaZo.Speedy.Logic;
using EvvaZo.Speedy.Physical;
using EvvaZo.Speedy.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvvaZo.Speedy
{
    /// <summary>
    /// The start that the platform calls: LoginPage without a stored key, else the main tabs.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();

            var userKey = new ConfigurationService(new ConfigurationDataAccess()).GetUserKey().Value;
            MainPage = new NavigationPage(string.IsNullOrEmpty(userKey) ? (Page)new LoginPage() : new MainTabbedPage());
        }

        /// <summary>
        /// The current tab's page appears again, so it picks up a tapped push notice.
        /// </summary>
        protected override void OnResume()
        {
            var tabbedPage = ((NavigationPage)MainPage).CurrentPage as TabbedPage;
            ((tabbedPage?.CurrentPage as NavigationPage)?.CurrentPage as IForcibleAppearing)?.Appear();
        }
    }
}
