// Stand-in for the Windows Phone shell: the app's lifetime events, its application bar and the
// system tray; the host raises the events and taps the bar's buttons.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Phone.Shell
{
    public class LaunchingEventArgs : EventArgs
    {
    }

    public class ActivatedEventArgs : EventArgs
    {
    }

    public class DeactivatedEventArgs : EventArgs
    {
    }

    public class ClosingEventArgs : EventArgs
    {
    }

    public class PhoneApplicationService
    {
        public event EventHandler<LaunchingEventArgs> Launching;

        /// <summary>
        /// Nothing in this stub raises Activated or Deactivated, unlike the real service, which
        /// raises them on deactivation and reactivation.
        /// </summary>
        public event EventHandler<ActivatedEventArgs> Activated;

        public event EventHandler<DeactivatedEventArgs> Deactivated;

        public event EventHandler<ClosingEventArgs> Closing;

        internal void RaiseLaunching()
        {
            if (Launching != null)
            {
                Launching(this, new LaunchingEventArgs());
            }
        }

        internal void RaiseClosing()
        {
            if (Closing != null)
            {
                Closing(this, new ClosingEventArgs());
            }
        }
    }

    public class ApplicationBar
    {
        private readonly List<object> buttons = new List<object>();

        public IList Buttons
        {
            get { return buttons; }
        }
    }

    public class ApplicationBarIconButton
    {
        public string Text { get; set; }

        public Uri IconUri { get; set; }

        public event EventHandler Click;

        /// <summary>Raises Click, as a tap does.</summary>
        internal void OnClick()
        {
            if (Click != null)
            {
                Click(this, EventArgs.Empty);
            }
        }
    }

    public static class SystemTray
    {
        public static bool IsVisible { get; set; }
    }
}
