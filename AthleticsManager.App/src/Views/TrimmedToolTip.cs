using System.Windows;
using System.Windows.Controls;

namespace AthleticsManager.App.Views;

/// <summary>
/// Attached behavior: shows a <see cref="ToolTip"/> on a TextBlock only when the text is actually
/// trimmed (either horizontally in single-line mode, vertically when <see cref="TextBlock.TextWrapping"/>
/// is Wrap), otherwise clears it so the full text isn't duplicated.
/// </summary>
public static class TrimmedToolTip
{
    /// <summary>
    /// Defaults to false; only a change to true hooks SizeChanged, and setting it back to false
    /// unhooks it.
    /// </summary>
    public static readonly DependencyProperty IsEnabledProperty =
        DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(TrimmedToolTip),
            new PropertyMetadata(false, OnIsEnabledChanged));

    public static bool GetIsEnabled(DependencyObject d) => (bool)d.GetValue(IsEnabledProperty);
    public static void SetIsEnabled(DependencyObject d, bool value) => d.SetValue(IsEnabledProperty, value);

    private static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // Attaching to anything but a TextBlock is silently ignored.
        if (d is not TextBlock tb)
        {
            return;
        }

        if ((bool)e.NewValue)
        {
            tb.SizeChanged += OnSizeChanged;
        }
        else
        {
            tb.SizeChanged -= OnSizeChanged;
        }
    }

    private static void OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
        // Measure with infinite width in single-line mode to get the untrimmed width; when
        // wrapping, keep the current width and compare heights instead.
        var tb = (TextBlock)sender;
        bool wraps = tb.TextWrapping != TextWrapping.NoWrap;

        // Probe whether the full text fits within the width the element actually has now.
        tb.Measure(new Size(wraps ? tb.ActualWidth : double.PositiveInfinity, double.PositiveInfinity));
        // The 0.5 tolerance absorbs layout rounding; e.g. desired 100.3 against actual 100 is not
        // treated as trimmed.
        bool trimmed = wraps
            ? tb.DesiredSize.Height > tb.ActualHeight + 0.5
            : tb.DesiredSize.Width > tb.ActualWidth + 0.5;

        tb.ToolTip = trimmed ? tb.Text : null;
    }
}
