/*
 * Writes single-entity changes for a competition through Dapper on one SQLite connection, passing
 * the transaction given at construction to every statement. Insert methods append SELECT
 * last_insert_rowid() and store the returned rowid in the object's Id. Shared parameter builders
 * map domain values to columns: gender codes, enum names as text, marks and wind through
 * CompetitionStore helpers, and booleans as 0 or 1. Meta rows, event order and attempt series are
 * compared with the stored values and left alone when equal. Record lists and relay member lists
 * are always deleted and reinserted. Load reads through the same connection and transaction, so it
 * sees this writer's changes before commit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AthleticsManager.Core;
using AthleticsManager.Core.Field;
using AthleticsManager.Core.Marks;
using AthleticsManager.Core.Model;
using Dapper;
using Microsoft.Data.Sqlite;

namespace AthleticsManager.Data;

/// <summary>
/// Writes changes on an open <see cref="SqliteConnection"/>, optionally inside a
/// <see cref="SqliteTransaction"/>. Inserts set the newly assigned id on the object; meta values, the
/// order of the events and the attempt series are written only where values have changed.
/// </summary>
public sealed class StoreWriter
{
    private readonly SqliteConnection _c;
    /// <summary>
    /// Passed to every command, because Microsoft.Data.Sqlite rejects commands on a connection with
    /// an active transaction unless they carry that transaction.
    /// </summary>
    private readonly SqliteTransaction? _tx;

    /// <summary>
    /// Commit and rollback are not done here. The caller that created the connection and
    /// transaction ends them.
    /// </summary>
    internal StoreWriter(SqliteConnection connection, SqliteTransaction transaction)
    {
        _c = connection;
        _tx = transaction;
    }

    /// <summary>The current content.</summary>
    public CompetitionData Load() => CompetitionStore.Load(_c, _tx);

    /// <summary>
    /// The INSERT and the appended SELECT run as one command, and ExecuteScalar returns the rowid
    /// SQLite just assigned. Every caller's SQL ends in a semicolon so the two statements stay
    /// separate.
    /// </summary>
    private long Insert(string sql, object param) =>
        _c.ExecuteScalar<long>(sql + " SELECT last_insert_rowid();", param, transaction: _tx);

    /// <summary>
    /// The affected row count is discarded, so an UPDATE or DELETE whose id matches no row does
    /// nothing and raises no error.
    /// </summary>
    private void Run(string sql, object? param = null) => _c.Execute(sql, param, transaction: _tx);

    // --- Competition meta ---
    // Writes all meta values as key-value pairs; an existing row is updated only
    // when its value has really changed.
    public void SetCompetition(Competition competition)
    {
        // The WHERE on the upsert skips the update when the stored value already equals the new
        // one, so saving an unchanged competition modifies no meta rows.
        foreach (var (key, value) in Meta.FromCompetition(competition))
        {
            Run(
                "INSERT INTO meta (key, value) VALUES (@key, @value) ON CONFLICT (key) DO UPDATE SET value = excluded.value WHERE value <> excluded.value;",
                new { key, value });
        }
    }

    // --- Teams ---
    public long InsertTeam(Team t) =>
        t.Id = Insert("INSERT INTO team (name, short_name, region) VALUES (@Name, @ShortName, @Region);", t);

    /// <summary>
    /// The Team object itself is the parameter, and Dapper binds its Name, ShortName, Region and Id
    /// properties by name.
    /// </summary>
    public void UpdateTeam(Team t) => Run("UPDATE team SET name = @Name, short_name = @ShortName, region = @Region WHERE id = @Id;", t);

    public void DeleteTeam(long id) => Run("DELETE FROM team WHERE id = @id;", new { id });

    // --- Athletes ---
    private static object AthleteParams(Athlete a) => new
    {
        a.Id, a.Bib, a.LastName, a.FirstName, a.MiddleName, Gender = CompetitionStore.GenderCode(a.Gender),
        BirthDate = CompetitionStore.Iso(a.BirthDate, true), a.BirthYear, a.TeamId, a.License, a.Coach,
        a.City, a.Region, a.Note,
    };

    /// <summary>
    /// AthleteParams also carries Id, which the INSERT ignores. The new rowid is assigned to a.Id
    /// and returned.
    /// </summary>
    public long InsertAthlete(Athlete a) =>
        a.Id = Insert(
            """
            INSERT INTO athlete (bib, last_name, first_name, middle_name, gender, birth_date, birth_year, team_id, license, coach, city, region, note)
            VALUES (@Bib, @LastName, @FirstName, @MiddleName, @Gender, @BirthDate, @BirthYear, @TeamId, @License, @Coach, @City, @Region, @Note);
            """,
            AthleteParams(a));

    /// <summary>
    /// All columns are rewritten, team_id included, so moving an athlete to another team happens
    /// here.
    /// </summary>
    public void UpdateAthlete(Athlete a) =>
        Run(
            """
            UPDATE athlete SET bib = @Bib, last_name = @LastName, first_name = @FirstName, middle_name = @MiddleName, gender = @Gender,
                birth_date = @BirthDate, birth_year = @BirthYear, team_id = @TeamId, license = @License,
                coach = @Coach, city = @City, region = @Region, note = @Note
            WHERE id = @Id;
            """,
            AthleteParams(a));

    public void DeleteAthlete(long id) => Run("DELETE FROM athlete WHERE id = @id;", new { id });

    // --- Relay teams ---
    public long InsertRelayTeam(RelayTeam r) =>
        r.Id = Insert(
            "INSERT INTO relay_team (team_id, designation, gender, bib) VALUES (@TeamId, @Designation, @Gender, @Bib);",
            new { r.TeamId, r.Designation, Gender = CompetitionStore.GenderCode(r.Gender), r.Bib });

    /// <summary>
    /// Gender goes through the same GenderCode mapping as on insert, so both paths store the same
    /// codes.
    /// </summary>
    public void UpdateRelayTeam(RelayTeam r) =>
        Run(
            "UPDATE relay_team SET team_id = @TeamId, designation = @Designation, gender = @Gender, bib = @Bib WHERE id = @Id;",
            new { r.Id, r.TeamId, r.Designation, Gender = CompetitionStore.GenderCode(r.Gender), r.Bib });

    public void DeleteRelayTeam(long id) => Run("DELETE FROM relay_team WHERE id = @id;", new { id });

    // --- Events ---
    private static object EventParams(Event e, int sortOrder) => new
    {
        e.Id, e.Number, e.Name, Gender = CompetitionStore.GenderCode(e.Gender), Discipline = e.Discipline.ToString(),
        e.Distance, IsRelay = e.IsRelay ? 1 : 0, e.RelayLegs, IsScored = e.IsScored ? 1 : 0,
        CombinedType = e.CombinedType?.ToString(), e.AgeGroup, SortOrder = sortOrder,
        e.Details,
        Timing = e.Timing.ToString(), RankNorms = CompetitionStore.WriteNorms(e.RankNorms),
    };

    /// <summary>
    /// Unless a position is passed, the new event gets sort_order 0. SetEventOrder can renumber it
    /// afterwards.
    /// </summary>
    public long InsertEvent(Event e, int sortOrder = 0) =>
        e.Id = Insert(
            """
            INSERT INTO event (number, name, gender, discipline, distance, is_relay, relay_legs, is_scored, combined_type, age_group, sort_order, details, timing, rank_norms)
            VALUES (@Number, @Name, @Gender, @Discipline, @Distance, @IsRelay, @RelayLegs, @IsScored, @CombinedType, @AgeGroup, @SortOrder, @Details, @Timing, @RankNorms);
            """,
            EventParams(e, sortOrder));

    /// <summary>
    /// Discipline and Timing are stored as enum names, CombinedType as its name or null, booleans
    /// as 0 or 1, and RankNorms through WriteNorms.
    /// </summary>
    public void UpdateEvent(Event e) =>
        Run(
            """
            UPDATE event SET number = @Number, name = @Name, gender = @Gender, discipline = @Discipline, distance = @Distance,
                is_relay = @IsRelay, relay_legs = @RelayLegs, is_scored = @IsScored, combined_type = @CombinedType, age_group = @AgeGroup,
                details = @Details, timing = @Timing, rank_norms = @RankNorms
            WHERE id = @Id;
            """,
            // The order is set separately through SetEventOrder – updates of an existing event do not overwrite it.
            EventParams(e, 0));

    /// <summary>
    /// Each event's sort_order becomes its index in the list. For example, ids [7, 3, 9] give 7 the
    /// value 0, 3 the value 1 and 9 the value 2. Rows already at their index are skipped, and
    /// events not in the list keep their old value.
    /// </summary>
    public void SetEventOrder(IReadOnlyList<long> eventIds)
    {
        for (var i = 0; i < eventIds.Count; i++)
            Run("UPDATE event SET sort_order = @i WHERE id = @id AND sort_order <> @i;", new { i, id = eventIds[i] });
    }

    public void DeleteEvent(long id) => Run("DELETE FROM event WHERE id = @id;", new { id });

    // --- Rounds ---
    private static object RoundParams(Round r) => new
    {
        r.Id, r.EventId, r.Number, r.Name, StartTime = CompetitionStore.Iso(r.StartTime, false), r.Seeding.Lanes,
        HeatAssignment = r.Seeding.HeatAssignment.ToString(), HeatOrder = r.Seeding.HeatOrder.ToString(),
        LaneAssignment = r.Seeding.LaneAssignment.ToString(), LaneDraw = r.Seeding.LaneDraw.ToString(),
        r.Seeding.HeatCount,
        LanePreference = r.Seeding.LanePreference is { } lp ? string.Join(",", lp) : null,
        AdvanceByPlace = r.Advancement.ByPlace, AdvanceByMark = r.Advancement.ByMark, NextRoundRanking = r.NextRoundRanking.ToString(),
        r.CombinedDiscipline, r.Attempts, r.Finalists, QualifyingStandard = CompetitionStore.FromMark(r.QualifyingStandard),
        r.Weather,
    };

    /// <summary>
    /// Seeding and Advancement are flattened into columns. LanePreference is joined with commas, so
    /// [4, 5, 3] becomes "4,5,3", and null stays null. StartTime is formatted by Iso with false,
    /// unlike dates, which pass true.
    /// </summary>
    public long InsertRound(Round r) =>
        r.Id = Insert(
            """
            INSERT INTO round (event_id, number, name, start_time, lanes, heat_assignment, heat_order, lane_assignment, lane_draw, heat_count,
                lane_preference, advance_by_place, advance_by_mark, next_round_ranking, combined_discipline, attempts, finalists, qualifying_standard, weather)
            VALUES (@EventId, @Number, @Name, @StartTime, @Lanes, @HeatAssignment, @HeatOrder, @LaneAssignment, @LaneDraw, @HeatCount,
                @LanePreference, @AdvanceByPlace, @AdvanceByMark, @NextRoundRanking, @CombinedDiscipline, @Attempts, @Finalists, @QualifyingStandard, @Weather);
            """,
            RoundParams(r));

    /// <summary>
    /// event_id is not in the SET list, so a round cannot be moved to another event through an
    /// update.
    /// </summary>
    public void UpdateRound(Round r) =>
        Run(
            """
            UPDATE round SET number = @Number, name = @Name, start_time = @StartTime, lanes = @Lanes, heat_assignment = @HeatAssignment,
                heat_order = @HeatOrder, lane_assignment = @LaneAssignment, lane_draw = @LaneDraw, heat_count = @HeatCount,
                lane_preference = @LanePreference, advance_by_place = @AdvanceByPlace, advance_by_mark = @AdvanceByMark,
                next_round_ranking = @NextRoundRanking, combined_discipline = @CombinedDiscipline, attempts = @Attempts,
                finalists = @Finalists, qualifying_standard = @QualifyingStandard, weather = @Weather
            WHERE id = @Id;
            """,
            RoundParams(r));

    // --- Record lists per event ---
    public void SetRecords(long eventId, IReadOnlyList<EventRecord> records)
    {
        // The whole list is replaced, and an empty list simply clears the event's records.
        Run("DELETE FROM record WHERE event_id = @eventId;", new { eventId });
        for (var i = 0; i < records.Count; i++)
        {
            var r = records[i];
            // Each record is inserted as a new row, so any id it held before this call is
            // replaced.
            r.Id = Insert(
                "INSERT INTO record (event_id, sort, code, mark, holder) VALUES (@eventId, @sort, @Code, @mark, @Holder);",
                new { eventId, sort = i, r.Code, mark = CompetitionStore.FromMark(r.Mark), r.Holder });
            // EventId and Sort are set on the object so the in-memory list matches the rows just
            // written, with Sort equal to the list index.
            r.EventId = eventId;
            r.Sort = i;
        }
    }

    /// <summary>
    /// Removes the round row by id. Like the other deletes, an unknown id changes nothing.
    /// </summary>
    public void DeleteRound(long id) => Run("DELETE FROM round WHERE id = @id;", new { id });

    // --- Entries ---
    private static object EntryParams(Entry e) => new
    {
        e.Id, e.EventId, e.AthleteId, e.RelayTeamId, SeedMark = CompetitionStore.FromMark(e.SeedMark),
        SeasonBest = CompetitionStore.FromMark(e.SeasonBest), PersonalBest = CompetitionStore.FromMark(e.PersonalBest),
        OutOfCompetition = e.OutOfCompetition ? 1 : 0, e.SportsRank,
    };

    /// <summary>
    /// The entry links to an athlete or a relay team through AthleteId or RelayTeamId, and both are
    /// written as given.
    /// </summary>
    public long InsertEntry(Entry e) =>
        e.Id = Insert(
            """
            INSERT INTO entry (event_id, athlete_id, relay_team_id, seed_mark, season_best, personal_best, out_of_competition, sports_rank)
            VALUES (@EventId, @AthleteId, @RelayTeamId, @SeedMark, @SeasonBest, @PersonalBest, @OutOfCompetition, @SportsRank);
            """,
            EntryParams(e));

    /// <summary>
    /// Only marks, the out-of-competition flag and sports rank change. The event, athlete and relay
    /// team links stay as inserted.
    /// </summary>
    public void UpdateEntry(Entry e) =>
        Run(
            """
            UPDATE entry SET seed_mark = @SeedMark, season_best = @SeasonBest, personal_best = @PersonalBest,
                out_of_competition = @OutOfCompetition, sports_rank = @SportsRank WHERE id = @Id;
            """,
            EntryParams(e));

    public void DeleteEntry(long id) => Run("DELETE FROM entry WHERE id = @id;", new { id });

    /// <summary>
    /// Legs are numbered from 1 in list order. For example, [12, 5, 8, 30] puts athlete 12 on leg 1
    /// and athlete 30 on leg 4. An empty list removes all members of the entry.
    /// </summary>
    public void SetRelayMembers(long entryId, IReadOnlyList<long> athleteIds)
    {
        Run("DELETE FROM relay_member WHERE entry_id = @entryId;", new { entryId });
        for (var i = 0; i < athleteIds.Count; i++)
            Run("INSERT INTO relay_member (entry_id, leg, athlete_id) VALUES (@entryId, @leg, @athleteId);", new { entryId, leg = i + 1, athleteId = athleteIds[i] });
    }

    /// <summary>Inserts a single relay member.</summary>
    public void InsertRelayMember(long entryId, int leg, long athleteId) =>
        Run("INSERT INTO relay_member (entry_id, leg, athlete_id) VALUES (@entryId, @leg, @athleteId);", new { entryId, leg, athleteId });

    // --- Heats ---
    public long InsertHeat(Heat h) =>
        h.Id = Insert("INSERT INTO heat (round_id, number, wind) VALUES (@RoundId, @Number, @Wind);", new { h.RoundId, h.Number, Wind = CompetitionStore.WindToTenths(h.Wind) });

    /// <summary>
    /// Wind is converted with WindToTenths as on insert. round_id is not changed.
    /// </summary>
    public void UpdateHeat(Heat h) => Run("UPDATE heat SET number = @Number, wind = @Wind WHERE id = @Id;", new { h.Id, h.Number, Wind = CompetitionStore.WindToTenths(h.Wind) });

    public void DeleteHeat(long id) => Run("DELETE FROM heat WHERE id = @id;", new { id });

    // --- Performances + attempt series ---
    private static object PerformanceParams(Performance p) => new
    {
        p.Id, p.RoundId, p.EntryId, p.HeatId, p.Lane, Mark = CompetitionStore.FromMark(p.Mark),
        Status = p.Status.ToString(), p.StatusRule, Wind = CompetitionStore.WindToTenths(p.Wind), ReactionMs = p.ReactionTimeMs,
        p.HeatPlaceOverride, p.PlaceOverride,
    };

    /// <summary>
    /// The row is inserted first so p.Id holds the new rowid before WriteSeries keys the attempt,
    /// height and split rows by it.
    /// </summary>
    public long InsertPerformance(Performance p)
    {
        p.Id = Insert(
            """
            INSERT INTO performance (round_id, entry_id, heat_id, lane, mark, status, status_rule, wind, reaction_ms, heat_place_override, place_override)
            VALUES (@RoundId, @EntryId, @HeatId, @Lane, @Mark, @Status, @StatusRule, @Wind, @ReactionMs, @HeatPlaceOverride, @PlaceOverride);
            """,
            PerformanceParams(p));
        WriteSeries(p);
        return p.Id;
    }

    /// <summary>
    /// round_id and entry_id are left unchanged. The attempt series are synchronized after the row
    /// update.
    /// </summary>
    public void UpdatePerformance(Performance p)
    {
        Run(
            """
            UPDATE performance SET heat_id = @HeatId, lane = @Lane, mark = @Mark, status = @Status, status_rule = @StatusRule, wind = @Wind,
                reaction_ms = @ReactionMs, heat_place_override = @HeatPlaceOverride, place_override = @PlaceOverride
            WHERE id = @Id;
            """,
            PerformanceParams(p));
        WriteSeries(p);
    }

    /// <summary>Moves a single performance to another heat or lane.</summary>
    public void MovePerformance(long performanceId, long? heatId, int? lane) =>
        Run("UPDATE performance SET heat_id = @heatId, lane = @lane WHERE id = @performanceId;", new { performanceId, heatId, lane });

    /// <summary>
    /// Removes only the performance row by id.
    /// </summary>
    public void DeletePerformance(long id) => Run("DELETE FROM performance WHERE id = @id;", new { id });

    // The attempt series (distance, height, splits) are rebuilt (delete + insert) only
    // when they differ from what is stored.
    private void WriteSeries(Performance p)
    {
        // Read ordered by seq, as tuples of the same shape as wantedAttempts, so tuple equality
        // compares every field in order.
        var storedAttempts = _c.Query<(long Seq, string Outcome, long? Mark, long? Wind)>(
            "SELECT seq, outcome, mark, wind FROM attempt WHERE performance_id = @Id ORDER BY seq;", new { p.Id }, transaction: _tx).ToList();
        // Seq counts from 1 in list order. Valid maps to "V", Foul to "F", and every other outcome
        // to "P". For example, a valid jump then a foul give (1, "V", …) and (2, "F", …).
        var wantedAttempts = p.HorizontalAttempts.Select((a, i) => ((long)(i + 1), a.Outcome switch
            {
                AttemptOutcome.Valid => "V",
                AttemptOutcome.Foul => "F",
                _ => "P",
            }, CompetitionStore.FromMark(a.Mark), (long?)CompetitionStore.WindToTenths(a.Wind))).ToList();
        // Any difference in count, order or a single field deletes the whole series and reinserts
        // it. An equal series causes no writes.
        if (!storedAttempts.SequenceEqual(wantedAttempts))
        {
            Run("DELETE FROM attempt WHERE performance_id = @Id;", new { p.Id });
            foreach (var (seq, outcome, mark, wind) in wantedAttempts)
                Run("INSERT INTO attempt (performance_id, seq, outcome, mark, wind) VALUES (@id, @seq, @outcome, @mark, @wind);", new { id = p.Id, seq, outcome, mark, wind });
        }

        // Read ordered by height to match the sorted wanted list.
        var storedHeights = _c.Query<(long, string)>("SELECT height, attempts FROM height_attempt WHERE performance_id = @Id ORDER BY height;", new { p.Id }, transaction: _tx).ToList();
        // Heights whose normalized attempt string is empty are dropped, and the rest are sorted
        // ascending. The comparison with the stored rows therefore does not depend on the order of
        // VerticalAttempts.
        var wantedHeights = p.VerticalAttempts.Select(h => (h.Item1.Value, VerticalSeries.Normalize(h.Item2))).Where(h => h.Item2.Length > 0).OrderBy(h => h.Value).ToList();
        if (!storedHeights.SequenceEqual(wantedHeights))
        {
            Run("DELETE FROM height_attempt WHERE performance_id = @Id;", new { p.Id });
            foreach (var (height, attempts) in wantedHeights)
                Run("INSERT INTO height_attempt (performance_id, height, attempts) VALUES (@id, @height, @attempts);", new { id = p.Id, height, attempts });
        }

        // Splits are compared directly with SplitsMs, element by element.
        var storedSplits = _c.Query<long>("SELECT ms FROM split WHERE performance_id = @Id ORDER BY seq;", new { p.Id }, transaction: _tx).ToList();
        // The stored rows are read ordered by seq so the order matches the list.
        if (!storedSplits.SequenceEqual(p.SplitsMs))
        {
            Run("DELETE FROM split WHERE performance_id = @Id;", new { p.Id });
            // Splits are reinserted with seq equal to the list index plus 1, keeping list order on
            // the next read.
            for (var i = 0; i < p.SplitsMs.Count; i++)
                Run("INSERT INTO split (performance_id, seq, ms) VALUES (@id, @seq, @ms);", new { id = p.Id, seq = i + 1, ms = p.SplitsMs[i] });
        }
    }
}
