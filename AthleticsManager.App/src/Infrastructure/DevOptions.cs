/*
 * Turns command-line arguments into a file to open and snapshot options; the AM_OFFSCREEN variable
 * turns on Offscreen only when it is exactly "1".
 */
using System;

namespace AthleticsManager.App.Infrastructure;

public sealed class DevOptions
{
    public string FileToOpen { get; private set; } = null;
    public int SnapshotDelayMs { get; private set; } = 1500;
    public bool Offscreen { get; private set; } = false;
    public string SnapshotDirectory { get; private set; }

    public static DevOptions Parse(string[] args)
    {
        var opts = new DevOptions { Offscreen = Environment.GetEnvironmentVariable("AM_OFFSCREEN") == "1" };
        for (var i = 0; i < args.Length; i++)
        {
            // A flag given last with no value after it falls through every branch and is ignored.
            // An unparsable delay is still consumed and leaves the 1500 ms default.
            if (args[i] == "--snapshot" && i + 1 < args.Length)
                opts.SnapshotDirectory = args[++i];
            else if (args[i] == "--snapshot-delay" && i + 1 < args.Length)
            {
                if (int.TryParse(args[++i], out var ms))
                    opts.SnapshotDelayMs = ms;
            }
            //positional file: the first one wins
            else if (!args[i].StartsWith("--", StringComparison.Ordinal) && opts.FileToOpen == null)
                opts.FileToOpen = args[i];
        }
        return opts;
    }
}
