using AthleticsManager.Core.Model;
using AthleticsManager.Core.Rules;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AthleticsManager.Data.Operations
{
    /// <summary>
    /// Заявки на соревнование: атлеты, команды, эстафетные составы,
    /// заявки в дисциплины и номера на майке.
    ///
    /// Правила (состав команды, допуск к дисциплине, снятие заявки)
    /// проверяются по данным соревнования, полученным через <c>Load</c>.
    /// </summary>
    public static class EntryOperations
    {
        // Команды — справочник: атлеты и эстафетные команды ссылаются на
        // id, так что переименование или слияние двух команд в одну сразу
        // видны и у атлетов, и в эстафетах без правки того,
        // кто к какой команде относится.

        /// <summary>Команда по имени — найденная или заведённая заново.
        /// Пустое имя команды не бывает.</summary>
        public static long? FindOrCreateTeam(StoreWriter w, string name)
        {
            var trimmed = name?.Trim() ?? "";
            if (trimmed.Length == 0) return null;
            // Matching trims stored names and ignores case under the current culture, so the same
            // name typed with different spacing or case finds the existing team.
            var existing = w.Load().Teams.FirstOrDefault(t =>
                string.Equals(t.Name.Trim(), trimmed, StringComparison.CurrentCultureIgnoreCase));
            return existing?.Id ?? w.InsertTeam(new Team { Name = trimmed });
        }

        /// <summary>Слияние команд: атлеты и эстафетные команды любой из
        /// сливаемых переходят к выбранной, сама выбранная остаётся на месте,
        /// остальные команды удаляются.
        ///
        /// Переписка идёт по одной записи, а не одним запросом по всей связке.</summary>
        public static void MergeTeams(StoreWriter w, long targetId, IEnumerable<long> teamIds)
        {
            var data = w.Load();
            // The target is removed from the merge set, so passing it among teamIds never deletes
            // it. Duplicates collapse in the set.
            var merged = new HashSet<long>(teamIds.Where(id => id != targetId));
            foreach (var a in data.Athletes.Where(a => a.TeamId is long id && merged.Contains(id)))
            {
                a.TeamId = targetId;
                w.UpdateAthlete(a);
            }
            foreach (var r in data.RelayTeams.Where(r => merged.Contains(r.TeamId)))
            {
                r.TeamId = targetId;
                w.UpdateRelayTeam(r);
            }
            // Teams are deleted only after every athlete and relay team is repointed, so no
            // reference is left to a deleted team.
            foreach (var t in merged)
                w.DeleteTeam(t);
        }

        // Атлеты.

        /// <summary>Сохранение атлета (заведение нового или правка):
        /// правила проверяются здесь, в одном месте для всех, кто
        /// сохраняет атлета.</summary>
        public static void SaveAthlete(StoreWriter w, Athlete a)
        {
            // Only the first violation is raised; the rest are not reported.
            if (CompetitionRules.ValidateAthlete(a).FirstOrDefault() is { } violation)
                throw new RuleException(violation);
            if (a.Id == 0) w.InsertAthlete(a);
            else
            {
                // Перевели на другой пол — записи в дисциплины только своего
                // пола (и общие на оба): заявки, нарушающие это, снимаются,
                // если правила позволяют их снять.
                var d = w.Load();
                // First throws if the athlete id is not in the loaded data, so an edit of an
                // unknown nonzero id fails here.
                var old = d.Athletes.First(x => x.Id == a.Id);
                if (old.Gender != a.Gender)
                {
                    var wrong = d.Entries.Where(e => e.AthleteId == a.Id)
                        .Where(e => d.Events.First(x => x.Id == e.EventId) is var ev && ev.Gender != Gender.Mixed && ev.Gender != a.Gender)
                        .ToList();
                    // Every mismatched entry is checked before any is deleted, so a blocked one
                    // leaves the athlete and all of his entries as they were.
                    foreach (var entry in wrong)
                        if (CompetitionRules.CanUnenter(entry, d.Performances) is { } v)
                            throw new RuleException(v);
                    foreach (var entry in wrong)
                        w.DeleteEntry(entry.Id);   // иначе заявки пола, неправильного относительно записи, так и останутся в базе
                }
                w.UpdateAthlete(a);
            }
        }

        public static BatchResult UpdateAthletes(StoreWriter w, IEnumerable<long> athleteIds,
            Action<Athlete> change)
        {
            BatchResult r = new();
            var ids = new HashSet<long>(athleteIds);
            // каждый изменённый атлет сохраняется по одному через
            // те же проверки, что и одиночное сохранение, — потому, что
            // «изменить всех выбранных» должно исключать ровно то же,
            // что и «сохранить одного», а не другим источником проверки.
            foreach (var a in w.Load().Athletes.Where(a => ids.Contains(a.Id)))
            {
                change(a);
                // A rule failure skips this athlete and continues. The change has already been
                // applied to the in-memory object, but it is not saved.
                try { SaveAthlete(w, a); r.Done++; }
                catch (RuleException rx) { r.Skipped.Add((a.Id, rx.Violation)); }
            }
            return r;
        }

        public static void DeleteAthletes(StoreWriter w, IEnumerable<long> ids)
        {
            // The list is made distinct and materialized before deletion, so each id is deleted
            // once.
            foreach (var id in ids.Distinct().ToList()) w.DeleteAthlete(id);
        }

        // Номера на майке — в выбранном порядке для выбранных атлетов
        // (или для всех, если список не задан): сохраняются только те,
        // у кого номер действительно изменился.

        public static void AssignBibs(StoreWriter w, IEnumerable<long> athleteIds, BibOrder order, int start)
        {
            var d = w.Load();
            // A null list means every athlete; an empty list means none.
            var ids = athleteIds == null ? null : new HashSet<long>(athleteIds);
            foreach (var (a, bib) in BibNumbering.Assign(d.Athletes.Where(x => ids == null || ids.Contains(x.Id)),
                order, start, t => d.TeamOf(t)?.Name ?? ""))
                if (a.Bib != bib) { a.Bib = bib; w.UpdateAthlete(a); }
        }

        // Эстафетные команды: у каждой команды на каждый пол свои составы
        // с буквенным обозначением (А, Б, В…).

        /// <summary>Новая эстафетная команда от команды с первой свободной
        /// буквой; этапы состава задаются отдельно (<see cref="SetRelayLeg"/>).</summary>
        public static RelayTeam CreateRelayTeam(StoreWriter w, long teamId, Gender gender)
        {
            var used = new HashSet<string>(w.Load().RelayTeams
                .Where(r => r.TeamId == teamId && r.Gender == gender).Select(r => r.Designation));
            const string russian = "АБВГДЕЖЗИКЛМНОПРСТУФХЦЧШЭЮЯ";
            // Returns the first letter of the fixed sequence not yet used by this team and gender.
            // If all are taken, the designation is an empty string.
            var name = russian.Select(c => c.ToString()).FirstOrDefault(s => !used.Contains(s)) ?? "";
            var r = new RelayTeam { TeamId = teamId, Gender = gender, Designation = name };
            w.InsertRelayTeam(r);
            return r;
        }

        /// <summary>Назначение атлета на этап эстафеты: если он уже стоял на
        /// другом этапе, туда переходит прежний бегун этого этапа. Пустые
        /// этапы остаются пустыми.</summary>
        public static void SetRelayLeg(StoreWriter w, long entryId, int leg, long? athleteId)
        {
            var d = w.Load();
            var entry = d.Entries.First(e => e.Id == entryId);
            var ev = d.Events.First(e => e.Id == entry.EventId);
            // The array is at least as long as the requested leg, so a leg number above RelayLegs
            // still fits; stored members beyond that length are left out of the rebuild.
            var legs = new long?[Math.Max(ev.RelayLegs, leg)];
            foreach (var m in d.RelayMembers.Where(m => m.EntryId == entryId && m.Leg <= legs.Length))
                legs[m.Leg - 1] = m.AthleteId;
            if (athleteId is long id)
            {
                var prev = Array.IndexOf(legs, id);
                // Swap: if the athlete already runs another leg, the runner currently on the
                // target leg moves to that freed leg, so one athlete never holds two legs. The old
                // slot gets the old runner even when that runner is null, leaving the old leg
                // empty.
                if (prev >= 0) legs[prev] = legs[leg - 1];   // прежний бегун этапа встаёт на освободившееся место
            }
            legs[leg - 1] = athleteId;
            var filled = legs.Select((a, i) => (a, leg: i + 1)).Where(x => x.a != null).ToList();
            // All members of the entry are cleared and then only filled legs are re-inserted, so
            // empty legs never get a row. The clear must come first, or the inserts would
            // duplicate existing legs.
            w.SetRelayMembers(entry.Id, Array.Empty<long>());
            foreach (var (a, l) in filled)
                w.InsertRelayMember(entry.Id, l, a!.Value);
        }

        // Заявки (одиночные и эстафетные): несколько записей сразу, каждая
        // проверяется отдельно с учётом уже сделанных в этом же прогоне.
        // Возвращается, сколько прошло и какие пропущены с причиной.

        /// <summary>Одиночная заявка нескольких атлетов.</summary>
        public static BatchResult Enter(StoreWriter w, long eventId, IEnumerable<long> athleteIds)
        {
            var d = w.Load();
            var ev = d.Events.First(e => e.Id == eventId);
            // A working copy of the entries lets each check see entries added earlier in the same
            // run, such as a per-athlete entry limit reached within this batch.
            var entries = d.Entries.ToList();
            BatchResult r = new();
            // Distinct keeps a repeated id from being checked and inserted twice.
            foreach (var id in athleteIds.Distinct())
            {
                // First throws on an athlete id that is not in the loaded data, ending the batch
                // after the inserts already made.
                if (CompetitionRules.CanEnter(d.Athletes.First(a => a.Id == id), ev, entries) is { } v)
                { r.Skipped.Add((id, v)); continue; }
                var e = new Entry { EventId = eventId, AthleteId = id };
                w.InsertEntry(e);
                entries.Add(e);   // следующая проверка в этом же прогоне — уже с этим добавлением
                r.Done++;
            }
            return r;
        }

        /// <summary>Заявка эстафетных команд в дисциплину.</summary>
        public static BatchResult EnterRelays(StoreWriter w, long eventId, IEnumerable<long> relayTeamIds)
        {
            var d = w.Load();
            var ev = d.Events.First(e => e.Id == eventId);
            var entries = d.Entries.ToList();
            BatchResult r = new();
            foreach (var id in relayTeamIds.Distinct())
            {
                if (CompetitionRules.CanEnter(d.RelayTeams.First(t => t.Id == id), ev, entries) is { } v)
                { r.Skipped.Add((id, v)); continue; }
                var e = new Entry { EventId = eventId, RelayTeamId = id };
                w.InsertEntry(e);
                entries.Add(e);
                r.Done++;
            }
            return r;
        }

        /// <summary>Снятие выбранных заявок; те, которые правила снять не
        /// дают, пропускаются с причиной.</summary>
        public static BatchResult Unenter(StoreWriter w, IEnumerable<long> entryIds)
        {
            var d = w.Load();
            BatchResult r = new();
            foreach (var id in entryIds.Distinct())
            {
                // The check uses the data loaded once at the start, so deletions earlier in this
                // run are not seen by later checks.
                var e = d.Entries.First(x => x.Id == id);
                if (CompetitionRules.CanUnenter(e, d.Performances) is { } v)
                { r.Skipped.Add((id, v)); continue; }
                w.DeleteEntry(id);
                r.Done++;
            }
            return r;
        }

        /// <summary>Общая правка выбранных заявок: каждая изменяется и
        /// сохраняется по отдельности, без проверки правил.</summary>
        public static void UpdateEntries(StoreWriter w, IEnumerable<long> entryIds, Action<Entry> change)
        {
            var ids = new HashSet<long>(entryIds);
            // No rule check runs here; callers must keep the change within the rules themselves.
            foreach (var e in w.Load().Entries.Where(e => ids.Contains(e.Id)))
            {
                change(e);
                w.UpdateEntry(e);
            }
        }
    }
}
