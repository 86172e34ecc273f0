using System;
using System.Collections.Generic;
using System.Linq;
using AthleticsManager.Core.Field;
using AthleticsManager.Core.Marks;
using AthleticsManager.Core.Model;
using AthleticsManager.Core.Rounds;
using AthleticsManager.Core.Rules;
using AthleticsManager.Core.Seeding;

namespace AthleticsManager.Data.Operations;

/// <summary>
/// Queries over a competition's recorded rounds: their order, state, standings and
/// participants -- pure calculations over the loaded data.
/// </summary>
public static partial class RoundQueries
{
    /// <summary>
    /// The round before <paramref name="round"/> within the same event, or <c>null</c>
    /// for a first round.
    /// </summary>
    public static Round? PreviousRound(CompetitionData d, Round round) => d.Rounds
        .Where(r => r.EventId == round.EventId && r.Number < round.Number)
        .OrderByDescending(r => r.Number).FirstOrDefault();

    /// <summary>
    /// The round that follows <paramref name="round"/> within the same event, or
    /// <c>null</c> for the final.
    /// </summary>
    public static Round? NextRound(this CompetitionData d, Round round) => d.Rounds
        .Where(r => r.EventId == round.EventId && r.Number > round.Number)
        .OrderBy(r => r.Number).FirstOrDefault();

    /// <summary>A combined event (decathlon, heptathlon…) whose rounds are its disciplines.</summary>
    public static bool IsCombined(this Event ev) => ev.Discipline == Discipline.Combined && ev.CombinedType is not null;

    /// <summary>
    /// True when a <paramref name="p"/> records any outcome: a mark, attempts,
    /// or a non-valid status.
    /// </summary>
    public static bool HasResult(Performance p) =>
        p.Mark is not null || p.HorizontalAttempts.Count > 0 || p.VerticalAttempts.Count > 0
            || p.Status != ResultStatus.OK;

    /// <summary>The lifecycle state of a round, from its seeding and recorded results.</summary>
    public static RoundState State(CompetitionData d, Round round)
    {
        // Entries flagged NoJump are left out entirely: they neither make a round seeded nor hold
        // it back from finishing.
        var all = d.PerformancesOf(round).Where(p => !p.NoJump).ToList();
        if (all.Count == 0) return RoundState.NotSeeded;

        // A non-valid status counts as a result, so an entry marked with such a status counts as
        // finished without any mark.
        int withResult = all.Count(HasResult);
        if (withResult == 0) return RoundState.Seeded;
        // Finished only when every counted entry has some outcome; one missing result keeps the
        // round in progress.
        return withResult == all.Count ? RoundState.Finished : RoundState.InProgress;
    }

    /// <summary>
    /// Standings of a round. Entries flagged out of competition are ineligible for
    /// advancement: they keep a rank but take no qualification spot.
    /// <para>
    /// In a combined event, or when no round follows, nobody advances, though the
    /// results still rank the athletes.
    /// </para>
    /// </summary>
    public static RoundStandings Standings(this CompetitionData d, Round round)
    {
        // Re-read the round from the loaded data so the calculation uses its current fields, not
        // those of the instance passed in.
        round = d.Rounds.First(r => r.Id == round.Id);
        var evt = d.EventOf(round);
        // Out-of-competition entries are passed as a predicate, so they keep a rank but are
        // skipped when spots are handed out.
        var ineligible = new HashSet<long>(d.EntriesOf(evt).Where(e => e.OutOfCompetition).Select(e => e.Id));
        // Without advancement the calculator still ranks everyone but assigns no qualification
        // spots.
        bool advancing = !IsCombined(evt) && NextRound(d, round) is not null;
        try
        {
            return RoundCalculator.Calculate(evt, round,
                d.HeatsOf(round).ToList(), d.PerformancesOf(round).ToList(),
                ineligible.Contains, advancing);
        }
        catch (FormatException e)
        {
            // A height series that cannot be read is reported as invalid height attempts.
            throw new RuleException(RuleCode.InvalidHeightAttempts, e.Message);
        }
    }

    /// <summary>
    /// The entries that compete in <paramref name="round"/>, best among them first.
    /// <para>
    /// The first round is seeded from entry data; every later round takes the
    /// qualifiers of the round before it.
    /// </para>
    /// <para>
    /// Every phase of a combined event is seeded from entry data, leaving out the
    /// athletes who abandoned an earlier phase.
    /// </para>
    /// </summary>
    /// <exception cref="RuleException">
    /// The preceding round has not finished, or it ended with a tie at the cut-off.
    /// </exception>
    public static IReadOnlyList<long> RankedParticipants(CompetitionData d, Round round,
        Random random)
    {
        var ev = d.EventOf(round);
        var previous = PreviousRound(d, round);
        if (IsCombined(ev))
        {
            // All earlier phases are searched, not just the previous one, so an abandonment in any
            // earlier phase excludes the athlete.
            var earlier = d.Rounds.Where(r => r.EventId == ev.Id && r.Number < round.Number)
                .Select(r => r.Id).ToList();

            // An athlete who did not start or did not finish drops out of every later phase.
            var abandoned = new HashSet<long>(d.Performances.Where(p => earlier.Contains(p.RoundId)
                && p.Status is ResultStatus.DNS or ResultStatus.DNF).Select(p => p.EntryId));

            // Combined phases ignore the previous phase's standings; each is reseeded from seed
            // marks.
            return Seeder.RankBySeedMark(
                d.EntriesOf(ev).Where(e => !abandoned.Contains(e.Id))
                    .Select(e => (e.Id, e.SeedMark)),
                random);
        }

        if (previous is null)
            return Seeder.RankBySeedMark(d.EntriesOf(ev).Select(e => (e.Id, e.SeedMark)),
                random);

        // Qualifiers are only taken from a round where every counted entry has a result.
        if (State(d, previous) != RoundState.Finished)
            throw new RuleException(RuleCode.PreviousRoundNotFinished, previous.Name);

        var standings = Standings(d, previous);
        // A tie at the cut-off has to be settled before the next round can be filled, so no
        // partial qualifier list is returned.
        if (standings.TiedAtCutoffEntryIds.Count > 0)
            throw new RuleException(RuleCode.TieAtCutoff, standings.TiedAtCutoffEntryIds.Count);

        return standings.QualifiedEntryIds;
    }

    /// <summary>
    /// The participants known from a round alone: <see cref="RankedParticipants"/>,
    /// plus anyone already recorded there.
    /// </summary>
    public static IReadOnlyList<long> Participants(CompetitionData d, Round round)
    {
        IReadOnlyList<long> ranked;
        // A fixed seed keeps the seeded order the same on every call, so the listed participants
        // do not shift between calls.
        try { ranked = RankedParticipants(d, round, new Random(0)); }
        // Unfinished predecessor or an unbroken cut-off tie: only the recorded
        // participants can be named.
        catch (RuleException) { ranked = []; }
        // Recorded entrants outside the ranked list are appended after it, and Distinct keeps each
        // entry once, at its first position.
        return ranked.Concat(d.PerformancesOf(round).Select(p => p.EntryId)).Distinct().ToList();
    }

    /// <summary>
    /// The team of this entry: the athlete's team for an individual entry, the relay
    /// team's team otherwise.
    /// </summary>
    public static long? TeamOf(this CompetitionData d, Entry entry)
    {
        // An athlete id takes precedence over a relay team id; an unknown athlete gives null
        // rather than falling through to the relay team.
        if (entry.AthleteId is { } athleteId)
            return d.Athletes.FirstOrDefault(x => x.Id == athleteId)?.TeamId;
        if (entry.RelayTeamId is { } relayTeamId)
            return d.RelayTeams.FirstOrDefault(x => x.Id == relayTeamId) is { } r ? r.TeamId : null;
        return null;
    }

    /// <summary>
    /// The heights recorded in <paramref name="round"/>, ascending, for a scoreboard to
    /// build its columns.
    /// </summary>
    public static IReadOnlyList<long> Heights(CompetitionData d, Round round) => d
        .PerformancesOf(round).SelectMany(p => p.VerticalAttempts)
        .Select(h => h.Mark.Value).Distinct().OrderBy(h => h).ToList();

    /// <summary>
    /// The notation for one height, normalized: at most three characters, each
    /// <c>O</c>, <c>X</c> or <c>-</c>; anything else is rejected.
    /// </summary>
    public static string NormalizeHeightAttempts(string text)
    {
        var normalized = VerticalSeries.Normalize(text);
        // The length and character check runs on the normalized text, but the exception reports
        // the text as given.
        if (normalized.Length > 3 || normalized.Any(c => c is not ('O' or 'X' or '-')))
            throw new RuleException(RuleCode.InvalidHeightAttempts, text);
        return normalized;
    }
}
