/*
 * Editable model for a site: its identifiers, links to the client and address edit models, and
 * groups of survey fields for access, clock, Beffroi, Tableau, Cadran, Centrale_Horaire, Coffret,
 * Câblage and Horloge mécanique. Every member is a plain auto-property with no initializer, so a
 * new instance holds null in every reference and nullable field and false in every bool.
 * Enum-typed fields come from the statically imported Enums. Many descriptive fields are free
 * strings, even ones that look numeric, such as Horloge_Annee and Cadran_Nombre.
 */
using static DRADETO.ERP.Shared.Model.Enums.Enums;

namespace DRADETO.ERP.Shared.Model;

public class SiteToEdit
{
    public int? Id { get; set; }
    public int? CompanyId { get; set; }
    /// <summary>
    /// Has no initializer, so a new site starts inactive, unlike StockLocationToEdit, whose
    /// IsActive defaults to true.
    /// </summary>
    public bool IsActive { get; set; }

    // Relations
    public ClientToEdit? Client { get; set; }
    public AdresseToEdit? Adresse { get; set; }

    // Identification
    public string? Nom_Site { get; set; }
    public string? Tab { get; set; }
    public string? Tel_Mairie { get; set; }
    public string? Fax { get; set; }
    /// <summary>
    /// Nom_Client is a separate string from Client, and nothing here keeps the two in step.
    /// </summary>
    public string? Nom_Client { get; set; }

    // Etat et accès
    public string? Ouverte { get; set; }
    public string? Cure { get; set; }
    public string? Type_Clocher { get; set; }
    public string? Acces { get; set; }
    public string? Acces_Palan { get; set; }
    public string? Clefs { get; set; }
    public string? Horloge_Marque { get; set; }
    /// <summary>
    /// Horloge_Annee and Horloge_Etat are strings, while Tableau_Annee, Beffroi_Annee and the other
    /// _Annee fields are int?.
    /// </summary>
    public string? Horloge_Annee { get; set; }
    public string? Horloge_Etat { get; set; }

    // Beffroi

    public Beffroi_Type? Beffroi_Type { get; set; }
    public int? Beffroi_Annee { get; set; }
    public string? Beffroi_Txt { get; set; }

    // Tableau

    public bool Tableau { get; set; }
    public string? Tableau_Marque { get; set; }
    public int? Tableau_Annee { get; set; }
    public string? Tableau_Etat { get; set; }

    // Cadran
    public string? Cadran_Nombre { get; set; }
    public string? Cadran_Pilote { get; set; }
    public string? Cadran_D { get; set; }
    public string? Cadran_Matiere { get; set; }
    public string? Cadran_Aiguilles { get; set; }

    // Général
    public string? Devis { get; set; }
    public string? A_Prevoir { get; set; }
    public string? Observations { get; set; }
    public string? Travaux_Derniere_Intervention { get; set; }
    public string? Paratonnerre { get; set; }

    // Centrale horaire
    public bool Centrale_Horaire { get; set; }
    public int? Centrale_Horaire_Annee { get; set; }
    public string? Centrale_Horaire_Modele { get; set; }
    public bool Centrale_Horaire_Antenne_Radio { get; set; }

    // Coffret
    public int? Coffret_Clocher_Annee { get; set; }
    public bool Coffret_Clocher_Etanche { get; set; }
    public bool Coffret_Clocher_Arret_Urgence { get; set; }
    public bool Coffret_Clocher_Fusibles { get; set; }
    public bool Coffret_Clocher_Protection_Thermique { get; set; }
    public bool Coffret_Clocher_Terre { get; set; }
    public string? Coffret_Clocher_Txt { get; set; }

    // Câblage
    public Cablage_Type? Cablage_Type { get; set; }
    /// <summary>
    /// The Force and Telecommande runs each pair a decimal section with an int wire count; no units
    /// are stored with them.
    /// </summary>
    public decimal? Cablage_Longueur { get; set; }
    public decimal? Cablage_Force_Section { get; set; }
    public int? Cablage_Force_NbFils { get; set; }
    public decimal? Cablage_Telecommande_Section { get; set; }
    public int? Cablage_Telecommande_NbFils { get; set; }
    public string? Cablage_Protection_Tete { get; set; }
    public bool Cablage_Prise_Terre { get; set; }
    public string? Cablage_Txt { get; set; }

    // Horloge mécanique
    public bool Horloge_Mecanique { get; set; }
    public Horloge_Mecanique_Type? Horloge_Mecanique_Type { get; set; }
    public string? Horloge_Mecanique_Txt { get; set; }
    public Horloge_Telecommande_Type? Horloge_Telecommande_Type { get; set; }

    // Beffroi
    public Beffroi_Etat_General? Beffroi_Etat_General { get; set; }
    public Beffroi_Poutres_Support? Beffroi_Poutres_Support { get; set; }
    public int? Beffroi_Nb_Fermes { get; set; }
    public int? Beffroi_Niveau_Fermes { get; set; }
    public Beffroi_Passage_Cloches? Beffroi_Passage_Cloches { get; set; }
    public string? Beffroi_Passage_Cloches_Txt { get; set; }
    public Beffroi_Echelles_Escalier? Beffroi_Echelles_Escalier { get; set; }
    public Beffroi_Plancher? Beffroi_Plancher { get; set; }
    public Beffroi_Intervention? Beffroi_Intervention { get; set; }
    public Beffroi_Modele? Beffroi_Modele { get; set; }
    public string? Beffroi_Modele_Txt { get; set; }
}
