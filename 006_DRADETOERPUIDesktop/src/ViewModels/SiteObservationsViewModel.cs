/*
 * Lists the observations recorded for one site and lets a user with site edit rights add, edit and
 * delete them. Loading goes through the base list view model's SearchCommand, which calls
 * SearchCoreAsync; that fetches only when SiteId has a value, and every change of SiteId starts a
 * new search. Add and Edit open an edit window with a newly built edit view model and search again
 * when it closes with a result, while delete asks for confirmation first. Command availability
 * depends on the selection, SiteId and the current user's Sites_Edit permission, so CanExecute is
 * re-notified when the selection or SiteId changes.
 */
using System;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.UI.WPF.Services;
using static DRADETO.ERP.Shared.Enums;
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.Shared.Model.Service;
using DRADETO.ERP.UI.Desktop.Views;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using HandyControl.Controls;
using System.Threading.Tasks;
using System.Threading;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.UI.Core.Model;
using Fenvanex.Framework.Net.UI.WPF.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
    /// <summary>
    ///  ViewModel for viewing a list of observations on site
    /// </summary>
    /// <remarks>
    /// SiteId must be set before search
    /// </remarks>
    internal partial class SiteObservationsViewModel : ERPListViewModelBase<SiteObservationToList, DesktopViewSettings>
    {
        #region Constructors

        /// <summary>
        /// The account store is kept here for permission checks; the other dependencies are handed
        /// to the base list view model.
        /// </summary>
        public SiteObservationsViewModel(IAppLogger logger,
            IDesktopUIService uIService,
            IERPService service,
            ERPAccountStore accountStore,
            ILocalConfigService<DesktopViewSettings> settingsService
            ) : base(logger, uIService, settingsService, service)
        {
            Title = "Observations site";
            Subtitle = "Liste des observations du site";
            IconKey = "AccountGroup";

            // Dependency stores
            _accountStore = accountStore;
        }

        #endregion

        #region Overriden

        protected override async Task InitializeAsync()
        {
            await base.InitializeAsync();
            // The first search runs as soon as the base is initialized; if SiteId is still null at
            // that point, SearchCoreAsync just returns null.
            await SearchCommand.ExecuteAsync(null);
        }



        /// <summary>
        /// Current user can edit current site
        /// </summary>
        private bool CanUserEditSite
        {
            get
            {
                // A missing store or no logged-in user counts as no permission, which keeps add
                // and delete disabled.
                if (_accountStore != null && _accountStore.CurrentUser != null && _accountStore.CurrentUser.HasPermission(AccessRights.Sites_Edit))
                    return true;

                return false;
            }
        }

        /// <summary>
        /// The generated SiteId property calls OnSiteIdChanged whenever its value changes.
        /// </summary>
        [ObservableProperty]
        private int? siteId;

        /// <summary>
        /// Returns null in three cases: SiteId has no value, HandleApiResult rejects the API
        /// result, or the result carries no data.
        /// </summary>
        protected override async Task<BaseSearchResponse<SiteObservationToList>> SearchCoreAsync(CancellationToken cancelToken)
        {
            if (SiteId.HasValue)
            {
                var res = await _service.SiteObservations_GetBySiteIdAsync(SiteId.Value);
                if (HandleApiResult(res))
                {
                    if (res.Data != null)
                    {
                        // Got results
                        var response = new SiteObservationSearchResponse();
                        response.Items = res.Data;
                        return response;
                    }
                }
            }


            return null;
        }






        /// <summary>
        /// The base handling runs first, then each command re-evaluates its CanExecute against the
        /// new SelectedItem.
        /// </summary>
        public override void OnSelectionChanged()
        {
            base.OnSelectionChanged();
            AddCommand.NotifyCanExecuteChanged();
            EditCommand.NotifyCanExecuteChanged();
            DeleteSelectionCommand.NotifyCanExecuteChanged();
        }

        #endregion

        #region Commands

        #region DeleteSelectionAsync

        /// <summary>
        /// Did we selected an item?
        /// </summary>
        private bool CanDeleteSelection() => SelectedItem != null && CanUserEditSite;


        /// <summary>
        /// Delete currently selected item
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanDeleteSelection))]
        private async Task DeleteSelectionAsync()
        {
            // The selected item is captured before the confirmation dialog is awaited, so the Id
            // that is deleted is the one that was selected when the command started.
            var item = SelectedItem;
            if (item != null)
            {
                var msg = "Êtes-vous sûr de vouloir supprimer cette observation ?";
                if (await UI.ConfirmAsync<ValidationDialogView>(msg, (vm) =>
                {
                    vm.IconValidationKey = "DeleteAlertOutline";
                    vm.LabelForValidation = "Supprimer !";
                }))
                {
                    IsBusy = true;
                    // Delete item
                    var res = await _service.SiteObservation_DeleteAsync(item.Id);
                    IsBusy = false;
                    if (HandleApiResult(res))
                    {
                        // The list is refreshed only when Data is exactly true; false or null
                        // leaves it as it is without a message.
                        if (res.Data == true)
                        {
                            NotifyInfo("Suppression effectuée !");
                            // Start Search again
                            SearchCommand.Execute(null);
                        }
                    }
                }
            }
        }

        #endregion

        #region Add

        bool CanAdd()
        {
            // Adding needs a service, a site to attach the observation to, and the edit
            // permission.
            return _service != null && SiteId.HasValue && CanUserEditSite;
        }

        [RelayCommand(CanExecute = nameof(CanAdd))]
        void Add()
        {
            // The new observation has no Id, is tied to the current site and is dated with the
            // local time.
            var observation = new BSiteObservationToEdit() { SiteId = SiteId, DateObs = DateTime.Now };
            // ActivatorUtilities resolves the view model's constructor dependencies from the
            // application services and passes the observation as an extra argument.
            var vm = ActivatorUtilities.CreateInstance<SiteObservationEditViewModel>(App.CurrentApp.Services, observation);
            UI.OpenWindow<SiteObservationEditView, object>(vm, null, false, () => EditSiteObservationClosedAction(vm));
        }

        /// <summary>
        /// Unlike add and delete, editing needs only a selection; the user permission is not
        /// checked here.
        /// </summary>
        bool CanEdit() => SelectedItem != null;

        [RelayCommand(CanExecute = nameof(CanEdit))]
        void Edit()
        {
            if (SelectedItem != null)
            {
                // A separate edit object is built from the selected row's fields, so the edit
                // window does not work on the listed item itself.
                var observation = new BSiteObservationToEdit()
                {
                    Id = SelectedItem.Id,
                    SiteId = SelectedItem.SiteId,
                    UserId = SelectedItem.UserId,
                    UserFullName = SelectedItem.UserFullName,
                    Observation = SelectedItem.Observation,
                    DateObs = SelectedItem.DateObs,
                };
                var vm = ActivatorUtilities.CreateInstance<SiteObservationEditViewModel>(App.CurrentApp.Services, observation);
                UI.OpenWindow<SiteObservationEditView, object>(vm, null, false, () => EditSiteObservationClosedAction(vm));
            }
        }

        private void EditSiteObservationClosedAction(SiteObservationEditViewModel vm)
        {
            // A non-null Result from the edit view model triggers a new search; with a null Result
            // the list is left unchanged.
            if (vm.Result != null)
            {
                // A site a changé : Relancer la recherche
                SearchCommand.Execute(null);
            }
        }

        #endregion


        #endregion

        #region Additional Fields

        /// <summary>
        /// Holds the current user, which CanUserEditSite reads on each check.
        /// </summary>
        private ERPAccountStore _accountStore;




        #endregion




        #region Observable

        /// <summary>
        /// When site change : Search again
        /// </summary>
        /// <param name="value"></param>
        partial void OnSiteIdChanged(int? value)
        {
            // Searches again for the new site; if the value is null, the search yields null. Add
            // depends on SiteId, so its CanExecute is refreshed too.
            SearchCommand.Execute(null);
            AddCommand.NotifyCanExecuteChanged();
        }

        #endregion
    }

}
