using System.Security.Cryptography;
using System.Text;

namespace AthleticsManager.Licensing;

/// <summary>
/// Ключ продукта: 20 символов из 31-символьного алфавита, разбитых на группы по пять:
/// <c>XXXXX-XXXXX-XXXXX-XXXXX</c>. Из алфавита выброшены 0, 1, I, L, O — их легко спутать.
/// </summary>
public static class ProductKey
{
    public const string Alphabet = "23456789ABCDEFGHJKMNPQRSTUVWXYZ";
    public const int Length = 20;
    private const int GroupSize = 5;

    public static string Generate()
    {
        // A one-byte buffer means one random byte per attempt; rejected bytes are simply drawn
        // again.
        var chars = new char[Length];
        var buffer = new byte[1];

        using var random = RandomNumberGenerator.Create();
        for (var i = 0; i < Length;)
        {
            random.GetBytes(buffer);

            // Обычное buffer % n — неравномерность смещением: 256 не делится на 31, первые значения встречались бы чаще.
            // Отбрасываем значения от 248 и выше, иначе часть символов выдавалась бы чаще остальных.
            const int limit = 256 - 256 % 31; // 248
            if (buffer[0] >= limit)
            {
                continue;
            }

            // 248 is 8×31, so every character gets exactly 8 byte values.
            chars[i++] = Alphabet[buffer[0] % Alphabet.Length];
        }

        return Format(new string(chars));
    }

    /// <summary>Возвращает ключ к каноническому виду, <c>null</c> — если строка заведомо не наш ключ.</summary>
    public static string? Normalize(string? input)
    {
        if (input is null)
        {
            return null;
        }

        var sb = new StringBuilder(Length);
        foreach (var ch in input)
        {
            // Dashes and whitespace are skipped anywhere, so "abcde fghjk…" and unbroken input
            // normalize the same way.
            if (ch == '-' || char.IsWhiteSpace(ch))
            {
                continue;
            }

            var upper = char.ToUpperInvariant(ch);
            // A single character outside the alphabet, such as O or 1, rejects the whole string
            // rather than being corrected.
            if (Alphabet.IndexOf(upper) < 0)
            {
                return null;
            }

            sb.Append(upper);
        }

        // Anything shorter or longer than 20 valid characters gives null.
        return sb.Length == Length ? Format(sb.ToString()) : null;
    }

    private static string Format(string raw)
    {
        // 20 characters plus room for the dashes; the result is 23 characters, with 3 dashes.
        var sb = new StringBuilder(Length + Length / GroupSize);
        for (var i = 0; i < raw.Length; i++)
        {
            if (i > 0 && i % GroupSize == 0)
            {
                sb.Append('-');
            }

            sb.Append(raw[i]);
        }

        return sb.ToString();
    }
}
