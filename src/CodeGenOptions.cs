/*
 * Holds global code-generation settings set through [ProgramOptions], and a conversion time in
 * milliseconds that WriteStats prints as one line.
 */
using Unity.Options;

namespace Unity.IL2CPP;

[ProgramOptions]
public static class CodeGenOptions
{
    public static bool EnableStats;

    public static void SetToDefaults() => EnableStats = false;
}

public static class Stats
{
    public static long ConversionMilliseconds;

    public static void WriteStats(TextWriter writer) => writer.WriteLine("Conversion: " + ConversionMilliseconds + " ms");
}
