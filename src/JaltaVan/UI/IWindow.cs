/*
 * Declares a single call for a window to close itself.
 */
namespace JaltaVan.UI
{
    public interface IWindow
    {
        void CloseWindow();
    }
}
