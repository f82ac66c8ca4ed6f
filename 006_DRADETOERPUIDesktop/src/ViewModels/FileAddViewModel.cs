/*
 * Lets the user pick one or more files, uploads each one through the file service as soon as it is
 * listed, and then adds each uploaded file on the server with the link type and id given at
 * construction. Each FileToAdd holds its own path, upload state, progress, server identifier and
 * metadata record. StartUploadAsync fills that record on success, CanSave waits until every listed
 * file has an identifier, and SaveCoreAsync adds the files one by one. If FilesToAdd is already
 * filled before loading, no dialog opens.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DRADETO.ERP.UI.Desktop.Extensions;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.UI.Core.Services.Abstractions;
using Fenvanex.Framework.Net.UI.WPF.Services;
using System.Collections.ObjectModel;
using System.IO;
using Enums = DRADETO.ERP.Shared.Model.Enums.Enums;
using UploadStep = DRADETO.ERP.UI.Desktop.ViewModels.CompanyFileAddViewModel.UploadStep;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
  /// <summary>
  /// Ajout d'un ou plusieurs fichiers liés à un élément de l'ERP (site, cadran, devis...) : chaque
  /// fichier est envoyé puis enregistré avec son type de lien et l'identifiant de l'élément.
  /// Pendant de <see cref="CompanyFileAddViewModel"/> pour les fichiers de l'ERP.
  /// </summary>
  internal partial class FileAddViewModel : ERPFormViewModelBase<BERPAppFileToEdit>
  {
    /// <summary>
    /// Un fichier à envoyer et son état d'envoi.
    /// </summary>
    public partial class FileToAdd : ObservableObject
    {
      /// <summary>
      /// Metadata record built only after a successful upload; it stays null otherwise, and
      /// SaveCoreAsync skips files whose record is null.
      /// </summary>
      [ObservableProperty]
      private BERPAppFileToEdit? itemToEdit;

      /// <summary>
      /// Full local path; StartUploadAsync ignores files whose path is blank.
      /// </summary>
      [ObservableProperty]
      [NotifyPropertyChangedFor(nameof(StatusMessage))]
      private string? selectedFilePath;

      /// <summary>
      /// Goes from Idle to Preparing when the upload starts, then to Uploading at the first
      /// progress report, and back to Idle in the finally block whatever the outcome.
      /// </summary>
      [ObservableProperty]
      [NotifyPropertyChangedFor(nameof(IsUploading), nameof(ProgressIsIndeterminate), nameof(StatusMessage))]
      private UploadStep uploadState = UploadStep.Idle;

      /// <summary>
      /// Percentage from the progress reports, reset to 0 after each upload, so 0 while uploading
      /// shows an indeterminate bar during hashing.
      /// </summary>
      [ObservableProperty]
      [NotifyPropertyChangedFor(nameof(ProgressIsIndeterminate), nameof(StatusMessage))]
      private double uploadProgress;

      /// <summary>
      /// A non-empty value marks the file as uploaded; CanSave, the StartUploadAsync filter and
      /// StatusMessage all test it.
      /// </summary>
      [ObservableProperty]
      private string? uploadedFileGUID;

      /// <summary>
      /// Set only while this file's upload runs; CancelUpload cancels it and the finally block
      /// disposes it and clears it.
      /// </summary>
      public CancellationTokenSource? CancelTokenSrc { get; set; }

      public bool IsUploading => UploadState == UploadStep.Preparing || UploadState == UploadStep.Uploading;
      public bool ProgressIsIndeterminate => IsUploading && UploadProgress <= 0;

      /// <summary>
      /// Example: Uploading at 42.6 shows 43% because F0 rounds; Idle with an identifier shows the
      /// sent message, and without one shows the ready message.
      /// </summary>
      public string StatusMessage => UploadState switch
      {
        UploadStep.Preparing => "Calcul de l'empreinte (Hash)...",
        UploadStep.Uploading => $"Envoi en cours : {UploadProgress:F0}%",
        _ => string.IsNullOrEmpty(UploadedFileGUID) ? "Prêt" : "Fichier envoyé"
      };
    }

    private readonly IFileService _fileService;
    /// <summary>
    /// Passed unchanged to every ERPAppFile_AddAsync call, together with _fileLinkId.
    /// </summary>
    private readonly Enums.FileLinkType _fileLinkType;
    private readonly int? _fileLinkId;

    /// <summary>
    /// True only when the dialog returned more than one file; Title depends on it.
    /// </summary>
    [ObservableProperty]
    private bool isMultipleFile;

    [ObservableProperty]
    private ObservableCollection<FileToAdd> filesToAdd = new();

    public override string Title => IsMultipleFile ? "Nouveaux fichiers" : "Nouveau fichier";
    public override string IconKey => "File";
    public List<Tuple<Enums.FileType, string>> Liste_FileTypes => Enums.FileType_GetAll();

    public FileAddViewModel(IAppLogger appLogger, IDesktopUIService uiService, IERPService service, ERPAccountStore accountStore,
        IFileService fileService, Enums.FileLinkType fileLinkType, int? fileLinkId, BERPAppFileToEdit instance)
        : base(appLogger, uiService, service, accountStore, instance)
    {
      _fileService = fileService;
      _fileLinkType = fileLinkType;
      _fileLinkId = fileLinkId;
    }

    protected override async Task InitializeAsync()
    {
      await base.InitializeAsync();
      // Loading goes through LoadEntityAsync, so the dialog and the uploads run as part of
      // initialization.
      await LoadEntityAsync();
    }

    /// <summary>
    /// Sans fichier déjà choisi (glisser-déposer), la fenêtre de choix s'ouvre ; les fichiers choisis sont envoyés aussitôt.
    /// </summary>
    protected override async Task<BERPAppFileToEdit> LoadEntityCoreAsync()
    {
      // A cancelled dialog leaves the list empty, and StartUploadAsync then has nothing to send.
      if (!FilesToAdd.Any())
      {
        var dialog = new Microsoft.Win32.OpenFileDialog { Multiselect = true };
        if (dialog.ShowDialog() == true)
        {
          IsMultipleFile = dialog.FileNames.Length > 1;
          foreach (var path in dialog.FileNames)
            FilesToAdd.Add(new FileToAdd { SelectedFilePath = path });
        }
      }
      await StartUploadAsync();
      // Per-file records live in each FileToAdd; the form's own record is kept, or a new empty one
      // is returned.
      return ItemToEdit ?? new BERPAppFileToEdit();
    }

    /// <summary>
    /// Enregistrable quand chaque fichier a été envoyé.
    /// </summary>
    protected override bool CanSave()
        => base.CanSave() && FilesToAdd.Any() && FilesToAdd.All(o => !string.IsNullOrEmpty(o.UploadedFileGUID));

    protected override async Task<object?> SaveCoreAsync()
    {
      var ids = new List<int>();
      // Files with no record (failed or cancelled upload) are skipped.
      foreach (var file in FilesToAdd.Where(o => o.ItemToEdit is not null))
      {
        var result = await _service.ERPAppFile_AddAsync(file.ItemToEdit!, file.UploadedFileGUID!, _fileLinkType, _fileLinkId);
        if (HandleApiResult(result) && result.Data.HasValue)
          ids.Add(result.Data.Value);
      }
      // Null when nothing was added, the single id for one file, otherwise the list; three
      // successful adds return a list of three ids.
      return ids.Count == 0 ? null : ids.Count == 1 ? ids[0] : ids;
    }

    /// <summary>
    /// Enabled only for a file whose token source exists and is not yet cancelled.
    /// </summary>
    private bool CanCancelUpload(FileToAdd? file) => file?.CancelTokenSrc is { IsCancellationRequested: false };

    [RelayCommand(CanExecute = nameof(CanCancelUpload))]
    private void CancelUpload(FileToAdd? file) => file?.CancelTokenSrc?.Cancel();

    [RelayCommand]
    private void ClearSelectedFile(FileToAdd? file)
    {
      if (file is not null)
        FilesToAdd.Remove(file);
    }

    /// <summary>
    /// Envoie un à un les fichiers pas encore envoyés ; chacun peut être interrompu seul.
    /// </summary>
    [RelayCommand]
    private async Task StartUploadAsync()
    {
      // ToList takes a snapshot, so the collection can change during the awaits without breaking
      // the loop; already uploaded files are skipped, so running the command again retries only
      // the others.
      foreach (var file in FilesToAdd.Where(o => !string.IsNullOrWhiteSpace(o.SelectedFilePath) && string.IsNullOrEmpty(o.UploadedFileGUID)).ToList())
      {
        var fileName = Path.GetFileName(file.SelectedFilePath);
        file.CancelTokenSrc = new CancellationTokenSource();
        // Refreshes the cancel buttons now that this file has a token source.
        CancelUploadCommand.NotifyCanExecuteChanged();
        try
        {
          file.UploadState = UploadStep.Preparing;
          // Progress<T> posts its callback to the context it was created on, so the bound
          // properties change on that thread; the first report moves the state from Preparing to
          // Uploading.
          var progress = new Progress<double>(p =>
          {
            file.UploadState = UploadStep.Uploading;
            file.UploadProgress = p;
          });
          var response = await _fileService.UploadAsync(file.SelectedFilePath!, progress, false, file.CancelTokenSrc.Token);
          if (response.IsSuccess)
          {
            file.UploadedFileGUID = response.Data?.FileGUID;
            file.ItemToEdit ??= new BERPAppFileToEdit();
            // Size is read from the local file on disk, and FileType below is derived from the
            // extension.
            file.ItemToEdit.Size = new FileInfo(file.SelectedFilePath!).Length;
            file.ItemToEdit.Checksum = response.Data?.FileHash;
            file.ItemToEdit.CreatedDate = DateTime.Now;
            file.ItemToEdit.Name = Path.GetFileNameWithoutExtension(file.SelectedFilePath);
            file.ItemToEdit.Extension = Path.GetExtension(file.SelectedFilePath);
            file.ItemToEdit.FileType = FileTypeHelper.GetFileType(file.ItemToEdit.Extension);
            NotifySuccess($"L'upload du fichier '{fileName}' s'est terminé avec succès !");
          }
          else
          {
            NotifyError($"Une erreur s'est produite lors du chargement du fichier '{fileName}' !");
          }
        }
        catch (OperationCanceledException)
        {
          // A cancellation that surfaces as an exception is shown as a warning, not an error.
          NotifyWarning($"L'upload du fichier '{fileName}' a été annulé !");
        }
        finally
        {
          // Runs after success, failure and cancellation alike: it resets the state, frees the
          // token source and refreshes the cancel command.
          file.UploadProgress = 0;
          file.UploadState = UploadStep.Idle;
          file.CancelTokenSrc.Dispose();
          file.CancelTokenSrc = null;
          CancelUploadCommand.NotifyCanExecuteChanged();
        }
      }
      // CanSave depends on the upload identifiers, so Save availability is checked again after the
      // loop.
      SaveCommand.NotifyCanExecuteChanged();
    }
  }
}
