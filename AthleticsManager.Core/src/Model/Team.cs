/*
 * Holds a team's id, full and short names and region.
 */
namespace AthleticsManager.Core.Model;

public class Team
{
    public long Id { get; set; }
    public string Name { get; set; } = "";
    public string ShortName { get; set; } = "";
    public string Region { get; set; } = "";
}
