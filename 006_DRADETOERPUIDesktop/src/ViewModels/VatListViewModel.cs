/*
 * Shows the VAT rates of the current company and lets the user add, edit and delete them.
 * Searching runs on initialisation and again whenever an EntityChangedMessage for a VAT rate
 * reaches this instance through Receive. Add and edit each build a VatEditViewModel through the
 * dependency container, open it in a VatEditView window, and broadcast that message once the
 * window succeeds. The list is then reloaded by the same search path. Delete asks for confirmation
 * first, and it reloads the list only when the service reports the row as actually deleted.
 */
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Desktop.Views;
using Fenvanex.Framework.Net.Core.Logging;
using static Fenvanex.Framework.Net.Core.Model.Enums;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.UI.Core.Messages;
using Fenvanex.Framework.Net.UI.Core.Model;
using Fenvanex.Framework.Net.UI.Core.ViewModels;
using Fenvanex.Framework.Net.UI.WPF.Configuration;
using Fenvanex.Framework.Net.UI.WPF.Services;
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;

namespace DRADETO.ERP.UI.Desktop.ViewModels;

// ═══════════════════════════════════════════════════════════════════════════
// LISTE DES TAUX DE TVA
// ═══════════════════════════════════════════════════════════════════════════

/// <summary>
/// ViewModel de la liste des taux de TVA.
/// </summary>
internal partial class VatListViewModel :
    ERPListViewModelBase<VatToList, DesktopViewSettings>,
    IRecipient<EntityChangedMessage<BVatToEdit>>
{
    /// <summary>
    /// Static so the caption can be read without an instance; the constructor copies it into Title.
    /// </summary>
    public static readonly string ViewTitle = "TVA";
    public static readonly string ViewSubtitle = "Taux de TVA";

    private readonly ERPAccountStore _accountStore;

    protected override async Task InitializeAsync()
    {
        await base.InitializeAsync();
        // Awaited, so initialisation completes only after the first load has finished.
        await SearchCommand.ExecuteAsync(null);
    }

    /// <summary>
    /// Starts a search without awaiting it; callers get control back before the results arrive.
    /// </summary>
    public void RefreshContent() => SearchCommand.Execute(null);

    public VatListViewModel(
        IAppLogger logger,
        IDesktopUIService uiService,
        IERPService service,
        ILocalConfigService<DesktopViewSettings> settingsService,
        ERPAccountStore accountStore)
        : base(logger, uiService, settingsService, service)
    {
        Title = ViewTitle;
        Subtitle = ViewSubtitle;
        IconKey = "TicketPercentOutline";
        _accountStore = accountStore;
    }

    protected override async Task<BaseSearchResponse<VatToList>?> SearchCoreAsync(
        CancellationToken cancelToken)
    {
        var req = BuildBaseRequest<VatSearchRequest>();
        // With no current company the id is null and the request is sent without a company filter.
        req.CompanyId = _accountStore.CurrentCompany?.Id;

        var result = await _service.Vat_SearchAsync(req, cancelToken);

        // When the result is not accepted, null is returned instead of partial data.
        if (HandleApiResult(result))
            return result.Data;

        return null;
    }

    public override void OnSelectionChanged()
    {
        // Edit and delete both depend on SelectedItem, so their enabled state must be re-evaluated
        // on every selection change; add does not depend on the selection.
        EditCommand.NotifyCanExecuteChanged();
        DeleteSelectionCommand.NotifyCanExecuteChanged();
    }

    //Add
    private bool CanAdd() => _service is not null;

    [RelayCommand(CanExecute = nameof(CanAdd))]
    private void Add()
    {
        // The new rate is tied to the current company up front, matching the filter the search
        // uses.
        var item = new BVatToEdit { CompanyId = _accountStore.CurrentCompany?.Id };
        // Dependencies are resolved from the application services, while the item is supplied
        // explicitly as the extra constructor argument.
        var vm = ActivatorUtilities.CreateInstance<VatEditViewModel>(App.CurrentApp.Services, item);

        UI.OpenWindow<VatEditView, object>(
            vm,
            onSuccess: () =>
            {
                // The message goes out only on success, and refreshes this list through Receive as
                // well as any other VAT recipient.
                WeakReferenceMessenger.Default.Send(new EntityChangedMessage<BVatToEdit>());
            });
    }

    // Edit
    private bool CanEdit() => SelectedItem is not null;

    [RelayCommand(CanExecute = nameof(CanEdit))]
    private void Edit()
    {
        // The guard covers direct invocation, since CanExecute only gates the bound command.
        if (SelectedItem is null) return;

        // Only the Id is carried over; none of the other fields are copied from the list row.
        var item = new BVatToEdit { Id = SelectedItem.Id };
        var vm = ActivatorUtilities.CreateInstance<VatEditViewModel>(App.CurrentApp.Services, item);

        UI.OpenWindow<VatEditView, object>(
            vm,
            onSuccess: () =>
            {
                WeakReferenceMessenger.Default.Send(new EntityChangedMessage<BVatToEdit>());
            });
    }

    // Delete
    private bool CanDeleteSelection() => SelectedItem is not null;

    [RelayCommand(CanExecute = nameof(CanDeleteSelection))]
    private async Task DeleteSelectionAsync()
    {
        // The selection is captured before the awaited confirmation, so a change of selection
        // meanwhile does not change which rate is deleted.
        var item = SelectedItem;
        if (item is null) return;

        if (!await UI.ConfirmAsync<ValidationDialogView>(
                $"Supprimer le taux TVA '{item.Description}' ?",
                vm => { vm.IconValidationKey = "DeleteAlertOutline"; vm.LabelForValidation = "Supprimer !"; }))
            return;

        IsBusy = true;
        var result = await _service.Vat_DeleteAsync(item.Id);
        IsBusy = false;

        // A failed or null result exits without a message of its own.
        if (result?.IsSuccess != true) return;

        // Any result other than Deleted is reported as the rate still being referenced, and the
        // list is left as it is.
        if (result.Data == DeleteResult.Deleted)
        {
            NotifySuccess("Taux TVA supprimé.");
            await SearchCommand.ExecuteAsync(null);
        }
        else
            NotifyError("Impossible de supprimer ce taux : il est référencé.");
    }

    // Messages
    public void Receive(EntityChangedMessage<BVatToEdit> message)
        => SearchCommand.Execute(null);
}
