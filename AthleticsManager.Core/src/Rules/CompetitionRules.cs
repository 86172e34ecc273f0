using AthleticsManager.Core.Model;

namespace AthleticsManager.Core.Rules;

/// <summary>What the competition allows; null or an empty list means allowed.</summary>
public static class CompetitionRules
{
    /// <summary>A round may be seeded (or its seeding cleared) until one of its performances has a result.</summary>
    public static RuleViolation? CanSeed(IEnumerable<Performance> roundPerformances) =>
        roundPerformances.Any(HasResult) ? new RuleViolation(RuleCode.CannotSeedRoundWithResults) : null;

    public static IEnumerable<RuleViolation> ValidateEvent(Event ev, IEnumerable<Event> all)
    {
        if (string.IsNullOrWhiteSpace(ev.Name))
            yield return new RuleViolation(RuleCode.EventNameRequired);
        // Number 0 is assigned later.
        if (ev.Number != 0 && all.Any(e => e.Id != ev.Id && e.Number == ev.Number))
            yield return new RuleViolation(RuleCode.EventNumberNotUnique);
    }

    public static IEnumerable<RuleViolation> ValidateAthlete(Athlete athlete)
    {
        if (string.IsNullOrWhiteSpace(athlete.LastName))
            yield return new RuleViolation(RuleCode.AthleteNameRequired);
    }

    /// <summary>An athlete enters an individual event of his gender (or a mixed one) once.</summary>
    public static RuleViolation? CanEnter(Athlete athlete, Event ev, IEnumerable<Entry> entries) =>
        ev.IsRelay ? new RuleViolation(RuleCode.RelayTeamRequired)
        : !GenderFits(athlete.Gender, ev) ? new RuleViolation(RuleCode.GenderMismatch)
        : entries.Any(e => e.EventId == ev.Id && e.AthleteId == athlete.Id) ? new RuleViolation(RuleCode.AlreadyEntered)
        : null;

    /// <summary>A relay team enters a relay of its gender (or a mixed one) once.</summary>
    public static RuleViolation? CanEnter(RelayTeam team, Event ev, IEnumerable<Entry> entries) =>
        !GenderFits(team.Gender, ev) ? new RuleViolation(RuleCode.GenderMismatch)
        : entries.Any(e => e.EventId == ev.Id && e.RelayTeamId == team.Id) ? new RuleViolation(RuleCode.AlreadyEntered)
        : null;

    /// <summary>An entry already placed on a start list cannot be withdrawn.</summary>
    public static RuleViolation? CanUnenter(Entry entry, IEnumerable<Performance> performances) =>
        performances.Any(p => p.EntryId == entry.Id) ? new RuleViolation(RuleCode.CannotUnenterSeeded) : null;

    private static bool GenderFits(Gender gender, Event ev) => ev.Gender == Gender.Mixed || ev.Gender == gender;

    private static bool HasResult(Performance p) =>
        p.Mark is not null || p.Status != ResultStatus.OK || p.HorizontalAttempts.Count > 0 || p.VerticalAttempts.Count > 0;
}
