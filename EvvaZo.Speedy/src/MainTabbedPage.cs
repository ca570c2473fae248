using EvvaZo.Speedy.Views;
using Xamarin.Forms;

namespace EvvaZo.Speedy
{
    /// <summary>
    /// The three tabs, each page in a NavigationPage of its own; the tab that becomes current gets
    /// OnFocus.
    /// </summary>
    public class MainTabbedPage : TabbedPage
    {
        public MainTabbedPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);

            Children.Add(new NavigationPage(new NoticePage()) { Title = "通知" });
            var expirationPage = new ExpirationPage();
            Children.Add(new NavigationPage(expirationPage) { Title = expirationPage.Title });
            Children.Add(new NavigationPage(new PreferencePage()) { Title = "設定" });
        }

        protected override void OnCurrentPageChanged()
        {
            base.OnCurrentPageChanged();
            ((CurrentPage as NavigationPage)?.RootPage as ITabbedPageChild)?.OnFocus();
        }
    }
}
