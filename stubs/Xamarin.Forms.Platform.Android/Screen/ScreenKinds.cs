// Stand-in for the device's screen and touch input (part of the console screen): how the built-in Xamarin.Forms
// views are shown and operated, registered through ScreenRegistry like any later kind.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>The built-in element kinds.</summary>
    static class ScreenKinds
    {
        const int MaxItems = 30;
        static readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> s_rowViews = new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();
        static readonly ConditionalWeakTable<ItemsView, object> s_watchedSources = new ConditionalWeakTable<ItemsView, object>();

        internal static string Quote(string s) => s == null ? "\"\"" : "\"" + s.Replace("\n", "\\n") + "\"";

        internal static IEnumerable<object> None(object o) => Enumerable.Empty<object>();

        internal static void RegisterBuiltIns()
        {
            var quiet = new ScreenKind { Quiet = true };
            foreach (string container in new[] { "Layout", "ContentView", "ScrollView", "ContentPresenter", "TemplatedView" })
            {
                ScreenRegistry.Register(container, quiet);
            }
            ScreenRegistry.Register("View", new ScreenKind { Describe = o => "" });
            // A BoxView never appears on this screen, nor anything inside it, though a device
            // draws it as a filled rectangle.
            ScreenRegistry.Register("BoxView", new ScreenKind { Hidden = true });
            ScreenRegistry.Register("Image", new ScreenKind { Quiet = true, Text = o => Source(((Image)o).Source), Children = None });
            ScreenRegistry.Register("Label", new ScreenKind
            {
                // An empty label (no text yet) matches `tap @N`, so a tappable blank in a list row can be reached.
                Text = o => ((Label)o).FormattedText?.ToString() ?? ((Label)o).Text ?? "",
                Children = None,
            });
            ScreenRegistry.Register("Button", new ScreenKind
            {
                Text = o => ((Button)o).Text,
                Describe = o => "[" + ((Button)o).Text + "]",
                Children = None,
                // A finger presses, releases and so clicks.
                Tap = o => Enabled(o) && Do(() => { ((IButtonController)o).SendPressed(); ((IButtonController)o).SendReleased(); ((IButtonController)o).SendClicked(); }),
            });
            ScreenRegistry.Register("ImageButton", new ScreenKind
            {
                Text = o => Source(((ImageButton)o).Source),
                Describe = o => "[image " + Source(((ImageButton)o).Source) + "]",
                Tap = o => Enabled(o) && Do(() => { ((IButtonController)o).SendPressed(); ((IButtonController)o).SendReleased(); ((IButtonController)o).SendClicked(); }),
            });
            ScreenRegistry.Register("Entry", new ScreenKind
            {
                Text = o => ((Entry)o).Placeholder,
                Describe = o =>
                {
                    var e = (Entry)o;
                    string text = e.IsPassword && !string.IsNullOrEmpty(e.Text) ? new string('*', e.Text.Length) : e.Text;
                    return Quote(text) + (string.IsNullOrEmpty(e.Placeholder) ? "" : " placeholder " + Quote(e.Placeholder)) + (e.IsReadOnly ? " (read-only)" : "");
                },
                Type = (o, text) => Enabled(o) && Typed((InputView)o, text, () => ((Entry)o).SendCompleted()),
            });
            ScreenRegistry.Register("Editor", new ScreenKind
            {
                Text = o => ((Editor)o).Placeholder,
                Describe = o => Quote(((Editor)o).Text) + (string.IsNullOrEmpty(((Editor)o).Placeholder) ? "" : " placeholder " + Quote(((Editor)o).Placeholder)),
                Type = (o, text) => Enabled(o) && Typed((InputView)o, text, () => ((Editor)o).SendCompleted()),
            });
            ScreenRegistry.Register("SearchBar", new ScreenKind
            {
                Text = o => ((SearchBar)o).Placeholder,
                Describe = o => Quote(((SearchBar)o).Text) + (string.IsNullOrEmpty(((SearchBar)o).Placeholder) ? "" : " placeholder " + Quote(((SearchBar)o).Placeholder)),
                Type = (o, text) => Enabled(o) && Typed((InputView)o, text, () => ((SearchBar)o).OnSearchButtonPressed()),
            });
            ScreenRegistry.Register("Picker", new ScreenKind
            {
                Text = o => ((Picker)o).Title,
                Describe = o =>
                {
                    var p = (Picker)o;
                    string selected = p.SelectedIndex >= 0 && p.SelectedIndex < p.Items.Count ? Quote(p.Items[p.SelectedIndex]) : "(none)";
                    return (string.IsNullOrEmpty(p.Title) ? "" : "title " + Quote(p.Title) + " ") + selected + " of " + List(p.Items);
                },
                Tap = o => Do(() => ScreenRegistry.Say("items of the picker: " + string.Join(" | ", ((Picker)o).Items.Select((s, i) => i + ":" + s)))),
                Pick = (o, value) =>
                {
                    var p = (Picker)o;
                    int index = IndexOf(p.Items.ToList(), value);
                    if (index < 0)
                    {
                        ScreenRegistry.Say("! no item " + Quote(value) + " in " + List(p.Items));
                        return true;
                    }
                    return Enabled(o) && Do(() => p.SelectedIndex = index);
                },
            });
            ScreenRegistry.Register("DatePicker", new ScreenKind
            {
                Describe = o => ((DatePicker)o).Date.ToString(string.IsNullOrEmpty(((DatePicker)o).Format) ? "d" : ((DatePicker)o).Format, CultureInfo.CurrentCulture),
                Pick = (o, value) => Enabled(o) && Parsed(DateTime.TryParse(value, CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime d), value, () => ((DatePicker)o).Date = d.Date),
            });
            ScreenRegistry.Register("TimePicker", new ScreenKind
            {
                Describe = o => ((TimePicker)o).Time.ToString(@"hh\:mm"),
                Pick = (o, value) => Enabled(o) && Parsed(TimeSpan.TryParse(value, CultureInfo.InvariantCulture, out TimeSpan t), value, () => ((TimePicker)o).Time = t),
            });
            ScreenRegistry.Register("Switch", new ScreenKind
            {
                Describe = o => ((Switch)o).IsToggled ? "on" : "off",
                Toggle = o => Enabled(o) && Do(() => ((Switch)o).IsToggled = !((Switch)o).IsToggled),
                Tap = o => Enabled(o) && Do(() => ((Switch)o).IsToggled = !((Switch)o).IsToggled),
            });
            ScreenRegistry.Register("CheckBox", new ScreenKind
            {
                Describe = o => ((CheckBox)o).IsChecked ? "[x]" : "[ ]",
                Toggle = o => Enabled(o) && Do(() => ((CheckBox)o).IsChecked = !((CheckBox)o).IsChecked),
                Tap = o => Enabled(o) && Do(() => ((CheckBox)o).IsChecked = !((CheckBox)o).IsChecked),
            });
            ScreenRegistry.Register("RadioButton", new ScreenKind
            {
                Text = o => ((RadioButton)o).Content as string,
                Describe = o => (((RadioButton)o).IsChecked ? "(o) " : "( ) ") + Quote(((RadioButton)o).Content as string),
                Tap = o => Enabled(o) && Do(() => ((RadioButton)o).IsChecked = true),
                Toggle = o => Enabled(o) && Do(() => ((RadioButton)o).IsChecked = true),
            });
            ScreenRegistry.Register("Slider", new ScreenKind
            {
                Describe = o => ((Slider)o).Value.ToString(CultureInfo.InvariantCulture),
                Pick = (o, v) => Enabled(o) && Parsed(double.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out double d), v, () => ((Slider)o).Value = d),
            });
            ScreenRegistry.Register("Stepper", new ScreenKind
            {
                Describe = o => ((Stepper)o).Value.ToString(CultureInfo.InvariantCulture),
                Pick = (o, v) => Enabled(o) && Parsed(double.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out double d), v, () => ((Stepper)o).Value = d),
            });
            ScreenRegistry.Register("ActivityIndicator", new ScreenKind { IsShown = o => ((ActivityIndicator)o).IsRunning, Describe = o => "running" });
            ScreenRegistry.Register("ProgressBar", new ScreenKind { Describe = o => ((ProgressBar)o).Progress.ToString("P0", CultureInfo.InvariantCulture) });
            ScreenRegistry.Register("WebView", new ScreenKind { Describe = o => (((WebView)o).Source as UrlWebViewSource)?.Url ?? "(html)" });
            ScreenRegistry.Register("SwipeView", new ScreenKind
            {
                Quiet = true,
                Children = o =>
                {
                    var s = (SwipeView)o;
                    IEnumerable<object> items = new[] { s.LeftItems, s.RightItems, s.TopItems, s.BottomItems }
                        .Where(i => i != null).SelectMany(i => i.Cast<object>());
                    return new object[] { s.Content }.Concat(items);
                },
            });
            ScreenRegistry.Register("MenuItem", new ScreenKind
            {
                Text = o => ((MenuItem)o).Text,
                Describe = o => "[" + ((MenuItem)o).Text + "]",
                Tap = o => Do(() => ((IMenuItemController)o).Activate()),
            });
            ScreenRegistry.Register("SwipeItem", new ScreenKind
            {
                Text = o => ((SwipeItem)o).Text,
                Describe = o => "[" + ((SwipeItem)o).Text + "]",
                Tap = o => Do(() => ((SwipeItem)o).OnInvoked()),
            });
            ScreenRegistry.Register("TextCell", new ScreenKind
            {
                Text = o => ((TextCell)o).Text,
                Describe = o => Quote(((TextCell)o).Text) + (string.IsNullOrEmpty(((TextCell)o).Detail) ? "" : " " + Quote(((TextCell)o).Detail)),
                Children = None,
            });
            ScreenRegistry.Register("SwitchCell", new ScreenKind
            {
                Text = o => ((SwitchCell)o).Text,
                Describe = o => Quote(((SwitchCell)o).Text) + (((SwitchCell)o).On ? " on" : " off"),
                Toggle = o => Do(() => ((SwitchCell)o).On = !((SwitchCell)o).On),
                Children = None,
            });
            ScreenRegistry.Register("EntryCell", new ScreenKind
            {
                Text = o => ((EntryCell)o).Label,
                Describe = o => Quote(((EntryCell)o).Label) + " " + Quote(((EntryCell)o).Text),
                Type = (o, text) => Do(() =>
                {
                    ((EntryCell)o).Text = text;
                    ((IEntryCellController)o).SendCompleted();
                }),
                Children = None,
            });
            ScreenRegistry.Register("ViewCell", new ScreenKind { Quiet = true, Children = o => new object[] { ((ViewCell)o).View } });
            ScreenRegistry.Register("ListView", new ScreenKind
            {
                Describe = o => Count(ListViewRows((ListView)o)),
                Rows = o => ListViewRows((ListView)o),
                Children = o => new[] { ((ListView)o).Header, ((ListView)o).Footer }.OfType<View>(),
                Select = (o, row) => Enabled(o) && SelectListViewRow((ListView)o, row),
            });
            ScreenRegistry.Register("ItemsView", new ScreenKind
            {
                Describe = o => Count(ItemsViewRows((ItemsView)o)) + (ItemsViewRows((ItemsView)o).Any() ? "" : EmptyText((ItemsView)o)),
                Rows = o => ItemsViewRows((ItemsView)o),
                Children = o =>
                {
                    var iv = (ItemsView)o;
                    var list = new List<object>();
                    if (iv is StructuredItemsView s && s.Header is View header) list.Add(header);
                    if (!ItemsViewRows(iv).Any() && iv.EmptyView is View empty) list.Add(empty);
                    if (iv is StructuredItemsView f && f.Footer is View footer) list.Add(footer);
                    return list;
                },
                Select = (o, row) => Enabled(o) && SelectItemsViewRow((ItemsView)o, row),
            });
        }

        internal static bool Do(Action action)
        {
            action();
            return true;
        }

        internal static bool Enabled(object o)
        {
            if (o is VisualElement ve && !ve.IsEnabled)
            {
                ScreenRegistry.Say("! " + o.GetType().Name + " is disabled");
                return false;
            }
            return true;
        }

        internal static bool Parsed(bool ok, string value, Action set)
        {
            if (!ok)
            {
                ScreenRegistry.Say("! can't read " + Quote(value));
                return true;
            }
            set();
            return true;
        }

        // type: focus, set the text, complete (Enter), unfocus — as a person typing then leaving the field.
        static bool Typed(InputView view, string text, Action completed)
        {
            if (view.IsReadOnly)
            {
                ScreenRegistry.Say("! " + view.GetType().Name + " is read-only");
                return true;
            }
            view.SetValue(VisualElement.IsFocusedPropertyKey, true);
            // The whole text arrives in one set, so TextChanged fires once with the old and new
            // text, where typing on a device raises it once per keystroke; Completed is then
            // raised on every type, as if Enter were always pressed, while leaving a device's
            // field without Enter raises no Completed.
            view.SetValue(InputView.TextProperty, text);
            completed();
            view.SetValue(VisualElement.IsFocusedPropertyKey, false);
            return true;
        }

        internal static string Source(ImageSource source) => source switch
        {
            FileImageSource f => f.File,
            UriImageSource u => u.Uri?.ToString(),
            null => null,
            _ => source.GetType().Name,
        };

        static string List(IEnumerable<string> items)
        {
            var list = items.ToList();
            return "[" + string.Join(" | ", list.Take(MaxItems)) + (list.Count > MaxItems ? " | ... +" + (list.Count - MaxItems) : "") + "]";
        }

        static string Count(IEnumerable<ScreenRow> rows)
        {
            var list = rows.Where(r => r.Index >= 0).ToList();
            int selected = list.FindIndex(r => r.Selected);
            return list.Count + (list.Count == 1 ? " row" : " rows") + (selected >= 0 ? ", selected " + list[selected].Index : "");
        }

        static string EmptyText(ItemsView iv) => iv.EmptyView is string s ? " (empty: " + Quote(s) + ")" : "";

        // An item by its text (exact, then contained, ignoring case) or by its index.
        internal static int IndexOf(IList<string> items, string value)
        {
            int i = items.ToList().FindIndex(s => string.Equals(s, value, StringComparison.OrdinalIgnoreCase));
            if (i < 0)
            {
                i = items.ToList().FindIndex(s => s != null && s.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0);
            }
            if (i < 0 && int.TryParse(value, out int n) && n >= 0 && n < items.Count)
            {
                i = n;
            }
            return i;
        }

        internal static bool RowIndex(string row, int count, out int index)
        {
            if (!int.TryParse(row, out index) || index < 0 || index >= count)
            {
                ScreenRegistry.Say("! no row " + row + " (" + count + " rows)");
                return false;
            }
            return true;
        }

        static IEnumerable<ScreenRow> ListViewRows(ListView lv)
        {
            var items = ((ITemplatedItemsView<Cell>)lv).TemplatedItems;
            var rows = new List<ScreenRow>();
            int index = 0;
            if (!lv.IsGroupingEnabled)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    Cell cell = items[i];
                    rows.Add(new ScreenRow(index++, cell.BindingContext, cell, cell.BindingContext != null && Equals(cell.BindingContext, lv.SelectedItem)));
                }
                return rows;
            }
            for (int g = 0; g < items.Count; g++)
            {
                var group = items.GetGroup(g);
                rows.Add(new ScreenRow(-1, group.BindingContext, group.HeaderContent, false));
                for (int j = 0; j < group.Count; j++)
                {
                    Cell cell = group[j];
                    rows.Add(new ScreenRow(index++, cell.BindingContext, cell, cell.BindingContext != null && Equals(cell.BindingContext, lv.SelectedItem)));
                }
            }
            return rows;
        }

        static bool SelectListViewRow(ListView lv, string row)
        {
            var items = ((ITemplatedItemsView<Cell>)lv).TemplatedItems;
            if (!lv.IsGroupingEnabled)
            {
                if (RowIndex(row, items.Count, out int i))
                {
                    lv.NotifyRowTapped(0, i, items[i]);
                }
                return true;
            }
            int total = Enumerable.Range(0, items.Count).Sum(g => items.GetGroup(g).Count);
            if (!RowIndex(row, total, out int index))
            {
                return true;
            }
            for (int g = 0; g < items.Count; g++)
            {
                var group = items.GetGroup(g);
                if (index < group.Count)
                {
                    lv.NotifyRowTapped(g, index, group[index]);
                    return true;
                }
                index -= group.Count;
            }
            return true;
        }

        // No renderer builds CollectionView rows: each row view is made from the ItemTemplate with the item as its
        // BindingContext, kept per item, and added as a logical child of the list.
        static IEnumerable<ScreenRow> ItemsViewRows(ItemsView iv)
        {
            var rows = new List<ScreenRow>();
            if (iv.ItemsSource == null)
            {
                return rows;
            }
            // Row views here are built for every item in the source, not only rows on screen, and
            // each stays bound to its own item until that item leaves the list; a device builds
            // views only for visible rows and rebinds them to other items as the list scrolls.
            var cache = s_rowViews.GetOrCreateValue(iv);
            WatchRemovals(iv, cache);
            var alive = new HashSet<object>();
            bool grouped = iv is GroupableItemsView g && g.IsGrouped;
            int index = 0;
            foreach (object item in iv.ItemsSource)
            {
                if (grouped)
                {
                    rows.Add(new ScreenRow(-1, item, RowView(iv, cache, alive, ((GroupableItemsView)iv).GroupHeaderTemplate, item), false));
                    foreach (object child in item as IEnumerable ?? Array.Empty<object>())
                    {
                        rows.Add(new ScreenRow(index++, child, RowView(iv, cache, alive, iv.ItemTemplate, child), IsSelected(iv, child)));
                    }
                }
                else
                {
                    rows.Add(new ScreenRow(index++, item, RowView(iv, cache, alive, iv.ItemTemplate, item), IsSelected(iv, item)));
                }
            }
            foreach (object stale in cache.Keys.Where(k => !alive.Contains(k)).ToList())
            {
                iv.RemoveLogicalChild(cache[stale]);
                cache.Remove(stale);
            }
            return rows;
        }

        // As on a device, an item removed from the list loses its row view, so an item put back gets a new one, bound afresh.
        static void WatchRemovals(ItemsView iv, Dictionary<object, View> cache)
        {
            if (!(iv.ItemsSource is System.Collections.Specialized.INotifyCollectionChanged source) || (s_watchedSources.TryGetValue(iv, out object watched) && watched == source))
            {
                return;
            }
            s_watchedSources.AddOrUpdate(iv, source);
            source.CollectionChanged += (sender, e) =>
            {
                foreach (object item in e.OldItems ?? Array.Empty<object>())
                {
                    if (item != null && cache.Remove(item, out View view))
                    {
                        iv.RemoveLogicalChild(view);
                    }
                }
            };
        }

        static View RowView(ItemsView iv, Dictionary<object, View> cache, HashSet<object> alive, DataTemplate template, object item)
        {
            if (item == null)
            {
                return null;
            }
            alive.Add(item);
            if (cache.TryGetValue(item, out View view))
            {
                return view;
            }
            if (template is DataTemplateSelector selector)
            {
                template = selector.SelectTemplate(item, iv);
            }
            object content = template?.CreateContent();
            view = content as View ?? (content as ViewCell)?.View;
            if (view == null)
            {
                return null;
            }
            iv.AddLogicalChild(view);
            view.BindingContext = item;
            cache[item] = view;
            return view;
        }

        static bool IsSelected(ItemsView iv, object item) => iv is SelectableItemsView s &&
            (s.SelectionMode == SelectionMode.Single ? Equals(s.SelectedItem, item) : s.SelectionMode == SelectionMode.Multiple && s.SelectedItems.Contains(item));

        static bool SelectItemsViewRow(ItemsView iv, string row)
        {
            var rows = ItemsViewRows(iv).Where(r => r.Index >= 0).ToList();
            if (!RowIndex(row, rows.Count, out int index))
            {
                return true;
            }
            object item = rows[index].Item;
            if (iv is CarouselView carousel)
            {
                carousel.CurrentItem = item;
                return true;
            }
            if (!(iv is SelectableItemsView s) || s.SelectionMode == SelectionMode.None)
            {
                ScreenRegistry.Say("! selection is off in this list; tap the row's content instead");
                return true;
            }
            if (s.SelectionMode == SelectionMode.Single)
            {
                s.SelectedItem = item;
            }
            else if (!s.SelectedItems.Remove(item))
            {
                s.SelectedItems.Add(item);
            }
            return true;
        }
    }
}
