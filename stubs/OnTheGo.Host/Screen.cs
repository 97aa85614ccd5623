// Stand-in for the phone's screen and touch input: reads what the shown page holds (title,
// labels, entries, buttons, lists, open dialogs) and types and taps as a user does. Nothing is
// drawn; the screen is the tree of Xamarin.Forms elements.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace OnTheGo.Host
{
    public static class Screen
    {
        /// <summary>The page the user sees; the menu while a master-detail page shows it.</summary>
        public static Page Page => Phone.Run(() =>
        {
            var main = Application.Current.MainPage;
            return main is MasterDetailPage md && md.IsPresented ? md.Master : Phone.CurrentPage(main);
        });

        /// <summary>The visible elements of the shown page, in reading order, with toolbar items and cells.</summary>
        public static List<object> Items() => Phone.Run(() =>
        {
            var page = Page;
            var items = new List<object>();
            Walk(page, items);
            items.AddRange(NavigationToolbar(page));
            if (page.Parent is TabbedPage tabs) items.AddRange(tabs.Children.Where(p => p != page));
            return items;
        });

        static IEnumerable<ToolbarItem> NavigationToolbar(Page page)
        {
            var items = page.ToolbarItems.ToList();
            for (var parent = page.Parent; parent is Page p; parent = p.Parent)
            {
                if (p is NavigationPage) break;
                items.AddRange(p.ToolbarItems);
            }
            return items;
        }

        static void Walk(Element element, List<object> items)
        {
            if (element is VisualElement v && !v.IsVisible) return;
            items.Add(element);
            switch (element)
            {
                case ListView list:
                    if (list.Header is Element header) Walk(header, items);
                    foreach (var cell in Cells(list)) Walk(cell, items);
                    return;
                case TableView table:
                    foreach (var section in table.Root)
                        foreach (var cell in section) Walk(cell, items);
                    return;
                case ViewCell cell:
                    if (cell.View != null) Walk(cell.View, items);
                    return;
                case BribeRa.Mobile.Views.CheckBox _:
                    return;
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToList()) Walk(child, items);
        }

        /// <summary>The cells of a list as its renderer would make them, group headers included.</summary>
        public static List<Cell> Cells(ListView list)
        {
            var cells = new List<Cell>();
            var templated = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            if (list.ItemsSource == null) return cells;
            if (list.IsGroupingEnabled)
            {
                for (var g = 0; g < templated.Count; g++)
                {
                    var group = templated.GetGroup(g);
                    if (list.GroupHeaderTemplate != null) cells.Add(Appear(group.HeaderContent));
                    for (var i = 0; i < group.Count; i++) cells.Add(Appear(group[i]));
                }
            }
            else
            {
                for (var i = 0; i < templated.Count; i++) cells.Add(Appear(templated[i]));
            }
            return cells;
        }

        static Cell Appear(Cell cell)
        {
            // Appearing is raised on every cell each time the list is read, whether or not it is
            // scrolled into view. A device raises it only as rows come on screen.
            cell.SendAppearing();
            return cell;
        }

        /// <summary>The text a user reads on an item.</summary>
        public static string Text(object item) => item switch
        {
            Label l => l.Text ?? string.Concat(l.FormattedText?.Spans.Select(s => s.Text) ?? new string[0]),
            Button b => b.Text,
            Entry e => e.Text,
            Editor e => e.Text,
            SearchBar s => s.Text,
            MenuItem m => m.Text,
            TextCell c => c.Text,
            SwitchCell c => c.Text,
            Page p => p.Title,
            Image i => (i.Source as FileImageSource)?.File,
            _ => null
        };

        static string Name(object item, Page page)
        {
            if (item is Element e)
            {
                var field = page.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                    .FirstOrDefault(f => typeof(Element).IsAssignableFrom(f.FieldType) && ReferenceEquals(f.GetValue(page), e));
                if (field != null) return field.Name;
                if (!string.IsNullOrEmpty(e.StyleId)) return e.StyleId;
                // The entry of a dialog goes by the dialog's name.
                if (e is Entry && e.Parent?.Parent is BribeRa.Mobile.Views.EntryDialog dialog) return Name(dialog, page);
            }
            return null;
        }

        /// <summary>What is on the screen, one line an item.</summary>
        public static string Describe() => Phone.Run(() =>
        {
            var page = Page;
            var text = new StringBuilder();
            text.AppendLine($"== {page.Title ?? ""} ({page.GetType().Name}) ==");
            foreach (var item in Items())
            {
                var name = Name(item, page);
                var label = name == null ? "" : " " + name;
                switch (item)
                {
                    case Label l when !string.IsNullOrEmpty(Text(l)):
                        text.AppendLine($"  {Text(l)}");
                        break;
                    case Entry e:
                        text.AppendLine($"  [entry{label}: {(e.IsPassword && !string.IsNullOrEmpty(e.Text) ? "****" : e.Text)}]{(string.IsNullOrEmpty(e.Text) ? " " + e.Placeholder : "")}{(e.IsEnabled ? "" : " (disabled)")}");
                        break;
                    case Editor e:
                        text.AppendLine($"  [editor{label}: {e.Text}]");
                        break;
                    case SearchBar s:
                        text.AppendLine($"  [search{label}: {s.Text}] {s.Placeholder}");
                        break;
                    case Button b:
                        text.AppendLine($"  <{b.Text}>{label}{(b.IsEnabled ? "" : " (disabled)")}");
                        break;
                    case ToolbarItem t:
                        text.AppendLine($"  <{t.Text}> (toolbar)");
                        break;
                    case SwitchCell c:
                        text.AppendLine($"  {(c.On ? "[on] " : "[off]")} {c.Text}{label}");
                        break;
                    case Switch s:
                        text.AppendLine($"  {(s.IsToggled ? "[on] " : "[off]")}{label}");
                        break;
                    case WebView w when w.Source is UrlWebViewSource url:
                        text.AppendLine($"  (web page {url.Url})");
                        break;
                    case Cell c when !(c is ViewCell):
                        text.AppendLine($"  - {Text(c)}");
                        break;
                    case Page p when p != page:
                        text.AppendLine($"  <{p.Title}> (tab)");
                        break;
                    case Image i when Tappable(i) && (name ?? Text(i)) != null || name != null && Tappable(i.Parent):
                        text.AppendLine($"  <{name ?? Text(i)}> (image)");
                        break;
                    case Com.BribeRa.Mobile.Shared.Controls.VideoPlayer v:
                        text.AppendLine($"  (video {v.UrlSource}{(Phone.PlayedUrls.Contains(v.UrlSource) ? ", playing" : "")})");
                        break;
                    case BribeRa.Mobile.Views.CheckBox box:
                        text.AppendLine($"  [{(box.IsSelected ? "x" : " ")}]{label}");
                        break;
                }
            }
            foreach (var dialog in Phone.Dialogs.Where(d => d.IsOpen))
            {
                text.AppendLine("  dialog: " + dialog);
            }
            return text.ToString().TrimEnd();
        });

        static bool Tappable(Element e) => e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

        /// <summary>
        /// The visible item a user means by target: a field or style name, else its text (exact,
        /// then the start of it).
        /// </summary>
        public static object Find(string target) => Find(target, _ => true);

        /// <summary>The same among the items that pass the filter (typing looks only at fields).</summary>
        static object Find(string target, Func<object, bool> filter, bool required = true) => Phone.Run(() =>
        {
            var page = Page;
            var items = Items().Where(filter).ToList();
            return items.FirstOrDefault(i => Name(i, page) == target)
                ?? items.FirstOrDefault(i => string.Equals(Text(i), target, StringComparison.OrdinalIgnoreCase) && i != page)
                ?? items.FirstOrDefault(i => Text(i)?.StartsWith(target, StringComparison.OrdinalIgnoreCase) == true && i != page)
                ?? (required ? throw new InvalidOperationException($"Nothing named or reading \"{target}\" is on the screen:\n{Describe()}") : (object)null);
        });

        public static void Type(string target, string text) => Phone.Run(() =>
        {
            bool IsField(object i) => i is Entry || i is Editor || i is SearchBar;
            // A field is named by its own name or text, else by the label before it.
            var item = Find(target, IsField, required: false);
            if (item == null)
            {
                var label = Find(target, i => i is Label);
                item = Items().SkipWhile(i => i != label).FirstOrDefault(IsField) ?? label;
            }
            switch (item)
            {
                case Entry e: e.Text = text; break;
                case Editor e: e.Text = text; break;
                case SearchBar s: s.Text = text; break;
                case var other: throw new InvalidOperationException($"{other} takes no text");
            }
        });

        /// <summary>Taps the item: a button, toolbar item, switch, list row, or the tap gesture of it or its container.</summary>
        public static void Tap(string target) => Phone.Run(() => Tap(Find(target)));

        public static void Tap(object item)
        {
            switch (item)
            {
                // A tap on a disabled button throws here. On a device the tap would do nothing.
                case Button b when b.IsEnabled:
                    b.SendClicked();
                    return;
                case Button b:
                    throw new InvalidOperationException($"<{b.Text}> is disabled");
                case ToolbarItem t:
                    ((IMenuItemController)t).Activate();
                    return;
                case Switch s:
                    // This toggles even a disabled switch, because IsEnabled is not checked. On a
                    // device a disabled switch ignores the tap.
                    s.IsToggled = !s.IsToggled;
                    return;
                case Cell c when c.Parent is ListView list:
                    TapRow(list, c);
                    return;
                case Page p when p.Parent is TabbedPage tabs:
                    tabs.CurrentPage = p;
                    return;
                case Cell c when c.Parent is TableView table:
                    ((ITableViewController)table).Model.RowSelected(c);
                    return;
            }
            for (var e = item as Element; e != null; e = e.Parent)
            {
                if (e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap)
                {
                    tap.SendTapped(view);
                    return;
                }
                if (e is Cell cell && cell.Parent is ListView list)
                {
                    TapRow(list, cell);
                    return;
                }
            }
            // A tap that no handler takes throws here. On a device such a tap just does nothing.
            throw new InvalidOperationException($"Nothing happens on a tap on {item}");
        }

        static void TapRow(ListView list, Cell cell)
        {
            var templated = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            if (list.IsGroupingEnabled)
            {
                for (var g = 0; g < templated.Count; g++)
                {
                    var group = templated.GetGroup(g);
                    if (group.HeaderContent == cell) throw new InvalidOperationException("A group header has no row tap");
                    for (var i = 0; i < group.Count; i++)
                        // A recycling list makes a new cell on each read: the row is the one showing the same item.
                        if (group[i] == cell || ReferenceEquals(group[i].BindingContext, cell.BindingContext)) { list.NotifyRowTapped(g, i, cell); return; }
                }
            }
            else
            {
                list.NotifyRowTapped(templated.IndexOf(cell), cell);
            }
        }

        /// <summary>The back key: pops the navigation stack the shown page is in.</summary>
        public static void Back() => Phone.Run(() =>
        {
            var page = Page;
            if (page.SendBackButtonPressed()) return;
            // A tab's parent is its tabbed page: the back key pops the page the navigation page holds.
            while (page.Parent is Page parent && !(parent is NavigationPage)) page = parent;
            if (page.Parent is NavigationPage nav && nav.Navigation.NavigationStack.Count > 1) nav.PopAsync();
            else if (Application.Current.MainPage is MasterDetailPage md) md.IsPresented = false;
        });

        /// <summary>Opens the side menu of a master-detail page.</summary>
        public static void Menu() => Phone.Run(() => ((MasterDetailPage)Application.Current.MainPage).IsPresented = true);
    }
}
