using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AthleticsManager.App.Views;

/// <summary>
/// Focus a control as soon as it is Loaded.
/// </summary>
public static class FocusBehavior
{
    public static readonly DependencyProperty FocusOnLoadProperty =
        DependencyProperty.RegisterAttached("FocusOnLoad", typeof(bool), typeof(FocusBehavior),
            new PropertyMetadata(false, OnChanged));

    public static bool GetFocusOnLoad(DependencyObject d) => (bool)d.GetValue(FocusOnLoadProperty);
    public static void SetFocusOnLoad(DependencyObject d, bool value) => d.SetValue(FocusOnLoadProperty, value);

    private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is FrameworkElement el)
        {
            // Removed before any add, so false turns it off and a repeated true never doubles it;
            // it fires on every Loaded, including after the control is re-attached.
            el.Loaded -= OnLoaded;
            if (e.NewValue is true) el.Loaded += OnLoaded;
        }
    }

    private static void OnLoaded(object sender, RoutedEventArgs e) => ((FrameworkElement)sender).Focus();
}

/// <summary>
/// Enter in a single-line text box pushes its text to the bound source at once.
/// </summary>
public static class FormBehavior
{
    public static readonly DependencyProperty CommitOnEnterProperty =
        DependencyProperty.RegisterAttached("CommitOnEnter", typeof(bool), typeof(FormBehavior),
            new PropertyMetadata(false, OnChanged));

    public static bool GetCommitOnEnter(DependencyObject d) => (bool)d.GetValue(CommitOnEnterProperty);
    public static void SetCommitOnEnter(DependencyObject d, bool value) => d.SetValue(CommitOnEnterProperty, value);

    private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not TextBox box)
        {
            return;
        }
        // Removed before any add, so toggling the property never doubles the handler.
        box.KeyDown -= OnKeyDown;
        if (e.NewValue is true)
        {
            box.KeyDown += OnKeyDown;
        }
    }

    private static void OnKeyDown(object sender, KeyEventArgs e)
    {
        // Multi-line boxes are skipped because there Enter inserts a line break.
        if (e.Key == Key.Return && sender is TextBox { AcceptsReturn: false } box)
        {
            // Bindings that already update on PropertyChanged lose nothing here; no binding means
            // nothing happens.
            box.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
        }
    }
}
