/*
 * Holds one VAT recap row of a quote as observable properties, plus a label built from the rate.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace DRADETO.ERP.UI.Shared.Model.ToEdit
{
    /// <summary>
    /// Représente une ligne du récapitulatif TVA.
    /// </summary>
    public partial class BDevisTvaRecapToEdit : ObservableObject
    {
        public int? Id { get; set; }
        public int? DevisId { get; set; }

        [ObservableProperty]
        private decimal taux;

        /// <summary>
        /// Zero gives "Exonéré"; otherwise P2 formats the rate as a percentage, so 0.2 shows as
        /// 20.00 % in the current culture.
        /// </summary>
        public string LibelleTaux => Taux == 0 ? "Exonéré" : $"{Taux:P2}";

        [ObservableProperty]
        private decimal baseHT;

        [ObservableProperty]
        private decimal montantTva;

        [ObservableProperty]
        string codeCategorie = "S";

        [ObservableProperty]
        private string? libelleExoneration;
    }
}
