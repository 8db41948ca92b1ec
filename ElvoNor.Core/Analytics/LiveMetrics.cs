using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Extensibility;

namespace ElvoNor.Analytics
{
    /// <summary>
    /// Telemetry client on a configuration of its own, disabled when the user turned telemetry off.
    /// No connection string is set, so no event is sent or kept.
    /// </summary>
    public class LiveMetrics : IAnalyzer
    {
        public LiveMetrics(bool telemetryMode, ITelemetryInitializer telemetryInitializer)
        {
            var configuration = new TelemetryConfiguration { DisableTelemetry = !telemetryMode };
            configuration.TelemetryInitializers.Add(telemetryInitializer);
            TelemetryClient = new TelemetryClient(configuration);
        }

        public TelemetryClient TelemetryClient { get; }
    }
}
