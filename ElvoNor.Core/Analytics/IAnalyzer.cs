using Microsoft.ApplicationInsights;

namespace ElvoNor.Analytics
{
    /// <summary>
    /// Gives the app's telemetry client to everything that tracks events.
    /// </summary>
    public interface IAnalyzer
    {
        TelemetryClient TelemetryClient { get; }
    }
}
