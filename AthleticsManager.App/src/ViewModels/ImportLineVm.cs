using CommunityToolkit.Mvvm.ComponentModel;

namespace AthleticsManager.App.ViewModels;

/// <summary>
/// One line of the raw file as the import sees it, with its state on screen:
/// header, skipped, excluded, edited.
/// </summary>
public sealed partial class ImportLineVm(ImportViewModel owner, int number) : ObservableObject
{
    /// <summary>
    /// This backing field and the ones below produce generated properties that raise change
    /// notifications, so the screen follows each flag of the row.
    /// </summary>
    [ObservableProperty]
    private bool _isHeader;

    [ObservableProperty]
    private bool _isSkipped;

    [ObservableProperty]
    private bool _isExcluded;

    [ObservableProperty]
    private bool _isEdited;

    /// <summary>The line number; it does not change.</summary>
    public int Number { get; } = number;

    /// <summary>The cells of the line.</summary>
    public ImportCellVm[] Cells { get; internal set; } = [];

    /// <summary>The owning view model.</summary>
    public ImportViewModel Owner { get; } = owner;
}
