using System.Collections.Generic;

namespace AthleticsManager.Exchange.Entries
{
    /// <summary>The records read from an entry file and the problems found on the way.</summary>
    public sealed class EntryFile
    {
        public List<EntryRecord> Records { get; } = new();
        public List<ImportIssue> Issues { get; } = new();

        /// <summary>
        /// A skipped line is recorded as an error; Warn keeps the line but records a warning.
        /// </summary>
        internal void Skip(int line, ImportIssueCode code, params object[] args) =>
            Issues.Add(new ImportIssue(line, ImportSeverity.Error, code, null, args));

        internal void Warn(int line, ImportIssueCode code, params object[] args) =>
            Issues.Add(new ImportIssue(line, ImportSeverity.Warning, code, null, args));
    }
}
