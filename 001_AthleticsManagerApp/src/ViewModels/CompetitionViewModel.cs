using AthleticsManager.Core.Seeding;

namespace AthleticsManager.App.ViewModels;

// ==================== Строки вкладок ====================

/// <summary>
/// Одна строка судей: должность, имя, категория и регион.
/// </summary>
public sealed class JudgeRowVm(CompetitionViewModel owner) : EditableRow
{
    public string Role
    {
        get => field;
        set => Edit(ref field, value, owner.Save, nameof(Role));
    } = "";

    public string Name
    {
        get => field;
        set => Edit(ref field, value, owner.Save, nameof(Name));
    } = "";

    public string Category
    {
        get => field;
        set => Edit(ref field, value, owner.Save, nameof(Category));
    } = "";

    public string Region
    {
        get => field;
        set => Edit(ref field, value, owner.Save, nameof(Region));
    } = "";
}

/// <summary>
/// Одна строка очковой таблицы: очки за место в личном зачёте и в эстафете.
/// </summary>
public sealed class PointsRowVm(CompetitionViewModel owner) : EditableRow
{
    /// <summary>
    /// Set once at creation; the place number itself is not editable.
    /// </summary>
    public int Place { get; init; }

    /// <summary>
    /// Points are kept as text so the grid can hold what the user typed; conversion happens
    /// elsewhere.
    /// </summary>
    public string Individual
    {
        get => field;
        set => Edit(ref field, value, owner.Save, nameof(Individual));
    } = "";

    public string Relay
    {
        get => field;
        set => Edit(ref field, value, owner.Save, nameof(Relay));
    } = "";
}

/// <summary>
/// Порядок предпочтения дорожек для заданного их числа.
/// </summary>
public sealed class LanePreferenceRow(CompetitionViewModel owner, int lanes) : EditableRow
{
    private string _table = "";

    public int Lanes { get; } = lanes;
    /// <summary>
    /// Computed once from the lane count and shown as the order used when Table is left empty or
    /// reset.
    /// </summary>
    public string DefaultTable { get; } =
        string.Join(",", LanePreferences.Default(lanes));

    /// <summary>Дорожки через <c>,</c>.</summary>
    public string Table
    {
        get => _table;
        set => Edit(ref _table, value, owner.Save, nameof(Table));
    }
}
