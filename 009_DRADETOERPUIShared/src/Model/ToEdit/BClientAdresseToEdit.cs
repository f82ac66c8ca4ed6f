using Fenvanex.Framework.Net.UI.Core.Model;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Text.Json;

namespace DRADETO.ERP.UI.Shared.Model.ToEdit;

/// <summary>
/// Classe d'aide à l'affichage et au chargement des informations
/// des adresses liées aux clients.
/// </summary>
public partial class BClientAdresseToEdit : BObjectWithId
{
    [ObservableProperty]
    private int? client_Id;

    [ObservableProperty]
    private BAdresseToEdit adresse;

    [ObservableProperty]
    private bool isContractant;

    [ObservableProperty]
    private bool isFacture;

    [ObservableProperty]
    private bool isLivraison;

    [ObservableProperty]
    private bool isDefautContractant;

    [ObservableProperty]
    private bool isDefautFacture;

    [ObservableProperty]
    private bool isDefautLivraison;

    [ObservableProperty]
    private bool isActive;

    /// <summary>
    /// Méthode copiant l'objet.
    /// </summary>
    /// <returns>La copie de l'instance.</returns>
    public BClientAdresseToEdit Clone()
    {
        // The JSON round-trip builds a separate object graph, so the copy's Adresse is its own
        // instance. Only public properties the serializer can write and read back carry over, and
        // a null result yields an empty record.
        return JsonSerializer.Deserialize<BClientAdresseToEdit>(JsonSerializer.Serialize(this)) ?? new BClientAdresseToEdit();
    }
}
