/*
 * Editable bank-account (RIB) record for a company, one observable field per member of the shared
 * DTO, so Mapster can copy both ways by name. The toolkit generates a public property from each
 * private field, for example iBAN gives IBAN and bicSwift gives BicSwift.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Fenvanex.Framework.Net.UI.Core.Model;

namespace DRADETO.ERP.UI.Shared.Model.ToEdit
{
    /// <summary>
    /// Forme éditable de AppCompanyRIBToEdit (011) : mêmes membres, observables.
    /// </summary>
    public partial class BAppCompanyRIBToEdit : BObjectWithId
    {
        [ObservableProperty] private int? appCompanyId;
        [ObservableProperty] private string? name;
        [ObservableProperty] private string? banque;
        [ObservableProperty] private string? code;
        [ObservableProperty] private string? guichet;
        [ObservableProperty] private string? compte;
        [ObservableProperty] private string? cle;
        [ObservableProperty] private string? iBAN;
        [ObservableProperty] private string? bicSwift;
        /// <summary>
        /// A new instance starts as the default account; this is overwritten whenever a server
        /// record is mapped onto it.
        /// </summary>
        [ObservableProperty] private bool isDefault = true;
        /// <summary>
        /// Also starts true, so a freshly created RIB counts as active until told otherwise.
        /// </summary>
        [ObservableProperty] private bool isActive = true;
    }
}
