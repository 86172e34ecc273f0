/*
 * Holds one judge's role, name, category and region as plain text.
 */
namespace AthleticsManager.Core.Model;

public class Judge
{
    public string Role { get; set; } = "";
    public string Name { get; set; } = "";
    public string Category { get; set; } = "";
    public string Region { get; set; } = "";
}
