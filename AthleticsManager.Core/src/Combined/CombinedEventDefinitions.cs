/*
 * Scoring tables for five combined-event programmes. Each discipline carries its coefficients A,
 * B, C and a mark kind, and Points converts the stored mark into the formula's unit before scoring
 * it. Disciplines returns each programme in order, reusing the same definition object wherever
 * programmes share a discipline. Gender maps the two men's programmes to Male and the rest to
 * Female.
 */
using AthleticsManager.Core.Marks;
using AthleticsManager.Core.Model;

namespace AthleticsManager.Core.Combined;

public enum CombinedEventType { DecathlonMen, DecathlonWomen, HeptathlonMenIndoor, HeptathlonWomen, PentathlonWomenIndoor }

/// <summary>
/// One discipline of a combined event: its code (runs start with the distance), round name and
/// mark kind, scored by the World Athletics formulas: runs A·(B−T)^C with T in seconds, jumps
/// A·(M−B)^C with M in centimetres, throws with M in metres; points are truncated.
/// </summary>
public sealed record CombinedDisciplineDefinition(string Code, string Name, MarkKind Kind)
{
    /// <summary>
    /// Set by the factory helpers below. B is the point where the score reaches zero, in the
    /// formula's unit.
    /// </summary>
    internal double A { get; init; }
    internal double B { get; init; }
    internal double C { get; init; }

    /// <summary>Points for <paramref name="mark"/>; 0 when the mark scores nothing.</summary>
    public int Points(Mark mark)
    {
        // Times are divided down to seconds. Heights and the long jump become centimetres, and
        // other distances become metres. For example, a 100 m run stored as 10500 becomes 10.5.
        double m = Kind switch
        {
            MarkKind.Time => mark.Value / 1000.0,
            MarkKind.Height => mark.Value / 10.0,
            _ => Code is "LJ" ? mark.Value / 10.0 : mark.Value / 1000.0,
        };
        // Lower times score more, so runs count down from B while field marks count up from it. A
        // d ≤ 0 returns 0 before Pow, which gives NaN for a negative base with a fractional
        // exponent. The 1e-9 stops a whole-number result from flooring a point low through
        // rounding error. For 10.5 s: d = 7.5, and 25.4347·7.5^1.81 ≈ 975.7, giving 975.
        double d = Kind == MarkKind.Time ? B - m : m - B;
        return d <= 0 ? 0 : (int)Math.Floor(A * Math.Pow(d, C) + 1e-9);
    }
}

/// <summary>The five programmes, in competition order.</summary>
public static class CombinedEventDefinitions
{
    /// <summary>
    /// The kind chosen here drives the conversion in Points. Jump takes the kind explicitly because
    /// high jump and pole vault are Height, while the long jump is Distance but is still scored in
    /// centimetres through its code.
    /// </summary>
    private static CombinedDisciplineDefinition Run(string code, string name, double a, double b, double c) =>
        new(code, name, MarkKind.Time) { A = a, B = b, C = c };
    private static CombinedDisciplineDefinition Jump(string code, string name, MarkKind kind, double a, double b, double c) =>
        new(code, name, kind) { A = a, B = b, C = c };
    private static CombinedDisciplineDefinition Throw(string code, string name, double a, double b, double c) =>
        new(code, name, MarkKind.Distance) { A = a, B = b, C = c };

    // Men
    private static readonly CombinedDisciplineDefinition M100 = Run("100", "100 м", 25.4347, 18, 1.81),
        M400 = Run("400", "400 м", 1.53775, 82, 1.81), M110H = Run("110H", "110 м с/б", 5.74352, 28.5, 1.92),
        M1500 = Run("1500", "1500 м", 0.03768, 480, 1.85), M60 = Run("60", "60 м", 58.015, 11.5, 1.81),
        M60H = Run("60H", "60 м с/б", 20.5173, 15.5, 1.92), M1000 = Run("1000", "1000 м", 0.08713, 305.5, 1.85),
        MLJ = Jump("LJ", "Прыжок в длину", MarkKind.Distance, 0.14354, 220, 1.4),
        MHJ = Jump("HJ", "Прыжок в высоту", MarkKind.Height, 0.8465, 75, 1.42),
        MPV = Jump("PV", "Прыжок с шестом", MarkKind.Height, 0.2797, 100, 1.35),
        MSP = Throw("SP", "Толкание ядра", 51.39, 1.5, 1.05), MDT = Throw("DT", "Метание диска", 12.91, 4, 1.1),
        MJT = Throw("JT", "Метание копья", 10.14, 7, 1.08);

    // Women
    private static readonly CombinedDisciplineDefinition W100 = Run("100", "100 м", 17.857, 21, 1.81),
        W200 = Run("200", "200 м", 4.99087, 42.5, 1.81), W400 = Run("400", "400 м", 1.34285, 91.7, 1.81),
        W800 = Run("800", "800 м", 0.11193, 254, 1.88), W1500 = Run("1500", "1500 м", 0.02883, 535, 1.88),
        W100H = Run("100H", "100 м с/б", 9.23076, 26.7, 1.835), W60H = Run("60H", "60 м с/б", 20.0479, 17, 1.835),
        WLJ = Jump("LJ", "Прыжок в длину", MarkKind.Distance, 0.188807, 210, 1.41),
        WHJ = Jump("HJ", "Прыжок в высоту", MarkKind.Height, 1.84523, 75, 1.348),
        WPV = Jump("PV", "Прыжок с шестом", MarkKind.Height, 0.44125, 100, 1.35),
        WSP = Throw("SP", "Толкание ядра", 56.0211, 1.5, 1.05), WDT = Throw("DT", "Метание диска", 12.3311, 3, 1.1),
        WJT = Throw("JT", "Метание копья", 15.9803, 3.8, 1.04);

    /// <summary>
    /// Lists are in competition order. An undefined enum value throws ArgumentOutOfRangeException.
    /// </summary>
    public static IReadOnlyList<CombinedDisciplineDefinition> Disciplines(CombinedEventType type) => type switch
    {
        CombinedEventType.DecathlonMen => [M100, MLJ, MSP, MHJ, M400, M110H, MDT, MPV, MJT, M1500],
        CombinedEventType.DecathlonWomen => [W100, WDT, WPV, WJT, W400, W100H, WLJ, WSP, WHJ, W1500],
        CombinedEventType.HeptathlonMenIndoor => [M60, MLJ, MSP, MHJ, M60H, MPV, M1000],
        CombinedEventType.HeptathlonWomen => [W100H, WHJ, WSP, W200, WLJ, WJT, W800],
        CombinedEventType.PentathlonWomenIndoor => [W60H, WHJ, WSP, WLJ, W800],
        _ => throw new ArgumentOutOfRangeException(nameof(type)),
    };

    /// <summary>Men's programmes are Male, women's Female.</summary>
    public static Gender Gender(CombinedEventType type) =>
        type is CombinedEventType.DecathlonMen or CombinedEventType.HeptathlonMenIndoor ? Model.Gender.Male : Model.Gender.Female;
}
