/*
 * Loads the company's RIB and contract-type lists from the ERP service, and saves the report
 * email, invoicing-settings and reminder-settings panels. Both loaders run only for a company that
 * already has an Id. Each replaces its bound collection only when the call returns items and
 * HandleApiResult accepts the result; otherwise the previous list stays. On success, each save
 * clears its panel's editing flag, calls RefreshCommandsState and then reloads through
 * LoadReportsAsync, in that order. On failure the panel stays in edit mode.
 */
using Fenvanex.Framework.Net.Core;
using Fenvanex.Framework.Net.Core.Configuration;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.UI.Core;
using Fenvanex.Framework.Net.UI.Core.Model;
using Fenvanex.Framework.Net.UI.Core.ViewModels;
using Fenvanex.Framework.Net.UI.WPF.Services;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using GongSolutions.Wpf.DragDrop;
using System.Windows;

namespace DRADETO.ERP.UI.Desktop.ViewModels;

internal partial class CompanyEditViewModel : ERPFormViewModelBase<BAppCompanyToEdit>, IDropTarget
{
    /// <summary>
    /// Charge les RIBs. (Uniquement pour une modification)
    /// </summary>
    private async Task LoadRIBsAsync()
    {
        if (ItemToEdit != null && ItemToEdit.Id.HasValue)
        {
            var itemsResult = await _service.Rib_SearchAsync(ItemToEdit.Id!.Value);

            // A null result, a rejected result or null Items all leave CompanyRibs as it was.
            if (itemsResult is not null && HandleApiResult(itemsResult) && itemsResult.Data?.Items is not null)
            {
                var data = _service.TryMapRibsList(itemsResult.Data.Items);

                // [.. data] builds a new collection, so the property is assigned a whole new list
                // instead of having its contents changed.
                CompanyRibs = [.. data];
            }
        }
    }

    /// <summary>
    /// Charge les types de contrats. (Uniquement pour une modification)
    /// </summary>
    private async Task LoadTypesContratAsync()
    {
        if (ItemToEdit != null && ItemToEdit.Id.HasValue)
        {
            // Only a true filter restricts to active types: false and null both send IsActive as
            // null, so no activity filter is sent. For example, FilterTypesContratsActifs = false
            // gives IsActive = null.
            var itemsResult = await _service.TypesContrats_Search(new() { CompanyId = ItemToEdit.Id, IsActive = FilterTypesContratsActifs == true ? true : null });

            if (itemsResult is not null && HandleApiResult(itemsResult) && itemsResult.Data?.Items is not null)
            {
                var data = _service.TryMapTypesContratsList(itemsResult.Data.Items);

                CompanyTypeContrats = [.. data];
            }
        }
    }

    internal async Task SaveCompanyReportAsync()
    {
        if (DisplayedReport is not null)
        {
            // Fetches the current server copy and overwrites only subject and body, so every other
            // field sent back keeps its server value rather than what DisplayedReport holds.
            var res = await _service.CompanyReport_GetForEditAsync(DisplayedReport.AppCompanyId, DisplayedReport.ReportType);

            // A failed fetch ends here with no change, and IsEditingEmail stays true.
            if (res.IsSuccess && res.Data is not null)
            {
                var entity = res.Data;
                entity.EmailSubject = DisplayedReport.EmailSubject;
                entity.EmailBody = DisplayedReport.EmailBody;

                var editRes = await _service.CompanyReport_EditAsync(entity);

                if (HandleApiResult(editRes))
                {
                    IsEditingEmail = false;
                    RefreshCommandsState();
                    await LoadReportsAsync();
                }
            }
        }
    }

    internal async Task SaveCompanyFacturationSettingsAsync()
    {
        // DisplayedDevisFacturationSettings takes precedence: when both settings are set, only it
        // is saved, and when neither is set nothing happens.
        if (DisplayedDevisFacturationSettings is not null)
        {
            var res = await _service.CompanyFacturationSettings_EditAsync(DisplayedDevisFacturationSettings);

            if (HandleApiResult(res))
            {
                IsEditingFacturationParametres = false;
                RefreshCommandsState();
                await LoadReportsAsync();
            }
        }
        else if (DisplayedFactureFacturationSettings is not null)
        {
            var res = await _service.CompanyFacturationSettings_EditAsync(DisplayedFactureFacturationSettings);

            if (HandleApiResult(res))
            {
                IsEditingFacturationParametres = false;
                RefreshCommandsState();
                await LoadReportsAsync();
            }
        }
    }

    internal async Task SaveRelanceParametresAsync()
    {
        if (DisplayedRelanceParametres is not null)
        {
            var res = await _service.RelanceParametres_EditAsync(DisplayedRelanceParametres);

            if (HandleApiResult(res))
            {
                IsEditingRelance = false;
                RefreshCommandsState();
                await LoadReportsAsync();
            }
        }
    }
}
