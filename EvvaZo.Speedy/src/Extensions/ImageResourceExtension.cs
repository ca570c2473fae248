/*
 * XAML markup extension that turns Source, its content property, into an image loaded from the
 * embedded resource of that name.
 */
namespace EvvaZo.Speedy.Extensions
{
    using System;

    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [ContentProperty("Source")]
    public class ImageResourceExtension : IMarkupExtension
    {
        public string Source { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // Without a Source nothing is loaded and the target receives null.
            if (this.Source == null)
            {
                return null;
            }

            return ImageSource.FromResource(this.Source);
        }
    }
}
