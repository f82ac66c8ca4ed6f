/*
 * Shows a searchable, paged list of invoices and credit notes, and runs the actions a user takes
 * on them. Every filter lives in CurrentSettings. Its setter notifies the UI and schedules a
 * search. SearchCoreAsync builds the request from those filters plus the company and client in the
 * account store, then writes the status choices back to the settings and saves them. The commands
 * read SelectedItem or SelectedItems and either call the service directly or open an editor window
 * that re-runs the search on success. OnSelectionChanged and OnSearchCompleted re-raise the
 * CanExecute states and the footer totals, which are computed and have no backing field.
 */
using static DRADETO.ERP.Shared.Enums;
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Desktop.Extensions;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Desktop.Views;
using DRADETO.ERP.UI.Desktop.Views.Documents;
using DRADETO.ERP.UI.Shared.Model;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.Core.Tools;
using Fenvanex.Framework.Net.UI.Core.Messages;
using Fenvanex.Framework.Net.UI.Core.Model;
using Fenvanex.Framework.Net.UI.WPF.Configuration;
using Fenvanex.Framework.Net.UI.WPF.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using HandyControl.Tools.Extension;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace DRADETO.ERP.UI.Desktop.ViewModels.Documents;

/// <summary>
/// View model for the factures list.
/// </summary>
internal partial class FactureListViewModel : ERPListViewModelBase<FactureToList, FactureListViewSettings>, IRecipient<EntityChangedMessage<BFactureToEdit>>
{
    /// <summary>
    /// Assigned to Title in the constructor. Public and static, so other code can read the label
    /// without an instance.
    /// </summary>
    public static readonly string ViewTitle = "Factures & Avoirs";
    public static readonly string ViewSubtitle = "Gestion des factures et avoirs clients";

    #region Private vars
    /// <summary>
    /// Supplies the current company, client and user, which scope each search request and drive the
    /// Facture_Write permission checks in the CanExecute predicates.
    /// </summary>
    private readonly ERPAccountStore _accountStore;

    /// <summary>
    /// Null until AvailableStatuts is first read, then kept. The constructor attaches its
    /// PropertyChanged handlers to these item instances.
    /// </summary>
    private List<StatutFilterItem<StatutFacture>> _availableStatuts;
    #endregion

    #region Proprty
    /// <summary>
    /// The toolkit generates a public SiteId property from this field, and that property calls
    /// OnSiteIdChanged after each change.
    /// </summary>
    [ObservableProperty]
    private int? siteId;

    /// <summary>
    /// A site change runs the search at once rather than through TriggerDebouncedSearch, so the
    /// list reflects the new site immediately.
    /// </summary>
    partial void OnSiteIdChanged(int? value)
    {
        SearchCommand.Execute(null);
    }

    /// <summary>
    /// Stored in CurrentSettings rather than a field, so the term is written out each time
    /// SearchCoreAsync calls SaveSettings and read back from the saved settings.
    /// </summary>
    public string SearchTerm
    {
        get => CurrentSettings.SearchTerm;
        set
        {
            CurrentSettings.SearchTerm = value;
            OnPropertyChanged(nameof(SearchTerm));
            // Schedules the search through TriggerDebouncedSearch rather than executing
            // SearchCommand, as the other text and date filters do.
            TriggerDebouncedSearch();
        }
    }

    public List<StatutFilterItem<StatutFacture>> AvailableStatuts
    {
        get
        {
            if (_availableStatuts == null)
            {
                // Builds one filter item per status, six in all. Each IsSelected comes from the
                // saved tuple whose Item1 matches that status, and defaults to true when none is
                // saved. For example, a saved list of only (Payee, false) gives Payee unchecked
                // and the other five checked.
                _availableStatuts = new List<StatutFilterItem<StatutFacture>>
                {
                    new StatutFilterItem<StatutFacture>(StatutFacture.EnAttente, StatutFacture.EnAttente.StatutFacture_GetLabel()) { IsSelected = CurrentSettings.AvailableStatuts.FirstOrDefault(o => o.Item1 == StatutFacture.EnAttente)?.Item2 ?? true },
                    new StatutFilterItem<StatutFacture>(StatutFacture.Envoye, StatutFacture.Envoye.StatutFacture_GetLabel()) { IsSelected = CurrentSettings.AvailableStatuts.FirstOrDefault(o => o.Item1 == StatutFacture.Envoye)?.Item2 ?? true },
                    new StatutFilterItem<StatutFacture>(StatutFacture.PartiellemendPayee, StatutFacture.PartiellemendPayee.StatutFacture_GetLabel()) { IsSelected = CurrentSettings.AvailableStatuts.FirstOrDefault(o => o.Item1 == StatutFacture.PartiellemendPayee)?.Item2 ?? true },
                    new StatutFilterItem<StatutFacture>(StatutFacture.Payee, StatutFacture.Payee.StatutFacture_GetLabel()) { IsSelected = CurrentSettings.AvailableStatuts.FirstOrDefault(o => o.Item1 == StatutFacture.Payee)?.Item2 ?? true },
                    new StatutFilterItem<StatutFacture>(StatutFacture.EnRetard, StatutFacture.EnRetard.StatutFacture_GetLabel()) { IsSelected = CurrentSettings.AvailableStatuts.FirstOrDefault(o => o.Item1 == StatutFacture.EnRetard)?.Item2 ?? true },
                    new StatutFilterItem<StatutFacture>(StatutFacture.Annulee, StatutFacture.Annulee.StatutFacture_GetLabel()) { IsSelected = CurrentSettings.AvailableStatuts.FirstOrDefault(o => o.Item1 == StatutFacture.Annulee)?.Item2 ?? true },
                };
            }
            return _availableStatuts;
        }
        // Copies each item's status and checked state from the incoming list into CurrentSettings,
        // then notifies and schedules a search.
        set
        {
            // Starts from a fresh list so earlier entries are dropped and not accumulated next to
            // the new ones.
            CurrentSettings.AvailableStatuts = new List<Tuple<StatutFacture, bool>>();
            foreach (var item in value)
            {
                CurrentSettings.AvailableStatuts.Add(new Tuple<StatutFacture, bool>(item.Value, item.IsSelected));
            }
            OnPropertyChanged(nameof(AvailableStatuts));
            TriggerDebouncedSearch();
        }
    }

    /// <summary>
    /// Document-date lower bound. A null value goes into the request as is. The matching upper
    /// bound and the due-date pair below follow the same store, notify, schedule pattern.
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
    /// The two Echeance bounds are sent as DateEcheanceFrom and DateEcheanceTo, separately from the
    /// document-date bounds.
    /// </summary>
    public DateTime? FiltreEcheanceFrom
    {
        get => CurrentSettings.FiltreEcheanceFrom;
        set
        {
            CurrentSettings.FiltreEcheanceFrom = value;
            OnPropertyChanged(nameof(FiltreEcheanceFrom));
            TriggerDebouncedSearch();
        }
    }

    public DateTime? FiltreEcheanceTo
    {
        get => CurrentSettings.FiltreEcheanceTo;
        set
        {
            CurrentSettings.FiltreEcheanceTo = value;
            OnPropertyChanged(nameof(FiltreEcheanceTo));
            TriggerDebouncedSearch();
        }
    }

    /// <summary>
    /// Restores the default view: empty search term, the current calendar month as the
    /// document-date range, no due-date range and every status checked. Each setter call here also
    /// schedules a search.
    /// </summary>
    protected override void EraseFilters()
    {
        SearchTerm = string.Empty;
        IsEraseFiltersVisible = true;
        // First day of the current month, taken from DateTime.Now at the time of the call.
        FiltreDateFrom = new System.DateTime(System.DateTime.Now.Year, System.DateTime.Now.Month, 1);
        // One month after the first, minus one day, gives the last day of the same month. Starting
        // from the 1st of a 30-day month gives the 30th; starting from the 1st of February gives
        // the 28th or 29th. Value is safe because the previous line has just set it.
        FiltreDateTo = FiltreDateFrom.Value.AddMonths(1).AddDays(-1);
        FiltreEcheanceFrom = null;
        FiltreEcheanceTo = null;
        // Reading AvailableStatuts here returns the same cached items the constructor subscribed
        // to.
        foreach (var item in AvailableStatuts)
        {
            item.IsSelected = true;
        }
        base.EraseFilters();
    }
    #endregion

    #region Constructors
    /// <summary>
    /// ActivatorUtilities builds instances of this class elsewhere in the same way it builds the
    /// editors here, so every parameter is resolved from the service provider.
    /// </summary>
    public FactureListViewModel(
        IAppLogger logger,
        IDesktopUIService uiService,
        IERPService service,
        ILocalConfigService<FactureListViewSettings> settingsService,
        ERPAccountStore accountStore)
        : base(logger, uiService, settingsService, service)
    {
        IsEraseFiltersVisible = true;
        Title = ViewTitle;
        Subtitle = ViewSubtitle;
        IconKey = "InvoiceTextArrowRight";
        _accountStore = accountStore;

        // Reading AvailableStatuts forces the lazy list to be built from CurrentSettings, so the
        // base constructor must already have made the settings available. Each item then schedules
        // a search whenever it raises PropertyChanged.
        foreach (var item in AvailableStatuts)
        {
            item.PropertyChanged += (_, _) => TriggerDebouncedSearch();
        }
    }

    /// <summary>
    /// Ignores the parameters passed in and uses the saved sort path and direction, so the last
    /// sort chosen is restored on opening.
    /// </summary>
    protected override void InitSort(string defaultSortPath = null, ListSortDirection defaultDirection = ListSortDirection.Ascending)
    {
        base.InitSort(CurrentSettings.SortMemberPath, CurrentSettings.SortDirection);
    }

    /// <summary>
    /// The base initialisation runs first. Paging is then set from the saved page size, but only
    /// when one was stored, so that the first search below already uses that size.
    /// </summary>
    protected override async Task InitializeAsync()
    {
        await base.InitializeAsync();

        if (CurrentSettings.PageSize.HasValue)
            InitPaging(CurrentSettings.PageSize.Value);

        await SearchCommand.ExecuteAsync(null);
    }

    /// <summary>
    /// The totals are computed properties, so bound footers only refresh when their change is
    /// raised explicitly after new results arrive.
    /// </summary>
    protected override void OnSearchCompleted(bool selectionRecovered)
    {
        base.OnSearchCompleted(selectionRecovered);

        OnPropertyChanged(nameof(SelectionTotalHT));
        OnPropertyChanged(nameof(SelectionTotalTTC));
        OnPropertyChanged(nameof(SelectedItemsSummary));
        OnPropertyChanged(nameof(ListTotalHT));
        OnPropertyChanged(nameof(ListTotalTTC));
        OnPropertyChanged(nameof(ListTotalNetAPayer));
    }

    /// <summary>
    /// Every property notification passes through here, so each change to PageSize is copied into
    /// the settings and saved on the next search.
    /// </summary>
    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);
        if (e.PropertyName == nameof(PageSize))
            CurrentSettings.PageSize = this.PageSize;
    }

    /// <summary>
    /// Fills a FactureSearchRequest from the filters and the account store, then calls the service.
    /// It returns the result data on success and null otherwise.
    /// </summary>
    protected override async Task<BaseSearchResponse<FactureToList>> SearchCoreAsync(CancellationToken cancelToken)
    {
        var request = BuildBaseRequest<FactureSearchRequest>();
        request.SearchTerm = SearchTerm;
        request.CompanyId = _accountStore.CurrentCompanyId;
        request.ClientId = _accountStore.CurrentClientId;
        request.SiteId = SiteId;
        request.DateFrom = FiltreDateFrom;
        request.DateTo = FiltreDateTo;
        request.DateEcheanceFrom = FiltreEcheanceFrom;
        request.DateEcheanceTo = FiltreEcheanceTo;

        // Only checked statuses go into StatutList. With none checked, an empty list is sent.
        var statutsSelected = AvailableStatuts.Where(o => o.IsSelected).Select(o => o.Value).ToList();
        request.StatutList = statutsSelected;

        var result = await _service.Facture_SearchAsync(request, cancelToken);


        // The status snapshot and SaveSettings run after the service call but before its result is
        // checked, so the filters are saved even when the search failed.
        CurrentSettings.AvailableStatuts = new List<Tuple<StatutFacture, bool>>();
        foreach (var item in AvailableStatuts)
        {
            CurrentSettings.AvailableStatuts.Add(new Tuple<StatutFacture, bool>(item.Value, item.IsSelected));
        }
        SaveSettings();

        // HandleApiResult decides whether the response counts as a success. The list totals are
        // raised here as well as in OnSearchCompleted.
        if (HandleApiResult(result))
        {
            OnPropertyChanged(nameof(ListTotalHT));
            OnPropertyChanged(nameof(ListTotalTTC));
            OnPropertyChanged(nameof(ListTotalNetAPayer));
            return result.Data;
        }
        return null;
    }
    #endregion

    #region Event handlers
    /// <summary>
    /// Each CanExecute predicate reads SelectedItem or SelectedItems. Without these calls the
    /// toolbar would keep the enabled state computed for the previous selection.
    /// </summary>
    public override void OnSelectionChanged()
    {
        EditCommand.NotifyCanExecuteChanged();
        DeleteSelectionCommand.NotifyCanExecuteChanged();
        PrintPreviewCommand.NotifyCanExecuteChanged();
        GenerateCommand.NotifyCanExecuteChanged();
        OpenOriginalFileCommand.NotifyCanExecuteChanged();
        DuplicateCommand.NotifyCanExecuteChanged();
        CreateCreditNoteCommand.NotifyCanExecuteChanged();
        AddReglementCommand.NotifyCanExecuteChanged();
        AddRegulationWithCreditCommand.NotifyCanExecuteChanged();
        RegulateAutomaticallyCommand.NotifyCanExecuteChanged();
        PrepareMailCommand.NotifyCanExecuteChanged();
        DepositToChorusCommand.NotifyCanExecuteChanged();
        UpdateChorusStatusCommand.NotifyCanExecuteChanged();
        OpenNextRelanceCommand.NotifyCanExecuteChanged();
        DownloadRelance1Command.NotifyCanExecuteChanged();
        DownloadRelance2Command.NotifyCanExecuteChanged();
        DownloadRelance3Command.NotifyCanExecuteChanged();
        OnPropertyChanged(nameof(SelectedItemsSummary));

        OnPropertyChanged(nameof(SelectionTotalHT));
        OnPropertyChanged(nameof(SelectionTotalTTC));
        OnPropertyChanged(nameof(SelectionTotalNetAPayer));
        OnPropertyChanged(nameof(ListTotalHT));
        OnPropertyChanged(nameof(ListTotalTTC));
        OnPropertyChanged(nameof(ListTotalNetAPayer));
    }
    #endregion

    #region Commands
    /// <summary>
    /// Adding needs the service, a logged-in user and the Facture_Write right. It does not depend
    /// on the selection.
    /// </summary>
    private bool CanAdd() => _service != null && _accountStore.CurrentUser != null && _accountStore.CurrentUser.HasPermission(AccessRights.Facture_Write);
    [RelayCommand(CanExecute = nameof(CanAdd))]
    private void Add()
    {
        // The new invoice is pre-filled with the current company, the current client and the site
        // filter, so it opens in the same context the list shows.
        var item = new BFactureToEdit()
        {
            CompanyId = _accountStore.CurrentCompany?.Id,
            ClientId = _accountStore.CurrentClientId,
            SiteId = SiteId
        };

        // ActivatorUtilities resolves the editor's other constructor dependencies from the app's
        // service provider and passes item explicitly. A successful close refreshes the list.
        var subWindowVM = ActivatorUtilities.CreateInstance<FactureEditViewModel>(App.CurrentApp.Services, item);
        UI.OpenWindow<FactureEditView, object>(subWindowVM, onSuccess: () =>
        {
            SearchCommand.Execute(null);
        });
    }

    private bool CanEdit() => SelectedItem != null;
    [RelayCommand(CanExecute = nameof(CanEdit))]
    private async Task Edit()
    {
        // Two paths. When FB_ID_F_FACTURE is set and the status is not EnAttente, the stored
        // original file is opened in an external program. In every other case the in-app editor is
        // opened.
        if (SelectedItem == null) return;

        if (SelectedItem?.FB_ID_F_FACTURE is not null && SelectedItem.Statut != StatutFacture.EnAttente)
        {
            var itemResult = await _service.Facture_GetForEditAsync(SelectedItem.Id);
            if (itemResult?.IsSuccess == true && itemResult.Data?.OriginalAppFileId is not null)
            {
                // The cast is valid because the condition above has already checked that
                // OriginalAppFileId is not null.
                var fileResult = await _service.AppFile_DownloadByIdAsync((int)itemResult.Data.OriginalAppFileId);
                if (fileResult.IsSuccess && fileResult.Data != null)
                {
                    string filePath = null;
                    string tempDir = Path.GetTempPath();

                    // The bytes are first written under a .tmp name in the temp folder. They are
                    // extracted into a folder named after that file, and the first file inside is
                    // chosen. An empty name from NewFileInDirectory skips this step.
                    try
                    {
                        // Tenter d'extraire comme s'il s'agit d'un ZIP (Factur-X ou autre)
                        FileTools.NewFileInDirectory(tempDir, itemResult.Data.NumeroDocument, "tmp", out string fileNameWithExt);
                        if (!string.IsNullOrEmpty(fileNameWithExt))
                        {
                            string tempZipPath = Path.Combine(tempDir, fileNameWithExt);
                            await File.WriteAllBytesAsync(tempZipPath, fileResult.Data);

                            string extractPath = Path.Combine(Path.GetDirectoryName(tempZipPath), Path.GetFileNameWithoutExtension(tempZipPath));
                            ZipTools.ExtractZipFile(tempZipPath, extractPath);
                            // If extraction throws or the folder turns out empty, so that First
                            // throws, control moves to the catch block, which writes the same
                            // bytes as a .pdf instead.
                            filePath = Directory.EnumerateFiles(extractPath).First();
                        }
                    }
                    catch
                    {
                        // Si l'extraction échoue, on déduit qu'il s'agit d'un PDF "normal"
                        FileTools.NewFileInDirectory(tempDir, itemResult.Data.NumeroDocument, "pdf", out string fileNameWithExt);
                        if (!string.IsNullOrEmpty(fileNameWithExt))
                        {
                            await File.WriteAllBytesAsync(Path.Combine(tempDir, fileNameWithExt), fileResult.Data);
                            filePath = Path.Combine(tempDir, fileNameWithExt);
                        }
                    }

                    if (filePath != null)
                    {
                        // UseShellExecute lets the operating system open the file with the
                        // application associated with its extension.
                        Process.Start(new ProcessStartInfo(filePath) { UseShellExecute = true });
                    }
                }
            }
        }
        else
        {
            // Only the Id is set. The editor is given just the key of the invoice to open.
            var item = new BFactureToEdit() { Id = SelectedItem.Id };
            var subWindowVM = ActivatorUtilities.CreateInstance<FactureEditViewModel>(App.CurrentApp.Services, item);
            UI.OpenWindow<FactureEditView, object>(subWindowVM, onSuccess: () =>
            {
                SearchCommand.Execute(null);
            });
        }
    }

    /// <summary>
    /// Deleting is limited to EnAttente invoices and to users with Facture_Write.
    /// </summary>
    private bool CanDelete() => SelectedItem != null && SelectedItem.Statut == StatutFacture.EnAttente && _accountStore.CurrentUser != null && _accountStore.CurrentUser.HasPermission(AccessRights.Facture_Write);
    [RelayCommand(CanExecute = nameof(CanDelete))]
    private async Task DeleteSelectionAsync()
    {
        // The selection is captured before the dialog, so the prompt and the delete call refer to
        // the same invoice even if the selection changes while the dialog is open.
        var item = SelectedItem;
        if (item == null) return;

        if (await UI.ConfirmAsync<ValidationDialogView>($"Supprimer la facture '{item.NumeroDocument}' ?") == true)
        {
            var result = await _service.Facture_DeleteAsync(item.Id);
            // The list is refreshed only when the delete reports success. A failed or null result
            // leaves it as it is.
            if (result?.IsSuccess == true) await SearchCommand.ExecuteAsync(null);
        }
    }

    /// <summary>
    /// Shared by the print, generate, duplicate, payment and mail commands: a selection plus the
    /// Facture_Write right.
    /// </summary>
    private bool CanExecuteOnSelection() => SelectedItem != null && _accountStore.CurrentUser != null && _accountStore.CurrentUser.HasPermission(AccessRights.Facture_Write);
    [RelayCommand(CanExecute = nameof(CanExecuteOnSelection))]
    private async Task PrintPreviewAsync()
    {
        // IsBusy is reset in finally, so an exception from either service call does not leave the
        // view busy.
        IsBusy = true;
        try
        {
            var dataResult = await _service.Facture_GetForEditAsync(SelectedItem.Id);
            if (dataResult?.Data != null)
            {
                var previewResult = await _service.Facture_PrintPreviewAsync(dataResult.Data);
                if (previewResult?.Data?.ReportData != null)
                {
                    // Named after the document number. For example, F001 gives F001_Preview.pdf.
                    _service.OpenByteArrayAsPdf(SelectedItem.NumeroDocument + "_Preview.pdf", previewResult.Data.ReportData);
                }
            }
        }
        finally { IsBusy = false; }
    }

    private bool CanOpenOriginalFile() => SelectedItem != null && !string.IsNullOrEmpty(SelectedItem.NumeroDocument);
    [RelayCommand(CanExecute = nameof(CanOpenOriginalFile))]
    private async Task OpenOriginalFileAsync()
    {
        if (SelectedItem == null || string.IsNullOrEmpty(SelectedItem.NumeroDocument))
        {
            return;
        }

        IsBusy = true;
        try
        {
            // Looks up the attachment record of the main PDF, then opens it by attachment id. A
            // missing name becomes empty and a missing extension becomes .pdf.
            var beaResult = await _service.Facture_GetMainPdfAsync(SelectedItem.Id, SelectedItem.NumeroDocument);
            if (beaResult.IsSuccess && beaResult.Data != null)
            {
                var attachment = beaResult.Data;
                // Utilise la méthode native du service pour éviter les erreurs d'extraction de ZIP
                var openResult = await _service.DownloadAndOpenFileAsync(attachment.Id.Value, attachment.Name ?? string.Empty, attachment.Extension ?? ".pdf");

                if (!openResult.IsSuccess)
                {
                    NotifyError(openResult.ErrorMessage ?? "Impossible d'ouvrir le fichier PDF original.");
                }
            }
            else
            {
                NotifyError(beaResult.ErrorMessage ?? "Le fichier PDF original n'a pas été trouvé dans les pièces jointes.");
            }
        }
        catch (Exception ex)
        {
            NotifyError($"Erreur lors de l'ouverture du fichier : {ex.Message}");
        }
        finally
        {
            IsBusy = false;
        }
    }

    [RelayCommand(CanExecute = nameof(CanExecuteOnSelection))]
    private async Task GenerateAsync()
    {
        // Any dialog result other than true, whether false or null, stops before the service is
        // called.
        if (await UI.ConfirmAsync<ValidationDialogView>($"Générer la facture définitive '{SelectedItem.NumeroDocument}' ?") != true) return;

        IsBusy = true;
        try
        {
            var dataResult = await _service.Facture_GetForEditAsync(SelectedItem.Id);
            if (dataResult?.Data != null)
            {
                // Generation works on the full edit model loaded just before, not on the list row.
                // On success the list is searched again so the row shows the new state.
                var generateResult = await _service.Facture_GenerateAsync(dataResult.Data);
                if (generateResult?.IsSuccess == true)
                {
                    NotifySuccess("Facture générée.");
                    await SearchCommand.ExecuteAsync(null);
                }
            }
        }
        finally { IsBusy = false; }
    }

    [RelayCommand(CanExecute = nameof(CanExecuteOnSelection))]
    private void Duplicate()
    {
        var item = new BFactureToEdit() { Id = SelectedItem.Id };
        var subWindowVM = ActivatorUtilities.CreateInstance<FactureEditViewModel>(App.CurrentApp.Services, item);
        // Duplicate mode is set before the window opens, so the editor starts from a copy of the
        // selected invoice.
        subWindowVM.SetDuplicateMode();
        UI.OpenWindow<FactureEditView, object>(subWindowVM, onSuccess: () => { SearchCommand.Execute(null); });
    }

    /// <summary>
    /// Not offered on a credit note. SelectedItem is not null here because CanExecuteOnSelection
    /// has already checked it.
    /// </summary>
    private bool CanCreateCreditNote() => CanExecuteOnSelection() && SelectedItem?.DocumentType != DocumentType.Avoir;
    [RelayCommand(CanExecute = nameof(CanCreateCreditNote))]
    private void CreateCreditNote()
    {
        var item = new BFactureToEdit() { Id = SelectedItem.Id };
        var subWindowVM = ActivatorUtilities.CreateInstance<FactureEditViewModel>(App.CurrentApp.Services, item);
        subWindowVM.SetCreditNoteMode();
        UI.OpenWindow<FactureEditView, object>(subWindowVM, onSuccess: () => { SearchCommand.Execute(null); });
    }

    [RelayCommand(CanExecute = nameof(CanExecuteOnSelection))]
    private void AddReglement()
    {
        var item = new BReglementToEdit() { CompanyId = _accountStore.CurrentCompanyId };
        // The selected invoice is passed to the payment editor next to the new payment, which only
        // carries the company.
        var subWindowVM = ActivatorUtilities.CreateInstance<ReglementEditViewModel>(App.CurrentApp.Services, item, SelectedItem);
        UI.OpenWindow<ReglementEditView, object>(subWindowVM, onSuccess: () => { SearchCommand.Execute(null); });
    }

    /// <summary>
    /// Requires exactly two selected rows, one credit and one not. An invoice and a credit note
    /// enable it. Two invoices, two credit notes, or any count other than two do not.
    /// </summary>
    private bool CanAddRegulationWithCredit()
    {
        if (_accountStore.CurrentUser != null && _accountStore.CurrentUser.HasPermission(AccessRights.Facture_Write))
        {
            var selectedFactures = SelectedItems.OfType<FactureToList>().ToList();
            if (selectedFactures.Count == 2)
            {
                return selectedFactures.Any(f => f.IsCredit) && selectedFactures.Any(f => !f.IsCredit);
            }
        }
        return false;
    }

    [RelayCommand(CanExecute = nameof(CanAddRegulationWithCredit))]
    private void AddRegulationWithCredit()
    {
        // Each Single relies on the one-credit, one-invoice pair checked in
        // CanAddRegulationWithCredit. Any other selection makes it throw.
        var itemFacture = SelectedItems.OfType<FactureToList>().Single(f => !f.IsCredit);
        var itemAvoir = SelectedItems.OfType<FactureToList>().Single(f => f.IsCredit);

        var item = new BReglementToEdit() { CompanyId = _accountStore.CurrentCompanyId };
        var subWindowVM = ActivatorUtilities.CreateInstance<ReglementEditViewModel>(App.CurrentApp.Services, item, itemFacture);
        subWindowVM.SetCreditNote(itemAvoir);

        UI.OpenWindow<ReglementEditView, object>(subWindowVM, onSuccess: () => { SearchCommand.Execute(null); });
    }

    /// <summary>
    /// Enabled by any non-empty selection, but the body acts only on SelectedItem.
    /// </summary>
    private bool CanRegulateAutomatically() => _accountStore.CurrentUser != null && _accountStore.CurrentUser.HasPermission(AccessRights.Facture_Write) && SelectedItems.Count > 0;
    [RelayCommand(CanExecute = nameof(CanRegulateAutomatically))]
    private async Task RegulateAutomatically()
    {
        // Runs only for a non-credit row that is not fully paid. A null paid total counts as zero.
        if (SelectedItem != null && !SelectedItem.IsCredit && SelectedItem.Reglement_MontantTotal.GetValueOrDefault() < SelectedItem.TotalTTC)
        {
            var newItem = new BReglementToEdit()
            {
                CompanyId = _accountStore.CurrentCompanyId,
                FactureId = SelectedItem.Id,
                RibId = SelectedItem.RibId,
                Commentaire = $"Règlement automatique de la facture {SelectedItem.NumeroDocument}",
                EstAutomatique = true
            };

            // Records the remaining balance as the payment. For example, a TotalTTC of 1200 with
            // 500 already paid gives a Montant of 700.
            newItem.Montant = SelectedItem.TotalTTC - SelectedItem.Reglement_MontantTotal.GetValueOrDefault();
            newItem.DateReglement = System.DateTime.Today;

            // The result is not inspected. A new search is scheduled whether or not the save
            // succeeded.
            var result = await _service.Reglement_EditAsync(newItem);
            TriggerDebouncedSearch();
        }
    }

    [RelayCommand(CanExecute = nameof(CanExecuteOnSelection))]
    private async Task PrepareMailAsync()
    {
        var facture = SelectedItem;
        // Mailing needs a client, a site and a non-blank document number. Otherwise the command
        // does nothing.
        if (facture == null || !facture.ClientId.HasValue || !facture.SiteId.HasValue || string.IsNullOrWhiteSpace(facture.NumeroDocument)) return;

        IsBusy = true;
        try
        {
            // The five requests start at once and are awaited together. If any of them faults,
            // WhenAll throws and the finally block still clears IsBusy.
            var beaTask = _service.Facture_GetMainPdfAsync(facture.Id, facture.NumeroDocument);
            var docTask = _service.Facture_GetForEditAsync(facture.Id);

            var siteRequest = new SiteSearchByIdRequest { SitesIdsToSearch = new List<int> { facture.SiteId.Value } };
            var sitesTask = _service.Sites_SearchByIdsAsync(siteRequest, CancellationToken.None);
            var companyReportTask = _service.CompanyReport_GetForEditAsync(facture.CompanyId, DocumentType.Facture);
            var clientTask = _service.Client_GetForEditAsync(facture.ClientId.Value);

            await Task.WhenAll(beaTask, docTask, sitesTask, companyReportTask, clientTask);

            // Reading Result does not block here, because WhenAll has already completed every
            // task.
            var bea = beaTask.Result.Data;
            var doc = docTask.Result.Data;
            // Use the first site from the search result
            var site = sitesTask.Result.Data?.Items?.FirstOrDefault();
            var companyReport = companyReportTask.Result.Data;
            var client = clientTask.Result.Data;

            // Only the attachment and the edit model are required. The site, the company report
            // settings and the client are passed on even when null.
            if (bea != null && doc != null)
            {
                // The subject and body carry the [NUM_DOC] and [DATE_DOC] tokens, and the document
                // number and date are passed with them. A missing date falls back to today.
                var (isSuccess, message) = await DRADETO.ERP.UI.Desktop.Extensions.MailHelper.PrepareAndOpenEmailAsync(
                    _service,
                    bea,
                    companyReport,
                    client,
                    doc.NumeroDocument ?? "",
                    doc.DateDocument ?? DateTime.Today,
                    site,
                    "Votre facture [NUM_DOC]",
                    "Veuillez trouver ci-joint votre facture du [DATE_DOC]."
                );

                if (isSuccess)
                    NotifySuccess(message);
                else
                    NotifyError(message);
            }
        }
        finally { IsBusy = false; }
    }

    // Statistiques pour les pieds de page
    public decimal SelectionTotalHT => SelectedItems.OfType<FactureToList>().Sum(f => f.IsCredit ? -f.TotalHT : f.TotalHT);
    /// <summary>
    /// Credit notes are subtracted from the sum. For example, an invoice of 1000 with a credit note
    /// of 200 gives 800.
    /// </summary>
    public decimal SelectionTotalTTC => SelectedItems.OfType<FactureToList>().Sum(f => f.IsCredit ? -f.TotalTTC : f.TotalTTC);
    public decimal SelectionTotalNetAPayer => SelectedItems.OfType<FactureToList>().Sum(f => f.IsCredit ? -f.NetAPayer : f.NetAPayer);

    /// <summary>
    /// Summed over CurrentItems, the rows currently loaded, with credit notes negated in the same
    /// way as the selection totals.
    /// </summary>
    public decimal ListTotalHT => CurrentItems.Sum(f => f.IsCredit ? -f.TotalHT : f.TotalHT);
    public decimal ListTotalTTC => CurrentItems.Sum(f => f.IsCredit ? -f.TotalTTC : f.TotalTTC);
    public decimal ListTotalNetAPayer => CurrentItems.Sum(f => f.IsCredit ? -f.NetAPayer : f.NetAPayer);

    /// <summary>
    /// Offered only for a numbered, non-EnAttente document that has no Chorus Pro invoice id yet.
    /// </summary>
    private bool CanDepositToChorus() => SelectedItem != null && !string.IsNullOrEmpty(SelectedItem.NumeroDocument) && string.IsNullOrEmpty(SelectedItem.ChorusIdFacture) && SelectedItem.Statut != StatutFacture.EnAttente;
    [RelayCommand(CanExecute = nameof(CanDepositToChorus))]
    private async Task DepositToChorusAsync()
    {
        if (SelectedItem == null) return;
        IsBusy = true;
        try
        {
            var result = await _service.Facture_SubmitChorusAsync(SelectedItem.Id);
            if (result != null && result.IsSuccess)
            {
                NotifySuccess($"La pièce {SelectedItem.NumeroDocument} a été déposée sur Chorus Pro avec succès !");
            }
            else
            {
                NotifyError("Erreur lors du dépôt : " + result?.ErrorMessage);
            }
        }
        catch (Exception ex)
        {
            NotifyError("Exception : " + ex.Message);
        }
        finally
        {
            IsBusy = false;
            // Both Chorus commands are re-evaluated after every attempt, whether it succeeded or
            // failed.
            DepositToChorusCommand.NotifyCanExecuteChanged();
            UpdateChorusStatusCommand.NotifyCanExecuteChanged();
        }
    }

    /// <summary>
    /// Only documents that already have a Chorus Pro invoice id can have their status refreshed.
    /// </summary>
    private bool CanUpdateChorusStatus() => SelectedItem != null && !string.IsNullOrEmpty(SelectedItem.ChorusIdFacture);
    [RelayCommand(CanExecute = nameof(CanUpdateChorusStatus))]
    private async Task UpdateChorusStatusAsync()
    {
        if (SelectedItem == null) return;
        IsBusy = true;
        try
        {
            var result = await _service.Facture_UpdateChorusStatusAsync(SelectedItem.Id);
            if (result != null && result.IsSuccess)
            {
                // result.Data is the status value returned by the service and is shown to the user
                // as is.
                NotifySuccess($"Statut Chorus Pro pour la pièce {SelectedItem.NumeroDocument} mis à jour : {result.Data}");
            }
            else
            {
                NotifyError("Erreur lors de la mise à jour : " + result?.ErrorMessage);
            }
        }
        catch (Exception ex)
        {
            NotifyError("Exception : " + ex.Message);
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Takes the row as the command parameter rather than reading SelectedItem, so it can be bound
    /// per row.
    /// </summary>
    private bool CanOpenNextRelance(FactureToList facture)
    {
        if (facture == null) return false;

        // Ne pas relancer un avoir, une facture provisoire ou annulée.
        if (facture.DocumentType == DocumentType.Avoir) return false;
        if (facture.Statut == StatutFacture.EnAttente || facture.Statut == StatutFacture.Annulee) return false;

        return true;
    }

    [RelayCommand(CanExecute = nameof(CanOpenNextRelance))]
    private async Task OpenNextRelanceAsync(FactureToList facture)
    {
        IsBusy = true;
        try
        {
            // ProchaineRelance is matched against the ReportType of each reminder parameter set to
            // find the settings for the next level.
            var nextLevel = facture.ProchaineRelance;

            var paramsResult = await _service.RelanceParametres_GetAllAsync();
            if (paramsResult?.IsSuccess != true || paramsResult.Data == null)
            {
                NotifyError("Impossible de récupérer les paramètres de relance.");
                return;
            }

            // Takes the first parameter set for that level. It also needs an Id, because the
            // reminder is built from that Id.
            var targetParam = paramsResult.Data.FirstOrDefault(p => p.ReportType == nextLevel);
            if (targetParam == null || !targetParam.Id.HasValue)
            {
                NotifyError($"Aucun paramétrage trouvé pour le niveau de relance {DocumentType_GetDescription(nextLevel)}.");
                return;
            }

            var relanceResult = await _service.Relance_GetForEditAsync(facture.Id, targetParam.Id.Value);
            if (relanceResult?.IsSuccess != true || relanceResult.Data == null)
            {
                NotifyError("Erreur lors de l'initialisation de la relance.");
                return;
            }

            // The invoice id is filled in when the returned reminder lacks one, so the editor
            // saves it against this invoice.
            if (!relanceResult.Data.FactureId.HasValue)
            {
                relanceResult.Data.FactureId = facture.Id;
            }

            // The editor receives both the prepared reminder and the list row. A successful close
            // refreshes the list.
            var subWindowVM = ActivatorUtilities.CreateInstance<RelanceEditViewModel>(App.CurrentApp.Services, relanceResult.Data, facture);
            UI.OpenWindow<RelanceEditView, object>(subWindowVM, onSuccess: () =>
            {
                SearchCommand.Execute(null);
            });
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Downloading follows the same rules as opening the next reminder: no credit notes, no
    /// EnAttente and no Annulee documents.
    /// </summary>
    private bool CanDownloadRelance(FactureToList facture) => CanOpenNextRelance(facture);
    [RelayCommand(CanExecute = nameof(CanDownloadRelance))]
    private Task DownloadRelance1Async(FactureToList facture) => DownloadRelanceForLevelAsync(facture, DocumentType.Relance1);
    [RelayCommand(CanExecute = nameof(CanDownloadRelance))]
    private Task DownloadRelance2Async(FactureToList facture) => DownloadRelanceForLevelAsync(facture, DocumentType.Relance2);
    [RelayCommand(CanExecute = nameof(CanDownloadRelance))]
    private Task DownloadRelance3Async(FactureToList facture) => DownloadRelanceForLevelAsync(facture, DocumentType.Relance3);

    /// <summary>
    /// Resolves the parameter set for the requested level, then picks the most recent sent reminder
    /// linked to it by DateEnvoi, then opens its stored file. A failed or null search, or no
    /// reminder with a file, ends in the warning.
    /// </summary>
    private async Task DownloadRelanceForLevelAsync(FactureToList facture, DocumentType TypeRelance)
    {
        IsBusy = true;
        try
        {
            // 1. Retrouver le paramétrage pour ce niveau
            var paramsResult = await _service.RelanceParametres_GetAllAsync();
            // A null result or null data leaves targetParam null and produces the error below.
            var targetParam = paramsResult?.Data?.FirstOrDefault(p => p.ReportType == TypeRelance);

            if (targetParam == null)
            {
                NotifyError($"Aucun paramétrage trouvé pour le niveau {TypeRelance}.");
                return;
            }

            // 2. Rechercher les relances déjà envoyées pour cette facture
            var existingRelancesResult = await _service.Relance_SearchByFactureAsync(facture.Id);

            if (existingRelancesResult != null && existingRelancesResult.Data != null)
            {
                var targetRelance = existingRelancesResult.Data
                    .Where(r => r.RelanceParametresId == targetParam.Id)
                    .OrderByDescending(r => r.DateEnvoi)
                    .FirstOrDefault();

                if (targetRelance != null && targetRelance.AppFileId.HasValue)
                {
                    // 3. Télécharger et ouvrir le fichier
                    await _service.DownloadAndOpenFileAsync(targetRelance.AppFileId.Value, $"Relance_{DocumentType_GetDescription(TypeRelance)}_{facture.NumeroDocument}", ".pdf");
                    // Returns right after the download request. The outcome of opening the file is
                    // not checked.
                    return; // Trouvé et tenté d'ouvrir, on quitte
                }
            }

            NotifyWarning($"Aucun fichier de relance trouvé pour le niveau {DocumentType_GetDescription(TypeRelance)}.");
        }
        finally
        {
            IsBusy = false;
        }
    }
    #endregion

    #region Messages
    /// <summary>
    /// Each message about a changed invoice runs the search at once, not through the debounced
    /// path.
    /// </summary>
    public void Receive(EntityChangedMessage<BFactureToEdit> message)
    {
        SearchCommand.Execute(null);
    }
    #endregion

    /// <summary>
    /// EraseFilters runs first, so every other filter returns to its default before the status
    /// preset is applied.
    /// </summary>
    public void SetFilters(FacturesListFiltersToSelect filtersToSelect)
    {
        this.EraseFilters();

        switch (filtersToSelect)
        {
            // Retard leaves only EnRetard checked and clears the other statuses.
            case FacturesListFiltersToSelect.Retard:
                foreach (var item in AvailableStatuts)
                {
                    if (item.Value == StatutFacture.EnRetard)
                    {
                        item.IsSelected = true;
                    }
                    else
                    {
                        item.IsSelected = false;
                    }

                }
                break;
            // ARelancer applies the same status selection as Retard: only EnRetard checked.
            case FacturesListFiltersToSelect.ARelancer:
                foreach (var item in AvailableStatuts)
                {
                    if (item.Value == StatutFacture.EnRetard)
                    {
                        item.IsSelected = true;
                    }
                    else
                    {
                        item.IsSelected = false;
                    }
                }
                break;
            default:
                break;
        }
        // Schedules one more search after the status changes, on top of those the filter setters
        // above have already scheduled.
        TriggerDebouncedSearch();
    }

    /// <summary>
    /// Presets accepted by SetFilters. Any other value keeps the defaults that EraseFilters
    /// restores.
    /// </summary>
    public enum FacturesListFiltersToSelect
    {
        Retard,
        ARelancer
    }
}
