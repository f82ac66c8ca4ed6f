/*
 * Editable stock location whose ObservableProperty fields generate change-notifying properties;
 * CompanyId is a plain property and raises no notification.
 */
using Fenvanex.Framework.Net.UI.Core.Model;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DRADETO.ERP.UI.Shared.Model.ToEdit
{
    public partial class BStockLocationToEdit : BObjectWithId
    {
        public int CompanyId { get; set; }
        [ObservableProperty]
        private string name = string.Empty;
        [ObservableProperty]
        private int? adresseId;
        /// <summary>
        /// Starts as an empty address object rather than null, kept beside the nullable AdresseId.
        /// </summary>
        [ObservableProperty]
        private BAdresseToEdit adresse = new();
        [ObservableProperty]
        private bool isActive = true;
    }
}
