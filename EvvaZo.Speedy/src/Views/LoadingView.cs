/*
 * A view that shows an activity indicator above a label and hides itself when IsLoading is false.
 * The indicator's IsRunning, the label's Text and the view's own IsVisible are all bound to this
 * view's bindable properties, with the view itself as source. Setting or binding IsLoading and
 * Text therefore drives all three.
 */
namespace EvvaZo.Speedy.Views
{
    using Xamarin.Forms;

    /// <summary>
    /// An activity indicator over a text, shown while IsLoading.
    /// </summary>
    public class LoadingView : ContentView
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(LoadingView));

        public static readonly BindableProperty IsLoadingProperty =
            BindableProperty.Create(nameof(IsLoading), typeof(bool), typeof(LoadingView));

        public LoadingView()
        {
            var indicator = new ActivityIndicator();
            indicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding(nameof(IsLoading), source: this));

            var label = new Label();
            label.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));

            this.Content = new StackLayout { Children = { indicator, label } };
            // IsLoading defaults to false, so a new view starts hidden.
            this.SetBinding(IsVisibleProperty, new Binding(nameof(IsLoading), source: this));
        }

        public string Text
        {
            get => (string)this.GetValue(TextProperty);
            set => this.SetValue(TextProperty, value);
        }

        public bool IsLoading
        {
            get => (bool)this.GetValue(IsLoadingProperty);
            set => this.SetValue(IsLoadingProperty, value);
        }
    }
}
