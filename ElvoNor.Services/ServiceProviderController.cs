/*
 * Builds the dependency injection containers for the app and for tests. CreateServiceProvider
 * fills the shared static collection with real singletons, typed HTTP clients with retry policies
 * and transient progress types, then builds a provider from it. The two mock builders first swap
 * in a fresh collection and register a smaller set, using mock information, license and
 * background-runner types where chosen. All three methods write to the same _services field, so
 * what a later call builds depends on which of them ran before.
 */
using System;
using ElvoNor.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using MahApps.Metro.Controls.Dialogs;
using ElvoNor.Core;
using System.Net.Http;
using Polly;
using Polly.Timeout;
using Microsoft.Extensions.Http;
using ElvoNor.Models.Rennerel;
using ElvoNor.Models.Beta;
using ElvoNor.Models.Development;
using ElvoNor.Models.ZentalioTools;
using ElvoNor.Analytics;
using ElvoNor.Models.Compatibility;
using ElvoNor.Core.Pipes;
using ElvoNor.Models.GameInfo;
using ElvoNor.Models.Updater;
using ElvoNor.Core.Web;
using ElvoNor.Core.Web.Services;
using Microsoft.ApplicationInsights.Extensibility;
using ElvoNor.Models.Workspace;
using ElvoNor.Models.Progress;

namespace ElvoNor.Services
{
    public static class ServiceProviderController
    {
        /// <summary>
        /// The mock builders replace this collection, while CreateServiceProvider only adds to
        /// whatever it already holds.
        /// </summary>
        private static IServiceCollection _services = new ServiceCollection();

        /// <summary>
        /// Registrations already in the collection are kept, and when a service type is registered
        /// twice a single resolve returns the later one.
        /// </summary>
        public static IServiceProvider CreateServiceProvider()
        {
            AddSingletons();
            AddWebClients();
            AddTransients();
            return _services.BuildServiceProvider();
        }

        private static void AddTransients()
        {
            // A new Progress and a new ProgressViewModel are created on each resolve, so callers
            // do not share progress state.
            _services.AddTransient<IProgress, Progress>();
            _services.AddTransient<ProgressViewModel>();
        }

        private static void AddSingletons()
        {
            //Services Singletons
            _services.AddSingleton<HttpRequestController>();
            _services.AddSingleton<RennerelStore>();
            _services.AddSingleton<UpdateController>();

            _services.AddSingleton<IRennerelInformation, RennerelInformation>();
            _services.AddSingleton<IRennerelLicense, RennerelLicense>();
            _services.AddSingleton<IBetaInformation, BetaInformation>();
            _services.AddSingleton<IDevelopmentInformation, DevelopmentInformation>();
            _services.AddSingleton<Models.Debug.DebugInformation>();
            _services.AddSingleton<IUpdateInformation, UpdateInformation>();
            _services.AddSingleton<IZentalioToolsInstallProfile, ZentalioToolsInstallProfile>();

            //ViewModel Singletons
            _services.AddSingleton<IDialogCoordinator, DialogCoordinator>();
            _services.AddSingleton<WindowService>();
            _services.AddSingleton<MainWindowViewModel>();
            _services.AddSingleton<CustomProfileViewModel>();
            _services.AddSingleton<WorkspaceManagerViewModel>();
            _services.AddSingleton<ITelemetryInitializer, CloudRoleNameTelemetryInitializer>();
            // The factory runs on the first resolve of IAnalyzer, not at registration, and its
            // result is then kept for the provider's lifetime.
            _services.AddSingleton<IAnalyzer, LiveMetrics>(CreateLiveMetrics);

            //Models Singletons
            _services.AddSingleton<CompatibilityController, CompatibilityController>();
            _services.AddSingleton<IBackgroundRunner, BackgroundRunner>();
            _services.AddSingleton<ActionB>();
            _services.AddSingleton<IGameInfo, GameInfo>();
            _services.AddSingleton<AssemblyLoader>();
            _services.AddSingleton<Workspace>();

            //Other Singletons
            _services.AddSingleton<UpdateInformationViewModel>();
        }

        private static void AddWebClients()
        {
            // Each typed client gets its HttpClient from the factory. The transient error policy
            // covers HttpRequestException, 5xx and 408 responses. The retry number is ignored and
            // the wait is 10 s each time, so a failing call makes up to 4 attempts with 30 s of
            // waiting before the last error surfaces.
            _services.AddHttpClient<RennerelZentalioWebService>().AddTransientHttpErrorPolicy(policyBuilder => policyBuilder.WaitAndRetryAsync(3, retryNumber => TimeSpan.FromSeconds(10)));

            _services.AddHttpClient<RennerelMarketWebService>().AddTransientHttpErrorPolicy(policyBuilder => policyBuilder.WaitAndRetryAsync(3, retryNumber => TimeSpan.FromSeconds(10)));

            _services.AddHttpClient<MicrosoftWebService>().AddTransientHttpErrorPolicy(policyBuilder => policyBuilder.WaitAndRetryAsync(3, retryNumber => TimeSpan.FromSeconds(10)));

            _services.AddHttpClient<ZentalioCDNWebService>().AddTransientHttpErrorPolicy(policyBuilder => policyBuilder.WaitAndRetryAsync(3, retryNumber => TimeSpan.FromSeconds(10)));

            _services.AddHttpClient<ZentalioBetaCDNWebService>().AddTransientHttpErrorPolicy(policyBuilder => policyBuilder.WaitAndRetryAsync(3, retryNumber => TimeSpan.FromSeconds(10)));
        }

        /// <summary>
        /// The provider argument is unused. The telemetry mode is read from AIO_Registry when
        /// IAnalyzer is first resolved. A new CloudRoleNameTelemetryInitializer is built here
        /// instead of using the one registered as ITelemetryInitializer, so the two are separate
        /// instances.
        /// </summary>
        private static LiveMetrics CreateLiveMetrics(IServiceProvider serviceProvider)
        {
            return new LiveMetrics(Core.Static.AIO_Registry.TelemetryMode, new CloudRoleNameTelemetryInitializer());
        }

        public static IServiceProvider CreateMockServiceProvider()
        {
            // Starting from a new collection drops anything a prior call registered.
            _services = new ServiceCollection();

            //Services Singletons
            _services.AddSingleton<IRennerelInformation, RennerelInformationMock>();
            _services.AddSingleton<IRennerelLicense, RennerelLicenseMock>();
            _services.AddSingleton<IBetaInformation, BetaInformationMock>();
            _services.AddSingleton<IDevelopmentInformation, DevelopmentInformationMock>();
            // Unlike the neighbouring registrations, update information and the install profile
            // use the real types.
            _services.AddSingleton<IUpdateInformation, UpdateInformation>();
            _services.AddSingleton<IZentalioToolsInstallProfile, ZentalioToolsInstallProfile>();

            //ViewModel Singletons
            _services.AddSingleton<IDialogCoordinator, DialogCoordinator>();
            // Even in the mock setup the analyzer is the real LiveMetrics, so it still reads the
            // telemetry mode from the registry.
            _services.AddSingleton<IAnalyzer, LiveMetrics>(CreateLiveMetrics); 

            //Models Singletons
            _services.AddSingleton<CompatibilityController, CompatibilityController>();
            _services.AddSingleton<ActionB, ActionB>();
            // A scoped service resolved straight from the root provider is created once and kept
            // there, so it acts like a singleton unless callers create a scope.
            _services.AddScoped<MainWindowViewModel>();

            _services.AddSingleton<IBackgroundRunner, BackgroundRunnerMock>();
            _services.AddSingleton<AssemblyLoader>();

            return _services.BuildServiceProvider();
        }

        public static IServiceProvider CreateMockServiceProviderWithBackgroundRunner()
        {
            _services = new ServiceCollection();

            //Services Singletons
            _services.AddSingleton<IRennerelInformation, RennerelInformationMock>();
            _services.AddSingleton<IRennerelLicense, RennerelLicenseMock>();
            _services.AddSingleton<IBetaInformation, BetaInformationMock>();
            _services.AddSingleton<IDevelopmentInformation, DevelopmentInformationMock>();
            _services.AddSingleton<IUpdateInformation, UpdateInformation>();
            _services.AddSingleton<IZentalioToolsInstallProfile, ZentalioToolsInstallProfile>();

            //ViewModel Singletons
            _services.AddSingleton<IDialogCoordinator, DialogCoordinator>();
            _services.AddSingleton<IAnalyzer, LiveMetrics>(CreateLiveMetrics); 

            //Models Singletons
            _services.AddSingleton<CompatibilityController, CompatibilityController>();
            // These registrations match CreateMockServiceProvider except for this real
            // BackgroundRunner, which replaces BackgroundRunnerMock.
            _services.AddSingleton<IBackgroundRunner, BackgroundRunner>();
            _services.AddSingleton<ActionB, ActionB>();
            _services.AddScoped<MainWindowViewModel>();

            _services.AddSingleton<AssemblyLoader>();

            return _services.BuildServiceProvider();
        }
    }
}
