// Stand-in for the phone's display: draws the visible Xamarin.Forms page as lines of text, walking
// the element tree as the platform renderers would (making each element's registered renderer,
// materialising list cells and CollectionView items from their templates), and numbers each
// control a person can tap, type into, toggle or pick.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Android.Host
{
    internal sealed class ScreenText
    {
        private const int MaxWebLines = 20;
        private const int MaxRowLines = 4;
        private const int MaxRowLength = 200;
        private static readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> s_itemViews =
            new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();
        private static readonly ConditionalWeakTable<Cell, object> s_appeared = new ConditionalWeakTable<Cell, object>();
        private static readonly ConditionalWeakTable<ItemsView, StrongBox<int>> s_thresholdCounts =
            new ConditionalWeakTable<ItemsView, StrongBox<int>>();
        private readonly Context _context;
        private readonly List<Action> _events = new List<Action>();

        public ScreenText(Context context) => _context = context;

        public List<Target> Targets { get; } = new List<Target>();

        /// <summary>False while a dialog covers the page: what is under it cannot be used.</summary>
        public bool Numbering { get; set; } = true;

        public static void AddText(List<string> lines, string text)
        {
            if (!string.IsNullOrWhiteSpace(text))
            {
                lines.AddRange(text.Trim().Split('\n').Select(l => l.TrimEnd('\r')));
            }
        }

        public string Number(Target target)
        {
            if (!Numbering)
            {
                return "";
            }
            Targets.Add(target);
            return $"[{Targets.Count}] ";
        }

        /// <summary>Raised after drawing, as a device raises them for what came on screen.</summary>
        public bool RaiseEvents(Looper looper)
        {
            foreach (Action raise in _events)
            {
                looper.Post(_ => raise(), null);
            }
            return _events.Count > 0;
        }

        /// <summary>Draws the innermost visible page, which the screen finds through the navigation, tab and modal stacks.</summary>
        public void Page(Page page, List<string> o)
        {
            o.Add("== " + (string.IsNullOrEmpty(page.Title) ? page.GetType().Name : page.Title) + " ==");
            // Toolbar items show in the navigation bar, when the page has one.
            List<ToolbarItem> tools = page.ToolbarItems.Where(t => t.IsEnabled).ToList();
            // Disabled toolbar items are left out here, where Android shows them greyed out.
            if (tools.Count > 0 && page.Parent is NavigationPage && NavigationPage.GetHasNavigationBar(page))
            {
                o.Add("Toolbar: " + string.Join("  ", tools.Select(t =>
                    Number(new Target { Tap = ((IMenuItemController)t).Activate }) + (string.IsNullOrEmpty(t.Text) ? Short(t.IconImageSource) : t.Text))));
            }
            if (page is ContentPage content)
            {
                View(content.Content, o);
            }
        }

        private void View(View view, List<string> o)
        {
            if (view == null || !view.IsVisible)
            {
                return;
            }
            Platform.EnsureRenderer(view, _context);
            // Only the first tap recognizer counts, and one tap here fires it even when its
            // NumberOfTapsRequired is 2, where a device waits for the second tap.
            TapGestureRecognizer tap = view.IsEnabled ? view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() : null;
            string number = tap == null ? "" : Number(new Target { Tap = () => tap.SendTapped(view) });
            int start = o.Count;
            switch (view)
            {
                case Label label:
                    AddText(o, label.FormattedText?.ToString() ?? label.Text);
                    break;
                case Button button:
                    string caption = string.IsNullOrEmpty(button.Text) ? Short(button.ImageSource) : button.Text;
                    o.Add(button.IsEnabled ? Number(new Target { Tap = button.SendClicked }) + $"[ {caption} ]" : $"[ {caption} ] (disabled)");
                    break;
                case Entry entry:
                    string text = entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text;
                    o.Add((entry.IsEnabled && !entry.IsReadOnly ? Number(new Target { Type = value => Type(entry, value) }) : "") + $"Entry {entry.Placeholder}: {text}");
                    break;
                case Switch toggle:
                    o.Add((toggle.IsEnabled ? Number(new Target { Toggle = () => toggle.IsToggled = !toggle.IsToggled }) : "") + "Switch: " + (toggle.IsToggled ? "on" : "off"));
                    break;
                case Picker picker:
                    Picker(picker, o);
                    break;
                case Image image:
                    o.Add("(image " + Short(image.Source) + ")");
                    break;
                case WebView web:
                    var browser = (Platform.GetRenderer(web) as WebViewRenderer)?.Control;
                    o.Add(browser?.Url == null ? "WebView (blank)" : $"WebView {browser.Url} ({browser.State})");
                    AddText(o, string.Join("\n", (browser?.Text ?? "").Split('\n').Take(MaxWebLines)));
                    if (browser?.State == "loading")
                    {
                        // Counted like a raised event, so the screen waits for the page and draws again.
                        _events.Add(() => { });
                    }
                    break;
                case ListView list:
                    List(list, o);
                    break;
                case ItemsView items:
                    Items(items, o);
                    break;
                case RefreshView refresh:
                    o.Add(refresh.IsRefreshing ? "(refreshing)" : Number(new Target { Tap = () => refresh.IsRefreshing = true }) + "(pull to refresh)");
                    Children(view, o);
                    break;
                default:
                    Children(view, o);
                    break;
            }
            if (number != "")
            {
                if (o.Count == start)
                {
                    o.Add(number + "(tap)");
                }
                else
                {
                    o[start] = number + o[start];
                }
            }
        }

        private void Children(Element element, List<string> o)
        {
            switch (element)
            {
                case StackLayout stack when stack.Orientation == StackOrientation.Horizontal:
                    Row(stack.Children, o);
                    break;
                case Grid grid:
                    foreach (IGrouping<int, View> row in grid.Children.OrderBy(Grid.GetRow).ThenBy(Grid.GetColumn).GroupBy(Grid.GetRow))
                    {
                        Row(row, o);
                    }
                    break;
                default:
                    // A layout's children in order; the content of a ContentView, ScrollView or ContentPresenter.
                    foreach (View child in element.LogicalChildren.OfType<View>())
                    {
                        View(child, o);
                    }
                    break;
            }
        }

        /// <summary>Views side by side share a line when each is short (a tab strip, a bar of icons).</summary>
        private void Row(IEnumerable<View> views, List<string> o)
        {
            List<List<string>> parts = views.Select(v =>
            {
                var lines = new List<string>();
                View(v, lines);
                return lines;
            }).Where(lines => lines.Count > 0).ToList();
            string line = string.Join("  ", parts.Select(p => string.Join(" ", p)));
            if (parts.Count > 1 && parts.All(p => p.Count <= MaxRowLines) && line.Length <= MaxRowLength)
            {
                o.Add(line);
            }
            else
            {
                parts.ForEach(o.AddRange);
            }
        }

        /// <summary>Typing replaces the text, then the keyboard's return key completes the entry.</summary>
        private static void Type(Entry entry, string value)
        {
            // The Text setter raises TextChanged once with the whole value, where typing on a
            // device raises it after each key.
            entry.Text = value;
            entry.SendCompleted();
        }

        private void Picker(Picker picker, List<string> o)
        {
            IList<string> items = picker.Items;
            string selected = picker.SelectedIndex >= 0 && picker.SelectedIndex < items.Count ? items[picker.SelectedIndex] : "(none)";
            Action<string> pick = value => picker.SelectedIndex = int.TryParse(value, out int index) && index >= 0 && index < items.Count
                ? index
                : throw new ArgumentException("No item " + value);
            o.Add((picker.IsEnabled ? Number(new Target { Pick = pick }) : "") + $"Picker {picker.Title}: {selected}");
            o.Add("  {" + string.Join(", ", items.Select((item, i) => $"{i} {item}")) + "}");
        }

        /// <summary>ListView rows: cells made from ItemTemplate (TemplatedItems), as Android's list adapter does.</summary>
        private void List(ListView list, List<string> o)
        {
            Header(list.Header, o);
            if (list.IsRefreshing)
            {
                o.Add("(refreshing)");
            }
            else if (list.IsPullToRefreshEnabled && list.RefreshAllowed)
            {
                o.Add(Number(new Target { Tap = list.BeginRefresh }) + "(pull to refresh)");
            }
            var cells = list.TemplatedItems;
            for (int i = 0; i < cells.Count; i++)
            {
                int index = i;
                Cell cell = cells[i];
                string number = cell.IsEnabled ? Number(new Target { Tap = () => list.NotifyRowTapped(index, cell) }) : "";
                var lines = new List<string>();
                View((cell as ViewCell)?.View, lines);
                Item(o, lines, number, list.SelectedItem != null && Equals(list.SelectedItem, cell.BindingContext));
                // Each cell raises ItemAppearing only the first time it is drawn here; on a device
                // a row raises it again each time it scrolls back into view.
                if (!s_appeared.TryGetValue(cell, out _))
                {
                    s_appeared.Add(cell, null);
                    _events.Add(() => list.SendCellAppearing(cell));
                }
            }
            Header(list.Footer, o);
        }

        /// <summary>CollectionView items built from ItemTemplate (as Android's adapter does), kept while their item stays.</summary>
        private void Items(ItemsView itemsView, List<string> o)
        {
            var structured = itemsView as StructuredItemsView;
            var selectable = itemsView as SelectableItemsView;
            Header(structured?.Header, o);
            List<object> items = itemsView.ItemsSource?.Cast<object>().Where(item => item != null).ToList() ?? new List<object>();
            if (items.Count == 0)
            {
                Header(itemsView.EmptyView, o);
            }
            // Every item gets its own view at once, with no recycling as the Android adapter does;
            // because the dictionary is keyed by the item, two equal items in the source share one
            // view.
            Dictionary<object, View> views = s_itemViews.GetValue(itemsView, _ => new Dictionary<object, View>());
            foreach (object item in items)
            {
                if (!views.TryGetValue(item, out View view))
                {
                    DataTemplate template = itemsView.ItemTemplate is DataTemplateSelector selector
                        ? selector.SelectTemplate(item, itemsView)
                        : itemsView.ItemTemplate;
                    view = template?.CreateContent() as View ?? new Label { Text = item.ToString() };
                    view.BindingContext = item;
                    itemsView.AddLogicalChild(view);
                    views[item] = view;
                }
                string number = selectable != null && selectable.SelectionMode != SelectionMode.None
                    ? Number(new Target { Tap = () => Select(selectable, item) })
                    : "";
                var lines = new List<string>();
                View(view, lines);
                Item(o, lines, number, selectable != null && (Equals(selectable.SelectedItem, item) || selectable.SelectedItems.Contains(item)));
            }
            foreach (KeyValuePair<object, View> gone in views.Where(pair => !items.Contains(pair.Key)).ToList())
            {
                views.Remove(gone.Key);
                itemsView.RemoveLogicalChild(gone.Value);
            }
            StrongBox<int> raisedAt = s_thresholdCounts.GetValue(itemsView, _ => new StrongBox<int>(-1));
            // A device raises this as the user scrolls near the end; here it fires whenever the
            // item count differs from the last firing: 10 items fire once, a load that brings 20
            // fires again, and a list that stays at 20 never does.
            if (itemsView.RemainingItemsThreshold >= 0 && items.Count > 0 && raisedAt.Value != items.Count)
            {
                // The whole list is on screen, so its end is within the threshold.
                raisedAt.Value = items.Count;
                _events.Add(itemsView.SendRemainingItemsThresholdReached);
            }
            Header(structured?.Footer, o);
        }

        private static void Select(SelectableItemsView view, object item)
        {
            if (view.SelectionMode == SelectionMode.Single)
            {
                view.SelectedItem = item;
            }
            else if (!view.SelectedItems.Remove(item))
            {
                view.SelectedItems.Add(item);
            }
        }

        private void Header(object header, List<string> o)
        {
            if (header is View view)
            {
                View(view, o);
            }
            else
            {
                AddText(o, header?.ToString());
            }
        }

        private static void Item(List<string> o, List<string> lines, string number, bool selected)
        {
            if (lines.Count == 0)
            {
                lines.Add("(item)");
            }
            o.Add((number == "" ? "- " : number) + lines[0] + (selected ? "  (selected)" : ""));
            o.AddRange(lines.Skip(1).Select(l => "  " + l));
        }

        private static string Short(ImageSource source) => source switch
        {
            FileImageSource file => file.File,
            UriImageSource uri => Uri.UnescapeDataString(uri.Uri?.Segments.LastOrDefault() ?? ""),
            FontImageSource font => font.Glyph,
            null => "",
            _ => source.GetType().Name
        };

        public sealed class Target
        {
            public Action Tap { get; set; }

            public Action Toggle { get; set; }

            public Action<string> Type { get; set; }

            public Action<string> Pick { get; set; }
        }
    }
}
