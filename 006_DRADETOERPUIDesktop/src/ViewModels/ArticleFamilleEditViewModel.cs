/*
 * Form view model for creating or editing an article family. InitializeAsync runs the base setup,
 * then LoadEntityAsync, which relies on LoadEntityCoreAsync here either to fetch the family by id
 * or to seed a new one for the current company. SaveCoreAsync sends the item to the service and
 * hands back the id it returns. Title and Subtitle switch between create and edit wording
 * depending on whether the item has an Id.
 */
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.UI.Core.Model;
using Fenvanex.Framework.Net.UI.WPF.Services;
using System.Diagnostics.CodeAnalysis;

namespace DRADETO.ERP.UI.Desktop.ViewModels;

internal class ArticleFamilleEditViewModel : ERPFormViewModelBase<BArticleFamilyToEdit>
{
    /// <summary>
    /// An item without an Id counts as new. Only an item that has one shows its Caption in the
    /// title.
    /// </summary>
    public override string Title
    {
        get
        {
            if (ItemToEdit == null || !ItemToEdit.Id.HasValue)
                return "Nouvelle famille d'article";
            else
                return "Famille : " + ItemToEdit?.Caption;
        }
    }

    public override string Subtitle
    {
        get
        {
            if (ItemToEdit == null || !ItemToEdit.Id.HasValue)
                return "Renseigner la nouvelle famille";
            else
                return "Modifier la famille d'article";
        }
    }


    public ArticleFamilleEditViewModel(
          IAppLogger logger
        , IDesktopUIService uiService
        , IERPService service
        , ERPAccountStore accountStore
        , BArticleFamilyToEdit instance)
        : base(logger, uiService, service, accountStore, instance)
    {
    }

    protected override async Task InitializeAsync()
    {
        await base.InitializeAsync();
        await LoadEntityAsync();
    }

    /// <summary>
    /// With an Id, the server copy is returned only when the call succeeds and carries data.
    /// Otherwise the current ItemToEdit is returned unchanged.
    /// </summary>
    protected override async Task<BArticleFamilyToEdit?> LoadEntityCoreAsync()
    {
        if (ItemToEdit != null && ItemToEdit.Id.HasValue)
        {
            ApiResult<BArticleFamilyToEdit>? response = await _service.ArticleFamily_GetForEditAsync(ItemToEdit.Id.Value);
            if (response != null && HandleApiResult(response) && response.Data != null)
                return response.Data;
        }
        else
        {
            // A new family takes the current company's Id, or 1 when no company is selected.
            ItemToEdit = new BArticleFamilyToEdit() { CompanyId = _accountStore.CurrentCompany?.Id ?? 1 };
        }

        return ItemToEdit;
    }

    /// <summary>
    /// Both new and existing families go through ArticleFamily_EditAsync. The result is the
    /// returned id, boxed, or null when there is no item, the call fails or no id comes back.
    /// </summary>
    protected override async Task<object?> SaveCoreAsync()
    {
        if (ItemToEdit != null)
        {
            ApiResult<int?>? createResponse = await _service.ArticleFamily_EditAsync(ItemToEdit);
            if (createResponse != null && HandleApiResult(createResponse) && createResponse.Data != null)
                return createResponse.Data.Value;
        }

        return null;
    }
}
