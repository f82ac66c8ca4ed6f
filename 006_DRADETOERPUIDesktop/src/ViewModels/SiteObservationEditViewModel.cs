/*
 * Edit form for one site observation that chooses between editing an existing record and creating
 * a new one, based on whether ItemToEdit has a positive Id. After base initialization, it loads
 * the entity: an existing one is fetched from the service, and a new one gets a date and author
 * filled in. Saving requires the Sites_Edit permission and returns the id the server assigns.
 */
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.UI.Core.Model;
using Fenvanex.Framework.Net.UI.WPF.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Threading.Tasks;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
    /// <summary>
    /// ViewModel de la fenêtre d'édition des observations de site.
    /// </summary>
    internal partial class SiteObservationEditViewModel : ERPFormViewModelBase<BSiteObservationToEdit>
    {
        #region Propriétés abstract

        /// <summary>
        /// For example, an Id that is null, 0 or negative gives "Nouvelle observation", while Id 5
        /// gives the modification title. Subtitle uses the same test.
        /// </summary>
        public override string Title
        {
            get
            {
                // Création
                if (ItemToEdit == null || ItemToEdit.Id == null || ItemToEdit.Id <= 0)
                    return $"Nouvelle observation";
                // Modification
                return $"Modification d'une observation";
            }
        }
        public override string IconKey => "Pencil";
        public override string Subtitle
        {
            get
            {
                // Création
                if (ItemToEdit == null || ItemToEdit.Id == null || ItemToEdit.Id <= 0)
                    return $"Renseignez les informations de la nouvelle observation";
                // Modification
                return $"Modifiez les informations de l'observation";
            }
        }

        #endregion
        #region Propriétés supplémentaires

        /// <summary>
        /// True only when a current user exists and holds Sites_Edit. It gates saving, not loading.
        /// </summary>
        private bool CanUserEditSite
        {
            get
            {
                if (_accountStore != null && _accountStore.CurrentUser != null &&
                   _accountStore.CurrentUser.HasPermission(DRADETO.ERP.Shared.Enums.AccessRights.Sites_Edit))
                {
                    return true;
                }
                return false;
            }
        }

        [ObservableProperty]
        private bool? isReadOnly = false;

        #endregion

        #region Constructeur

        public SiteObservationEditViewModel(
            IAppLogger appLogger,
            IDesktopUIService uiService,
            IERPService service,
            ERPAccountStore accountStore,
            BSiteObservationToEdit instance)
            : base(appLogger, uiService, service, accountStore, instance)
        { }

        protected override async Task InitializeAsync()
        {
            await base.InitializeAsync();

            await LoadEntityAsync();
        }
        protected override async Task<BSiteObservationToEdit?> LoadEntityCoreAsync()
        {
            // Edition
            if (ItemToEdit != null && ItemToEdit.Id != null && ItemToEdit.Id > 0)
            {
                // The server copy replaces the passed instance. The cast cannot throw because Id
                // was checked above.
                var apiResult = await _service.SiteObservation_GetForEditAsync((int)ItemToEdit.Id);
                if (apiResult != null && apiResult.Data != null)
                {
                    if (HandleApiResult(apiResult))
                    {
                        return apiResult.Data;
                    }
                }
                // Null is returned when the data is missing or HandleApiResult reports failure.
                return null;
            }

            // Nouveau
            var result = ItemToEdit ?? new();
            // A DateObs still at default(DateTime) gets the local current time. A date supplied by
            // the caller is kept.
            if (result.DateObs == default)
            {
                result.DateObs = System.DateTime.Now;
            }
            // UserId 0 means there is no author yet. The current user is filled in, but if nobody
            // is logged in it stays 0.
            if (result.UserId == 0 && _accountStore.CurrentUser != null)
            {
                result.UserId = _accountStore.CurrentUser.Id;
                result.UserFullName = _accountStore.CurrentUserDisplay;
            }
            return result;
        }

        protected override bool CanSave()
            => CanUserEditSite && base.CanSave();
        /// <summary>
        /// Returns the new or existing id, or null when there is no item, no result, a failed
        /// HandleApiResult or no id returned.
        /// </summary>
        protected override async Task<object?> SaveCoreAsync()
        {
            int? resultId = null;
            if (ItemToEdit != null)
            {
                var apiResult = await _service.SiteObservation_EditAsync(ItemToEdit);
                if (apiResult != null)
                {
                    if (HandleApiResult(apiResult))
                    {
                        if (apiResult.Data.HasValue)
                            resultId = apiResult.Data.Value;
                    }
                }
            }
            return resultId;
        }

        #endregion
    }
}
