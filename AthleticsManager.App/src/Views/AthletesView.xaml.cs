using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AthleticsManager.App.ViewModels;

namespace AthleticsManager.App.Views;

/// <summary>
/// Clubs on the left, the athletes of the selected club in an editable grid on the right.
/// Dragging athletes onto another club moves them.
/// </summary>
public partial class AthletesView : UserControl
{
    private AthletesViewModel? _vm;

    public AthletesView()
    {
        InitializeComponent();

        // Unhooks the previous model before hooking the new one, so a swapped DataContext never
        // leaves a stale model firing into this view or keeps it alive.
        DataContextChanged += (_, _) =>
        {
            if (_vm is not null)
            {
                _vm.RowAdded -= OnRowAdded;
                _vm.RowFocusRequested -= OnRowFocus;
            }
            _vm = DataContext as AthletesViewModel;
            if (_vm is not null)
            {
                _vm.RowAdded += OnRowAdded;
                _vm.RowFocusRequested += OnRowFocus;
            }
        };
    }

    /// <summary>
    /// A fresh athlete row becomes current on its second column and goes straight into
    /// editing, so the operator can type at once.
    /// </summary>
    private void OnRowAdded(object? sender, AthleteRowVm row)
    {
        Grid.ScrollIntoView(row);
        // Deferred to Background priority so the grid has generated the new row's container first;
        // setting the current cell earlier would find no row to edit.
        Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, () =>
        {
            Grid.Focus();
            // Column 1 assumes the grid has at least two columns; with fewer this index throws.
            Grid.CurrentCell = new DataGridCellInfo(row, Grid.Columns[1]);
            Grid.BeginEdit();
        });
    }

    /// <summary>
    /// A focus request from the model: select the row, scroll it into view and focus the grid.
    /// </summary>
    private void OnRowFocus(object? sender, AthleteRowVm row)
    {
        Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, () =>
        {
            Grid.SelectedItem = row;
            Grid.ScrollIntoView(row);
            Grid.Focus();
        });
    }

    /// <summary>
    /// Ctrl+V inside the grid imports the clipboard text as athletes. A paste inside a cell
    /// edit is the cell's own business and passes through; otherwise the paste is handled
    /// here, because the DataGrid would happily turn it into a grid of literal text.
    /// </summary>
    private void OnGridKeyDown(object sender, KeyEventArgs e)
    {
        // Only a bare Ctrl+V; Ctrl+Shift+V and other chords fall through untouched.
        if (e.Key != Key.V || Keyboard.Modifiers != ModifierKeys.Control)
        {
            return;
        }
        if (e.OriginalSource is TextBox)
        {
            return; // inside a cell edit the pasted text belongs to it
        }
        if (MainWindow.ClipboardText() is not { } text)
        {
            return; // the clipboard is busy or empty — nothing to do
        }
        // The import goes to the window's MainViewModel, not this view's model; with no such
        // window the key is left unhandled and the grid sees it.
        if (Window.GetWindow(this)?.DataContext is MainViewModel main)
        {
            main.ImportText(text);
            e.Handled = true;
        }
    }

    /// <summary>The gender of an athlete that may not change it is not editable.</summary>
    private void OnBeginningEdit(object? sender, DataGridBeginningEditEventArgs e)
    {
        // Matches the column by its SortMemberPath, so the Gender column must keep that sort path
        // for the lock to apply.
        if (e.Column.SortMemberPath == nameof(AthleteRowVm.Gender)
            && e.Row.Item is AthleteRowVm row && !row.CanChangeGender)
        {
            e.Cancel = true;
        }
    }

    private void OnTeamDragOver(object? sender, DragEventArgs e)
    {
        var team = Dnd.DataUnder<TeamRowVm>(e);
        // Id 0 marks a club that cannot receive athletes, so the pointer shows no drop there.
        e.Effects = Dnd.Get(e, "athletes") is not null && team is not null && team.Id != 0
            ? DragDropEffects.Move : DragDropEffects.None;
        e.Handled = true;
    }

    private void OnTeamDrop(object? sender, DragEventArgs e)
    {
        var ids = Dnd.Get(e, "athletes");
        // Drop rechecks the payload kind itself, since a drop can arrive even after DragOver
        // refused it.
        if (ids is not null && Dnd.DataUnder<TeamRowVm>(e) is { } team)
        {
            _vm?.MoveToTeam(team, ids);
        }
        e.Handled = true;
    }
}
