using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using AthleticsManager.App.ViewModels;

namespace AthleticsManager.App.Views;

/// <summary>
/// Drag and drop the way a Windows program does it: cell text stays selectable, rows bound
/// for another list are dragged by holding down on them and letting go over it. A press
/// only selects — the drag starts once the mouse travels the system threshold while the
/// button is still down, and it carries every selected item together with the list's kind.
/// </summary>
public static class Dnd
{
    public const string Format = "AthleticsManager.Drag";

    public static readonly DependencyProperty KindProperty =
        DependencyProperty.RegisterAttached("Kind", typeof(string), typeof(Dnd),
            new PropertyMetadata(null, OnKindChanged));

    public static string? GetKind(DependencyObject d) => (string?)d.GetValue(KindProperty);
    public static void SetKind(DependencyObject d, string? value) => d.SetValue(KindProperty, value);

    private static void OnKindChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not ItemsControl list)
        {
            return;
        }
        // Always unhooks first, so setting Kind again never attaches the handlers twice, and
        // clearing it to null leaves them off.
        list.PreviewMouseLeftButtonDown -= OnDown;
        list.PreviewMouseMove -= OnMove;
        list.PreviewMouseLeftButtonUp -= OnUp;
        if (e.NewValue is not null)
        {
            list.PreviewMouseLeftButtonDown += OnDown;
            list.PreviewMouseMove += OnMove;
            list.PreviewMouseLeftButtonUp += OnUp;
        }
    }

    /// <summary>The row a hit falls into, found by walking up the visual tree.</summary>
    private static object? ItemAt(ItemsControl list, DependencyObject? source)
    {
        // A grid row's cells presenter is an items control too, so the walk goes on past it.
        while (source is not null && (source is not ItemsControl || source is System.Windows.Controls.Primitives.DataGridCellsPresenter))
        {
            if (source is DataGridRow row)
            {
                return row.Item;
            }
            if (source is ListBoxItem lbi)
            {
                return lbi.DataContext;
            }
            // A ContentElement such as a Run is not a Visual, and VisualTreeHelper throws on it,
            // so those hops go through the logical tree.
            source = source is Visual or System.Windows.Media.Media3D.Visual3D
                ? VisualTreeHelper.GetParent(source) : LogicalTreeHelper.GetParent(source);
        }
        return null;
    }

    private static IList Selected(ItemsControl list) => list switch
    {
        DataGrid g => g.SelectedItems,
        ListBox l => l.SelectedItems,
        _ => Array.Empty<object?>(),
    };

    /// <summary>
    /// Static state is shared by every list, which works because only one mouse press can be in
    /// progress at a time.
    /// </summary>
    private static Point _start;
    private static object? _pressedItem;
    private static bool _deferredSelect;  // a plain press on an existing multi-selection

    private static void OnDown(object sender, MouseButtonEventArgs e)
    {
        var list = (ItemsControl)sender;
        _start = e.GetPosition(null);
        _pressedItem = ItemAt(list, e.OriginalSource as DependencyObject);

        // A plain press on a member of an existing multi-selection only selects at release
        // — so a press that turns out to be a drag carries the whole selection, while a
        // plain click collapses it like Windows does.
        _deferredSelect = false;
        if (_pressedItem is not null && Keyboard.Modifiers == ModifierKeys.None
            && Selected(list) is { Count: > 1 } sel && sel.Contains(_pressedItem)
            // A text box keeps its own press — the caret and the double-click word selection
            // belong to it there, not to the row.
            && e.OriginalSource is not TextBox && e.ClickCount == 1)
        {
            _deferredSelect = true;
            // Swallowing the press stops the list from collapsing the selection to this row before
            // a drag can carry all of it.
            e.Handled = true;
        }
    }

    private static void OnUp(object sender, MouseButtonEventArgs e)
    {
        if (_deferredSelect && _pressedItem is not null)
        {
            _deferredSelect = false;
            // The collapse a swallowed press skipped happens here, on release, only when no drag
            // started in between.
            if (sender is DataGrid g)
            {
                g.SelectedItems.Clear();
                g.SelectedItem = _pressedItem;
            }
            else if (sender is ListBox l)
            {
                l.SelectedItems.Clear();
                l.SelectedItem = _pressedItem;
            }
        }
    }

    private static void OnMove(object sender, MouseEventArgs e)
    {
        if (e.LeftButton != MouseButtonState.Pressed || _pressedItem is null)
        {
            return;
        }
        var delta = _start - e.GetPosition(null);
        // The drag starts when either axis reaches its threshold, not only both.
        if (Math.Abs(delta.X) < SystemParameters.MinimumHorizontalDragDistance
            && Math.Abs(delta.Y) < SystemParameters.MinimumVerticalDragDistance)
        {
            return;
        }
        var list = (ItemsControl)sender;
        if (e.OriginalSource is TextBox { IsReadOnly: false })
        {
            return; // a cell edit owns the mouse
        }
        var items = Selected(list).Cast<object?>().ToList();
        // A press on an unselected row drags just that row, even while others are selected.
        if (!items.Contains(_pressedItem))
        {
            items = new List<object?> { _pressedItem };
        }
        // Id 0 counts as "not draggable", so rows without a stored id are dropped from the
        // payload.
        var ids = items.OfType<IDragItem>().Select(i => i.DragId).Where(id => id != 0).ToList();
        // Cleared before DoDragDrop, which blocks until the drop ends, so moves during and after
        // it start no second drag.
        _pressedItem = null;
        _deferredSelect = false;
        if (ids.Count == 0)
        {
            return;
        }
        var data = new DataObject(Format, new Payload(GetKind(list), ids));
        DragDrop.DoDragDrop(list, data, DragDropEffects.Move);
    }

    /// <summary>The dragged ids, when the drag carries one of the given kinds.</summary>
    public static IReadOnlyList<long>? Get(DragEventArgs e, params string[] kinds) =>
        e.Data.GetDataPresent(Format) && e.Data.GetData(Format) is Payload payload
            && kinds.Contains(payload.Kind)
            ? payload.Ids : null;

    /// <summary>The kind of the list a drag started from.</summary>
    public static string? KindOf(DragEventArgs e) =>
        e.Data.GetDataPresent(Format) ? (e.Data.GetData(Format) as Payload)?.Kind : null;

    /// <summary>What the pointer is over, reaching up through the visual tree to the nearest
    /// data context of the wanted type — the row or node a drop is aimed at.</summary>
    public static T? DataUnder<T>(RoutedEventArgs e) where T : class
    {
        DependencyObject? d = e.OriginalSource as DependencyObject;
        while (d is not null)
        {
            if (d is FrameworkElement fe && fe.DataContext is T t)
            {
                return t;
            }
            // Unlike ItemAt, Visual3D nodes take the logical branch here.
            d = d is Visual
                ? VisualTreeHelper.GetParent(d) : LogicalTreeHelper.GetParent(d);
        }
        return null;
    }

    /// <summary>What a drag carries: the kind of its source list and the dragged ids.</summary>
    public sealed class Payload
    {
        public Payload(string? kind, IReadOnlyList<long> ids)
        {
            Kind = kind;
            Ids = ids;
        }

        public string? Kind { get; }

        public IReadOnlyList<long> Ids { get; }
    }
}
