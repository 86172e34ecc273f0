namespace AthleticsManager.App.Infrastructure;

using System.IO;
using System.Net.Security;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

using Serilog;

/// <summary>
/// Доверительные корни лицензий, встроенные в образ приложения. Нужны для
/// соединений с серверами, корневых CA которых ОС не знает.
/// </summary>
public static class TrustedRoots
{
    /// <summary>
    /// Loaded once on first use and shared by every connection, so a resource that fails to parse
    /// throws from the first validation rather than at startup.
    /// </summary>
    private static readonly Lazy<X509Certificate2[]> Embedded = new(Load);

    public static IReadOnlyList<X509Certificate2> Certificates => Embedded.Value;

    /// <summary>
    /// Общий разбор результата: один и тот же для продления и обновления.
    /// </summary>
    public static bool Validate(object sender,
        X509Certificate? certificate, X509Chain? chain, SslPolicyErrors errors)
        => Validate(certificate, chain, errors, Certificates, DateTime.Now);

    /// <summary>
    /// Корень может не лежать в системном хранилище, а лежать в цепочке
    /// рядом с сертификатом сервера. Доверяем его только тогда, когда цепочка замкнулась
    /// на сертификат, вшитый в образ, а не на присланный сервером.
    /// </summary>
    public static bool Validate(X509Certificate? certificate, X509Chain? chain,
        SslPolicyErrors errors, IReadOnlyList<X509Certificate2> roots, DateTime now)
    {
        // The system chain already reached a root the OS trusts, so the embedded roots are not
        // consulted.
        if (errors == SslPolicyErrors.None)
        {
            return true;
        }

        // A name mismatch or a missing certificate is never rescued by the embedded roots; only a
        // chain error is retried.
        if (errors != SslPolicyErrors.RemoteCertificateChainErrors || certificate is null)
        {
            return false;
        }

        using var built = new X509Chain();
        built.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
        // Время проверки передаётся снаружи, чтобы тест мог подменить дату.
        // AllowUnknownCertificateAuthority: встроенный корень не лежит в системном
        // хранилище; то, что цепочка замкнулась именно на него, проверяется ниже.
        built.ChainPolicy.VerificationTime = now;
        built.ChainPolicy.VerificationFlags =
            X509VerificationFlags.AllowUnknownCertificateAuthority;
        foreach (var root in roots)
        {
            // The embedded roots go into ExtraStore so the chain can reach them without the system
            // store holding them.
            built.ChainPolicy.ExtraStore.Add(root);
        }

        if (chain is not null)
        {
            foreach (var element in chain.ChainElements)
            {
                // Intermediates sent by the server let the chain be built, but a root sent this
                // way is not accepted unless it equals an embedded one byte for byte.
                built.ChainPolicy.ExtraStore.Add(element.Certificate);
            }
        }

        using var leaf = new X509Certificate2(certificate);
        // Fewer than two elements means the leaf is its own top, and a self-signed server
        // certificate must not pass.
        if (!built.Build(leaf) || built.ChainElements.Count < 2)
        {
            return false;
        }

        var top = built.ChainElements[built.ChainElements.Count - 1].Certificate;
        // Comparing raw bytes rather than subject names means a server root with the same name but
        // a different key is rejected.
        return roots.Any(root => root.RawData.SequenceEqual(top.RawData));
    }

    private static X509Certificate2[] Load()
    {
        var assembly = typeof(TrustedRoots).Assembly;
        // Only resources whose names start with "Roots." are read, in ordinal order, so the list
        // order does not depend on culture.
        return assembly.GetManifestResourceNames()
            .Where(name => name.StartsWith("Roots.", StringComparison.Ordinal))
            .OrderBy(name => name, StringComparer.Ordinal)
            .Select(name =>
            {
                using var stream = assembly.GetManifestResourceStream(name)!;
                using var reader = new StreamReader(stream);
                return FromPem(reader.ReadToEnd());
            })
            .ToArray();
    }

    internal static X509Certificate2 FromPem(string pem)
    {
        // Header and footer lines starting with "-----" are dropped and the rest is joined; Trim
        // also removes the '\r' of CRLF files.
        var base64 = string.Concat(pem.Split('\n').Select(line => line.Trim())
            .Where(line => line.Length > 0 && !line.StartsWith("-----", StringComparison.Ordinal)));
        return new X509Certificate2(Convert.FromBase64String(base64));
    }
}
