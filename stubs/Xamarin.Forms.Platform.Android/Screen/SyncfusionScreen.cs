// Stand-in for the device's screen and touch input (part of the console screen) over the Syncfusion stand-ins:
// SfDataGrid (a line per row with header and cell texts, template cells built and tappable, group captions with their
// summaries; `select` taps a row), SfPopupLayout (an open popup is shown over the page with its BindingContext),
// SfDatePicker/SfTimePicker (value and whether open; `pick` sets the value and presses OK, or presses Cancel), SfButton
// (`tap` clicks it) and SfLinearGauge (its pointer values).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.SfGauge.XForms;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.Pickers;
using Syncfusion.XForms.PopupLayout;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>The Syncfusion element kinds and the overlay of open popups and picker dialogs.</summary>
    static class SyncfusionScreen
    {
        static readonly ConditionalWeakTable<SfDataGrid, Dictionary<object, Dictionary<GridColumn, View>>> s_cells =
            new ConditionalWeakTable<SfDataGrid, Dictionary<object, Dictionary<GridColumn, View>>>();
        static readonly ConditionalWeakTable<SfPopupLayout, Button> s_closeButtons = new ConditionalWeakTable<SfPopupLayout, Button>();

        /// <summary>One grid row: its cells are made when it is shown.</summary>
        sealed class GridRow
        {
            public SfDataGrid Grid;
            public object Item;
        }

        /// <summary>A cell of a text column.</summary>
        sealed class GridCell
        {
            public string Header;
            public string Text;
        }

        /// <summary>A cell of a template column: the view built from its CellTemplate.</summary>
        sealed class GridTemplateCell
        {
            public GridRow Row;
            public string Header;
            public View View;
        }

        /// <summary>A group caption with the group's summaries.</summary>
        sealed class GridGroup
        {
            public string Caption;
            public List<string> Summaries;
        }

        /// <summary>An open SfPopupLayout, shown over the page.</summary>
        sealed class OpenPopup
        {
            public SfPopupLayout Layout;
        }

        internal static void Register()
        {
            ScreenRegistry.Register(typeof(SfDataGrid).FullName, new ScreenKind
            {
                Describe = o => GridState((SfDataGrid)o),
                Rows = o => GridRows((SfDataGrid)o),
                Children = ScreenKinds.None,
                Select = (o, row) => ScreenKinds.Enabled(o) && SelectRow((SfDataGrid)o, row),
            });
            ScreenRegistry.Register(typeof(GridRow).FullName, new ScreenKind { Quiet = true, Children = o => Cells((GridRow)o) });
            ScreenRegistry.Register(typeof(GridCell).FullName, new ScreenKind
            {
                Text = o => ((GridCell)o).Text,
                Describe = o => Header(((GridCell)o).Header) + ScreenKinds.Quote(((GridCell)o).Text),
                Children = ScreenKinds.None,
            });
            ScreenRegistry.Register(typeof(GridTemplateCell).FullName, new ScreenKind
            {
                Text = o => ((GridTemplateCell)o).Header,
                Describe = o => Header(((GridTemplateCell)o).Header).TrimEnd(),
                Children = o => ((GridTemplateCell)o).View == null ? Enumerable.Empty<object>() : new object[] { ((GridTemplateCell)o).View },
                Tap = o => TapCell((GridTemplateCell)o),
            });
            ScreenRegistry.Register(typeof(GridGroup).FullName, new ScreenKind
            {
                Text = o => ((GridGroup)o).Caption,
                Describe = o => string.Join("  ", new[] { ScreenKinds.Quote(((GridGroup)o).Caption) }.Concat(((GridGroup)o).Summaries)),
                Children = ScreenKinds.None,
            });
            ScreenRegistry.Register(typeof(SfPopupLayout).FullName, new ScreenKind
            {
                Quiet = true,
                Describe = o => ((SfPopupLayout)o).IsOpen ? "open (shown over the page)" : "closed",
                Children = o => new object[] { ((SfPopupLayout)o).Content },
            });
            ScreenRegistry.Register(typeof(OpenPopup).FullName, new ScreenKind
            {
                Describe = o => PopupState(((OpenPopup)o).Layout),
                Children = o => PopupChildren(((OpenPopup)o).Layout),
            });
            ScreenRegistry.RegisterOverlay(OpenDialogs);
            ScreenRegistry.Register(typeof(SfDatePicker).FullName, new ScreenKind
            {
                Text = o => ((SfDatePicker)o).HeaderText,
                Describe = o =>
                {
                    var p = (SfDatePicker)o;
                    return Title(p.HeaderText) + p.Date.ToString("d", CultureInfo.CurrentCulture) + PickerState(p.IsOpen, p.PickerMode);
                },
                Children = ScreenKinds.None,
                Pick = (o, value) => PickDate((SfDatePicker)o, value),
            });
            ScreenRegistry.Register(typeof(SfTimePicker).FullName, new ScreenKind
            {
                Text = o => ((SfTimePicker)o).HeaderText,
                Describe = o =>
                {
                    var p = (SfTimePicker)o;
                    return Title(p.HeaderText) + p.Time.ToString(@"hh\:mm", CultureInfo.InvariantCulture) + PickerState(p.IsOpen, p.PickerMode);
                },
                Children = ScreenKinds.None,
                Pick = (o, value) => PickTime((SfTimePicker)o, value),
            });
            ScreenRegistry.Register(typeof(SfButton).FullName, new ScreenKind
            {
                Text = o => ((SfButton)o).Text,
                Describe = o => "[" + ((SfButton)o).Text + "]",
                Children = ScreenKinds.None,
                Tap = o => ScreenKinds.Enabled(o) && ScreenKinds.Do(() => ((SfButton)o).SendClicked()),
            });
            ScreenRegistry.Register(typeof(SfLinearGauge).FullName, new ScreenKind
            {
                Describe = o => string.Join("; ", ((SfLinearGauge)o).Scales.Select(s => Number(s.MinimumValue) + ".." + Number(s.MaximumValue) +
                    (s.Pointers.Count == 0 ? "" : " at " + string.Join(", ", s.Pointers.Select(p => Number(p.Value)))))),
                Children = ScreenKinds.None,
            });
        }

        static string Number(double d) => d.ToString("0.##", CultureInfo.InvariantCulture);

        static string Header(string header) => string.IsNullOrEmpty(header) ? "" : header + ": ";

        static string Title(string title) => string.IsNullOrEmpty(title) ? "" : ScreenKinds.Quote(title) + " ";

        #region SfDataGrid

        static bool IsSelected(SfDataGrid grid, object item) => grid.SelectionMode == SelectionMode.Multiple
            ? grid.SelectedItems.Contains(item)
            : item != null && Equals(grid.SelectedItem, item);

        static string GridState(SfDataGrid grid)
        {
            var rows = grid.GetRows();
            var selected = Enumerable.Range(0, rows.Count).Where(i => IsSelected(grid, rows[i])).ToList();
            string group = grid.GroupColumnDescriptions.FirstOrDefault()?.ColumnName;
            return rows.Count + (rows.Count == 1 ? " row" : " rows") + (selected.Count > 0 ? ", selected " + string.Join(",", selected) : "") +
                   (group == null ? "" : ", grouped by " + group) +
                   (rows.Count > 0 ? "" : ", columns " + string.Join(" | ", grid.Columns.Select(c => string.IsNullOrEmpty(c.HeaderText) ? c.MappingName : c.HeaderText)));
        }

        // Rows in display order; when grouped, a caption row (with the group's summaries) before each group.
        static IEnumerable<ScreenRow> GridRows(SfDataGrid grid)
        {
            var rows = grid.GetRows();
            var cells = s_cells.GetValue(grid, g => new Dictionary<object, Dictionary<GridColumn, View>>(ReferenceEqualityComparer.Instance));
            var alive = new HashSet<object>(rows, ReferenceEqualityComparer.Instance);
            foreach (object stale in cells.Keys.Where(k => !alive.Contains(k)).ToList())
            {
                cells.Remove(stale);
            }
            var result = new List<ScreenRow>();
            GroupColumnDescription group = grid.GroupColumnDescriptions.FirstOrDefault();
            var keys = group == null ? null : rows.Select(r => GroupKey(grid, group, r)).ToList();
            var summaries = group == null ? null : grid.GetGroupSummaries();
            for (int i = 0; i < rows.Count; i++)
            {
                if (keys != null && (i == 0 || !Equals(keys[i], keys[i - 1])))
                {
                    int count = 1;
                    while (i + count < rows.Count && Equals(keys[i + count], keys[i]))
                    {
                        count++;
                    }
                    string caption = string.IsNullOrEmpty(grid.GroupCaptionTextFormat)
                        ? keys[i] + " (" + count + (count == 1 ? " item)" : " items)")
                        : grid.GroupCaptionTextFormat.Replace("{Key}", keys[i]?.ToString()).Replace("{ItemsCount}", count.ToString(CultureInfo.InvariantCulture));
                    var texts = summaries.Where(s => Equals(s.Key, keys[i])).Select(grid.GetSummaryText).ToList();
                    result.Add(new ScreenRow(-1, keys[i], new GridGroup { Caption = caption, Summaries = texts }, false));
                }
                result.Add(new ScreenRow(i, rows[i], new GridRow { Grid = grid, Item = rows[i] }, IsSelected(grid, rows[i])));
            }
            return result;
        }

        static object GroupKey(SfDataGrid grid, GroupColumnDescription group, object row) => group.Converter != null
            ? group.Converter.Convert(row, typeof(object), null, CultureInfo.CurrentCulture)
            : grid.View.GetPropertyValue(row, group.ColumnName);

        static IEnumerable<object> Cells(GridRow row)
        {
            if (row.Grid.Columns.Count == 0)
            {
                return new object[] { new GridCell { Text = row.Item?.ToString() } };
            }
            return row.Grid.Columns.Select(column =>
            {
                string header = string.IsNullOrEmpty(column.HeaderText) ? column.MappingName : column.HeaderText;
                return column is GridTemplateColumn template
                    ? (object)new GridTemplateCell { Row = row, Header = header, View = CellView(row, template) }
                    : new GridCell { Header = header, Text = row.Grid.GetCellText(row.Item, column) };
            }).ToList();
        }

        // Each template cell is built once per row and column and kept while the row stays in the grid.
        static View CellView(GridRow row, GridTemplateColumn column)
        {
            var byRow = s_cells.GetValue(row.Grid, g => new Dictionary<object, Dictionary<GridColumn, View>>(ReferenceEqualityComparer.Instance));
            if (!byRow.TryGetValue(row.Item, out var byColumn))
            {
                byRow[row.Item] = byColumn = new Dictionary<GridColumn, View>();
            }
            if (!byColumn.TryGetValue(column, out View view))
            {
                try
                {
                    view = row.Grid.GetCellView(row.Item, column);
                }
                catch (Exception ex)
                {
                    ScreenRegistry.Say("! screen: the cell template of " + ScreenKinds.Quote(column.MappingName) + " failed: " + ex.Message);
                }
                byColumn[column] = view;
            }
            return view;
        }

        static bool SelectRow(SfDataGrid grid, string row)
        {
            if (!ScreenKinds.RowIndex(row, grid.GetRows().Count, out int index))
            {
                return true;
            }
            if (grid.SelectionMode == SelectionMode.None)
            {
                ScreenRegistry.Say("! selection is off in this grid; tap the row's content instead");
                return true;
            }
            grid.TapRow(index);
            return true;
        }

        // Tapping a template cell taps the first tappable view inside it; a cell with none selects the row.
        static bool TapCell(GridTemplateCell cell)
        {
            if (cell.View != null && TapFirst(cell.View))
            {
                return true;
            }
            return SelectRow(cell.Row.Grid, cell.Row.Grid.GetRows().IndexOf(cell.Row.Item).ToString(CultureInfo.InvariantCulture));
        }

        static bool TapFirst(Element element)
        {
            if (element is VisualElement ve && !ve.IsVisible)
            {
                return false;
            }
            if (element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
            {
                if (ScreenKinds.Enabled(view))
                {
                    foreach (TapGestureRecognizer tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                    {
                        tap.SendTapped(view);
                    }
                }
                return true;
            }
            if (ScreenRegistry.Find(element.GetType())?.Tap is Func<object, bool> kindTap)
            {
                kindTap(element);
                return true;
            }
            return ((IElementController)element).LogicalChildren.ToList().Any(TapFirst);
        }

        #endregion

        #region Popups and picker dialogs

        // Over the page: open picker dialogs first, then open popups, innermost first.
        static IEnumerable<object> OpenDialogs()
        {
            var popups = new List<object>();
            var pickers = new List<object>();
            if (HeadlessPlatform.CurrentPage is Page page)
            {
                Collect(page, popups, pickers);
            }
            popups.Reverse();
            return pickers.Concat(popups);
        }

        static void Collect(Element element, List<object> popups, List<object> pickers)
        {
            if (element is VisualElement ve && !ve.IsVisible)
            {
                return;
            }
            switch (element)
            {
                case SfPopupLayout popup when popup.IsOpen && popup.PopupContent != null:
                    popups.Add(new OpenPopup { Layout = popup });
                    Collect(popup.PopupContent, popups, pickers);
                    break;
                case SfDatePicker date when date.IsOpen && date.PickerMode == PickerMode.Dialog:
                    pickers.Add(date);
                    break;
                case SfTimePicker time when time.IsOpen && time.PickerMode == PickerMode.Dialog:
                    pickers.Add(time);
                    break;
            }
            foreach (Element child in ((IElementController)element).LogicalChildren.ToList())
            {
                Collect(child, popups, pickers);
            }
        }

        static string PopupState(SfPopupLayout layout)
        {
            string name = ScreenBuilder.NameOf(layout);
            object context = layout.BindingContext;
            string contextText = context == null ? "null" : ScreenBuilder.TypeName(context) +
                (context.ToString() == context.GetType().ToString() ? "" : " " + ScreenKinds.Quote(context.ToString()));
            return (name == null ? "" : "#" + name + " ") + Title(layout.PopupView?.HeaderTitle) + "BindingContext " + contextText;
        }

        // The popup's content, then its close button when the popup view shows one.
        static IEnumerable<object> PopupChildren(SfPopupLayout layout)
        {
            var children = new List<object> { layout.PopupContent };
            if (layout.PopupView?.ShowCloseButton ?? false)
            {
                // The popup view's close icon appears here as a Button built once per layout, and
                // clicking it dismisses the popup.
                children.Add(s_closeButtons.GetValue(layout, l =>
                {
                    var close = new Button { Text = "close popup" };
                    close.Clicked += (s, e) => l.Dismiss();
                    return close;
                }));
            }
            return children;
        }

        static string PickerState(bool open, PickerMode mode) => open
            ? " (open: pick <value>, ok or cancel)"
            : mode == PickerMode.Dialog ? " (closed)" : "";

        static bool CanPick(View picker, bool open, PickerMode mode)
        {
            if (!ScreenKinds.Enabled(picker))
            {
                return false;
            }
            if (!open && mode == PickerMode.Dialog)
            {
                ScreenRegistry.Say("! the " + ScreenBuilder.TypeName(picker) + " is closed: open it from the app first");
                return false;
            }
            return true;
        }

        static bool PickDate(SfDatePicker picker, string value)
        {
            if (!CanPick(picker, picker.IsOpen, picker.PickerMode))
            {
                return true;
            }
            if (string.Equals(value, "cancel", StringComparison.OrdinalIgnoreCase))
            {
                picker.ClickCancel();
            }
            else if (string.Equals(value, "ok", StringComparison.OrdinalIgnoreCase))
            {
                picker.ClickOk();
            }
            else
            {
                ScreenKinds.Parsed(DateTime.TryParse(value, CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime date), value, () =>
                {
                    picker.Date = date.Date;
                    picker.ClickOk();
                });
            }
            return true;
        }

        static bool PickTime(SfTimePicker picker, string value)
        {
            if (!CanPick(picker, picker.IsOpen, picker.PickerMode))
            {
                return true;
            }
            if (string.Equals(value, "cancel", StringComparison.OrdinalIgnoreCase))
            {
                picker.ClickCancel();
            }
            else if (string.Equals(value, "ok", StringComparison.OrdinalIgnoreCase))
            {
                picker.ClickOk();
            }
            else
            {
                bool ok = TimeSpan.TryParse(value, CultureInfo.InvariantCulture, out TimeSpan time);
                if (!ok && DateTime.TryParse(value, CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime clock))
                {
                    ok = true;
                    time = clock.TimeOfDay;
                }
                ScreenKinds.Parsed(ok, value, () =>
                {
                    picker.Time = time;
                    picker.ClickOk();
                });
            }
            return true;
        }

        #endregion
    }
}
