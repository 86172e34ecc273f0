/*
 * Passes the selection of a multi-select grid or list box to an Action<IList> set as an attached
 * property. Setting the handler subscribes to SelectionChanged and calls it once at once with the
 * current selection. After that, each change to the list's own selection calls it again with a
 * fresh copy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace AthleticsManager.App.Views;

/// <summary>
/// Hands a list control's current selection to a handler set as an attached property,
/// without the selection code living behind the view.
/// </summary>
public static class GridBehavior
{
    public static readonly DependencyProperty SelectionHandlerProperty =
        DependencyProperty.RegisterAttached("SelectionHandler", typeof(Action<IList>),
            typeof(GridBehavior), new PropertyMetadata(null, OnSelectionHandlerChanged));

    public static Action<IList>? GetSelectionHandler(DependencyObject d) =>
        (Action<IList>?)d.GetValue(SelectionHandlerProperty);

    public static void SetSelectionHandler(DependencyObject d, Action<IList>? value) =>
        d.SetValue(SelectionHandlerProperty, value);

    private static void OnSelectionHandlerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // Only MultiSelector controls such as DataGrid, and ListBox, are served. Any other
        // Selector is ignored, so its handler never runs.
        if (d is not (MultiSelector or ListBox))
        {
            return;
        }
        var s = (Selector)d;
        // Unsubscribing first leaves exactly one subscription when the handler is replaced.
        // Setting null ends the subscription.
        s.SelectionChanged -= OnSelectionChanged;
        if (e.NewValue is Action<IList> handler)
        {
            s.SelectionChanged += OnSelectionChanged;
            // The handler gets a new list, not the live SelectedItems, so later selection changes
            // leave it unchanged.
            handler(SelectedItems(s).Cast<object?>().ToList());
        }
    }

    /// <summary>
    /// Any other Selector yields an empty array, though OnSelectionHandlerChanged already filters
    /// those out.
    /// </summary>
    private static IList SelectedItems(Selector s) => s switch
    {
        MultiSelector m => m.SelectedItems,
        ListBox l => l.SelectedItems,
        _ => Array.Empty<object?>(),
    };

    private static void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        var s = (Selector)sender;
        // SelectionChanged is a routed event that bubbles, so a selector nested inside a row would
        // otherwise call the handler too.
        if (e.OriginalSource != s) // a change raised by the items inside, not the list itself
        {
            return;
        }
        GetSelectionHandler(s)?.Invoke(SelectedItems(s).Cast<object?>().ToList());
    }
}
