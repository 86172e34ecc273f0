using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace AthleticsManager.App.Infrastructure;

public static class RowSync
{
    //syncs rows with the model items by key; existing rows are reused so focus and selection stay.
    public static void Sync<TRow, TItem, TKey>(
        ObservableCollection<TRow> rows,
        IEnumerable<TItem> items,
        Func<TItem, TKey> itemKey,
        Func<TRow, TKey> rowKey,
        Func<TItem, TRow> create,
        Action<TRow, TItem> update) where TKey : notnull
    {
        // When two rows share a key, only the first is reused; the others are removed below.
        var existing = new Dictionary<TKey, TRow>();
        foreach (var row in rows)
            if (!existing.ContainsKey(rowKey(row))) existing[rowKey(row)] = row;
        var newRows = new List<TRow>();
        foreach (var item in items)
        {
            var key = itemKey(item);
            // An existing row is updated in place, not replaced, so bindings, focus and selection
            // survive.
            if (existing.TryGetValue(key, out var row))
                update(row, item);
            else
                row = create(item);
            newRows.Add(row);
        }
        var keep = new HashSet<TRow>(newRows);
        // Removal runs backwards so the indexes still to be visited do not shift.
        for (var i = rows.Count - 1; i >= 0; i--)
            if (!keep.Contains(rows[i]))
                rows.RemoveAt(i);
        // Moving rows instead of clearing and re-adding them raises fewer collection events and
        // keeps the view state. After the loop the row order matches items exactly.
        for (var i = 0; i < newRows.Count; i++)
        {
            if (i < rows.Count && ReferenceEquals(rows[i], newRows[i])) continue;
            var existingIndex = rows.IndexOf(newRows[i]);
            if (existingIndex >= 0) rows.Move(existingIndex, i);
            else rows.Insert(i, newRows[i]);
        }
    }

    //fills rows by position; with keepBlanks the trailing blank rows are kept
    public static void Fill<TRow, TItem>(
        ObservableCollection<TRow> rows,
        IReadOnlyList<TItem> items,
        Func<TRow> create,
        Action<TRow, TItem> fill,
        Func<TRow, bool> isBlank,
        bool keepBlanks)
    {
        var trailing = 0;
        if (keepBlanks)
            for (var i = rows.Count - 1; i >= 0 && isBlank(rows[i]); i--) trailing++;
        var keep = items.Count + trailing;
        // Surplus filled rows go from just past the items, so the kept blank rows stay at the end.
        while (rows.Count > keep) rows.RemoveAt(items.Count);
        while (rows.Count < keep) rows.Add(create());
        // Rows beyond the item count are left untouched, so the kept blank rows stay blank.
        for (var i = 0; i < items.Count; i++) fill(rows[i], items[i]);
    }
}
