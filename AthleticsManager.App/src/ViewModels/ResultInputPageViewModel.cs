/*
 * View models for the result input grid: each row holds the text and numeric fields of one
 * performance, plus a collection of attempt cells. Editable setters hand the new value and a
 * callback that calls a save method on the owning ResultsViewModel to the inherited Edit helper.
 * An attempt cell passes its row along with itself, so the owner is told which row the changed
 * attempt belongs to.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;

namespace AthleticsManager.App.ViewModels;

/// <summary>One attempt column. Saves through the owner on commit.</summary>
public sealed class AttemptCellVm : EditableRow
{
    public AttemptCellVm(ResultsViewModel owner, ResultRowVm row)
    {
        _owner = owner;
        _row = row;
        _text = "";
    }

    public int Index { get; init; }

    private ResultsViewModel _owner;
    private ResultRowVm _row;

    private string _text;
    public string Text
    {
        get => _text;
        // The owner receives both the row and this cell, because a cell keeps no other link to the
        // row it sits in.
        set => Edit(ref _text, value, () => _owner.SaveAttempt(_row, this));
    }
}

/// <summary>
/// One row of the result input grid. The editable text setters save through the owner on
/// commit.
/// </summary>
public sealed partial class ResultRowVm : EditableRow
{
    /// <summary>
    /// Every text field starts as an empty string rather than null.
    /// </summary>
    public ResultRowVm(ResultsViewModel owner)
    {
        _owner = owner;
        _mark = "";
        _place = "";
        _reaction = "";
        _rule = "";
        _heat = "";
        _lane = "";
        _bib = "";
        _name = "";
        _team = "";
        _heatPlace = "";
        _best = "";
        _qualification = "";
        _points = "";
        _wind = "";
        Attempts = new ObservableCollection<AttemptCellVm>();
    }

    public long PerformanceId { get; init; }
    public long? AthleteId { get; set; }

    // The tied group [TieFrom, TieTo], or null when the place is not tied.
    public int? TieFrom { get; set; }
    public int? TieTo { get; set; }
    /// <summary>
    /// A row's place is editable only inside a tied group or once it has been overridden. For
    /// example, TieFrom = 3 and TieTo = 4 lets the user pick between places 3 and 4.
    /// </summary>
    public bool CanEditPlace => TieFrom is not null || PlaceOverridden;

    public ObservableCollection<AttemptCellVm> Attempts { get; }

    private ResultsViewModel _owner;
    private string _mark;
    private string _place;
    private string _reaction;
    private string _rule;

    public string Mark
    {
        get => _mark;
        set => Edit(ref _mark, value, () => _owner.SaveMark(this));
    }

    public string Place
    {
        get => _place;
        set
        {
            // Re-entering the same place on a tied row that is not overridden still
            // recomputes the place.
            if (value == _place && !IsLoading && Tie && !PlaceOverridden)
            {
                // Returns without calling Edit, so the stored text stays as it is and only the
                // owner's recomputation runs.
                _owner.SavePlace(this);
                return;
            }
            Edit(ref _place, value, () => _owner.SavePlace(this));
        }
    }

    public string Reaction
    {
        get => _reaction;
        set => Edit(ref _reaction, value, () => _owner.SaveReaction(this));
    }

    public string StatusRule
    {
        get => _rule;
        set => Edit(ref _rule, value, () => _owner.SaveRule(this));
    }

    /// <summary>
    /// The fields below become notifying properties through the toolkit's source generator. Unlike
    /// Mark or Place, setting them never calls the owner.
    /// </summary>
    [ObservableProperty]
    private long _entryId;

    [ObservableProperty]
    private string _heat;

    [ObservableProperty]
    private int _heatKey;

    [ObservableProperty]
    private string _lane;

    [ObservableProperty]
    private int _laneKey;

    [ObservableProperty]
    private string _bib;

    [ObservableProperty]
    private int _bibKey;

    [ObservableProperty]
    private string _name;

    [ObservableProperty]
    private string _team;

    [ObservableProperty]
    private string _heatPlace;

    [ObservableProperty]
    private int _heatPlaceKey;

    [ObservableProperty]
    private int _placeKey;

    [ObservableProperty]
    private string _best;

    [ObservableProperty]
    private long _markKey;

    [ObservableProperty]
    private string _qualification;

    [ObservableProperty]
    private string _points;

    [ObservableProperty]
    private string _wind;

    [ObservableProperty]
    private bool _tie;

    [ObservableProperty]
    private bool _placeOverridden;

    [ObservableProperty]
    private bool _outOfCompetition;

    [ObservableProperty]
    private bool _isEliminated;

    [ObservableProperty]
    private bool _hasStatus;

    /// <summary>
    /// CanEditPlace is computed, so these hooks raise its change notification whenever Tie or
    /// PlaceOverridden changes.
    /// </summary>
    partial void OnTieChanged(bool value) => OnPropertyChanged(nameof(CanEditPlace));
    partial void OnPlaceOverriddenChanged(bool value) => OnPropertyChanged(nameof(CanEditPlace));
}
