/*
 * Builds a machine fingerprint from WMI out of the baseboard serial, BIOS serial, processor ID and
 * system disk serial. GetFingerprint runs the queries only once per instance and returns the same
 * cached object afterwards. Each lookup yields the first non-blank string it finds, or null when
 * WMI throws one of the three caught exception types.
 */
using System.Management;
using System.Runtime.InteropServices;
using AthleticsManager.Licensing;
using Serilog;

namespace AthleticsManager.App.Services;

/// <summary>
/// Снимок отпечатка машины через WMI.
/// </summary>
public sealed class WmiMachineInfo : IMachineInfo
{
    /// <summary>
    /// Stays null until the first GetFingerprint call, then holds its result for the rest of this
    /// object's life.
    /// </summary>
    private MachineFingerprint? _cached;
    public string MachineName => Environment.MachineName;

    public MachineFingerprint GetFingerprint()
    {
        // отпечаток стоит дёргать часто — WMI дорог
        if (_cached is not null) return _cached;

        // A component whose lookup returned null is still passed to With under its key.
        var fp = new MachineFingerprint()
            .With("board", Query("SELECT SerialNumber FROM Win32_BaseBoard", "SerialNumber"))
            .With("bios", Query("SELECT SerialNumber FROM Win32_BIOS", "SerialNumber"))
            .With("cpu", Query("SELECT ProcessorId FROM Win32_Processor", "ProcessorId"))
            .With("disk", SystemDiskSerial());
        return _cached = fp;
    }

    private static string? Query(string wql, string property)
    {
        try
        {
            using var searcher = new ManagementObjectSearcher(wql);
            foreach (ManagementBaseObject obj in searcher.Get())
            {
                using (obj)
                {
                    // Blank values such as "   " move on to the next object, but a value that is
                    // kept is returned untrimmed.
                    if (obj[property] is string value && value.Trim().Length > 0)
                        return value;
                }
            }
        }
        // WMI недоступен (урезанная сборка, запрет политикой) — отпечаток соберётся
        // из тех полей, что есть
        catch (Exception ex) when (
            ex is ManagementException or COMException or UnauthorizedAccessException)
        {
            Log.Warning(ex, "WMI: {Query}", wql);
        }
        // Also reached when no object had a non-blank value.
        return null;
    }

    /// <summary>Серийный номер диска, на котором Windows.</summary>
    private static string? SystemDiskSerial()
    {
        try
        {
            string system = Environment.GetEnvironmentVariable("SystemDrive") ?? "C:";
            // Escapes backslashes and single quotes so the drive name can sit inside the quoted
            // WQL literal; "C:" passes through unchanged.
            system = system.Replace("\\", "\\\\").Replace("'", "\\'");
            using var drive = new ManagementObjectSearcher(
                "ASSOCIATORS OF {Win32_LogicalDisk.DeviceID='" + system + "'} " +
                "WHERE AssocClass=Win32_LogicalDiskToPartition");
            // Goes from the logical disk to its partitions and then to their physical drives,
            // returning the first non-blank drive serial.
            foreach (ManagementObject partition in drive.Get())
            using (partition)
            using (var physical = new ManagementObjectSearcher(
                $"ASSOCIATORS OF {{Win32_DiskPartition.DeviceID='{partition["DeviceID"]}'}} " +
                "WHERE AssocClass=Win32_DiskDriveToDiskPartition"))
            {
                foreach (ManagementObject obj in physical.Get())
                using (obj)
                {
                    if (obj["SerialNumber"] is string value && value.Trim().Length > 0)
                        return value;
                }
            }
        }
        catch (Exception ex) when (
            ex is ManagementException or COMException or UnauthorizedAccessException)
        {
            Log.Warning(ex, "WMI: системный диск");
        }
        return null;
    }
}
