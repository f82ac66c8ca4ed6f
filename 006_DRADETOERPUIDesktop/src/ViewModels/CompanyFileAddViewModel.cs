/*
 * Drives a WPF form that either edits one existing company file or adds one or more new ones. On
 * load, an item with both Id and CompanyId is fetched from the ERP service. Otherwise, when
 * nothing is queued yet, a Windows open-file dialog lets the user pick files; each becomes a
 * FileToAdd, and StartUploadAsync sends them one at a time through the file service, filling in
 * each entry's GUID, hash and metadata. CanSave waits on those uploads, and SaveCoreAsync then
 * edits the existing item or registers each uploaded file under the form item's CompanyId.
 * IsMultipleFile, set from how many files were picked, switches the titles and the window size.
 */
using DRADETO.ERP.UI.Desktop.Extensions;
using Fenvanex.Framework.Net.Core.Attributes;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.UI.Core.Model;
using Fenvanex.Framework.Net.UI.Core.Services.Abstractions;
using Fenvanex.Framework.Net.UI.WPF.Services;
using DRADETO.ERP.Shared.Model.Enums;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Collections.ObjectModel;
using System.IO;
using Enums = DRADETO.ERP.Shared.Model.Enums.Enums;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
    internal partial class CompanyFileAddViewModel : ERPFormViewModelBase<BCompanyAppFileToEdit>
    {
        /// <summary>
        /// Step of one file's upload, read by IsUploading and StatusMessage; StartUploadAsync
        /// always returns it to Idle in its finally block, so UploadSuccess and UploadedFileGUID
        /// are what outlast an upload.
        /// </summary>
        public enum UploadStep
        {
            Idle,
            Preparing,   // Calcul du hash
            Uploading,   // Envoi binaire
            Finalizing,
            Success,
            Error
        }



        /// <summary>
        /// Set by LoadEntityCoreAsync from the number of picked files; the generated setter raises
        /// WindowWidth and WindowHeight notifications when the value changes.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(WindowWidth), nameof(WindowHeight))]
        private bool isMultipleFile = false;

        /// <summary>
        /// Multi-file mode takes priority; the edit title depends on the first queued entry's own
        /// ItemToEdit having an Id, not on the form's ItemToEdit. For example, three picked files
        /// give "Nouveaux fichiers", and one freshly uploaded file with no Id gives "Nouveau
        /// fichier".
        /// </summary>
        public override string Title
        {
            get
            {
                if (IsMultipleFile)
                {
                    return "Nouveaux fichiers";
                }
                else if (FilesToAdd != null && FilesToAdd.Any() && SingleFileToAdd is not null && SingleFileToAdd.ItemToEdit is not null)
                {
                    if (SingleFileToAdd.ItemToEdit.Id.HasValue)
                    {
                        return "Modification d'un fichier";
                    }
                }
                return "Nouveau fichier";
            }
        }

        public override string IconKey => "File";

        /// <summary>
        /// Same choice as Title, but the null-conditional on SingleFileToAdd covers an empty queue
        /// without a separate Any() check.
        /// </summary>
        public override string Subtitle
        {
            get
            {
                if (IsMultipleFile)
                {
                    return "Renseignez les informations des nouveaux fichiers";
                }
                else if (SingleFileToAdd?.ItemToEdit is not null && SingleFileToAdd.ItemToEdit.Id.HasValue)
                {
                    return "Modifiez les informations du fichier";
                }
                return "Renseignez les informations du nouveau fichier";
            }
        }

        public string ViewTitle => Title;
        public string ViewSubtitle => Subtitle;
        public string ViewIcon => IconKey;

        /// <summary>
        /// Single mode uses a 400 by 400 window and multi mode a 680 by 520 window, chosen through
        /// WindowWidth and WindowHeight.
        /// </summary>
        private const double singleFileWindowWidth = 400;
        private const double multipleFileWindowWidth = 680;

        public double WindowWidth => IsMultipleFile ? multipleFileWindowWidth : singleFileWindowWidth;

        private const double singleFileWindowHeight = 400;
        private const double multipleFileWindowHeight = 520;
        public double WindowHeight => IsMultipleFile ? multipleFileWindowHeight : singleFileWindowHeight;

        /// <summary>
        /// Used only by StartUploadAsync to send file contents and get back a GUID and hash.
        /// </summary>
        private readonly IFileService _fileService;

        public partial class FileToAdd : ObservableObject
        {
            /// <summary>
            /// Record sent to the ERP service on save; StartUploadAsync creates or fills it after a
            /// successful upload, and ClearSelectedFile sets it to null.
            /// </summary>
            [ObservableProperty]
            private BCompanyAppFileToEdit itemToEdit;

            /// <summary>
            /// Local path of the chosen file; a blank value makes StartUploadAsync skip the entry
            /// and CanSave ignore it.
            /// </summary>
            [ObservableProperty]
            [NotifyPropertyChangedFor(nameof(CanClearSelectedFile), nameof(IsUploading), nameof(StatusMessage))]
            private string? _selectedFilePath;

            [ObservableProperty]
            [NotifyPropertyChangedFor(nameof(CanClearSelectedFile), nameof(IsUploading), nameof(StatusMessage))]
            private UploadStep _uploadState = UploadStep.Idle;

            /// <summary>
            /// Set to true on a successful upload and back to false only by ClearSelectedFile.
            /// </summary>
            [ObservableProperty]
            private bool uploadSuccess;


            /// <summary>
            /// Percentage pushed by the upload progress callback, shown with no decimals in
            /// StatusMessage and reset to 0 once the upload ends.
            /// </summary>
            [ObservableProperty]
            [NotifyPropertyChangedFor(nameof(ProgressIsIndeterminate))]
            private double _uploadProgress;

            /// <summary>
            /// Passed as-is to IFileService.UploadAsync; it stays false unless a binding sets it.
            /// </summary>
            [ObservableProperty]
            private bool createEncryptor = false;

            /// <summary>
            /// Identifier returned by the upload service; SaveCoreAsync sends it with the item, and
            /// CanSave requires it for every entry that still has a path.
            /// </summary>
            [ObservableProperty]
            private string uploadedFileGUID;

            /// <summary>
            /// Non-null only while this entry's upload runs: StartUploadAsync creates it, then
            /// disposes it and sets it to null in finally, and CanCancelUpload checks it.
            /// </summary>
            public System.Threading.CancellationTokenSource? CancelTokenSrc { get; set; }


            /// <summary>
            /// True while uploading with no progress reported yet, for example throughout
            /// Preparing, when UploadProgress is still 0.
            /// </summary>
            public bool ProgressIsIndeterminate => IsUploading && UploadProgress <= 0;
            public bool IsUploading => UploadState == UploadStep.Preparing || UploadState == UploadStep.Uploading;
            /// <summary>
            /// File.Exists returns false for a null or empty path, so a cleared entry cannot be
            /// cleared again.
            /// </summary>
            public bool CanClearSelectedFile => File.Exists(SelectedFilePath);

            public string StatusMessage => UploadState switch
            {
                UploadStep.Preparing => "Calcul de l'empreinte (Hash)...",
                UploadStep.Uploading => $"Envoi en cours : {UploadProgress:F0}%",
                UploadStep.Success => "Upload terminé avec succès !",
                UploadStep.Error => "Une erreur est survenue.",
                _ => "Prêt"
            };
        }

        public CompanyFileAddViewModel(
            IAppLogger appLogger,
            IDesktopUIService uiService,
            IERPService service,
            ERPAccountStore accountStore,
            IFileService fileService,
            BCompanyAppFileToEdit instance) : base(appLogger, uiService, service, accountStore, instance)
        {
            _fileService = fileService;
        }

        /// <summary>
        /// Base initialization runs before the entity load, and the window size notifications come
        /// afterwards so the view picks up the mode chosen during loading.
        /// </summary>
        protected override async Task InitializeAsync()
        {
            await base.InitializeAsync();
            await LoadEntityAsync();
            OnPropertyChanged(nameof(WindowHeight));
            OnPropertyChanged(nameof(WindowWidth));
        }


        [ObservableProperty]
        private bool? isReadOnly = false;


        /// <summary>
        /// Initialise l'entité pour les données de l'ERP
        /// </summary>
        protected override async Task<BCompanyAppFileToEdit?> LoadEntityCoreAsync()
        {
            BCompanyAppFileToEdit? loadResult = null;

            // Edit mode needs both Id and CompanyId; if the API call fails or returns no data,
            // loadResult stays null.
            if (ItemToEdit is not null && ItemToEdit.Id.HasValue && ItemToEdit.CompanyId.HasValue)
            {
                var result = await _service.CompanyAppFile_GetForEditAsync(ItemToEdit.CompanyId.Value, ItemToEdit.Id.Value);
                if (result is not null && HandleApiResult(result) && result.Data is not null)
                {
                    IsMultipleFile = false;
                    loadResult = result.Data;
                }
            }
            else if (FilesToAdd is null || !FilesToAdd.Any())
            {
                /////on ouvre l'explorereur windows pour permettre la sélection des fichiers
                FilesToAdd ??= new ObservableCollection<FileToAdd>();
                // Multiselect lets the user pick several files; ShowDialog returns a nullable bool
                // and only true counts, so cancelling leaves the queue empty and still returns an
                // entity below.
                var openFileDlg = new Microsoft.Win32.OpenFileDialog();
                openFileDlg.Multiselect = true;
                var result = openFileDlg.ShowDialog();
                if (result == true && openFileDlg.FileNames is not null && openFileDlg.FileNames.Length > 0)
                {
                    // One file: its name and extension go onto the form's ItemToEdit at once, so
                    // "C:\docs\devis.pdf" gives Name "devis" and Extension ".pdf", and the upload
                    // starts before this method returns.
                    if (openFileDlg.FileNames.Length == 1)
                    {
                        IsMultipleFile = false;
                        FilesToAdd.Clear();
                        FilesToAdd.Add(new FileToAdd() { SelectedFilePath = openFileDlg.FileNames[0] });
                        if (ItemToEdit is not null)
                        {
                            ItemToEdit.Name = Path.GetFileNameWithoutExtension(openFileDlg.FileNames[0]);
                            ItemToEdit.Extension = Path.GetExtension(openFileDlg.FileNames[0]);
                        }
                        await StartUploadAsync();
                    }
                    else
                    {
                        // Several files: switching to multi mode widens the window to 680 by 520,
                        // and all files are uploaded in sequence.
                        IsMultipleFile = true;
                        FilesToAdd.Clear();
                        foreach (var nomfic in openFileDlg.FileNames)
                        {
                            FilesToAdd.Add(new FileToAdd() { SelectedFilePath = nomfic });
                        }
                        await StartUploadAsync();
                    }
                }
                // In add mode a blank entity is returned when ItemToEdit is null, so the form
                // always has something to bind.
                loadResult = ItemToEdit ?? new BCompanyAppFileToEdit();
            }
            else
            {
                // Files were queued before loading, so they are uploaded without showing the
                // dialog.
                await StartUploadAsync();
                loadResult = ItemToEdit ?? new BCompanyAppFileToEdit();
            }

            // Raised even when IsMultipleFile kept its value, because the generated setter
            // notifies only on a change.
            OnPropertyChanged(nameof(WindowHeight));
            OnPropertyChanged(nameof(WindowWidth));

            return loadResult;
        }

        /// <summary>
        /// Two queued files, one with a GUID and one still holding a path without a GUID, give
        /// false; clearing the second entry's path makes it true.
        /// </summary>
        protected override bool CanSave()
        {

            // An existing item (with an Id) can be saved without files. Otherwise saving needs at
            // least one uploaded file, and every file still selected must hold an uploaded GUID. An
            // empty or null collection gives false.
            return base.CanSave() && (ItemToEdit?.Id.HasValue == true || (FilesToAdd is not null && FilesToAdd.Any(o => !string.IsNullOrEmpty(o.UploadedFileGUID))
                ? !(FilesToAdd.Any(o => !string.IsNullOrWhiteSpace(o.SelectedFilePath) && string.IsNullOrEmpty(o.UploadedFileGUID)))
                : false));
        }


        /// <summary>
        /// Returns the edited Id (or null), a single new Id, a List&lt;int&gt; of new Ids in multi
        /// mode, or null when nothing applies or the single add fails.
        /// </summary>
        protected override async Task<object?> SaveCoreAsync()
        {
            if (ItemToEdit is not null && ItemToEdit.Id.HasValue)
            {
                int? resultId = null;
                var response = await _service.CompanyAppFile_EditAsync(ItemToEdit);
                if (response is not null && HandleApiResult(response))
                {
                    if (response.Data.HasValue)
                    {
                        resultId = response.Data.Value;
                    }
                }
                return resultId;
            }
            else if (FilesToAdd is not null && FilesToAdd.Count > 0)
            {
                if (FilesToAdd is not null && FilesToAdd.Count == 1)
                {
                    // A cleared entry gets a fresh item, so the add call still receives an entity
                    // to send with its GUID.
                    var fileToAdd = FilesToAdd.First();
                    if (fileToAdd.ItemToEdit is null)
                    {
                        fileToAdd.ItemToEdit = new BCompanyAppFileToEdit();
                    }
                    // The default-document flags are checked on the uploaded item itself (the
                    // view binds each file's ItemToEdit), so only CompanyId comes from the form item.
                    if (ItemToEdit is not null)
                    {
                        fileToAdd.ItemToEdit.CompanyId = ItemToEdit?.CompanyId;
                    }
                    var resultAdd = await _service.CompanyAppFile_AddAsync(fileToAdd.ItemToEdit, fileToAdd.UploadedFileGUID);
                    if (resultAdd is not null && HandleApiResult(resultAdd))
                    {
                        if (resultAdd.Data.HasValue)
                        {
                            return resultAdd.Data.Value;
                        }
                    }
                }
                else
                {
                    // Files are registered one after another; entries without an ItemToEdit are
                    // skipped and failed calls add nothing, so the returned list can be shorter
                    // than FilesToAdd.
                    var resultsId = new List<int>();
                    foreach (var fileToAdd in FilesToAdd)
                    {
                        if (fileToAdd.ItemToEdit is not null)
                        {
                            fileToAdd.ItemToEdit.CompanyId = ItemToEdit?.CompanyId;
                            var resultAdd = await _service.CompanyAppFile_AddAsync(fileToAdd.ItemToEdit, fileToAdd.UploadedFileGUID);
                            if (resultAdd is not null && HandleApiResult(resultAdd))
                            {
                                if (resultAdd.Data.HasValue)
                                {
                                    resultsId.Add(resultAdd.Data.Value);
                                }
                            }
                        }
                    }
                    return resultsId;
                }
            }
            return null;
        }

        /// <summary>
        /// True only while an upload for this entry is running and has not already been cancelled.
        /// </summary>
        public bool CanCancelUpload(FileToAdd fileToAdd)
        {
            if (fileToAdd is not null && fileToAdd.CancelTokenSrc is not null && fileToAdd.CancelTokenSrc.IsCancellationRequested == false)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Cancel signals the token given to UploadAsync; when the file service observes it, the
        /// OperationCanceledException is caught in StartUploadAsync and reported as a warning, and
        /// refreshing CanExecute disables the button right away.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanCancelUpload))]
        public void CancelUpload(FileToAdd fileToAdd)
        {
            ///annuler l'upload
            fileToAdd.CancelTokenSrc?.Cancel();
            CancelUploadCommand.NotifyCanExecuteChanged();
            this.OnPropertyChanged(nameof(CanCancelUpload));
        }


        /// <summary>
        /// Command guard: clearing is allowed only for an entry whose path points to an existing
        /// file.
        /// </summary>
        public bool CanClearSelectedFile(FileToAdd fileToAdd)
        {
            return fileToAdd is not null && File.Exists(fileToAdd.SelectedFilePath);
        }

        /// <summary>
        /// The entry stays in the collection but with no path, GUID or item, so uploads skip it and
        /// CanSave no longer waits on it; SaveCommand is re-evaluated because CanSave reads these
        /// fields.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanClearSelectedFile))]
        private void ClearSelectedFile(FileToAdd fileToAdd)
        {
            fileToAdd.SelectedFilePath = null;
            fileToAdd.UploadedFileGUID = null!;
            fileToAdd.ItemToEdit = null!;
            fileToAdd.UploadSuccess = false;
            SaveCommand.NotifyCanExecuteChanged();
        }

        /// <summary>
        /// Uploads every entry with a non-blank path, one at a time and awaited in order, including
        /// entries already uploaded.
        /// </summary>
        [RelayCommand]
        private async Task StartUploadAsync()
        {
            foreach (var fileToAdd in FilesToAdd)
            {
                if (!string.IsNullOrWhiteSpace(fileToAdd.SelectedFilePath))
                {
                    var fileName = Path.GetFileName(fileToAdd.SelectedFilePath);
                    // A new token source for each file lets CancelUpload target only the running
                    // upload, and the command is re-evaluated so its button becomes enabled.
                    fileToAdd.CancelTokenSrc = new System.Threading.CancellationTokenSource();
                    CancelUploadCommand.NotifyCanExecuteChanged();
                    try
                    {
                        ////initialiser les propriétés
                        fileToAdd.UploadState = UploadStep.Preparing;

                        // Le Progress<T> s'exécute dans le thread UI
                        // permet de mettre à jour le UI pendant l'upload du fichier
                        var progress = new Progress<double>(p =>
                        {
                            // The first progress report moves the state from Preparing to
                            // Uploading; until then ProgressIsIndeterminate stays true.
                            fileToAdd.UploadState = UploadStep.Uploading;
                            fileToAdd.UploadProgress = p;
                        });

                        var response = await _fileService.UploadAsync(fileToAdd.SelectedFilePath, progress, fileToAdd.CreateEncryptor, fileToAdd.CancelTokenSrc.Token);

                        fileToAdd.UploadState = response.IsSuccess ? UploadStep.Success : UploadStep.Error;

                        if (fileToAdd.UploadState == UploadStep.Success)
                        {
                            fileToAdd.UploadSuccess = true;
                            fileToAdd.UploadedFileGUID = response.Data?.FileGUID;
                            fileToAdd.ItemToEdit ??= new BCompanyAppFileToEdit();
                            // Size is the local file's length in bytes, CreatedDate is local time,
                            // and FileType is derived from the extension, so ".pdf" is passed to
                            // FileTypeHelper.GetFileType.
                            fileToAdd.ItemToEdit.Size = new FileInfo(fileToAdd.SelectedFilePath).Length;
                            fileToAdd.ItemToEdit.Checksum = response.Data?.FileHash;
                            fileToAdd.ItemToEdit.CreatedDate = DateTime.Now;
                            fileToAdd.ItemToEdit.Name = Path.GetFileNameWithoutExtension(fileToAdd.SelectedFilePath);
                            fileToAdd.ItemToEdit.Extension = Path.GetExtension(fileToAdd.SelectedFilePath);
                            fileToAdd.ItemToEdit.FileType = FileTypeHelper.GetFileType(fileToAdd.ItemToEdit.Extension);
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
                        // Runs after success, error or cancellation: progress and state return to
                        // Idle, the token source is disposed and cleared, and the cancel command
                        // is disabled again.
                        fileToAdd.UploadProgress = 0;
                        fileToAdd.UploadState = UploadStep.Idle;
                        fileToAdd.CancelTokenSrc.Dispose();
                        fileToAdd.CancelTokenSrc = null;
                        CancelUploadCommand.NotifyCanExecuteChanged();
                    }
                }
            }
            // SingleFileToAdd is computed, so its notification is raised here, and SaveCommand is
            // re-evaluated once every file has been processed.
            OnPropertyChanged(nameof(SingleFileToAdd));
            SaveCommand.NotifyCanExecuteChanged();
        }

        [ObservableProperty]
        private ObservableCollection<FileToAdd> filesToAdd = new();

        /// <summary>
        /// First queued entry, or null when the queue is empty; Title, Subtitle and the single-file
        /// layout read it.
        /// </summary>
        public FileToAdd? SingleFileToAdd => FilesToAdd.FirstOrDefault();

        /// <summary>
        /// Pairs of file type and label from Enums.FileType_GetAll, rebuilt on every read.
        /// </summary>
        public List<Tuple<Enums.FileType, string>> Liste_FileTypes => Enums.FileType_GetAll();

    }
}
