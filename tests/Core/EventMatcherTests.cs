/*
 * Tests for EventMatcher, which maps free text to an event in a fixed six-event programme. Match
 * takes the text, an optional gender, an optional birth year and an optional remembered key. It
 * returns a confidence and the best event, which is null when nothing is chosen.
 */
using AthleticsManager.Core.Events;
using AthleticsManager.Core.Model;

namespace AthleticsManager.Tests.Core;

public class EventMatcherTests
{
    /// <summary>
    /// The programme holds pairs that differ in one field only: the two 100 m differ by gender, and
    /// the two men's long jumps differ by age group.
    /// </summary>
    private static readonly Event[] Programme =
    {
        new() { Id = 1, Name = "Бег 100 м", Gender = Gender.Male, Discipline = Discipline.Track, Distance = 100 },
        new() { Id = 2, Name = "Бег 100 м", Gender = Gender.Female, Discipline = Discipline.Track, Distance = 100 },
        new() { Id = 3, Name = "100 м с/б", Gender = Gender.Female, Discipline = Discipline.Track, Distance = 100 },
        new() { Id = 4, Name = "Прыжок в длину", AgeGroup = "2008–2009 г.р.", Gender = Gender.Male, Discipline = Discipline.LongJump },
        new() { Id = 5, Name = "Прыжок в длину", AgeGroup = "2010 г.р. и моложе", Gender = Gender.Male, Discipline = Discipline.LongJump },
        new() { Id = 6, Name = "Эстафета 4×100 м", Gender = Gender.Female, Discipline = Discipline.Track, IsRelay = true, RelayLegs = 4, Distance = 400 },
    };

    private readonly EventMatcher _matcher = new(Programme);

    /// <summary>
    /// Without a gender "Бег 100 м" fits both sexes and is ambiguous. Hurdles exist only for women,
    /// so the men's query finds nothing.
    /// </summary>
    [Theory]
    [InlineData("бег 100м", Gender.Female, MatchConfidence.Exact, 2)]
    [InlineData("100 метров", Gender.Male, MatchConfidence.Number, 1)]
    [InlineData("Бег на 100 м с/б.", Gender.Female, MatchConfidence.Number, 3)]
    [InlineData("эстафета 4х100", null, MatchConfidence.Number, 6)]
    [InlineData("длина", Gender.Male, MatchConfidence.Ambiguous, null)]
    [InlineData("Бег 100 м", null, MatchConfidence.Ambiguous, null)]
    [InlineData("Метание молота", Gender.Male, MatchConfidence.None, null)]
    [InlineData("100 м с/б", Gender.Male, MatchConfidence.None, null)]
    public void Matches(string text, Gender? gender, MatchConfidence confidence, int? id)
    {
        var match = _matcher.Match(text, gender);
        Assert.Equal(confidence, match.Confidence);
        Assert.Equal(id, (int?)match.Best?.Id);
    }

    /// <summary>
    /// 2009 falls in event 4's age group. 2005 fits neither group, so no event is chosen.
    /// </summary>
    [Theory]
    [InlineData(2009, 4)]
    [InlineData(2005, null)]
    public void BirthYearNarrowsByAgeGroup(int year, int? id) =>
        Assert.Equal(id, (int?)_matcher.Match("прыжок в длину", Gender.Male, year).Best?.Id);

    /// <summary>
    /// The remembered key picks event 5 even for an abbreviation.
    /// </summary>
    [Fact]
    public void RememberedKeyWins() =>
        Assert.Equal(5, _matcher.Match("ПВД", Gender.Male, null, _matcher.KeyOf(Programme[4])).Best?.Id);
}
