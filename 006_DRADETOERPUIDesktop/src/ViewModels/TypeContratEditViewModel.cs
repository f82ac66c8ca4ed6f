/*
 * Edit form for a single contract type, built the same way as the RIB form. It loads a fresh
 * server copy through TypeContrat_GetForEditAsync when the Id is positive, and it saves ItemToEdit
 * through TypeContrat_EditAsync. A missing or non-positive Id means a new type, which selects the
 * "Nouveau" title and subtitle.
 */
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.UI.WPF.Services;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using CommunityToolkit.Mvvm.Messaging;
using Mapster;

namespace DRADETO.ERP.UI.Desktop.ViewModels;

internal class TypeContratEditViewModel : ERPFormViewModelBase<BTypeContratToEdit>
{
    /// <summary>
    /// Id values of 0 or null select the new-type title; Id 5, for example, selects the
    /// modification title.
    /// </summary>
    public override string Title => ItemToEdit?.Id is not null and > 0 ? "Modification du type de contrat" : "Nouveau type de contrat";
    public override string IconKey => "FileOutline";
    public override string Subtitle => ItemToEdit?.Id is not null and > 0 ? $"Modification du type {ItemToEdit?.Nom}" : "Renseignez les informations du nouveau type de contrat";

    public TypeContratEditViewModel(IAppLogger logger, IDesktopUIService uiService, IERPService service, ERPAccountStore accountStore, BTypeContratToEdit instance)
        : base(logger, uiService, service, accountStore, instance)
    {
    }

    protected override async Task InitializeAsync()
    {
        // Base setup must finish before LoadEntityAsync runs.
        await base.InitializeAsync();
        await LoadEntityAsync();
    }

    protected override async Task<BTypeContratToEdit?> LoadEntityCoreAsync()
    {
        if (ItemToEdit is not null)
        {
            if (ItemToEdit.Id is not null and > 0)
            {
                var compte = await _service.TypeContrat_GetForEditAsync(ItemToEdit.Id.Value);

                if (HandleApiResult(compte) && compte.Data is not null)
                {
                    return compte.Data;
                }
            }
        }
        // The constructor's instance is kept for new types and whenever the server fetch fails or
        // returns null data.
        return ItemToEdit;
    }

    protected override async Task<object?> SaveCoreAsync()
    {
        if (ItemToEdit is not null)
        {
            var res = await _service.TypeContrat_EditAsync(ItemToEdit);

            // Returns null when HandleApiResult rejects the save, otherwise the returned data.
            return HandleApiResult(res) ? res.Data : null;
        }
        return null;
    }
}
