using System.Reflection;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.Extensibility;

namespace ElvoNor.Analytics
{
    /// <summary>
    /// Names every telemetry item after the program that sent it.
    /// </summary>
    public class CloudRoleNameTelemetryInitializer : ITelemetryInitializer
    {
        public void Initialize(ITelemetry telemetry)
        {
            telemetry.Context.Cloud.RoleName = Assembly.GetEntryAssembly()?.GetName().Name;
        }
    }
}
