using Fenvanex.Framework.Net.UI.Core.Model;
using CommunityToolkit.Mvvm.ComponentModel;


namespace DRADETO.ERP.UI.Shared.Model.ToEdit;

/// <summary>
/// Classe d'aide à l'affichage et au chargement des informations
/// des contacts liés aux clients.
/// </summary>
public partial class BClientContactToEdit : BObjectWithId
{
    /// <summary>
    /// The toolkit generates the public properties Client_Id, Contact, Par_Defaut and IsActive from
    /// these fields, and they raise change notifications.
    /// </summary>
    [ObservableProperty]
    private int? client_Id;

    [ObservableProperty]
    private BContactToEdit contact;

    [ObservableProperty]
    private bool par_Defaut;

    [ObservableProperty]
    private bool isActive;
}
