/*
 * Implements the quote editor's line handling, totals, saving, report generation and client and
 * site selection. Changes to the line collection or to a line's amount, rate or option fields
 * funnel into RecalculateTotals, which renumbers the lines, marks which ones count, and rebuilds
 * the totals and the VAT table on ItemToEdit. Saving, printing and generating first copy the
 * observable Lignes into ItemToEdit.Lignes, so the service sees the lines as they are on screen.
 * Generation saves first and generates only when the save returns an id, then reloads the entity.
 * Client and site selection share one flag that drops overlapping calls.
 */
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.UI.Desktop.Views;
using Microsoft.Extensions.DependencyInjection;
using static DRADETO.ERP.Shared.Enums;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Desktop.Extensions;
using DRADETO.ERP.UI.Desktop.Services;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Desktop.Views;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using Fenvanex.Framework.Net.UI.Core;
using Fenvanex.Framework.Net.UI.Core.Messages;
using Fenvanex.Framework.Net.UI.Core.Services;
using Fenvanex.Framework.Net.UI.Core.ViewModels;
using Fenvanex.Framework.Net.UI.WPF;
using Fenvanex.Framework.Net.UI.WPF.ViewModels;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using System.Windows;
using System.Runtime.CompilerServices;
using Fenvanex.Framework.Net.UI.WPF.Services;

namespace DRADETO.ERP.UI.Desktop.ViewModels;

internal partial class DevisEditViewModel : ERPFormViewModelBase<BDevisToEdit>
{
    #region Commands Execution

    /// <summary>
    /// Keeps line subscriptions in step with the collection: added lines get OnLignePropertyChanged
    /// and removed ones lose it, so a removed line no longer triggers recalculation. After any
    /// change it reindexes, recalculates and reloads article attachments for the whole quote.
    /// </summary>
    private void OnLignesCollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        if (e.NewItems != null)
        {
            foreach (BDevisLigneToEdit item in e.NewItems)
            {
                item.PropertyChanged += OnLignePropertyChanged;
            }
        }

        if (e.OldItems != null)
        {
            foreach (BDevisLigneToEdit item in e.OldItems)
            {
                item.PropertyChanged -= OnLignePropertyChanged;
            }
        }

        // Runs before RecalculateTotals, whose RefreshLevelsTexts also writes LineIndex from each
        // line's position.
        ReorderIndex();
        RecalculateTotals();
        LoadArticleAttachmentsCommand.Execute(ItemToEdit);
    }

    /// <summary>
    /// Only the listed pricing and option properties trigger a recalculation, so edits to other
    /// fields such as text cost nothing. A change of ArticleId reloads the attachments instead.
    /// </summary>
    private void OnLignePropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName is nameof(BDevisLigneToEdit.MontantHT)
                           or nameof(BDevisLigneToEdit.TauxTva)
                           or nameof(BDevisLigneToEdit.TauxRemise)
                           or nameof(BDevisLigneToEdit.IsOptional)
                           or nameof(BDevisLigneToEdit.RemiseMontant)
                           or nameof(BDevisLigneToEdit.PrixUnitaireHT)
                           or nameof(BDevisLigneToEdit.Quantite)
                           or nameof(BDevisLigneToEdit.IsOptionalSelected))
        {
            RecalculateTotals();
        }

        if (e.PropertyName == nameof(BDevisLigneToEdit.ArticleId))
        {
            LoadArticleAttachmentsCommand.Execute(ItemToEdit);
        }
    }

    /// <summary>
    /// Remembers the number last written into each line's LineLevelText. Its keys are held weakly,
    /// so lines dropped from the collection are not kept alive by it.
    /// </summary>
    private readonly ConditionalWeakTable<BDevisLigneToEdit, string> _lastAutoLevelTexts = new();

    /// <summary>
    /// Gives each line a hierarchical number from its LineLevel and position, for example levels 0,
    /// 1, 1, 0 give "1", "1.1", "1.2", "2". A line whose text was typed by hand keeps it and does
    /// not advance the counter at its level, and its children build their prefix from that text.
    /// </summary>
    private void RefreshLevelsTexts()
    {
        if (Lignes == null) return;
        // One slot per level: the text of the most recent line seen at that level, used as the
        // prefix for the level below.
        string[] lastTextAtLevel = new string[10];
        int[] counters = new int[10];

        for (var i = 0; i < Lignes.Count; i++)
        {
            var l = Lignes[i];

            // LineIndex is 1-based and follows the collection order.
            l.LineIndex = i + 1;

            var level = l.LineLevel;
            // Clamped to 0..9 so a level outside that range cannot index past the ten-slot arrays.
            if (level < 0) level = 0;
            if (level >= 10) level = 9;

            // Reset deeper levels if we go back up the hierarchy
            for (int j = level + 1; j < 10; j++)
            {
                counters[j] = 0;
            }

            string prefix = "";
            if (level > 0)
            {
                prefix = lastTextAtLevel[level - 1] + ".";
            }

            // The counter advances only when an automatic number is kept. With an overridden first
            // line "A" and a plain second line at level 0, the second line still gets "1".
            int currentCounter = counters[level] + 1;
            string defaultText = prefix + currentCounter.ToString();

            // An empty text, one equal to the computed default, or one equal to the text last
            // assigned here counts as not overridden, so the line keeps following renumbering.
            if (string.IsNullOrEmpty(l.LineLevelText) || l.LineLevelText == defaultText
                || (_lastAutoLevelTexts.TryGetValue(l, out var lastAutoText) && l.LineLevelText == lastAutoText))
            {
                // Matching the remembered automatic text means a line numbered "2" that should now
                // be "3" is renumbered rather than treated as a manual text.
                l.IsLineLevelTextOverridden = false;
            }
            else
            {
                l.IsLineLevelTextOverridden = true;
            }

            if (l.IsLineLevelTextOverridden)
            {
                // The manual text becomes the prefix for deeper lines, so a child of "A" is
                // numbered "A.1".
                lastTextAtLevel[level] = l.LineLevelText ?? defaultText;
            }
            else
            {
                l.LineLevelText = defaultText;
                // Recorded so the next pass can tell this automatic text from one the user typed.
                _lastAutoLevelTexts.AddOrUpdate(l, defaultText);
                lastTextAtLevel[level] = defaultText;
                counters[level] = currentCounter;
            }
        }
    }

    /// <summary>
    /// Renumbering and the inclusion flags are refreshed first because the sums below read
    /// IsIncludedInTotal. Example: a plain line of 100 HT, a selected option of 50 and an
    /// unselected option of 30 give TotalHT 150, TotalHT_Options 80 and TotalHT_SansOptions 100.
    /// </summary>
    private void RecalculateTotals()
    {
        if (ItemToEdit == null) return;

        RefreshLevelsTexts();
        RefreshHierarchyAndInclusions();

        ItemToEdit.TotalHT = Lignes.Where(l => l.IsIncludedInTotal).Sum(l => l.MontantHT);
        ItemToEdit.TotalTVA = Lignes.Where(l => l.IsIncludedInTotal).Sum(l => l.MontantTVA);
        ItemToEdit.TotalTTC = Lignes.Where(l => l.IsIncludedInTotal).Sum(l => l.MontantTTC);

        // The option totals take every optional line, whether selected or not.
        ItemToEdit.TotalHT_Options = Lignes.Where(l => l.IsOptional).Sum(l => l.MontantHT);
        ItemToEdit.TotalTVA_Options = Lignes.Where(l => l.IsOptional).Sum(l => l.MontantTVA);
        ItemToEdit.TotalTTC_Options = Lignes.Where(l => l.IsOptional).Sum(l => l.MontantTTC);

        ItemToEdit.TotalHT_SansOptions = Lignes.Where(l => !l.IsOptional).Sum(l => l.MontantHT);
        ItemToEdit.TotalTVA_SansOptions = Lignes.Where(l => !l.IsOptional).Sum(l => l.MontantTVA);
        ItemToEdit.TotalTTC_SansOptions = Lignes.Where(l => !l.IsOptional).Sum(l => l.MontantTTC);

        // The VAT table is rebuilt from the same inclusion flags, so it matches TotalHT and
        // TotalTVA.
        UpdateTableTva();
    }

    private void RefreshHierarchyAndInclusions()
    {
        foreach (var line in Lignes)
        {
            // A plain line always counts. An optional line counts only while IsOptionalSelected is
            // true.
            line.IsIncludedInTotal = !line.IsOptional || line.IsOptionalSelected;
        }
    }

    private void UpdateTableTva()
    {
        TableTva.Clear();
        // Lines without a rate are grouped under 0, and groups are sorted by rate. For example,
        // rates 20, 10 and 20 give two rows: 10, then 20 with two lines summed.
        var groups = Lignes.Where(l => l.IsIncludedInTotal).GroupBy(l => l.TauxTva ?? 0).OrderBy(g => g.Key);
        foreach (var g in groups)
        {
            TableTva.Add(new BDevisTvaRecapToEdit
            {
                Taux = g.Key,
                BaseHT = g.Sum(l => l.MontantHT),
                MontantTva = g.Sum(l => l.MontantTVA)
            });
        }
    }

    private void UpdateSelectedClientName()
    {
        // Each name becomes null when ItemToEdit or the selected entity is missing.
        SelectedClientContractantName = ItemToEdit?.SelectedClient_Contractant?.Nom;
        SelectedClientFactureName = ItemToEdit?.SelectedClient_Facture?.Nom;
        SelectedSiteName = ItemToEdit?.SelectedSite?.Nom_Site;
    }

    protected override bool CanSave()
    {
        // Adds the user's quote-edit right on top of the base checks.
        return CanUserEditDevis && base.CanSave();
    }

    /// <summary>
    /// Returns the saved id, or null when there is no item, no result, HandleApiResult returns
    /// false, or the result has no id. Callers such as GenerateInternalAsync use null to stop.
    /// </summary>
    protected override async Task<object?> SaveCoreAsync()
    {
        if (ItemToEdit == null) return null;

        // Copies the on-screen lines into the DTO, because the service receives ItemToEdit and not
        // the observable collection.
        ItemToEdit.Lignes = Lignes.ToList();

        var result = await _service.Devis_EditAsync(ItemToEdit);

        if (result != null && HandleApiResult(result))
        {
            if (result.Data.HasValue)
            {
                // The returned id is written back so a new quote gets its id, and the files panel
                // is re-linked to it so attachments attach to the saved quote.
                ItemToEdit.Id = result.Data.Value;

                DevisFilesVM.FileLinkType = DRADETO.ERP.Shared.Model.Enums.Enums.FileLinkType.Devis;
                DevisFilesVM.FileLinkId = result.Data.Value;

                // Other listeners get the saved item through the weak messenger, which does not
                // keep this view model alive.
                WeakReferenceMessenger.Default.Send(new EntityChangedMessage<BDevisToEdit>(ItemToEdit));

                return result.Data.Value;
            }
        }

        return null;
    }

    /// <summary>
    /// The visibility properties are computed from the CanExecute checks, so they are raised here
    /// along with each command to keep the menu in step with the selected line.
    /// </summary>
    protected override void RefreshCommandsState()
    {
        base.RefreshCommandsState();
        AddLigneCommand.NotifyCanExecuteChanged();
        DeleteLigneCommand.NotifyCanExecuteChanged();
        TransformToTitleLineCommand.NotifyCanExecuteChanged();
        OnPropertyChanged(nameof(IsTransformToTitleLineVisible));
        TransformToNormalLineCommand.NotifyCanExecuteChanged();
        OnPropertyChanged(nameof(IsTransformToNormalLineVisible));
        GenerateOnlyCommand.NotifyCanExecuteChanged();
        GenerateAndEmailCommand.NotifyCanExecuteChanged();
        GenerateAndOpenCommand.NotifyCanExecuteChanged();
        PrintPreviewCommand.NotifyCanExecuteChanged();
        PrintDuplicataCommand.NotifyCanExecuteChanged();
        SelectClientContractantCommand.NotifyCanExecuteChanged();
        CreateClientContractantCommand.NotifyCanExecuteChanged();
        EditClientContractantCommand.NotifyCanExecuteChanged();
        RefreshClientContractantCommand.NotifyCanExecuteChanged();
        SelectClientFactureCommand.NotifyCanExecuteChanged();
        CreateClientFactureCommand.NotifyCanExecuteChanged();
        EditClientFactureCommand.NotifyCanExecuteChanged();
        RefreshClientFactureCommand.NotifyCanExecuteChanged();
        SelectSiteCommand.NotifyCanExecuteChanged();
        CreateSiteCommand.NotifyCanExecuteChanged();
        EditSiteCommand.NotifyCanExecuteChanged();
        RefreshSiteCommand.NotifyCanExecuteChanged();
    }

    #endregion

    #region Invoked Commands

    /// <summary>
    /// Renders the current unsaved state: the lines are copied into the DTO and sent for a report
    /// without saving. IsBusy is cleared in finally even if the call throws. Nothing opens when no
    /// report bytes come back.
    /// </summary>
    [RelayCommand]
    private async Task PrintPreviewAsync()
    {
        if (ItemToEdit == null) return;
        IsBusy = true;
        try
        {
            ItemToEdit.Lignes = Lignes.ToList();
            var result = await _service.Devis_PrintPreviewAsync(ItemToEdit, isDuplicata: false);
            if (result?.Data?.ReportData != null)
            {
                string fileName = $"{ItemToEdit.NumeroDevis ?? "Devis"}_Preview.pdf";
                _service.OpenByteArrayAsPdf(fileName, result.Data.ReportData);
            }
        }
        finally { IsBusy = false; }
    }
    /// <summary>
    /// Same flow as the preview, with isDuplicata set to true.
    /// </summary>
    [RelayCommand]
    private async Task PrintDuplicataAsync()
    {
        if (ItemToEdit == null) return;
        IsBusy = true;
        try
        {
            ItemToEdit.Lignes = Lignes.ToList();
            var result = await _service.Devis_PrintPreviewAsync(ItemToEdit, isDuplicata: true);
            if (result?.Data?.ReportData != null)
            {
                string fileName = $"{ItemToEdit.NumeroDevis ?? "Devis"}_Preview.pdf";
                _service.OpenByteArrayAsPdf(fileName, result.Data.ReportData);
            }
        }
        finally { IsBusy = false; }
    }
    /// <summary>
    /// Same flow as the preview, with sansPrix set to true.
    /// </summary>
    [RelayCommand]
    private async Task PrintSansPrixAsync()
    {
        if (ItemToEdit == null) return;
        IsBusy = true;
        try
        {
            ItemToEdit.Lignes = Lignes.ToList();
            var result = await _service.Devis_PrintPreviewAsync(ItemToEdit, isDuplicata: false, sansPrix: true);
            if (result?.Data?.ReportData != null)
            {
                string fileName = $"{ItemToEdit.NumeroDevis ?? "Devis"}_Preview.pdf";
                _service.OpenByteArrayAsPdf(fileName, result.Data.ReportData);
            }
        }
        finally { IsBusy = false; }
    }

    /// <summary>
    /// Unlike CanAddLigne, generation also needs the edit right and the base save checks, since it
    /// saves first.
    /// </summary>
    protected bool CanGenerate() => ItemToEdit != null && !IsReadOnly && CanUserEditDevis && base.CanSave();

    [RelayCommand(CanExecute = nameof(CanGenerate))]
    private async Task GenerateOnlyAsync()
    {
        await GenerateInternalAsync(openEmail: false, openPdf: false);
    }

    [RelayCommand(CanExecute = nameof(CanGenerate))]
    private async Task GenerateAndEmailAsync()
    {
        await GenerateInternalAsync(openEmail: true, openPdf: false);
    }

    [RelayCommand(CanExecute = nameof(CanGenerate))]
    private async Task GenerateAndOpenAsync()
    {
        await GenerateInternalAsync(openEmail: false, openPdf: true);
    }

    /// <summary>
    /// Asks for confirmation, saves, then generates only if the save produced an id. On success it
    /// writes back the final id and number before the optional email or PDF, so both use the new
    /// number. It then reloads the entity so the screen shows what the service stored.
    /// </summary>
    private async Task GenerateInternalAsync(bool openEmail, bool openPdf)
    {
        if (ItemToEdit == null) return;

        var confirmed = await UI.ConfirmAsync<ValidationDialogView>(
            $"Générer le devis définitif ?\nCela attribuera un numéro final et verrouillera le document.",
            vm =>
            {
                vm.IconValidationKey = "ProgressQuestion";
                vm.LabelForValidation = "Générer !";
            });

        if (!confirmed) return;

        IsBusy = true;

        try
        {
            var savedId = await SaveCoreAsync();

            if (savedId != null)
            {
                var result = await _service.Devis_GenerateAsync(ItemToEdit);

                if (result?.IsSuccess == true && result.Data != null)
                {
                    NotifySuccess("Devis généré avec succés.");

                    // Sent without an entity, unlike the message in SaveCoreAsync, which carries
                    // the saved item.
                    WeakReferenceMessenger.Default.Send(new EntityChangedMessage<BDevisToEdit>());

                    ItemToEdit.Id = result.Data.SavedItemId;
                    ItemToEdit.NumeroDevis = result.Data.NewDevisNumber;

                    if (openEmail)
                    {
                        await PrepareDevisEmailAsync(result.Data);
                    }

                    // The PDF opens only when openPdf is true and the response carries report
                    // bytes.
                    if (openPdf && result.Data.OriginalReportData != null)
                    {
                        string fileName = $"{ItemToEdit.NumeroDevis ?? "Devis"}.pdf";
                        _service.OpenByteArrayAsPdf(fileName, result.Data.OriginalReportData);
                    }

                    await LoadEntityCommand.ExecuteAsync(null);
                }
            }
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Collects what the mail helper needs: the company's report settings for quotes, fetched only
    /// when CompanyId is set, and the contracting client's details. The email text contains the
    /// [NUM_DOC] and [DATE_DOC] markers and is passed along with the number and date. A failed
    /// result is shown as an error notification.
    /// </summary>
    private async Task PrepareDevisEmailAsync(DevisGenerateResponse data)
    {
        if (ItemToEdit == null || data.OriginalReportData == null) return;

        BAppCompanyReportToEdit? reportResult = null;
        if (ItemToEdit.CompanyId != null)
        {
            var result = await _service.CompanyReport_GetForEditAsync(ItemToEdit.CompanyId.Value, DocumentType.Devis);
            reportResult = result?.Data;
        }

        BClientToEdit? client = null;
        // With no contracting client the call is made with id 0, and its Data, possibly null, is
        // passed on as the client.
        var entityDetail = await _service.Client_GetForEditAsync(ItemToEdit.ClientId_Contractant ?? 0);
        client = entityDetail?.Data;

        var mailResult = await Extensions.MailHelper.PrepareAndOpenEmailAsync(
            _service,
            data.OriginalReportData,
            reportResult,
            client,
            ItemToEdit.NumeroDevis ?? "",
            ItemToEdit.DateDevis,
            ItemToEdit.SelectedSite,
            "Votre devis [NUM_DOC]",
            "Veuillez trouver ci-joint votre devis du [DATE_DOC]."
        );

        if (!mailResult.IsSuccess)
        {
            NotifyError("Erreur lors de l'ouverture du mail : " + mailResult.ResultMessage);
        }
    }
    #endregion

    #region Commands Execution checkers

    private bool CanAddLigne() => ItemToEdit != null && !IsReadOnly;

    /// <summary>
    /// Ajoute après la ligne sélectionnée l'article choisi dans le dialogue (TVA par défaut).
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanAddLigne))]
    private async Task AddLigneAsync()
    {
        // The dialog's view model is built through the app's service provider, so its dependencies
        // are injected.
        var vm = ActivatorUtilities.CreateInstance<ArticleSelectViewModel>(App.CurrentApp.Services);
        var article = await UI.ShowDialogAsync<ArticleSelectView, ArticleToList>(vm);
        if (article is null)
            return;

        // Falls back from the VAT flagged as default to the first available one. With no VAT at
        // all the line gets a 20.0 rate and no VatRateId.
        var defaultVat = AvailableVats.FirstOrDefault(v => v.IsDefault) ?? AvailableVats.FirstOrDefault();
        var ligne = new BDevisLigneToEdit
        {
            ArticleId = article.Id,
            DevisId = ItemToEdit?.Id,
            Code = article.CodeArticle,
            Descom = article.Descom,
            DescomClear = article.DescomClear ?? article.Caption,
            Quantite = 1,
            Unite = article.UnitId ?? "U",
            PrixUnitaireHT = article.SalePriceHt,
            VatRateId = defaultVat?.Id,
            TauxTva = defaultVat?.Rate ?? 20.0m,
            SelectedVatRate = defaultVat,
            LineLevel = SelectedLigne?.LineLevel ?? 0
        };
        InsertLigne(ligne);
    }

    /// <summary>
    /// Inserts right after the selected line, or at the end when nothing is selected, then selects
    /// it and recalculates so its number and amounts show at once.
    /// </summary>
    private void InsertLigne(BDevisLigneToEdit ligne)
    {
        if (SelectedLigne != null)
            Lignes.Insert(Lignes.IndexOf(SelectedLigne) + 1, ligne);
        else
            Lignes.Add(ligne);
        SelectedLigne = ligne;
        RecalculateTotals();
    }

    private bool CanDeleteLigne() => SelectedLigne != null && !IsReadOnly;

    [RelayCommand(CanExecute = nameof(CanDeleteLigne))]
    private void DeleteLigne()
    {
        // Only removes the line. Any recalculation comes from whoever watches the collection.
        if (SelectedLigne != null)
            Lignes.Remove(SelectedLigne);
    }

    public bool IsTransformToTitleLineVisible => CanTransformToTitleLine();

    private bool CanTransformToTitleLine() => SelectedLigne != null && !SelectedLigne.IsTitle && !IsReadOnly;

    /// <summary>
    /// La ligne devient un titre : plus de quantité, de prix ni de TVA, avec sous-total.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanTransformToTitleLine))]
    private void TransformToTitleLine()
    {
        // Zeroing quantity, price, rate and discounts keeps the title line's own amounts out of
        // the sums, while HasSubTotal is switched on.
        SelectedLigne!.Quantite = default;
        SelectedLigne.PrixUnitaireHT = default;
        SelectedLigne.Unite = "";
        SelectedLigne.TauxTva = default;
        SelectedLigne.TauxRemise = default;
        SelectedLigne.RemiseMontant = default;
        SelectedLigne.HasSubTotal = true;
        SelectedLigne.IsTitle = true;
        RecalculateTotals();
        // Refreshing the command state flips which of the two transform options is visible for the
        // same selected line.
        RefreshCommandsState();
    }

    public bool IsTransformToNormalLineVisible => CanTransformToNormalLine();

    private bool CanTransformToNormalLine() => SelectedLigne != null && SelectedLigne.IsTitle && !IsReadOnly;

    [RelayCommand(CanExecute = nameof(CanTransformToNormalLine))]
    private void TransformToNormalLine()
    {
        // Only IsTitle is cleared, so the line returns with its amounts still zero and HasSubTotal
        // still set.
        SelectedLigne!.IsTitle = false;
        RecalculateTotals();
        RefreshCommandsState();
    }

    #endregion

    #region Clients (contractant, facturé) et site

    /// <summary>
    /// Shared by selecting and creating clients and sites. Editing them also needs an existing id.
    /// </summary>
    private bool CanModify() => ItemToEdit != null && !IsReadOnly;

    [RelayCommand(CanExecute = nameof(CanModify))]
    private Task SelectClientContractantAsync() => SelectClientAsync(BDevisToEdit.ClientInfoType.Contractant);

    [RelayCommand(CanExecute = nameof(CanModify))]
    private Task SelectClientFactureAsync() => SelectClientAsync(BDevisToEdit.ClientInfoType.Facture);

    private async Task SelectClientAsync(BDevisToEdit.ClientInfoType type)
    {
        var vm = ActivatorUtilities.CreateInstance<ClientSelectViewModel>(App.CurrentApp.Services);
        var client = await UI.ShowDialogAsync<ClientSelectView, ClientToList>(vm);
        if (client != null)
            await SelectAdresseForClientAsync(type, client);
    }

    [RelayCommand(CanExecute = nameof(CanModify))]
    private void CreateClientContractant() => OpenClient(new BClientToEdit { CompanyId = _accountStore.CurrentCompanyId ?? 0, Nom = "<Nouveau client>" }, null);

    [RelayCommand(CanExecute = nameof(CanModify))]
    private void CreateClientFacture() => CreateClientContractant();

    /// <summary>
    /// False when ItemToEdit or the id is null, since a lifted comparison with null is false.
    /// </summary>
    private bool CanEditClientContractant() => ItemToEdit?.ClientId_Contractant > 0 && !IsReadOnly;
    private bool CanEditClientFacture() => ItemToEdit?.ClientId_Facture > 0 && !IsReadOnly;

    [RelayCommand(CanExecute = nameof(CanEditClientContractant))]
    private void EditClientContractant() => OpenClient(new BClientToEdit { Id = ItemToEdit!.ClientId_Contractant }, () => LoadSelectedClientAsync(ItemToEdit!));

    [RelayCommand(CanExecute = nameof(CanEditClientFacture))]
    private void EditClientFacture() => OpenClient(new BClientToEdit { Id = ItemToEdit!.ClientId_Facture }, () => LoadSelectedClientAsync(ItemToEdit!));

    private void OpenClient(BClientToEdit client, Func<Task>? onSaved)
    {
        var vm = ActivatorUtilities.CreateInstance<ClientEditViewModel>(App.CurrentApp.Services, client);
        // The async callback is wrapped only when one is given, so creating a client passes no
        // onSuccess.
        UI.OpenWindow<ClientEditView, object>(vm, onSuccess: onSaved is null ? null : async () => await onSaved());
    }

    [RelayCommand(CanExecute = nameof(CanEditClientContractant))]
    private Task RefreshClientContractantAsync() => LoadSelectedClientAsync(ItemToEdit!);

    [RelayCommand(CanExecute = nameof(CanEditClientFacture))]
    private Task RefreshClientFactureAsync() => LoadSelectedClientAsync(ItemToEdit!);

    /// <summary>
    /// Pose le client et son adresse : l'unique adresse, sinon celle par défaut du rôle, sinon la première.
    /// </summary>
    private async Task SelectAdresseForClientAsync(BDevisToEdit.ClientInfoType type, ClientToList? client)
    {
        // The flag drops a second selection that starts while one is still awaiting the service.
        // It is reset in finally, so an exception does not leave it stuck.
        if (_isSelectingAdresse || ItemToEdit is null)
            return;
        _isSelectingAdresse = true;
        try
        {
            BClientToEdit? fullClient = null;
            BClientAdresseToEdit? adresse = null;
            if (client?.Id is int clientId)
            {
                fullClient = (await _service.Client_GetForEditAsync(clientId))?.Data;
                var adresses = fullClient?.Adresses;
                // With one address it is used even if not flagged. Otherwise the first address
                // flagged for the role is used, then the first of any, then null when the client
                // has none.
                adresse = adresses?.Count == 1 ? adresses[0]
                    : adresses?.FirstOrDefault(o => type == BDevisToEdit.ClientInfoType.Contractant ? o.IsDefautContractant : o.IsDefautFacture)
                      ?? adresses?.FirstOrDefault();
            }
            // A null client clears the client id, address id and selected client for that role.
            if (type == BDevisToEdit.ClientInfoType.Contractant)
            {
                ItemToEdit.ClientId_Contractant = client?.Id;
                ItemToEdit.AdresseId_Contractant = adresse?.Id;
                ItemToEdit.SelectedClient_Contractant = client;
            }
            else
            {
                ItemToEdit.ClientId_Facture = client?.Id;
                ItemToEdit.AdresseId_Facture = adresse?.Id;
                ItemToEdit.SelectedClient_Facture = client;
            }
            // Runs after the ids are written, then the displayed names and command states are
            // refreshed so the Edit and Refresh commands follow the new id.
            ItemToEdit.SetClientInfos(type, fullClient, adresse);
            UpdateSelectedClientName();
            RefreshCommandsState();
        }
        finally
        {
            _isSelectingAdresse = false;
        }
    }

    [RelayCommand(CanExecute = nameof(CanModify))]
    private async Task SelectSiteAsync()
    {
        var vm = ActivatorUtilities.CreateInstance<SiteSelectViewModel>(App.CurrentApp.Services);
        var site = await UI.ShowDialogAsync<SiteSelectView, SiteToList>(vm);
        if (site != null)
            await SelectAdresseForSiteAsync(site);
    }

    [RelayCommand(CanExecute = nameof(CanModify))]
    private void CreateSite() => OpenSite(new BSiteToEdit { CompanyId = _accountStore.CurrentCompanyId ?? 0, Nom_Site = "<Nouveau site>" }, null);

    private bool CanEditSite() => ItemToEdit?.SiteId > 0 && !IsReadOnly;

    [RelayCommand(CanExecute = nameof(CanEditSite))]
    private void EditSite() => OpenSite(new BSiteToEdit { Id = ItemToEdit!.SiteId }, () => LoadSelectedClientAsync(ItemToEdit!));

    private void OpenSite(BSiteToEdit site, Func<Task>? onSaved)
    {
        var vm = ActivatorUtilities.CreateInstance<SiteEditViewModel>(App.CurrentApp.Services, site);
        UI.OpenWindow<SiteEditView, object>(vm, onSuccess: onSaved is null ? null : async () => await onSaved());
    }

    [RelayCommand(CanExecute = nameof(CanEditSite))]
    private Task RefreshSiteAsync() => LoadSelectedClientAsync(ItemToEdit!);

    /// <summary>
    /// Runs synchronously and returns a completed task. It shares the _isSelectingAdresse flag with
    /// client selection, so the two cannot overlap. A null site clears SiteId and the shown name.
    /// </summary>
    private Task SelectAdresseForSiteAsync(SiteToList? site)
    {
        if (_isSelectingAdresse || ItemToEdit is null)
            return Task.CompletedTask;
        _isSelectingAdresse = true;
        try
        {
            ItemToEdit.SiteId = site?.Id;
            ItemToEdit.SelectedSite = site;
            ItemToEdit.SetSiteInfos(site);
            SelectedSiteName = site?.Nom_Site;
            RefreshCommandsState();
        }
        finally
        {
            _isSelectingAdresse = false;
        }
        return Task.CompletedTask;
    }

    #endregion
}
