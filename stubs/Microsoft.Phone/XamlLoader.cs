// Stand-in for the Silverlight XAML reader: builds a view's elements from its markup at run time,
// sets their plain properties, resolves {Binding Name} against a list item, and joins each event
// attribute to the method of that name on the page or App.
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Xml.Linq;
using Microsoft.Phone.Shell;

namespace System.Windows
{
    internal static class XamlLoader
    {
        internal static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";

        /// <summary>Fills the component (a page or the App) from its markup.</summary>
        internal static void Load(object component, XElement xaml)
        {
            Fill(component, xaml, component, null);
        }

        /// <summary>
        /// Makes the element; owner is the page or App whose methods handle its events, and
        /// dataContext the list item its bindings read, if any.
        /// </summary>
        internal static object Create(XElement element, object owner, object dataContext)
        {
            if (element.Name.LocalName == "DataTemplate")
            {
                return new DataTemplate { Content = element.Elements().Single(), Owner = owner };
            }

            var instance = Activator.CreateInstance(ResolveType(element.Name, owner));
            Fill(instance, element, owner, dataContext);
            return instance;
        }

        private static void Fill(object target, XElement element, object owner, object dataContext)
        {
            var type = target.GetType();
            // Attached properties such as Grid.Row are dropped here, where Silverlight applies
            // them to the element.
            foreach (var attribute in element.Attributes().Where(x => !x.IsNamespaceDeclaration && !x.Name.LocalName.Contains(".")))
            {
                if (attribute.Name == X + "Name" || attribute.Name == "Name")
                {
                    ((FrameworkElement)target).Name = attribute.Value;
                    var page = owner as FrameworkElement;
                    if (page != null)
                    {
                        page.names[attribute.Value] = target;
                    }

                    continue;
                }

                if (attribute.Name.Namespace != XNamespace.None)
                {
                    continue;
                }

                var eventInfo = type.GetEvent(attribute.Name.LocalName);
                if (eventInfo != null)
                {
                    var handler = owner.GetType().GetMethod(attribute.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    eventInfo.AddEventHandler(target, Delegate.CreateDelegate(eventInfo.EventHandlerType, owner, handler));
                    continue;
                }

                var property = type.GetProperty(attribute.Name.LocalName);
                // An attribute naming no writable property is passed over here, where
                // Silverlight's XAML parser throws a XamlParseException.
                if (property != null && property.CanWrite)
                {
                    property.SetValue(target, attribute.Value.StartsWith("{Binding")
                        ? Bind(attribute.Value, dataContext, property.PropertyType)
                        : Convert(attribute.Value, property.PropertyType));
                }
            }

            foreach (var child in element.Elements())
            {
                var dot = child.Name.LocalName.IndexOf('.');
                if (dot < 0)
                {
                    AddContent(target, Create(child, owner, dataContext));
                    continue;
                }

                // A property element, such as ListBox.ItemTemplate; those the stand-in lacks
                // (layout, such as Grid.RowDefinitions) are passed over.
                var property = type.GetProperty(child.Name.LocalName.Substring(dot + 1));
                if (property == null)
                {
                    continue;
                }

                foreach (var value in child.Elements().Select(x => Create(x, owner, dataContext)))
                {
                    if (property.CanWrite)
                    {
                        property.SetValue(target, value);
                    }
                    else
                    {
                        ((IList)property.GetValue(target)).Add(value);
                    }
                }
            }
        }

        private static void AddContent(object target, object content)
        {
            if (target is Panel)
            {
                ((Panel)target).Children.Add((UIElement)content);
            }
            else if (target is ApplicationBar)
            {
                ((ApplicationBar)target).Buttons.Add(content);
            }
            else if (target is UserControl)
            {
                ((UserControl)target).Content = (UIElement)content;
            }
            else
            {
                ((ContentControl)target).Content = content;
            }
        }

        private static object Bind(string binding, object dataContext, Type propertyType)
        {
            var path = binding.Substring(8).TrimEnd('}').Trim();
            // A binding is read once here, and gives null outside a list item's template;
            // Silverlight's bindings follow the inherited DataContext and update on
            // PropertyChanged.
            var value = dataContext == null ? null : dataContext.GetType().GetProperty(path).GetValue(dataContext);
            return propertyType == typeof(string) && value != null ? value.ToString() : value;
        }

        private static object Convert(string value, Type propertyType)
        {
            // Only strings, Uris, enums and IConvertible types are converted here; Silverlight
            // also uses type converters, for brushes, thicknesses and the like.
            if (propertyType == typeof(string) || propertyType == typeof(object))
            {
                return value;
            }

            if (propertyType == typeof(Uri))
            {
                return new Uri(value, UriKind.RelativeOrAbsolute);
            }

            return propertyType.IsEnum ? Enum.Parse(propertyType, value) : System.Convert.ChangeType(value, propertyType, CultureInfo.InvariantCulture);
        }

        private static Type ResolveType(XName name, object owner)
        {
            var clrNamespace = name.NamespaceName.StartsWith("clr-namespace:") ? name.NamespaceName.Substring(14).Split(';')[0] : null;
            var namespaces = clrNamespace != null ? new[] { clrNamespace } : new[] { "System.Windows.Controls", "System.Windows" };
            var type = namespaces
                .SelectMany(x => new[] { typeof(XamlLoader).Assembly, owner.GetType().Assembly }.Select(a => a.GetType(x + "." + name.LocalName)))
                .FirstOrDefault(x => x != null);
            if (type == null)
            {
                throw new InvalidOperationException("The stand-in has no element " + name.LocalName);
            }

            return type;
        }
    }
}
