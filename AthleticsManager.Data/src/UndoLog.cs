using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Dapper;
using Microsoft.Data.Sqlite;

namespace AthleticsManager.Data;

/// <summary>
/// The engine behind the undo/redo stack. Every action the service layer reports as
/// undoable records its own inverse; replaying an action swaps it with the stack it came
/// from, which is exactly what makes undo and redo work.
/// </summary>
public static class UndoLog
{
    /// <summary>
    /// Upper bound on how many undo actions are kept.
    /// </summary>
    public const int MaxActions = 500;

    /// <summary>
    /// (Re)installs the insert, update and delete triggers on every user table.
    /// </summary>
    public static void InstallTriggers(SqliteConnection c, SqliteTransaction tx)
    {
        IEnumerable<string> tables = c.Query<string>("SELECT name FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite_%' ORDER BY name;", null, tx);
        // The undo tables themselves are skipped, or recording a step would trigger further
        // recording.
        foreach (string t in tables.Where(name => !Untracked.Contains(name)).ToList())
        {
            List<string> cols = c.Query<string>(
                "SELECT name FROM pragma_table_info(@table) ORDER BY cid;", new { table = t }, tx).ToList();
            string quotedTable = Quote(t);

            // Dropping first lets this run again after a schema change, so the triggers pick up
            // the current column list.
            c.Execute($"DROP TRIGGER IF EXISTS undo_{t}_insert;", null, tx);
            c.Execute($"DROP TRIGGER IF EXISTS undo_{t}_update;", null, tx);
            c.Execute($"DROP TRIGGER IF EXISTS undo_{t}_delete;", null, tx);

            // Row ids are preserved deliberately, so the inverse of a delete brings a row
            // back under its old id.
            c.Execute($@"
CREATE TRIGGER undo_{t}_insert AFTER INSERT ON {quotedTable} WHEN (SELECT recording FROM undo_state WHERE id = 1) IS NOT NULL
BEGIN
    INSERT INTO undo_step (action_id, sql) VALUES ((SELECT recording FROM undo_state WHERE id = 1), 'DELETE FROM {Escape(quotedTable)} WHERE rowid = ' || new.rowid);
END;", null, tx);

            // quote() renders each old value as an SQL literal, so the stored UPDATE restores it
            // exactly, including NULL and blobs.
            string setClause = string.Join(" || ', ' || ", cols.Select(col => $"'{Escape(Quote(col))} = ' || quote(old.{Quote(col)})"));
            // Only rows with at least one value that really changed are recorded; IS NOT compares
            // NULLs as equal, so a no-op update leaves no step.
            string changed = string.Join(" OR ", cols.Select(col => $"old.{Quote(col)} IS NOT new.{Quote(col)}"));
            c.Execute($@"
CREATE TRIGGER undo_{t}_update AFTER UPDATE ON {quotedTable} WHEN (SELECT recording FROM undo_state WHERE id = 1) IS NOT NULL AND ({changed})
BEGIN
    INSERT INTO undo_step (action_id, sql) VALUES ((SELECT recording FROM undo_state WHERE id = 1),
        'UPDATE {Escape(quotedTable)} SET ' || {setClause} || ' WHERE rowid = ' || new.rowid);
END;", null, tx);

            string columns = string.Join(", ", cols.Select(Quote));
            string values = string.Join(" || ', ' || ", cols.Select(col => $"quote(old.{Quote(col)})"));
            c.Execute($@"
CREATE TRIGGER undo_{t}_delete AFTER DELETE ON {quotedTable} WHEN (SELECT recording FROM undo_state WHERE id = 1) IS NOT NULL
BEGIN
    INSERT INTO undo_step (action_id, sql) VALUES ((SELECT recording FROM undo_state WHERE id = 1),
        'INSERT INTO {Escape(quotedTable)} (rowid, {Escape(columns)}) VALUES (' || old.rowid || ', ' || {values} || ')');
END;", null, tx);
        }
    }

    /// <summary>Opens an action frame and makes it the one the triggers record into.</summary>
    internal static long Begin(SqliteConnection c, SqliteTransaction tx, string description)
    {
        long actionId = CreateAction(c, tx, "undo", description);
        // Triggers read the recording column, so only edits made while this id is set are logged.
        c.Execute("UPDATE undo_state SET recording = @id WHERE id = 1;", new { id = actionId }, tx);
        return actionId;
    }

    /// <summary>Closes the frame; an action that recorded nothing leaves no trace at all.</summary>
    internal static void End(SqliteConnection c, SqliteTransaction tx, long actionId)
    {
        // Recording stops before the count, so the cleanup deletes below are not captured as
        // steps.
        c.Execute("UPDATE undo_state SET recording = NULL WHERE id = 1;", transaction: tx);

        long count = c.ExecuteScalar<long>(
            "SELECT COUNT(*) FROM undo_step WHERE action_id = @actionId;", new { actionId = actionId }, tx);
        // Only an action that recorded no steps is dropped, so Peek never names an edit that
        // changed nothing.
        if (count == 0)
        {
            c.Execute("DELETE FROM undo_action WHERE id = @actionId;", new { actionId = actionId }, tx);
            return;
        }

        // The first edit after an undo severs the redo future - the standard linear history.
        c.Execute("DELETE FROM undo_action WHERE kind = 'redo';", transaction: tx);
        // Keeps only the newest MaxActions undo actions; for example, the 501st action pushes out
        // the oldest one.
        c.Execute(@"DELETE FROM undo_action WHERE kind = 'undo' AND id NOT IN
                    (SELECT id FROM undo_action WHERE kind = 'undo' ORDER BY id DESC LIMIT @max);",
            new { max = MaxActions }, tx);
    }

    /// <summary>What the next undo or redo would name, or null if that stack is empty.</summary>
    public static string Peek(SqliteConnection c, string kind)
        => c.QueryFirstOrDefault<string>(
            "SELECT description FROM undo_action WHERE kind = @kind ORDER BY id DESC LIMIT 1;",
            new { kind = kind });

    internal static string Replay(SqliteConnection c, string kind)
    {
        using SqliteTransaction tx = c.BeginTransaction();
        // Replaying steps one by one can leave foreign keys broken midway, so the check waits
        // until commit.
        c.Execute("PRAGMA defer_foreign_keys = ON;", transaction: tx);

        (long Id, string Description) action = c.QueryFirstOrDefault<(long, string)>(
            "SELECT id, description FROM undo_action WHERE kind = @kind ORDER BY id DESC LIMIT 1;",
            new { kind = kind }, tx);
        // A missing row leaves the description null, which means that stack is empty and nothing
        // is replayed.
        if (action.Description == null) return null;

        // Recording into the *other* kind is what makes this act as a redo.
        long counterpart = CreateAction(c, tx, kind == "undo" ? "redo" : "undo", action.Description);
        // While the steps replay, the triggers record the inverse of each one into the
        // counterpart, so undo yields a redo and redo yields an undo.
        c.Execute("UPDATE undo_state SET recording = @counterpart WHERE id = 1;",
            new { counterpart = counterpart }, tx);

        foreach (string step in c.Query<string>(
            "SELECT sql FROM undo_step WHERE action_id = @Id ORDER BY seq DESC;",
            new { Id = action.Id }, tx).ToList())
        {
            // Steps run newest first (seq DESC), because each stored statement inverts state as it
            // stood after the later steps had run.
            c.Execute(step, transaction: tx);
        }

        c.Execute("UPDATE undo_state SET recording = NULL WHERE id = 1;", transaction: tx);
        // The replayed action is removed inside the same transaction, so it either swaps into the
        // other stack whole or does not move at all.
        c.Execute("DELETE FROM undo_action WHERE id = @Id;", new { Id = action.Id }, tx);
        tx.Commit();
        return action.Description;
    }

    private static long CreateAction(SqliteConnection c, SqliteTransaction tx, string kind, string description)
        => c.ExecuteScalar<long>(
            "INSERT INTO undo_action (kind, description, created_at) VALUES (@kind, @description, @at);" +
            " SELECT last_insert_rowid();",
            new { kind = kind, description = description,
                  at = DateTime.Now.ToString("s", CultureInfo.InvariantCulture) }, tx);

    private static readonly HashSet<string> Untracked = new(new[] { "undo_action", "undo_step", "undo_state" },
                                                                      StringComparer.OrdinalIgnoreCase);

    private static string Quote(string identifier) => "\"" + identifier.Replace("\"", "\"\"") + "\"";
    private static string Escape(string s) => s.Replace("'", "''");
}
