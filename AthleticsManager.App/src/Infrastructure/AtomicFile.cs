/*
 * Writes the text to path plus ".tmp" as UTF-8 without a byte-order mark, then replaces the
 * existing file or moves the temp file into place.
 */
using System;
using System.IO;
using System.Text;

namespace AthleticsManager.App.Infrastructure;

public static class AtomicFile
{
    public static void WriteAllText(string path, string text)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path))!);
        var tmp = path + ".tmp";
        File.WriteAllText(tmp, text, new UTF8Encoding(encoderShouldEmitUTF8Identifier: false));
        if (File.Exists(path)) File.Replace(tmp, path, null);
        else File.Move(tmp, path);
    }
}
