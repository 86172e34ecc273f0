/*
 * Lists the reasons an operation can be refused; a RuleViolation carries one of these codes with
 * the values its text shows.
 */
namespace AthleticsManager.Core.Rules;

/// <summary>Why an operation is refused; each name has its text (Rule_*) in the App.</summary>
public enum RuleCode
{
    AlreadyEntered,
    AthleteNameRequired,
    CannotChangeDisciplineWithResults,
    CannotChangeSeededRound,
    CannotDeleteAthleteWithEntries,
    CannotDeleteEventWithEntries,
    CannotRemoveRoundWithResults,
    CannotSeedRoundWithResults,
    CannotUnenterSeeded,
    DuplicateBib,
    EventNameRequired,
    EventNumberNotUnique,
    GenderChangeConflictsWithEntries,
    GenderMismatch,
    InvalidHeightAttempts,
    InvalidPlace,
    /// <summary>
    /// Raised with the requested lane and the round's lane count as its arguments.
    /// </summary>
    LaneOutOfRange,
    NoParticipants,
    PreviousRoundNotFinished,
    RelayTeamRequired,
    RoundNameRequired,
    RoundTimesOutOfOrder,
    /// <summary>
    /// Carries the seeder's message as its only argument.
    /// </summary>
    SeedingFailed,
    TieAtCutoff,
}
