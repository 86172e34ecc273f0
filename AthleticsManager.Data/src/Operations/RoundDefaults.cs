using AthleticsManager.Core.Advancement;
using AthleticsManager.Core.Model;
using AthleticsManager.Core.Seeding;

namespace AthleticsManager.Data.Operations;

/// <summary>
/// Настройки нового круга по умолчанию. Дисциплина и дистанция берутся из вида,
/// а в многоборье — из кода дисциплины многоборья.
/// </summary>
public static class RoundDefaults
{
    /// <summary>
    /// Создаёт круг с номером <paramref name="number"/> из <paramref name="count"/>.
    /// <list type="bullet">
    /// <item>Технические виды: 12 мест, 3 попытки (в последнем круге 6), 8 финалистов.</item>
    /// <item>Массовые старты и длинные дистанции: 500 или 16 мест.</item>
    /// <item>Остальной бег и эстафеты: 8 дорожек со жеребьёвкой из настроек соревнования.</item>
    /// </list>
    /// Непоследний круг получает правило выхода по результату.
    /// </summary>
    public static Round Create(Event ev, int number, int count, string name, CompetitionSettings settings,
        string? combinedCode = null)
    {
        // The last round is the one whose number equals the count; only it gets no advancement
        // rule.
        var last = number == count;
        var discipline = combinedCode is not null
            ? Disciplines.FromCombinedCode(combinedCode)
            : ev.Discipline;
        // A combined code that parses as an integer is used as the distance; any other code falls
        // back to the event distance.
        var distance = combinedCode is not null && int.TryParse(combinedCode, out var d)
            ? d
            : ev.Distance;
        var r = new Round { EventId = ev.Id, Number = number, Name = name, CombinedDiscipline = combinedCode };
        if (Disciplines.IsField(discipline))
        {
            r.Seeding = new SeedingOptions
            {
                Lanes = 12,
                HeatAssignment = HeatAssignment.Random,
                HeatOrder = HeatOrder.Random,
                LaneAssignment = LaneAssignment.Random
            };
            // Field events get 3 attempts in earlier rounds and 6 in the last round.
            r.Attempts = last ? 6 : 3;
            r.Finalists = 8;
            if (!last)
            {
                r.Advancement = new AdvancementRule { ByMark = 12 };
            }
        }
        else if (discipline == Discipline.CrossCountry
            || (!ev.IsRelay && distance >= (combinedCode is null ? 1000 : 800)))
        {
            r.Seeding = new SeedingOptions
            {
                Lanes = discipline == Discipline.CrossCountry ? 500 : 16,
                HeatAssignment = HeatAssignment.Random,
                HeatOrder = HeatOrder.WorstToBest,
                LaneAssignment = LaneAssignment.Random
            };
            if (!last)
            {
                r.Advancement = new AdvancementRule { ByMark = 12 };
            }
        }
        else
        {
            r.Seeding = new SeedingOptions
            {
                Lanes = 8,
                HeatAssignment = HeatAssignment.Serpentine,
                HeatOrder = HeatOrder.WorstToBest,
                LaneAssignment = LaneAssignment.Standard,
                LaneDraw = settings.DefaultLaneDraw
            };
            if (!last)
            {
                // In lane races the non-final rounds advance 8 by mark, the number of lanes; the
                // other branches advance 12.
                r.Advancement = new AdvancementRule { ByMark = 8 };
            }
        }
        return r;
    }
}
