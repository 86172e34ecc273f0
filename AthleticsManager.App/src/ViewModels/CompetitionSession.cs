#nullable disable
using AthleticsManager.App.Infrastructure;
using AthleticsManager.Core.Marks;
using AthleticsManager.Core.Rules;
using AthleticsManager.Data;
using AthleticsManager.Data.Operations;

using Microsoft.Data.Sqlite;

using Serilog;

namespace AthleticsManager.App.ViewModels;

/// <summary>
/// Открытый файл соревнований и действия над ним: правила, откат, журнал. Каждое действие —
/// запись в файл и журнал; результат сразу перечитывается в данные, из которых строятся экраны.
/// </summary>
public sealed class CompetitionSession : IDisposable
{
    private readonly CompetitionStore _store;
    private readonly IFeedback _feedback;

    /// <summary>
    /// Replaceable so that random draws can be made repeatable by supplying a seeded generator.
    /// </summary>
    public Func<Random> RandomFactory { get; set; } = () => new Random();

    private CompetitionSession(CompetitionStore store, IFeedback feedback)
    {
        _store = store;
        _feedback = feedback;
        // A file that fails to load is closed again, as no session is returned to dispose it.
        try { Data = store.Load(); }
        catch { store.Dispose(); throw; }
        // Input masks read a shared format, so it is set here and after every reload to follow the
        // open file's settings.
        InputMasks.Format = Format;
    }

    /// <summary>Открывает файл соревнований.</summary>
    public static CompetitionSession Open(string path, IFeedback feedback)
        => new(CompetitionStore.Open(path), feedback);

    /// <summary>Путь открытого файла.</summary>
    public string Path => _store.Path;

    public CompetitionData Data { get; private set; }

    /// <summary>
    /// Формат показа результатов текущего файла, из настроек соревнования.
    /// </summary>
    public MarkFormatOptions Format => Data.Competition.Settings.Format;

    public event EventHandler Changed;
    public string UndoDescription => _store.UndoDescription;
    public string RedoDescription => _store.RedoDescription;

    /// <summary>
    /// Выполняет действие с файлом. Возвращает <c>false</c>, если действие отклонено правилами или
    /// файл не записать — ошибка уже показана. Данные перечитываются в любом случае.
    /// </summary>
    public bool Run(string description, Action<StoreWriter> action)
        => Run(description, writer => { action(writer); return true; }, out _);

    /// <summary>
    /// Выполняет действие, возвращающее результат.
    /// </summary>
    public bool Run<T>(string description, Func<StoreWriter, T> action, out T result)
    {
        // On failure the caller receives the default value, together with false.
        result = default;
        try
        {
            result = _store.Execute(description, action);
            // An empty description runs the action without a status message.
            if (description.Length > 0)
                _feedback.Info(string.Format(Resources.Strings.Status_Done, description));
            return true;
        }
        catch (RuleException rule)
        {
            _feedback.Error(Texts.Rule(rule.Violation));
            return false;
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or SqliteException)
        {
            Log.Error(ex, "Действие «{Description}»", description);
            _feedback.Error(ex.Message);
            return false;
        }
        finally
        {
            // Runs on success and failure alike so screens always reflect what is actually in the
            // file, even after a partly applied or rejected action.
            Reload();
        }
    }

    /// <summary>Вычисляет результат действия без записи в журнал.</summary>
    public T Preview<T>(Func<StoreWriter, T> action)
        => _store.Preview(action);

    /// <summary>
    /// Действие над набором записей; отказы собраны в одном сообщении (<see cref="Texts.Batch"/>),
    /// записи в нём называет <c>describe</c>.
    /// </summary>
    public void RunBatch(string description, Func<StoreWriter, BatchResult> action,
        Func<long, string> describe)
    {
        // Nothing is reported here when the action failed, because Run has already shown the
        // error.
        if (!Run(description, action, out var result) || result is null)
            return;

        if (result.Skipped.Count == 0)
            _feedback.Info(string.Format(Resources.Strings.Batch_Done, description, result.Done));
        else
        {
            // Any skipped record turns the whole summary into an error message listing the
            // refusals.
            _feedback.Error(Texts.Batch(description, result, describe));
        }
    }

    public void ReportError(string message) => _feedback.Error(message);
    public void ReportInfo(string message) => _feedback.Info(message);

    public void Undo()
    {
        var description = _store.Undo();
        // A null description means there was nothing to undo, so no message is shown but data is
        // still reloaded.
        if (description is not null)
            _feedback.Info(string.Format(Resources.Strings.Main_Undone, description));
        Reload();
    }

    public void Redo()
    {
        var description = _store.Redo();
        if (description is not null)
            _feedback.Info(string.Format(Resources.Strings.Main_Redone, description));
        Reload();
    }

    public void SaveCopy(string path) => _store.SaveCopy(path);

    /// <summary>
    /// Replaces Data with a fresh load and then notifies listeners, so handlers of Changed always
    /// see the new data and format.
    /// </summary>
    private void Reload()
    {
        Data = _store.Load();
        InputMasks.Format = Format;
        Changed?.Invoke(this, EventArgs.Empty);
    }

    public void Dispose() => _store.Dispose();
}
