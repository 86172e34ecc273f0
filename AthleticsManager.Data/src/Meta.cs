/*
 * Converts between a Competition object and the flat key/value rows of the meta table.
 * ToCompetition reads a dictionary of stored rows and falls back to an empty string, a null date,
 * default settings, an empty judge list or a null logo for each missing key. FromCompetition
 * yields one pair per field under the same key names. Settings and judges are stored as JSON,
 * logos as Base64 text, and team scoring as "1" or "0".
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using AthleticsManager.Core.Model;
using Dapper;

namespace AthleticsManager.Data;

/// <summary>
/// The competition meta as key-value pairs, one row per value in the meta table. Besides the
/// standard fields (name, location, date …) settings, judges and logos lie there under keys of their own.
/// </summary>
internal static class Meta
{
    /// <summary>Builds a <see cref="Competition"/> from the meta rows; missing keys give default values.</summary>
    public static Competition ToCompetition(IReadOnlyDictionary<string, string> m)
    {
        // A missing team_scoring key gives true, while a stored value gives true only when it is
        // exactly "1". JSON that deserializes to null falls back to a default CompetitionSettings
        // or an empty judge list. A logo stored as "" is read as null, not as an empty byte array.
        return new Competition
        {
            Name = m.TryGetValue("name", out var name) ? name : "",
            Location = m.TryGetValue("location", out var loc) ? loc : "",
            StartDate = m.TryGetValue("start_date", out var sd) ? CompetitionStore.ParseIso(sd) : null,
            EndDate = m.TryGetValue("end_date", out var ed) ? CompetitionStore.ParseIso(ed) : null,
            Organizer = m.TryGetValue("organizer", out var org) ? org : "",
            ChiefJudge = m.TryGetValue("chief_judge", out var cj) ? cj : "",
            ChiefSecretary = m.TryGetValue("chief_secretary", out var cs) ? cs : "",
            TeamScoring = !m.TryGetValue("team_scoring", out var ts) || ts == "1",
            Settings = m.TryGetValue("settings", out var se)
                ? JsonSerializer.Deserialize<CompetitionSettings>(se) ?? new CompetitionSettings()
                : new CompetitionSettings(),
            Organizers = Get(m, "organizers"),
            EkpNumber = Get(m, "ekp_number"),
            Venue = Get(m, "venue"),
            Participants = Get(m, "participants"),
            ChiefJudgeCategory = Get(m, "chief_judge_category"),
            ChiefJudgeRegion = Get(m, "chief_judge_region"),
            ChiefSecretaryCategory = Get(m, "chief_secretary_category"),
            ChiefSecretaryRegion = Get(m, "chief_secretary_region"),
            Judges = m.TryGetValue("judges", out var judges)
                ? JsonSerializer.Deserialize<List<Judge>>(judges) ?? new List<Judge>()
                : new List<Judge>(),
            LogoLeft = m.TryGetValue("logo_left", out var ll) && ll.Length > 0 ? Convert.FromBase64String(ll) : null,
            LogoRight = m.TryGetValue("logo_right", out var lr) && lr.Length > 0 ? Convert.FromBase64String(lr) : null,
            ProtocolTemplates = Get(m, "protocol_templates"),
        };
    }

    /// <summary>
    /// Lookup for the plain text fields: it returns the stored value, or "" when the key is absent.
    /// </summary>
    private static string Get(IReadOnlyDictionary<string, string> m, string key) => m.TryGetValue(key, out var v) ? v : "";

    /// <summary>All meta rows (key-value pairs) of a <see cref="Competition"/>.</summary>
    public static IEnumerable<(string Key, string Value)> FromCompetition(Competition c)
    {
        // Each key must match the one ToCompetition reads. A key renamed on only one side would be
        // written but read back as its default.
        yield return ("name", c.Name);
        yield return ("location", c.Location);
        // A cleared date is written as "", which ParseIso reads back as null.
        yield return ("start_date", CompetitionStore.Iso(c.StartDate, true) ?? "");
        yield return ("end_date", CompetitionStore.Iso(c.EndDate, true) ?? "");
        yield return ("organizer", c.Organizer);
        yield return ("chief_judge", c.ChiefJudge);
        yield return ("chief_secretary", c.ChiefSecretary);
        // Only "1" reads back as true, so writing exactly "1" or "0" keeps the flag stable across
        // a save and reload.
        yield return ("team_scoring", c.TeamScoring ? "1" : "0");
        // Serialized with the default System.Text.Json options, the same options Meta uses to
        // deserialize settings and judges.
        yield return ("settings", JsonSerializer.Serialize(c.Settings));
        yield return ("organizers", c.Organizers);
        yield return ("ekp_number", c.EkpNumber);
        yield return ("venue", c.Venue);
        yield return ("participants", c.Participants);
        yield return ("chief_judge_category", c.ChiefJudgeCategory);
        yield return ("chief_judge_region", c.ChiefJudgeRegion);
        yield return ("chief_secretary_category", c.ChiefSecretaryCategory);
        yield return ("chief_secretary_region", c.ChiefSecretaryRegion);
        yield return ("judges", JsonSerializer.Serialize(c.Judges));
        // A null logo and an empty byte array are both written as "", and both read back as null
        // because ToCompetition checks the length first.
        yield return ("logo_left", c.LogoLeft is { } l ? Convert.ToBase64String(l) : "");
        yield return ("logo_right", c.LogoRight is { } r ? Convert.ToBase64String(r) : "");
        yield return ("protocol_templates", c.ProtocolTemplates);
    }
}
