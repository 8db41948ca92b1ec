/*
 * Removes every installed tool by running each uninstaller under the install folder through a
 * background runner, then polling the registry until its keys are gone. It also fetches and runs
 * the vc_redist installer. StartProcess picks one of four launch modes from the elevation and pipe
 * flags, and DownloadAndInstallRedistVersion relies on it after downloading through the Microsoft
 * service. Progress and errors reach the user through the caller's callbacks, while timings and
 * exceptions go to telemetry.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ElvoNor.Analytics;
using ElvoNor.Core.Pipes;
using ElvoNor.Core.Static;
using ElvoNor.Core.Web;
using ElvoNor.Localization;

namespace ElvoNor.Core
{
    public class ActionB
    {
        private readonly IAnalyzer _analytics;
        private readonly HttpRequestController _httpRequestController;
        /// <summary>
        /// Milliseconds paused between steps and between registry polls, so the one-minute wait
        /// checks the registry at most about 600 times.
        /// </summary>
        private readonly int DelayTime = 100;

        public ActionB(IAnalyzer analytics, HttpRequestController httpRequestController)
        {
            _analytics = analytics;
            _httpRequestController = httpRequestController;
        }

        /// <summary>
        /// Returns true only when the uninstallers have run and the registry keys vanish within a
        /// minute; every early exit invokes a dialog callback and returns false. Uninstallers run
        /// one at a time, and the next is sent only after WaitForMessages completes.
        /// </summary>
        public async Task<bool> UninstallAllTools(Action<string> progressCallback, Action<string, string> dialogCallback, Action<string, string, Action> dialogYesNoCallback, IBackgroundRunner backgroundRunner)
        {
            progressCallback.Invoke(Resource1.ScanningRegistry);

            string[] zentalioFolders = AIO_Registry.GetInstalledTools();

            Dictionary<string, double> analyticsData = new Dictionary<string, double>();
            // no zentalio folders - exit here. 
            if (zentalioFolders.Length == 0)
            {
                dialogCallback.Invoke(Resource1.Error, Resource1.NoPreviousInstallFound);
                return false;
            }

            // Registry entries exist but the folder is gone, so there is nothing to run; the
            // action handed to the yes/no dialog calls CleanupOldKeys.
            if (!Directory.Exists(Init.ZentalioPath))
            {
                dialogYesNoCallback.Invoke(Resource1.Error, string.Format(Resource1.NoToolsInstalledWarning, Init.ZentalioPath), () =>
                {
                    AIO_Registry.CleanupOldKeys();
                });
                return false;
            }

            progressCallback.Invoke(Resource1.UninstallingTools);
            int _inc = 0;
            await Task.Delay(DelayTime);

            // Any file whose name contains "uninstall", at any depth, counts as an uninstaller;
            // when none is found, only the registry wait decides the result.
            string[] uninstallFiles = Directory.GetFiles(Init.ZentalioPath, "*uninstall*", SearchOption.AllDirectories);
            var watch = Stopwatch.StartNew();
            foreach (string _uninstaller in uninstallFiles)
            {
                _inc++;
                progressCallback.Invoke(string.Format(Resource1.UninstallingToolProgress, _inc, uninstallFiles.Length));
                // The request is the uninstaller path and the /S switch joined by a comma.
                await backgroundRunner.SendRequest(_uninstaller + ",/S");
                await backgroundRunner.WaitForMessages();
                // Paths from GetFiles are distinct, so Add does not throw. The time since the last
                // restart includes the previous 100 ms pause, so an uninstaller after the first
                // that takes 2 s records about 2100.
                analyticsData.Add(_uninstaller, watch.Elapsed.TotalMilliseconds);
                watch.Restart();
                await Task.Delay(DelayTime);
            }
            await Task.Delay(DelayTime);
            progressCallback.Invoke(Resource1.FinalizingUninstall);

            // The uninstallers remove their registry keys when they finish; after a minute the
            // tools still there are reported instead of success.
            watch.Restart();
            while (AIO_Registry.ZentalioRegistryKeysFound())
            {
                if (watch.Elapsed > TimeSpan.FromMinutes(1))
                {
                    dialogCallback.Invoke(Resource1.Error, string.Format(Resource1.UninstallNotFinished, string.Join(", ", AIO_Registry.FindInstalled().Select(x => x[0]))));
                    return false;
                }
                await Task.Delay(DelayTime);
            }

            progressCallback.Invoke(Resource1.UninstallAllSuccess);
            await Task.Delay(DelayTime);
            _analytics.TelemetryClient.TrackEvent("Uninstalled all Zentalio tools", new Dictionary<string, string>()
            {
                { "AdvancedMode", AIO_Registry.AdvancedMode.ToString()}
            }, analyticsData);
            return true;
        }

        /// <summary>
        /// False when the process could not be started, for example when elevation is declined.
        /// </summary>
        public async Task<bool> StartProcess(string _process, string _args, bool elevated = true, bool isPipe = false)
        {
            return await Task.Run(() =>
            {
                Process _newProcess = new Process();
                _newProcess.StartInfo.FileName = _process;
                _newProcess.StartInfo.Arguments = _args;
                // Elevated runs use the shell with runas and are hidden for the pipe client unless
                // BackgroundRunnerVisible is set. Unelevated pipe runs redirect output, which
                // needs UseShellExecute left false, and other unelevated runs use the shell.
                if (elevated)
                {
                    _newProcess.StartInfo.UseShellExecute = true;
                    _newProcess.StartInfo.Verb = "runas";
                    if (isPipe)
                    {
                        if (!AIO_Registry.BackgroundRunnerVisible)
                        {
                            _newProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                            _newProcess.StartInfo.CreateNoWindow = true;
                        }
                    }
                }
                else
                {
                    if (isPipe)
                    {
                        _newProcess.StartInfo.RedirectStandardOutput = true;
                        _newProcess.OutputDataReceived += OutputDataReceived;
                        _newProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                        _newProcess.StartInfo.CreateNoWindow = true;
                    }
                    else
                    {
                        _newProcess.StartInfo.UseShellExecute = true;
                    }
                }


                try
                {
                    
                    _newProcess.Start();
                    // The elevated pipe client is left running and stored in
                    // ClientPipe.ClientProcess instead of being awaited or disposed here.
                    if (elevated & isPipe)
                    {
                        ClientPipe.ClientProcess = _newProcess;
                    }
                    else
                    {
                        // The redirected output is drained, so a child that writes much of it
                        // cannot block on a full pipe before it exits.
                        if (_newProcess.StartInfo.RedirectStandardOutput) _newProcess.BeginOutputReadLine();
                        // All other modes block the thread-pool thread from Task.Run until the
                        // child exits; its exit code does not affect the result.
                        _newProcess.WaitForExit();
                        _newProcess.Dispose();
                    }
                    return true;
                }
                catch (Exception e)
                {
                    _analytics.TelemetryClient.TrackException(e);
                    return false;
                }
            });
        }

        /// <summary>
        /// Raised for each redirected output line after BeginOutputReadLine.
        /// </summary>
        private void OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            Console.WriteLine();
        }

        /// <summary>
        /// Returns false on a non-200 download, showing a dialog only for 404, or when the
        /// installer cannot be started; an installer already downloaded is reused.
        /// </summary>
        public async Task<bool> DownloadAndInstallRedistVersion(Action<string, string> dialogCallback)
        {
            string _target = "vs/16/release/vc_redist.x64.exe";
            // The relative path resolves against the Microsoft service's base address and also
            // serves as the telemetry operation name.
            Uri _remoteUri = new(_target, UriKind.RelativeOrAbsolute);

            string _targetFile = Path.Combine(MagicStrings.AiO_LocalDownloads, "vc_redist.x64.exe");

            if (!File.Exists(_targetFile))
            {
                int _status = await _httpRequestController.MicrosoftWebService.DownloadFileAnalytics(_remoteUri, _targetFile, _target);
                if (_status != 200)
                {
                    if (_status == 404) dialogCallback.Invoke(Resource1.Error, string.Format(Resource1.CouldNotConnect404CDN, Resource1.Microsoft));
                    // File.Delete does nothing for an absent file, and the file is only written on
                    // a 200 response.
                    File.Delete(_targetFile);
                    return false;
                }
            }

            // Uses the default elevated, non-pipe mode, so this waits for the quiet, no-restart
            // install to finish.
            if (!await StartProcess(_targetFile, "/q /norestart"))
            {
                return false;
            }

            if (!Directory.Exists(@"C:\Program Files (x86)\Zentalio\DePboTools\bin"))
            {
                Directory.CreateDirectory(@"C:\Program Files (x86)\Zentalio\DePboTools\bin");
            }

            File.Copy(_targetFile, @"C:\Program Files (x86)\Zentalio\DePboTools\bin\" + Path.GetFileName(_targetFile), true);

            return true;
        }
    }
}
