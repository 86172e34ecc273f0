using AthleticsManager.Core.Field;
using AthleticsManager.Core.Marks;

namespace AthleticsManager.Core.Model;

/// <summary>An entry's performance in one round.</summary>
public class Performance
{
    public long Id { get; set; }
    public long RoundId { get; set; }
    public long EntryId { get; set; }
    public long? HeatId { get; set; }

    /// <summary>Lane, or order position in a field event.</summary>
    public int? Lane { get; set; }

    /// <summary>Null while field attempts hold the result.</summary>
    public Mark? Mark { get; set; }
    public ResultStatus Status { get; set; }

    /// <summary>Rule number of a DQ.</summary>
    public string StatusRule { get; set; } = "";
    public decimal? Wind { get; set; }
    public long? ReactionTimeMs { get; set; }
    public int? HeatPlaceOverride { get; set; }
    public int? PlaceOverride { get; set; }
    public List<HorizontalAttempt> HorizontalAttempts { get; set; } = new();

    /// <summary>Heights, lowest first, with their attempt symbols.</summary>
    public List<(Mark Mark, string Text)> VerticalAttempts { get; set; } = new();
    public List<long> SplitsMs { get; set; } = new();

    /// <summary>Not stored.</summary>
    public bool NoJump { get; set; }
}
