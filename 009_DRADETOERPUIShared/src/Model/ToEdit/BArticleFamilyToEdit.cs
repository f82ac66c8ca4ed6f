/*
 * Editable article family with caption and optional margin rate.
 */
using Fenvanex.Framework.Net.UI.Core.Model;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DRADETO.ERP.UI.Shared.Model.ToEdit
{
    public partial class BArticleFamilyToEdit : BObjectWithId
    {
        [ObservableProperty]
        private string caption;

        [ObservableProperty]
        private decimal? tauxMarge;

        /// <summary>
        /// A plain property, so changing it raises no change notification.
        /// </summary>
        public int? CompanyId { get; set; }
    }
}
