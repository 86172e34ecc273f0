namespace AthleticsManager.App.ViewModels;

/// <summary>
/// An editable record of the selected event. Any change saves the event's
/// whole set of records.
/// </summary>
public sealed class RecordRowVm : EditableRow
{
    private readonly EventEditorViewModel _owner;
    private string _code;
    private string _mark;
    private string _holder;
    /// <summary>
    /// Fields start as empty strings, so bound text never sees null before the first edit.
    /// </summary>
    public RecordRowVm(EventEditorViewModel owner)
    { _owner = owner; _code = ""; _mark = ""; _holder = ""; }
    /// <summary>
    /// Every setter routes through Edit with the owner's save, so a single keystroke-level change
    /// rewrites the event's whole record set; Edit is not shown, so whether an unchanged value
    /// skips the save is not stated here.
    /// </summary>
    public string Code { get => _code; set => Edit(ref _code, value, _owner.SaveRecords); }
    public string Mark { get => _mark; set => Edit(ref _mark, value, _owner.SaveRecords); }
    public string Holder { get => _holder; set => Edit(ref _holder, value, _owner.SaveRecords); }
}

/// <summary>
/// A score norm: the mark for a rank. Any change saves the event's whole
/// set of norms.
/// </summary>
public sealed class NormRowVm : EditableRow
{
    private readonly EventEditorViewModel _owner;
    private string _rank;
    private string _mark;
    public NormRowVm(EventEditorViewModel owner)
    { _owner = owner; _rank = ""; _mark = ""; }
    public string Rank { get => _rank; set => Edit(ref _rank, value, _owner.SaveNorms); }
    public string Mark { get => _mark; set => Edit(ref _mark, value, _owner.SaveNorms); }
}

/// <summary>
/// A round of the selected event. Unlike the other rows it carries its id,
/// and a change saves only this row.
/// </summary>
public sealed class RoundRowVm : EditableRow
{
    private readonly EventEditorViewModel _owner;
    private string _name;
    private string _date;
    private string _time;
    private string _weather;
    public RoundRowVm(EventEditorViewModel owner)
    { _owner = owner; _name = ""; _date = ""; _time = ""; _weather = ""; }
    public long Id { get; init; }
    /// <summary>
    /// Number has a plain setter, so changing it does not save the round.
    /// </summary>
    public int Number { get; set; }
    /// <summary>
    /// Each setter captures this row in a lambda so the owner saves only this round, keyed by Id,
    /// which is init-only so a row cannot be repointed after creation.
    /// </summary>
    public string Name { get => _name; set => Edit(ref _name, value, () => _owner.SaveRoundRow(this)); }
    public string Date { get => _date; set => Edit(ref _date, value, () => _owner.SaveRoundRow(this)); }
    public string Time { get => _time; set => Edit(ref _time, value, () => _owner.SaveRoundRow(this)); }
    public string Weather { get => _weather; set => Edit(ref _weather, value, () => _owner.SaveRoundRow(this)); }
}
