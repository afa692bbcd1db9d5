using System.Windows;

namespace VideoEditor.UI.Service
{
    /// <summary>
    /// Keeps a borderless window inside the screen's work area, so that maximizing it does not
    /// cover the task bar.
    /// </summary>
    public static class WindowSizing
    {
        public static void WindowInitialized(Window window)
        {
            window.MaxWidth = SystemParameters.WorkArea.Width;
            window.MaxHeight = SystemParameters.WorkArea.Height;
        }
    }
}
