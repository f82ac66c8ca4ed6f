/*
 * Carries one intervention as an editable form model: planned and actual dates, assigned users,
 * flags for the intervention kinds, pairs of a check flag and its free-text note, billing links to
 * a devis and a facture, a captured signature and a list of cloche sub-records. The class has no
 * logic and no initializers. Every bool therefore starts false and every nullable starts null.
 * IsActive also starts false, unlike the paratonnerre intervention models, which set it to true.
 */
using DRADETO.ERP.Shared.Model.Enums;

namespace DRADETO.ERP.Shared.Model
{
    public class InterventionToEdit
    {
        public int? Id { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// Site is a nested SiteToList object, not just an id.
        /// </summary>
        public SiteToList? Site { get; set; }
        /// <summary>
        /// SelectedUserIds may be null or hold any ids; the class does not require
        /// ResponsableUserId to be among them.
        /// </summary>
        public List<int>? SelectedUserIds { get; set; }
        public int? ResponsableUserId { get; set; }
        /// <summary>
        /// Nothing here checks that Date_Planifiee_Fin falls on or after Date_Planifiee_Debut.
        /// </summary>
        public DateOnly? Date_Planifiee_Debut { get; set; }
        public DateOnly? Date_Planifiee_Fin { get; set; }
        public DateOnly? Date_Intervention { get; set; }
        /// <summary>
        /// Temps_Passe is an int with no unit stated in this class; Kilometrage is a decimal.
        /// </summary>
        public int? Temps_Passe { get; set; }
        public decimal? Kilometrage { get; set; }

        /// <summary>
        /// These kind flags are independent bools, so several can be true at once.
        /// </summary>
        public bool CE_Cloche { get; set; }
        public bool CE_Paratonnerre { get; set; }
        public bool Depannage_CE { get; set; }
        public bool Cloches { get; set; }
        public bool Horloge { get; set; }
        public bool Travaux { get; set; }
        public bool Paratonnerre { get; set; }

        /// <summary>
        /// Each Verif_ or Controle_ flag is paired with a _Text string. The class does not keep the
        /// two consistent, so text can be present while its flag is false.
        /// </summary>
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
        public bool Controle_Visuel { get; set; }
        public string? Controle_Visuel_Text { get; set; }
        public bool Controle_Descente { get; set; }
        public string? Controle_Descente_Text { get; set; }
        public bool Controle_Prises { get; set; }
        public string? Controle_Prises_Text { get; set; }
        /// <summary>
        /// Valeur_Ohmique is a double, unlike the decimal measures in the paratonnerre models.
        /// </summary>
        public double? Valeur_Ohmique { get; set; }
        public bool Controle_Parafoudre { get; set; }
        public string? Controle_Parafoudre_Text { get; set; }
        public string? Autre { get; set; }
        public string? Observations { get; set; }
        public string? A_Faire { get; set; }

        public bool Verif_Essai_Cloche { get; set; }
        public string? Verif_Essai_Cloche_Text { get; set; }
        public bool Verif_Horloge_Mecanique { get; set; }
        public string? Verif_Horloge_Mecanique_Text { get; set; }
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
        /// Text only, with no matching bool flag.
        /// </summary>
        public string? Verif_Elec_Fournitures { get; set; }

        public bool Intervention_Facturee { get; set; }
        public bool A_Finir { get; set; }
        public bool Is_Deplacement { get; set; }
        /// <summary>
        /// TimeOnly carries no date, so these two alone cannot show an end time that falls on a
        /// later day.
        /// </summary>
        public TimeOnly? Heure_Debut { get; set; }
        public TimeOnly? Heure_Fin { get; set; }
        /// <summary>
        /// Devis and facture each come as an id, a number and a short state code; the meaning of
        /// those short values is not defined here.
        /// </summary>
        public int? DevisId { get; set; }
        public string? NumDevis { get; set; }
        public short? EtatDevis { get; set; }
        public int? FactureId { get; set; }
        public string? NumFacture { get; set; }
        public short? EtatFacture { get; set; }
        public bool Facture_Attente { get; set; }
        public DateOnly? Date_Appel { get; set; }
        public TimeOnly? Heure_Appel { get; set; }

        /// <summary>
        /// Raw signature bytes with no format stated in this class; SignatureDate is a full
        /// DateTime, not a DateOnly.
        /// </summary>
        public byte[]? SignatureData { get; set; }
        public DateTime? SignatureDate { get; set; }

        public int? AppFileId { get; set; }

        /// <summary>
        /// Cloche sub-records; null and empty are both possible.
        /// </summary>
        public List<InterventionClocheToEdit>? InterventionCloches { get; set; }
    }
}
