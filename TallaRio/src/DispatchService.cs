using System;
using System.Windows;
using System.Windows.Threading;

namespace TallaRio
{
    public static class DispatchService
    {
        /// <summary>
        /// Runs the action on the program's UI thread, waiting for it when called from another
        /// thread.
        /// </summary>
        public static void Invoke(Action action)
        {
            Dispatcher dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
                action();
            else
                dispatcher.Invoke(action);
        }
        /// <summary>
        /// Lets the dispatcher of this thread process what is queued, e.g. to redraw.
        /// </summary>
        public static void DoEvents()
        {
            DispatcherFrame frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
                new DispatcherOperationCallback(f => { ((DispatcherFrame)f).Continue = false; return null; }), frame);
            Dispatcher.PushFrame(frame);
        }
    }
}
