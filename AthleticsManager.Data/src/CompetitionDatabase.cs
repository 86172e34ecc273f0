using Dapper;
using Microsoft.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace AthleticsManager.Data
{
    /// <summary>
    /// Файл соревнования — SQLite. Открытие подключает внешние ключи, сверяет версию формата и
    /// поднимает файл на последнюю: скрипты-ресурсы <c>Migrations.{номер}_{задача}.sql</c> применяются по одному,
    /// каждый в своей транзакции, счетчик версии — <c>PRAGMA user_version</c>. Новый — пустой файл
    /// сразу с последней.
    /// 
    /// Перед поднятием существующего файла пишется резервная копия (<c>VACUUM INTO</c>).
    /// </summary>
    public static class CompetitionDatabase
    {
        private const string ResourcePrefix = "Migrations.";

        /// <summary>
        /// The script list is built once, on first use. If it fails, Lazy caches the exception and
        /// every later Open throws it again.
        /// </summary>
        private static readonly Lazy<IReadOnlyList<(int Version, string Resource)>> Scripts
            = new Lazy<IReadOnlyList<(int, string)>>(LoadScriptList);

        /// <summary>Версия формата файла, которую знает это приложение (= номер последнего скрипта).</summary>
        public static int LatestVersion => Scripts.Value.Count == 0 ? 0 : Scripts.Value[Scripts.Value.Count - 1].Version;

        /// <summary>Открывает файл соревнования, поднимает до <see cref="LatestVersion"/>.</summary>
        public static SqliteConnection Open(string path)
        {
            // A zero-length file counts as new, so it gets every script and no backup.
            bool existed = File.Exists(path) && new FileInfo(path).Length > 0;
            var connection = Connect(path);
            try
            {
                Migrate(connection, path, existed);
                return connection;
            }
            catch
            {
                // The connection is disposed before rethrowing. Pooling is off, so nothing keeps
                // the file open after a failed open.
                connection.Dispose();
                throw;
            }
        }

        /// <summary>Подключение без проверки версии.</summary>
        public static SqliteConnection Connect(string path)
        {
            var connection = new SqliteConnection(new SqliteConnectionStringBuilder
            {
                DataSource = path,
                Mode = SqliteOpenMode.ReadWriteCreate,
                ForeignKeys = true,
                Pooling = false, // файл перекладывается пользователем (КОПИРОВАТЬ и т. п.) — пул не должен его держать
            }.ToString());
            connection.Open();
            return connection;
        }

        /// <summary>
        /// A freshly created database reports 0, so it runs every script starting from 1.
        /// </summary>
        public static int GetVersion(SqliteConnection connection)
            => connection.ExecuteScalar<int>("PRAGMA user_version;");

        private static void Migrate(SqliteConnection connection, string path, bool existed)
        {
            int version = GetVersion(connection);
            // The version check comes before any write, so a file from a newer version is left
            // untouched.
            if (version > LatestVersion) throw new NewerFileVersionException(version, LatestVersion);

            if (version == LatestVersion)
            {
                // Запись правки, оборванная сбоем прошлого сеанса, сбрасывается
                connection.Execute("UPDATE undo_state SET recording = NULL WHERE id = 1 AND recording IS NOT NULL;");
                return;
            }
            // бэкап — только перед реальным подъемом существующего непустого файла
            if (existed) BackupBeforeMigration(connection, path, version);

            foreach (var step in Scripts.Value)
            {
                // The list is sorted and numbered consecutively from 1, so a file at version 3
                // runs scripts 4 up to LatestVersion.
                if (step.Version <= version) continue;
                using (var transaction = connection.BeginTransaction())
                {
                    connection.Execute(ReadScript(step.Resource), transaction: transaction);
                    // триггеры журнала отката ставятся на схему последней версии
                    if (step.Version == LatestVersion) UndoLog.InstallTriggers(connection, transaction);
                    // The version counter is set inside the step's transaction. A failing script
                    // rolls back both the schema and the counter, and the next open retries the
                    // same step.
                    connection.Execute($"PRAGMA user_version = {step.Version};", transaction: transaction);
                    transaction.Commit();
                }
            }
        }

        private static void BackupBeforeMigration(SqliteConnection connection, string path, int version)
        {
            // The backup name is the original path plus the old version and a local timestamp to
            // the second, e.g. ".v3-" then the timestamp and ".bak".
            string backup = $"{path}.v{version}-{DateTime.Now:yyyyMMdd-HHmmss}.bak";
            connection.Execute("VACUUM INTO @backup;", new { backup });
        }

        /// <summary>Скрипты лежат ресурсами <c>Migrations.{номер}_{задача}.sql</c> — рядом с библиотекой, без копирования в выход и без путей на машине сборки.</summary>
        private static IReadOnlyList<(int Version, string Resource)> LoadScriptList()
        {
            var list = new List<(int Version, string Resource)>();
            foreach (string resource in typeof(CompetitionDatabase).Assembly.GetManifestResourceNames())
            {
                if (!resource.StartsWith(ResourcePrefix, StringComparison.Ordinal)) continue;
                string name = resource.Substring(ResourcePrefix.Length);
                int underscore = name.IndexOf('_');
                // A name with nothing before the underscore, or a non-numeric prefix, makes the
                // whole script list fail.
                if (underscore <= 0 || !int.TryParse(name.Substring(0, underscore), out int version))
                    throw new InvalidOperationException("Неверное имя скрипта миграции: " + name);
                list.Add((version, resource));
            }
            list.Sort((a, b) => a.Version.CompareTo(b.Version));
            // A gap or a duplicate number fails here. For example, versions 1, 2, 4 throw at index
            // 2.
            for (int i = 0; i < list.Count; i++)
                if (list[i].Version != i + 1) throw new InvalidOperationException("Номера скриптов миграций должны идти подряд с 1.");
            return list;
        }

        private static string ReadScript(string resourceName)
        {
            using (var stream = typeof(CompetitionDatabase).Assembly.GetManifestResourceStream(resourceName))
            using (var reader = new StreamReader(stream))
                return reader.ReadToEnd();
        }
    }

    /// <summary>Файл собран более новой версией приложения — открывать нельзя, чтобы не испортить его старой.</summary>
    public sealed class NewerFileVersionException : Exception
    {
        public NewerFileVersionException(int fileVersion, int supportedVersion)
            : base($"Файл создан более новой версией программы (версия формата {fileVersion}, поддерживается до {supportedVersion}).")
        {
            FileVersion = fileVersion;
            SupportedVersion = supportedVersion;
        }

        public int FileVersion { get; }
        public int SupportedVersion { get; }
    }
}
