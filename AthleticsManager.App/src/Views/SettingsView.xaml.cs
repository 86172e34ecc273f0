using System.Windows.Controls;

namespace AthleticsManager.App.Views;

public partial class SettingsView : UserControl
{
    /// <summary>
    /// The settings are driven by bindings – so there is nothing for code-behind to resolve; the
    /// constructor only loads the XAML visual tree.
    /// </summary>
    public SettingsView() => InitializeComponent();
}
