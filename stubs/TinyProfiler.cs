// Replacement for the profiler library, which no registry serves: times nested sections and, with output
// configured, draws them as SVG, a pixel a millisecond, when the outermost ends.
using System.Diagnostics;
using System.Security;
using NiceIO;

namespace Unity.TinyProfiling;

public static class TinyProfiler
{
    static readonly Stopwatch Clock = Stopwatch.StartNew();
    static readonly List<string> Bars = new();
    static int _depth;
    static NPath _outputFile;
    static string _title;

    public static void ConfigureOutput(NPath outputFile, string title)
    {
        _outputFile = outputFile;
        _title = title;
    }

    public static IDisposable Section(string name) => new Timing(name, _depth++, Clock.ElapsedMilliseconds);

    sealed class Timing(string name, int depth, long start) : IDisposable
    {
        public void Dispose()
        {
            var milliseconds = Clock.ElapsedMilliseconds - start;
            Bars.Add($"<g transform=\"translate({start} {20 * depth + 20})\"><rect width=\"{milliseconds}\" height=\"18\" fill=\"#9cf\"/><text y=\"14\">{name} {milliseconds} ms</text></g>");
            if (--_depth == 0 && _outputFile != null)
                File.WriteAllText(_outputFile.ToString(), $"<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"{milliseconds + 200}\" height=\"{20 * Bars.Count + 20}\"><text y=\"15\">{SecurityElement.Escape(_title)}</text>{string.Concat(Bars)}</svg>");
        }
    }
}
