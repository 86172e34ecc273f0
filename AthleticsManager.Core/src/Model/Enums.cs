namespace AthleticsManager.Core.Model;

// The names are file format: they are stored by ToString() and read back by Enum.Parse.

/// <summary>Codes M/F/X; Mixed is an open event, never an athlete's gender.</summary>
public enum Gender { Male, Female, Mixed }

public enum Discipline
{
    Track, CrossCountry, LongJump, TripleJump, HighJump, PoleVault,
    ShotPut, DiscusThrow, HammerThrow, JavelinThrow, Combined, Other,
}

public enum Timing { Auto, Hand }

/// <summary>OK first: every performance starts OK.</summary>
public enum ResultStatus { OK, DNS, DNF, DQ, NM, SCR }

public enum LaneAssignment { BestFirst, Random, Standard, Waterfall, WorstFirst }

public enum Participation { Individual, Relay }

public enum BibOrder { ByName, ByTeam }
