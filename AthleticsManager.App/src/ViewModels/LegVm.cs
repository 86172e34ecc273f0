using CommunityToolkit.Mvvm.ComponentModel;

namespace AthleticsManager.App.ViewModels;

/// <summary>A single leg of a relay entry.</summary>
public sealed class LegVm : EditableRow
{
    private readonly EntriesViewModel owner;

    public LegVm(EntriesViewModel owner)
    {
        this.owner = owner;
    }

    /// <summary>The leg's number.</summary>
    public int Leg { get; init; }

    /// <summary>The leg's line title.</summary>
    public string Title => string.Format(
        System.Globalization.CultureInfo.CurrentCulture, AthleticsManager.App.Resources.Strings.Entries_Leg, Leg);

    /// <summary>The runner on the leg; null on an empty leg.</summary>
    public long? AthleteId
    {
        get => _athleteId;
        // The save delegate is built per write; it runs only on a real change outside Load, and
        // setting null to empty the leg saves too.
        set => Edit(ref _athleteId, value, () => owner.SaveLeg(this));
    }

    private long? _athleteId;
}
