/*
 * Shows the history of accounting exports and lets the user create, delete and download exports.
 * The search term and date filters are stored directly in CurrentSettings, and each change starts
 * a debounced search. SearchCoreAsync sends these filters with the current company, then saves the
 * settings. When the selection changes, the invoices linked to that export are loaded. The delete
 * and download commands are enabled only while an export is selected. Download writes each linked
 * document file and the export content into a folder the user picks, then opens that folder.
 */
using Fenvanex.Framework.Net.Core.Logging;
using static Fenvanex.Framework.Net.Core.Model.Enums;
using Fenvanex.Framework.Net.UI.Core.Services;
using Fenvanex.Framework.Net.UI.Core.ViewModels;
using Fenvanex.Framework.Net.UI.WPF.Configuration;
using Fenvanex.Framework.Net.UI.WPF.Services;
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Desktop.Services;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Desktop.Views;
using DRADETO.ERP.UI.Desktop.Views.Documents;
using DRADETO.ERP.UI.Shared.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using HandyControl.Data;
using Mapster;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace DRADETO.ERP.UI.Desktop.ViewModels.Documents
{
    /// <summary>
    /// Persisted per-view settings that the search reads. The property setters of the view model
    /// write into this object, so a later SaveSettings call keeps the latest filters.
    /// </summary>
    public class ExportComptaListViewSettings : DesktopViewSettings
    {
        public string SearchTerm { get; set; } = string.Empty;
        public DateTime? FiltreDateFrom { get; set; }
        public DateTime? FiltreDateTo { get; set; }

        /// <summary>
        /// When null, InitializeAsync leaves the base paging as it is.
        /// </summary>
        public int? PageSize { get; set; }
    }

    internal partial class ExportComptaListViewModel : ERPListViewModelBase<ExportComptaToList, ExportComptaListViewSettings>
    {
        public static readonly string ViewTitle = "Historique des exports";
        public static readonly string ViewSubtitle = "Consultation et génération des exports comptables";

        private readonly ERPAccountStore _accountStore;

        #region Properties

        /// <summary>
        /// Setting this property raises the change notification and then starts a debounced search,
        /// so quick typing does not send one request per keystroke.
        /// </summary>
        public string SearchTerm
        {
            get => CurrentSettings.SearchTerm;
            set
            {
                CurrentSettings.SearchTerm = value;
                OnPropertyChanged(nameof(SearchTerm));
                TriggerDebouncedSearch();
            }
        }

        /// <summary>
        /// Both date bounds are sent unchanged as DateFrom/DateTo; null means that side is
        /// unbounded as far as this code is concerned.
        /// </summary>
        public DateTime? FiltreDateFrom
        {
            get => CurrentSettings.FiltreDateFrom;
            set
            {
                CurrentSettings.FiltreDateFrom = value;
                OnPropertyChanged(nameof(FiltreDateFrom));
                TriggerDebouncedSearch();
            }
        }

        public DateTime? FiltreDateTo
        {
            get => CurrentSettings.FiltreDateTo;
            set
            {
                CurrentSettings.FiltreDateTo = value;
                OnPropertyChanged(nameof(FiltreDateTo));
                TriggerDebouncedSearch();
            }
        }

        /// <summary>
        /// Invoices linked to the selected export. LoadInvoicesAsync fills this list, and it is
        /// reset to null when nothing is selected.
        /// </summary>
        [ObservableProperty]
        private List<FactureToList>? selectedExportFactures;

        #endregion

        public ExportComptaListViewModel(IAppLogger logger, IDesktopUIService uiService, IERPService service,
           ILocalConfigService<ExportComptaListViewSettings> settingsService, ERPAccountStore accountStore)
           : base(logger, uiService, settingsService, service)
        {
            Title = ViewTitle;
            Subtitle = ViewSubtitle;
            IconKey = "FileExportOutline";
            _accountStore = accountStore;
        }

        #region Overrides Base

        /// <summary>
        /// The arguments are ignored; the sort saved in settings always wins over any default
        /// passed in.
        /// </summary>
        protected override void InitSort(string? defaultSortPath = null, System.ComponentModel.ListSortDirection defaultDirection = System.ComponentModel.ListSortDirection.Ascending)
        {
            base.InitSort(CurrentSettings.SortMemberPath, CurrentSettings.SortDirection);
        }

        /// <summary>
        /// The order matters: base initialisation comes first, then the saved page size is applied,
        /// so the initial search already uses the restored paging.
        /// </summary>
        protected override async Task InitializeAsync()
        {
            await base.InitializeAsync();

            if (CurrentSettings.PageSize.HasValue)
            {
                InitPaging(CurrentSettings.PageSize.Value);
            }

            // On déclenche la recherche initiale
            await SearchCommand.ExecuteAsync(null);
        }

        /// <summary>
        /// Copies every PageSize change into settings; it is written to storage at the next
        /// SaveSettings in SearchCoreAsync.
        /// </summary>
        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.PropertyName == nameof(PageSize))
            {
                CurrentSettings.PageSize = PageSize;
            }
        }

        /// <summary>
        /// BuildBaseRequest supplies the common fields, such as paging and sort. This method adds
        /// the filters and scopes the request to the current company.
        /// </summary>
        protected override async Task<Fenvanex.Framework.Net.Core.Model.Service.BaseSearchResponse<ExportComptaToList>?> SearchCoreAsync(CancellationToken cancelToken)
        {
            var request = BuildBaseRequest<ExportComptaSearchRequest>();

            request.SearchTerm = SearchTerm;
            request.CompanyId = _accountStore.CurrentCompanyId;
            request.DateFrom = FiltreDateFrom;
            request.DateTo = FiltreDateTo;

            var result = await _service.ExportCompta_SearchAsync(request, cancelToken);
            // Settings are saved before the result is checked, so the filters persist even when
            // the API call fails.
            SaveSettings();
            if (HandleApiResult(result))
            {
                return result.Data;
            }

            // A null return means the API call failed; HandleApiResult has already dealt with the
            // failure.
            return null;
        }

        /// <summary>
        /// Called on each selection change. It reloads or clears the linked invoices, then
        /// re-evaluates both commands that need a selection.
        /// </summary>
        public override void OnSelectionChanged()
        {
            if (SelectedItem != null)
            {
                // The task is not awaited, so this handler returns at once and
                // SelectedExportFactures is updated only when the response arrives.
                _ = LoadInvoicesAsync();
                
            }
            else
            {
                SelectedExportFactures = null;
            }

            DownloadExportCommand.NotifyCanExecuteChanged();
            DeleteSelectionCommand.NotifyCanExecuteChanged();
            OnPropertyChanged(nameof(SelectedItemsSummary));
        }

        /// <summary>
        /// The selection is re-checked because it may have been cleared since the call was
        /// scheduled. The request uses no cancellation token.
        /// </summary>
        private async Task LoadInvoicesAsync()
        {
            if (SelectedItem == null)
                return;

            var request = new FactureSearchRequest
            {
                CompanyId = _accountStore.CurrentCompanyId,
                ExportId = SelectedItem.Id               
            };

            var response = await _service.Facture_SearchAsync(request, default);
            if (HandleApiResult(response))
            {
                // Ends up null if either Data or Items is null.
                SelectedExportFactures = response.Data?.Items?.ToList();
            }
        }
        #endregion

        #region Commands

        /// <summary>
        /// Opens the invoice picker dialog; the invoices chosen there are sent in one export
        /// request for the current company, and the list is refreshed after a successful export.
        /// </summary>
        [RelayCommand]
        private async Task Add()
        {
            var dialog = ActivatorUtilities.CreateInstance<FacturesSelectViewModel>(App.CurrentApp.Services);

            var result = await UI.ShowDialogAsync<FacturesSelectView, List<FactureToList>>(dialog);

            // A null or empty result, for example when the dialog is cancelled, creates no export.
            if (result != null && result.Any())
            {

                var exportRequest = new ExportComptaExportFacturesRequest
                {
                    CompanyId = _accountStore.CurrentCompanyId,
                    FactureIds = result.Select(f => f.Id).ToList()
                };
                var response = await _service.ExportCompta_ExportFacturesAsync(exportRequest);

                if (HandleApiResult(response))
                {
                    NotifySuccess("Export généré avec succès.");
                    await SearchCommand.ExecuteAsync(null);
                }

            }
        }

        /// <summary>
        /// Shares its rule with CanDownloadExport; both are refreshed in OnSelectionChanged.
        /// </summary>
        private bool CanDelete() => SelectedItem != null;

        [RelayCommand(CanExecute = nameof(CanDelete))]
        private async Task DeleteSelectionAsync()
        {
            // The selection is captured once so that the confirmation message and the deleted Id
            // refer to the same export.
            var item = SelectedItem;
            if (item == null)
                return;

            // 1. Demander confirmation à l'utilisateur
            string message = $"Voulez-vous vraiment supprimer l'export du {item.DateExport:dd/MM/yyyy HH:mm} ?\n" +
                             $"Les factures liées redeviendront exportables.";

            // The API is called only after the user confirms; on success the list is searched
            // again, which refreshes the selection.
            if (await UI.ConfirmAsync<ValidationDialogView>(message))
            {
                // 2. Appel du service API
                var response = await _service.ExportCompta_DeleteAsync(item.Id);

                if (HandleApiResult(response))
                {
                    NotifySuccess("Export supprimé.");
                    await SearchCommand.ExecuteAsync(null);
                }
            }
        }

        private bool CanDownloadExport() => SelectedItem != null;

        /// <summary>
        /// Asks for a target folder. It writes every linked document that has an AppFileId, then
        /// the export content itself, and finally opens the folder in the shell.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanDownloadExport))]
        private async Task DownloadExportAsync()
        {
            // The export is captured now, so a selection change during the downloads cannot
            // switch the content written into the folder.
            var export = SelectedItem;
            if (export == null)
                return;

            // 1. Demander le dossier de destination
            OpenFolderDialog folderDialog = new OpenFolderDialog
            {
                Title = "Sélectionnez le dossier de destination pour l'export",
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)
            };

            if (folderDialog.ShowDialog() == true)
            {
                string targetPath = folderDialog.FolderName;

                // 2. Récupérer la liste des documents liés à l'export (via API)
                var docResult = await _service.ExportCompta_GetDocumentsAsync(export.Id);

                // Documents are processed one after another; a failed or empty list skips this
                // step, but the export content is still written below.
                if (HandleApiResult(docResult) && docResult.Data != null)
                {
                    foreach (var doc in docResult.Data)
                    {
                        // Si le document a un fichier associé
                        if (doc.AppFileId.HasValue)
                        {
                            // 3. Télécharger le fichier binaire
                            var fileResult = await _service.AppFile_DownloadByIdAsync(doc.AppFileId.Value);

                            // A file whose download fails or returns no data is skipped, and the
                            // loop moves on to the next document.
                            if (fileResult.IsSuccess && fileResult.Data != null)
                            {
                                // Construction du nom : Numero + Extension (ex: 2023.001.csv)
                                string fileName = $"{doc.NumeroDocument}.{doc.Extension?.TrimStart('.')}";
                                string fullPath = System.IO.Path.Combine(targetPath, fileName);

                                // WriteAllBytesAsync overwrites any existing file with the same
                                // name in the folder.
                                await System.IO.File.WriteAllBytesAsync(fullPath, fileResult.Data);
                            }
                        }
                    }
                }

                // Contenu is written only when it is non-empty, under ExportFileName, using
                // Encoding.UTF8, which writes a byte-order mark.
                if (!string.IsNullOrEmpty(export.Contenu))
                {
                    await System.IO.File.WriteAllTextAsync(
                        System.IO.Path.Combine(targetPath, export.ExportFileName),
                        export.Contenu,
                        Encoding.UTF8
                    );
                }
                // This message appears whenever a folder was chosen, even if some documents were
                // skipped or the document list failed.
                NotifySuccess("Téléchargement terminé.");

                // Ouvrir le dossier dans l'explorateur
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(targetPath) { UseShellExecute = true });
            }
        }
        #endregion
    }
}
