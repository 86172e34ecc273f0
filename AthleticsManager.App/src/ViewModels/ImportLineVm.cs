using CommunityToolkit.Mvvm.ComponentModel;

namespace AthleticsManager.App.ViewModels;

/// <summary>
/// Une ligne du fichier brut, vue par l'import, avec son état local à l'écran:
/// en-tête, ignorée, exclue, éditée.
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

    /// <summary>Le numéro de ligne; il n'évolue pas.</summary>
    public int Number { get; } = number;

    /// <summary>Les zones de la ligne.</summary>
    public ImportCellVm[] Cells { get; internal set; } = [];

    /// <summary>La ViewModel propriétaire.</summary>
    public ImportViewModel Owner { get; } = owner;
}
