namespace AthleticsManager.Core.Model;

/// <summary>Classification of disciplines.</summary>
public static class Disciplines
{
    /// <summary>
    /// Discipline of a combined-event code: runs start with their distance ("100", "110H", "1500"),
    /// field events use the usual letters (LJ, HJ, PV, SP, DT, JT…).
    /// </summary>
    public static Discipline FromCombinedCode(string code)
    {
        var c = code.Trim().ToUpperInvariant();
        if (c.Length > 0 && char.IsDigit(c[0])) return Discipline.Track;
        return c switch
        {
            "LJ" => Discipline.LongJump,
            "TJ" => Discipline.TripleJump,
            "HJ" => Discipline.HighJump,
            "PV" => Discipline.PoleVault,
            "SP" => Discipline.ShotPut,
            "DT" => Discipline.DiscusThrow,
            "HT" => Discipline.HammerThrow,
            "JT" => Discipline.JavelinThrow,
            _ => Enum.TryParse<Discipline>(code.Trim(), true, out var d) ? d : Discipline.Other,
        };
    }

    /// <summary>Jumps and throws.</summary>
    public static bool IsField(Discipline discipline) => IsVertical(discipline) || IsHorizontal(discipline);

    /// <summary>High jump and pole vault.</summary>
    public static bool IsVertical(Discipline discipline) => discipline is Discipline.HighJump or Discipline.PoleVault;

    /// <summary>Long and triple jump and the throws.</summary>
    public static bool IsHorizontal(Discipline discipline) => discipline is Discipline.LongJump or Discipline.TripleJump
        or Discipline.ShotPut or Discipline.DiscusThrow or Discipline.HammerThrow or Discipline.JavelinThrow;
}
