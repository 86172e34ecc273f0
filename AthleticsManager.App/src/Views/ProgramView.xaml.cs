/*
 * Code-behind that only loads the control's XAML; all behaviour lives in markup and bindings.
 */
using System.Windows.Controls;

namespace AthleticsManager.App.Views;

/// <summary>Программа дисциплины: список раундов.</summary>
public partial class ProgramView : UserControl
{
    public ProgramView() => InitializeComponent();
}
