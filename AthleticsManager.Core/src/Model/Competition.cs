/*
 * Holds a competition's header data: name, place, organisers, chief officials with category and
 * region, dates, logos, judges, the team-scoring switch and settings.
 */
namespace AthleticsManager.Core.Model;

public class Competition
{
    public string Name { get; set; } = "";
    public string Location { get; set; } = "";
    public string Organizer { get; set; } = "";
    public string Organizers { get; set; } = "";
    public string ChiefJudge { get; set; } = "";
    public string ChiefSecretary { get; set; } = "";
    public string ChiefJudgeCategory { get; set; } = "";
    public string ChiefJudgeRegion { get; set; } = "";
    public string ChiefSecretaryCategory { get; set; } = "";
    public string ChiefSecretaryRegion { get; set; } = "";
    public string EkpNumber { get; set; } = "";
    public string Venue { get; set; } = "";
    public string Participants { get; set; } = "";
    public string ProtocolTemplates { get; set; } = "";
    public DateTime? StartDate { get; set; }
    public DateTime? EndDate { get; set; }
    public bool TeamScoring { get; set; }
    /// <summary>
    /// Starts as a new instance, so its Scoring, Format and lane preferences exist by default.
    /// </summary>
    public CompetitionSettings Settings { get; set; } = new();
    public List<Judge> Judges { get; set; } = new();
    /// <summary>
    /// Raw image bytes for the left logo; null when none is set.
    /// </summary>
    public byte[]? LogoLeft { get; set; }
    public byte[]? LogoRight { get; set; }
}
