/*
 * Holds editable values; the CommunityToolkit generator turns each marked field into a public
 * property that raises change notifications when set.
 */
using Fenvanex.Framework.Net.UI.Core.Model;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DRADETO.ERP.UI.Shared.Model.ToEdit
{
    public partial class BTypeContratToEdit : BObjectWithId
    {
        [ObservableProperty] private int? companyId;
        [ObservableProperty] private string nom;
        [ObservableProperty] private string description;
        [ObservableProperty] private int? nbInterventionsAn;
        /// <summary>
        /// Nullable, so an unset flag stays null rather than false.
        /// </summary>
        [ObservableProperty] private bool? contratCloche;
        [ObservableProperty] private bool? contratParatonnerre;
        [ObservableProperty] private bool? isActive;
    }
}
