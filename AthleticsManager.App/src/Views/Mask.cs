/*
 * Attached properties that mask a TextBox. Setting Kind hooks preview handlers. Each keystroke is
 * turned into the text the box would hold, passed to InputMasks.Apply with the AllowStatus and
 * AllowAttempt flags, and the result is written back or the key is dropped.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AthleticsManager.App.Infrastructure;

namespace AthleticsManager.App.Views;

/// <summary>
/// Input mask on a text box: every keystroke goes through <see cref="InputMasks.Apply"/>, a rejected one is
/// dropped; Backspace in a self-formatting mask goes through <see cref="InputMasks.Backspace"/>.
/// </summary>
public static class Mask
{
    /// <summary>
    /// Setting it back to None detaches both handlers and leaves the box unmasked.
    /// </summary>
    public static readonly DependencyProperty KindProperty =
        DependencyProperty.RegisterAttached("Kind", typeof(MaskKind), typeof(Mask),
            new PropertyMetadata(MaskKind.None, OnKindChanged));

    public static readonly DependencyProperty AllowStatusProperty =
        DependencyProperty.RegisterAttached("AllowStatus", typeof(bool), typeof(Mask), new PropertyMetadata(false));

    /// <summary>
    /// Read at each keystroke, but only Apply is given it; Backspace is not.
    /// </summary>
    public static readonly DependencyProperty AllowAttemptProperty =
        DependencyProperty.RegisterAttached("AllowAttempt", typeof(bool), typeof(Mask), new PropertyMetadata(false));

    public static MaskKind GetKind(DependencyObject d) => (MaskKind)d.GetValue(KindProperty);
    public static void SetKind(DependencyObject d, MaskKind value) => d.SetValue(KindProperty, value);
    public static bool GetAllowStatus(DependencyObject d) => (bool)d.GetValue(AllowStatusProperty);
    public static void SetAllowStatus(DependencyObject d, bool value) => d.SetValue(AllowStatusProperty, value);
    public static bool GetAllowAttempt(DependencyObject d) => (bool)d.GetValue(AllowAttemptProperty);
    public static void SetAllowAttempt(DependencyObject d, bool value) => d.SetValue(AllowAttemptProperty, value);

    private static void OnKindChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // On any other element the kind is stored but does nothing.
        if (d is not TextBox box)
        {
            return;
        }
        // Removed before any add, so setting the kind again never doubles the handlers.
        box.PreviewTextInput -= OnTextInput;
        box.PreviewKeyDown -= OnKeyDown;
        if (e.NewValue is not MaskKind.None)
        {
            box.PreviewTextInput += OnTextInput;
            box.PreviewKeyDown += OnKeyDown;
        }
    }

    private static void OnTextInput(object sender, TextCompositionEventArgs e)
    {
        var box = (TextBox)sender;
        var kind = GetKind(box);
        // The typed text replaces the current selection. For example, "12" with the caret at 1 and
        // "3" typed gives "132".
        var raw = box.Text[..box.SelectionStart] + e.Text + box.Text[(box.SelectionStart + box.SelectionLength)..];
        var text = InputMasks.Apply(kind, raw, GetAllowStatus(box), GetAllowAttempt(box));
        // Marked handled even when accepted, so the box never inserts the text itself; the masked
        // result is assigned below instead.
        e.Handled = true;
        if (text is null)
        {
            return;
        }
        // A self-formatting mask may add or remove characters, so the caret goes to the end.
        // Otherwise it sits just after the typed text: start 1 plus one character gives 2, capped
        // at the new length.
        var caret = InputMasks.IsAutoFormatted(kind) ? text.Length : Math.Min(text.Length, box.SelectionStart + e.Text.Length);
        box.Text = text;
        box.CaretIndex = caret;
    }

    private static void OnKeyDown(object sender, KeyEventArgs e)
    {
        var box = (TextBox)sender;
        var kind = GetKind(box);
        // With a selection, or in a kind that does not format itself, the box deletes as usual.
        if (e.Key != Key.Back || !InputMasks.IsAutoFormatted(kind) || box.SelectionLength > 0)
        {
            return;
        }
        box.Text = InputMasks.Backspace(kind, box.Text, GetAllowStatus(box));
        box.CaretIndex = box.Text.Length;
        e.Handled = true;
    }
}
