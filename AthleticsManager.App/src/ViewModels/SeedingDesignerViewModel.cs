/*
 * View models for seeding heats: a seeded person entry, a lane slot holding at most one person,
 * and a heat owning a collection of slots. Both persons and slots expose a drag id; a slot reports
 * its occupant's entry id, or 0 when empty.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;

namespace AthleticsManager.App.ViewModels;

public sealed partial class SeedPersonVm : ObservableObject, IDragItem
{
    public long EntryId { get; init; }
    public long DragId => EntryId;
    public long? AthleteId { get; init; }

    [ObservableProperty] private string _bib = "";
    [ObservableProperty] private int _bibKey;
    [ObservableProperty] private string _name = "";
    [ObservableProperty] private string _team = "";
    [ObservableProperty] private string _seedMark = "";
    [ObservableProperty] private long _seedKey;
}

public sealed partial class LaneSlotVm : ObservableObject, IDragItem
{
    public long HeatId { get; init; }
    public int Lane { get; init; }

    /// <summary>
    /// Setting Person also raises a change notification for IsEmpty, so bindings to IsEmpty refresh
    /// without a separate notification.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsEmpty))]
    private SeedPersonVm? _person;

    public bool IsEmpty => Person is null;
    public long DragId => Person?.EntryId ?? 0;
}

public sealed partial class HeatVm : ObservableObject
{
    [ObservableProperty] private int _number;
    [ObservableProperty] private string _title = "";
    public long HeatId { get; init; }
    public ObservableCollection<LaneSlotVm> Slots { get; } = new();
}
