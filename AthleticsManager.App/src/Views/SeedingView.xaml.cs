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
    /// Teilnehmer zur Startbahn ziehen (Drag &amp; Drop), auf der Bahn frei umsortieren, mit der Tastatur
    /// verschieben. Die Daten wandern über das <see cref="Dnd"/>-Payload (Formate <c>"seed"</c> bzw.
    /// <c>"slot"</c>, jeweils <c>IReadOnlyList&lt;long&gt;</c>).
    ///
    /// Jede Vorlauf-Bahn ist eine eigene <c>ListBox</c>.
    /// </summary>
    public SeedingView()
    {
        InitializeComponent();
    }

    private SeedingViewModel? Vm => DataContext as SeedingViewModel;

    /// <summary>Gerade unter einem Drag hervorgehobene Bahn (Zeilen-Hintergrund), wird beim Verlassen/Drop geloescht.</summary>
    private ListBoxItem? _highlighted;

    /// <summary>Die Vorlauf-Zeile (<c>ListBoxItem</c>) unter dem Zeiger.</summary>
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

    /// <summary>Hebt die bisher hervorgehobene Zeile ab und akzentuiert die neue.</summary>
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

    // Drop auf einer Vorlauf-Bahn (Zeilen- oder Lücken-Ziel) – es gibt pro Bahn eine ListBox.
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

    // Enter auf der Unseeded-Liste: den/die markierten Teilnehmer in die ersten freien Bahnen einsetzen.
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
            // Multi-select: Entf schickt alle markierten Teilnehmer aus der Bahn/dem Vorlauf zurück nach
            // unseeded (SelectedItems enthält jede markierte Zeile). Leere Slots (DragId 0) sind ausgeschlossen.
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
        // Fokus auf den verschobenen Slot in seiner neuen Container-Position erneut setzen – später im
        // Event-Loop, nachdem das Layout neu ist.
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
    /// Die ListBox (Vorlauf-Bahn), die <paramref name="slot"/> anzeigt. Wir suchen im visuellen Baum
    /// nach der ListBox, deren Items den <see cref="LaneSlotVm"/> enthalten.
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
