using System;
using System.Windows.Threading;

namespace VideoEditor.Components.Markup.Components.ViewModel
{
    /// <summary>
    /// Runs work later on the thread the service was made on (the UI thread).
    /// </summary>
    public sealed class DispatcherService
    {
        private readonly Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;

        public void Dispatch(Action action)
        {
            _dispatcher.BeginInvoke(action);
        }
    }
}
