/*
 * Enumerations shared by the entry import: the input format, the role a table column can play, the
 * severity and code of an import issue, and how an event text was tied to an event of the meet.
 */
namespace AthleticsManager.Exchange.Entries
{
    public enum EntryFormat
    {
        Table,
        LynxPad,
    }

    public enum EntryColumn
    {
        Skip,
        Bib,
        LastName,
        FirstName,
        MiddleName,
        FullName,
        Gender,
        Birth,
        Team,
        Region,
        City,
        SportsRank,
        Coach,
        License,
        Note,
        EventNumber,
        EventName,
        SeedMark,
        SeasonBest,
        PersonalBest,
        OutOfCompetition,
        RelayDesignation,
        RelayLeg,
    }

    /// <summary>
    /// EntryFile.Skip files its issues as Error and EntryFile.Warn files them as Warning.
    /// </summary>
    public enum ImportSeverity { Error, Warning, Info }

    public enum ImportIssueCode
    {
        UnknownRecord,
        NameMissing,
        BadGender,
        EventNotFound,
        EventAmbiguous,
        EventNotRelay,
        RelayTeamMissing,
        BadLeg,
        RelayFull,
        BadMark,
        BadBirth,
        BibTaken,
        AthleteAmbiguous,
        AlreadyEntered,
        Rule,
        MarkListMismatch,
        RankListMismatch,
        EventSkipped,
        AthleteConflict,
    }

    public enum MappingState
    {
        /// <summary>Matched exactly.</summary>
        Auto,
        /// <summary>
        /// EventMapping sets this when the matcher's confidence is Number rather than Exact.
        /// </summary>
        Probable,
        /// <summary>Taken from a saved alias.</summary>
        Remembered,
        /// <summary>
        /// Also set when a text of digits names an event number that the name match did not already
        /// list.
        /// </summary>
        Ambiguous,
        Unknown,
        /// <summary>Chosen by the operator.</summary>
        Manual,
        /// <summary>
        /// Set by EventMapping.Choose when the operator picks no event; IsResolved counts it as
        /// settled without an EventId.
        /// </summary>
        Skip,
    }
}
