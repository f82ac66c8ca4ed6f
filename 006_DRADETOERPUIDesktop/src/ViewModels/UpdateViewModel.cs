/*
 * Checks the server for a newer application version and moves CurrentState through the states the
 * view binds to. A check ends in ServerUnreachable, in UpToDate with a short countdown, or in a
 * download-and-install sequence. InitializeAsync runs the check alongside a minimum delay, then
 * hands an outdated result to RunAutoUpdateSequence. That method downloads and hash-checks the
 * setup file, then counts down five seconds. InstallNow can cut the countdown short through the
 * shared _updateCts. The sequence then launches the installer silently and exits the process.
 * Retry reruns the whole check, and the boolean flags are recomputed from CurrentState on every
 * change.
 */
using DRADETO.ERP.UI.Shared.Model;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.UI.WPF.Helpers;
using Fenvanex.Framework.Net.UI.WPF.Services;
using Fenvanex.Framework.Net.UI.WPF.ViewModels;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Fenvanex.Framework.Net.UI.Core.Services.Abstractions;
using Microsoft.Extensions.DependencyInjection;
using Fenvanex.Framework.Net.UI.Core.ViewModels;

namespace DRADETO.ERP.UI.Desktop.ViewModels;

public partial class UpdateViewModel : ERPViewModelBase
{
    public static readonly string ViewTitle = "Mise à jour";
    public static readonly string ViewSubtitle = "Vérification et installation des mises à jour";
    public static System.Windows.Media.Geometry ViewGeometry => Fenvanex.Framework.Net.UI.WPF.Extensions.ApplicationExtensions.GetGeometry("Update", true);

    private readonly ISecurityService<BAuthenticatedUser> _securityService;

    public UpdateViewModel(IAppLogger<UpdateViewModel> logger,
                           IDesktopUIService uiService) : base(logger, uiService)
    {
        MessageToken = null;
        // Resolved from the application's service provider instead of the constructor;
        // GetRequiredService throws if the service is not registered.
        _securityService = App.CurrentApp.Services.GetRequiredService<ISecurityService<BAuthenticatedUser>>();
    }

    protected override async Task InitializeAsync()
    {
        try
        {
            // Clears earlier notifications so that a Retry starts without errors from the previous
            // attempt.
            Notify_ResetNotifications();
            CurrentState = UpdateState.Checking;
            StatusMessage = "Vérification des mises à jour...";

            CheckForUpdateResponse? updateCheckResult = null;
            // Awaiting both tasks together keeps the Checking state for at least 800 ms. A 200 ms
            // response still waits for the delay, while a 2 s response is not lengthened.
            var minDelayTask = Task.Delay(800);
            var checkTask = _securityService.CheckUpdateAsync(App.AppName ?? string.Empty, App.AppVersion)
                .ContinueWith((task) =>
                {
                    // Reading Result of a faulted check rethrows, which surfaces through WhenAll
                    // into the catch below and sets ServerUnreachable.
                    var result = task?.Result;
                    updateCheckResult = result;
                    return result;
                });
            await Task.WhenAll(minDelayTask, checkTask);

            // A null or failed check is treated as an unreachable server rather than as up to date.
            if (updateCheckResult is null || updateCheckResult.CheckFailed)
            {
                CurrentState = UpdateState.ServerUnreachable;
                return;
            }

            if (!updateCheckResult.IsUpToDate)
            {
                // The download sequence sets its own states and messages, so nothing follows it
                // here.
                await RunAutoUpdateSequence(updateCheckResult);
                return;
            }

            CurrentState = UpdateState.UpToDate;
            // Shows Countdown 2 and then 1, one second each. CanLogin is already true because
            // CurrentState was set to UpToDate first.
            for (var i = 2; i > 0; i--)
            {
                Countdown = i;
                StatusMessage = "L'application est à jour !";
                await Task.Delay(1000);
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Erreur lors de l'initialisation !");
            CurrentState = UpdateState.ServerUnreachable;
        }
    }

    /// <summary>
    /// Each change raises change notifications for the derived flags below, so controls bound to
    /// them follow the state.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CanLogin), nameof(IsCheckingServer), nameof(IsDownloading),
                              nameof(ShowRetry), nameof(IsProcessing))]
    private UpdateState currentState;

    [ObservableProperty]
    int countdown = 5;

    [ObservableProperty]
    private string statusMessage = "Initialisation...";

    [ObservableProperty]
    private double downloadProgress = 0;

    public bool CanLogin => CurrentState == UpdateState.UpToDate;
    public bool IsCheckingServer => CurrentState == UpdateState.Checking;
    public bool IsDownloading => CurrentState == UpdateState.Downloading;
    public bool ShowRetry => CurrentState == UpdateState.ServerUnreachable || CurrentState == UpdateState.CouldNotLaunchSetupFile;
    public bool IsProcessing => IsCheckingServer || IsDownloading;

    /// <summary>
    /// Exists only while RunAutoUpdateSequence runs and is null before and after it, so InstallNow
    /// does nothing outside that window.
    /// </summary>
    private CancellationTokenSource? _updateCts = null;

    [RelayCommand]
    private void InstallNow()
    {
        // Cancelling interrupts the pending one-second delay in the countdown, so installation
        // starts at once.
        _updateCts?.Cancel();
    }

    private async Task RunAutoUpdateSequence(CheckForUpdateResponse info)
    {
        CurrentState = UpdateState.Downloading;
        StatusMessage = "Téléchargement de la mise à jour...";
        _updateCts = new CancellationTokenSource();

        string? path = null;
        try
        {
            path = await DownloadHelper.DownloadAndVerifyFileAsync(uri: info.NewAppDownloadUri,
                                                                   expectedHash: info.NewAppFileHash,
                                                                   downloadProgress: (total, downloaded, progress) =>
                                                                   {
                                                                       // A null progress value is shown as 0.
                                                                       DownloadProgress = progress ?? 0;
                                                                   });
            // A null or empty path counts as a failed download and leads to ServerUnreachable.
            if (!String.IsNullOrEmpty(path))
            {
                CurrentState = UpdateState.ReadyToInstall;
                // Counts 5 down to 1 with one-second delays. A cancellation from InstallNow breaks
                // out early.
                for (var i = 5; i > 0; i--)
                {
                    Countdown = i;
                    StatusMessage = "Mise à jour prête à être installée !";

                    try
                    {
                        await Task.Delay(1000, _updateCts.Token);
                    }
                    catch (TaskCanceledException)
                    {
                        break;
                    }
                }

                try
                {
                    // The setup file is started with the "/VERYSILENT" argument, and the process
                    // ends with code 0 right after the launch call returns.
                    ProcessHelper.TryOpenFileViaProcess(path, "/VERYSILENT", false);
                    Environment.Exit(0);
                }
                catch(Exception ex)
                {
                    var errorMessage = "Erreur lors du lancement du fichier de mise à jour !";
                    Log.Error(ex, errorMessage);
                    // This state turns ShowRetry on, so the user can restart the check.
                    CurrentState = UpdateState.CouldNotLaunchSetupFile;
                    NotifyError(errorMessage);
                    StatusMessage = errorMessage;
                }
            }
            else
            {
                CurrentState = UpdateState.ServerUnreachable;
                NotifyError("Le téléchargement a échoué.");
            }
        }
        catch (Exception ex)
        {
            // Catches errors from the download or hash check. The logged path is still null if the
            // download itself threw.
            Log.Error(ex, $"Erreur auto-update ! path={path}");
            NotifyError("Erreur critique : " + ex.Message);
            CurrentState = UpdateState.ServerUnreachable;
        }
        finally
        {
            // Disposing and clearing the source after each attempt makes a later InstallNow a
            // no-op.
            _updateCts.Dispose();
            _updateCts = null;
        }
    }

    [RelayCommand]
    private async Task Retry()
    {
        // Reruns the full check, including the notification reset and the 800 ms minimum delay.
        await InitializeAsync();
    }

    public enum UpdateState
    {
        Checking,
        ServerUnreachable,
        UpdateAvailable,
        Downloading,
        ReadyToInstall,
        UpToDate,
        CouldNotLaunchSetupFile
    }
}
