/*
 * Holds one problem found while reading or applying an entry file: the source line, its severity
 * and code, an optional rule violation, and the values that fill in its message.
 */
using System.Collections.Generic;
using System.Linq;
using AthleticsManager.Core.Rules;

namespace AthleticsManager.Exchange.Entries
{
    public sealed class ImportIssue
    {
        public ImportIssue(int line, ImportSeverity severity, ImportIssueCode code,
                           RuleViolation? rule, params object[] args)
        {
            Line = line;
            Severity = severity;
            Code = code;
            Rule = rule;
            Args = args;
        }

        public int Line { get; }
        public ImportSeverity Severity { get; }
        public ImportIssueCode Code { get; }
        public RuleViolation? Rule { get; }
        public IReadOnlyList<object> Args { get; }

        /// <summary>
        /// Joins all parts for a log line; a null Rule prints as nothing.
        /// </summary>
        public override string ToString() =>
            $"{Line}: {Severity} {Code} {Rule} {string.Join(", ", Args)}";
    }
}
