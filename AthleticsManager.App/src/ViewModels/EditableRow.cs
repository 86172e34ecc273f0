using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using CommunityToolkit.Mvvm.ComponentModel;

namespace AthleticsManager.App.ViewModels;

/// <summary>
/// The edit state shared by the rows of the entry grid and the legs of a
/// relay: the load bracketing that keeps filling a row from writing it back,
/// and the per-property validation errors. Every property's own setter saves a
/// real change and ignores the writes the load makes.
/// </summary>
public abstract class EditableRow : ObservableObject, INotifyDataErrorInfo
{
    // A counter, not a bool - a setter reached from inside Load would otherwise
    // end the whole bracket at the inner close, even though Load is still running.
    private int _loading;
    /// <summary>
    /// True for the whole outer Load, including nested Load calls made while it runs.
    /// </summary>
    protected bool IsLoading => _loading > 0;

    /// <summary>
    /// Runs the fill inside the load bracket. Nested loads share the
    /// suppression, so only the outermost close ends it.
    /// </summary>
    public void Load(Action fill)
    {
        // The decrement sits in finally, so a fill that throws still ends its share of the bracket
        // instead of leaving the row muted for good.
        _loading++;
        try
        {
            // Errors from earlier edits do not outlive a reload.
            foreach (var property in _errors.Keys.ToList())
                ClearError(property);

            fill();
        }
        finally { _loading--; }
    }

    /// <summary>
    /// The shared per-property setter: sets the field (so validation can read the
    /// new value), then runs the save delegate only when the row is not loading.
    /// </summary>
    protected bool Edit<T>(ref T field, T value, Action commit, [CallerMemberName] string? property = null)
    {
        // SetProperty returns false on an equal value, so rewriting the same value neither
        // notifies nor saves.
        if (!SetProperty(ref field, value, property)) return false;
        if (!IsLoading) commit();
        return true;
    }

    // === INotifyDataErrorInfo ===

    private readonly Dictionary<string, string> _errors = new();

    public event EventHandler<DataErrorsChangedEventArgs>? ErrorsChanged;

    public bool HasErrors => _errors.Count > 0;

    /// <summary>
    /// A null property name or one without an error gives an empty list; each property holds at
    /// most one message.
    /// </summary>
    public IEnumerable GetErrors(string? propertyName)
        => propertyName is not null && _errors.TryGetValue(propertyName, out var message)
            ? new[] { message }
            : Array.Empty<string>();

    public string? ErrorOf(string property) => _errors.TryGetValue(property, out var message) ? message : null;

    public void SetError(string property, string message)
    {
        // A second error on the same property replaces the first rather than adding to it.
        _errors[property] = message;
        ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(property));
        OnPropertyChanged(nameof(HasErrors));
    }

    public void ClearError(string property)
    {
        // Removing a property with no error raises no events.
        if (!_errors.Remove(property)) return;
        ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(property));
        OnPropertyChanged(nameof(HasErrors));
    }
}
