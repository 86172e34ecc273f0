/*
 * Groups entry records by their normalized event text and gender, and proposes one event of the
 * meet for each group. Build walks the file's records once, creates an item the first time a (key,
 * gender) pair appears, asks Suggest for a match just then and counts the rows behind each item.
 * Suggest tries a saved alias first, then the matcher, then reads an all-digit text as an event
 * number. The operator settles open items with Choose, Find hands back the item a given record was
 * counted in, and ManualAliases yields the hand-made choices for saving.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using AthleticsManager.Core.Events;
using AthleticsManager.Core.Model;

namespace AthleticsManager.Exchange.Entries
{
    /// <summary>
    /// One distinct event text for one gender, with the number of rows using it and the current
    /// choice; Raw keeps the trimmed spelling of the first record seen, RawKey the normalized form.
    /// </summary>
    public sealed class EventMappingItem
    {
        public string Raw { get; internal set; } = "";
        public string RawKey { get; internal set; } = "";
        public Gender? Gender { get; internal set; }
        public int Rows { get; internal set; }
        public EventMatch Suggested { get; internal set; } = EventMatch.NoMatch;
        public long? EventId { get; internal set; }
        public MappingState State { get; internal set; }
        public bool OtherGenderOnly { get; internal set; }

        /// <summary>
        /// An item is settled once it has an event id or was skipped; a suggestion with no Best
        /// leaves it open.
        /// </summary>
        public bool IsResolved => EventId.HasValue || State == MappingState.Skip;
    }

    public sealed class EventMapping
    {
        private readonly EventMatcher _matcher;
        private readonly IReadOnlyList<Event> _events;
        /// <summary>
        /// Gender is part of the key, so the same text for men and for women gives two items; mixed
        /// records fall under a null gender.
        /// </summary>
        private readonly Dictionary<(string Key, Gender? Gender), EventMappingItem> _items = new();

        private EventMapping(IReadOnlyList<Event> events)
        {
            _events = events;
            _matcher = new EventMatcher(events);
        }

        /// <summary>
        /// Builds a new list on every call.
        /// </summary>
        public IReadOnlyList<EventMappingItem> Items => _items.Values.ToList();
        public EventMatcher Matcher => _matcher;

        public static EventMapping Build(EntryFile file, IReadOnlyList<Event> events,
                                         IReadOnlyDictionary<string, string>? aliases = null)
        {
            var map = new EventMapping(events);
            foreach (var record in file.Records)
            {
                // Blank texts and texts flagged as event numbers get no item, and Find returns
                // null for such records too.
                if (record.Event.Trim().Length == 0 || record.EventIsNumber) continue;
                var key = (Key: RawKey(record.Event), Gender: GenderOf(record));
                if (!map._items.TryGetValue(key, out var item))
                {
                    item = new EventMappingItem { Raw = record.Event.Trim(), RawKey = key.Key, Gender = key.Gender };
                    map._items.Add(key, item);
                    // Suggest runs once per key, so later records that differ only in case or
                    // spacing reuse the first suggestion.
                    map.Suggest(item, aliases);
                }
                item.Rows++;
            }
            return map;
        }

        private void Suggest(EventMappingItem item, IReadOnlyDictionary<string, string>? aliases)
        {
            if (aliases != null && aliases.TryGetValue(item.RawKey, out var code))
            {
                // The saved code goes to the matcher along with the text; if it yields no Best,
                // the normal match below runs instead.
                var match = _matcher.Match(item.Raw, item.Gender, null, code);
                if (match.Best != null)
                {
                    item.Suggested = match;
                    item.EventId = match.Best.Id;
                    item.State = MappingState.Remembered;
                    return;
                }
            }

            var found = _matcher.Match(item.Raw, item.Gender);
            // A text that reads as an event number wins only when no name matched;
            // otherwise that event joins the candidates.
            if (int.TryParse(item.Raw, NumberStyles.None, CultureInfo.InvariantCulture, out var number)
                && _events.FirstOrDefault(e => e.Number == number) is { } byNumber
                && found.Confidence == MatchConfidence.None)
            {
                // E.g. Raw "12" matches no name but event number 12 exists: that event becomes
                // Best with Exact confidence, so the item is Auto.
                found = new EventMatch(byNumber, new[] { byNumber }, MatchConfidence.Exact);
            }
            else if (int.TryParse(item.Raw, NumberStyles.None, CultureInfo.InvariantCulture, out _)
                     && _events.FirstOrDefault(e => e.Number == number) is { } alsoByNumber
                     && !found.Candidates.Contains(alsoByNumber))
            {
                // E.g. Raw "12" gave name candidates that do not include event 12: the event is
                // added and Best is dropped, so the operator must pick.
                found = new EventMatch(null, found.Candidates.Concat(new[] { alsoByNumber }).ToList(), MatchConfidence.Ambiguous);
            }

            item.Suggested = found;
            item.State = found.Confidence switch
            {
                MatchConfidence.Exact => MappingState.Auto,
                MatchConfidence.Number => MappingState.Probable,
                MatchConfidence.Ambiguous => MappingState.Ambiguous,
                _ => MappingState.Unknown,
            };
            // Only a match for the row's own gender is filled in; a match for the other
            // gender is just flagged.
            item.EventId = found.Best?.Id;
            // Only checked when nothing matched and the item has a gender: a match without gender
            // filter reveals whether the text fits only the other gender's events.
            if (found.Confidence == MatchConfidence.None && item.Gender != null)
                item.OtherGenderOnly = _matcher.Match(item.Raw).Candidates.Count > 0;
        }

        /// <summary>
        /// Suggested is left as it was; only the id and the state change.
        /// </summary>
        public void Choose(EventMappingItem item, long? eventId)
        {
            item.EventId = eventId;
            item.State = eventId == null ? MappingState.Skip : MappingState.Manual;
        }

        /// <summary>
        /// Uses the same key and gender as Build, so a record returns the item it was counted in.
        /// </summary>
        public EventMappingItem? Find(EntryRecord r) =>
            r.EventIsNumber ? null : _items.TryGetValue((RawKey(r.Event), GenderOf(r)), out var i) ? i : null;

        /// <summary>Only the mappings the operator made by hand — worth keeping.</summary>
        public IEnumerable<(string Key, string Code)> ManualAliases() =>
            _items.Values.Where(i => i.State == MappingState.Manual && i.EventId != null)
                  .Select(i => (i.RawKey, _matcher.KeyOf(_events.First(e => e.Id == i.EventId!.Value))));

        /// <summary>
        /// Lowercases, turns ё into е and collapses runs of spaces, tabs and line breaks, e.g. "Бег
        /// 100 М\n" becomes "бег 100 м".
        /// </summary>
        public static string RawKey(string text) =>
            string.Join(" ", text.ToLowerInvariant().Replace('ё', 'е').Split(new[] { ' ', '\t', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries));

        private static Gender? GenderOf(EntryRecord r)
        {
            // The athlete's gender is used, else the relay's; Mixed maps to null so a mixed relay
            // matches without a gender filter.
            var g = RecordFields.ParseGender(r.Athlete?.Gender ?? r.RelayGender);
            return g == Gender.Mixed ? null : g;
        }
    }

}
