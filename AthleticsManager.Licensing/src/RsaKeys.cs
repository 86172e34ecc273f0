/*
 * Creates, loads and saves RSA keys as JSON Web Key text. Generate gets a 3072-bit key from
 * CreateForGeneration, checks its real length, and serializes the same parameters twice: once with
 * only the public fields, once with the private ones too. Import reads that JSON back through the
 * same KeyFile class, so field names match in both directions.
 */
using System;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace AthleticsManager.Licensing
{
    /// <summary>
    /// Формат ключей — JSON Web Key (RFC 7517) для RSA.
    /// </summary>
    public static class RsaKeys
    {
        public const int KeySizeBits = 3072;

        public static (string publicKeyJson, string privateKeyJson) Generate()
        {
            using RSA rsa = CreateForGeneration();
            // Exporting with true fills D, P, Q, DP, DQ and InverseQ, which the private
            // serialization needs. A 3072-bit modulus is 384 bytes (384 × 8 = 3072). A 2048-bit
            // key would be 256 bytes and fail the check.
            RSAParameters p = rsa.ExportParameters(true);
            // Проверяем размер: провайдер может выдать ключ другой длины без ошибки.
            if (p.Modulus.Length * 8 != KeySizeBits)
                throw new CryptographicException(
                    $"Создан ключ длиной {p.Modulus.Length * 8} бит вместо {KeySizeBits}.");
            return (Serialize(p, false), Serialize(p, true));
        }

        /// <summary>
        /// Если RSA.Create() не принял нужный KeySize или вернул RSACryptoServiceProvider —
        /// отбрасываем его и создаём RSACryptoServiceProvider с явным размером ключа.
        /// </summary>
        private static RSA CreateForGeneration()
        {
            RSA rsa = RSA.Create();
            rsa.KeySize = KeySizeBits;
            if (rsa.KeySize == KeySizeBits && rsa is not RSACryptoServiceProvider)
                return rsa;
            rsa.Dispose();
            return new RSACryptoServiceProvider(KeySizeBits);
        }

        public static RSA Import(string json)
        {
            KeyFile k = JsonSerializer.Deserialize<KeyFile>(json) ?? throw new FormatException("Пустой файл ключа.");
            // If "kty" is missing from the file, the property keeps its default "RSA" and the
            // check passes.
            if (k.Kty != "RSA") throw new FormatException("Ожидается ключ RSA.");
            var p = new RSAParameters
            {
                Modulus = Base64Url.Decode(k.N),
                Exponent = Base64Url.Decode(k.E),
            };
            // Only the presence of "d" decides whether this is a private key. When it is present,
            // p, q, dp, dq and qi are decoded as well, so a private key file must contain all six.
            if (k.D != null)
            {
                p.D = Base64Url.Decode(k.D);
                p.P = Base64Url.Decode(k.P!);
                p.Q = Base64Url.Decode(k.Q!);
                p.DP = Base64Url.Decode(k.DP!);
                p.DQ = Base64Url.Decode(k.DQ!);
                p.InverseQ = Base64Url.Decode(k.QI!);
            }
            // The caller receives a new RSA instance and is responsible for disposing it.
            RSA rsa = RSA.Create();
            rsa.ImportParameters(p);
            return rsa;
        }

        public static string ExportPublic(RSA rsa) => Serialize(rsa.ExportParameters(false), false);

        private static string Serialize(RSAParameters p, bool includePrivate)
        {
            // Without includePrivate the six private fields stay null, and WhenWritingNull leaves
            // them out of the output.
            var k = new KeyFile { N = Base64Url.Encode(p.Modulus), E = Base64Url.Encode(p.Exponent) };
            if (includePrivate)
            {
                k.D = Base64Url.Encode(p.D);
                k.P = Base64Url.Encode(p.P);
                k.Q = Base64Url.Encode(p.Q);
                k.DP = Base64Url.Encode(p.DP);
                k.DQ = Base64Url.Encode(p.DQ);
                k.QI = Base64Url.Encode(p.InverseQ);
            }
            return JsonSerializer.Serialize(k, new JsonSerializerOptions
            {
                WriteIndented = true,
                DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
            });
        }

        /// <summary>
        /// The property names follow JWK member names. Kty defaults to "RSA", so every serialized
        /// file includes it.
        /// </summary>
        private sealed class KeyFile
        {
            [JsonPropertyName("kty")] public string Kty { get; set; } = "RSA";
            [JsonPropertyName("n")] public string N { get; set; } = "";
            [JsonPropertyName("e")] public string E { get; set; } = "";
            [JsonPropertyName("d")] public string? D { get; set; }
            [JsonPropertyName("p")] public string? P { get; set; }
            [JsonPropertyName("q")] public string? Q { get; set; }
            [JsonPropertyName("dp")] public string? DP { get; set; }
            [JsonPropertyName("dq")] public string? DQ { get; set; }
            [JsonPropertyName("qi")] public string? QI { get; set; }
        }
    }
}
