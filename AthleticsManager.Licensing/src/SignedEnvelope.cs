using System;
using System.Security.Cryptography;

namespace AthleticsManager.Licensing
{
    /// <summary>
    /// Формат: base64url(payload) + "." + base64url(подпись).
    /// Подписываем именно те байты, что отдаём, — никакой пересериализации.
    /// </summary>
    public static class SignedEnvelope
    {
        public static string Sign(byte[] payload, RSA privateKey)
        {
            // Fixed to SHA-256 with PKCS#1 v1.5 padding; Open must use the same pair or every
            // signature fails to verify.
            byte[] sig = privateKey.SignData(payload, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            return Base64Url.Encode(payload) + "." + Base64Url.Encode(sig);
        }

        // Почему возвращаем null, а не бросаем: любой мусор на входе
        // это просто «ничего не подтверждено».
        public static byte[]? Open(string envelope, RSA publicKey)
        {
            string s = envelope.Trim();
            int dot = s.IndexOf('.');
            // Requires exactly one dot and a non-empty payload part, so "a.b.c" and ".sig" return
            // null before any decoding.
            if (dot <= 0 || dot != s.LastIndexOf('.')) return null;
            try
            {
                byte[] payload = Base64Url.Decode(s.Substring(0, dot));
                byte[] sig = Base64Url.Decode(s.Substring(dot + 1));
                bool ok = publicKey.VerifyData(payload, sig, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                return ok ? payload : null;
            }
            catch (FormatException) { return null; }
            catch (CryptographicException) { return null; }
        }
    }
}
