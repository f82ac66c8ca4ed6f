/*
 * Holds editable values, mostly as generated properties that notify on change.
 */
using Fenvanex.Framework.Net.UI.Core.Model;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DRADETO.ERP.UI.Shared.Model.ToEdit
{
    public partial class BVatToEdit : BObjectWithId
    {
        /// <summary>
        /// Plain auto-property: setting it raises no change notification, unlike the generated
        /// ones.
        /// </summary>
        public int? CompanyId { get; set; }

        [ObservableProperty] private string description;
        [ObservableProperty] private decimal? rate;
        [ObservableProperty] private bool isDefault;
        [ObservableProperty] private decimal codeComptable;
    }
}
