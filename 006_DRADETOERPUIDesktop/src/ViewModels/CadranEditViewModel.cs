/*
 * Backs the window that creates, edits or duplicates a dial (BCadranToEdit). The constructor
 * records the duplicate flag and sets add, edit and delete rights on the attached-files view model
 * from the Sites_Edit permission. InitializeAsync runs the base setup and then LoadEntityAsync.
 * LoadEntityCoreAsync points the files view model at the dial, then either fetches the dial by Id
 * through the service or returns the given or a fresh instance. CanSave adds the same permission
 * check to the base rules, and SaveCoreAsync sends the dial to Cadran_EditAsync and returns the Id
 * the service reports.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.UI.WPF.Services;
using static DRADETO.ERP.Shared.Enums;
using DRADETO.ERP.Shared.Model.Enums;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using CommunityToolkit.Mvvm.ComponentModel;

using static DRADETO.ERP.Shared.Model.Enums.Enums;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
    internal partial class CadranEditViewModel : ERPFormViewModelBase<BCadranToEdit>
    {
        [ObservableProperty]
        private FilesViewModel cadranFilesVM;

        [ObservableProperty]
        private bool? isReadOnly = false;

        #region Properties
        /// <summary>
        /// Set once by the constructor; when true, LoadEntityCoreAsync clears the Id of the fetched
        /// dial and gives the files view model no link Id.
        /// </summary>
        private bool _duplicate;

        public override string Title
        {
            get
            {
                // A dial with no Id gets the new-dial wording; a dial that has an Id gets the edit
                // wording.
                if (ItemToEdit == null || !ItemToEdit.Id.HasValue)
                    return "Nouveau cadran";
                else
                    return "Modification d'un cadran";
            }
        }

        public override string IconKey
        {
            get
            {
                return "Pencil";
            }
        }

        public override string Subtitle
        {
            get
            {
                if (ItemToEdit == null || !ItemToEdit.Id.HasValue)
                    return "Renseignez les informations du nouveau cadran";
                else
                    return "Modifiez les informations du cadran";
            }
        }

        /// <summary>
        /// Each of these lists is fetched from its Enums helper on every read, with nothing cached
        /// in this class; each tuple pairs an enum value with its label.
        /// </summary>
        public List<Tuple<Aiguille, string>> Liste_Aiguilles
        {
            get
            {
                return Enums.Aiguille_GetAll();
            }
        }

        public List<Tuple<Matiere, string>> Liste_Matieres
        {
            get
            {
                return Enums.Matiere_GetAll();
            }
        }

        public List<Tuple<Pilote_Type, string>> Liste_Pilote_Type
        {
            get
            {
                return Enums.Pilote_Type_GetAll();
            }
        }

        public List<Tuple<Eclairage, string>> Liste_Eclairage
        {
            get
            {
                return Enums.Eclairage_GetAll();
            }
        }

        public List<Tuple<Type_Montage, string>> Liste_Type_Montage
        {
            get
            {
                return Enums.Type_Montage_GetAll();
            }
        }

        public List<Tuple<Type_Encastrement, string>> Liste_Type_Encastrement
        {
            get
            {
                return Enums.Type_Encastrement_GetAll();
            }
        }

        /// <summary>
        /// True only when a current user exists and holds Sites_Edit; a missing account store or
        /// user gives false rather than an exception.
        /// </summary>
        private bool CanUserEditSite
        {
            get
            {
                //Rustine pour les Edit
                //On test si l'utilisateur n'a pas au moins UN droit d'administration qui va lui permettre de modifier cet object

                if (_accountStore != null && _accountStore.CurrentUser != null)
                {
                    if (_accountStore.CurrentUser.HasPermission(AccessRights.Sites_Edit))
                        return true;
                }
                return false;
            }
        }

        #endregion

        #region CTOR
        public CadranEditViewModel(IAppLogger appLogger, IDesktopUIService uiService, IERPService service, ERPAccountStore accountStore, FilesViewModel cadranFilesViewModel, BCadranToEdit instance, bool duplicate = false) :
               base(appLogger, uiService, service, accountStore, instance)
        {
            _duplicate = duplicate;

            //Droits sur les fichiers associés au cadran
            //Si droit sur le site alors on peut aussi accèder aux fichiers attachés au cadran
            cadranFilesViewModel.RightsCanAdd = CanUserEditSite;
            cadranFilesViewModel.RightsCanEdit = CanUserEditSite;
            cadranFilesViewModel.RightsCanDelete = CanUserEditSite;

            CadranFilesVM = cadranFilesViewModel;
        }
        #endregion

        #region InitializeAsync
        protected override async Task InitializeAsync()
        {
            await base.InitializeAsync();

            // Awaited after base.InitializeAsync, so the load never overlaps the base setup.
            await LoadEntityAsync();
        }
        #endregion

        #region LoadEntityCoreAsync
        protected override async Task<BCadranToEdit?> LoadEntityCoreAsync()
        {
            // The files are linked to the dial Id; for a new or duplicated dial there is no link
            // until it is saved.
            CadranFilesVM.FileLinkType = FileLinkType.Cadran;
            CadranFilesVM.FileLinkId = _duplicate ? null : this.ItemToEdit?.Id;

            // Example: editing dial 12 fetches dial 12 from the service; with duplicate set, the
            // same fetch happens but the returned copy has its Id cleared, so it looks new.
            // Without an Id, the caller's instance, or a new empty one when it is null, is
            // returned with no service call.
            if (ItemToEdit != null && ItemToEdit.Id != null)
            {
                var result = await _service.Cadran_GetForEditAsync(ItemToEdit.Id.Value);
                // Null is returned when the call yields nothing, HandleApiResult rejects it, or it
                // carries no data.
                if (result != null && HandleApiResult(result) && result.Data != null)
                {
                    if (_duplicate)
                        result.Data.Id = null;

                    return result.Data;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return ItemToEdit ?? new BCadranToEdit();
            }
        }
        #endregion

        #region CanSave

        /// <summary>
        /// S'assurer que l'utilisateur est autorisé à ajouter/modifier ce Site
        /// </summary>
        protected override bool CanSave()
        {
            // The permission is checked first; when it fails, base.CanSave is not evaluated.
            return CanUserEditSite && base.CanSave();
        }
        #endregion

        #region SaveCoreAsync
        protected override async Task<object>? SaveCoreAsync()
        {
            // Stays null when there is no dial, the API result is rejected or no Id comes back, so
            // the caller receives null instead of an Id.
            int? resultId = null;

            if (ItemToEdit != null)
            {
                var result = await _service.Cadran_EditAsync(ItemToEdit);
                if (result != null && HandleApiResult(result))
                {
                    if (result.Data != null)
                        resultId = result.Data.Value;
                }
            }
            return resultId;
        }
        #endregion
    }
}
