/*
 * Lists companies from the ERP service and lets the user filter, add, edit and delete them. Every
 * search goes through SearchCoreAsync, which builds a company request from the shared base
 * request, adds the active-only filter and returns the service data. Changing the filter,
 * finishing a delete or receiving an entity-changed message re-runs SearchCommand. Add and Edit
 * open a CompanyEditViewModel in a window and, on success, broadcast the message that Receive
 * handles. Selection changes re-query the commands' CanExecute so the buttons follow the current
 * selection.
 */
using DRADETO.ERP.UI.Shared.Services;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.Core.Model.DTO;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.UI.Core.Messages;
using Fenvanex.Framework.Net.UI.Core.ViewModels;
using Fenvanex.Framework.Net.UI.WPF.Configuration;
using Fenvanex.Framework.Net.UI.WPF.Services;
using Fenvanex.Framework.Net.UI.WPF.Extensions;
using DRADETO.ERP.UI.Desktop.Services;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Desktop.Views;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using System.Windows.Media;

namespace DRADETO.ERP.UI.Desktop.ViewModels;

internal partial class CompaniesViewModel
    : ERPListViewModelBase<AppCompanyToList, DesktopViewSettings>,
      IRecipient<EntityChangedMessage<BAppCompanyToEdit>>
{
    #region Constantes

    public static readonly string ViewTitle = "Sociétés";
    public static readonly string ViewSubtitle = "Liste des sociétés";

    #endregion Constantes

    #region Propriétés

    public static Geometry? ViewGeometry => ApplicationExtensions.GetGeometry("AccountOutline", true);

    [ObservableProperty]
    private bool? filterOnlyActiveItems = true;

    /// <summary>
    /// Starts a new search without awaiting it, so each change of the checkbox reloads the list at
    /// once.
    /// </summary>
    partial void OnFilterOnlyActiveItemsChanged(bool? value)
    {
        SearchCommand.Execute(null);
    }

    #endregion Propriétés

    #region Constructeur

    public CompaniesViewModel(
        IAppLogger logger,
        IDesktopUIService uiService,
        IERPService service,
        ILocalConfigService<DesktopViewSettings> settingsService
    )
        : base(logger, uiService, settingsService, service)
    {
        Title = ViewTitle;
        Subtitle = "Liste des sociétés et leurs paramètres";
        IconKey = "Domain";
    }

    #endregion Constructeur

    #region Méthodes "ViewModelBase"

    /// <summary>
    /// Runs the base initialization first, then loads the first page of results.
    /// </summary>
    protected override async Task InitializeAsync()
    {
        await base.InitializeAsync();
        await SearchCommand.ExecuteAsync(null);
    }

    protected override async Task<BaseSearchResponse<AppCompanyToList>?> SearchCoreAsync(CancellationToken token)
    {
        var request = BuildBaseRequest<CompanySearchRequest>();
        // Only a checked filter sends true; unchecked (false) and indeterminate (null) both send
        // null, so they produce the same request.
        request.IsActive = FilterOnlyActiveItems == true ? true : null;

        var result = await _service.Companies_SearchAsync(request, token);
        // Returns null when HandleApiResult rejects the service result.
        return HandleApiResult(result) ? result.Data : null;
    }

    /// <summary>
    /// Without these notifications the buttons would keep the enabled state they had under the
    /// previous selection.
    /// </summary>
    public override void OnSelectionChanged()
    {
        base.OnSelectionChanged();
        AddCommand.NotifyCanExecuteChanged();
        EditCommand.NotifyCanExecuteChanged();
        DeleteSelectionCommand.NotifyCanExecuteChanged();
    }

    #endregion Méthodes "ViewModelBase"

    #region Commandes

    #region RelayCommand "DeleteSelectionAsync"

    private bool CanDeleteSelection() => SelectedItems.Count > 0;

    [RelayCommand(CanExecute = nameof(CanDeleteSelection))]
    private async Task DeleteSelectionAsync()
    {
        // Names the company when SelectedItem is set; otherwise gives the count of selected
        // companies.
        var msg = SelectedItem != null
            ? "Êtes-vous sûr de vouloir supprimer la société'" + SelectedItem.CompanyName + "' ?"
            : $"Êtes-vous sûr de vouloir supprimer les {SelectedItems.Count} sociétés sélectionnées ?";

        var result = await UI.ConfirmAsync<ValidationDialogView>(msg, vm =>
        {
            //dans le "vm":
            vm.MessageTimerInSeconds = 10;
            vm.IconValidationKey = "DeleteAlertOutline";
        });

        if (result)
        {
            IsBusy = true;
            // One delete per selected company; the service removes it or, when it is still in use,
            // only deactivates it. A failed call counts as a failure.
            int nbDeleted = 0, nbDeactivated = 0, nbFailed = 0;
            // ToList copies the selection, so the loop walks a fixed list across its awaits.
            foreach (var company in SelectedItems.ToList())
            {
                // Assumes every listed company has an Id; a null Id throws here.
                var deleteResult = await _service.Company_DeleteAsync(company.Id!.Value);
                // Any value other than Deleted or Deactivated also counts as a failure; for
                // example three companies returning Deleted, Deactivated and an error report 1, 1
                // and 1.
                switch (deleteResult.IsSuccess ? deleteResult.Data : null)
                {
                    case Fenvanex.Framework.Net.Core.Model.Enums.DeleteResult.Deleted: nbDeleted++; break;
                    case Fenvanex.Framework.Net.Core.Model.Enums.DeleteResult.Deactivated: nbDeactivated++; break;
                    default: nbFailed++; break;
                }
            }
            IsBusy = false;
            NotifyInfo($"Sociétés supprimées : {nbDeleted}, désactivées : {nbDeactivated}, en échec : {nbFailed}");

            // Deleted companies leave the list and deactivated ones follow the active filter.
            await SearchCommand.ExecuteAsync(null);
        }
    }

    #endregion RelayCommand "DeleteSelectionAsync"

    #region RelayCommand "Add"

    /// <summary>
    /// Depends only on the service having been injected, not on the selection.
    /// </summary>
    private bool CanAdd() => _service is not null;

    [RelayCommand(CanExecute = nameof(CanAdd))]
    private void Add()
    {
        // A new company starts active with a placeholder name for the user to replace.
        var dto = new BAppCompanyToEdit
        {
            CompanyName = "<Nouvelle société>",
            IsActive = true
        };

        var vm = ActivatorUtilities.CreateInstance<CompanyEditViewModel>(App.CurrentApp.Services, dto);

        UI.OpenWindow<CompanyEditView, object>(vm,
            onSuccess: () =>
            {
                // Sent only when the edit window succeeds, so a cancelled window leaves the list
                // as it is.
                WeakReferenceMessenger.Default.Send(new EntityChangedMessage<BAppCompanyToEdit>());
            });
    }

    #endregion RelayCommand "Add"

    #region RelayCommand "Edit"

    private bool CanEdit() => SelectedItem is not null;

    [RelayCommand(CanExecute = nameof(CanEdit))]
    private void Edit()
    {
        if (SelectedItem is not null)
        {
            // Only the Id is set; every other field of the DTO keeps its default value.
            var dto = new BAppCompanyToEdit { Id = SelectedItem.Id };
            var vm = ActivatorUtilities.CreateInstance<CompanyEditViewModel>(App.CurrentApp.Services, dto);

            UI.OpenWindow<CompanyEditView, object>(vm,
                onSuccess: () =>
                {
                    WeakReferenceMessenger.Default.Send(new EntityChangedMessage<BAppCompanyToEdit>());
                });
        }
    }

    #endregion RelayCommand "Edit"

    #endregion Commandes

    #region Méthode IRecipient<EntityChangedMessage<BAppCompanyToEdit>>

    /// <summary>
    /// Each message of this type, as sent by Add and Edit after a successful window, triggers one
    /// new search.
    /// </summary>
    public void Receive(EntityChangedMessage<BAppCompanyToEdit> company)
    {
        SearchCommand.Execute(null);
    }

    #endregion Méthode IRecipient<EntityChangedMessage<BAppCompanyToEdit>>
}
