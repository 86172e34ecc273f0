using System;
using System.Windows.Controls;
using System.Windows.Threading;
using AthleticsManager.App.ViewModels;

namespace AthleticsManager.App.Views;

/// <summary>Parameters of the selected event and round; the name box takes the focus on request.</summary>
public partial class EventEditorView : UserControl
{
    private EventEditorViewModel? _vm;

    public EventEditorView()
    {
        InitializeComponent();
        DataContextChanged += (_, _) =>
        {
            if (_vm is not null)
            {
                _vm.NameFocusRequested -= OnNameFocusRequested;
            }

            _vm = DataContext as EventEditorViewModel;
            if (_vm is not null)
            {
                _vm.NameFocusRequested += OnNameFocusRequested;
            }
        };
    }

    /// <summary>
    /// Deferred to Input priority, so the tab holding the box is shown before the focus moves.
    /// </summary>
    private void OnNameFocusRequested(object? sender, EventArgs e) =>
        Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() =>
        {
            NameBox.Focus();
            NameBox.SelectAll();
        }));
}
