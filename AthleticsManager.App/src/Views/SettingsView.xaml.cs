using System.Windows.Controls;

namespace AthleticsManager.App.Views;

public partial class SettingsView : UserControl
{
    /// <summary>
    /// Einstellungen sind bindingsgetrieben – es gibt also nichts Code-Behind-seitiges aufzulösen; der
    /// Konstruktor lädt nur die XAML-Visual-Tree.
    /// </summary>
    public SettingsView() => InitializeComponent();
}
