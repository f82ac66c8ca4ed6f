/*
 * Backs a popup for creating or editing a VAT rate. An instance whose Id is null counts as new,
 * while one with a positive Id is reloaded from the service before editing. Saving sends the whole
 * entity and returns the value the service hands back, or null on failure. The title and subtitle
 * switch between new and edit wording depending on whether Id is null.
 */
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.UI.WPF.Services;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
    /// <summary>
    /// ViewModel du popup édition d'un taux de TVA (création ou modification).
    /// </summary>
    internal class VatEditViewModel : ERPFormViewModelBase<BVatToEdit>
    {
        #region Titre & Icône

        /// <summary>
        /// An Id of 0 or below is not null, so it gets the "TVA :" title even though loading treats
        /// it like a new entry.
        /// </summary>
        public override string Title =>
            ItemToEdit == null || ItemToEdit.Id == null
                ? "Nouveau taux TVA"
                : "TVA : " + ItemToEdit?.Description;

        public override string IconKey => "Pencil";

        public override string Subtitle
        {
            get
            {
                if (ItemToEdit?.Id == null)
                    return "Renseigner le nouveau taux de TVA";
                // The P2 format multiplies by 100 and keeps two decimals, so a Rate of 0.2
                // displays as twenty percent using the current culture's pattern.
                return $"Modifier le taux {ItemToEdit?.Rate:P2}";
            }
        }

        #endregion

        #region Constructeur

        public VatEditViewModel(
            IAppLogger           appLogger,
            IDesktopUIService    uiService,
            IERPService          service,
            ERPAccountStore      accountStore,
            BVatToEdit           instance) : base(appLogger, uiService, service, accountStore, instance)
        {
        }

        #endregion

        #region Initialisation & Chargement

        protected override async Task InitializeAsync()
        {
            await base.InitializeAsync();
            await LoadEntityAsync();
        }

        protected override async Task<BVatToEdit> LoadEntityCoreAsync()
        {
            // A zero, negative or missing Id skips the fetch and keeps the passed instance.
            if (ItemToEdit?.Id > 0)
            {
                var result = await _service.Vat_GetForEditAsync(ItemToEdit.Id!.Value);
                if (result != null && HandleApiResult(result) && result.Data != null)
                    return result.Data;
            }
            // Supplies an empty entity when none was passed, so the form always has something to
            // bind to.
            return ItemToEdit ?? new BVatToEdit();
        }

        #endregion

        #region Sauvegarde

        protected override async Task<object?> SaveCoreAsync()
        {
            if (ItemToEdit == null)
                return null;

            var result = await _service.Vat_EditAsync(ItemToEdit);
            // Data is nullable; its value is returned boxed as object, and null is returned when
            // the call fails or gives no value.
            if (result != null && HandleApiResult(result) && result.Data.HasValue)
                return result.Data.Value;

            return null;
        }

        #endregion
    }
}
