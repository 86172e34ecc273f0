/*
 * Wraps one SQLite connection to a competition file: Open gets the connection from
 * CompetitionDatabase.Open, Load reads every table into a CompetitionData, and Execute and Preview
 * run caller code through a StoreWriter inside a transaction. Execute wraps each action between
 * UndoLog.Begin and UndoLog.End before the commit, so it becomes one step that Undo and Redo can
 * replay later. Preview runs the same way but always rolls back. Load reads events before rounds
 * and rounds before performances, because each stored integer mark becomes a Mark whose kind comes
 * from its event or, in a combined event, from the round's discipline. The private row classes
 * match table columns for Dapper and turn stored codes, wind in tenths, ISO text and JSON norms
 * into model values.
 */
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using AthleticsManager.Core.Advancement;
using AthleticsManager.Core.Combined;
using AthleticsManager.Core.Field;
using AthleticsManager.Core.Model;
using AthleticsManager.Core.Seeding;
using Dapper;
using Microsoft.Data.Sqlite;
using Mark = AthleticsManager.Core.Marks.Mark;
using MarkKind = AthleticsManager.Core.Marks.MarkKind;

namespace AthleticsManager.Data
{
    /// <summary>
    /// An *.amc file is an SQLite file. This class reads it as a whole and writes changes
    /// as actions that can be undone; it is opened through
    /// <see cref="CompetitionDatabase.Open"/>.
    /// </summary>
    public sealed class CompetitionStore : System.IDisposable
    {
        // Dapper does not map columns with underscores (out_of_competition) to the properties
        // (OutOfCompetition) by itself; MatchNamesWithUnderscores turns that on.
        static CompetitionStore()
            => DefaultTypeMap.MatchNamesWithUnderscores = true;

        /// <summary>
        /// The single connection that every read, edit, undo and copy goes through; the store owns
        /// it and closes it in Dispose.
        /// </summary>
        private readonly SqliteConnection _connection;

        /// <summary>
        /// Private, so a store can only be created through Open, which supplies a connection that
        /// is already open.
        /// </summary>
        private CompetitionStore(string path, SqliteConnection connection)
        {
            Path = path;
            _connection = connection;
        }

        public string Path { get; }

        /// <summary>
        /// The path is kept only for callers to read; every access to the file goes through the
        /// connection that CompetitionDatabase.Open returns.
        /// </summary>
        public static CompetitionStore Open(string path)
            => new CompetitionStore(path, CompetitionDatabase.Open(path));

        /// <summary>Description of the action that <see cref="Undo"/> would undo; null when
        /// there is nothing to undo.</summary>
        public string? UndoDescription => UndoLog.Peek(_connection, "undo");

        /// <summary>Description of the action that <see cref="Redo"/> would redo; null when there
        /// is nothing to redo.</summary>
        public string? RedoDescription => UndoLog.Peek(_connection, "redo");

        /// <summary>
        /// Runs <paramref name="action"/> as one single edit action in a transaction;
        /// it is recorded under <paramref name="description"/> and can be undone with
        /// <see cref="Undo"/>.
        /// </summary>
        public T Execute<T>(string description, System.Func<StoreWriter, T> action)
        {
            // If the action throws before Commit, the using block disposes the uncommitted
            // transaction and rolls it back, so neither the edit nor its undo record is kept.
            using var tx = _connection.BeginTransaction();
            // Begin records the description inside the same transaction and returns a sequence
            // number, which End needs to close that same undo entry.
            long seq = UndoLog.Begin(_connection, tx, description);
            // The writer is given the open transaction, so all of its commands join it and are
            // committed or rolled back together with the undo record.
            T result = action(new StoreWriter(_connection, tx));
            // End runs after the action has finished and before the commit, so only a complete
            // action is recorded as one undoable step.
            UndoLog.End(_connection, tx, seq);
            tx.Commit();
            return result;
        }

        public void Execute(string description, System.Action<StoreWriter> action)
            => Execute(description, w =>
            {
                // The non-generic overload reuses the generic one; the action's work is all that
                // matters here.
                action(w);
                // Zero is only a placeholder result for the generic Execute and is thrown away.
                return 0;
            });

        /// <summary>
        /// Runs <paramref name="action"/> as in <see cref="Execute{T}"/>, but ends with a
        /// ROLLBACK instead of a COMMIT: nothing is written. So one can see beforehand what a change
        /// would give.
        /// </summary>
        public T Preview<T>(System.Func<StoreWriter, T> action)
        {
            using var tx = _connection.BeginTransaction();
            try
            {
                // The result is computed while the changes are still visible inside the
                // transaction; any values it holds stay with the caller after the rollback.
                return action(new StoreWriter(_connection, tx));
            }
            finally
            {
                // The rollback runs both on a normal return and on an exception, so a preview
                // never changes the file and never adds an undo entry.
                tx.Rollback();
            }
        }

        /// <summary>Undoes the last action; null when there is nothing to undo.</summary>
        public string? Undo() => UndoLog.Replay(_connection, "undo");

        /// <summary>Redoes the last undone action; null when there is nothing to redo.</summary>
        public string? Redo() => UndoLog.Replay(_connection, "redo");

        /// <summary>
        /// Saves a copy of the file at <paramref name="path"/> (VACUUM INTO); a file already
        /// there is deleted first.
        /// </summary>
        public void SaveCopy(string path)
        {
            // SQLite's VACUUM INTO fails when the target file already exists and is not empty, so
            // an older copy is deleted first.
            if (File.Exists(path)) File.Delete(path);
            // The target path is passed as a bound parameter, so quotes in the path cannot break
            // the SQL statement.
            _connection.Execute("VACUUM INTO @path;", new { path });
        }

        /// <summary>
        /// Disposing the store closes the connection; any later call on this store would use a
        /// closed connection.
        /// </summary>
        public void Dispose() => _connection.Dispose();

        // ---------- Reading the file as a whole ----------

        /// <summary>
        /// The whole competition content of the file.
        /// </summary>
        public CompetitionData Load() => Load(_connection, null);

        /// <summary>
        /// Takes an optional transaction so the same full read can run inside an open transaction
        /// and see its uncommitted changes; the public Load passes null and reads outside a
        /// transaction.
        /// </summary>
        internal static CompetitionData Load(SqliteConnection c, SqliteTransaction? tx)
        {
            var data = new CompetitionData();

            // Meta is a key/value table; ToDictionary throws if the same key appears twice.
            var meta = c.Query<(string key, string value)>("SELECT key, value FROM meta;", transaction: tx)
                .ToDictionary(m => m.key, m => m.value);
            data.Competition = Meta.ToCompetition(meta);

            data.Teams = c.Query<Team>("SELECT id, name, short_name, region FROM team ORDER BY id;",
                transaction: tx).ToList();
            data.Athletes = c.Query<AthleteRow>("SELECT * FROM athlete ORDER BY id;", transaction: tx)
                .Select(r => r.ToModel()).ToList();
            data.RelayTeams = c.Query<RelayTeamRow>("SELECT * FROM relay_team ORDER BY id;", transaction: tx)
                .Select(r => r.ToModel()).ToList();

            // Events are ordered by sort_order, then number; eventById is used below to find the
            // mark kind of every round, entry and record, and an unknown event id would throw
            // KeyNotFoundException.
            var events = c.Query<EventRow>("SELECT * FROM event ORDER BY sort_order, number;", transaction: tx)
                .Select(r => r.ToModel()).ToList();
            data.Events = events;
            var eventById = events.ToDictionary(e => e.Id);

            // Each round is first built with its event's mark kind; the next step rebuilds the
            // qualifying standard with the round's own kind.
            var rounds = c.Query<RoundRow>("SELECT * FROM round ORDER BY event_id, number;", transaction: tx)
                .Select(r => r.ToModel(eventById[r.EventId].MarkKind))
                .Select(round =>
                {
                    // QualifyingStandard carries the mark kind of the round's discipline, not that of
                    // the event (combined events).
                    if (round.QualifyingStandard is { } qs)
                        round.QualifyingStandard = new Mark(RoundMarkKind(eventById[round.EventId], round), qs.Value);
                    // Only the QualifyingStandard is replaced; a round with no standard passes
                    // through unchanged.
                    return round;
                })
                .ToList();
            data.Rounds = rounds;
            // Maps each round id to its mark kind once, so each performance below gets the kind of
            // its round without searching the discipline list again.
            var roundKind = rounds.ToDictionary(r => r.Id, r => RoundMarkKind(eventById[r.EventId], r));

            // Entries and records take the event's mark kind, not a round's, so in a combined
            // event their marks keep the event's kind.
            data.Entries = c.Query<EntryRow>("SELECT * FROM entry ORDER BY id;", transaction: tx)
                .Select(r => r.ToModel(eventById[r.EventId].MarkKind)).ToList();
            data.Records = c.Query<RecordRow>("SELECT * FROM record ORDER BY event_id, sort, id;", transaction: tx)
                .Select(r => r.ToModel(eventById[r.EventId].MarkKind)).ToList();
            data.RelayMembers = c.Query<RelayMember>(
                "SELECT entry_id, leg, athlete_id FROM relay_member ORDER BY entry_id, leg;", transaction: tx).ToList();

            data.Heats = c.Query<HeatRow>("SELECT * FROM heat ORDER BY round_id, number;", transaction: tx)
                .Select(r => r.ToModel()).ToList();

            // Child rows are grouped by performance id; a lookup returns an empty sequence for a
            // missing key, so a performance with no attempts gets empty lists, not null.
            var attempts = c.Query<AttemptRow>("SELECT * FROM attempt ORDER BY performance_id, seq;",
                    transaction: tx)
                .ToLookup(a => a.PerformanceId);
            var heights = c.Query<HeightRow>(
                    "SELECT * FROM height_attempt ORDER BY performance_id, height;", transaction: tx)
                .ToLookup(a => a.PerformanceId);
            // Splits are ordered by seq, so SplitsMs keeps the order the split rows were numbered
            // in.
            var splits = c.Query<(long performanceId, long ms)>(
                    "SELECT performance_id, ms FROM split ORDER BY performance_id, seq;", transaction: tx)
                .ToLookup(s => s.performanceId);

            data.Performances = c.Query<PerformanceRow>("SELECT * FROM performance ORDER BY round_id, id;",
                    transaction: tx)
                .Select(r =>
                {
                    // The performance's own mark uses its round's kind, so a discipline inside a
                    // combined event is read with that discipline's kind.
                    Performance p = r.ToModel(roundKind[r.RoundId]);
                    p.HorizontalAttempts = attempts[r.Id].Select(a => a.ToModel()).ToList();
                    // Bar heights are always read as MarkKind.Height, whatever the round's kind;
                    // the text of attempts for each height is kept unchanged.
                    p.VerticalAttempts = heights[r.Id]
                        .Select(h => (new Mark(MarkKind.Height, h.Height), h.Attempts)).ToList();
                    p.SplitsMs = splits[r.Id].Select(s => s.ms).ToList();
                    return p;
                })
                .ToList();

            // Every list is filled in a fixed SQL order, so two loads of an unchanged file give
            // lists in the same order.
            return data;
        }

        /// <summary>
        /// The kind of the marks in <paramref name="round"/>: in a combined event that of the round's
        /// discipline, else the event's kind.
        /// </summary>
        public static MarkKind RoundMarkKind(Event ev, Round round)
        {
            // Both the event's CombinedType and the round's CombinedDiscipline must be set; if no
            // discipline of that type has the round's code, the loop ends and the event's kind is
            // used, as it is for any event without CombinedType.
            if (ev.CombinedType is { } type && round.CombinedDiscipline is { } code)
                foreach (var discipline in CombinedEventDefinitions.Disciplines(type))
                    if (discipline.Code == code)
                        return discipline.Kind;
            return ev.MarkKind;
        }

        // ---------- Shared rows ----------

        internal static string GenderCode(Gender g) => g switch
        {
            Gender.Male => "M",
            Gender.Female => "F",
            _ => "X",
        };

        /// <summary>
        /// Any code other than "M" or "F", including "X", is read as Gender.Mixed. GenderCode writes
        /// Mixed as "X", so Mixed round-trips.
        /// </summary>
        internal static Gender GenderOf(string code) => code switch
        {
            "M" => Gender.Male,
            "F" => Gender.Female,
            _ => Gender.Mixed,
        };

        /// <summary>
        /// A null stored value gives a null Mark; any value, including 0, becomes a Mark of the
        /// given kind.
        /// </summary>
        internal static Mark? ToMark(long? value, MarkKind kind)
            => value is { } v ? new Mark(kind, v) : null;

        /// <summary>
        /// The inverse of ToMark: only the integer value is stored and the kind is dropped, so
        /// reading it back needs the kind again.
        /// </summary>
        internal static long? FromMark(Mark? mark) => mark?.Value;

        /// <summary>The wind in tenths of m/s, as the file holds it.</summary>
        internal static int? WindToTenths(decimal? wind)
            => wind is { } w ? (int)System.Math.Round(w * 10m) : null;

        /// <summary>The wind in m/s from the file's value in tenths of m/s.</summary>
        internal static decimal? WindFromTenths(long? tenths)
            => tenths is { } t ? t / 10m : null;

        /// <summary>
        /// Date and time as ISO text for the file ("yyyy-MM-ddTHH:mm:ss"); with
        /// <paramref name="dateOnly"/> only the date ("yyyy-MM-dd").
        /// </summary>
        internal static string? Iso(System.DateTime? d, bool dateOnly = false)
            => d?.ToString(dateOnly ? "yyyy-MM-dd" : "yyyy-MM-ddTHH:mm:ss",
                CultureInfo.InvariantCulture);

        /// <summary>
        /// Null or empty text gives null; RoundtripKind keeps any UTC or offset marker in the text,
        /// and text that is not a date throws FormatException.
        /// </summary>
        internal static System.DateTime? ParseIso(string? s)
            => string.IsNullOrEmpty(s) ? null
                : System.DateTime.Parse(s, CultureInfo.InvariantCulture,
                    DateTimeStyles.RoundtripKind);

        /// <summary>
        /// Enum.Parse matches names case-sensitively here and throws for a null or unknown name, so
        /// a bad enum text in the file makes Load fail.
        /// </summary>
        internal static T ParseEnum<T>(string? s) where T : struct
            => (T)System.Enum.Parse(typeof(T), s!);

        internal static List<RankNorm> ReadNorms(string? json, MarkKind kind)
        {
            // An empty or blank column means no norms; WriteNorms writes an empty list as "", so
            // it reads back as an empty list.
            if (string.IsNullOrWhiteSpace(json)) return new List<RankNorm>();
            // JSON text "null" deserializes to null and is also treated as an empty list.
            var raw = JsonSerializer.Deserialize<List<NormJson>>(json!) ?? new List<NormJson>();
            // The JSON holds only integer marks; the kind comes from the caller, which for events
            // is the event's MarkKind.
            return raw.Select(n => new RankNorm { Rank = n.Rank, Mark = new Mark(kind, n.Mark) })
                .ToList();
        }

        /// <summary>
        /// An empty list is stored as "" instead of "[]", which ReadNorms treats as no norms.
        /// </summary>
        internal static string WriteNorms(IReadOnlyList<RankNorm> norms)
            => norms.Count == 0
                ? ""
                : JsonSerializer.Serialize(norms.Select(n => new NormJson { Rank = n.Rank, Mark = n.Mark.Value }).ToList());

        // ---------- Dapper rows ----------

        private sealed class AthleteRow
        {
            public long Id { get; set; }
            public string Bib { get; set; } = "";
            public string LastName { get; set; } = "";
            public string FirstName { get; set; } = "";
            public string MiddleName { get; set; } = "";
            public string Gender { get; set; } = "M";
            public string? BirthDate { get; set; }
            public long? BirthYear { get; set; }
            public long? TeamId { get; set; }
            public string License { get; set; } = "";
            public string Coach { get; set; } = "";
            public string City { get; set; } = "";
            public string Region { get; set; } = "";
            public string Note { get; set; } = "";

            /// <summary>
            /// BirthDate is parsed from ISO text and BirthYear is cast from SQLite's 64-bit integer
            /// to int; either one may stay null on its own.
            /// </summary>
            public Athlete ToModel() => new Athlete
            {
                Id = Id, Bib = Bib, LastName = LastName, FirstName = FirstName, MiddleName = MiddleName,
                Gender = GenderOf(Gender), BirthDate = ParseIso(BirthDate),
                BirthYear = BirthYear is { } by ? (int)by : null, TeamId = TeamId, License = License,
                Coach = Coach, City = City, Region = Region, Note = Note,
            };
        }

        private sealed class RelayTeamRow
        {
            public long Id { get; set; }
            public long TeamId { get; set; }
            public string Designation { get; set; } = "";
            public string Gender { get; set; } = "M";
            public string Bib { get; set; } = "";

            /// <summary>
            /// Any gender code other than "M" or "F" becomes Mixed through GenderOf.
            /// </summary>
            public RelayTeam ToModel() => new RelayTeam
            {
                Id = Id, TeamId = TeamId, Designation = Designation, Gender = GenderOf(Gender), Bib = Bib,
            };
        }

        private sealed class EventRow
        {
            public long Id { get; set; }
            public long Number { get; set; }
            public string Name { get; set; } = "";
            public string Gender { get; set; } = "M";
            public string Discipline { get; set; } = "";
            public string AgeGroup { get; set; } = "";
            public long? Distance { get; set; }
            public string Details { get; set; } = "";
            /// <summary>
            /// SQLite has no boolean type; flags are stored as integers, and ToModel reads any
            /// nonzero value as true.
            /// </summary>
            public long IsRelay { get; set; }
            public long RelayLegs { get; set; }
            public string Timing { get; set; } = "Auto";
            public long IsScored { get; set; }
            public string? CombinedType { get; set; }
            public string RankNorms { get; set; } = "";

            public Event ToModel()
            {
                // Discipline, Timing and CombinedType are stored as enum names; an unknown name
                // throws when the event is loaded.
                var e = new Event
                {
                    Id = Id, Number = (int)Number, Name = Name, Gender = GenderOf(Gender),
                    Discipline = ParseEnum<Discipline>(Discipline), AgeGroup = AgeGroup,
                    Distance = Distance is { } d ? (int)d : null, Details = Details,
                    IsRelay = IsRelay != 0, RelayLegs = (int)RelayLegs,
                    Timing = ParseEnum<Timing>(Timing), IsScored = IsScored != 0,
                    CombinedType = CombinedType is null ? null : ParseEnum<CombinedEventType>(CombinedType),
                };
                // Norms are read after the Event is built because their mark kind is taken from
                // that event's MarkKind.
                e.RankNorms = ReadNorms(RankNorms, e.MarkKind);
                return e;
            }
        }

        /// <summary>A rank norm as it stands as JSON in the rank_norms column.</summary>
        internal sealed class NormJson
        {
            /// <summary>
            /// The JSON keys are the lower-case names "rank" and "mark", whatever the C# property
            /// names are.
            /// </summary>
            [JsonPropertyName("rank")] public string Rank { get; set; } = "";
            [JsonPropertyName("mark")] public long Mark { get; set; }
        }

        private sealed class RecordRow
        {
            public long Id { get; set; }
            public long EventId { get; set; }
            public long Sort { get; set; }
            public string Code { get; set; } = "";
            /// <summary>
            /// The record mark is stored as a raw integer; ToModel adds the event's kind, or leaves
            /// it null when there is no record mark.
            /// </summary>
            public long? Mark { get; set; }
            public string Holder { get; set; } = "";

            public EventRecord ToModel(MarkKind kind) => new EventRecord
            {
                Id = Id, EventId = EventId, Sort = (int)Sort, Code = Code,
                Mark = ToMark(Mark, kind), Holder = Holder,
            };
        }

        private sealed class RoundRow
        {
            public long Id { get; set; }
            public long EventId { get; set; }
            public long Number { get; set; }
            public string Name { get; set; } = "";
            public string? StartTime { get; set; }
            public long Lanes { get; set; }
            public long? HeatCount { get; set; }
            /// <summary>
            /// Stored as comma-separated lane numbers, for example "4,5,3,6" gives the list 4, 5,
            /// 3, 6 in that order; null means no preference, and a blank item makes int.Parse
            /// throw.
            /// </summary>
            public string? LanePreference { get; set; }
            public string HeatAssignment { get; set; } = "";
            public string HeatOrder { get; set; } = "";
            public string LaneAssignment { get; set; } = "";
            public string LaneDraw { get; set; } = "";
            /// <summary>
            /// Counts for advancing by place and by mark are cast to int into
            /// AdvancementRule.ByPlace and ByMark.
            /// </summary>
            public long AdvanceByPlace { get; set; }
            public long AdvanceByMark { get; set; }
            public string NextRoundRanking { get; set; } = "";
            public string? CombinedDiscipline { get; set; }
            public long Attempts { get; set; }
            public long Finalists { get; set; }
            public long? QualifyingStandard { get; set; }
            public string Weather { get; set; } = "";

            /// <summary>
            /// The kind passed in is the event's kind; Load then replaces QualifyingStandard with
            /// one of the round's discipline kind.
            /// </summary>
            public Round ToModel(MarkKind kind) => new Round
            {
                Id = Id, EventId = EventId, Number = (int)Number, Name = Name,
                StartTime = ParseIso(StartTime),
                Seeding = new SeedingOptions
                {
                    Lanes = (int)Lanes,
                    HeatCount = HeatCount is { } hc ? (int)hc : null,
                    HeatAssignment = ParseEnum<HeatAssignment>(HeatAssignment),
                    HeatOrder = ParseEnum<HeatOrder>(HeatOrder),
                    LaneAssignment = ParseEnum<LaneAssignment>(LaneAssignment),
                    LaneDraw = ParseEnum<LaneDraw>(LaneDraw),
                    LanePreference = LanePreference is null
                        ? null
                        : LanePreference.Split(',').Select(int.Parse).ToList(),
                },
                Advancement = new AdvancementRule { ByPlace = (int)AdvanceByPlace, ByMark = (int)AdvanceByMark },
                NextRoundRanking = ParseEnum<NextRoundRanking>(NextRoundRanking),
                CombinedDiscipline = CombinedDiscipline,
                Attempts = (int)Attempts,
                Finalists = (int)Finalists,
                QualifyingStandard = ToMark(QualifyingStandard, kind),
                Weather = Weather,
            };
        }

        private sealed class EntryRow
        {
            public long Id { get; set; }
            public long EventId { get; set; }
            public long? AthleteId { get; set; }
            public long? RelayTeamId { get; set; }
            public long? SeedMark { get; set; }
            public long? SeasonBest { get; set; }
            public long? PersonalBest { get; set; }
            /// <summary>
            /// A nonzero value marks the entry as out of competition; seed, season best and
            /// personal best all use the event's kind.
            /// </summary>
            public long OutOfCompetition { get; set; }
            public string SportsRank { get; set; } = "";

            public Entry ToModel(MarkKind kind) => new Entry
            {
                Id = Id, EventId = EventId, AthleteId = AthleteId, RelayTeamId = RelayTeamId,
                SeedMark = ToMark(SeedMark, kind), SeasonBest = ToMark(SeasonBest, kind),
                PersonalBest = ToMark(PersonalBest, kind),
                OutOfCompetition = OutOfCompetition != 0, SportsRank = SportsRank,
            };
        }

        private sealed class HeatRow
        {
            public long Id { get; set; }
            public long RoundId { get; set; }
            public long Number { get; set; }
            /// <summary>
            /// Wind is stored in tenths of m/s: a stored 15 reads as 1.5 and -3 reads as -0.3; null
            /// stays null.
            /// </summary>
            public long? Wind { get; set; }

            public Heat ToModel() => new Heat
            {
                Id = Id, RoundId = RoundId, Number = (int)Number, Wind = WindFromTenths(Wind),
            };
        }

        private sealed class PerformanceRow
        {
            public long Id { get; set; }
            public long RoundId { get; set; }
            public long EntryId { get; set; }
            public long? HeatId { get; set; }
            public long? Lane { get; set; }
            public long? Mark { get; set; }
            public string Status { get; set; } = "OK";
            public string StatusRule { get; set; } = "";
            /// <summary>
            /// Wind in tenths as for heats; ReactionMs is passed through as milliseconds, and the
            /// place overrides are null unless set.
            /// </summary>
            public long? Wind { get; set; }
            public long? ReactionMs { get; set; }
            public long? HeatPlaceOverride { get; set; }
            public long? PlaceOverride { get; set; }

            public Performance ToModel(MarkKind kind) => new Performance
            {
                Id = Id, RoundId = RoundId, EntryId = EntryId, HeatId = HeatId,
                Lane = Lane is { } l ? (int)l : null,
                Mark = ToMark(Mark, kind),
                Status = ParseEnum<ResultStatus>(Status),
                StatusRule = StatusRule,
                Wind = WindFromTenths(Wind),
                ReactionTimeMs = ReactionMs,
                HeatPlaceOverride = HeatPlaceOverride is { } hp ? (int)hp : null,
                PlaceOverride = PlaceOverride is { } pp ? (int)pp : null,
            };
        }

        private sealed class AttemptRow
        {
            public long PerformanceId { get; set; }
            public long Seq { get; set; }
            public string Outcome { get; set; } = "";
            public long? Mark { get; set; }
            public long? Wind { get; set; }

            /// <summary>
            /// "V" is a valid attempt read as a Distance mark, with a null mark read as 0; "F" is a
            /// foul without a mark but with its wind; any other code, including "", is read as a
            /// pass with no wind.
            /// </summary>
            public HorizontalAttempt ToModel() => Outcome switch
            {
                "V" => HorizontalAttempt.Valid(new Mark(MarkKind.Distance, Mark.GetValueOrDefault()), WindFromTenths(Wind)),
                "F" => new HorizontalAttempt(AttemptOutcome.Foul, null, WindFromTenths(Wind)),
                _ => HorizontalAttempt.Pass,
            };
        }

        private sealed class HeightRow
        {
            public long PerformanceId { get; set; }
            public long Height { get; set; }
            /// <summary>
            /// The attempts at one height are kept as raw text; Load pairs them with the height as
            /// a Height mark.
            /// </summary>
            public string Attempts { get; set; } = "";
        }
    }
}
