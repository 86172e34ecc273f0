using System.Windows;
using System.Windows.Data;

namespace AthleticsManager.App.Views;

/// <summary>
/// Visible only when every value counts as set: true, a non-empty text, or any other
/// non-null value.
/// </summary>
public sealed class AllTrueToVisibilityConverter:IMultiValueConverter
{
    public static AllTrueToVisibilityConverter Instance { get; } = new();

    /// <summary>
    /// An empty values array counts as all set and shows the element; false, "" or null in any slot
    /// hides it.
    /// </summary>
    public object Convert(object?[] values,System.Type targetType,object parameter,System.Globalization.CultureInfo culture)
    // DependencyProperty.UnsetValue is not a value — an unresolved binding must not
    // count as set.
        => System.Linq.Enumerable.All(values, v =>v is bool b && b || v is string s && s.Length > 0 || (v is not null and not bool and not string && v != System.Windows.DependencyProperty.UnsetValue))
           ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;

    /// <summary>
    /// One-way only; a two-way binding through this converter throws.
    /// </summary>
    public object[] ConvertBack(object value,System.Type[] targetTypes,object parameter,System.Globalization.CultureInfo culture)
     => throw new System.NotSupportedException();
}
