/*
 * Page that loads its compiled XAML, hands itself to the given view model, then binds to that
 * model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using EvvaZo.Speedy.ViewModels;

namespace EvvaZo.Speedy
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FacebookLoginPage : ContentPage
    {
        public FacebookLoginPage(object bindingContext)
        {
            this.InitializeComponent();
            ((BindableBase)bindingContext).SetBindingPage(this);
            this.BindingContext = bindingContext;
        }
    }
}
