using System.ComponentModel;
using AthleticsManager.App.Infrastructure;
using AthleticsManager.App.Messages;
using AthleticsManager.App.Services;
using AthleticsManager.Core.Calculations;
using AthleticsManager.Core.Marks;
using AthleticsManager.Core.Model;
using AthleticsManager.Data;
using AthleticsManager.Data.Competition;
using AthleticsManager.Data.Persistence;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using AthleticsManager.App.Views;

namespace AthleticsManager.App.ViewModels;

/// <summary>
/// One athlete line in the table. Editing a cell asks the view model to persist the row; the bound values stay
/// on this row.
/// </summary>
public sealed class AthleteRowVm : EditableRow, IDragItem
{
    private readonly AthletesViewModel _owner;
    private string _bib = "", _lastName = "", _firstName = "", _middleName = "", _birth = "", _team = "", _rank = "",
        _coach = "", _city = "", _region = "", _note = "", _license = "";
    private Gender _gender;
    private string _events = "";
    private int _bibKey;
    private int _birthKey;
    private bool _canChangeGender = true;

    public AthleteRowVm(AthletesViewModel owner) => _owner = owner;

    /// <summary>Identifier of the underlying athlete row, used for drag-and-drop.</summary>
    public long Id { get; set; }
    /// <summary>
    /// Drag-and-drop identifies the row by the same value as Id, so Id must be set before a drag
    /// starts.
    /// </summary>
    public long DragId => Id;

    /// <summary>
    /// Each editable cell goes through Edit with Save, so a change to any of these properties asks
    /// the owner to persist the whole row.
    /// </summary>
    public string Bib { get => _bib; set => Edit(ref _bib, value, Save); }

    public string LastName { get => _lastName; set => Edit(ref _lastName, value, Save); }

    public string FirstName { get => _firstName; set => Edit(ref _firstName, value, Save); }

    public string MiddleName { get => _middleName; set => Edit(ref _middleName, value, Save); }

    public Gender Gender { get => _gender; set => Edit(ref _gender, value, Save); }

    public string Birth { get => _birth; set => Edit(ref _birth, value, Save); }

    public string Team { get => _team; set => Edit(ref _team, value, Save); }

    /// <summary>
    /// Rank is set without Edit, so changing it never triggers SaveRow; only the cells set through
    /// Edit persist the row.
    /// </summary>
    public string Rank { get => _rank; set => SetProperty(ref _rank, value); }

    public string License { get => _license; set => Edit(ref _license, value, Save); }

    public string Coach { get => _coach; set => Edit(ref _coach, value, Save); }

    public string City { get => _city; set => Edit(ref _city, value, Save); }

    public string Region { get => _region; set => Edit(ref _region, value, Save); }

    public string Note { get => _note; set => Edit(ref _note, value, Save); }

    /// <summary>
    /// Events is display-only text set through SetProperty, so assigning it never saves the athlete
    /// row.
    /// </summary>
    public string Events { get => _events; set => SetProperty(ref _events, value); }

    /// <summary>Numeric bib for ordering.</summary>
    public int BibKey { get => _bibKey; set => SetProperty(ref _bibKey, value); }

    /// <summary>Birth date key for ordering.</summary>
    public int BirthKey { get => _birthKey; set => SetProperty(ref _birthKey, value); }

    /// <summary>Whether the gender cell is editable.</summary>
    public bool CanChangeGender { get => _canChangeGender; set => SetProperty(ref _canChangeGender, value); }

    /// <summary>
    /// Trim drops the separating space when either name is empty, so an athlete with only a last
    /// name shows no trailing blank.
    /// </summary>
    public string FullName => (LastName + " " + FirstName).Trim();

    private void Save() => _owner.SaveRow(this);
}

/// <summary>
/// A team in the list on the left. Besides the real teams, the list offers "All teams" and "Unattached", which
/// use the reserved ids <see cref="AllTeams"/> and <see cref="Unattached"/>.
/// </summary>

public sealed partial class TeamRowVm : EditableRow
{
    private readonly AthletesViewModel _owner;
    private string _name = "", _shortName = "", _region = "";

    public const long AllTeams = 0L;
    public const long Unattached = -1L;

    public TeamRowVm(AthletesViewModel owner) => _owner = owner;

    /// <summary>The team id; 0 is reserved for "All teams" and -1 for "Unattached".</summary>
    public long Id { get; init; }

    /// <summary>
    /// Only positive ids are real teams; the reserved ids 0 and -1 and any other non-positive id
    /// fail this test.
    /// </summary>
    public bool IsRealTeam => Id > 0;

    public string Name { get => _name; set => Edit(ref _name, value, Save); }

    public string ShortName { get => _shortName; set => Edit(ref _shortName, value, Save); }

    public string Region { get => _region; set => Edit(ref _region, value, Save); }

    /// <summary>
    /// Athletes and Relays are generated observable properties with no save callback, so they hold
    /// display counts and text only.
    /// </summary>
    [ObservableProperty]
    private int _athletes;

    [ObservableProperty]
    private string _relays = "";

    private void Save() => _owner.SaveTeam(this);
}

/// <summary>
/// One relay shown in the relay table. Changing a cell calls <see cref="AthletesViewModel.SaveRelay"/>.
/// </summary>
public sealed class RelayRowVm : EditableRow
{
    private readonly AthletesViewModel _owner;
    private string _designation = "", _bib = "";
    private Gender _gender;

    public RelayRowVm(AthletesViewModel owner) => _owner = owner;

    public long Id { get; init; }

    public string Designation { get => _designation; set => Edit(ref _designation, value, Save); }

    public string Bib { get => _bib; set => Edit(ref _bib, value, Save); }

    public Gender Gender { get => _gender; set => Edit(ref _gender, value, Save); }

    /// <summary>
    /// Events is a plain auto-property that raises no change notification and never saves the
    /// relay.
    /// </summary>
    public string Events { get; set; } = "";

    private void Save() => _owner.SaveRelay(this);
}

/// <summary>
/// One event checkbox in the event-choice grid. Toggling <see cref="IsEntered"/> adds or removes the entry
/// immediately, and editing the seed mark or the rank writes it back to the entry straight away.
/// </summary>
public sealed class EventChoiceVm : EditableRow
{
    private readonly AthletesViewModel _owner;
    private bool _isEntered;
    private string _seedMark = "", _rank = "";

    public EventChoiceVm(AthletesViewModel owner) => _owner = owner;

    public long EventId { get; init; }

    /// <summary>Set once the athlete is entered in the event.</summary>
    public long? EntryId { get; set; }

    public string Title { get; init; } = "";

    public MarkKind Kind { get; init; }

    /// <summary>The entry mask to show for this event's mark.</summary>
    public MaskKind Mask => Kind switch
    {
        MarkKind.Time => MaskKind.Time,
        MarkKind.Points => MaskKind.Points,
        _ => MaskKind.Metres,
    };

    /// <summary>Whether the event has a seed mark.</summary>
    public bool IsSeeded { get; set; }

    public bool IsEntered
    {
        get => _isEntered;
        // The toggle runs only through Edit, so ToggleEntry sees the new IsEntered value on this
        // row and must use it to decide whether to add or remove the entry.
        set => Edit(ref _isEntered, value, () => _owner.ToggleEntry(this));
    }

    public string SeedMark
    {
        get => _seedMark;
        // Writing the seed mark saves at once; the owner needs EntryId to know which entry to
        // update.
        set => Edit(ref _seedMark, value, () => _owner.SaveSeedMark(this));
    }

    public string Rank
    {
        get => _rank;
        // Unlike the athlete row's Rank, the entry rank saves immediately through SaveEntryRank.
        set => Edit(ref _rank, value, () => _owner.SaveEntryRank(this));
    }
}
