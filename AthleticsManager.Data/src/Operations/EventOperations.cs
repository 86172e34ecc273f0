using System;
using System.Collections.Generic;
using System.Linq;
using AthleticsManager.Core.Combined;
using AthleticsManager.Core.Marks;
using AthleticsManager.Core.Model;
using AthleticsManager.Core.Rules;
using Event = AthleticsManager.Core.Model.Event;

namespace AthleticsManager.Data.Operations;

/// <summary>
/// Операции над видами программы соревнований и их кругами.
/// <para>
/// Каждая операция заново загружает данные через <see cref="StoreWriter"/>.
/// Правка проверяется по текущему состоянию.
/// </para>
/// </summary>
public static class EventOperations
{
    /// <summary>
    /// Добавляет вид. Если номер не задан, вид получает следующий номер.
    /// У многоборья пол берётся из программы многоборья. Вид проверяется, затем
    /// создаются его круги: по дисциплинам многоборья или по переданным названиям.
    /// Без названий создаётся один круг. Вид ставится в конец программы.
    /// Возвращает вставленный вид с присвоенным <see cref="AthleticsManager.Core.Model.Event.Id"/>.
    /// </summary>
    public static Event Create(StoreWriter w, Event ev, IReadOnlyList<string> roundNames)
    {
        var d = w.Load();
        if (ev.Number == 0)
        {
            // An empty program starts at 1; otherwise the next number is one above the highest in
            // use, so gaps left by deletions are never reused. Numbers 1, 2, 5 give 6.
            ev.Number = d.Events.Count == 0 ? 1 : d.Events.Max(e => e.Number) + 1;
        }

        if (ev.Discipline == Discipline.Combined && ev.CombinedType is { } ct)
        {
            // Gender is taken from the combined-event definition before validation, so any gender
            // passed in for a combined event is overwritten.
            ev.Gender = CombinedEventDefinitions.Gender(ct);
        }

        Validate(ev, d.Events);
        // The event is inserted before its rounds because each round takes ev.Id, which is
        // assigned on insert.
        w.InsertEvent(ev);
        var settings = d.Competition.Settings;
        if (ev.Discipline == Discipline.Combined && ev.CombinedType is { } combinedType)
        {
            var discs = CombinedEventDefinitions.Disciplines(combinedType);
            for (var i = 0; i < discs.Count; i++)
            {
                w.InsertRound(RoundDefaults.Create(ev, i + 1, discs.Count, discs[i].Name, settings, discs[i].Code));
            }
        }
        else
        {
            // With no names given, one round with an empty name is created, so an event always has
            // at least one round.
            IReadOnlyList<string> names = roundNames.Count > 0 ? roundNames : [""];
            for (var i = 0; i < names.Count; i++)
            {
                w.InsertRound(RoundDefaults.Create(ev, i + 1, names.Count, names[i], settings));
            }
        }

        // The order is built from the program loaded before the insert, with the new event
        // appended, so it lands at the end.
        SetOrder(w, d.Events.Select(e => e.Id).Append(ev.Id).ToList());
        return ev;
    }

    /// <summary>
    /// Сохраняет свойства вида.
    /// <list type="bullet">
    /// <item>Дисциплину, эстафетность и тип многоборья нельзя сменить, если есть результаты.</item>
    /// <item>Эстафетность нельзя сменить, если есть заявки.</item>
    /// <item>Пол нельзя сменить, если заявлены участники другого пола.</item>
    /// </list>
    /// У многоборья пол берётся из программы многоборья. При смене типа многоборья
    /// круги создаются заново. При смене вида результата у заявок сбрасываются
    /// заявочный, сезонный и личный результаты.
    /// </summary>
    public static void Update(StoreWriter w, Event ev, IReadOnlyList<string>? roundNames = null)
    {
        // Gender is set before loading and validating so the stored combined gender is the one
        // checked against entries below.
        if (ev.Discipline == Discipline.Combined && ev.CombinedType is { } ct)
        {
            ev.Gender = CombinedEventDefinitions.Gender(ct);
        }

        var d = w.Load();
        var old = d.Events.First(e => e.Id == ev.Id);
        Validate(ev, d.Events);

        var results = d.Rounds.Where(r => r.EventId == ev.Id).SelectMany(d.PerformancesOf);
        // Discipline, relay form and combined type can change only while no round of this event
        // has a result.
        if (old.Discipline != ev.Discipline || old.IsRelay != ev.IsRelay || old.CombinedType != ev.CombinedType)
        {
            if (results.Any(RoundQueries.HasResult))
                throw new RuleException(RuleCode.CannotChangeDisciplineWithResults);
        }

        if (old.IsRelay != ev.IsRelay && d.EntriesOf(old).Any())
            throw new RuleException(RuleCode.CannotChangeDisciplineWithResults);
        // A change to Mixed never conflicts with entries. Otherwise each entrant whose gender
        // differs from the new one counts, and the count goes into the error.
        if (ev.Gender != Gender.Mixed && old.Gender != ev.Gender)
        {
            var stranger = d.EntriesOf(old).Count(
                e => GenderOf(d, e) is { } g && g != ev.Gender);
            if (stranger > 0)
            {
                throw new RuleException(RuleCode.GenderChangeConflictsWithEntries, stranger);
            }
        }

        w.UpdateEvent(ev);

        // A combined type counts only while the discipline is Combined, so switching discipline
        // away from Combined also rebuilds the rounds.
        var oldCombined = old.Discipline == Discipline.Combined ? old.CombinedType : null;
        var newCombined = ev.Discipline == Discipline.Combined ? ev.CombinedType : null;
        if (oldCombined != newCombined)
        {
            // All existing rounds are deleted before the new set is inserted; results were already
            // ruled out above only when discipline, relay or combined type changed.
            foreach (var r in d.Rounds.Where(r => r.EventId == ev.Id).ToList())
            {
                w.DeleteRound(r.Id);
            }
            if (newCombined is { } combinedType)
            {
                var discs = CombinedEventDefinitions.Disciplines(combinedType);
                for (var i = 0; i < discs.Count; i++)
                {
                    w.InsertRound(RoundDefaults.Create(ev, i + 1, discs.Count, discs[i].Name, d.Competition.Settings, discs[i].Code));
                }
            }
            else if (roundNames is { Count: > 0 })
            {
                for (var i = 0; i < roundNames.Count; i++)
                {
                    w.InsertRound(RoundDefaults.Create(ev, i + 1, roundNames.Count, roundNames[i], d.Competition.Settings));
                }
            }
            else
            {
                w.InsertRound(RoundDefaults.Create(ev, 1, 1, "", d.Competition.Settings));
            }
        }
        // Another kind of event (discipline, distance or relay form) takes that kind's round
        // defaults while nothing is seeded; the rounds keep their names and times.
        else if ((old.Discipline != ev.Discipline || old.Distance != ev.Distance || old.IsRelay != ev.IsRelay)
                 && !results.Any())
        {
            var rounds = d.RoundsOf(ev).ToList();
            for (var i = 0; i < rounds.Count; i++)
            {
                var fresh = RoundDefaults.Create(ev, i + 1, rounds.Count, rounds[i].Name, d.Competition.Settings);
                (rounds[i].Seeding, rounds[i].Attempts, rounds[i].Finalists, rounds[i].Advancement) =
                    (fresh.Seeding, fresh.Attempts, fresh.Finalists, fresh.Advancement);
                w.UpdateRound(rounds[i]);
            }
        }

        if (old.MarkKind != ev.MarkKind)
        {
            // Only entries holding a seed, season or personal best are cleared, since those marks
            // no longer fit the new mark kind.
            foreach (var e in d.EntriesOf(old).Where(e => e.SeedMark is not null || e.SeasonBest is not null || e.PersonalBest is not null))
            {
                e.SeedMark = e.SeasonBest = e.PersonalBest = null;
                w.UpdateEntry(e);
            }
        }
    }

    /// <summary>
    /// Пол участника заявки: спортсмена или эстафетной команды.
    /// Возвращает null, если в заявке нет участника.
    /// </summary>
    private static Gender? GenderOf(CompetitionData d, Entry e) =>
        e.AthleteId is { } a ? d.Athletes.First(x => x.Id == a).Gender
        : e.RelayTeamId is { } t ? d.RelayTeams.First(x => x.Id == t).Gender
        : null;

    private static void Validate(Event ev, IEnumerable<Event> all)
    {
        if (CompetitionRules.ValidateEvent(ev, all).FirstOrDefault() is { } v)
        {
            throw new RuleException(v);
        }
    }

    /// <summary>
    /// Задаёт круги вида по списку названий.
    /// <para>Многоборье не меняется.</para>
    /// <list type="number">
    /// <item>Круги сверх списка удаляются с конца. Круг с выступлениями не удаляется:
    /// операция отклоняется.</item>
    /// <item>Существующие круги получают названия из списка.</item>
    /// <item>Недостающие круги добавляются в конец.</item>
    /// <item>Непоследний круг без правил выхода и без выступлений получает правила
    /// выхода и число попыток по умолчанию.</item>
    /// </list>
    /// </summary>
    public static void SetRounds(StoreWriter w, long eventId, IReadOnlyList<string> names)
    {
        if (names.Count < 1)
            throw new ArgumentException("У вида должен быть хотя бы один круг.", nameof(names));

        var d = w.Load();
        var ev = d.Events.First(e => e.Id == eventId);
        // Combined events keep the rounds of their definition, so the call returns without any
        // change or error.
        if (RoundQueries.IsCombined(ev))
            return;
        var rs = d.RoundsOf(ev).ToList();
        // Surplus rounds are removed from the end. A surplus round with performances stops the
        // operation before any round is deleted.
        foreach (var r in rs.Skip(names.Count))
        {
            if (d.PerformancesOf(r).Any())
                throw new RuleException(RuleCode.CannotRemoveRoundWithResults, r.Name);
        }
        foreach (var r in rs.Skip(names.Count))
            w.DeleteRound(r.Id);
        for (var i = 0; i < names.Count; i++)
        {
            // A fresh round is built for every position, even an existing one, to supply default
            // advancement and attempts or the round to insert.
            var fresh = RoundDefaults.Create(
                ev, i + 1, names.Count, names[i], d.Competition.Settings);
            if (i < rs.Count)
            {
                var r = rs[i];
                var changed = r.Name != names[i];
                r.Name = names[i];
                // Only non-final rounds without advancement rules and without performances get
                // defaults, so rules set by hand or already used are kept.
                if (i < names.Count - 1
                    && r.Advancement.ByPlace + r.Advancement.ByMark == 0
                    && !d.PerformancesOf(r).Any())
                {
                    r.Advancement = fresh.Advancement;
                    r.Attempts = fresh.Attempts;
                    changed = true;
                }
                // Rounds are written only when the name or the defaults changed.
                if (changed)
                    w.UpdateRound(r);
            }
            else
                w.InsertRound(fresh);
        }
    }

    /// <summary>
    /// Групповая правка кругов: к каждому из указанных кругов применяется
    /// <paramref name="change"/>. Круг без названия не сохраняется, операция
    /// отклоняется.
    /// </summary>
    public static void UpdateRounds(StoreWriter w, IEnumerable<long> roundIds, Action<Round> change)
    {
        var d = w.Load();
        var ids = new HashSet<long>(roundIds);
        foreach (var r in d.Rounds.Where(r => ids.Contains(r.Id)))
        {
            change(r);
            // The check runs after the change, so a change that clears the name rejects the
            // operation; rounds updated before it in this call stay saved.
            if (string.IsNullOrWhiteSpace(r.Name))
                throw new RuleException(RuleCode.RoundNameRequired, r.Number);
            w.UpdateRound(r);
        }
    }

    /// <summary>
    /// Удаляет указанные виды. Повторяющиеся идентификаторы удаляются один раз.
    /// </summary>
    public static void Delete(StoreWriter w, IEnumerable<long> eventIds)
    {
        // Distinct keeps a repeated id from being deleted twice.
        foreach (var id in eventIds.Distinct().ToList())
        {
            w.DeleteEvent(id);
        }
    }

    /// <summary>
    /// Задаёт порядок видов в программе.
    /// </summary>
    public static void SetOrder(StoreWriter w, IReadOnlyList<long> eventIds)
    {
        w.SetEventOrder(eventIds);
    }

    /// <summary>
    /// Перенумеровывает виды подряд, начиная с <paramref name="start"/>, в порядке
    /// программы. Если передан <paramref name="order"/>, сначала задаётся этот порядок.
    /// Номера сначала сдвигаются выше существующих, чтобы промежуточные номера не совпадали.
    /// </summary>
    public static void Renumber(StoreWriter w, IReadOnlyList<long>? order = null, int start = 1)
    {
        if (order is not null)
            SetOrder(w, order);
        var events = w.Load().Events;
        // The temporary offset puts every number above the largest current number and every final
        // number. Numbers 3 and 7 with start 1 give offset 10: first 13 and 17, then 1 and 2.
        var tempHigh = events.Count == 0 ? 0 : events.Max(e => e.Number) + start + events.Count;
        foreach (var e in events)
        {
            e.Number += tempHigh;
            w.UpdateEvent(e);
        }
        for (var i = 0; i < events.Count; i++)
        {
            // The final numbers follow the order of the loaded events, which is the program order.
            events[i].Number = start + i;
            w.UpdateEvent(events[i]);
        }
    }
}
