/*
 * Drives a WPF form for creating or editing a company file record. When the record has both an id
 * and a company id, loading fetches it from the ERP service. Otherwise loading asks for a local
 * file (unless one is already selected), uploads it through the file service, and copies the
 * file's size, checksum, name and extension into the record. Upload state and the selected path
 * feed the computed properties and command availability through change notifications. Saving a new
 * record requires the GUID returned by a successful upload, while an existing record goes to the
 * edit endpoint.
 */
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.UI.Core.Model;
using Fenvanex.Framework.Net.UI.WPF.Services;
using DRADETO.ERP.Shared.Model.Enums;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Fenvanex.Framework.Net.UI.Core.Services.Abstractions;
using Microsoft.Win32;

namespace DRADETO.ERP.UI.Desktop.ViewModels;

internal partial class CompanyFileEditViewModel : ERPFormViewModelBase<BCompanyAppFileToEdit>
{
    [ObservableProperty]
    private bool? isReadOnly = false;
    /// <summary>
    /// Changing the path re-evaluates the Start and Clear commands, so clearing it to null disables
    /// both.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CanStart), nameof(CanClearSelectedFile), nameof(IsUploading), nameof(StatusMessage))]
    [NotifyCanExecuteChangedFor(nameof(StartUploadCommand), nameof(ClearSelectedFileCommand))]
    private string _selectedFilePath;
    /// <summary>
    /// Each state change refreshes every computed property that reads it, including the status text
    /// shown to the user.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CanStart), nameof(CanClearSelectedFile), nameof(IsUploading), nameof(StatusMessage))]
    private UploadStep _uploadState = UploadStep.Idle;
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ProgressIsIndeterminate))]
    private double _uploadProgress;
    [ObservableProperty]
    private bool _uploadSuccess = true;
    /// <summary>
    /// Passed as-is to the file service's upload call, which decides what it means.
    /// </summary>
    [ObservableProperty]
    private bool createEncryptor = false;
    /// <summary>
    /// Filled only by a successful upload. A new record cannot be saved without it, and it is sent
    /// with the create request.
    /// </summary>
    [ObservableProperty]
    private string uploadedFileGUID = null;
    /// <summary>
    /// Exists only while an upload runs: created at its start, then disposed and reset to null in
    /// its finally block.
    /// </summary>
    private CancellationTokenSource? _cts;
    private readonly IFileService _fileService;
    public override string Title => (ItemToEdit == null || !ItemToEdit.Id.HasValue) ? "Nouveau fichier" : "Modification d'un fichier";
    public override string IconKey => "Pencil";
    public override string Subtitle => !(ItemToEdit != null && ItemToEdit.Id.HasValue) ? "Renseignez les informations du nouveau fichier" : "Modifiez les informations du fichier";
    public List<Tuple<Enums.FileType, string>> Liste_FileTypes => Enums.FileType_GetAll();
    /// <summary>
    /// A null source gives null, which is not equal to false, so cancel is disabled whenever no
    /// upload is running.
    /// </summary>
    public bool CanCancelUpload => _cts?.IsCancellationRequested == false;

    public CompanyFileEditViewModel(IAppLogger appLogger, IDesktopUIService uiService, IERPService service, ERPAccountStore accountStore, IFileService fileService, BCompanyAppFileToEdit instance) : base(appLogger, uiService, service, accountStore, instance)
    {
        _fileService = fileService;
    }

    protected override async Task InitializeAsync()
    {
        await base.InitializeAsync();
        await LoadEntityAsync();
    }

    protected override async Task<BCompanyAppFileToEdit?> LoadEntityCoreAsync()
    {
        // Both ids are needed to fetch from the server. A record missing either is treated as new
        // and goes through file selection and upload.
        if (ItemToEdit != null && ItemToEdit.Id.HasValue && ItemToEdit.CompanyId.HasValue)
        {
            var result = await _service.CompanyAppFile_GetForEditAsync(ItemToEdit.CompanyId.Value, ItemToEdit.Id.Value);
            // Yields null unless the call returned something, the API result is accepted, and it
            // carries data.
            return result != null && HandleApiResult(result) && result.Data != null ? result.Data : null;
        }
        else
        {
            // If the dialog is dismissed, nothing is uploaded and the record is returned without
            // file data.
            if (string.IsNullOrEmpty(SelectedFilePath))
            {
                // Ouvre la boite de dialogue pour la sélection du fichier 
                OpenFileDialog dlg = new();
                // Process open file dialog box results
                var dlgResult = dlg.ShowDialog();
                if (dlgResult == true)
                {
                    // Open document
                    SelectedFilePath = dlg.FileName;
                    // Called directly rather than through the command, so the CanStart check does
                    // not apply here.
                    await StartUploadAsync();
                }
            }
            else
            {
                await StartUploadAsync();
            }

            // Returns the same instance the upload just filled, so the uploaded file's details are
            // not lost.
            return ItemToEdit == null ? new BCompanyAppFileToEdit() : ItemToEdit;
        }
    }

    /// <summary>
    /// An existing record only needs the base checks. A new one also needs an upload GUID.
    /// </summary>
    protected override bool CanSave()
    {
        if (base.CanSave() && ItemToEdit != null)
        {
            if (ItemToEdit.Id.HasValue)
            {
                return true;
            }
            else if (!string.IsNullOrEmpty(UploadedFileGUID))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the server-side id, or null when there is no record, the API result is rejected, or
    /// no id comes back.
    /// </summary>
    protected override async Task<object?> SaveCoreAsync()
    {
        int? resultId = null;
        if (ItemToEdit != null)
        {
            if (ItemToEdit.Id.HasValue)
            {
                // MODIFICATION
                var result = await _service.CompanyAppFile_EditAsync(ItemToEdit);

                if (result != null && HandleApiResult(result))
                {
                    if (result.Data != null && result.Data.HasValue)
                    {
                        resultId = result.Data.Value;
                    }
                }
            }
            else
            {
                // CREATION
                var result = await _service.CompanyAppFile_AddAsync(ItemToEdit, uploadedFileGUID);

                if (result != null && HandleApiResult(result))
                {
                    if (result.Data != null && result.Data.HasValue)
                    {
                        resultId = result.Data.Value;
                    }
                }
            }
        }
        return resultId;
    }

    /// <summary>
    /// During Preparing the progress is still 0, so the bar is indeterminate until the first
    /// positive report.
    /// </summary>
    public bool ProgressIsIndeterminate => IsUploading && UploadProgress <= 0;
    public bool CanStart => !string.IsNullOrEmpty(SelectedFilePath) && UploadState == UploadStep.Idle;
    public bool IsUploading => UploadState == UploadStep.Preparing || UploadState == UploadStep.Uploading;

    /// <summary>
    /// Idle and any state not listed fall to the ready text. Example: Uploading at 42.6 shows
    /// "Envoi en cours : 43%".
    /// </summary>
    public string StatusMessage => UploadState switch
    {
        UploadStep.Preparing => "Calcul de l'empreinte (Hash)...",
        UploadStep.Uploading => $"Envoi en cours : {UploadProgress:F0}%",
        UploadStep.Success => "Upload terminé avec succès !",
        UploadStep.Error => "Une erreur est survenue.",
        _ => "Prêt"
    };

    [RelayCommand(CanExecute = nameof(CanCancelUpload))]
    public void CancelUpload()
    {
        // Only signals the token. If the file service observes it, the awaited upload throws
        // OperationCanceledException, which StartUploadAsync catches.
        _cts?.Cancel();
        // Désactivation manuelle du bouton Annuler après l'annulation
        CancelUploadCommand.NotifyCanExecuteChanged();
        // CanCancelUpload is computed, so it has no automatic notification of its own.
        OnPropertyChanged(nameof(CanCancelUpload));
    }

    /// <summary>
    /// Checks the disk each time it is evaluated. A null path gives false.
    /// </summary>
    public bool CanClearSelectedFile => File.Exists(SelectedFilePath);
    [RelayCommand(CanExecute = nameof(CanClearSelectedFile))]
    private void ClearSelectedFile()
    {
        SelectedFilePath = null;
    }

    [RelayCommand(CanExecute = nameof(CanStart))]
    private async Task StartUploadAsync()
    {
        if (!string.IsNullOrWhiteSpace(SelectedFilePath))
        {
            string fileName = Path.GetFileName(SelectedFilePath);
            // Created before notifying, so the Cancel button becomes enabled for this upload.
            _cts = new CancellationTokenSource();
            CancelUploadCommand.NotifyCanExecuteChanged();
            try
            {
                UploadState = UploadStep.Preparing;
                // Progress<T> posts each report to the context captured here, and the first report
                // moves the state from Preparing to Uploading.
                var progress = new Progress<double>(p =>
                {
                    UploadState = UploadStep.Uploading;
                    UploadProgress = p;
                });

                var result = await _fileService.UploadAsync(SelectedFilePath, progress, CreateEncryptor, _cts.Token);

                UploadState = result.IsSuccess ? UploadStep.Success : UploadStep.Error;

                if (UploadState == UploadStep.Success)
                {
                    UploadSuccess = true;
                    UploadedFileGUID = result.Data?.FileGUID;

                    if (ItemToEdit != null)
                    {
                        // Reads the length from disk after the upload, so the file must still
                        // exist at this point.
                        ItemToEdit.Size = new FileInfo(SelectedFilePath).Length;
                        ItemToEdit.Checksum = result.Data?.FileHash;
                        ItemToEdit.CreatedDate = DateTime.Now;
                        ItemToEdit.Name = Path.GetFileNameWithoutExtension(SelectedFilePath);
                        ItemToEdit.Extension = Path.GetExtension(SelectedFilePath);
                    }
                    NotifySuccess($"L'upload du fichier '{fileName}' s'est terminé avec succès !");
                }
                else
                {
                    NotifyError($"Une erreur s'est produite lors du chargement du fichier '{fileName}' !");
                }
            }
            catch (OperationCanceledException)
            {
                NotifyWarning($"L'upload du fichier '{fileName}' a été annulé !");
            }
            finally
            {
                UploadProgress = 0;
                // Resets to Idle even after Success or Error, so those states last only until this
                // point. The outcome persists through UploadedFileGUID and the notification.
                UploadState = UploadStep.Idle;
                _cts.Dispose();
                // Clearing the field makes CanCancelUpload false again before the command is
                // re-evaluated.
                _cts = null;
                CancelUploadCommand.NotifyCanExecuteChanged();
            }
        }
    }

    // On définit ici tous les états possibles de l'interface
    public enum UploadStep
    {
        Idle,       // L'utilisateur choisit un fichier
        Preparing,  // Le CPU calcule le Hash/Chiffrement
        Uploading,  // Le réseau envoie les chunks (la barre avance)
        Finalizing, // Petit délai côté serveur pour valider le HASH
        Success,    // Terminé
        Error       // En cas de problème
    }
}
