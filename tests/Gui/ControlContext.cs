using System;
using System.Threading;
using System.Windows.Forms;

namespace Tests.Gui
{
    /// <summary>
    /// Hands what the code posts to the synchronization context (a background worker's end, a
    /// download's progress) to the message loop of the thread that installs it, as the program's
    /// window thread gets it. Mono's WinForms context hands it to the thread that made the
    /// process's first control instead: in a test run that is whichever test came first, and its
    /// thread may have ended. While it is installed, new controls leave it in place.
    /// </summary>
    public sealed class ControlContext : SynchronizationContext, IDisposable
    {
        private readonly SynchronizationContext previous = Current;
        private readonly Control control;

        private ControlContext()
        {
            WindowsFormsSynchronizationContext.AutoInstall = false;
            control = new Control();
            control.CreateControl();
        }

        /// <summary>
        /// Installs a context on the calling thread, until it is disposed.
        /// </summary>
        public static ControlContext install()
        {
            ControlContext context = new ControlContext();
            SetSynchronizationContext(context);
            return context;
        }

        public override void Post(SendOrPostCallback callback, object state)
        {
            control.BeginInvoke(callback, state);
        }

        public override void Send(SendOrPostCallback callback, object state)
        {
            control.Invoke(callback, state);
        }

        public void Dispose()
        {
            SetSynchronizationContext(previous);
            WindowsFormsSynchronizationContext.AutoInstall = true;
        }
    }
}
