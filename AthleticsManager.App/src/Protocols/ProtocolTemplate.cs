using System.Text.Json.Serialization;

namespace AthleticsManager.App.Protocols;

/// <summary>One column the user may hide and size. The key decides the data; the header is
/// the heading shown (editable); the width is in proportional parts.</summary>
public sealed class ProtocolColumn
{
    [JsonPropertyName("key")] public string Key { get; set; } = "";
    [JsonPropertyName("visible")] public bool Visible { get; set; } = true;
    [JsonPropertyName("header")] public string Header { get; set; } = "";
    [JsonPropertyName("width")] public double Width { get; set; } = 2;
}

/// <summary>What goes on a printed page, in what order, at what size.</summary>
public sealed class ProtocolTemplate
{
    [JsonPropertyName("id")] public string Id { get; set; } = Guid.NewGuid().ToString("N");
    [JsonPropertyName("name")] public string Name { get; set; } = "";
    [JsonPropertyName("kind")] public ProtocolKind Kind { get; set; }
    [JsonPropertyName("nameStyle")] public NameStyle NameStyle { get; set; }
    [JsonPropertyName("birthStyle")] public BirthStyle BirthStyle { get; set; }
    [JsonPropertyName("rounds")] public RoundsLayout Rounds { get; set; }
    [JsonPropertyName("orientation")] public OrientationChoice Orientation { get; set; }
    [JsonPropertyName("title")] public string Title { get; set; } = "";
    [JsonPropertyName("organizers")] public bool ShowOrganizers { get; set; } = true;
    [JsonPropertyName("logos")] public bool ShowLogos { get; set; } = true;
    [JsonPropertyName("venue")] public bool ShowVenue { get; set; } = true;
    [JsonPropertyName("ekp")] public bool ShowEkp { get; set; } = true;
    [JsonPropertyName("stages")] public bool ShowStages { get; set; } = true;
    [JsonPropertyName("weather")] public bool ShowWeather { get; set; } = true;
    [JsonPropertyName("records")] public bool ShowRecords { get; set; } = true;
    [JsonPropertyName("timing")] public bool ShowTiming { get; set; } = true;
    [JsonPropertyName("columns")] public List<ProtocolColumn> Columns { get; set; } = [];
    [JsonPropertyName("fontSize")] public double FontSize { get; set; } = 9;
    [JsonPropertyName("notes")] public bool ShowRuleNotes { get; set; } = true;
    [JsonPropertyName("signatures")] public bool ShowSignatures { get; set; } = true;
    [JsonPropertyName("dateFormed")] public bool ShowDateFormed { get; set; } = true;
    /// <summary>Whether to say how many people are in the list.</summary>
    [JsonPropertyName("count")] public bool ShowParticipantCount { get; set; } = true;
    /// <summary>Whether the block naming the competition, the venue and the time is there.</summary>
    [JsonPropertyName("programInfo")] public bool ShowProgramInfo { get; set; } = true;

    public ProtocolColumn? Column(string key) => Columns.FirstOrDefault(c => c.Key == key);
    public bool Shows(string key) => Column(key)?.Visible == true;

    public ProtocolTemplate Clone()
    {
        // A JSON round trip gives a deep copy, including the column list; BuiltIn is not
        // serialized, so it is reset explicitly.
        var copy = System.Text.Json.JsonSerializer.Deserialize<ProtocolTemplate>(
            System.Text.Json.JsonSerializer.Serialize(this))!;
        copy.BuiltIn = false;
        return copy;
    }

    /// <summary>A catalog may grow; columns missing here are added (hidden), removed ones dropped.</summary>
    public void Normalize()
    {
        // Columns the user already has keep their order, header, width and visibility; new ones go
        // to the end, hidden.
        foreach (var d in ProtocolCatalog.Columns(Kind))
            if (Columns.All(c => c.Key != d.Key))
                Columns.Add(new ProtocolColumn { Key = d.Key, Header = d.Header, Width = d.Width, Visible = false });
        // Runs after the additions, so a key the catalog no longer knows for this kind is dropped
        // even if the user had it visible.
        Columns.RemoveAll(c => ProtocolCatalog.Columns(Kind).All(x => x.Key != c.Key));
    }

    /// <summary>
    /// Not stored in JSON: every template read from a file comes back as a user template.
    /// </summary>
    [JsonIgnore] public bool BuiltIn { get; set; }
}
