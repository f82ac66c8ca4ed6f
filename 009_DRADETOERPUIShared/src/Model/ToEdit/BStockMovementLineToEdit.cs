/*
 * Editable stock movement line; each generated property raises PropertyChanged, which a movement
 * holding the line in Lines uses to recompute its status from received against ordered quantities.
 */
using Fenvanex.Framework.Net.UI.Core.Model;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DRADETO.ERP.UI.Shared.Model.ToEdit
{
    public partial class BStockMovementLineToEdit : BObjectWithId
    {
        /// <summary>
        /// Plain property, so changing it never triggers that recomputation.
        /// </summary>
        public int StockMovementId { get; set; }
        [ObservableProperty]
        private int articleId;
        [ObservableProperty]
        private string? articleCaption;
        [ObservableProperty]
        private string? articleCode;
        [ObservableProperty]
        private decimal quantityOrdered;
        [ObservableProperty]
        private decimal quantityReceived;
        [ObservableProperty]
        private int? devisLigneId;
        [ObservableProperty]
        private int? factureLigneId;
    }
}
