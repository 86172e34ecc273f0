/*
 * Builds the results grid's columns in code from the current view model state and steers keyboard
 * input on the entry strip. A DataContext change moves three subscriptions to the new
 * ResultsViewModel and rebuilds. After that, ColumnsChanged (deferred to Background priority) and
 * changes to five properties trigger BuildColumns again, which clears and recreates every column.
 * Track results get mark, heat place and reaction columns. Horizontal results get one column per
 * attempt plus best and wind. Vertical results get one column per height, each with a remove
 * button.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using AthleticsManager.App.Infrastructure;
using AthleticsManager.App.Resources;
using AthleticsManager.App.ViewModels;
using AthleticsManager.Core.Marks;

namespace AthleticsManager.App.Views;

/// <summary>
/// Протокол дисциплины: таблица-сетка как в Excel; колонки зависят от вида результата
/// и пересобираются при смене типа, спортсменов и схватки. Под сеткой общая полоса ввода.
/// </summary>
public partial class ResultsView : UserControl
{
    /// <summary>
    /// Holds the view model whose events are hooked, so they can be unhooked when DataContext
    /// changes.
    /// </summary>
    private ResultsViewModel? _vm;

    public ResultsView()
    {
        InitializeComponent();
        DataContextChanged += (_, _) =>
        {
            // Detaching all three handlers from the previous view model stops it from rebuilding
            // this grid after it is replaced.
            if (_vm is not null)
            {
                _vm.ColumnsChanged -= OnColumnsChanged;
                _vm.PropertyChanged -= OnVmPropertyChanged;
                _vm.Entry.SlotChanged -= OnSlotChanged;
            }

            _vm = DataContext as ResultsViewModel;
            if (_vm is not null)
            {
                _vm.ColumnsChanged += OnColumnsChanged;
                _vm.PropertyChanged += OnVmPropertyChanged;
                _vm.Entry.SlotChanged += OnSlotChanged;
            }

            // Runs even when the new context is not a ResultsViewModel, which just leaves the grid
            // with no columns.
            BuildColumns();
        };
    }

    /// <summary>
    /// Posted at Background priority so the rebuild runs after higher-priority dispatcher work.
    /// Each raise queues its own rebuild.
    /// </summary>
    private void OnColumnsChanged(object? sender, EventArgs e)
        => Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(BuildColumns));

    private void OnVmPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName is nameof(ResultsViewModel.IsCombined)
            or nameof(ResultsViewModel.HasWind)
            or nameof(ResultsViewModel.SelectedHeat)
            or nameof(ResultsViewModel.HasNextRound)
            or nameof(ResultsViewModel.MarkKind))
        {
            BuildColumns();
        }
    }

    /// <summary>
    /// Saves the heat wind value through the view model command when its input loses focus.
    /// </summary>
    private void OnWindLostFocus(object sender, RoutedEventArgs e) => _vm?.SaveHeatWindCommand.Execute(null);

    private void OnSlotChanged(object? sender, EventArgs e)
    {
        if (!IsVisible || _vm is null)
        {
            return;
        }

        // Deferred to Input priority so focus moves after the current dispatcher work. Horizontal
        // entry focuses the mark box and vertical entry focuses the cleared button; any other kind
        // leaves focus as it is.
        Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() =>
        {
            if (_vm.Entry.IsHorizontal)
            {
                FieldMark.Focus();
            }
            else if (_vm.Entry.IsVertical)
            {
                ClearedButton.Focus();
            }
        }));
    }

    /// <summary>
    /// Режим ввода высоты (0/X/−): клавиши работают на всей полосе ввода, кроме текстовых полей.
    /// Кнопки дублируют их для мыши.
    /// </summary>
    private void OnEntryKeyDown(object sender, KeyEventArgs e)
    {
        FieldEntryViewModel? entry = _vm?.Entry;
        // Text boxes keep these keys for typing, so a 0 or X typed into a field is not taken as an
        // attempt.
        if (entry is null || !entry.IsVertical || e.OriginalSource is TextBox)
        {
            return;
        }

        switch (e.Key)
        {
            // D0, NumPad0 and the letter O all record a clearance; X records a failure; either
            // minus key records a pass.
            case Key.D0 or Key.NumPad0 or Key.O:
                entry.ClearedCommand.Execute(null);
                break;
            case Key.X:
                entry.FailedCommand.Execute(null);
                break;
            case Key.Subtract or Key.OemMinus:
                entry.PassCommand.Execute(null);
                break;
            default:
                // Any other key returns without marking the event handled, so it still reaches
                // other handlers.
                return;
        }

        e.Handled = true;
    }

    private void OnBeginningEdit(object? sender, DataGridBeginningEditEventArgs e)
    {
        // Ручное «место» редактируется только в строках, где это разрешает модель.
        if (e.Column.SortMemberPath == nameof(ResultRowVm.PlaceKey)
            && e.Row.Item is ResultRowVm row && !row.CanEditPlace)
        {
            // The place column is recognised by its SortMemberPath PlaceKey, which BuildColumns
            // assigns to it. No other column is ever cancelled here.
            e.Cancel = true;
        }
    }

    /// <summary>
    /// FindResource throws if the key is missing, and the cast fails if the resource is not a
    /// Style.
    /// </summary>
    private Style Res(string key) => (Style)FindResource(key);

    /// <summary>Стиль ячейки в режиме редактирования: та же обводка-рамка и посимвольная маска.</summary>
    private Style MaskedEdit(MaskKind kind, bool allowStatus = false, bool allowAttempt = false)
    {
        // Each call creates a fresh style based on CellEdit, so every column gets its own
        // instance. The flags are added only when true.
        Style style = new(typeof(TextBox), Res("CellEdit"));
        style.Setters.Add(new Setter(Mask.KindProperty, kind));
        if (allowStatus)
        {
            style.Setters.Add(new Setter(Mask.AllowStatusProperty, true));
        }

        if (allowAttempt)
        {
            style.Setters.Add(new Setter(Mask.AllowAttemptProperty, true));
        }

        return style;
    }

    /// <summary>
    /// Текстовая колонка-ячейка с Excel-обводкой. Подсказка, если задана, живёт на заголовке
    /// колонки.
    /// </summary>
    private DataGridTextColumn Text(string header, string path, double width,
        string sortPath = "", Style? edit = null, string style = "CellText", string? tooltip = null)
    {
        // Without an edit style the column is read-only and bound one way; with one it is bound
        // two way. Either way the binding surfaces INotifyDataErrorInfo errors. Sorting uses
        // sortPath when given and the display path otherwise. Attempt columns (paths starting with
        // Attempts) cannot be sorted.
        DataGridTextColumn column = new()
        {
            Header = header,
            Binding = new Binding(path) { ValidatesOnNotifyDataErrors = true, Mode = edit is null ? BindingMode.OneWay : BindingMode.TwoWay },
            Width = width,
            IsReadOnly = edit is null,
            ElementStyle = Res(style),
            SortMemberPath = sortPath.Length > 0 ? sortPath : path,
            CanUserSort = !path.StartsWith("Attempts", StringComparison.Ordinal),
        };
        if (edit is not null)
        {
            column.EditingElementStyle = edit;
        }

        if (tooltip is not null)
        {
            // The tooltip goes on a new header style based on the default header style, so the
            // column keeps the common header look.
            Style headerStyle = new(typeof(System.Windows.Controls.Primitives.DataGridColumnHeader),
                (Style)FindResource(typeof(System.Windows.Controls.Primitives.DataGridColumnHeader)));
            headerStyle.Setters.Add(new Setter(ToolTipProperty, tooltip));
            column.HeaderStyle = headerStyle;
        }

        return column;
    }

    private void BuildColumns()
    {
        DataGrid grid = Grid;
        // Columns are always cleared first, so a missing view model leaves an empty grid and a
        // rebuild never duplicates columns.
        grid.Columns.Clear();
        ResultsViewModel? vm = _vm;
        if (vm is null)
        {
            return;
        }

        grid.Columns.Add(Text(Strings.Column_Place, nameof(ResultRowVm.Place), 50, nameof(ResultRowVm.PlaceKey), MaskedEdit(MaskKind.Integer), "PlaceText", Strings.Results_PlaceHint));
        if (vm.SelectedHeat is null)
        {
            grid.Columns.Add(Text(Strings.Column_HeatShort, nameof(ResultRowVm.Heat), 44, nameof(ResultRowVm.HeatKey), style: "CellNumber"));
        }

        grid.Columns.Add(Text(vm.Kind == ResultKind.Track ? Strings.Column_Lane : Strings.Column_Order,
            nameof(ResultRowVm.Lane), 44, nameof(ResultRowVm.LaneKey), style: "CellNumber"));
        grid.Columns.Add(Text(Strings.Column_Bib, nameof(ResultRowVm.Bib), 54, nameof(ResultRowVm.BibKey), style: "CellNumber"));
        grid.Columns.Add(Text(Strings.Column_Name, nameof(ResultRowVm.Name), 170));
        grid.Columns.Add(Text(Strings.Column_Team, nameof(ResultRowVm.Team), 140));

        switch (vm.Kind)
        {
            case ResultKind.Track:
                grid.Columns.Add(Text(Strings.Column_Result, nameof(ResultRowVm.Mark), 90, nameof(ResultRowVm.MarkKey),
                    MaskedEdit(vm.MarkMask, allowStatus: true), "BestText", Strings.Hint_Status));
                if (vm.SelectedHeat is not null || vm.HasNextRound)
                {
                    grid.Columns.Add(Text(Strings.Column_HeatPlace, nameof(ResultRowVm.HeatPlace), 84, nameof(ResultRowVm.HeatPlaceKey), style: "CellNumber"));
                }

                if (vm.MarkKind == MarkKind.Time && !vm.IsCombined)
                {
                    grid.Columns.Add(Text(Strings.Column_Reaction, nameof(ResultRowVm.Reaction), 70, style: "CellNumber",
                        edit: MaskedEdit(MaskKind.Reaction)));
                }

                break;
            case ResultKind.Horizontal:
                // One column per attempt, bound by index into the row's Attempts. For example,
                // AttemptCount 3 gives headers 1, 2, 3 bound to Attempts[0] to Attempts[2].Text,
                // each 88 wide when wind is shown and 64 otherwise.
                for (int i = 0; i < vm.AttemptCount; i++)
                {
                    grid.Columns.Add(Text((i + 1).ToString(), $"Attempts[{i}].Text", vm.HasWind ? 88 : 64, style: "CellNumber",
                        edit: MaskedEdit(MaskKind.Metres, allowAttempt: true)));
                }

                grid.Columns.Add(Text(Strings.Column_Best, nameof(ResultRowVm.Best), 70, nameof(ResultRowVm.MarkKey), style: "BestText"));
                if (vm.HasWind)
                {
                    grid.Columns.Add(Text(Strings.Column_Wind, nameof(ResultRowVm.Wind), 50, style: "CellNumber"));
                }

                break;
            case ResultKind.Vertical:
                // Each entry in Heights becomes a column headed by that height formatted as a
                // height mark, and its attempts bind by the same index i.
                for (int i = 0; i < vm.Heights.Count; i++)
                {
                    // Колонка высоты: в шапке кнопка «убрать высоту», то же действие — в контекстном меню.
                    DataGridTextColumn column = Text(
                        MarkFormat.Format(new Mark(MarkKind.Height, vm.Heights[i]), InputMasks.Format),
                        $"Attempts[{i}].Text", 62, edit: MaskedEdit(MaskKind.HeightAttempts));
                    // Here the header is still the formatted string set by Text; it is read now,
                    // before the panel below replaces it.
                    string height = (string)column.Header;
                    // The command parameter is the height value itself, so removal targets that
                    // height and not a column position.
                    Button remove = new()
                    {
                        Style = Res("RowButton"),
                        Width = 16,
                        Height = 16,
                        FontSize = 10,
                        Margin = new Thickness(4, 0, 0, 0),
                        Command = vm.RemoveHeightCommand,
                        CommandParameter = vm.Heights[i],
                        ToolTip = string.Format(Strings.Menu_RemoveHeight, height),
                    };
                    System.Windows.Automation.AutomationProperties.SetAutomationId(remove, "RemoveHeight" + vm.Heights[i]);
                    // The button is docked right and added first, because LastChildFill makes the
                    // last child, the text, take the remaining space.
                    DockPanel header = new() { LastChildFill = true };
                    DockPanel.SetDock(remove, Dock.Right);
                    header.Children.Add(remove);
                    header.Children.Add(new TextBlock { Text = height, VerticalAlignment = VerticalAlignment.Center });
                    column.Header = header;
                    ContextMenu menu = new();
                    menu.Items.Add(new MenuItem { Header = string.Format(Strings.Menu_RemoveHeight, height), Command = vm.RemoveHeightCommand, CommandParameter = vm.Heights[i] });
                    // This header style also derives from the default header style and carries
                    // both the context menu and the hint tooltip.
                    Style headerStyle = new(typeof(System.Windows.Controls.Primitives.DataGridColumnHeader),
                        (Style)FindResource(typeof(System.Windows.Controls.Primitives.DataGridColumnHeader)));
                    headerStyle.Setters.Add(new Setter(ContextMenuProperty, menu));
                    headerStyle.Setters.Add(new Setter(ToolTipProperty, Strings.Results_HeightHeaderHint));
                    column.HeaderStyle = headerStyle;
                    grid.Columns.Add(column);
                }

                grid.Columns.Add(Text(Strings.Column_Best, nameof(ResultRowVm.Best), 70, nameof(ResultRowVm.MarkKey), style: "BestText"));
                break;
        }

        if (vm.HasNextRound)
        {
            grid.Columns.Add(Text("Q", nameof(ResultRowVm.Qualification), 34, style: "QualText"));
        }

        if (vm.IsCombined)
        {
            grid.Columns.Add(Text(Strings.Column_Points, nameof(ResultRowVm.Points), 60, style: "CellNumber"));
        }

        // The rule column is editable with the plain CellEdit style and has no mask.
        grid.Columns.Add(Text(Strings.Column_Rule, nameof(ResultRowVm.StatusRule), 90, edit: Res("CellEdit"), tooltip: Strings.Results_RuleHint));
    }
}
