/*
 * Records named time points of a piece of work and formats them as one line, such as "Load: 12.5
 * ms | query @ 8.1 ms".
 */
using System.Diagnostics;

namespace Shared.Common.Diagnostics;

/// <summary>
/// Times a piece of work: each Mark records the time since the trace started.
/// </summary>
public class PerfTrace(string name)
{
    private readonly Stopwatch _stopwatch = Stopwatch.StartNew();
    private readonly List<(string Label, TimeSpan Elapsed)> _marks = [];

    public TimeSpan Mark(string label)
    {
        var elapsed = _stopwatch.Elapsed;
        _marks.Add((label, elapsed));
        return elapsed;
    }

    public PerfTraceResult Finish()
    {
        _stopwatch.Stop();
        // The marks are copied, so a later Mark does not change this result; Total stops at the
        // moment Finish runs.
        return new PerfTraceResult(name, _stopwatch.Elapsed, [.. _marks]);
    }
}

public record PerfTraceResult(string Name, TimeSpan Total, List<(string Label, TimeSpan Elapsed)> Marks)
{
    public override string ToString() =>
        $"{Name}: {Total.TotalMilliseconds:0.0} ms" + string.Concat(Marks.Select(m => $" | {m.Label} @ {m.Elapsed.TotalMilliseconds:0.0} ms"));
}
