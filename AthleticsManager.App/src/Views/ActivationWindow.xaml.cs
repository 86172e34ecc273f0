using System.Windows;
using System.Windows.Controls;

namespace AthleticsManager.App.Views;

/// <summary>
/// The license activation screen: a key box and an exit button that closes the window.
/// </summary>
public partial class ActivationWindow : Window
{
    public ActivationWindow()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Only closes this window; the key box has no handler here, so nothing is checked or stored on
    /// exit.
    /// </summary>
    private void OnExit(object sender, RoutedEventArgs e) => Close();
}
