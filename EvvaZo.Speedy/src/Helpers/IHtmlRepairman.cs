namespace EvvaZo.Speedy.Helpers
{
    /// <summary>
    /// Platform service that turns an HTML fragment into a document a WebView can show.
    /// </summary>
    public interface IHtmlRepairman
    {
        string Repair(string html);
    }
}
