namespace AthleticsManager.Core.Model;

public class RelayTeam
{
    public long Id { get; set; }
    public long TeamId { get; set; }

    /// <summary>Letter of the squad within its team: А, Б, В…</summary>
    public string Designation { get; set; } = "";
    public Gender Gender { get; set; }
    public string Bib { get; set; } = "";
}

public class RelayMember
{
    public long EntryId { get; set; }

    /// <summary>Leg number, from 1.</summary>
    public int Leg { get; set; }
    public long AthleteId { get; set; }
}
