using static DRADETO.ERP.Shared.Enums;
using DRADETO.ERP.Shared.Model.Enums;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.UI.Core.Model;
using Fenvanex.Framework.Net.UI.WPF.Services;
using DRADETO.ERP.UI.Shared.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
    /// <summary>
    /// Modèle de vue pour l'édition d'une cloche (BClocheToEdit)
    /// </summary>
    internal partial class ClocheEditViewModel : ERPFormViewModelBase<BClocheToEdit>
    {

        #region Properties générales

        [ObservableProperty]
        private bool? isReadOnly = false;

        /// <summary>
        /// Titre ajusté en fonction du contexte (création, modification)
        /// </summary>
        public override string Title => ItemToEdit?.Id == null
            ? "Nouvelle cloche"
            : "Modification d'une cloche";

        public override string IconKey => "Pencil";

        public override string? Subtitle => ItemToEdit?.Id == null
            ? "Renseignez les informations de la nouvelle cloche"
            : "Modifiez les informations de la cloche";

        /// <summary>
        /// Gestion des fichiers joints de la cloche (LOGO)
        /// </summary>
        [ObservableProperty]
        private FilesViewModel clocheFilesVM;

        #endregion

        #region Listes pour la View

        /// <summary>
        /// Retourne la liste en deux colonnes de l'énumération Tintement_Type (Valeur, Description)
        /// </summary>
        public List<Tuple<Enums.Tintement_Type, string>> Liste_Tintement_Type => Enums.Tintement_Type_GetAll();

        /// <summary>
        /// Retourne la liste en deux colonnes de l'énumération Volee_Alimentation (Valeur, Description)
        /// </summary>
        public List<Tuple<Enums.Volee_Alimentation, string>> Liste_Volee_Alimentation => Enums.Volee_Alimentation_GetAll();

        /// <summary>
        /// Retourne la liste en deux colonnes de l'énumération Volee_Type (Valeur, Description)
        /// </summary>
        public List<Tuple<Enums.Volee_Type, string>> Liste_Volee_Type => Enums.Volee_Type_GetAll();

        /// <summary>
        /// Retourne la liste en deux colonnes de l'énumération Joug_Type (Valeur, Description)
        /// </summary>
        public List<Tuple<Enums.Joug_Type, string>> Liste_Joug_Types => Enums.Joug_Type_GetAll();

        /// <summary>
        /// Retourne la liste en deux colonnes de l'énumération Joug_Materiau (Valeur, Description)
        /// </summary>
        public List<Tuple<Enums.Joug_Materiau, string>> Liste_Joug_Materiaux => Enums.Joug_Materiau_GetAll();

        #endregion

        #region Access Rights

        private bool CanUserEditSite
        {
            get
            {
                if (_accountStore is not null && _accountStore.CurrentUser is not null && _accountStore.CurrentUser.HasPermission(AccessRights.Sites_Edit))
                    return true;
                return false;
            }
        }

        #endregion

        #region Constructeur

        private readonly bool _duplicate;

        public ClocheEditViewModel(
            IAppLogger appLogger,
            IDesktopUIService uiService,
            IERPService service,
            ERPAccountStore accountStore,
            FilesViewModel clocheFilesViewModel,
            BClocheToEdit? instance,
            bool duplicate = false
        ) : base(appLogger, uiService, service, accountStore, instance)
        {
            _duplicate = duplicate;

            // Rights are read once at construction, so a permission change during the session is
            // not reflected in the file list.
            clocheFilesViewModel.RightsCanAdd = CanUserEditSite;
            clocheFilesViewModel.RightsCanEdit = CanUserEditSite;
            clocheFilesViewModel.RightsCanDelete = CanUserEditSite;
            ClocheFilesVM = clocheFilesViewModel;
        }

        protected override async Task InitializeAsync()
        {
            // The base initialization runs before the entity is loaded.
            await base.InitializeAsync();
            await LoadEntityAsync();
        }

        protected override async Task<BClocheToEdit> LoadEntityCoreAsync()
        {
            // A copy has no file link until it is saved: ItemToEdit still holds the source Id at
            // this point, and only the loaded data has its Id cleared.
            ClocheFilesVM.FileLinkType = Enums.FileLinkType.Cloche;
            ClocheFilesVM.FileLinkId = _duplicate ? null : ItemToEdit?.Id;

            if (ItemToEdit?.Id is not null)
            {
                var result = await _service.Cloche_GetForEditAsync(ItemToEdit.Id.Value);
                if (result != null && HandleApiResult(result) && result.Data != null)
                {
                    // A copy keeps every loaded field but loses its Id, so the next save creates a
                    // new bell instead of overwriting the source, and Title and Subtitle switch to
                    // the creation wording.
                    if (_duplicate)
                    {
                        // Réinitialiser l'identifiant pour traiter une copie comme une nouvelle entrée
                        result.Data.Id = null;
                    }

                    return result.Data;
                }

                // A failed or empty API answer yields null rather than a blank bell, so an
                // existing record is never silently replaced by a new empty one.
                return null;
            }

            // Without an Id, the supplied instance is edited as-is, or a blank bell is created
            // when none is given.
            return ItemToEdit ?? new BClocheToEdit();
        }

        #endregion

        protected override bool CanSave()
        {
            // Saving needs both the site-edit permission and the base form checks.
            return CanUserEditSite && base.CanSave();
        }

        protected override async Task<object?> SaveCoreAsync()
        {
            int? resultId = null;
            if (ItemToEdit is not null)
            {
                var result = await _service.Cloche_EditAsync(ItemToEdit);
                if (result is not null && HandleApiResult(result))
                {
                    // Returns null when the API call fails or sends no Id, so callers can tell a
                    // failed save from a saved bell.
                    if (result.Data.HasValue)
                        resultId = result.Data;
                }
            }
            return resultId;
        }

        #region Command : Print

        /// <summary>
        /// Printing needs a stored Id, so a new or duplicated bell must be saved first.
        /// </summary>
        private bool CanPrint() => ItemToEdit?.Id.HasValue == true;

        [RelayCommand(CanExecute = nameof(CanPrint))]
        private async Task PrintAsync()
        {
            // The finally block always clears IsBusy, even when the print call throws.
            IsBusy = true;

            try
            {
                if (ItemToEdit is not null)
                {
                    // Falls back to company 1 when no current company is set, so printing still
                    // gets a company for the report.
                    int companyId = _accountStore.CurrentCompany?.Id ?? 1;
                    var apiResult = await _service.Cloche_PrintAsync(ItemToEdit, companyId);
                    
                    // Nothing is opened when the report has no data; no message is shown in that
                    // case.
                    if (apiResult?.Data?.ReportData != null) {
                        _service.OpenByteArrayAsPdf($"Cloche_{ItemToEdit.Id}_Rapport.pdf", apiResult.Data.ReportData);
                    }
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        #endregion
    }
}
