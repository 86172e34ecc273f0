/*
 * Reads and writes the LynxPad entry lines. Recognize judges a file by its first non-blank line,
 * and Parse turns each non-blank line into an EntryRecord: an A line into one athlete's entry, an
 * L line into a relay with its members. Both kinds carry the event as a number, so EventMapping
 * builds no item for them. Write goes the other way, walking events by number and their entries by
 * id, and emits the same layout with the seed marks formatted by MarkText.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using AthleticsManager.Core.Model;
using AthleticsManager.Data;
using AthleticsManager.Exchange.Text;

namespace AthleticsManager.Exchange.Entries
{
    /// <summary>
    /// The LynxPad comma-separated entry format. No header: a leading A or L decides
    /// the form of the line.
    ///     A,Last,First,Gender,Club,EventNumber,Mark,Imperial,License,SB,PB
    ///     L,Team,Designation,Gender,EventNumber,Mark, then Bib,Last,First,Gender per leg
    /// "E" in the imperial slot means the seed mark is in feet and inches.
    /// </summary>
    public static class LynxPadEntries
    {
        // At most fifteen legs per relay line, four columns each.
        private const int RelayGroups = 15;

        /// <summary>
        /// Only the first non-blank line is checked, case-insensitively; later lines with other
        /// tags show up in Parse as UnknownRecord.
        /// </summary>
        public static bool Recognize(IReadOnlyList<CsvLine> lines)
        {
            var first = lines.FirstOrDefault(l => !l.IsBlank);
            return first is not null && first.Fields.Count >= 5
                && first[0].ToUpperInvariant() is "A" or "L";
        }

        public static EntryFile Parse(IReadOnlyList<CsvLine> lines)
        {
            var file = new EntryFile();
            var records = file.Records;

            // Blank lines are dropped, and each record keeps the source line number so issues can
            // point back to it.
            foreach (var line in lines.Where(l => !l.IsBlank))
            {
                switch (line[0].ToUpperInvariant())
                {
                    case "A":
                        records.Add(new EntryRecord
                        {
                            Line = line.Number,
                            Athlete = new PersonRecord { LastName = line[1], FirstName = line[2], Gender = line[3], License = line[8] },
                            Team = line[4],
                            Event = line[5], EventIsNumber = true,
                            SeedMark = line[6],
                            Imperial = line[7].ToUpperInvariant() == "E",
                            SeasonBest = line[9],
                            PersonalBest = line[10],
                        });
                        break;
                    case "L":
                        var relay = new EntryRecord
                        {
                            Line = line.Number,
                            Team = line[1],
                            RelayDesignation = line[2],
                            RelayGender = line[3],
                            Event = line[4], EventIsNumber = true,
                            SeedMark = line[5],
                        };
                        // Legs start at column 6, four columns each, capped at fifteen groups;
                        // e.g. 22 fields give four members from columns 6–9, 10–13, 14–17 and
                        // 18–21.
                        for (int i = 6; i < line.Fields.Count && relay.RelayMembers.Count < RelayGroups; i += 4)
                        {
                            relay.RelayMembers.Add(new PersonRecord
                            {
                                Bib = line[i],
                                LastName = line[i + 1],
                                FirstName = line[i + 2],
                                Gender = line[i + 3],
                            });
                        }
                        // Only trailing groups with both names empty are removed, as Write pads
                        // every line to fifteen legs; empty groups in the middle stay, so a
                        // member's position still gives its leg.
                        while (relay.RelayMembers.Count > 0)
                        {
                            var last = relay.RelayMembers[relay.RelayMembers.Count - 1];
                            if (last is null || (last.LastName == "" && last.FirstName == "")) relay.RelayMembers.RemoveAt(relay.RelayMembers.Count - 1);
                            else break;
                        }
                        records.Add(relay);
                        break;
                    default:
                        // An unknown tag adds no record and is reported with the tag as its
                        // argument.
                        file.Skip(line.Number, ImportIssueCode.UnknownRecord, line[0]);
                        break;
                }
            }
            return file;
        }

        public static string Write(CompetitionData d, char delimiter,
                                   IEnumerable<long>? eventIds = null)
        {
            // A null list writes all events; otherwise only those whose id is listed.
            var events = eventIds == null ? null : new HashSet<long>(eventIds);
            var sb = new StringBuilder();

            foreach (var ev in d.Events.OrderBy(e => e.Number).Where(e => events == null || events.Contains(e.Id)))
            {
                foreach (var entry in d.EntriesOf(ev).OrderBy(e => e.Id))
                {
                    // An entry whose athlete id finds no athlete falls through to the relay test
                    // and is written only if it also has a relay team.
                    if (entry.AthleteId is long athleteId && d.Athletes.FirstOrDefault(x => x.Id == athleteId) is { } a)
                    {
                        var fields = new List<string>
                        {
                            "A", a.LastName, a.FirstName, Code(a.Gender), TeamName(d, a.TeamId),
                            Number(ev), Mark(ev, entry.SeedMark),
                            ev.MarkKind == Core.Marks.MarkKind.Time ? "" : "M",
                            a.License,
                            Optional(entry.SeasonBest), Optional(entry.PersonalBest),
                        };
                        // Each line ends with an extra delimiter and then CRLF.
                        sb.Append(Csv.Join(fields, delimiter)).Append(delimiter).Append("\r\n");
                    }
                    else if (entry.RelayTeamId is long relayId)
                    {
                        var relay = d.RelayTeams.FirstOrDefault(r => r.Id == relayId);
                        if (relay is null) continue;
                        var fields = new List<string>
                        {
                            "L", TeamName(d, relay.TeamId), relay.Designation, Code(relay.Gender),
                            Number(ev), Mark(ev, entry.SeedMark),
                        };
                        // Each leg may appear only once per entry, or ToDictionary throws.
                        var members = d.RelayMembers.Where(m => m.EntryId == entry.Id)
                                        .ToDictionary(m => m.Leg, m => m.AthleteId);
                        // All fifteen legs are always written, missing ones as four empty fields,
                        // so every L line has 66 fields.
                        for (int leg = 1; leg <= RelayGroups; leg++)
                        {
                            if (members.TryGetValue(leg, out var id) && d.Athletes.FirstOrDefault(x => x.Id == id) is { } member)
                                fields.AddRange(new[] { member.Bib, member.LastName, member.FirstName, Code(member.Gender) });
                            else
                                fields.AddRange(new[] { "", "", "", "" });
                        }
                        sb.Append(Csv.Join(fields, delimiter)).Append(delimiter).Append("\r\n");
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Any gender other than Male or Female is written as "X".
        /// </summary>
        private static string Code(Gender g) => g switch { Gender.Male => "M", Gender.Female => "F", _ => "X" };
        /// <summary>
        /// An athlete or relay without a team is written as "Unattached".
        /// </summary>
        private static string TeamName(CompetitionData d, long? teamId) => d.TeamOf(teamId)?.Name ?? "Unattached";
        private static string Number(Event ev) => ev.Number.ToString(CultureInfo.InvariantCulture);
        /// <summary>
        /// A missing seed mark is written as "NT" for times and "NM" otherwise, both of which
        /// MarkText.IsEmpty reads back as empty.
        /// </summary>
        private static string Mark(Event ev, Core.Marks.Mark? mark) =>
            mark is { } m ? MarkText.Format(m) : (ev.MarkKind == Core.Marks.MarkKind.Time ? "NT" : "NM");
        /// <summary>
        /// A missing season or personal best stays an empty field.
        /// </summary>
        private static string Optional(Core.Marks.Mark? mark) => mark is { } m ? MarkText.Format(m) : "";
    }
}
