/*
 * Builds RSA public keys from JSON stored as manifest resources in this assembly. Each call reads
 * the resource again, and a missing resource throws InvalidOperationException.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using AthleticsManager.Licensing;

namespace AthleticsManager.App.Infrastructure;

public static class EmbeddedKeys
{
    public static RSA License() => Load("Keys.license.public.json");
    public static RSA Release() => Load("Keys.release.public.json");

    private static RSA Load(string name)
    {
        using var stream = typeof(EmbeddedKeys).Assembly.GetManifestResourceStream(name)
                           ?? throw new InvalidOperationException($"Нет встроенного ключа {name}.");
        using var reader = new StreamReader(stream);
        return RsaKeys.Import(reader.ReadToEnd());
    }
}
