/*
 * A view cell that paints its content view's background with TransparentColor. It paints both when
 * the color property changes and each time the cell appears.
 */
namespace EvvaZo.Speedy.Views
{
    using Xamarin.Forms;

    /// <summary>
    /// A ViewCell whose background is TransparentColor.
    /// </summary>
    public class TransparentViewCell : ViewCell
    {
        public static readonly BindableProperty TransparentColorProperty =
            BindableProperty.Create(nameof(TransparentColor), typeof(Color), typeof(TransparentViewCell), Color.Transparent,
                propertyChanged: (bindable, oldValue, newValue) => ((TransparentViewCell)bindable).Paint());

        /// <summary>
        /// How the platform highlights a selected row; "None" shows no highlight.
        /// </summary>
        public string SelectionStyle { get; set; }

        public Color TransparentColor
        {
            get => (Color)this.GetValue(TransparentColorProperty);
            set => this.SetValue(TransparentColorProperty, value);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            this.Paint();
        }

        private void Paint()
        {
            // View can still be null when the color is set before the content, and the later
            // OnAppearing call then paints it.
            if (this.View != null)
            {
                this.View.BackgroundColor = this.TransparentColor;
            }
        }
    }
}
