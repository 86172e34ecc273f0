namespace AthleticsManager.Core.Seeding;

/// <summary>Lane preference tables: lanes from the most to the least preferred.</summary>
public static class LanePreferences
{
    /// <summary>
    /// The middle lanes from the centre out, then the outer two lanes, then lanes 2 and 1
    /// (8 lanes: 4,5,3,6,7,8,2,1). Up to four lanes: from the centre out.
    /// </summary>
    public static IReadOnlyList<int> Default(int lanes)
    {
        if (lanes <= 4) return FromCentre(1, lanes);
        return [.. FromCentre(3, lanes - 2), lanes - 1, lanes, 2, 1];
    }

    private static List<int> FromCentre(int first, int last) =>
        Enumerable.Range(first, Math.Max(0, last - first + 1))
                  .OrderBy(l => Math.Abs(2 * l - first - last)).ThenBy(l => l).ToList();

    /// <summary>At least one lane, each within 1..<paramref name="lanes"/> and none twice (−1 marks an unreadable one).</summary>
    public static bool IsValid(IReadOnlyList<int> order, int lanes) =>
        order.Count > 0 && order.All(l => l >= 1 && l <= lanes) && order.Distinct().Count() == order.Count;
}
