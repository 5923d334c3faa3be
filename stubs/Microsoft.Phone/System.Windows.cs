// Stand-in for the Windows Phone (Silverlight) runtime, which can't be had here: a plain model of
// the application, its elements and message boxes that lets the apps' own code run on .NET.
// Nothing is drawn; stubs/PhoneHost shows the pages as text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Microsoft.Phone.Controls;

namespace System.Windows
{
    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedEventArgs : EventArgs
    {
        public object OriginalSource { get; internal set; }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception exception)
        {
            ExceptionObject = exception;
        }

        public Exception ExceptionObject { get; private set; }

        public bool Handled { get; set; }
    }

    public class Settings
    {
        public bool EnableFrameRateCounter { get; set; }
    }

    public class SilverlightHost
    {
        private readonly Settings settings = new Settings();

        public Settings Settings
        {
            get { return settings; }
        }
    }

    public class Application
    {
        private readonly SilverlightHost host = new SilverlightHost();
        private readonly List<object> applicationLifetimeObjects = new List<object>();

        public Application()
        {
            Current = this;
        }

        public static Application Current { get; private set; }

        public SilverlightHost Host
        {
            get { return host; }
        }

        public UIElement RootVisual { get; set; }

        public IList ApplicationLifetimeObjects
        {
            get { return applicationLifetimeObjects; }
        }

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        /// <summary>The frame the app made, which the host navigates.</summary>
        internal PhoneApplicationFrame Frame { get; set; }

        /// <summary>
        /// Loads the XAML that the component's assembly holds under the path, into the component.
        /// </summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            var path = resourceLocator.OriginalString;
            XamlLoader.Load(component, ReadXaml(component.GetType().Assembly, path.Substring(path.IndexOf(";component/") + 11)));
        }

        /// <summary>
        /// Raises UnhandledException; true when a handler marked the exception handled.
        /// </summary>
        internal bool RaiseUnhandledException(Exception exception)
        {
            var args = new ApplicationUnhandledExceptionEventArgs(exception);
            if (UnhandledException != null)
            {
                UnhandledException(this, args);
            }

            return args.Handled;
        }

        internal static XElement ReadXaml(System.Reflection.Assembly assembly, string path)
        {
            using (var stream = assembly.GetManifestResourceStream(path.TrimStart('/')))
            {
                if (stream == null)
                {
                    throw new FileNotFoundException("No XAML resource in the app", path);
                }

                return XElement.Load(stream);
            }
        }
    }

    public class DependencyObject
    {
    }

    public class UIElement : DependencyObject
    {
    }

    public class FrameworkElement : UIElement
    {
        internal Dictionary<string, object> names = new Dictionary<string, object>();

        public string Name { get; set; }

        public object Tag { get; set; }

        public object DataContext { get; set; }

        public event RoutedEventHandler Loaded;

        public object FindName(string name)
        {
            object element;
            return names.TryGetValue(name, out element) ? element : null;
        }

        internal void RaiseLoaded()
        {
            if (Loaded != null)
            {
                Loaded(this, new RoutedEventArgs { OriginalSource = this });
            }
        }
    }

    /// <summary>
    /// A list item's markup, made anew for each item with the item as its data context.
    /// </summary>
    public class DataTemplate : DependencyObject
    {
        internal XElement Content { get; set; }

        internal object Owner { get; set; }

        internal FrameworkElement LoadContent(object item)
        {
            var element = (FrameworkElement)XamlLoader.Create(Content, Owner, item);
            element.DataContext = item;
            return element;
        }
    }

    public enum MessageBoxButton
    {
        OK,
        OKCancel
    }

    public enum MessageBoxResult
    {
        None,
        OK,
        Cancel
    }

    /// <summary>
    /// Keeps each message for the host to show, and answers OK.
    /// </summary>
    public static class MessageBox
    {
        /// <summary>The messages shown since the host last read them.</summary>
        internal static readonly List<string> Shown = new List<string>();

        public static MessageBoxResult Show(string messageBoxText)
        {
            return Show(messageBoxText, string.Empty, MessageBoxButton.OK);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            var message = string.IsNullOrEmpty(caption) ? messageBoxText : caption + ": " + messageBoxText;
            lock (Shown)
            {
                Shown.Add(message);
            }

            return MessageBoxResult.OK;
        }
    }
}
