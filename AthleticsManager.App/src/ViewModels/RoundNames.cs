using System;
using System.Collections.Generic;
using System.Linq;
using AthleticsManager.App.Resources;
using AthleticsManager.Core.Model;

namespace AthleticsManager.App.ViewModels;

/// <summary>Round names for any number of rounds: names by the kind of
/// discipline (field or track); missing earlier rounds get the extra name.</summary>
public static class RoundNames
{
    public static IReadOnlyList<string> For(Event ev, int count)
    {
        // The count is clamped to 1..5 to pick a '|'-separated group, so 0 or negative uses the
        // first group and counts above 5 reuse the fifth.
        var names = (Disciplines.IsField(ev.Discipline)
                ? Strings.RoundNames_Field
                : Strings.RoundNames_Track)
            .Split('|')[Math.Max(0, Math.Min(count, 5) - 1)].Split(';').ToList();
        while (names.Count < count) names.Insert(0, Strings.RoundNames_Extra);
        return names;
    }
}
