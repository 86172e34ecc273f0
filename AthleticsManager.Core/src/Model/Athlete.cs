/*
 * Holds one athlete: names, bib, licence, coach, location, note, gender, birth data and an
 * optional team link, with every string starting empty.
 */
namespace AthleticsManager.Core.Model;

public class Athlete
{
    public long Id { get; set; }
    public string Bib { get; set; } = "";
    public string LastName { get; set; } = "";
    public string FirstName { get; set; } = "";
    public string MiddleName { get; set; } = "";
    public string License { get; set; } = "";
    public string Coach { get; set; } = "";
    public string City { get; set; } = "";
    public string Region { get; set; } = "";
    public string Note { get; set; } = "";
    public Gender Gender { get; set; }
    public DateTime? BirthDate { get; set; }
    /// <summary>
    /// EffectiveBirthYear uses this only when BirthDate is null.
    /// </summary>
    public int? BirthYear { get; set; }
    /// <summary>
    /// Null means no team; by-team bib numbering places such athletes after all teams.
    /// </summary>
    public long? TeamId { get; set; }

    /// <summary>Year of the full birth date, else the bare birth year.</summary>
    public int? EffectiveBirthYear => BirthDate?.Year ?? BirthYear;
}
