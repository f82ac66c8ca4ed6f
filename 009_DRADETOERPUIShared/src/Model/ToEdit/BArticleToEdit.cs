/*
 * Holds an editable article's values for data binding; the toolkit generates a public property
 * that raises change notifications for each marked field, so bound views refresh when a value
 * changes.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;
using Fenvanex.Framework.Net.UI.Core.Model;

namespace DRADETO.ERP.UI.Shared.Model.ToEdit
{
    public partial class BArticleToEdit : BObjectWithId
    {
        /// <summary>
        /// This is a plain auto-property, so changing it raises no notification, unlike the
        /// generated properties.
        /// </summary>
        public int? CompanyId { get; set; }

        [ObservableProperty]
        private string caption;

        [ObservableProperty]
        private int? articleFamilyId;

        [ObservableProperty]
        private decimal? salePriceHt;

        [ObservableProperty]
        private decimal? purchasePriceHt;

        [ObservableProperty]
        private string unitId;

        [ObservableProperty]
        private string descom;

        [ObservableProperty]
        private string descomClear;

        [ObservableProperty]
        private string codeArticle;

        /// <summary>
        /// New articles start out active.
        /// </summary>
        [ObservableProperty]
        private bool isActive = true;

        [ObservableProperty]
        private decimal? tauxMarge;

        /// <summary>
        /// This generates ComptesProduit, which stays null until a collection is assigned.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<BArticleCompteProduitToEdit> _comptesProduit;
    }
}
