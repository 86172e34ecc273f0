using System.Windows.Controls;

namespace AthleticsManager.App.Views;

/// <summary>Entries of the selected event beside the athletes (or relay teams) who may still enter it.</summary>
public partial class EntriesView : UserControl
{
    public EntriesView() => InitializeComponent();
}
