namespace MManager.Pages
{
    /// <summary>
    /// A top-level page of the main window: LoadAll when it is shown, UnloadAll when it is left.
    /// </summary>
    public interface IPage
    {
        void LoadAll();
        void UnloadAll();
    }
}
