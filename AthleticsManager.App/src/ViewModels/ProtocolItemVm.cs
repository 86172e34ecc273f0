using CommunityToolkit.Mvvm.ComponentModel;

namespace AthleticsManager.App.ViewModels;

/// <summary>A protocol catalogue item with its tick box.</summary>
public sealed partial class ProtocolItemVm : ObservableObject
{
    public long Id { get; init; }
    public string Title { get; init; } = "";
    public string Info { get; init; } = "";
    /// <summary>A protocol that already exists.</summary>
    public bool IsFinished { get; init; }
    /// <summary>
    /// Observable, so the tick box and code that sets it stay in step.
    /// </summary>
    [ObservableProperty] private bool _isChecked;
}

/// <summary>A column row of the "column choice" tab.
/// For filling and reading see <see cref="ProtocolsViewModel"/>.</summary>
public sealed partial class ColumnVm : ObservableObject
{
    private readonly ProtocolsViewModel _owner;

    public ColumnVm(ProtocolsViewModel owner)
    {
        _owner = owner;
        Key = "";
        // Backing fields are set directly, so construction raises no change handlers and never
        // calls ColumnsEdited.
        _header = "";
        _width = "";
    }

    /// <summary>Column key.</summary>
    public string Key { get; init; }
    /// <summary>
    /// Setting these through the generated properties, even in an object initializer, notifies the
    /// owner each time.
    /// </summary>
    [ObservableProperty]
    private bool _visible;
    [ObservableProperty]
    private string _header;
    /// <summary>Width as entered.</summary>
    [ObservableProperty]
    private string _width;

    /// <summary>Every row change is reported to the owner.</summary>
    partial void OnVisibleChanged(bool value) => _owner.ColumnsEdited();
    /// <summary>
    /// A setter skips its handler when the new value equals the old one, so the owner is told only
    /// of real changes.
    /// </summary>
    partial void OnHeaderChanged(string value) => _owner.ColumnsEdited();
    partial void OnWidthChanged(string value) => _owner.ColumnsEdited();
}
