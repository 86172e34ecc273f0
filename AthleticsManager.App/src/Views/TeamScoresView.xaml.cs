using System.Windows.Controls;

namespace AthleticsManager.App.Views;

public partial class TeamScoresView : UserControl
{
    /// <summary>
    /// Teilnehmerstände nach Team: bindingsgetrieben, es gibt nichts Code-Behind-seitiges aufzulösen; der
    /// Konstruktor lädt nur die XAML-Visual-Tree.
    /// </summary>
    public TeamScoresView() => InitializeComponent();
}
