// Stand-in for the phone itself, which can't be had here: it starts an app built against the
// stubs in ../Microsoft.Phone, navigates to the start page its manifest names, and acts out
// commands (type, tap, back, quit), answering each with the current page as text.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace PhoneHost
{
    public class Phone
    {
        private readonly Application application;
        private readonly StringBuilder errors = new StringBuilder();

        private Phone(Application application)
        {
            this.application = application;
            IsRunning = true;
        }

        /// <summary>False once the app has closed or failed.</summary>
        public bool IsRunning { get; private set; }

        /// <summary>
        /// Creates the app's Application class, raises Launching and navigates to the start page.
        /// </summary>
        public static Phone Start(Assembly appAssembly)
        {
            var applicationType = appAssembly.GetTypes().Single(x => typeof(Application).IsAssignableFrom(x));
            var phone = new Phone((Application)Activator.CreateInstance(applicationType));
            var startPage = Application.ReadXaml(appAssembly, "Properties/WMAppManifest.xml")
                .Descendants("DefaultTask").Single().Attribute("NavigationPage").Value;
            phone.Run(() =>
            {
                foreach (var service in phone.application.ApplicationLifetimeObjects.OfType<PhoneApplicationService>())
                {
                    service.RaiseLaunching();
                }

                phone.application.Frame.Navigate(new Uri("/" + startPage, UriKind.Relative));
            });
            return phone;
        }

        /// <summary>
        /// Acts out one command and returns the screen: "type Name text", "tap Name-or-caption",
        /// "tap ListName N" (the button in item N), "back" or "quit".
        /// </summary>
        public string Execute(string command)
        {
            var words = command.Trim().Split(new[] { ' ' }, 2);
            var rest = words.Length > 1 ? words[1] : string.Empty;
            switch (words[0].ToLowerInvariant())
            {
                case "type":
                    var name = rest.Split(' ')[0];
                    var textBox = Elements().OfType<TextBox>().FirstOrDefault(x => x.Name == name);
                    if (textBox == null)
                    {
                        errors.AppendLine("No text box " + name);
                    }
                    else
                    {
                        textBox.Text = rest.Substring(name.Length).Trim();
                    }

                    break;
                case "tap":
                    Run(() => Tap(rest));
                    break;
                case "back":
                    Run(Back);
                    break;
                // This raises Closing as Back from the first page does. Start on the phone raises
                // Deactivated instead.
                case "quit":
                    Run(Close);
                    break;
                default:
                    errors.AppendLine("Unknown command " + words[0] + "; use type, tap, back or quit");
                    break;
            }

            return Screen();
        }

        /// <summary>
        /// The current page: its class, each control's text, each list item as its template shows
        /// it, the app bar, and every message box shown since the last screen.
        /// </summary>
        public string Screen()
        {
            var screen = new StringBuilder();
            if (IsRunning)
            {
                var frame = application.Frame;
                screen.AppendLine("== " + frame.Content.GetType().Name);
                Render(frame.Content, screen, "  ");
                if (frame.Content == frame.CurrentPage && frame.CurrentPage.ApplicationBar != null)
                {
                    foreach (ApplicationBarIconButton button in frame.CurrentPage.ApplicationBar.Buttons)
                    {
                        screen.AppendLine("  [app bar: " + button.Text + "]");
                    }
                }
            }
            else
            {
                screen.AppendLine("== closed");
            }

            lock (MessageBox.Shown)
            {
                foreach (var message in MessageBox.Shown)
                {
                    screen.AppendLine("MessageBox: " + message);
                }

                MessageBox.Shown.Clear();
            }

            screen.Append(errors);
            errors.Clear();
            return screen.ToString();
        }

        private void Tap(string target)
        {
            var words = target.Split(' ');
            int item;
            var list = Elements().OfType<ItemsControl>().FirstOrDefault(x => x.Name == words[0]);
            if (list != null && words.Length == 2 && int.TryParse(words[1], out item) && item >= 1 && item <= list.Items.Count)
            {
                Descendants(list.Items[item - 1]).OfType<Button>().First().OnClick();
                return;
            }

            var button = Elements().OfType<Button>().FirstOrDefault(x => x.Name == target || Equals(x.Content, target));
            if (button != null)
            {
                button.OnClick();
                return;
            }

            var page = application.Frame.CurrentPage;
            var barButton = page.ApplicationBar == null ? null : page.ApplicationBar.Buttons.OfType<ApplicationBarIconButton>().FirstOrDefault(x => x.Text == target);
            if (barButton == null)
            {
                errors.AppendLine("No button " + target);
                return;
            }

            barButton.OnClick();
        }

        private void Back()
        {
            var frame = application.Frame;
            if (frame.CurrentPage.RaiseBackKeyPress())
            {
                return;
            }

            if (frame.CanGoBack)
            {
                frame.GoBack();
            }
            else
            {
                Close();
            }
        }

        private void Close()
        {
            foreach (var service in application.ApplicationLifetimeObjects.OfType<PhoneApplicationService>())
            {
                service.RaiseClosing();
            }

            IsRunning = false;
        }

        /// <summary>
        /// Runs the action as the phone runs the app's code: an exception goes to the app's
        /// UnhandledException, and one left unhandled closes the app.
        /// </summary>
        private void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception exception)
            {
                var cause = exception is TargetInvocationException && exception.InnerException != null ? exception.InnerException : exception;
                if (!application.RaiseUnhandledException(cause))
                {
                    errors.AppendLine("Unhandled exception, the app closed: " + cause);
                    IsRunning = false;
                }
            }
        }

        private IEnumerable<object> Elements()
        {
            return IsRunning ? Descendants(application.Frame.Content) : Enumerable.Empty<object>();
        }

        private static IEnumerable<object> Descendants(object element)
        {
            return new[] { element }.Concat(Children(element).SelectMany(Descendants));
        }

        private static IEnumerable<object> Children(object element)
        {
            var children = element is Panel ? ((Panel)element).Children.Cast<object>()
                : element is ItemsControl ? ((ItemsControl)element).Items.Cast<object>()
                : element is UserControl ? new object[] { ((UserControl)element).Content }
                : element is ContentControl && ((ContentControl)element).Content is UIElement ? new[] { ((ContentControl)element).Content }
                : new object[0];
            return children.Where(x => x != null);
        }

        private static void Render(object element, StringBuilder screen, string indent)
        {
            if (element is TextBlock)
            {
                screen.AppendLine(indent + ((TextBlock)element).Text);
            }
            else if (element is TextBox)
            {
                screen.AppendLine(indent + ((TextBox)element).Name + ": [" + ((TextBox)element).Text + "]");
            }
            else if (element is Button)
            {
                screen.AppendLine(indent + "(" + ((Button)element).Content + ")");
            }
            else if (element is ItemsControl)
            {
                var list = (ItemsControl)element;
                screen.AppendLine(indent + list.Name + ":");
                for (var i = 0; i < list.Items.Count; i++)
                {
                    var item = Descendants(list.Items[i]).Select(x => x is TextBlock ? ((TextBlock)x).Text : x is Button ? "(" + ((Button)x).Content + ")" : null);
                    screen.AppendLine(indent + "  " + (i + 1) + ". " + string.Join(" ", item.Where(x => x != null)));
                }
            }
            else
            {
                foreach (var child in Children(element))
                {
                    Render(child, screen, indent);
                }
            }
        }
    }
}
