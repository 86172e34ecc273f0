using CommunityToolkit.Mvvm.ComponentModel;

namespace AthleticsManager.App.ViewModels;

/// <summary>
/// One editable entry row in the grid.
/// </summary>
public sealed partial class EntryRowVm : EditableRow, IDragItem
{
    /// <summary>
    /// Save calls go back to this owner, so a row only persists through the view model that created
    /// it.
    /// </summary>
    private readonly EntriesViewModel owner;

    private string _seedMark;
    private string _seasonBest;
    private string _personalBest;
    private string _rank;
    private bool _outOfCompetition;

    [ObservableProperty] private string _bib;
    [ObservableProperty] private int _bibKey;
    [ObservableProperty] private string _name;
    [ObservableProperty] private string _team;
    [ObservableProperty] private string _birth;
    [ObservableProperty] private bool _isSeeded;
    [ObservableProperty] private long _seedKey;
    [ObservableProperty] private string _legs;

    public EntryRowVm(EntriesViewModel owner)
    {
        this.owner = owner;

        // Text fields start empty rather than null, so the grid and validation never see a null
        // mark or name.
        _seedMark = "";
        _seasonBest = "";
        _personalBest = "";
        _rank = "";
        _bib = "";
        _name = "";
        _team = "";
        _birth = "";
        // long.MaxValue as the default seed key puts a row with no seed after every seeded row
        // when sorting ascending.
        _seedKey = long.MaxValue;
        _legs = "";
    }

    /// <summary>Database identifier of the entry.</summary>
    public long EntryId { get; init; }

    /// <summary>The key of the row in the drag-and-drop sense - its entry (IDragItem).</summary>
    public long DragId => EntryId;

    /// <summary>The athlete the row is linked to, if any.</summary>
    public long? AthleteId { get; set; }

    /// <summary>
    /// These five setters save on a real change only; writes made inside Load update the field and
    /// notify without calling SaveRow.
    /// </summary>
    public string SeedMark { get => _seedMark; set => Edit(ref _seedMark, value, Save); }
    public string SeasonBest { get => _seasonBest; set => Edit(ref _seasonBest, value, Save); }
    public string PersonalBest { get => _personalBest; set => Edit(ref _personalBest, value, Save); }
    public bool OutOfCompetition { get => _outOfCompetition; set => Edit(ref _outOfCompetition, value, Save); }
    /// <summary>
    /// Rank is stored as text, so a blank rank is the empty string, not zero.
    /// </summary>
    public string Rank { get => _rank; set => Edit(ref _rank, value, Save); }

    /// <summary>
    /// Writes what the line says.
    /// </summary>
    private void Save() => owner.SaveRow(this);
}
