namespace AthleticsManager.Core.Rules;

/// <summary>A refusal: its code and the values its text shows.</summary>
public sealed class RuleViolation(RuleCode code, params object[] args)
{
    public RuleCode Code { get; } = code;
    public object[] Args { get; } = args;

    public override string ToString() => Args.Length == 0 ? Code.ToString() : $"{Code}: {string.Join(", ", Args)}";
}

/// <summary>Thrown by an operation the rules refuse.</summary>
public class RuleException : Exception
{
    public RuleException(RuleViolation violation) : base(violation.ToString()) => Violation = violation;

    public RuleException(RuleCode code, params object[] args) : this(new RuleViolation(code, args)) { }

    public RuleViolation Violation { get; }
}
