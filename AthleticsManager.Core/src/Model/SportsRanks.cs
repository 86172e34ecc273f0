namespace AthleticsManager.Core.Model;

/// <summary>Sports ranks as written in entry lists.</summary>
public static class SportsRanks
{
    private static readonly string[] Roman = { "I", "II", "III" };

    /// <summary>
    /// Canonical text of a rank: "змс" → "ЗМС", "кмс" → "КМС", "1р" / "1 разр." → "I",
    /// "2 юн" → "2 юн."; anything not recognised is returned trimmed.
    /// </summary>
    public static string Normalize(string rank)
    {
        var text = rank?.Trim() ?? "";
        var t = new string(text.ToLowerInvariant().Where(c => !char.IsWhiteSpace(c) && c is not '.' and not '-').ToArray());
        switch (t)
        {
            case "змс": return "ЗМС";
            case "мсмк": return "МСМК";
            case "мс": return "МС";
            case "кмс": return "КМС";
        }
        var level = t.StartsWith("iii") || t.StartsWith('3') ? 3
            : t.StartsWith("ii") || t.StartsWith('2') ? 2
            : t.StartsWith('i') || t.StartsWith('1') ? 1
            : 0;
        if (level == 0) return text;
        var rest = t.TrimStart('1', '2', '3', 'i');
        if (rest.StartsWith("юн")) return level + " юн.";
        if (rest is "" or "р" or "й" or "разр" or "разряд" or "ср" or "йр" or "йразряд" or "взр") return Roman[level - 1];
        return text;
    }

    /// <summary>True when the rank cell holds the out-of-competition marker ("в/к").</summary>
    public static bool IsOutOfCompetition(string rank)
    {
        var t = new string((rank ?? "").ToLowerInvariant().Where(c => !char.IsWhiteSpace(c) && c is not '.' and not '/').ToArray());
        return t is "вк" or "внеконкурса";
    }
}
