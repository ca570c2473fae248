namespace EvvaZo.Speedy.Views
{
    /// <summary>
    /// A tab's page that the app asks to appear again when it resumes.
    /// </summary>
    public interface IForcibleAppearing
    {
        void Appear();
    }
}
