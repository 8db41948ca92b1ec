using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows;
using ElvoNor.Analytics;
using ElvoNor.Converters;
using ElvoNor.Core.Pipes;
using ElvoNor.Core.Static;
using ElvoNor.Localization;
using ElvoNor.Models.Compatibility;
using ElvoNor.Services;
using ElvoNor.ViewModels;
using Microsoft.Extensions.DependencyInjection;

namespace ElvoNor
{
    /// <summary>Interaction logic for App.xaml</summary>
    public partial class App : Application
    {
        private IServiceProvider _serviceProvider;
        protected override void OnStartup(StartupEventArgs e)
        {
            // Runs before the service provider is built so settings and the display culture are in
            // place before any window or view model is created.
            Init();

            _serviceProvider = ServiceProviderController.CreateServiceProvider();

            // A file association starts the program with the profile or suite to import.
            _serviceProvider.GetRequiredService<MainWindowViewModel>().StartupFile = e.Args.Length > 0 ? e.Args[0] : null;
            _serviceProvider.GetRequiredService<WindowService>()
                .RegisterWindow(_serviceProvider.GetRequiredService<MainWindowViewModel>());

            // Log start of application to analytics
            _serviceProvider.GetRequiredService<IAnalyzer>()
                .TelemetryClient.TrackEvent("Application started");

            // Resolved only so it gets constructed; the instance is not kept.
            _serviceProvider.GetRequiredService<CompatibilityController>();

            // Raises the Startup event only after services and the main window are registered.
            base.OnStartup(e);
        }

        private static void Init()
        {
            // Load initial configuration
            if (!AIO_Registry.Initialized)
                Core.Static.Init.FirstRun();

            // Setup EnumToListArguments converter
            EnumToListConverter.Assembly = typeof(App).Assembly;

            // Set translation language
            if (AIO_Registry.UserLanguage != Language.Default)
            {
                // Every non-default language needs an entry in Mapping; otherwise name stays null
                // and CultureInfo throws.
                LanguageInfo.Mapping.TryGetValue(AIO_Registry.UserLanguage, out string name);
                Resource1.Culture = new CultureInfo(name);
            }
        }
        protected override void OnExit(ExitEventArgs e)
        {
            // Block on a thread-pool task so the awaits in OnQuit do not resume on the UI thread,
            // which is blocked here; awaiting directly would deadlock.
            Task.Run(async () => { await OnQuit().ConfigureAwait(false); }).GetAwaiter().GetResult();
            base.OnExit(e);
        }

        private async Task OnQuit()
        {
            // Track close of app in Application Insights
            _serviceProvider.GetService<IAnalyzer>().TelemetryClient?.TrackEvent("Application closed");

            // Flush any telemetry events saved locally to Microsoft
            await _serviceProvider.GetService<IAnalyzer>().TelemetryClient?.FlushAsync(new System.Threading.CancellationToken());

            // get an instance of background runner
            var bgRunner = _serviceProvider.GetService<IBackgroundRunner>();

            // quit bgWorker
            await bgRunner.SendRequest("AiO_Command_Quit", true);
        }
    }
}
