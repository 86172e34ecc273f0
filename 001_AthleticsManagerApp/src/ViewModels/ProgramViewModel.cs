using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using AthleticsManager.App.Services;
using AthleticsManager.Core.Excel;
using AthleticsManager.Core.Models;
using AthleticsManager.Data;
using AthleticsManager.Exchange.EMail;
using AthleticsManager.Data.Operations;
using AthleticsManager.Reports.Rendering;
using AthleticsManager.Reports.Startbooks;
using Microsoft.Win32;

namespace AthleticsManager.App.ViewModels;

/// <summary>A choice entry with display text (used for combos).</summary>
public sealed class Option<T>
{
    public Option(T value, string text)
    {
        Value = value;
        Text = text;
    }

    public T Value { get; }

    public string Text { get; }

    /// <summary>
    /// Combos that show items without a template display Text through this override.
    /// </summary>
    public override string ToString() => Text;
}

/// <summary>Factory for the simple value lists shown in the dialogs.</summary>
public static class Option
{
    /// <summary>
    /// T must be an enum; Enum.GetValues throws for any other struct. Entries follow the enum's
    /// declared value order.
    /// </summary>
    public static IReadOnlyList<Option<T>> All<T>() where T : struct =>
        Enum.GetValues(typeof(T)).Cast<T>().Select(v => new Option<T>(v, Texts.Enum(v))).ToList();
}

/// <summary>One round row of the program view.</summary>
public sealed partial class RoundItemVm : EditableRow
{
    private readonly ProgramViewModel owner;

    /// <summary>
    /// The owner receives the start saves, so a row cannot persist edits without it.
    /// </summary>
    public RoundItemVm(ProgramViewModel owner) => this.owner = owner;

    /// <summary>The DB id of this round.</summary>
    public long RoundId { get; init; }

    [ObservableProperty]
    private long eventId;

    [ObservableProperty]
    private int eventNumber;

    [ObservableProperty]
    private string eventName = "";

    [ObservableProperty]
    private string gender = "";

    [ObservableProperty]
    private string roundName = "";

    [ObservableProperty]
    private int roundNumber;

    private string _date = "";

    /// <summary>Round date (editable, saved together with time).</summary>
    public string Date
    {
        get => _date;
        // Every edit to the date saves the start at once through the owner; Edit is expected to
        // skip the save when the value is unchanged, so the constructor-free initial value "" is
        // never written back.
        set => Edit(ref _date, value, () => owner.SaveStart(this), nameof(Date));
    }

    private string _time = "";

    /// <summary>Round time (editable, saved together with date).</summary>
    public string Time
    {
        get => _time;
        // Time shares the same save as Date, so changing either one persists the combined start of
        // this row.
        set => Edit(ref _time, value, () => owner.SaveStart(this), nameof(Time));
    }

    [ObservableProperty]
    private RoundState state;

    [ObservableProperty]
    private bool hasTies;

    [ObservableProperty]
    private int participants;

    [ObservableProperty]
    private string stateText = "";

    /// <summary>Raw start timestamp for sorting (max value = missing date).</summary>
    [ObservableProperty]
    private DateTime startKey = DateTime.MaxValue;

    [ObservableProperty]
    private bool canSeed;

    [ObservableProperty]
    private bool canClearSeeding;
}
