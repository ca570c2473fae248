namespace EvvaZo.Speedy.Views
{
    /// <summary>
    /// A tab's page; the main TabbedPage calls OnFocus when the tab becomes the current one.
    /// </summary>
    public interface ITabbedPageChild
    {
        void OnFocus();
    }
}
