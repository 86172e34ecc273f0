using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Threading;
using AthleticsManager.App.Resources;
using AthleticsManager.App.ViewModels;

namespace AthleticsManager.App.Views;

/// <summary>
/// The entry import: the file's lines in a grid whose columns follow the file, each with a
/// picker for the column's role; below, the event mapping and what went wrong.
/// </summary>
public partial class ImportView : UserControl
{
    private ImportViewModel? _vm;

    public ImportView()
    {
        InitializeComponent();
        DataContextChanged += (_, _) =>
        {
            if (_vm is not null)
            {
                _vm.LayoutChanged -= OnLayoutChanged;
            }

            _vm = DataContext as ImportViewModel;
            if (_vm is not null)
            {
                _vm.LayoutChanged += OnLayoutChanged;
            }

            BuildColumns();
        };
    }

    /// <summary>
    /// Deferred, because the reload that raises it can run inside a cell commit or a role change
    /// of the grid being rebuilt.
    /// </summary>
    private void OnLayoutChanged(object? sender, EventArgs e)
        => Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(BuildColumns));

    /// <summary>The line number, then one editable column per file column with its role picker as header.</summary>
    private void BuildColumns()
    {
        LinesGrid.Columns.Clear();
        if (_vm is null)
        {
            return;
        }

        LinesGrid.Columns.Add(new DataGridTextColumn
        {
            Header = Strings.Import_ColLine,
            Binding = new Binding(nameof(ImportLineVm.Number)),
            IsReadOnly = true,
        });
        foreach (ImportColumnVm column in _vm.Columns)
        {
            ComboBox role = new()
            {
                ItemsSource = column.Options,
                DisplayMemberPath = nameof(ColumnOption.Text),
                MinWidth = 100,
            };
            role.SetBinding(Selector.SelectedItemProperty,
                new Binding(nameof(ImportColumnVm.Selected)) { Source = column, Mode = BindingMode.TwoWay });
            LinesGrid.Columns.Add(new DataGridTextColumn
            {
                Header = role,
                Binding = new Binding($"Cells[{column.Index}].Text"),
            });
        }
    }
}
