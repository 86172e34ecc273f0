/*
 * Converts between bytes and text for files, guessing the input encoding and writing output
 * through a temporary file. Decode tries byte order marks, then a UTF-16 pattern, then strict
 * UTF-8, with code page 1251 as the fallback, and reports which one it chose.
 */
using System;
using System.Text;

namespace AthleticsManager.Exchange.Text;

public static class TextFile {
    // Code page 1251 is not built into .NET; its provider is registered once, before first use.
    static TextFile() => Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

    /// <summary>
    /// Code page 1251, made available to Encoding.GetEncoding by the static constructor.
    /// </summary>
    public static Encoding Windows1251 => Encoding.GetEncoding(1251);

    public static Encoding Utf8Bom { get; } = new UTF8Encoding(true);
    public static Encoding Utf16 { get; } = new UnicodeEncoding(bigEndian: false, byteOrderMark: true);

    public static string Read(string path) => Decode(System.IO.File.ReadAllBytes(path));

    public static string Decode(byte[] bytes) => Decode(bytes, out _);

    /// The encoding determined by inspecting the bytes.
    public static string Decode(byte[] bytes, out Encoding encoding) {
        if (bytes.Length >= 3 && bytes[0] == 0xef && bytes[1] == 0xbb && bytes[2] == 0xbf) {
            encoding = Encoding.UTF8;
            return Encoding.UTF8.GetString(bytes, 3, bytes.Length - 3);
        }
        if (bytes.Length >= 2 && bytes[0] == 0xff && bytes[1] == 0xfe) {
            encoding = Encoding.Unicode;
            return Encoding.Unicode.GetString(bytes, 2, bytes.Length - 2);
        }
        if (bytes.Length >= 2 && bytes[0] == 0xfe && bytes[1] == 0xff) {
            encoding = Encoding.BigEndianUnicode;
            return Encoding.BigEndianUnicode.GetString(bytes, 2, bytes.Length - 2);
        }
        // With no byte order mark, zero bytes at offsets 1 and 3 after a non-zero first byte match
        // ASCII-range text in little-endian UTF-16.
        if (bytes.Length >= 4 && bytes[1] == 0 && bytes[3] == 0 && bytes[0] != 0) {
            encoding = Encoding.Unicode;
            return Encoding.Unicode.GetString(bytes);
        }
        try {
            // Strict decoding throws on any invalid sequence, so text that is not UTF-8 falls back
            // to 1251 instead of gaining replacement characters. Pure ASCII passes as UTF-8.
            var s = new UTF8Encoding(false, throwOnInvalidBytes: true).GetString(bytes);
            encoding = Encoding.UTF8;
            return s;
        } catch (DecoderFallbackException) {
            encoding = Windows1251;
            return Windows1251.GetString(bytes);
        }
    }

    public static void Write(string path, string text, Encoding encoding) {
        var tmp = path + ".tmp";
        System.IO.File.WriteAllText(tmp, text, encoding);
        // The text is first written to a .tmp file beside the target, which then replaces or
        // becomes the target with no backup kept, so a failed write leaves the old file untouched.
        if (System.IO.File.Exists(path)) System.IO.File.Replace(tmp, path, null);
        else System.IO.File.Move(tmp, path);
    }
}
