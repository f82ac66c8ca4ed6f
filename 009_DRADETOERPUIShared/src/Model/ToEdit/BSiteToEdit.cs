/*
 * An editable site record for UI binding, carrying the site's client, address and many survey
 * details as strings, flags, nullable numbers and nullable enum values. Because the class is
 * partial, each [ObservableProperty] field gets a generated property that raises change
 * notifications. Two computed coordinate properties read from the site's own address and fall back
 * to the client's preferred address. Their setters write only to the site address and raise their
 * own notifications through RaisePropertyChanged.
 */
using Fenvanex.Framework.Net.UI.Core.Model;
using CommunityToolkit.Mvvm.ComponentModel;
using static DRADETO.ERP.Shared.Model.Enums.Enums;

namespace DRADETO.ERP.UI.Shared.Model.ToEdit;

public partial class BSiteToEdit : BObjectWithId
{
    [ObservableProperty]
    private int? companyId;
    [ObservableProperty]
    private bool isActive;
    /// <summary>
    /// The SiteOrClient coordinates are read through Client and Adresse, but nothing here links
    /// their generated notifications to those computed property names. Raising those names goes
    /// through RaisePropertyChanged.
    /// </summary>
    [ObservableProperty]
    private BClientToEdit client;
    [ObservableProperty]
    private BAdresseToEdit adresse;
    [ObservableProperty]
    private string nom_Site;
    [ObservableProperty]
    private string tab;
    [ObservableProperty]
    private string tel_Mairie;
    [ObservableProperty]
    private string fax;
    [ObservableProperty]
    private string nom_Client;
    [ObservableProperty]
    private string ouverte;
    [ObservableProperty]
    private string cure;
    [ObservableProperty]
    private string type_Clocher;
    [ObservableProperty]
    private string acces;
    [ObservableProperty]
    private string acces_Palan;
    [ObservableProperty]
    private string clefs;
    [ObservableProperty]
    private string horloge_Marque;
    [ObservableProperty]
    private string horloge_Annee;
    [ObservableProperty]
    private string horloge_Etat;
    /// <summary>
    /// Enum-typed details are nullable, so null means no value has been chosen yet, as distinct
    /// from any enum member.
    /// </summary>
    [ObservableProperty]
    private Beffroi_Type? beffroi_Type;
    [ObservableProperty]
    private int? beffroi_Annee;
    [ObservableProperty]
    private string beffroi_Txt;
    /// <summary>
    /// This flag sits beside the tableau_* detail fields, which keep their own values whatever it
    /// holds.
    /// </summary>
    [ObservableProperty]
    private bool tableau;
    [ObservableProperty]
    private string tableau_Marque;
    [ObservableProperty]
    private int? tableau_Annee;
    [ObservableProperty]
    private string tableau_Etat;
    [ObservableProperty]
    private string cadran_Nombre;
    [ObservableProperty]
    private string cadran_Pilote;
    [ObservableProperty]
    private string cadran_D;
    [ObservableProperty]
    private string cadran_Matiere;
    [ObservableProperty]
    private string cadran_Aiguilles;
    [ObservableProperty]
    private string devis;
    [ObservableProperty]
    private string a_Prevoir;
    [ObservableProperty]
    private string observations;
    [ObservableProperty]
    private string travaux_Derniere_Intervention;
    [ObservableProperty]
    private string paratonnerre;
    [ObservableProperty]
    private bool centrale_Horaire;
    [ObservableProperty]
    private int? centrale_Horaire_Annee;
    [ObservableProperty]
    private string centrale_Horaire_Modele;
    [ObservableProperty]
    private bool centrale_Horaire_Antenne_Radio;
    [ObservableProperty]
    private int? coffret_Clocher_Annee;
    [ObservableProperty]
    private bool coffret_Clocher_Etanche;
    [ObservableProperty]
    private bool coffret_Clocher_Arret_Urgence;
    [ObservableProperty]
    private bool coffret_Clocher_Fusibles;
    [ObservableProperty]
    private bool coffret_Clocher_Protection_Thermique;
    [ObservableProperty]
    private bool coffret_Clocher_Terre;
    [ObservableProperty]
    private string coffret_Clocher_Txt;
    [ObservableProperty]
    private Cablage_Type? cablage_Type;
    /// <summary>
    /// Cable measurements are nullable decimals, while wire counts are nullable ints, so each value
    /// can be left blank on its own.
    /// </summary>
    [ObservableProperty]
    private decimal? cablage_Longueur;
    [ObservableProperty]
    private decimal? cablage_Force_Section;
    [ObservableProperty]
    private int? cablage_Force_NbFils;
    [ObservableProperty]
    private decimal? cablage_Telecommande_Section;
    [ObservableProperty]
    private int? cablage_Telecommande_NbFils;
    [ObservableProperty]
    private string cablage_Protection_Tete;
    [ObservableProperty]
    private bool cablage_Prise_Terre;
    [ObservableProperty]
    private string cablage_Txt;
    [ObservableProperty]
    private bool horloge_Mecanique;
    [ObservableProperty]
    private Horloge_Mecanique_Type? horloge_Mecanique_Type;
    [ObservableProperty]
    private string horloge_Mecanique_Txt;
    [ObservableProperty]
    private Horloge_Telecommande_Type? horloge_Telecommande_Type;
    [ObservableProperty]
    private Beffroi_Etat_General? beffroi_Etat_General;
    [ObservableProperty]
    private Beffroi_Poutres_Support? beffroi_Poutres_Support;
    [ObservableProperty]
    private int? beffroi_Nb_Fermes;
    [ObservableProperty]
    private int? beffroi_Niveau_Fermes;
    [ObservableProperty]
    private Beffroi_Passage_Cloches? beffroi_Passage_Cloches;
    [ObservableProperty]
    private string beffroi_Passage_Cloches_Txt;
    [ObservableProperty]
    private Beffroi_Echelles_Escalier? beffroi_Echelles_Escalier;
    [ObservableProperty]
    private Beffroi_Plancher? beffroi_Plancher;
    [ObservableProperty]
    private Beffroi_Intervention? beffroi_Intervention;
    [ObservableProperty]
    private Beffroi_Modele? beffroi_Modele;
    [ObservableProperty]
    private string beffroi_Modele_Txt;

    #region SiteOrClient
    /// <summary>
    /// The ?? also falls back when the site address exists but its Latitude is null. The fallback
    /// sorts the client's addresses by default contractant, then billing, then delivery, with true
    /// before false because the order is descending. For example, with A (facture only) and B
    /// (contractant), B is taken. The result is null if the client or its address list is null or
    /// empty.
    /// </summary>
    public double? SiteOrClientLatitude
    {
        get => Adresse?.Latitude ?? Client?.Adresses?
            .OrderByDescending(o => o.IsDefautContractant)
            .ThenByDescending(o => o.IsDefautFacture)
            .ThenByDescending(o => o.IsDefautLivraison)
            .FirstOrDefault()?.Adresse?.Latitude;

        // Without a site address the value is dropped but the notification still fires, so
        // bindings re-read the client fallback.
        set
        {
            if (Adresse != null)
                Adresse.Latitude = value;
            RaisePropertyChanged(nameof(SiteOrClientLatitude));
        }
    }
    public double? SiteOrClientLongitude
    {
        // Uses the same ordering as latitude, but each coordinate falls back on its own. A site
        // address with a latitude and no longitude pairs its latitude with the client's longitude.
        get => Adresse?.Longitude ?? Client?.Adresses?
            .OrderByDescending(o => o.IsDefautContractant)
            .ThenByDescending(o => o.IsDefautFacture)
            .ThenByDescending(o => o.IsDefautLivraison)
            .FirstOrDefault()?.Adresse?.Longitude;

        set
        {
            if (Adresse != null)
                Adresse.Longitude = value;
            RaisePropertyChanged(nameof(SiteOrClientLongitude));
        }
    }

    /// <summary>
    /// Public wrapper around the inherited OnPropertyChanged, so other code can raise notifications
    /// for the computed SiteOrClient properties.
    /// </summary>
    public void RaisePropertyChanged(string propName)
    {
        OnPropertyChanged(propName);
    }
    #endregion SiteOrClient
}
