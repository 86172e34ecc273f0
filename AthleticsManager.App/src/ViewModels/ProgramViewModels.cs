/*
 * Small contracts shared by view models: draggable rows identified by a long id, user messages,
 * and navigation to an athlete or a round tab, plus section, tab and result-kind enumerations.
 */
namespace AthleticsManager.App.ViewModels;

/// <summary>Строка, которую можно перетаскивать.</summary>
public interface IDragItem
{
    long DragId { get; }
}

/// <summary>Сообщения пользователю.</summary>
public interface IFeedback
{
    void Info(string message);

    void Error(string message);
}

/// <summary>Переходы между разделами.</summary>
public interface INavigator
{
    void ShowAthlete(long athleteId);

    void ShowRound(long roundId, ProgramTab tab);
}

public enum MainSection { Competition, Program, Athletes, TeamScores, Protocols }

public enum ProgramTab { Parameters, Entries, Seeding, Results, Standings }

public enum ResultKind { Track, Horizontal, Vertical }
