/*
 * Once the main page loads, the phone app's frame content is replaced with the Silverlight unit
 * test page, so the app runs the test classes.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Silverlight.Testing;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace RapidRepository.Tests
{
    public partial class MainPage : PhoneApplicationPage
    {
        public MainPage()
        {
            InitializeComponent();
            Loaded += MainPage_Loaded;
        }

        void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
            SystemTray.IsVisible = false;
            var testPage = UnitTestSystem.CreateTestPage() as IMobileTestPage;
            var rootFrame = App.Current.RootVisual as PhoneApplicationFrame;
            // Back presses are cancelled whenever the test page can navigate back itself, so the
            // app is left only when it cannot.
            BackKeyPress += (x, xe) => xe.Cancel = testPage.NavigateBack();
          
            rootFrame.Content = testPage;
        }
    }
}
