/*
 * Edits the open competition's details, officials, judges, team-scoring points, limits, time
 * format and lane preferences. Refresh copies the session's data into fields and editable rows,
 * each assignment wrapped in Load. Setters pass Save to Edit. Save validates every text box, puts
 * errors on the offending row or property, and only when all pass writes a rebuilt competition
 * through the session. The session's Changed event then calls Refresh again, so the screen always
 * shows what was stored. Logo commands write the logo bytes in a session action of their own.
 */
using AthleticsManager.Core.Seeding;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using AthleticsManager.App.Infrastructure;
using AthleticsManager.App.Resources;
using AthleticsManager.App.Services;
using AthleticsManager.Core.Marks;
using AthleticsManager.Core.Model;
using AthleticsManager.Core.Scoring;
using AthleticsManager.Data;
using CommunityToolkit.Mvvm.Input;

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
        // Judge rows pass the owner's Save, so editing any cell saves the whole competition.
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
    /// 1-based place; Points and AddPlace treat it as an index into the points lists plus one.
    /// </summary>
    public int Place { get; init; }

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
    /// The default lane order for this number of lanes, joined with commas like Table, shown for
    /// comparison.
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


/// <summary>Competition properties: details, logos, chief officials, judges, team scoring
/// points per place, team-match limits, cross limits, time decimals/format, lane-draw preferences.</summary>
public sealed partial class CompetitionViewModel : EditableRow
{
    private readonly CompetitionSession _session;
    private readonly IDialogService? _dialogs;

    public CompetitionViewModel(CompetitionSession session, IDialogService? dialogs = null)
    {
        _session = session;
        _dialogs = dialogs;
        // Seven rows, for 4 to 10 lanes, are created once; Refresh only reloads their text.
        for (int lanes = 4; lanes <= 10; lanes++)
            LaneTables.Add(new LanePreferenceRow(this, lanes));
        // Any change to the session, including this view model's own saves and undo or redo,
        // reloads every field.
        session.Changed += (_, _) => Refresh();
        Refresh();
    }

    public ObservableCollection<PointsRowVm> PointRows { get; } = new();
    public ObservableCollection<LanePreferenceRow> LaneTables { get; } = new();

    public IReadOnlyList<Option<LaneDraw>> LaneDraws { get; } = Option.All<LaneDraw>();
    public IReadOnlyList<Option<int>> TimeDecimalsOptions { get; } = new[]
    {
        new Option<int>(1, Strings.TimeDecimals_1),
        new Option<int>(2, Strings.TimeDecimals_2),
        new Option<int>(3, Strings.TimeDecimals_3),
    };
    /// <summary>
    /// true maps in Save to default MarkFormatOptions; false maps to '.' as decimal and ':' as
    /// minute separator.
    /// </summary>
    public IReadOnlyList<Option<bool>> FormatOptions { get; } = new[]
    {
        new Option<bool>(true, Strings.Format_Russian),
        new Option<bool>(false, Strings.Format_International),
    };

    private string _name = "";
    private string _location = "";
    private DateTime? _startDate;
    private DateTime? _endDate;
    private string _organizer = "";
    private string _chiefJudge = "";
    private string _chiefSecretary = "";
    private bool _teamScoring;
    private bool _unattachedDisplace;
    private bool _russianFormat = true;
    private string _maxIndividual = "";
    private string _maxRelay = "";
    private string _crossScorers = "";
    private string _crossDisplacers = "";
    private int _timeDecimals = 2;
    private LaneDraw _laneDraw;
    private string _organizers = "";
    private string _ekp = "";
    private string _venue = "";
    private string _participants = "";
    private string _cjCategory = "";
    private string _cjRegion = "";
    private string _csCategory = "";
    private string _csRegion = "";

    public string Name { get => _name; set => Edit(ref _name, value, Save, nameof(Name)); }
    public string Location { get => _location; set => Edit(ref _location, value, Save, nameof(Location)); }
    public DateTime? StartDate { get => _startDate; set => Edit(ref _startDate, value, Save, nameof(StartDate)); }
    public DateTime? EndDate { get => _endDate; set => Edit(ref _endDate, value, Save, nameof(EndDate)); }
    public string Organizer { get => _organizer; set => Edit(ref _organizer, value, Save, nameof(Organizer)); }
    public string ChiefJudge { get => _chiefJudge; set => Edit(ref _chiefJudge, value, Save, nameof(ChiefJudge)); }
    public string ChiefSecretary { get => _chiefSecretary; set => Edit(ref _chiefSecretary, value, Save, nameof(ChiefSecretary)); }
    public bool TeamScoring { get => _teamScoring; set => Edit(ref _teamScoring, value, Save, nameof(TeamScoring)); }
    public bool UnattachedDisplace { get => _unattachedDisplace; set => Edit(ref _unattachedDisplace, value, Save, nameof(UnattachedDisplace)); }
    public bool RussianFormat { get => _russianFormat; set => Edit(ref _russianFormat, value, Save, nameof(RussianFormat)); }
    public string MaxIndividual { get => _maxIndividual; set => Edit(ref _maxIndividual, value, Save, nameof(MaxIndividual)); }
    public string MaxRelay { get => _maxRelay; set => Edit(ref _maxRelay, value, Save, nameof(MaxRelay)); }
    public string CrossScorers { get => _crossScorers; set => Edit(ref _crossScorers, value, Save, nameof(CrossScorers)); }
    public string CrossDisplacers { get => _crossDisplacers; set => Edit(ref _crossDisplacers, value, Save, nameof(CrossDisplacers)); }
    public int TimeDecimals { get => _timeDecimals; set => Edit(ref _timeDecimals, value, Save, nameof(TimeDecimals)); }
    public LaneDraw DefaultLaneDraw { get => _laneDraw; set => Edit(ref _laneDraw, value, Save, nameof(DefaultLaneDraw)); }
    public string Organizers { get => _organizers; set => Edit(ref _organizers, value, Save, nameof(Organizers)); }
    public string EkpNumber { get => _ekp; set => Edit(ref _ekp, value, Save, nameof(EkpNumber)); }
    public string Venue { get => _venue; set => Edit(ref _venue, value, Save, nameof(Venue)); }
    public string Participants { get => _participants; set => Edit(ref _participants, value, Save, nameof(Participants)); }
    public string ChiefJudgeCategory { get => _cjCategory; set => Edit(ref _cjCategory, value, Save, nameof(ChiefJudgeCategory)); }
    public string ChiefJudgeRegion { get => _cjRegion; set => Edit(ref _cjRegion, value, Save, nameof(ChiefJudgeRegion)); }
    public string ChiefSecretaryCategory { get => _csCategory; set => Edit(ref _csCategory, value, Save, nameof(ChiefSecretaryCategory)); }
    public string ChiefSecretaryRegion { get => _csRegion; set => Edit(ref _csRegion, value, Save, nameof(ChiefSecretaryRegion)); }

    public ObservableCollection<JudgeRowVm> Judges { get; } = new();

    [RelayCommand]
    private void AddJudge()
    {
        // The new row is blank and nothing is saved; Save's filter drops it until a name or role
        // is entered.
        Judges.Add(new JudgeRowVm(this));
    }

    /// <summary>Removes a judge from the table and saves the competition.</summary>
    [RelayCommand]
    private void RemoveJudge(JudgeRowVm? row)
    {
        if (row is null) return;
        Judges.Remove(row);
        Save();
    }

    /// <summary>Loads an image file into the left/right competition logo.</summary>
    [RelayCommand]
    private void LoadLogo(string? side)
    {
        // Without a dialog service, or when the dialog returns no path, the command does nothing.
        var path = _dialogs?.OpenFile(Strings.FileFilter_Image);
        if (path is null) return;
        byte[] data;
        try { data = File.ReadAllBytes(path); }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException) { _session.ReportError(ex.Message); return; }
        // Files over 2 000 000 bytes are refused with a message and nothing is written.
        if (data.Length > 2_000_000)
        {
            _session.ReportError(Strings.Error_LogoTooLarge);
            return;
        }
        SetLogo(side, data);
    }

    /// <summary>Removes the left/right competition logo.</summary>
    [RelayCommand]
    private void ClearLogo(string? side) => SetLogo(side, null);

    /// <summary>
    /// Only "right" sets the right logo; any other side, null included, sets the left one. The
    /// competition is loaded through the writer, so its other fields are written back as stored.
    /// </summary>
    private void SetLogo(string? side, byte[]? data) =>
        _session.Run(Strings.Action_Logo, w =>
        {
            var competition = w.Load().Competition;
            if (side == "right") competition.LogoRight = data;
            else competition.LogoLeft = data;
            w.SetCompetition(competition);
        });

    [RelayCommand]
    private void AddPlace()
    {
        // The new place number follows the last row: with 8 rows it is place 9, with 0 points set
        // inside Load, and Save then writes lists one entry longer.
        var row = new PointsRowVm(this) { Place = PointRows.Count + 1 };
        row.Load(() => { row.Individual = "0"; row.Relay = "0"; });
        PointRows.Add(row);
        Save();
    }

    [RelayCommand]
    private void RemovePlace()
    {
        // At least one place is always kept.
        if (PointRows.Count <= 1) return;
        PointRows.RemoveAt(PointRows.Count - 1);
        Save();
    }

    private void Refresh()
    {
        var c = _session.Data.Competition;
        var s = c.Settings;
        Load(() =>
        {
            Name = c.Name;
            Location = c.Location;
            StartDate = c.StartDate;
            EndDate = c.EndDate;
            Organizer = c.Organizer;
            Organizers = c.Organizers;
            EkpNumber = c.EkpNumber;
            Venue = c.Venue;
            Participants = c.Participants;
            ChiefJudgeCategory = c.ChiefJudgeCategory;
            ChiefJudgeRegion = c.ChiefJudgeRegion;
            ChiefSecretaryCategory = c.ChiefSecretaryCategory;
            ChiefSecretaryRegion = c.ChiefSecretaryRegion;
            // Judge rows are loaded through the row's own Load, like the points and lane rows
            // below.
            RowSync.Fill(Judges, c.Judges, () => new JudgeRowVm(this),
                (row, j) => row.Load(() =>
                {
                    row.Role = j.Role;
                    row.Name = j.Name;
                    row.Category = j.Category;
                    row.Region = j.Region;
                }), row => (row.Role + row.Name + row.Category + row.Region).Trim().Length == 0, true);
            ChiefJudge = c.ChiefJudge;
            ChiefSecretary = c.ChiefSecretary;
            TeamScoring = c.TeamScoring;
            // One row per place of the longer list: with 8 individual and 4 relay entries there
            // are 8 rows, and relay places 5–8 show "0" through Points.
            int places = Math.Max(s.Scoring.IndividualPoints.Count, s.Scoring.RelayPoints.Count);
            while (PointRows.Count > places)
                PointRows.RemoveAt(PointRows.Count - 1);
            while (PointRows.Count < places)
                PointRows.Add(new PointsRowVm(this) { Place = PointRows.Count + 1 });
            foreach (var row in PointRows)
                row.Load(() =>
                {
                    row.Individual = Points(s.Scoring.IndividualPoints, row.Place);
                    row.Relay = Points(s.Scoring.RelayPoints, row.Place);
                });
            // Only Displace turns the box on; any other stored value shows it off.
            UnattachedDisplace = s.Scoring.Unattached == UnattachedScoring.Displace;
            // A stored 0 shows as an empty box, and ParseCount turns an empty box back into 0.
            MaxIndividual = Number(s.Scoring.MaxIndividualScorersPerTeam);
            MaxRelay = Number(s.Scoring.MaxRelayScorersPerTeam);
            CrossScorers = s.CrossCountry.Scorers.ToString(System.Globalization.CultureInfo.InvariantCulture);
            CrossDisplacers = s.CrossCountry.Displacers.ToString(System.Globalization.CultureInfo.InvariantCulture);
            // The Russian option is recognised by a comma as decimal separator.
            RussianFormat = s.Format.DecimalSeparator == ',';
            TimeDecimals = s.Format.TimeDecimals;
            DefaultLaneDraw = s.DefaultLaneDraw;
            foreach (var row in LaneTables)
                row.Load(() => row.Table = s.LanePreferences.TryGetValue(row.Lanes, out var t)
                    ? string.Join(",", t) : "");
        });
        // These three read session data directly rather than fields, so they are announced after
        // each reload.
        OnPropertyChanged(nameof(FormatSample));
        OnPropertyChanged(nameof(LogoLeft));
        OnPropertyChanged(nameof(LogoRight));
    }

    private static string Number(int n) => n == 0 ? "" : n.ToString(System.Globalization.CultureInfo.InvariantCulture);

    /// <summary>
    /// Place 1 reads index 0; "0.##" drops trailing zeros, so 10 gives "10" and 12.5 gives "12.5",
    /// and places beyond the list give "0".
    /// </summary>
    private static string Points(IReadOnlyList<decimal> points, int place) =>
        place <= points.Count ? points[place - 1].ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) : "0";

    /// <summary>
    /// Every row is parsed, so each bad box gets its own error, and a good one loses its old error;
    /// returns null if any row fails. Only digits and a point are allowed: "2.5" passes, while
    /// "2,5", "-1" and an empty box fail.
    /// </summary>
    private List<decimal>? ReadPoints(Func<PointsRowVm, string> text, string property)
    {
        var result = new List<decimal>();
        var ok = true;
        foreach (var row in PointRows)
            if (decimal.TryParse(text(row).Trim(), System.Globalization.NumberStyles.AllowDecimalPoint,
                                 System.Globalization.CultureInfo.InvariantCulture, out var p))
            {
                row.ClearError(property);
                result.Add(p);
            }
            else
            {
                row.SetError(property, Strings.Error_Count);
                ok = false;
            }
        return ok ? result : null;
    }

    /// <summary>
    /// An empty box gives the supplied default; otherwise only plain digits below 1000 pass: "12"
    /// gives 12, and "1000", "-3" or "1.5" give null.
    /// </summary>
    private static int? ParseCount(string text, int empty) =>
        text.Trim().Length == 0 ? empty
        : int.TryParse(text.Trim(), System.Globalization.NumberStyles.None,
                       System.Globalization.CultureInfo.InvariantCulture, out var n) && n < 1000 ? n : null;

    /// <summary>
    /// Everything is checked before anything is written; if any check fails, the errors stay shown
    /// and the stored competition is left as it was.
    /// </summary>
    internal void Save()
    {
        var ok = true;
        var points = ReadPoints(r => r.Individual, nameof(PointsRowVm.Individual));
        var relay = ReadPoints(r => r.Relay, nameof(PointsRowVm.Relay));
        if (points is null || relay is null)
            ok = false;
        // Local helper that sets or clears the property's error and clears ok on failure.
        int? ParseInt(string text, int empty, string property)
        {
            var value = ParseCount(text, empty);
            if (value is null)
            {
                SetError(property, Strings.Error_Count);
                ok = false;
            }
            else
                ClearError(property);
            return value;
        }
        var maxIndividual = ParseInt(MaxIndividual, 0, nameof(MaxIndividual));
        var maxRelay = ParseInt(MaxRelay, 0, nameof(MaxRelay));
        // Empty cross-country boxes mean 5 scorers and 2 displacers.
        var scorers = ParseInt(CrossScorers, 5, nameof(CrossScorers));
        var displacers = ParseInt(CrossDisplacers, 2, nameof(CrossDisplacers));
        // The date check runs only when both dates are set; an end before the start is an error.
        if (StartDate is { } s && EndDate is { } e && e < s)
        {
            SetError(nameof(EndDate), Strings.Error_EndBeforeStart);
            ok = false;
        }
        else
            ClearError(nameof(EndDate));
        var tables = new Dictionary<int, int[]>();
        foreach (var table in LaneTables)
        {
            // An empty table is not an error and is left out of the dictionary, so no preference
            // is stored for that number of lanes.
            if (table.Table.Trim().Length == 0)
            {
                table.ClearError(nameof(table.Table));
                continue;
            }
            // Lanes may be separated by commas, spaces, dashes or semicolons: "1-2 3;4" gives 1,
            // 2, 3, 4. A part that is not a plain number becomes -1 and goes to IsValid with the
            // rest.
            var parsed = table.Table.Split([',', ' ', '-', ';'], StringSplitOptions.RemoveEmptyEntries)
                              .Select(x => int.TryParse(x, System.Globalization.NumberStyles.None,
                                                        System.Globalization.CultureInfo.InvariantCulture, out var lane)
                                  ? lane : -1).ToArray();
            if (!LanePreferences.IsValid(parsed, table.Lanes))
            {
                table.SetError(nameof(table.Table),
                               string.Format(System.Globalization.CultureInfo.CurrentCulture,
                                             Strings.Error_LaneTable, table.Lanes));
                ok = false;
            }
            else
            {
                table.ClearError(nameof(table.Table));
                tables[table.Lanes] = parsed;
            }
        }
        if (!ok) return;
        // The competition object held in session Data is changed in place and handed to
        // SetCompetition; Run reloads Data afterwards.
        var c = _session.Data.Competition;
        c.Name = Name.Trim();
        c.Location = Location.Trim();
        c.StartDate = StartDate;
        c.EndDate = EndDate;
        c.Organizer = Organizer.Trim();
        c.ChiefJudge = ChiefJudge.Trim();
        c.ChiefSecretary = ChiefSecretary.Trim();
        c.TeamScoring = TeamScoring;
        c.Organizers = Organizers.Trim();
        c.EkpNumber = EkpNumber.Trim();
        c.Venue = Venue.Trim();
        c.Participants = Participants.Trim();
        c.ChiefJudgeCategory = ChiefJudgeCategory.Trim();
        c.ChiefJudgeRegion = ChiefJudgeRegion.Trim();
        c.ChiefSecretaryCategory = ChiefSecretaryCategory.Trim();
        c.ChiefSecretaryRegion = ChiefSecretaryRegion.Trim();
        // A judge is kept only with a name or a role; a row holding only a category or region is
        // dropped.
        c.Judges = Judges.Where(j => j.Name.Trim().Length > 0 || j.Role.Trim().Length > 0)
            .Select(j => new Judge
            {
                Role = j.Role.Trim(),
                Name = j.Name.Trim(),
                Category = j.Category.Trim(),
                Region = j.Region.Trim(),
            }).ToList();
        // Settings are built anew, so any setting not assigned here takes CompetitionSettings' own
        // default. The null-forgiving values are set, since ok held.
        c.Settings = new CompetitionSettings
        {
            Scoring = new TeamScoringOptions
            {
                IndividualPoints = points!,
                RelayPoints = relay!,
                Unattached = UnattachedDisplace ? UnattachedScoring.Displace : UnattachedScoring.Score,
                MaxIndividualScorersPerTeam = maxIndividual!.Value,
                MaxRelayScorersPerTeam = maxRelay!.Value,
            },
            CrossCountry = new CrossCountryOptions
            {
                Scorers = Math.Max(1, scorers!.Value),
                Displacers = displacers!.Value,
            },
            Format = RussianFormat
                ? new MarkFormatOptions { TimeDecimals = TimeDecimals }
                : new MarkFormatOptions { DecimalSeparator = '.', MinuteSeparator = ':', TimeDecimals = TimeDecimals },
            DefaultLaneDraw = DefaultLaneDraw,
            LanePreferences = tables,
        };
        _session.Run(Strings.Action_CompetitionProperties, w => w.SetCompetition(c));
    }

    /// <summary>
    /// Three sample marks formatted with the session's stored format, joined by three spaces; it
    /// changes only after a save reloads the session.
    /// </summary>
    public string FormatSample =>
        string.Join("   ", new[]
        {
            Mark.Seconds(10.521),
            Mark.Seconds(144.48),
            Mark.Metres(6.02, MarkKind.Distance),
        }.Select(m => MarkFormat.Format(m, _session.Format)));

    /// <summary>
    /// Logos are read straight from session data and updated by the notifications Refresh raises.
    /// </summary>
    public byte[] LogoLeft => _session.Data.Competition.LogoLeft;
    public byte[] LogoRight => _session.Data.Competition.LogoRight;
}
