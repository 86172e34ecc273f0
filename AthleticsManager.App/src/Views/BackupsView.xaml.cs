/*
 * Loads its XAML markup and adds no code-behind behaviour of its own.
 */
using System.Windows.Controls;

namespace AthleticsManager.App.Views;

public partial class BackupsView : UserControl
{
    public BackupsView()
    {
        InitializeComponent();
    }
}
