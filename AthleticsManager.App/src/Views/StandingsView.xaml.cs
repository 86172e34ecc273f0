using System;
using System.Windows;
using System.Windows.Controls;
using AthleticsManager.App.Resources;
using AthleticsManager.App.ViewModels;

namespace AthleticsManager.App.Views;

public partial class StandingsView : UserControl
{
    public StandingsView()
    {
        InitializeComponent();
        // The handler also runs when DataContext becomes null, so the old subscription is always
        // dropped and the grid ends up empty.
        DataContextChanged += (_, _) =>
        {
            // unsubscribe from the old vm, wire up the new one - rebuild teh combined standings columns when
            // disciplines change; a view-object whose context goes back to null leaves no subscription
            if (_vm is not null)
            {
                _vm.ColumnsChanged -= OnColumnsChanged;
            }

            _vm = DataContext as StandingsViewModel;
            if (_vm is not null)
            {
                _vm.ColumnsChanged += OnColumnsChanged;
            }

            BuildCombinedColumns();
        };
    }

    private StandingsViewModel? _vm;

    // rebuild the combined standings columns when the discipline list changes
    private void OnColumnsChanged(object? sender, EventArgs e) => BuildCombinedColumns();

    // the combined standings columns are built in code-behind rather than in xaml - the disciplines are known only at runtime;
    // headers are localized in code, the discipline columns bind to the row's Disciplines[i]
    private void BuildCombinedColumns()
    {
        // Columns are cleared before the null check, so a view without a StandingsViewModel shows
        // no stale columns.
        CombinedGrid.Columns.Clear();
        if (_vm is null)
        {
            return;
        }

        CombinedGrid.Columns.Add(Col(Strings.Column_Place, "Place", 50, style: "CellNumber", sort: "PlaceKey"));
        CombinedGrid.Columns.Add(Col(Strings.Column_Name, "Name", 170, style: "CellText"));
        CombinedGrid.Columns.Add(Col(Strings.Column_Team, "Team", 130, style: "CellText"));
        CombinedGrid.Columns.Add(Col(Strings.Column_Total, "Total", 60, style: "CellNumber", sort: "TotalKey"));
        // One column per discipline in DisciplineNames order; e.g. three disciplines give columns
        // Disciplines[0] to Disciplines[2] after the four fixed ones, seven columns in all.
        for (int i = 0; i < _vm.DisciplineNames.Count; i++)
        {
            CombinedGrid.Columns.Add(Col(_vm.DisciplineNames[i], $"Disciplines[{i}]", 100, style: "CellNumber"));
        }
    }

    // header/binding/width/element-style as one column - sort path usually = binding path (only the
    // place / total columns differ: there the key path), the per-discipline columns are not sortable
    private DataGridTextColumn Col(string header, string path, double width, string style, string? sort = null) =>
        new()
        {
            Header = header,
            Binding = new System.Windows.Data.Binding(path),
            Width = new DataGridLength(width),
            ElementStyle = (Style)FindResource(style),
            SortMemberPath = sort ?? path,
            CanUserSort = !path.StartsWith("Disciplines", StringComparison.Ordinal)
        };
}

/// <summary>
/// Selects <see cref="Template"/> for plain string items; for anything else it returns null, so the
/// default content template applies.
/// </summary>
public sealed class TextOnlyTemplateSelector : DataTemplateSelector
{
    /// <summary>
    /// The text-only cell template used when the item is a plain string.
    /// </summary>
    public DataTemplate? Template { get; set; }

    /// <summary>
    /// Returning null lets WPF fall back to the default content template for non-string items.
    /// </summary>
    public override DataTemplate? SelectTemplate(object item, DependencyObject container) =>
        item is string ? Template : null;
}
