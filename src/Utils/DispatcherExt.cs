using System;
using System.Windows;
using System.Windows.Threading;

namespace Launcher.Extension.Utils
{
    public static class DispatcherExt
    {
        /// <summary>
        /// Queues the action on the UI dispatcher at Background priority and returns without
        /// waiting for it to run.
        /// </summary>
        public static void Invoke(this Action action)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, (Delegate)action);
        }
    }
}
