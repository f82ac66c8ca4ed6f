/*
 * Edit form for a single company RIB. Initialization loads the entity, fetching a fresh server
 * copy when the instance carries a positive Id, and saving sends ItemToEdit through Rib_EditAsync.
 * A null or non-positive Id marks a new account, which sets the title and subtitle and skips the
 * fetch.
 */
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.UI.WPF.Services;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using CommunityToolkit.Mvvm.Messaging;
using Mapster;

namespace DRADETO.ERP.UI.Desktop.ViewModels;

internal class RibEditViewModel : ERPFormViewModelBase<BAppCompanyRIBToEdit>
{
    /// <summary>
    /// Id 0 and null both count as new; only Id &gt; 0 shows the modification title.
    /// </summary>
    public override string Title => ItemToEdit?.Id is not null and > 0 ? "Modification du RIB" : "Nouveau RIB";
    public override string IconKey => "CashMultiple";
    public override string Subtitle => ItemToEdit?.Id is not null and > 0 ? $"Modification du compte {ItemToEdit?.Name}" : "Renseignez les informations du nouveau compte bancaire";

    public RibEditViewModel(IAppLogger logger, IDesktopUIService uiService, IERPService service, ERPAccountStore accountStore, BAppCompanyRIBToEdit instance)
        : base(logger, uiService, service, accountStore, instance)
    {
    }

    protected override async Task InitializeAsync()
    {
        // The base initialization runs before the entity is loaded.
        await base.InitializeAsync();
        await LoadEntityAsync();
    }

    protected override async Task<BAppCompanyRIBToEdit?> LoadEntityCoreAsync()
    {
        if (ItemToEdit is not null)
        {
            if (ItemToEdit.Id is not null and > 0)
            {
                var compte = await _service.Rib_GetForEditAsync(ItemToEdit.Id.Value);

                if (HandleApiResult(compte) && compte.Data is not null)
                {
                    return compte.Data;
                }
            }
        }
        // Reached for a new RIB, and also when the fetch is rejected or returns no data, so the
        // form falls back to the instance it was built with.
        return ItemToEdit;
    }

    protected override async Task<object?> SaveCoreAsync()
    {
        if (ItemToEdit is not null)
        {
            var res = await _service.Rib_EditAsync(ItemToEdit);

            // A rejected save yields null instead of res.Data.
            return HandleApiResult(res) ? res.Data : null;
        }
        return null;
    }
}
