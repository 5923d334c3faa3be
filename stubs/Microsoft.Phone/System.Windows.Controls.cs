// Stand-in for the Windows Phone (Silverlight) controls: the ones the apps' views use, holding
// their values; nothing is drawn.
using System.Collections;
using System.Collections.Generic;

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
    }

    public class ContentControl : Control
    {
        public object Content { get; set; }
    }

    public class UserControl : Control
    {
        public UIElement Content { get; set; }
    }

    public class Button : ContentControl
    {
        public event RoutedEventHandler Click;

        /// <summary>Raises Click, as a tap does.</summary>
        internal void OnClick()
        {
            if (Click != null)
            {
                Click(this, new RoutedEventArgs { OriginalSource = this });
            }
        }
    }

    public class TextBox : Control
    {
        private string text = string.Empty;

        public string Text
        {
            get { return text; }
            set { text = value ?? string.Empty; }
        }
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
    }

    public class Panel : FrameworkElement
    {
        private readonly List<UIElement> children = new List<UIElement>();

        public List<UIElement> Children
        {
            get { return children; }
        }
    }

    public class StackPanel : Panel
    {
    }

    public class Grid : Panel
    {
    }

    public class ItemsControl : Control
    {
        private IEnumerable itemsSource;

        public DataTemplate ItemTemplate { get; set; }

        /// <summary>Each item as its template shows it.</summary>
        internal List<FrameworkElement> Items { get; private set; } = new List<FrameworkElement>();

        public IEnumerable ItemsSource
        {
            get
            {
                return itemsSource;
            }

            set
            {
                itemsSource = value;
                Items = new List<FrameworkElement>();
                // The stub builds the items once, when ItemsSource is set; unlike the real
                // ItemsControl, it ignores later collection-change notifications and templates set
                // afterwards.
                foreach (var item in value ?? new object[0])
                {
                    Items.Add(ItemTemplate != null ? ItemTemplate.LoadContent(item) : new TextBlock { Text = item.ToString(), DataContext = item });
                }
            }
        }
    }

    public class ListBox : ItemsControl
    {
    }
}
