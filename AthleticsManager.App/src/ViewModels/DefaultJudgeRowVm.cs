/*
 * Holds the four text fields of one default-judge row, and each setter hands its new value,
 * together with the owning settings view model's SaveDefaults, to the base Edit method, so every
 * edit goes through that one owner.
 */
namespace AthleticsManager.App.ViewModels;

/// <summary>
/// One row of the default judges panel (role, name, category, region).
/// </summary>
public sealed class DefaultJudgeRowVm : EditableRow
{
    private readonly SettingsViewModel _owner;

    public DefaultJudgeRowVm(SettingsViewModel owner)
    {
        _owner = owner;
        // Every field starts empty rather than null, so each getter returns a string before any
        // edit.
        _role = "";
        _name = "";
        _category = "";
        _region = "";
    }

    private string _role;
    public string Role { get => _role; set => Edit(ref _role, value, _owner.SaveDefaults); }

    private string _name;
    public string Name { get => _name; set => Edit(ref _name, value, _owner.SaveDefaults); }

    private string _category;
    public string Category { get => _category; set => Edit(ref _category, value, _owner.SaveDefaults); }

    private string _region;
    public string Region { get => _region; set => Edit(ref _region, value, _owner.SaveDefaults); }
}
