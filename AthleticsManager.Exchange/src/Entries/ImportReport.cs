/*
 * Collects the outcome of applying entries: every issue found, plus counters for the rows read and
 * skipped and for each kind of object added, updated or set.
 */
using System.Collections.Generic;
using AthleticsManager.Core.Rules;

namespace AthleticsManager.Exchange.Entries
{
    public sealed class ImportReport
    {
        public List<ImportIssue> Issues { get; } = new();

        public int Rows { get; internal set; }
        public int RowsSkipped { get; internal set; }
        public int TeamsAdded { get; internal set; }
        public int AthletesAdded { get; internal set; }
        public int AthletesUpdated { get; internal set; }
        public int RelayTeamsAdded { get; internal set; }
        public int EntriesAdded { get; internal set; }
        public int EntriesUpdated { get; internal set; }
        public int RelayLegsSet { get; internal set; }

        /// <summary>
        /// Rows and RowsSkipped are left out, so a file whose rows were all skipped still reports
        /// empty.
        /// </summary>
        public bool IsEmpty => TeamsAdded + AthletesAdded + AthletesUpdated + RelayTeamsAdded
                             + EntriesAdded + EntriesUpdated + RelayLegsSet == 0;

        internal void Add(int line, ImportSeverity severity, ImportIssueCode code, params object[] args) =>
            Issues.Add(new ImportIssue(line, severity, code, null, args));

        /// <summary>
        /// A rule violation is filed under the Rule code with no extra arguments.
        /// </summary>
        internal void Add(int line, ImportSeverity severity, RuleViolation rule) =>
            Issues.Add(new ImportIssue(line, severity, ImportIssueCode.Rule, rule));
    }
}
