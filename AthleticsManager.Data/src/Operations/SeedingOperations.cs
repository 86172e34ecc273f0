using System;
using System.Collections.Generic;
using System.Linq;
using AthleticsManager.Core.Model;
using AthleticsManager.Core.Rules;
using AthleticsManager.Core.Seeding;

namespace AthleticsManager.Data.Operations;

/// <summary>
/// Разбивка на забеги и правки сетки.
/// Разбивка <b>выбрасывает предыдущую</b>: забеги и положения пересоздаются по
/// рангу заново. Сперва всё же проверяется — очищать разбивку, по которой уже
/// есть результаты, нельзя.
/// </summary>
public static class SeedingOperations
{
    /// <summary>Разбивает круг. Чистую сетку не приходится чистить отдельно.</summary>
    public static void Seed(StoreWriter w, long roundId, Random random)
    {
        var data = w.Load();
        var round = data.Rounds.First(r => r.Id == roundId);

        // Checked before anything is cleared, so a round whose seeding already has results is
        // rejected with the old grid untouched.
        var violation = CompetitionRules.CanSeed(data.PerformancesOf(round));
        if (violation is not null)
            throw new RuleException(violation);

        var ranked = RoundQueries.RankedParticipants(data, round, random);
        if (ranked.Count == 0)
            throw new RuleException(RuleCode.NoParticipants);

        IReadOnlyList<SeededHeat<long>> heats;
        try
        {
            // The competition-wide preference for this lane count is used only when the round sets
            // none; the round's own options are otherwise kept unchanged.
            var options = round.Seeding.LanePreference is null
                && data.Competition.Settings.LanePreferences
                    .TryGetValue(round.Seeding.Lanes, out var prefs)
                    ? round.Seeding with { LanePreference = prefs }
                    : round.Seeding;
            heats = Seeder.Seed(ranked, options, random);
        }
        catch (SeedingException e)
        {
            // Seeder failures are turned into rule violations so callers, including SeedMany,
            // handle them like any other refusal.
            throw new RuleException(RuleCode.SeedingFailed, e.Message);
        }

        // The old grid is cleared only after seeding has succeeded, so a failure leaves the
        // previous heats in place.
        Clear(w, data, round);

        foreach (var heat in heats)
        {
            var h = new Heat { RoundId = round.Id, Number = heat.Number };
            w.InsertHeat(h);

            foreach (var it in heat.Places)
                w.InsertPerformance(new Performance
                {
                    RoundId = round.Id,
                    EntryId = it.Key,
                    HeatId = h.Id,
                    Lane = it.Lane,
                });
        }
    }

    /// <summary>Разбивает несколько кругов; круги, которые разбить нельзя, пропускаются с причиной.</summary>
    public static BatchResult SeedMany(
        StoreWriter w, IEnumerable<long> roundIds, Random random)
    {
        var result = new BatchResult();

        foreach (var roundId in roundIds)
        {
            try
            {
                Seed(w, roundId, random);
                result.Done++;
            }
            catch (RuleException e)
            {
                // Only rule violations are skipped; any other exception stops the batch, and
                // rounds already seeded stay seeded.
                result.Skipped.Add((roundId, e.Violation));
            }
        }

        return result;
    }

    public static void ClearSeeding(StoreWriter w, long roundId)
    {
        var data = w.Load();
        var round = data.Rounds.First(r => r.Id == roundId);

        var violation = CompetitionRules.CanSeed(data.PerformancesOf(round));
        if (violation is not null)
            throw new RuleException(violation);

        Clear(w, data, round);
    }

    /// <summary>
    /// Снимает забеги и положения всех заявок круга.
    /// </summary>
    private static void Clear(StoreWriter w, CompetitionData d, Round round)
    {
        // Lists are copied first because deleting changes what the queries return. Performances go
        // before the heats that hold them.
        foreach (var p in d.PerformancesOf(round).ToList())
            w.DeletePerformance(p.Id);

        foreach (var h in d.HeatsOf(round).ToList())
            w.DeleteHeat(h.Id);
    }

    /// <summary>
    /// Раскладывает заявки по забегам и дорожкам — одну или несколько подряд.
    /// Заявка, которой положения ещё нет, получает его; имеющееся положение
    /// переносится. Заявка, занимавшая целевую дорожку, переходит на прежнее
    /// место переставляемой, а если его не было — снимается с сетки.
    /// </summary>
    public static void Place(
        StoreWriter w, long roundId,
        IReadOnlyList<long> entryIds, long heatId, int lane)
    {
        var data = w.Load();
        var round = data.Rounds.First(r => r.Id == roundId);

        var heat = data.Heats.First(h => h.Id == heatId);
        if (heat.RoundId != roundId)
            throw new ArgumentException("Забег из другого круга.", nameof(heatId));

        // При распределении по таблице дорожек (Standard) номер дорожки не может превышать их число;
        // в остальных случаях верхней границы нет.
        var maximum = round.Seeding.LaneAssignment == LaneAssignment.Standard
            ? round.Seeding.Lanes
            : int.MaxValue;

        // Throws if an entry has two performances in this round.
        var existingByEntry = data.PerformancesOf(round).ToDictionary(p => p.EntryId);

        // This is the working plan. Entries without a heat are left out of it, so removing a key
        // means the entry leaves the grid.
        var current = existingByEntry.Values
            .Where(p => p.HeatId is not null)
            .ToDictionary(p => p.EntryId, p => (p.HeatId, p.Lane));

        // Example: entries [5, 6] with lane 3 go to lanes 3 and 4 of the heat.
        for (var i = 0; i < entryIds.Count; i++)
        {
            var entryId = entryIds[i];

            // Заявки встают на дорожки подряд, начиная с указанной.
            var target = lane + i;
            if (target < 1 || target > maximum)
                throw new RuleException(RuleCode.LaneOutOfRange, target, round.Seeding.Lanes);

            // If the entry is not placed yet, origin stays default with a null heat.
            current.TryGetValue(entryId, out var origin);

            var twin = current
                .Where(kv => kv.Key != entryId
                    && kv.Value.HeatId == heatId
                    && kv.Value.Lane == target)
                .Select(kv => (long?)kv.Key)
                .FirstOrDefault();

            if (twin is { } displaced)
            {
                // Swap: the displaced entry takes the mover's old spot, or drops off the grid if
                // the mover had none.
                if (origin.HeatId is null) current.Remove(displaced);
                else current[displaced] = origin;
            }

            current[entryId] = (heatId, target);
        }

        // Second pass: compare the plan with the stored state. The union of keys also catches
        // entries removed from the plan. Nothing is written in the first pass.
        foreach (var entryId in current.Keys.Concat(existingByEntry.Keys).Distinct().ToList())
        {
            current.TryGetValue(entryId, out var target);
            existingByEntry.TryGetValue(entryId, out var existing);

            if (existing is not null
                && existing.HeatId == target.HeatId
                && existing.Lane == target.Lane)
            {
                continue;
            }

            // Any change to an entry that has a result is refused, including a move caused by a
            // swap.
            if (existing is not null && RoundQueries.HasResult(existing))
                throw new RuleException(RuleCode.CannotChangeSeededRound);

            if (target.HeatId is null)
            {
                // A null heat means the key is missing from the plan, so it came from the stored
                // performances and existing is set.
                w.DeletePerformance(existing!.Id);
                continue;
            }

            if (existing is null)
                w.InsertPerformance(new Performance
                {
                    RoundId = roundId,
                    EntryId = entryId,
                    HeatId = target.HeatId,
                    Lane = target.Lane,
                });
            else
                w.MovePerformance(existing.Id, target.HeatId, target.Lane);
        }
    }

    /// <summary>
    /// Снимает спортсменов с сетки совсем — без забега и без дорожки. Заявку с
    /// результатом снять нельзя.
    /// </summary>
    public static void Unseed(
        StoreWriter w, long roundId, IEnumerable<long> entryIds)
    {
        var data = w.Load();

        // Duplicate ids collapse. Ids with no performance in the round are ignored.
        var ids = new HashSet<long>(entryIds);
        var moving = data.Performances
            .Where(p => p.RoundId == roundId && ids.Contains(p.EntryId))
            .ToList();

        // Every entry is checked before any is taken off, so a refusal leaves the grid as it was.
        if (moving.Any(RoundQueries.HasResult))
            throw new RuleException(RuleCode.CannotChangeSeededRound);
        foreach (var p in moving)
            w.DeletePerformance(p.Id);
    }

    /// <summary>Добавляет пустой забег в конец круга.</summary>
    public static Heat AddHeat(StoreWriter w, long roundId)
    {
        var existing = w.Load().Heats.Where(h => h.RoundId == roundId).ToList();

        var heat = new Heat
        {
            RoundId = roundId,
            Number = existing.Count == 0 ? 1 : existing.Max(h => h.Number) + 1,
        };
        w.InsertHeat(heat);
        return heat;
    }

    /// <summary>
    /// Удаляет забег вместе с положениями его спортсменов и перенумеровывает
    /// оставшиеся забеги круга. Забег, где уже есть результат, удалить нельзя.
    /// </summary>
    public static void DeleteHeat(StoreWriter w, long heatId)
    {
        var data = w.Load();

        var heat = data.Heats.First(h => h.Id == heatId);
        // Members are found by heat id alone, whatever round they belong to.
        var members = data.Performances.Where(p => p.HeatId == heatId).ToList();

        if (members.Any(RoundQueries.HasResult))
            throw new RuleException(RuleCode.CannotChangeSeededRound);

        foreach (var p in members)
            w.DeletePerformance(p.Id);

        w.DeleteHeat(heatId);

        // The remaining heats are renumbered 1..n in their old order, and only changed ones are
        // written. Example: deleting 2 of 1,2,3 turns 3 into 2.
        var number = 1;
        foreach (var other in data.Heats
            .Where(h => h.RoundId == heat.RoundId && h.Id != heatId)
            .OrderBy(h => h.Number))
        {
            if (other.Number != number)
            {
                other.Number = number;
                w.UpdateHeat(other);
            }
            number++;
        }
    }
}
