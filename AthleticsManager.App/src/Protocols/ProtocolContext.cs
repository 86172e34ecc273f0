/*
 * Option enumerations for protocols: the protocol kind plus orientation, name, birth-date and
 * rounds layout choices, each defaulting to its first member.
 */
namespace AthleticsManager.App.Protocols;

public enum ProtocolKind
{
    Results,
    StartList,
    RoundResults,
    Participants,
    Judges,
    Regions,
    TeamScores,
    Schedule,
}

public enum OrientationChoice { Auto, Portrait, Landscape }

public enum NameStyle { LastFirst, Full, Initials }

public enum BirthStyle { Date, Year }

public enum RoundsLayout { AllRounds, FinalOnly }
