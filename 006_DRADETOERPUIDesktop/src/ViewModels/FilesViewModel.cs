/*
 * A WPF list view model for the files attached to one linked record, identified by FileLinkType
 * and FileLinkId. Assigning the link type sets the titles and, for Site, builds a checklist of sub
 * link types. Changing the id, ticking a sub type, or closing an add or edit window reruns
 * SearchCommand, and SearchCoreAsync sends the type, the id and the ticked sub types to the
 * service. Selection changes refresh which commands are enabled and the image preview. The preview
 * reads bytes from a local cache folder, filling it on first download, and a shared
 * CancellationTokenSource keeps a stale load from overwriting a newer one.
 */
using System.IO;
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.Shared.Model.Enums;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Desktop.Views;
using DRADETO.ERP.UI.Shared.Helpers;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.UI.Core.ViewModels;
using Fenvanex.Framework.Net.UI.WPF.Configuration;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Fenvanex.Framework.Net.UI.WPF.Services;
using Fenvanex.Framework.Net.UI.WPF.ViewModels;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Media;
using Microsoft.Extensions.DependencyInjection;
using DRADETO.ERP.UI.Shared.Services;
using static DRADETO.ERP.Shared.Model.Enums.Enums;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
    internal partial class FilesViewModel : ERPListViewModelBase<ERPAppFileToList, DesktopViewSettings>
    {
        /// <summary>
        /// Kept here because the preview code logs its own load errors.
        /// </summary>
        private readonly IAppLogger _logger;

        /// <summary>
        /// Changing this runs OnFileLinkTypeChanged, which does not search; only a FileLinkId
        /// change does. Set the type before the id, or the search triggered by the id still uses
        /// the previous type.
        /// </summary>
        [ObservableProperty]
        private FileLinkType fileLinkType;
        /// <summary>
        /// While null, SearchCoreAsync returns no result without calling the service, and Add, Edit
        /// and file drops do nothing.
        /// </summary>
        [ObservableProperty]
        private int? fileLinkId;  
        
        /// <summary>
        /// NotifyPropertyChangedFor raises SubFileLinkTypesVisible only when the collection
        /// instance is replaced, not when items are added to or removed from it.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(SubFileLinkTypesVisible))]
        private ObservableCollection<Shared.Model.ToEdit.BFileLinkTypeToSelect>? subFileLinkTypes;

        public bool SubFileLinkTypesVisible
        {
            get
            {
                // True only for a non-null, non-empty collection, so it is false for every link
                // type except Site.
                if(SubFileLinkTypes != null && SubFileLinkTypes.Any())
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// These flags are read by CanAdd, CanEdit and CanDeleteSelection, which are re-evaluated
        /// in OnSelectionChanged.
        /// </summary>
        [ObservableProperty]
        private bool rightsCanAdd = true;
        [ObservableProperty]
        private bool rightsCanEdit = true;
        [ObservableProperty]
        private bool rightsCanDelete = true;

        [ObservableProperty]
        private ImageSource? _previewImageSource;

        [ObservableProperty]
        private bool _isPreviewLoading;

        [ObservableProperty]
        private string? _previewTitle;

        [ObservableProperty]
        private string? _previewComment;

        /// <summary>
        /// Set only when the selected file is an image; ShowPreviewImage is the user's switch.
        /// </summary>
        [ObservableProperty]
        private bool _isPreviewImageVisible;

        /// <summary>
        /// Toggling this reruns UpdatePreview, so turning it off clears the current preview.
        /// </summary>
        [ObservableProperty]
        private bool _showPreviewImage;

        /// <summary>
        /// Replaced on every UpdatePreview call after cancelling the previous one, so only the most
        /// recent load can publish an image.
        /// </summary>
        private System.Threading.CancellationTokenSource? _previewCancellation;

        public FilesViewModel(
            IAppLogger logger,
            IDesktopUIService uIService,
            IERPService service,
            ILocalConfigService<DesktopViewSettings> settingsService)
            : base(logger, uIService, settingsService, service)
        {
            // Stored for the preview error logging in UpdatePreview.
            _logger = logger;

            // Same texts as the Site branch of OnFileLinkTypeChanged; the sub type checklist,
            // however, is only built when that handler runs.
            Title = "Fichiers site";
            Subtitle = "Liste des fichiers du site";
            IconKey = "File";
        }

        protected override async Task InitializeAsync()
        {
            await base.InitializeAsync();

            // Runs after base initialization; with FileLinkId still null this search returns
            // nothing.
            await SearchCommand.ExecuteAsync(null);
        }

        /// <summary>
        /// Link types not listed here leave the titles and SubFileLinkTypes unchanged.
        /// </summary>
        partial void OnFileLinkTypeChanged(FileLinkType value)
        {
            switch (value)
            {
                case FileLinkType.General:
                    Title = "Fichiers généraux";
                    Subtitle = "Liste des fichiers généraux";
                    SubFileLinkTypes = null;
                    break;
                case FileLinkType.Site:
                    Title = "Fichiers site";
                    Subtitle = "Liste des fichiers du site";

                    // Types liés au site, tous cochés par défaut
                    //
                    var subTypes = new ObservableCollection<Shared.Model.ToEdit.BFileLinkTypeToSelect>(
                        new[] { FileLinkType.Cadran, FileLinkType.Cloche, FileLinkType.Paratonnerre, FileLinkType.Intervention, FileLinkType.Contrat }
                        .Select(o => new Shared.Model.ToEdit.BFileLinkTypeToSelect
                        {
                            FileLinkType = o,
                            FileLinkTypeToDisplay = FileLinkType_GetDescription(o),
                            IsSelected = true
                        }));

                    // Subscribed before the collection is published, so every ticked or unticked
                    // item reruns the search immediately.
                    foreach (var subType in subTypes)
                    {
                        subType.PropertyChanged += SubFileLinkTypeItem_PropertyChanged;
                    }

                    // Replacing the instance also raises SubFileLinkTypesVisible.
                    SubFileLinkTypes = subTypes;
                    break;
                case FileLinkType.Cadran:
                    Title = "Fichiers cadran";
                    Subtitle = "Liste des fichiers du cadran";
                    SubFileLinkTypes = null;
                    break;
                case FileLinkType.Cloche:
                    Title = "Fichiers cloche";
                    Subtitle = "Liste des fichiers de la cloche";
                    SubFileLinkTypes = null;
                    break;
                case FileLinkType.Paratonnerre:
                    Title = "Fichiers paratonnerre";
                    Subtitle = "Liste des fichiers du paratonnerre";
                    SubFileLinkTypes = null;
                    break;
                case FileLinkType.Intervention:
                    Title = "Fichiers intervention";
                    Subtitle = "Liste des fichiers de l'intervention";
                    SubFileLinkTypes = null;
                    break;
                case FileLinkType.Contrat:
                    Title = "Fichiers contrat";
                    Subtitle = "Liste des fichiers du contrat";
                    SubFileLinkTypes = null;
                    break;
                case FileLinkType.Devis:
                    Title = "Fichiers devis";
                    Subtitle = "Liste des fichiers du devis";
                    SubFileLinkTypes = null;
                    break;
                case FileLinkType.Facture:
                    Title = "Fichiers facture";
                    Subtitle = "Liste des fichiers de la facture";
                    SubFileLinkTypes = null;
                    break;
                case FileLinkType.Article:
                    Title = "Fichiers article";
                    Subtitle = "Liste des fichiers de l'article";
                    SubFileLinkTypes = null;
                    break;
            }
        }

        partial void OnFileLinkIdChanged(int? value)
        {
            // Not awaited; also fires when the id becomes null, which yields an empty search.
            SearchCommand.Execute(null);
        }

        partial void OnShowPreviewImageChanged(bool value)
        {
            UpdatePreview();
        }

        /// <summary>
        /// Reacts to any property change on an item, not only IsSelected.
        /// </summary>
        private void SubFileLinkTypeItem_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Relancer la recherche quand un type est coché/décoché
            SearchCommand.Execute(null);
        }

        protected override async Task<BaseSearchResponse<ERPAppFileToList>?> SearchCoreAsync(CancellationToken cancelToken)
        {
            // Without a linked record there is nothing to search.
            if(FileLinkId != null)
            {
                // Préparer la request
                //
                FileSearchRequest request = BuildBaseRequest<FileSearchRequest>();
                request.FileLinkType = FileLinkType;
                request.FileLinkId = FileLinkId.Value;
                // Null for non-Site types. For Site with Cloche and Contrat unticked this gives
                // [Cadran, Paratonnerre, Intervention]; with all unticked, an empty list.
                request.SubFileLinkTypes = SubFileLinkTypes?
                    .Where(o => o.IsSelected)
                    .Select(o => o.FileLinkType)
                    .ToList();

                // Appeler l'api
                //
                var apiResult = await _service.ERPAppFile_Search(request, cancelToken);
                // When HandleApiResult rejects the result, execution falls through to the null
                // return.
                if (HandleApiResult(apiResult))
                {
                    return apiResult.Data;
                }
            }

            return null;
        }

        public override void OnSelectionChanged()
        {
            base.OnSelectionChanged();

            // These CanExecute checks depend on SelectedItem, so the buttons must be re-queried
            // after each selection change.
            AddCommand.NotifyCanExecuteChanged();
            EditCommand.NotifyCanExecuteChanged();
            DeleteSelectionCommand.NotifyCanExecuteChanged();
            OpenFileCommand.NotifyCanExecuteChanged();

            // Fire-and-forget; stale loads are dropped through _previewCancellation.
            UpdatePreview();
        }

        private bool CanOpenFile()
            => SelectedItem != null;

        [RelayCommand(CanExecute = nameof(CanOpenFile))]
        private async Task OpenFileAsync()
        {
            if (SelectedItem != null)
            {
                IsBusy = true;
                try
                {
                    // The name falls back to empty and the extension to ".pdf"; any exception,
                    // including one from reading Id.Value, is shown to the user instead of
                    // propagating.
                    await _service.DownloadAndOpenFileAsync(SelectedItem.Id.Value, SelectedItem?.Name ?? string.Empty, SelectedItem?.Extension ?? ".pdf");
                }
                catch (Exception ex)
                {
                    NotifyError($"Impossible d'ouvrir le fichier : {ex.Message}");
                }
                finally
                {
                    IsBusy = false;
                }
            }
        }

        private bool CanDeleteSelection()
            => SelectedItem != null && RightsCanDelete;

        [RelayCommand(CanExecute = nameof(CanDeleteSelection))]
        private async Task DeleteSelectionAsync()
        {
            // Captured locally so a selection change during the awaited confirmation cannot change
            // which file is deleted.
            var item = SelectedItem;
            if (item != null)
            {
                var messageConfirm = $"Êtes-vous sûr de vouloir supprimer le fichier '{item.FullNameDisplay}' ?";

                // The dialog view model is customised with a delete icon and label before it is
                // shown.
                if (await UI!.ConfirmAsync<Views.ValidationDialogView>(messageConfirm, vm =>
                {
                    vm.IconValidationKey = "DeleteAlertOutline";
                    vm.LabelForValidation = "Supprimer !";
                }))
                {
                    IsBusy = true;
                    var deleteResult = await _service.AppFile_DeleteAsync(item.Id.Value);
                    IsBusy = false;

                    // The list is refreshed below whether or not the delete succeeded.
                    if (HandleApiResult(deleteResult)) NotifyInfo("Suppression effectuée !");

                    // Rafraichir la liste
                    //
                    SearchCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// Independent of the selection, so adding stays possible with no row selected.
        /// </summary>
        private bool CanAdd() => _service != null && RightsCanAdd;

        [RelayCommand(CanExecute = nameof(CanAdd))]
        private void Add()
        {
            // Ouvrir la fenetre d'ajout
            //
            if(FileLinkId != null)
            {
                // Préparer le viewmodel
                //
                var itemToEdit = new Shared.Model.ToEdit.BERPAppFileToEdit();
                // ActivatorUtilities passes these three values explicitly and resolves any
                // remaining constructor parameters from the app's service provider.
                var vm = ActivatorUtilities.CreateInstance<FileAddViewModel>(App.CurrentApp.Services, FileLinkType, FileLinkId, itemToEdit);
                // The list is refreshed when the window closes, whatever the user did in it.
                UI.OpenWindow<FileAddView, object>(vm, onClosed: () => AddFileCloseAction(vm!));
            }
        }

        /// <summary>
        /// Entry point for files dropped onto the list; it opens the same add window as Add,
        /// pre-filled with the dropped paths.
        /// </summary>
        public void AddFilesDropped(string[] filePaths)
        {
            // An empty drop or a missing linked record opens nothing.
            if (filePaths == null || filePaths.Length == 0)
                return;

            if (FileLinkId == null)
                return;

            var itemToEdit = new Shared.Model.ToEdit.BERPAppFileToEdit();
            var vm = ActivatorUtilities
                .CreateInstance<FileAddViewModel>(
                    App.CurrentApp.Services,
                    FileLinkType,
                    FileLinkId,
                    itemToEdit);

            // Configurer si multi-fichiers
            vm.IsMultipleFile = filePaths.Length > 1;

            // Pré-sélectionner les fichiers
            vm.FilesToAdd.Clear();

            // One entry per path, each with its own edit item so names and comments can differ
            // between files.
            foreach (var filePath in filePaths)
            {
                vm.FilesToAdd.Add(new FileAddViewModel.FileToAdd
                {
                    SelectedFilePath = filePath,
                    ItemToEdit = new Shared.Model.ToEdit.BERPAppFileToEdit()
                });
            }

            // Same refresh-on-close behaviour as Add.
            UI.OpenWindow<FileAddView, object>(vm, onClosed: () => AddFileCloseAction(vm));
        }

        /// <summary>
        /// Reruns the search once the add window closes.
        /// </summary>
        private void AddFileCloseAction(FileAddViewModel vm)
        {
            SearchCommand.Execute(null);
        }


        private bool CanEdit() => SelectedItem != null && RightsCanEdit;

        [RelayCommand(CanExecute = nameof(CanEdit))]
        private void Edit()
        {
            // Ouverture de la fenetre d'edition
            //
            if (SelectedItem != null)
            {
                // Préparer le viewmodel
                //
                if (FileLinkId != null)
                {
                    // Only the selected file's Id is carried into the edit item.
                    var itemToEdit = new Shared.Model.ToEdit.BERPAppFileToEdit { Id = SelectedItem.Id };
                    var vm = ActivatorUtilities.CreateInstance<FileEditViewModel>(App.CurrentApp.Services, FileLinkType, FileLinkId, itemToEdit);
                    UI.OpenWindow<FileEditView, object>(vm, onClosed: () => EditFileCloseAction(vm!));
                }

            }
        }

        /// <summary>
        /// Reruns the search once the edit window closes.
        /// </summary>
        private void EditFileCloseAction(FileEditViewModel vm)
        {
            SearchCommand.Execute(null);
        }

        /// <summary>
        /// Async void so it can be called from property and selection handlers without awaiting;
        /// exceptions are caught inside.
        /// </summary>
        private async void UpdatePreview()
        {
            // Cancels the load started by the previous call so its late result is ignored.
            _previewCancellation?.Cancel();
            _previewCancellation = new System.Threading.CancellationTokenSource();
            var token = _previewCancellation.Token;

            // Resetting first means that deselecting, hiding the preview or choosing a non-image
            // leaves an empty preview rather than the previous image.
            PreviewImageSource = null;
            PreviewTitle = null;
            PreviewComment = null;
            IsPreviewImageVisible = false;
            IsPreviewLoading = false;

            if (SelectedItem == null || !ShowPreviewImage)
            {
                return;
            }

            // Non-image files keep the cleared state; no title or comment is shown for them.
            if (SelectedItem.FileType == FileType.Image)
            {
                PreviewTitle = SelectedItem.FullNameDisplay;
                PreviewComment = SelectedItem.Comment;
                IsPreviewImageVisible = true;
                IsPreviewLoading = true;

                try
                {
                    var imageBytes = await LoadPreviewImageBytesAsync(SelectedItem.Id.Value, token);
                    // Another selection may have started a newer load during the await; this one
                    // then stops without touching the view.
                    if (token.IsCancellationRequested) return;

                    // A null or empty byte array leaves the loading indicator on until the finally
                    // block clears it, with no image.
                    if (imageBytes?.Length > 0)
                    {
                        var bitmap = new System.Windows.Media.Imaging.BitmapImage();
                        using (var imageStream = new MemoryStream(imageBytes))
                        {
                            bitmap.BeginInit();
                            // OnLoad decodes the whole image during EndInit, which lets the
                            // MemoryStream be disposed when the using block ends.
                            bitmap.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                            bitmap.StreamSource = imageStream;
                            bitmap.EndInit();
                        }

                        // A frozen bitmap is read-only and can be used from any thread, including
                        // the UI thread that binds to it.
                        bitmap.Freeze();

                        if (!token.IsCancellationRequested)
                        {
                            PreviewImageSource = bitmap;
                        }
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, $"Error loading preview image {SelectedItem?.Id}");
                }
                finally
                {
                    // A cancelled load leaves the flag alone, because the newer call owns it.
                    if(!token.IsCancellationRequested)
                        IsPreviewLoading = false;
                }
            }
        }

        /// <summary>
        /// Cached files live under the application folder in TempCache; for file id 42 the path is
        /// TempCache/42.cache.
        /// </summary>
        private async Task<byte[]?> LoadPreviewImageBytesAsync(int fileId, CancellationToken token)
        {
            var tempDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TempCache");
            if (!Directory.Exists(tempDir)) Directory.CreateDirectory(tempDir);

            var cachePath = Path.Combine(tempDir, $"{fileId}.cache");
            // A cache hit skips the service entirely.
            if (File.Exists(cachePath))
            {
                return await File.ReadAllBytesAsync(cachePath, token);
            }

            // The token is not passed to the download, so cancellation only takes effect on the
            // cache write and on the caller's checks.
            var result = await _service.AppFile_DownloadByIdAsync(fileId);
            if (result.IsSuccess && result.Data != null)
            {
                // Written before returning, so the next preview of the same id reads from disk; a
                // failed download returns null, which the caller treats as no image.
                await File.WriteAllBytesAsync(cachePath, result.Data, token);
                return result.Data;
            }

            return null;
        }
    }
}
