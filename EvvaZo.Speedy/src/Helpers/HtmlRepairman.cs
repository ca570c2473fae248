/*
 * Process-wide singleton that forwards HTML repair to the platform implementation of
 * IHtmlRepairman fetched from DependencyService when Instance is initialized.
 */
namespace EvvaZo.Speedy.Helpers
{
    using Xamarin.Forms;

    internal class HtmlRepairman
    {
        public static readonly HtmlRepairman Instance = new HtmlRepairman();

        private readonly IHtmlRepairman htmlRepairman;

        private HtmlRepairman()
        {
            this.htmlRepairman = DependencyService.Get<IHtmlRepairman>();
        }

        public string Repair(string html)
        {
            return this.htmlRepairman.Repair(html);
        }
    }
}
