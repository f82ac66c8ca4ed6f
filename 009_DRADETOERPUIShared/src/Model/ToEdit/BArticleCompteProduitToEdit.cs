/*
 * Editable row linking an article to a VAT rate and account string.
 */
using Fenvanex.Framework.Net.UI.Core.Model;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DRADETO.ERP.UI.Shared.Model.ToEdit
{
    public partial class BArticleCompteProduitToEdit : BObjectWithId
    {
        [ObservableProperty]
        private int articleId;

        [ObservableProperty]
        private int? vatRateId;

        [ObservableProperty]
        private decimal? vatRate;

        [ObservableProperty]
        private string compteProduit;

        [ObservableProperty]
        private bool? isDefault;

        /// <summary>
        /// Example: VatRateId 3 with CompteProduit " " is invalid. IsDefault and VatRate are
        /// ignored, and this raises no change notification of its own.
        /// </summary>
        public bool IsValid => VatRateId.HasValue && !string.IsNullOrWhiteSpace(CompteProduit);
    }
}
