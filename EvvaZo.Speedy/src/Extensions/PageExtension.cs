/*
 * Shows alerts with an empty title on a page, in a one-button form and in a two-button form whose
 * task yields true when the accept button is chosen.
 */
namespace EvvaZo.Speedy.Extensions
{
    using System.Threading.Tasks;

    using Xamarin.Forms;

    internal static class PageExtension
    {
        public static Task DisplayAlertWithoutTitle(this Page me, string message, string cancel)
        {
            return me.DisplayAlert(string.Empty, message, cancel);
        }

        public static Task<bool> DisplayAlertWithoutTitle(this Page me, string message, string accept, string cancel)
        {
            return me.DisplayAlert(string.Empty, message, accept, cancel);
        }
    }
}
