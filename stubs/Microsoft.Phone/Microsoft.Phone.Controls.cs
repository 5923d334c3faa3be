// Stand-in for the Windows Phone page and frame: the frame makes each page from the XAML that the
// app's assembly holds under the page's path, and keeps the pages left behind for Back.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationPage : UserControl
    {
        public NavigationService NavigationService { get; internal set; }

        public NavigationContext NavigationContext { get; internal set; }

        public ApplicationBar ApplicationBar { get; set; }

        public event EventHandler<CancelEventArgs> BackKeyPress;

        protected virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        internal void RaiseNavigatedTo(NavigationEventArgs e)
        {
            OnNavigatedTo(e);
        }

        /// <summary>Raises BackKeyPress; true when a handler cancelled it.</summary>
        internal bool RaiseBackKeyPress()
        {
            var args = new CancelEventArgs();
            if (BackKeyPress != null)
            {
                BackKeyPress(this, args);
            }

            return args.Cancel;
        }
    }

    public class PhoneApplicationFrame : ContentControl
    {
        private readonly Stack<PhoneApplicationPage> backStack = new Stack<PhoneApplicationPage>();
        private readonly NavigationService navigationService;

        public PhoneApplicationFrame()
        {
            navigationService = new NavigationService(this);
            Application.Current.Frame = this;
        }

        public event EventHandler<NavigationEventArgs> Navigated;

        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

        /// <summary>The page navigated to last; Content may have been set to something else since.</summary>
        internal PhoneApplicationPage CurrentPage { get; private set; }

        internal bool CanGoBack
        {
            get { return backStack.Count > 0; }
        }

        /// <summary>
        /// The stub finishes the whole navigation before returning, raising Navigated and
        /// OnNavigatedTo synchronously; the real frame navigates asynchronously.
        /// </summary>
        internal bool Navigate(Uri source)
        {
            PhoneApplicationPage page;
            try
            {
                var parts = source.OriginalString.Split('?');
                var assembly = Application.Current.GetType().Assembly;
                var pageClass = (string)Application.ReadXaml(assembly, parts[0]).Attribute(XamlLoader.X + "Class");
                page = (PhoneApplicationPage)Activator.CreateInstance(assembly.GetType(pageClass, true));
                page.NavigationContext = new NavigationContext((parts.Length > 1 ? parts[1] : string.Empty)
                    .Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(x => x.Split('='))
                    .ToDictionary(x => Uri.UnescapeDataString(x[0]), x => Uri.UnescapeDataString(x.Length > 1 ? x[1] : string.Empty)));
            }
            catch (Exception exception)
            {
                var args = new NavigationFailedEventArgs(source, exception);
                if (NavigationFailed != null)
                {
                    NavigationFailed(this, args);
                }

                if (!args.Handled)
                {
                    throw;
                }

                return false;
            }

            if (CurrentPage != null)
            {
                backStack.Push(CurrentPage);
            }

            Show(page, source);
            return true;
        }

        internal void GoBack()
        {
            Show(backStack.Pop(), null);
        }

        private void Show(PhoneApplicationPage page, Uri source)
        {
            CurrentPage = page;
            page.NavigationService = navigationService;
            Content = page;
            var args = new NavigationEventArgs(page, source);
            if (Navigated != null)
            {
                Navigated(this, args);
            }

            page.RaiseNavigatedTo(args);
            page.RaiseLoaded();
        }
    }
}
