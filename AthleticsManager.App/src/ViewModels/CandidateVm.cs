using CommunityToolkit.Mvvm.ComponentModel;

namespace AthleticsManager.App.ViewModels;

/// <summary>
/// Candidate from the athlete register.
/// </summary>
public sealed partial class CandidateVm : ObservableObject, IDragItem
{
    /// <summary>
    /// Candidates are not editable rows: they have no load bracket, no validation errors and no
    /// save on change.
    /// </summary>
    [ObservableProperty] private string _bib = "";
    [ObservableProperty] private int _bibKey;
    [ObservableProperty] private string _name = "";
    [ObservableProperty] private string _team = "";
    [ObservableProperty] private long? _teamId;
    [ObservableProperty] private string _birth = "";

    /// <summary>Database identifier of the candidate entry.</summary>
    public long Id { get; init; }

    /// <summary>The key of the row in the drag-and-drop sense - the candidate's entry (IDragItem).</summary>
    public long DragId => Id;

    /// <summary>Copies another candidate's fields into this one.</summary>
    public void CopyFrom(CandidateVm other)
    {
        Bib      = other.Bib;
        BibKey   = other.BibKey;
        Name     = other.Name;
        Team     = other.Team;
        // TeamId is copied as is, so a null team id stays null.
        TeamId   = other.TeamId;
        Birth    = other.Birth;
    }
}
