using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.UI.Core.Model;
using static DRADETO.ERP.Shared.Enums;
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Desktop.Services;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Shared.Model;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using CommunityToolkit.Mvvm.Input;
using GongSolutions.Wpf.DragDrop;
using MapsterMapper;
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;

namespace DRADETO.ERP.UI.Desktop.ViewModels;

internal partial class CompanyEditViewModel : ERPFormViewModelBase<BAppCompanyToEdit>, IDropTarget
{
    /// <summary>
    /// Vrai une fois tous les chargements de l'écran terminés.
    /// </summary>
    public bool IsLoaded { get; private set; }

    /// <summary>
    /// Loads run one after another; the company record comes first because the numbering, report,
    /// bank account and file loads filter on ItemToEdit.Id.
    /// </summary>
    protected override async Task InitializeAsync()
    {
        // Repeated calls do nothing once initialization has run, so reopening the screen does not
        // reload.
        if (IsLoaded)
            return;

        await base.InitializeAsync();
        await LoadEntityAsync();

        // Not awaited, so this load may still be running while the awaited loads below proceed and
        // even after IsLoaded is set.
        LoadDocumentTypes();
        await LoadDepartementsConfigurationAsync();
        await LoadNumberingsAsync();
        await LoadReportsAsync();
        await LoadRibsAsync();
        await LoadTypesContratsAsync();
        await LoadChorusSettingsAsync();
        await LoadFacturXSettingsAsync();
        await LoadCompanyAppFilesAsync();

        // Set only after every awaited load has finished.
        IsLoaded = true;
    }

    private async Task LoadReportsAsync()
    {
        // A company without an id has no reports, reminder rules or invoicing settings loaded
        // here; those properties keep their previous values.
        if (ItemToEdit?.Id == null)
            return;

        // Charger the report
        var result = await _service.CompanyReports_SearchAsync(new CompanyReportSearchRequest()
        {
             CompanyId = ItemToEdit?.Id
        });

        if (result.IsSuccess && result.Data != null)
        {
            Reports = result.Data;
        }
        else
        {
            // On failure an empty list is set, so the code below and the bindings never see null.
            Reports = [];
        }

        // --------------------------
        // Charger les paramètres de relance
        var resultRelanceParams = await _service.RelanceParametres_GetAllAsync();

        if (resultRelanceParams.IsSuccess && resultRelanceParams.Data != null)
        {
            RelanceParametres = resultRelanceParams.Data;
        }
        else
        {
            RelanceParametres = [];
        }

        if (Reports != null)
        {
            foreach (var report in Reports.Where(o => o.ReportType == DocumentType.Relance1 || o.ReportType == DocumentType.Relance2 || o.ReportType == DocumentType.Relance3))
            {
                // Fills gaps only: each reminder report (levels 1 to 3) without a reminder rule for
                // the same company and report type gets an empty rule with no delay, so the screen
                // always has a row to bind to; existing rules are kept as loaded.
                if (!RelanceParametres.Any(o => o.CompanyId == report.AppCompanyId && o.ReportType == report.ReportType))
                {
                    // Si rien --> créer un paramètre de relance vide

                    RelanceParametres.Add(new BRelanceParametresToEdit
                    {
                        CompanyId = report.AppCompanyId,
                        ReportType = report.ReportType,
                        DelaiJours = null,
                    });
                }
            }
        }

        // Charger le paramètre de facturation Devis
        if (ItemToEdit?.Id != null)
        {
            var resultDevisFacturationSettings = await _service.CompanyFacturationSettings_GetAsync(ItemToEdit.Id.Value);

            if (resultDevisFacturationSettings.IsSuccess && resultDevisFacturationSettings.Data != null)
            {
                FacturationSettings = resultDevisFacturationSettings.Data;
            }
            else if (resultDevisFacturationSettings.IsSuccess)
            {
                // None stored yet: a blank object tied to this company (as the Chorus settings). A
                // failed fetch sets nothing, so no blank object can be saved over the real one.
                FacturationSettings = new BCompanyFacturationSettingsToEdit { CompanyId = ItemToEdit.Id.Value };
            }
        }

        // Raised by hand because every Displayed* value is derived from Reports, RelanceParametres
        // or FacturationSettings.
        OnPropertyChanged(nameof(DisplayedReport));
        OnPropertyChanged(nameof(DisplayedReportExists));
        OnPropertyChanged(nameof(DisplayedRelanceParametres));
        OnPropertyChanged(nameof(DisplayedDevisFacturationSettings));
        OnPropertyChanged(nameof(DisplayedFactureFacturationSettings));
        RefreshReportCommandsState();
    }

    // Autres versions des chargements (fichiers, numérotations, RIB) : hors build, les versions construites sont dans CompanyEditViewModel.cs et .Parametres.cs
#if OTHER_VERSION
    private async Task LoadCompanyAppFilesAsync()
    {
        if (ItemToEdit?.Id == null)
            return;

        var result = await _service.CompanyAppFile_SearchAsync(
           new CompanyFileSearchRequest()
               { CompanyId = ItemToEdit.Id.Value, IsActive = FilterOnlyActiveDocuments ? true : null });

        if (result != null && HandleApiResult(result) && result.Data?.Items != null)
        {
            CompanyAppFiles = new ObservableCollection<CompanyAppFileToList>(result.Data.Items);
        }
    }

    private async Task LoadNumberingsAsync()
    {
        // Charger la liste des emetteurs des numéros
        var result = await _service.Numbering_Search(new()
        { CompanyId = ItemToEdit?.Id });

        if (result != null
            && result.Data != null
            && HandleApiResult(result)
            && result.Data.Items != null)
        {
            // Récupérer les détails de chaque numbering
            List<BAppNumberingToEdit> numberings = [];
            foreach (var item in result.Data.Items)
            {
                // Entries without a positive id are skipped, since their details cannot be
                // fetched.
                if (item.Id <= 0)
                    continue;

                // One request per numbering scheme, made in sequence; a scheme whose details fail
                // to load is left out of the list rather than stopping the others.
                var numberingResult = await _service.Numbering_GetForEdit(item.Id);

                if (numberingResult is { Data: not null } && HandleApiResult(numberingResult))
                {
                    numberings.Add(numberingResult.Data);
                }
            }
            // The list is replaced whole, then DisplayedNumbering is raised by hand so the view
            // re-reads the selected scheme.
            Numberings = numberings;
            OnPropertyChanged(nameof(DisplayedNumbering));
        }
    }

    private async Task LoadRibsAsync()
    {
        // An unsaved company shows an empty bank account list instead of keeping stale entries.
        if (ItemToEdit?.Id == null)
        {
            CompanyRibs = [];
            return;
        }

        var result = await _service.CompanyRIB_SearchAsync(new CompanyRIBSearchRequest()
        {
             CompanyId = ItemToEdit.Id
        });

        if (result.IsSuccess && result.Data != null)
        {
            // A null item list from a successful call also gives an empty collection.
            CompanyRibs = [.. result.Data.Items ?? []];
        }
        else
        {
            CompanyRibs = [];
        }
    }
#endif
}
