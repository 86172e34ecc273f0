/*
 * Loads its XAML markup; no behaviour is added in code here.
 */
namespace AthleticsManager.App.Views;

public partial class CompetitionView : System.Windows.Controls.UserControl
{
    public CompetitionView()
    {
        InitializeComponent();
    }
}
