using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.UI.WPF.Services;
using Fenvanex.Framework.Net.UI.WPF.Configuration;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Desktop.Views;
using static DRADETO.ERP.Shared.Enums;
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using Microsoft.Extensions.DependencyInjection;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;

namespace DRADETO.ERP.UI.Desktop.ViewModels;

/// <summary>VM de listing des cloches d'un site.</summary>
internal partial class ClochesViewModel : ERPListViewModelBase<ClocheToList, DesktopViewSettings>
{
    // ------------------------------------------------------------------
    #region -------------------- Fields and properties ---------------------
    // ------------------------------------------------------------------

    /// <summary>Service permettant d'accéder aux informations de l'utilisateur connecté.</summary>
    private ERPAccountStore? _accountStore;

    /// <summary>Filtrer sur les cloches actives.</summary>
    [ObservableProperty]
    private bool? filterOnlyActiveItems = true;

    /// <summary>Id du site sélectionné.</summary>
    [ObservableProperty]
    private int? siteId;

    //------------------------------------------------------------------
    #endregion -------------- Fields and properties ---------------------
    //------------------------------------------------------------------

    //------------------------------------------------------------------
    #region -------------- Constructors and destructors ---------------
    //------------------------------------------------------------------

    /// <summary>
    /// Initialise une nouvelle instance de la classe.
    /// </summary>
    /// <param name="logger">Logger.</param>
    /// <param name="uIService">Service d'interaction avec l'interface utilisateur.</param>
    /// <param name="service">Service applicatif de l'application ERP.</param>
    /// <param name="accountStore">Service permettant d'accéder aux informations de l'utilisateur connecté.</param>
    public ClochesViewModel(IAppLogger logger, IDesktopUIService uIService, IERPService service, ERPAccountStore accountStore,
                              ILocalConfigService<DesktopViewSettings> settingsService)
        : base(logger, uIService, settingsService, service)
    {
        this.Title = "Cloches site";
        this.Subtitle = "Liste des cloches du site";
        this.IconKey = "Bell";
        _accountStore = accountStore;
    }

    //------------------------------------------------------------------
    #endregion ----------- Constructors and destructors ---------------
    //------------------------------------------------------------------

    //------------------------------------------------------------------
    #region ---------------- Method surchargées ----------------------
    //------------------------------------------------------------------

    /// <summary>
    /// Initialisation asynchrone.
    /// </summary>
    /// <returns>Task.</returns>
    protected override async Task InitializeAsync()
    {
        await base.InitializeAsync();
        // The first search runs once base initialization has completed, so the request is built
        // from an initialized base.
        await this.SearchCommand.ExecuteAsync(null);
    }

    /// <summary>Si l'utilisateur courant a le droit de modifier les sites.</summary>
    private bool CanUserEditSite
    {
        get
        {
            // A missing account store or no logged-in user counts as lacking the right, so every
            // edit command except Edit stays disabled.
            if (_accountStore != null && _accountStore.CurrentUser != null && _accountStore.CurrentUser.HasPermission(AccessRights.Sites_Edit))
                return true;
            return false;
        }
    }


    /// <summary>Effectue la recherche des cloches du site sélectionné.</summary>
    /// <param name="cancelToken">Jeton d'annulation.</param>
    /// <returns>Résultat de l'opération.</returns>
    protected override async Task<Fenvanex.Framework.Net.Core.Model.Service.BaseSearchResponse<ClocheToList>?> SearchCoreAsync(CancellationToken cancelToken)
    {

        // With no site selected no request is sent and null is returned, so the list is never
        // filled with bells from every site.
        if (SiteId != null)
        {
            var req = BuildBaseRequest<ClocheSearchRequest>();
            // A false or null filter sends null rather than false, so the search returns active
            // and inactive bells alike; only true restricts to active ones.
            req.IsActive = FilterOnlyActiveItems == true ? true : null;
            req.SiteId = SiteId;

            var apiRes = await _service.Cloches_Search(req, cancelToken);
            if (HandleApiResult(apiRes))
                return apiRes.Data;
        }


        return null;
    }

    /// <summary>
    /// Gère les changements du <seealso cref="ERPListViewModelBase.SelectedItem"/>.
    /// </summary>
    public override void OnSelectionChanged()
    {
        base.OnSelectionChanged();
        // The generated CanExecute of these commands depends on SelectedItem, so each must be told
        // to re-evaluate here or its buttons keep the state from the previous selection.
        this.AddCommand.NotifyCanExecuteChanged();
        this.EditCommand.NotifyCanExecuteChanged();
        this.DeleteSelectionCommand.NotifyCanExecuteChanged();
        this.DuplicateCommand.NotifyCanExecuteChanged();
        this.MoveUpCommand.NotifyCanExecuteChanged();
        this.MoveDownCommand.NotifyCanExecuteChanged();
    }

    /// <summary>Relance la recherche lorsque le filtre sur les éléments actifs change.</summary>
    /// <param name="value">Nouvelle valeur.</param>
    partial void OnFilterOnlyActiveItemsChanged(bool? value)
    {
        // Execute is not awaited: a property change cannot wait, so the search runs in the
        // background and the setter returns at once.
        SearchCommand.Execute(null);
    }

    /// <summary>Relance la recherche lorsque le site sélectionné change.</summary>
    /// <param name="value">Nouvelle valeur.</param>
    partial void OnSiteIdChanged(int? value)
    {
        // Setting SiteId, including back to null, always triggers a search; with a null site
        // SearchCoreAsync yields null.
        SearchCommand.Execute(null);
    }


    //------------------------------------------------------------------
    #endregion ------------- Method surchargées ----------------------
    //------------------------------------------------------------------

    //------------------------------------------------------------------
    #region ---------------------- Commandes Supp. -----------------------
    //------------------------------------------------------------------

    /// <summary>
    /// Supprime un élément.
    /// </summary>
    /// <returns>Task.</returns>
    [RelayCommand(CanExecute = nameof(CanDeleteSelection))]
    private async Task DeleteSelectionAsync()
    {
        var item = SelectedItem;
        if (item != null)
        {
            // The item is captured before the confirmation dialog; the bell deleted is that one,
            // whatever the selection is when the user confirms.
            var message = "Êtes-vous sûr de vouloir supprimer la cloche N°'" + item.Numero + "' ?";

            if (await this.UI.ConfirmAsync<ValidationDialogView>(message, (vm) =>
            {
                vm.IconValidationKey = "DeleteAlertOutline";
                vm.LabelForValidation = "Supprimer !";
            }))
            {
                // The success notice follows only a successful call; the refresh follows whatever
                // the call returns.
                IsBusy = true;
                var deleteResult = await _service.Cloche_DeleteAsync(item.Id.Value);
                IsBusy = false;
                // The list is reloaded so the deleted bell disappears and the remaining order
                // reflects the server.
                if (HandleApiResult(deleteResult)) NotifyInfo("Suppression effectuée !", null);
                SearchCommand.Execute(null);
            }
        }
    }

    /// <summary>
    /// Indique si la suppression de l'élément sélectionné est accessible.
    /// </summary>
    /// <returns>Vrai si la suppression est possible.</returns>
    private bool CanDeleteSelection()
    {
        return this.SelectedItem != null && CanUserEditSite;
    }

    /// <summary>
    /// Ajoute un élément.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanAdd))]
    private void Add()
    {
        // A new bell starts active and attached to the current site; SiteId may still be null if
        // no site is selected.
        var editObj = new BClocheToEdit() { Site_Id = SiteId, IsActive = true };
        // ActivatorUtilities resolves the remaining constructor parameters from the application
        // services and supplies editObj explicitly.
        var vm = ActivatorUtilities.CreateInstance<ClocheEditViewModel>(App.CurrentApp.Services, editObj);

        // The close callback refreshes the list whether the window was saved or cancelled.
        UI.OpenWindow<Views.ClocheEditView, object?>(vm, null, false, () =>
        {
            EditClocheCloseAction(vm);
        });
    }

    /// <summary>
    /// Indique si l'ajout est accessible.
    /// </summary>
    /// <returns>Vrai si l'ajout est possible.</returns>
    private bool CanAdd()
    {
        // Adding requires the site-edit right but no selection, so AddCommand is available on an
        // empty list.
        return this._service != null && CanUserEditSite;
    }


    /// <summary>
    /// Edite l'élément sélectionné.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanEdit))]
    private void Edit()
    {
        if (SelectedItem != null)
        {
            // Only the Id is passed, so the edit view model works from that Id rather than from
            // the list row.
            var editObj = new BClocheToEdit() { Id = SelectedItem.Id };
            var vm = ActivatorUtilities.CreateInstance<ClocheEditViewModel>(App.CurrentApp.Services, editObj);

            UI.OpenWindow<Views.ClocheEditView, object?>(vm, null, false, () =>
            {
                EditClocheCloseAction(vm);
            });
        }
    }

    private void EditClocheCloseAction(ClocheEditViewModel vm)
    {
        SearchCommand.Execute(null);
    }

    /// <summary>
    /// Indique si l'Edition de l'élément sélectionné est accessible.
    /// </summary>
    /// <returns>Vrai si l'édition est possible.</returns>
    private bool CanEdit()
    {
        // Editing only needs a selection; users without the site-edit right may still open a bell.
        return this.SelectedItem != null;
    }



    /// <summary>
    /// Duplique l'élément sélectionné.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanDuplicate))]
    private void Duplicate()
    {
        if (SelectedItem != null)
        {
            var editObj = new BClocheToEdit() { Id = SelectedItem.Id };
            // The extra true argument is what separates duplication from plain editing of the same
            // Id.
            var vm = ActivatorUtilities.CreateInstance<ClocheEditViewModel>(App.CurrentApp.Services, editObj, true);

            UI.OpenWindow<Views.ClocheEditView, object?>(vm, null, false, () =>
            {
                DuplicateClosedAction(vm);
            });
        }
    }

    private void DuplicateClosedAction(ClocheEditViewModel vm)
    {
        SearchCommand.Execute(null);
    }

    /// <summary>
    /// Indique si le duplicata est accessible.
    /// </summary>
    /// <returns>Vrai si le duplicata est possible.</returns>
    private bool CanDuplicate()
    {
        return this.SelectedItem != null && CanUserEditSite;
    }



    /// <summary>
    /// Déplace l'élément sélectionnée vers le haut.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanMoveUp))]
    private async Task MoveUp()
    {
        if (SelectedItem != null)
        {
            // The move is done by the service; the list is searched again afterwards so the
            // displayed order matches the server.
            await _service.Cloche_MoveAsync(SelectedItem.Id.Value, MoveDirection.Up);
            SearchCommand.Execute(null);
        }
    }
    /// <summary>
    /// Déplace l'élément sélectionnée vers le bas.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanMoveDown))]
    private async Task MoveDown()
    {
        if (SelectedItem != null)
        {
            await _service.Cloche_MoveAsync(SelectedItem.Id.Value, MoveDirection.Down);
            SearchCommand.Execute(null);
        }
    }

    /// <summary>
    /// Indique si le déplacement de l'élément sélectionnée vers le haut est accessible.
    /// </summary>
    /// <returns>Vrai si l'action est possible.</returns>
    private bool CanMoveUp()
    {
        // No check against list bounds: the first bell can be moved up and the last down, leaving
        // the outcome to the service.
        return this.SelectedItem != null && CanUserEditSite;
    }

    /// <summary>
    /// Indique si le déplacement de l'élément sélectionnée vers le bas est accessible.
    /// </summary>
    /// <returns>Vrai si l'action est possible.</returns>
    private bool CanMoveDown()
    {
        return this.SelectedItem != null && CanUserEditSite;
    }


    //------------------------------------------------------------------
    #endregion ------------------------ Commandes Supp. ------------------
    //------------------------------------------------------------------
}
