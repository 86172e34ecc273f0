using AthleticsManager.Core.Model;
using System.Collections.Generic;
using System.Linq;

namespace AthleticsManager.Data
{
    /// <summary>
    /// Полный набор данных соревнования — снимок, который отдается презентационному слою. Сырые
    /// коллекции доступны как свойства; ведущие в каждую из них связки вычисляет LINQ (никакого
    /// кэша и ручного запроса — так исчезает класс ошибок «забыли обновить»), как и обратные:
    /// <c>EventOf</c>, <c>RoundsOf</c> и т. д.
    /// </summary>
    public sealed class CompetitionData
    {
        /// <summary>
        /// Every collection starts filled rather than null, so lookups on a snapshot that was never
        /// loaded return empty results instead of throwing a null reference.
        /// </summary>
        public Competition Competition { get; internal set; } = new Competition();

        /// <summary>
        /// TeamOf returns null both for a null team id and for an id that is not in this list.
        /// </summary>
        public IReadOnlyList<Team> Teams { get; internal set; } = System.Array.Empty<Team>();

        public IReadOnlyList<Athlete> Athletes { get; internal set; } = System.Array.Empty<Athlete>();
        public IReadOnlyList<RelayTeam> RelayTeams { get; internal set; } = System.Array.Empty<RelayTeam>();
        /// <summary>
        /// EventOf uses First, so a round whose EventId has no matching event throws
        /// InvalidOperationException instead of returning null.
        /// </summary>
        public IReadOnlyList<Event> Events { get; internal set; } = System.Array.Empty<Event>();

        /// <summary>
        /// RoundsOf and HeatsOf sort by Number. EntriesOf and PerformancesOf keep the stored list
        /// order.
        /// </summary>
        public IReadOnlyList<Round> Rounds { get; internal set; } = System.Array.Empty<Round>();

        public IReadOnlyList<Entry> Entries { get; internal set; } = System.Array.Empty<Entry>();
        public IReadOnlyList<RelayMember> RelayMembers { get; internal set; } = System.Array.Empty<RelayMember>();
        public IReadOnlyList<Heat> Heats { get; internal set; } = System.Array.Empty<Heat>();
        public IReadOnlyList<Performance> Performances { get; internal set; } = System.Array.Empty<Performance>();
        /// <summary>
        /// Every lookup scans its whole list on each call, so its cost grows with the collection
        /// size.
        /// </summary>
        public IReadOnlyList<EventRecord> Records { get; internal set; } = System.Array.Empty<EventRecord>();

        /// <summary>Событие раунда.</summary>
        public Event EventOf(Round round) => Events.First(e => e.Id == round.EventId);

        /// <summary>Раунды события, по порядку.</summary>
        public IEnumerable<Round> RoundsOf(Event ev) => Rounds.Where(r => r.EventId == ev.Id).OrderBy(r => r.Number);

        /// <summary>Заявки на событие.</summary>
        public IEnumerable<Entry> EntriesOf(Event ev) => Entries.Where(e => e.EventId == ev.Id);

        /// <summary>Забеги раунда, по порядку.</summary>
        public IEnumerable<Heat> HeatsOf(Round round) => Heats.Where(h => h.RoundId == round.Id).OrderBy(h => h.Number);

        /// <summary>Протокол раунда.</summary>
        public IEnumerable<Performance> PerformancesOf(Round round) => Performances.Where(p => p.RoundId == round.Id);

        /// <summary>Объявленные рекорды события, в порядке вывода.</summary>
        public IEnumerable<EventRecord> RecordsOf(Event ev) => Records.Where(r => r.EventId == ev.Id).OrderBy(r => r.Sort);

        /// <summary>Команда участника или <c>null</c> для индивидуального.</summary>
        public Team TeamOf(long? teamId)
            => teamId is long id ? Teams.FirstOrDefault(t => t.Id == id) : null;
    }
}
