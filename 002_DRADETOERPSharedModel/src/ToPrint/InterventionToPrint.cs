/*
 * Flat print model for an intervention report that extends DocumentPrintBase with a fixed title,
 * the site, a derived client label, planning and time data, checklist entries, the linked quote
 * and invoice, a signature and the company's bank details. Most checks come in pairs: a bool flag
 * and a matching _Text string. Besides the constant DocumentTitle, ClientDisplay is the only
 * computed member, and every other value is set by whoever fills the model before printing.
 */
namespace DRADETO.ERP.Shared.Model.ToPrint;

public class InterventionToPrint : DocumentPrintBase
{
    /// <summary>
    /// A constant override, so every intervention report prints the same heading whatever its data.
    /// </summary>
    public override string DocumentTitle => "RAPPORT D'INTERVENTION";
    public int? Id { get; set; }
    public int CompanyId { get; set; }
    public SiteToPrint? Site { get; set; }
    /// <summary>
    /// Builds the label from Client, inherited from DocumentPrintBase: Nom_Affichage alone, or
    /// followed by " - " and the postal code when one is present. For example, "ABC" with "12345"
    /// gives "ABC - 12345", an empty postal code leaves "ABC", and a null Client yields null.
    /// </summary>
    public string? ClientDisplay 
    { 
        get 
        {
            if (Client != null) 
            {
                string val = Client.Nom_Affichage;
                if (Client.CodePostal != null && !string.IsNullOrEmpty(Client.CodePostal)) 
                {
                    val += " - " + Client.CodePostal;
                }
                return val;
            }
            return null; 
        }
    }
    /// <summary>
    /// The new modifier hides the base DocumentType instead of overriding it, so code that reads
    /// through a DocumentPrintBase reference sees the base value, not this default of 5.
    /// </summary>
    public new short DocumentType { get; set; } = 5;

    public bool IsActive { get; set; }

    public DateOnly? Date_Planifiee_Debut { get; set; }
    public DateOnly? Date_Planifiee_Fin { get; set; }
    public DateOnly? Date_Intervention { get; set; }
    public int? Temps_Passe { get; set; }
    public decimal? Kilometrage { get; set; }

    public bool CE_Cloche { get; set; }
    public bool CE_Paratonnerre { get; set; }
    public bool Depannage_CE { get; set; }

    public bool Cloches { get; set; }
    public bool Horloge { get; set; }
    public bool Travaux { get; set; }
    public bool Paratonnerre { get; set; }

    // Vérifications Cloches
    public bool Verif_Cloche { get; set; }
    public string? Verif_Cloches_Text { get; set; }
    public bool Verif_Suspensions { get; set; }
    public string? Verif_Suspensions_Text { get; set; }
    public bool Verif_Battant { get; set; }
    public string? Verif_Battant_Text { get; set; }
    public bool Verif_Beffroi { get; set; }
    public string? Verif_Beffroi_Text { get; set; }
    
    public bool Verif_Moteurs_Volee { get; set; }
    public string? Verif_Moteurs_Volee_Text { get; set; }
    public bool Verif_Moteurs_Tintement { get; set; }
    public string? Verif_Moteurs_Tintement_Text { get; set; }
    
    public bool Verif_Coffret_Beffroi { get; set; }
    public string? Verif_Coffret_Beffroi_Text { get; set; }
    public bool Verif_Tableau { get; set; }
    public string? Verif_Tableau_Text { get; set; }
    public bool Verif_Cadran { get; set; }
    public string? Verif_Cadran_Text { get; set; }
    public bool Verif_Minuterie { get; set; }
    public string? Verif_Minuterie_Text { get; set; }

    // Contrôle Paratonnerre
    public bool Controle_Visuel { get; set; }
    public string? Controle_Visuel_Text { get; set; }
    public bool Controle_Descente { get; set; }
    public string? Controle_Descente_Text { get; set; }
    public bool Controle_Prises { get; set; }
    public string? Controle_Prises_Text { get; set; }
    public double? Valeur_Ohmique { get; set; }
    public bool Controle_Parafoudre { get; set; }
    public string? Controle_Parafoudre_Text { get; set; }

    public string? Autre { get; set; }

    public string? Observations { get; set; }
    public string? A_Faire { get; set; }

    // Changements horloge
    public bool Verif_Essai_Cloche { get; set; }
    public string? Verif_Essai_Cloche_Text { get; set; }
    public bool Verif_Horloge_Mecanique { get; set; }
    public string? Verif_Horloge_Mecanique_Text { get; set; }

    // Travaux
    public bool Verif_Acces { get; set; }
    public string? Verif_Acces_Text { get; set; }
    public bool Verif_Plancher_Trappes { get; set; }
    public string? Verif_Plancher_Trappes_Text { get; set; }
    public bool Verif_Grillage { get; set; }
    public string? Verif_Grillage_Text { get; set; }
    public bool Verif_Abats_Sons { get; set; }
    public string? Verif_Abats_Sons_Text { get; set; }
    public bool Verif_Presence_Antenne { get; set; }
    public string? Verif_Presence_Antenne_Text { get; set; }
    /// <summary>
    /// Unlike its neighbours, this entry is a lone string with no matching bool flag.
    /// </summary>
    public string? Verif_Elec_Fournitures { get; set; }
    public bool Intervention_Facturee { get; set; }
    public bool A_Finir { get; set; }
    public bool Is_Deplacement { get; set; }

    /// <summary>
    /// These hold only a time of day; the dates live in the DateOnly fields above.
    /// </summary>
    public TimeOnly? Heure_Debut { get; set; }
    public TimeOnly? Heure_Fin { get; set; }

    /// <summary>
    /// Linked quote fields: an id, a number and a state stored as a raw short, each nullable.
    /// </summary>
    public int? DevisId { get; set; }
    public string? NumDevis { get; set; }
    public short? EtatDevis { get; set; }

    /// <summary>
    /// The linked invoice fields mirror the quote group and add Facture_Attente as a plain bool.
    /// </summary>
    public int? FactureId { get; set; }
    public string? NumFacture { get; set; }
    public short? EtatFacture { get; set; }
    public bool Facture_Attente { get; set; }

    public ERPUserToEdit? Responsable { get; set; }
    /// <summary>
    /// Raw signature bytes, with the signing moment kept separately in SignatureDate; both may be
    /// null.
    /// </summary>
    public byte[]? SignatureData { get; set; }
    public DateTime? SignatureDate { get; set; }

    
    public int? AppFileId { get; set; }

    /// <summary>
    /// The company's bank details printed on the report, as a RIBToPrint.
    /// </summary>
    public RIBToPrint? CompanyRIB { get; set; }
}
