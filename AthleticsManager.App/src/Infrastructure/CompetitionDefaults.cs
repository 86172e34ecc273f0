/*
 * Keeps a snapshot of a competition's place, organizers, chief officials, judges, logos, settings
 * and team-scoring flag, which is stored as JSON and later copied into a new competition. From
 * takes the snapshot and records the source competition's name; ApplyTo writes it back. Judges are
 * rebuilt as new Judge objects and Settings is deep-copied through a JSON round trip, so later
 * edits on either side do not reach the other. The logo byte arrays are assigned, so both sides
 * share the same arrays.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using AthleticsManager.Core.Model;

namespace AthleticsManager.App.Infrastructure;

//«Новые параметры по умолчанию» - сохранить текущие параметры соревнования,
//чтобы в следующий раз они были по умолчанию.
public sealed class CompetitionDefaults
{
    [JsonPropertyName("location")] public string Location { get; set; } = "";
    [JsonPropertyName("venue")] public string Venue { get; set; } = "";
    [JsonPropertyName("organizer")] public string Organizer { get; set; } = "";
    [JsonPropertyName("organizers")] public string Organizers { get; set; } = "";
    [JsonPropertyName("chiefJudge")] public string ChiefJudge { get; set; } = "";
    [JsonPropertyName("chiefJudgeCategory")] public string ChiefJudgeCategory { get; set; } = "";
    [JsonPropertyName("chiefJudgeRegion")] public string ChiefJudgeRegion { get; set; } = "";
    [JsonPropertyName("chiefSecretary")] public string ChiefSecretary { get; set; } = "";
    [JsonPropertyName("chiefSecretaryCategory")] public string ChiefSecretaryCategory { get; set; } = "";
    [JsonPropertyName("chiefSecretaryRegion")] public string ChiefSecretaryRegion { get; set; } = "";
    [JsonPropertyName("judges")] public List<Judge> Judges { get; set; } = new();
    [JsonPropertyName("logoLeft")] public byte[] LogoLeft { get; set; }
    [JsonPropertyName("logoRight")] public byte[] LogoRight { get; set; }
    [JsonPropertyName("settings")] public CompetitionSettings Settings { get; set; }
    [JsonPropertyName("teamScoring")] public bool? TeamScoring { get; set; }

    //name of the competition the defaults were taken from
    [JsonPropertyName("settingsFrom")] public string SettingsFrom { get; set; } = "";

    /// <summary>
    /// True only when every text field is blank after trimming and there are no judges, logos,
    /// settings or team flag. SettingsFrom is not checked, so defaults that hold only a source name
    /// still count as empty. The text fields must be non-null, as their initializers make them.
    /// </summary>
    [JsonIgnore]
    public bool IsEmpty =>
        new[] { Location, Venue, Organizer, Organizers, ChiefJudge, ChiefJudgeCategory, ChiefJudgeRegion, ChiefSecretary, ChiefSecretaryCategory, ChiefSecretaryRegion }
            .All(s => s.Trim().Length == 0)
        && Judges.Count == 0 && LogoLeft == null && LogoRight == null && Settings == null && TeamScoring == null;

    public void ApplyTo(Competition c)
    {
        c.Location = Location;
        c.Venue = Venue;
        c.Organizer = Organizer;
        c.Organizers = Organizers;
        c.ChiefJudge = ChiefJudge;
        c.ChiefJudgeCategory = ChiefJudgeCategory;
        c.ChiefJudgeRegion = ChiefJudgeRegion;
        c.ChiefSecretary = ChiefSecretary;
        c.ChiefSecretaryCategory = ChiefSecretaryCategory;
        c.ChiefSecretaryRegion = ChiefSecretaryRegion;
        // Each judge is rebuilt from Role, Name, Category and Region, so the competition gets its
        // own list that is independent of the stored defaults.
        c.Judges = Judges.Select(j => new Judge { Role = j.Role, Name = j.Name, Category = j.Category, Region = j.Region }).ToList();
        c.LogoLeft = LogoLeft;
        c.LogoRight = LogoRight;
        // Settings and TeamScoring are applied only when the defaults hold them, so a null keeps
        // the competition's own values. The text fields, judges and logos are always overwritten,
        // even when they are empty.
        if (Settings != null) c.Settings = Copy(Settings);
        if (TeamScoring is { } team) c.TeamScoring = team;
    }

    public static CompetitionDefaults From(Competition c) => new()
    {
        Location = c.Location, Venue = c.Venue, Organizer = c.Organizer, Organizers = c.Organizers,
        ChiefJudge = c.ChiefJudge, ChiefJudgeCategory = c.ChiefJudgeCategory, ChiefJudgeRegion = c.ChiefJudgeRegion,
        ChiefSecretary = c.ChiefSecretary, ChiefSecretaryCategory = c.ChiefSecretaryCategory, ChiefSecretaryRegion = c.ChiefSecretaryRegion,
        Judges = c.Judges.Select(j => new Judge { Role = j.Role, Name = j.Name, Category = j.Category, Region = j.Region }).ToList(),
        LogoLeft = c.LogoLeft, LogoRight = c.LogoRight, Settings = Copy(c.Settings), TeamScoring = c.TeamScoring, SettingsFrom = c.Name
    };

    /// <summary>
    /// Deep copy by serializing and deserializing, so the result shares no objects with the source;
    /// a null source comes back as null.
    /// </summary>
    private static CompetitionSettings Copy(CompetitionSettings s) =>
        JsonSerializer.Deserialize<CompetitionSettings>(JsonSerializer.Serialize(s));
}
