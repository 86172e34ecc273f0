using System.Windows.Controls;

namespace AthleticsManager.App.Views;

public partial class TeamScoresView : UserControl
{
    /// <summary>
    /// Standings by team: driven by bindings, there is nothing for code-behind to resolve; the
    /// constructor only loads the XAML visual tree.
    /// </summary>
    public TeamScoresView() => InitializeComponent();
}
