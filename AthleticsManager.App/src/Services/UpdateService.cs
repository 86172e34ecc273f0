using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using AthleticsManager.App.Infrastructure;
using AthleticsManager.App.Resources;
using AthleticsManager.Licensing;
using Serilog;

namespace AthleticsManager.App.Services;

/// <summary>Обновление не установить: проверка подписи/хэша провалилась. Текст — в интерфейс.</summary>
public sealed class UpdateException : Exception
{
    public UpdateException(string message) : base(message) { }
}

/// <summary>
/// Обновление: манифест, подписанный ключом разработчика. Клиент проверяет
/// подпись, скачивает в каталог обновлений, сверяет размер и хэш из манифеста и только
/// потом запускает установщик.
/// </summary>
public sealed class UpdateService
{
    private readonly ILicenseServerClient server;
    private readonly RSA releasePublicKey;
    private readonly AppPaths paths;

    public UpdateService(ILicenseServerClient server, RSA releasePublicKey, AppPaths paths, Version currentVersion)
    {
        this.server = server;
        this.releasePublicKey = releasePublicKey;
        this.paths = paths;
        CurrentVersion = currentVersion;
    }

    public Version CurrentVersion { get; }

    /// <summary>Проверка: null — актуальной нет (или она старее/равна установленной).</summary>
    public async Task<UpdateManifest?> CheckAsync(CancellationToken ct = default)
    {
        var envelope = await server.GetLatestReleaseAsync(ct).ConfigureAwait(false);
        if (envelope is null) return null;

        // The signature is verified before any parsing. A bad signature and an unparsable manifest
        // both throw the same user-facing message.
        byte[] payload = SignedEnvelope.Open(envelope, releasePublicKey)
            ?? throw new UpdateException(Strings.Update_BadSignature);
        var manifest = UpdateManifest.FromBytes(payload) ?? throw new UpdateException(Strings.Update_BadSignature);

        var version = manifest.ParsedVersion;
        // An unparsable version or one equal to the installed version means no update, so the same
        // release is never offered again.
        return version is not null && version > CurrentVersion ? manifest : null;
    }

    /// <summary>Скачивает установщик и сверяет размер и хэш манифеста. Возвращает путь к файлу.</summary>
    public async Task<string> DownloadAsync(UpdateManifest manifest, CancellationToken ct = default)
    {
        // имя файла из манифеста — только имя, без путей
        if (manifest.File != Path.GetFileName(manifest.File))
            throw new UpdateException(Strings.Update_BadFile);

        // The file name was already checked to be a bare name, so the target cannot leave the
        // update directory.
        Directory.CreateDirectory(paths.UpdateDirectory);
        string target = Path.Combine(paths.UpdateDirectory, manifest.File);
        try
        {
            await server.DownloadAsync(manifest.File, target, ct).ConfigureAwait(false);
        }
        catch
        {
            // A download broken off leaves no partial installer behind.
            if (File.Exists(target)) File.Delete(target);
            throw;
        }

        var info = new FileInfo(target);
        string hash;
        using (var sha = SHA256.Create()) using (var stream = info.OpenRead())
        {
            // Lowercase hex with no dashes, 64 characters for SHA-256. The comparison below
            // ignores case anyway.
            hash = BitConverter.ToString(sha.ComputeHash(stream)).Replace("-", "").ToLowerInvariant();
        }

        // Size and hash must both match. On mismatch the file is deleted so a bad installer is not
        // left for a later launch.
        if (info.Length != manifest.Size
            || !string.Equals(hash, manifest.Sha256, StringComparison.OrdinalIgnoreCase))
        {
            File.Delete(target);
            throw new UpdateException(Strings.Update_BadFile);
        }
        return target;
    }

    /// <summary>
    /// Запускает установщик и сразу отдаёт приложение ему: установщик перезаписывает
    /// файлы, которыми это приложение пользуется.
    /// </summary>
    public static void LaunchInstaller(string installerPath)
    {
        Log.Information("Запуск установщика обновления {Path}", installerPath);
        // The installer is started directly rather than through the shell, with its own folder as
        // the working directory. The caller is expected to exit so the installer can overwrite the
        // app's files.
        Process.Start(new ProcessStartInfo(installerPath,
            "/VERYSILENT /SUPPRESSMSGBOXES /NORESTART /UPDATE=1")
        {
            UseShellExecute = false,
            WorkingDirectory = Path.GetDirectoryName(installerPath)!
        });
    }
}
