using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using AthleticsManager.App.ViewModels;

namespace AthleticsManager.App.Views;

public partial class SeedingView : UserControl
{
    /// <summary>
    /// Drag participants onto a lane (drag &amp; drop), reorder them freely on the lanes, move them with the
    /// keyboard. The data travels in the <see cref="Dnd"/> payload (formats <c>"seed"</c> and
    /// <c>"slot"</c>, each an <c>IReadOnlyList&lt;long&gt;</c>).
    ///
    /// Each heat's lanes are a <c>ListBox</c> of their own.
    /// </summary>
    public SeedingView()
    {
        InitializeComponent();
    }

    private SeedingViewModel? Vm => DataContext as SeedingViewModel;

    /// <summary>The lane highlighted under a drag just now (row background), cleared on leave or drop.</summary>
    private ListBoxItem? _highlighted;

    /// <summary>The heat row (<c>ListBoxItem</c>) under the pointer.</summary>
    private static ListBoxItem? ItemUnder(DragEventArgs e)
    {
        // Walks up the visual tree from the hit element, since the drag source is usually a
        // TextBlock or border inside the row; returns null when no ListBoxItem encloses the
        // pointer.
        var d = e.OriginalSource as DependencyObject;
        while (d != null && d is not ListBoxItem)
        {
            d = VisualTreeHelper.GetParent(d);
        }

        return d as ListBoxItem;
    }

    /// <summary>Clears the row highlighted so far and highlights the new one.</summary>
    private void Highlight(ListBoxItem? item)
    {
        // Skipping the same item avoids clearing and re-setting the background on every DragOver
        // tick while the pointer stays on one row.
        if (item == _highlighted)
        {
            return;
        }

        // ClearValue rather than setting a brush, so the row falls back to its style background
        // instead of keeping a local value.
        _highlighted?.ClearValue(BackgroundProperty);
        _highlighted = item;
        _highlighted?.SetValue(BackgroundProperty, (Brush)FindResource("AccentLight"));
    }

    // Drop on a heat's lanes (a row or a gap as target) – there is one ListBox per heat.
    private void OnSlotDragOver(object sender, DragEventArgs e)
    {
        // Three conditions must all hold: editing allowed, a "seed" or "slot" payload, and a
        // LaneSlotVm under the pointer; otherwise the cursor shows no drop and no row is
        // highlighted.
        var canDrop = (Vm?.CanEdit ?? false) && Dnd.Get(e, new[] { "seed", "slot" }) is not null && Dnd.DataUnder<LaneSlotVm>(e) is not null;
        e.Effects = canDrop ? DragDropEffects.Move : DragDropEffects.None;
        Highlight(canDrop ? ItemUnder(e) : null);
        e.Handled = true;
    }

    private void OnSlotDragLeave(object sender, DragEventArgs e) => Highlight(null);

    private void OnSlotDrop(object sender, DragEventArgs e)
    {
        // Clear the highlight first so it never survives a drop, even when the payload or target
        // turns out to be missing.
        Highlight(null);
        if (Dnd.Get(e, new[] { "seed", "slot" }) is { } ids && Dnd.DataUnder<LaneSlotVm>(e) is { } slot)
        {
            Vm?.Place(ids, slot.HeatId, slot.Lane);
        }

        e.Handled = true;
    }

    private void OnUnseededDragOver(object sender, DragEventArgs e)
    {
        // Only "slot" payloads are accepted here, so items already unseeded cannot be dropped back
        // onto the unseeded list.
        e.Effects = (Vm?.CanEdit ?? false) && Dnd.Get(e, new[] { "slot" }) is not null ? DragDropEffects.Move : DragDropEffects.None;
        e.Handled = true;
    }

    private void OnUnseededDrop(object sender, DragEventArgs e)
    {
        if (Dnd.Get(e, new[] { "slot" }) is { } ids)
        {
            Vm?.Unseed(ids);
        }

        e.Handled = true;
    }

    // Enter on the unseeded list: put the selected participants into the first free lanes.
    private void OnUnseededKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Return && Vm is { } vm)
        {
            vm.PlaceInFreeLanes(UnseededList.SelectedItems.Cast<object>().OfType<SeedPersonVm>().Select(p => p.EntryId).ToList());
            e.Handled = true;
        }
    }

    // Keyboard on the selected lane slot (Del = back to unseeded; Alt+Arrow = move) – same handler for
    // every heat list. After the move we focus the moved item's container again (in whichever list now
    // shows it - it may have jumped to another lane/heat).
    private void OnSlotKeyDown(object sender, KeyEventArgs e)
    {
        if (Vm is not { } vm || sender is not ListBox list)
        {
            return;
        }

        // With Alt held WPF reports Key.System and puts the real key in SystemKey, so Alt+Arrow
        // would otherwise never match.
        var key = e.Key == Key.System ? e.SystemKey : e.Key;
        if (key == Key.Delete)
        {
            // Multi-select: Del sends every selected participant from the lane or heat back to
            // unseeded (SelectedItems holds each selected row). Empty slots (DragId 0) are left out.
            vm.Unseed(list.SelectedItems.OfType<LaneSlotVm>().Select(s => s.DragId).Where(id => id != 0).ToList());
            e.Handled = true;
            return;
        }

        // Modifiers must be exactly Alt; Alt+Shift or Ctrl+Alt arrows fall through to the list's
        // default handling.
        if (Keyboard.Modifiers != ModifierKeys.Alt || list.SelectedItem is not LaneSlotVm slot)
        {
            return;
        }

        var (laneDelta, heatDelta) = key switch
        {
            Key.Up => (-1, 0),
            Key.Down => (1, 0),
            Key.Left => (0, -1),
            Key.Right => (0, 1),
            _ => (0, 0)
        };
        if (laneDelta == 0 && heatDelta == 0)
        {
            return;
        }

        // Marked handled before the shift, so the ListBox does not also move its own selection
        // even when Shift returns null.
        e.Handled = true;
        var target = vm.Shift(slot, laneDelta, heatDelta);
        if (target == null)
        {
            return;
        }
        // Focus the moved slot again in its new container – later in the
        // event loop, once the layout is new.
        Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
        {
            // The slot may now sit in another heat's ListBox, so the owner is searched afresh
            // instead of reusing the sender.
            ListBox? owner = FindListFor(target);
            if (owner == null)
            {
                return;
            }

            owner.SelectedItem = target;
            (owner.ItemContainerGenerator.ContainerFromItem(target) as ListBoxItem)?.Focus();
        }));
    }

    /// <summary>
    /// The ListBox (a heat's lanes) that shows <paramref name="slot"/>. The visual tree is searched
    /// for the ListBox whose Items contain the <see cref="LaneSlotVm"/>.
    /// </summary>
    private ListBox? FindListFor(LaneSlotVm slot)
    {
        // Breadth-first search over the whole view; the first ListBox whose Items contain the slot
        // wins, and null results when no list shows it yet.
        var q = new System.Collections.Generic.Queue<DependencyObject>(new DependencyObject[] { this });
        while (q.Count > 0)
        {
            var d = q.Dequeue();
            if (d is ListBox lb && lb.Items.Contains(slot))
            {
                return lb;
            }

            for (int i = 0, n = VisualTreeHelper.GetChildrenCount(d); i < n; i++)
            {
                q.Enqueue(VisualTreeHelper.GetChild(d, i));
            }
        }

        return null;
    }
}
