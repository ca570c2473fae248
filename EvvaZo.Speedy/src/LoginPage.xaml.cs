/*
 * Code-behind for the login page: once the XAML is loaded, it hands the page itself to the
 * BindableBase view model in its binding context.
 */
using EvvaZo.Speedy.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvvaZo.Speedy
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        public LoginPage()
        {
            // Loads the XAML-defined content, which has to run before the binding context is read
            // below.
            InitializeComponent();

            //Set View in BindingContext
            (BindingContext as BindableBase).SetBindingPage(this);
        }
    }
}
