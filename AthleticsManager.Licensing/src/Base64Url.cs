/*
 * Converts bytes to and from unpadded base64url text; Decode reverses Encode's character swaps and
 * puts back the '=' padding that Encode trimmed.
 */
namespace AthleticsManager.Licensing;

/// <summary>Base64url без паддинга: "+" → "-", "/" → "_", хвостовые "=" выкидываются.</summary>
public static class Base64Url
{
    public static string Encode(byte[] data) =>
        Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');

    public static byte[] Decode(string text)
    {
        var padded = text.Replace('-', '+').Replace('_', '/');
        // A remainder of 1 can never come out of Encode, so it is rejected. For example, a
        // 6-character input gets "==" to reach 8.
        switch (padded.Length % 4)
        {
            case 2:
                padded += "==";
                break;
            case 3:
                padded += "=";
                break;
            case 1:
                throw new FormatException("Неверная длина строки base64url.");
        }

        return Convert.FromBase64String(padded);
    }
}
