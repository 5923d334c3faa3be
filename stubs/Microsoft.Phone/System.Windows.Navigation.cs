// Stand-in for the Windows Phone (Silverlight) navigation types: pages are found by their XAML's
// path in the app's assembly.
using System.Collections.Generic;
using Microsoft.Phone.Controls;

namespace System.Windows.Navigation
{
    /// <summary>
    /// Only Navigate is given here; Silverlight's NavigationService also has GoBack, CanGoBack,
    /// Source and the Navigated event.
    /// </summary>
    public class NavigationService
    {
        private readonly PhoneApplicationFrame frame;

        internal NavigationService(PhoneApplicationFrame frame)
        {
            this.frame = frame;
        }

        public bool Navigate(Uri source)
        {
            return frame.Navigate(source);
        }
    }

    public class NavigationContext
    {
        internal NavigationContext(IDictionary<string, string> queryString)
        {
            QueryString = queryString;
        }

        public IDictionary<string, string> QueryString { get; private set; }
    }

    public class NavigationEventArgs : EventArgs
    {
        internal NavigationEventArgs(object content, Uri uri)
        {
            Content = content;
            Uri = uri;
        }

        public object Content { get; private set; }

        public Uri Uri { get; private set; }
    }

    public class NavigationFailedEventArgs : EventArgs
    {
        internal NavigationFailedEventArgs(Uri uri, Exception exception)
        {
            Uri = uri;
            Exception = exception;
        }

        public Uri Uri { get; private set; }

        public Exception Exception { get; private set; }

        public bool Handled { get; set; }
    }
}
